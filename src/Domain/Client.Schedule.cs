using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class Client
{
    /// <summary>
    /// A client's weekly service plan in force from its date up to DateTo (open when null); each
    /// line plans a service (Code) of TotalLength units on the weekdays its plan marks 'H'.
    /// </summary>
    public class Schedule : Common.DataItem
    {
        /// <summary>
        /// One service of a plan; the plan is seven characters, Sunday first, 'H' on a service day.
        /// </summary>
        public class Line : Sql.BaseObject<Line>
        {
            protected override string DBTable()
            {
                return "client_schedule_lines";
            }

            public string Code { get { return getString("code"); } }
            public uint TotalLength { get { return getUInt("len"); } }

            public char WeekPlan(int dayOfWeek)
            {
                string plan = getString("plan");
                return dayOfWeek < plan.Length ? plan[dayOfWeek] : ' ';
            }

            /// <summary>
            /// The planned weekdays, e.g. "Mon, Wed, Fri".
            /// </summary>
            public string WeekDays
            {
                get { return string.Join(", ", Enumerable.Range(0, 7).Where(d => WeekPlan(d) == 'H').Select(d => DTime.WeekDayNames3[d])); }
            }
        }

        private List<Line> lines_;

        protected override string DBTable()
        {
            return "client_schedules";
        }

        public DTime DateTo { get { return getDate("dateto"); } }

        public List<Line> Lines
        {
            get
            {
                if (lines_ == null)
                {
                    Line.List_t lines = new Line.List_t();
                    using (IDbConnection conn = DBUtils.OpenConnection)
                        Line.LoadList(DomainQuery.Command("select * from client_schedule_lines where schedule = @p0 order by id", conn, getUInt("id")), lines);
                    lines_ = lines;
                }
                return lines_;
            }
        }

        /// <summary>
        /// The first day of service: the first day from the plan's date, within its period, on
        /// which a line of some length is planned; null when none is.
        /// </summary>
        public DTime FirstDay
        {
            get
            {
                for (DateTime d = Date.Date; d < Date.Date.AddDays(7) && (DateTo == null || d <= DateTo.Date); d = d.AddDays(1))
                    if (Lines.Any(l => l.TotalLength > 0 && l.WeekPlan((int)d.DayOfWeek) == 'H'))
                        return new DTime(d);
                return null;
            }
        }

        private bool InForce(DateTime from, DateTime to)
        {
            return Date != null && Date.Date <= to.Date && (DateTo == null || DateTo.Date >= from.Date);
        }

        /// <summary>
        /// The plans of the profile in force on some day from..to, oldest first.
        /// </summary>
        public static Sql.BaseObject<Common.DataItem>.List_t ItemsOnDate(DateTime from, DateTime to, Profile profile)
        {
            Sql.BaseObject<Common.DataItem>.List_t items = new Sql.BaseObject<Common.DataItem>.List_t();
            items.AddRange(profile.GetItems(typeof(Schedule)).Where(i => ((Schedule)i).InForce(from, to)));
            return items;
        }

        /// <summary>
        /// The plan in force on the date (the latest begun), or null.
        /// </summary>
        public static Schedule ItemOnDate(DateTime date, Profile profile)
        {
            return (Schedule)profile.GetItems(typeof(Schedule)).LastOrDefault(i => ((Schedule)i).InForce(date, date));
        }
    }
}
