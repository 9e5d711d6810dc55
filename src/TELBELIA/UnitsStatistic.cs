using System;
using System.Collections.Generic;
using System.Data;

namespace TELBELIA.DomainModel.Billing
{
    /// <summary>
    /// The visits and units of one department (PCS or RN), month, unit step and visit status.
    /// </summary>
    public class UnitsStatisticRecord : CMN.DBItem<UnitsStatisticRecord>
    {
        public string Department { get { return getString("department"); } }
        public int Year { get { return getInt("year"); } }
        public string Month { get { return DTime.Months[getInt("month") - 1]; } }
        // year and month as one number that sorts by time
        public int MonthId { get { return Year * 100 + getInt("month"); } }
        public string UnitType { get { return global::Common.StepType.Steps[getInt("step")].Name; } }
        public string Status
        {
            get { return Department == "RN" ? ((RNVisit.Statuses)getInt("status")).ToString() : ((SELRABEX.SELRABEXVisit.Statuses)getInt("status")).ToString(); }
        }
        public int Visits { get { return getInt("visits"); } }
        public uint Units { get { return getUInt("units"); } }
    }
}

namespace TELBELIA.Persistence.Billing
{
    using TELBELIA.DomainModel.Billing;

    public static class UnitsStatisticRecordFacade
    {
        /// <summary>
        /// Counts and sums the PCS and RN visits of from's month through to's month (whole months).
        /// </summary>
        public static List<UnitsStatisticRecord> GetRecords(IDbConnection conn, DateTime from, DateTime to)
        {
            string q = "select '{0}' department, year(date) year, month(date) month, step, status, count(*) visits, sum(len) units from {1}"
                + " where date >= @p0 and date < @p1 group by year(date), month(date), step, status";
            IDbCommand cmd = DomainQuery.Command(string.Format(q, "PCS", "selrabex_visits") + " union all " + string.Format(q, "RN", "rn_visits"), conn,
                new DateTime(from.Year, from.Month, 1), new DateTime(to.Year, to.Month, 1).AddMonths(1));
            CMN.DBItem<UnitsStatisticRecord>.List_t l = new CMN.DBItem<UnitsStatisticRecord>.List_t();
            UnitsStatisticRecord.LoadList(cmd, l);
            return l;
        }
    }
}
