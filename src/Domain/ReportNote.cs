using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// A note on a client and a date, printed on the attendance reports next to that day's visits.
/// </summary>
public class ReportNote : Sql.IdObject<ReportNote>
{
    /// <summary>
    /// The notes of a report by client, then by date.
    /// </summary>
    public class ClientDict_t : Dictionary<uint, SortedList<DateTime, Sql.BaseObject<ReportNote>.List_t>> { }

    protected override string DBTable()
    {
        return "report_notes";
    }

    public uint ClientId { get { return getUInt("client"); } }
    public DateTime Date { get { return getDate("date").Date; } }
    public string Text { get { return getString("text"); } }

    /// <summary>
    /// The notes dated from..to, of one client or, for client 0, of all, by date.
    /// </summary>
    public static bool Load(DateTime from, DateTime to, uint client, IDbConnection conn, Sql.BaseObject<ReportNote>.List_t result)
    {
        return LoadList(DomainQuery.Command("select * from report_notes where date >= @p0 and date <= @p1 and (@p2 = 0 or client = @p2) order by date, id",
            conn, from.Date, to.Date, client), result);
    }

    /// <summary>
    /// The first note of the client on the date, or null.
    /// </summary>
    public static ReportNote Get(uint client, DateTime date, ClientDict_t notes)
    {
        SortedList<DateTime, Sql.BaseObject<ReportNote>.List_t> days;
        Sql.BaseObject<ReportNote>.List_t list;
        if (notes.TryGetValue(client, out days) && days.TryGetValue(date.Date, out list) && list.Count > 0)
            return list[0];
        return null;
    }
}

namespace Log
{
    /// <summary>
    /// A client's feedback on a date, printed on the daily feedback report.
    /// </summary>
    public class ClientNote : Sql.IdObject<ClientNote>
    {
        protected override string DBTable()
        {
            return "client_notes";
        }

        public uint ClientId { get { return getUInt("client"); } }
        public DateTime Date { get { return getDate("date").Date; } }
        public string Text { get { return getString("text"); } }

        /// <summary>
        /// The notes dated from..to, of one client or, for client 0, of all, by date.
        /// </summary>
        public static bool Load(DateTime from, DateTime to, uint client, IDbConnection conn, Sql.BaseObject<ClientNote>.List_t result)
        {
            return LoadList(DomainQuery.Command("select * from client_notes where date >= @p0 and date <= @p1 and (@p2 = 0 or client = @p2) order by date, id",
                conn, from.Date, to.Date, client), result);
        }
    }
}
