using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Office work of an employee (emp_visits): a date and a shift, with a status.
/// </summary>
public class EmpVisit : Sql.IdObject<EmpVisit>
{
    // stored as its number, as the other visits store theirs
    public enum Statuses { Cancelled = 4 }

    protected override string DBTable()
    {
        return "emp_visits";
    }

    public static bool LoadList(IDbConnection conn, DTime from, DTime to, Sql.BaseObject<EmpVisit>.List_t result)
    {
        IDbCommand cmd = Command("select * from emp_visits where date >= @p0 and date <= @p1 order by date, start", conn, null,
            new object[] { from.Date, to.Date });
        return LoadList(cmd, result);
    }

    public uint EmployeeId { get { return getUInt("employee"); } }
    public DateTime Date { get { return getDate("date").Date; } }
    public Statuses Status { get { return (Statuses)getUInt("status"); } }

    // null when the row has no step or no units
    public Shift Shift
    {
        get
        {
            uint step = getUInt("step", 0), len = getUInt("len", 0);
            if (step == 0 || len == 0)
                return null;
            return new Shift((Common.StepType.Type)step, getDate("start").Value.TimeOfDay, len);
        }
    }

    /// <summary>
    /// Office visits by employee and date.
    /// </summary>
    public class PersonDict_t
    {
        public void Add(EmpVisit v)
        {
            if (!byemployee_.ContainsKey(v.EmployeeId))
                byemployee_[v.EmployeeId] = new Dictionary<DateTime, List_t>();
            if (!byemployee_[v.EmployeeId].ContainsKey(v.Date))
                byemployee_[v.EmployeeId][v.Date] = new List_t();
            byemployee_[v.EmployeeId][v.Date].Add(v);
        }

        public void Clear()
        {
            byemployee_.Clear();
        }

        // an empty list for a day without office work
        public List_t Get(uint employee, DateTime date)
        {
            if (!byemployee_.ContainsKey(employee) || !byemployee_[employee].ContainsKey(date))
                return new List_t();
            return byemployee_[employee][date];
        }

        public List_t GetVisits(uint employee)
        {
            List_t list = new List_t();
            if (byemployee_.ContainsKey(employee))
                foreach (List_t day in byemployee_[employee].Values)
                    list.AddRange(day);
            return list;
        }

        private readonly Dictionary<uint, Dictionary<DateTime, List_t>> byemployee_ = new Dictionary<uint, Dictionary<DateTime, List_t>>();
    }
}
