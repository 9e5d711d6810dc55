/*
 * Builds a landscape, multi-page schedule document for one RN. For each client it shows the RN's
 * last status 2 visit on or before a start day and first status 1 visit on or after it. It also
 * lists the visits loaded for that client over the seven days from that day. Load runs a SQL query
 * and a visit load, then fills the parallel lists records and lines, ordered by client name or by
 * ZIP. Create then spreads those rows over pages with Add and Border, using cnt_ to count the text
 * lines on the current page. Load must be called before Create.
 */
using System;
using SELRABEX;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using static Sql;
using CMN;
using CMN.DBRecord;
using Common;
using CustomForms;
using DBC;
using Configurator;

using Common.Report.Tool3;

using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common.Services;

namespace Reports
{
    /// <summary>
    /// RN Schedule Report  
    /// </summary>
    public class RNScheduleReport : Common.Report.Tool3.Document
    {
        /// <summary>
        /// Grouping policy
        /// </summary>
        string sort_;

        /// <summary>
        /// reports the schedule for this rn
        /// </summary>
        uint rn_;
        /// <summary>
        /// number of lines on the current page
        /// </summary>
        int cnt_;
        /// <summary>
        /// name
        /// </summary>
        public override string Name
        {
            get
            {
                return "RN Schedule Report";
            }
        }
        /// <summary>
        /// rows of the report, one per client
        /// </summary>
        List<List<string>> records = new List<List<string>>();
        /// <summary>
        /// nuber of lines per client
        /// </summary>
        List<int> lines = new List<int>();
        /// <summary>
        /// creates the report
        /// </summary>
        /// <param name="sort">type of sort: Client Name/ZIP</param>
        public RNScheduleReport(string sort)
        {
            // sort_ is only compared with "ZIP"; any other value orders rows by client full name.
            sort_ = sort;
            Landscape = true;
            AskPage = true;
        }
        /// <summary>
        /// loads the report
        /// </summary>
        /// <param name="conn">open connection</param>
        /// <param name="dt">start day of the period</param>
        /// <param name="rn">RN</param>
        /// <returns></returns>
        public bool Load(IDbConnection conn, DateTime dt, uint rn)
        {
            rn_ = rn;
            // Both lists are cleared together; Create relies on lines[k] being the line count of
            // records[k].
            records.Clear();
            lines.Clear();

            // For each client, rf takes the earliest visit of employee {0} on or after day {1}
            // with status 1, and rp takes the latest on or before {1} with status 2. The left join
            // keeps clients with no such earlier visit, whose pastdate is then null. Clients with
            // no qualifying status 1 visit do not appear at all.
            string sql =
                             "select rf.rndate as futuredate,rf.client,rp.rndate as pastdate from " +
                         "(select min(rn.date) as rndate,rn.client from rn_visits rn " +
                         "where rn.employee = {0} and rn.date >= {1} and rn.status=1  group by rn.client ) rf " +
                          " left outer join ( select max(rn.date) as rndate,rn.client from rn_visits rn where rn.employee = {0} and rn.date <= {1} and rn.status=2 " +
                         "group by rn.client )  rp on rp.client = rf.client " ;
            SELRABEXVisit.List_t visits = new SELRABEXVisit.List_t();
           Dictionary<uint,SELRABEXVisit.List_t> otherEmployees = new Dictionary<uint, SELRABEXVisit.List_t>();
            // {0} is filled with the RN id and {1} with the day as formatted by
            // SqlMacros.SqlValue.
            string sqlCommand = string.Format(sql, rn, SqlMacros.SqlValue(dt));

            Item.List_t al = new Item.List_t();
            bool ret = Item.LoadList(SqlMacros.QueryCommand(sqlCommand, conn, null), al);
            // Visits are loaded only if the query succeeded, over seven days: dt through dt + 6.
            ret = ret ? SELRABEXVisit.LoadList(conn, new DTime(dt), new DTime(dt.AddDays(6)), visits) : ret;
            if (ret)
            {
                // Groups the week's visits by client id so each report row can list its own.
                foreach (SELRABEXVisit v in visits)
                {
                    if (!otherEmployees.ContainsKey(v.ClientId))
                    {
                        otherEmployees[v.ClientId] = new SELRABEXVisit.List_t();
                    }
                    otherEmployees[v.ClientId].Add(v);
                }
                // SortedList keeps the keys in order, which sets the output order; clients sharing
                // a key stay together in load order.
                SortedList<string, List<List<string>>> recs = new SortedList<string, List<List<string>>>();
                SortedList<string, List<int>> lns = new SortedList<string, List<int>>();
                foreach (Record r in al)
                {
                    // Four text lines for the client cell to start with: name, phones, street, and
                    // city line; an apartment adds one.
                    int n = 4;
                    DTime fd = r.getDate("futuredate");
                    DTime pd = r.getDate("pastdate");
                    Client c = Client.Get(r.getUInt("client"), false);
                    if (c != null)
                    {
                        BaseClientAddress address = ClientAddressService.GetReal(c);
                        // Four cells: client and address, week schedule, previous visit date, next
                        // visit date.
                        List<string> record = new List<string>(new string[] { "", "", "", "" });

                        string key = c.FullName;
                        if (c != null)
                        {
                            string add = address.Address + ", ";
                            if (address.Room.Length > 0)
                            {
                                add = add + "\nAPT: " + address.Room;
                                n++;
                            }
                            add = add + "\n" + address.City + " " + address.State + ", " + address.Zip;
                            record[0] = c.FullName + "\n" +
                                ClientAddressService.GetPhonesString(c) + "\n" +
                                add;
                            if (sort_ == "ZIP")
                            {
                                // With ZIP sorting, the key is the ZIP, a dash, then the street,
                                // so rows group by ZIP and then by street.
                                key = address.Zip + "-" + address.Address;
                            }
                        }
                        // pd is null for clients with no earlier status 2 visit, because of the
                        // left join.
                        record[2] = DTime.ToMMddyyyy(pd, "/");
                        record[3] = DTime.ToMMddyyyy(fd, "/");
                        List<string> e = new List<string>();
                        if (otherEmployees.ContainsKey(c.Id))
                        {
                            // s holds the last employee header written, so consecutive visits by
                            // the same employee share one header line. An employee who appears
                            // again after another employee gets a new header.
                            string s = null;
                            foreach (SELRABEXVisit vis in otherEmployees[c.Id])
                            {
                                Employee emp = Employee.Get(vis.EmployeeId);
                                if (emp != null)
                                {
                                    string p1 = emp.getString("phone1");
                                    string p2 = emp.getString("phone2");
                                    // Trimming commas, spaces and dashes removes separators left
                                    // over when a phone field is empty.
                                    string en = emp.FullName + ", " + (p1 + ", " + p2).Trim(new char[] { ',', ' ', '-' });
                                    if (en != s)
                                    {
                                        s = en;
                                        e.Add(s);
                                    }
                                    e.Add(DTime.ToMMddyyyy(vis.Date, "/") + " " + vis.Shift.IntervalInfo);
                                }
                            }
                            // The row height in lines is the larger of the client cell and the
                            // schedule cell. For example, 3 visits by employees A, B, A give 3
                            // headers plus 3 visit lines, so 6 schedule lines against 4 or 5
                            // client lines.
                            n = Math.Max(n, e.Count);
                        }
                        record[1] = string.Join("\n", e.ToArray());
                        if (!recs.ContainsKey(key))
                        {
                            recs[key] = new List<List<string>>();
                            lns[key] = new List<int>();
                        }
                        recs[key].Add(record);
                        lns[key].Add(n);
                    }
                }
                // Flattening in key order keeps records and lines aligned index for index.
                foreach (string k in recs.Keys)
                {
                    records.AddRange(recs[k]);
                    lines.AddRange(lns[k]);
                }
            }
            // False if either the query or the visit load failed; records then stays empty.
            return ret;
        }
        /// <summary>
        /// Starts a new page with two tables: a one-cell table holding the RN's name, then the
        /// column-header table that data rows are added to. cnt_ restarts at zero for the page.
        /// </summary>
        private Table Add()
        {
            Page page = AddPage();

            Table table = page.Table.AppendTable(0);

            table.Append(new object[] { Employee.Get(rn_).FullName });


            table = page.Table.AppendTable();
            table.Append(new object[]{"Client\\Address", "Week Schedule", "Prev. SV", "Next SV."});
            table.SetColumnWidth(Table.Column.SizePolicy.Optimal);

            cnt_ = 0;

            return table;

        }
        /// <summary>
        /// produces the Document
        /// </summary>
        public override void Create()
        {
            // Page budget in text lines, compared with the per-row counts built by Load.
            int maxLines = 40;
            Table table = Add();
            for (int k = 0; k < records.Count; k++)
            {
                int n = lines[k];
                // Moves to a new page when the row would go over the budget; e.g. cnt_ 37 plus n 5
                // gives 42 > 40. A row of 40 lines or more is never moved, since a fresh page
                // could not hold it either.
                if (n + cnt_ > maxLines && n < maxLines)
                {
                    Border(table);
                    table = Add();
                }
                List<string> r  = records[k];
                int rw = table.Rows.Count;
                for (int j = 0; j < r.Count; j++)
                {
                    // Each string goes into column j of the new row, so the four record cells line
                    // up under the four headers.
                    table.Add(j, rw, new object[]{r[j] });
                }
                cnt_ += n;
            }
            // The last page's table needs borders too, since the loop only borders a table when it
            // leaves it.
            Border(table);
        }
    
        /// <summary>
        /// Sets a thin outer border on every cell of the table, then re-applies optimal column
        /// sizing.
        /// </summary>
        private void Border(Table tbl)
        {
            for (int j = 0; j < tbl.Rows.Count; j++)
            {
                for (int i = 0; i < tbl.Columns.Count; i++)
                {
                    tbl.GetItem(i, j).CellStyle.outerBorderWidth_ = 0.01f;
                }
            }
            tbl.SetColumnWidth(Table.Column.SizePolicy.Optimal, 0, 1);
        }
    }
}
