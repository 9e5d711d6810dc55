/*
 * Builds a landscape, paged attendance sheet for one seven-day window that starts on the chosen
 * day. PreloadData must run first. It fixes the window, splits the active clients by provider type
 * into an RN list and a SELRABEX list joined by a null separator, and indexes both kinds of visits
 * in the week by client. PrintPage is then called once per page. It draws the headers and day
 * columns, then adds one row group per client from currentClient onward until the page is full,
 * and keeps currentClient between calls so the next page resumes where this one stopped.
 */
using System;
using SELRABEX;
using System.Net.Mail;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;

using cmdlib;

using TELBELIA.Persistence.Models;
using TELBELIA.Persistence.Facade.Common.Services;
using TELBELIA.DomainModel.Cloud.Common;

namespace Reports
{
    /// <summary>
    /// Weekly attendance sheet with one row group per client, RN clients first and then SELRABEX
    /// clients, each group starting on its own page.
    /// </summary>
    public class WeekClientsReport : PrintReport
    {
        /// <summary>
        /// Print order of clients: RN clients by name, one null separator, then SELRABEX clients by
        /// name. Each PreloadData call rebuilds it.
        /// </summary>
        private Client.List_t clients_ = new Client.List_t();
        /// <summary>
        /// SELRABEX visits of the week, read back per client and date in PrintPage. It stays empty
        /// if either visit load failed.
        /// </summary>
        private SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        /// <summary>
        /// RN visits of the week, filled and read the same way as pssvisits_.
        /// </summary>
        private RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();
        private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        private string style = "fontFamily:Arial;fontSize:10";
        private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        private string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        private Pen pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Height of each text line in a row group and of the gap after the group. The day header
        /// uses twice this.
        /// </summary>
        private float rowHeight = 0.2f;
        /// <summary>
        /// First day of the window. to_ is six days later, so the window holds seven dates and each
        /// weekday appears once.
        /// </summary>
        private DateTime from_;
        private DateTime to_;
        /// <summary>
        /// Index into clients_ of the next entry to print. It is the state carried from one
        /// PrintPage call to the next, and it is reset when page 1 is printed.
        /// </summary>
        private int currentClient;

         /// <summary>
         /// Sets the window to dt through dt plus six days and rebuilds the client list and the
         /// visit indexes. Returns false if either visit load fails. In that case both indexes stay
         /// empty but clients_ is still filled, so the sheet lists clients with their plan entries
         /// and no visits.
         /// </summary>
         public bool PreloadData(IDbConnection conn, DateTime dt)
        {
            pssvisits_.Clear();
            rnvisits_.Clear();
            
            from_ = dt;
            to_ = dt.AddDays(6);

            // Only clients active somewhere in the window are considered, already in name order,
            // so each group keeps that order.
            Client.List_t cls = Client.NameOrdered(Client.ActiveClients(from_, to_));
            Client.List_t pssc = new Client.List_t();
            Client.List_t rnc = new Client.List_t();
            clients_.Clear(); 

            foreach (Client c in cls)
            {
                // The program is read at the first day of the window. If that gives 0 it is read
                // again at the last day, so a client whose program starts mid-week is still
                // classified.
                uint pid = c.Program(from_);
                if (pid == 0)
                    pid = c.Program(to_);
                
                Billing.MedicaidProvider p = Billing.MedicaidProvider.FindByDBId(pid);
                                // Only SELRABEX and RN clients are listed. Clients with no program or
                                // another provider type are left out of the sheet.
                                if (p != null && p.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.SELRABEX)
                {
                    pssc.Add(c);
                }
                else if (p != null && p.ProviderType == TELBELIA.DomainModel.Billing.MedicaidProviderType.RN)
                {
                    rnc.Add(c);
                }
            };

            // The null entry separates the RN group from the SELRABEX group. PrintPage ends the page
            // when it reaches it, so SELRABEX clients always start on a fresh page.
            clients_.AddRange(rnc);
            clients_.Add(null);
            clients_.AddRange(pssc);
            
            SELRABEXVisit.List_t pssvl = new SELRABEXVisit.List_t();
            RNVisit.List_t rnvl = new RNVisit.List_t();

            bool ok = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), pssvl);
            // RN visits are loaded only if the SELRABEX load succeeded. Otherwise ok stays false.
            ok = ok ? RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rnvl, null) : ok;

            // Visits are copied into the per-client indexes only when both loads succeeded, so a
            // partial result is dropped.
            if (ok)
            {
                foreach (SELRABEXVisit v in pssvl)
                {
                    pssvisits_.Add(v);
                }
                foreach (RNVisit v in rnvl)
                {
                    rnvisits_.Add(v);
                }
            }

            return ok;
        }

        /// <summary>
        /// Uses the filter's day as the first day of the window as it is, so the week starts on
        /// whatever weekday was picked.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            return PreloadData(conn, Filter.Day.Date);
        }
        
        public WeekClientsReport()
        : base("Weekly Client Attendance")
        {
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        /// <summary>
        /// Lays out one page in a master table placed at the page's top-left corner. The order is a
        /// right-aligned page number, a title row with company name, report title and date range,
        /// the day header, and then as many whole client groups as fit. freeHeight starts at the
        /// page height and drops by each part placed.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            // Reaching page 1 resets the position, so printing the document again begins with the
            // first client.
            if (currentPage_ == 1)
                currentClient = 0;

            RepTable.Table mt = new RepTable.Table();
            mt.Location = new PointF(page.Left, page.Top);
            mt.Width = page.Width;
            mt.margin = 0;

            float freeHeight = page.Height;
            RectangleF clip = new RectangleF();

            RepTable.Table pg = mt.AddObjectRow(0, mt.Rows.Count,
                    new object[] { "Page " + currentPage_.ToString(),
                                style + ";align:right" }
                    , e.Graphics);
            pg.AdjustRows(e.Graphics);

            RepTable.Table tt = mt.AddObjectRow(0, mt.Rows.Count, 
                    new object[] { Company.Name, 
                                "fontFamily:Arial;fontSize:14;fontStyle:bold", 
                                " ", "",
                                "PCS ATTENDANCE", 
                                "fontFamily:Arial;fontSize:14;fontStyle:bold", 
                                DTime.ToMMddyyyy(from_, "/") + " - " + DTime.ToMMddyyyy(to_, "/"), 
                                "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right" },
                    e.Graphics, true);
            tt.Columns[0].AdjustWidthByCell(0, e.Graphics);
            tt.AdjustRows(e.Graphics);

            freeHeight -= pg.Rows[0].Height;
            freeHeight -= tt.Rows[0].Height;

            // Eight columns: column 0 holds the client name, and columns 1 to 7 hold the days.
            RepTable.Table t = mt.AddTable(0, mt.Rows.Count, 8, 1);
            t.Width = mt.Width;
            for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
            {
                // Columns follow DayOfWeek, not the offset from from_. With a week starting on a
                // Wednesday, Wednesday lands in column 4 and the following Sunday, Monday and
                // Tuesday land in columns 1 to 3, so the header always reads Sunday to Saturday.
                t.Add(1 + (int)(dt.DayOfWeek), 0, 
                    DTime.WeekDayNames3[(int)(dt.DayOfWeek)] 
                        + "\n" + DTime.ToMMddyyyy(dt, "/"), styleSmaller);
                t.GetCell(1 + (int)dt.DayOfWeek, 0).outerBorderWidth = 0.01f;
            }
            // The header row holds two lines, the weekday and the date, so it gets twice
            // rowHeight.
            t.Rows[0].Height = 2 *  rowHeight;
            freeHeight -= 2 * rowHeight;
            t.outerBorderWidth = 0.01f;

            // go on as they fit (the separator is taken even when a client taller than the page
            // has used it all)
            while (currentClient < clients_.Count && (freeHeight > 0 || clients_[currentClient] == null))
            {
                // try to add clients' lines
                Client c = clients_[currentClient];
                // RN/SELRABEX separator: skip it and force a new page, even if space remains, when
                // clients are on this page and clients follow.
                if (c == null)
                {
                    currentClient++;
                    // A Rows.Count of 1 means only the header row is on the page. A separator met
                    // there, for example when there are no RN clients, is passed without breaking
                    // the page.
                    if (t.Rows.Count == 1) continue;
                    // If the separator was the last entry, because there are no SELRABEX clients,
                    // no further page is requested.
                    e.HasMorePages = currentClient < clients_.Count;
                    break;
                }
                ClientPhones p = ClientAddressService.GetPhones(c);
                int newRows = 1;
                int row = t.Rows.Count;
                string nn = c.FullName;
                // Spaces and dashes are trimmed from both ends, and a value that still ends in ')'
                // counts as no phone: '(555) - ' becomes '(555)' and is dropped. Each phone kept
                // adds a line under the name and one to newRows.
                string p1 = (p.Phone1 ?? "").Trim(new char[] { ' ', '-' });
                if (p1.EndsWith(")"))
                    p1 = "";
                string p2 = (p.Phone2 ?? "").Trim(new char[] { ' ', '-' });
                if (p2.EndsWith(")"))
                    p2 = "";
                if (p1.Length > 0)
                {
                    nn += "\n" + p1;
                    newRows++;
                }
                if (p2.Length > 0)
                {
                    nn += "\n" + p2;
                    newRows++;
                }
                t.Add(0, row, nn, style + ";align:center");
                t.GetCell(0, row).topBorderWidth = 0.01f;
                // Column 0 is widened to fit this name cell.
                t.Columns[0].AdjustWidthByCell(row, e.Graphics);
                t.Rows[row].Height = rowHeight;

                // Text lines per weekday for this client, keyed 0 (Sunday) to 6 like DayOfWeek.
                // wplan holds planned units and visitl holds visit details.
                Dictionary<int, List<string>> wplan = new Dictionary<int, List<string>>();
                Dictionary<int, List<string>> visitl = new Dictionary<int, List<string>>();
                for (int wd = 0; wd <= 6; wd++)
                {
                    wplan[wd] = new List<string>();
                    visitl[wd] = new List<string>();
                }
                for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
                {
                    int wd = (int)dt.DayOfWeek;
                    // The schedule counts only on days the client is active. A schedule line
                    // contributes on a day when its week plan has 'H' for that weekday, and it is
                    // shown as its total length followed by 'U', so a length of 4 gives '4U'.
                    Client.Schedule s = c.Active(dt) 
                        ? Client.Schedule.ItemOnDate(dt, c.Profile) : null;
                    if (s != null)
                    foreach (Client.Schedule.Line l in s.Lines)
                    {
                        if (l.TotalLength > 0 && l.WeekPlan(wd) == 'H')
                        {
                            wplan[wd].Add(l.TotalLength.ToString() + "U");
                        }
                    }
                    // Each visit adds its shift interval. When an employee is assigned, it also
                    // adds that employee's name and the phones kept after the same cleaning used
                    // for the client.
                    foreach (SELRABEXVisit v in pssvisits_.Get(c.Id, dt, true))
                    {
                        visitl[wd].Add(v.Shift.IntervalInfo);
                        if (v.EmployeeId > 0)
             
                        {
                            visitl[wd].Add(Employee.Get(v.EmployeeId).FullName);
                            string ep1 = (Employee.Get(v.EmployeeId).getString("phone1")).Trim(new char[] {' ', '-'});
                            if (ep1.EndsWith(")"))
                                ep1 = "";
                            string ep2 = (Employee.Get(v.EmployeeId).getString("phone2")).Trim(new char[] { ' ', '-' });
                            if (ep2.EndsWith(")"))
                                ep2 = "";
                            if (ep1.Length > 0)
                            {
                                visitl[wd].Add(ep1);
                            }
                            if (ep2.Length > 0)
                            {
                                visitl[wd].Add(ep2);
                            }
                        }
                    }
                    // RN visits follow the SELRABEX ones on the same day, in the same format.
                    foreach (RNVisit v in rnvisits_.Get(c.Id, dt, true))
                    {
                        visitl[wd].Add(v.Shift.IntervalInfo);
                        if (v.EmployeeId > 0)
                        {
                            visitl[wd].Add(Employee.Get(v.EmployeeId).FullName);
                            string ep1 = (Employee.Get(v.EmployeeId).getString("phone1")).Trim(new char[] { ' ', '-' });
                            if (ep1.EndsWith(")"))
                                ep1 = "";
                            string ep2 = (Employee.Get(v.EmployeeId).getString("phone2")).Trim(new char[] { ' ', '-' });
                            if (ep2.EndsWith(")"))
                                ep2 = "";
                            if (ep1.Length > 0)
                            {
                                visitl[wd].Add(ep1);
                            }
                            if (ep2.Length > 0)
                            {
                                visitl[wd].Add(ep2);
                            }
                        }
                    }
                }
                // Within each day column the plan lines come first, from row downward, and the
                // visit lines sit directly under them. Each line gets its own row of height
                // rowHeight.
                for (int wd = 0; wd <= 6; wd++)
                {
                    for (int i = 0; i < wplan[wd].Count; i++)
                    {
                        t.Add(1 + wd, row + i, wplan[wd][i], styleBold + ";align:center");
                        t.Rows[row + i].Height = rowHeight;
                        t.GetCell(1 + wd, row + i).leftBorderWidth = 0.01f;
                        t.GetCell(1 + wd, row + i).rightBorderWidth = 0.01f;
                    }
                    for (int i = 0; i < visitl[wd].Count; i++)
                    {
                        t.Add(1 + wd, row + i + wplan[wd].Count, visitl[wd][i], styleSmall + ";align:center");
                        t.Rows[row + i + wplan[wd].Count].Height = rowHeight;
                        t.GetCell(1 + wd, row + i + wplan[wd].Count).leftBorderWidth = 0.01f;
                        t.GetCell(1 + wd, row + i + wplan[wd].Count).rightBorderWidth = 0.01f;
                    }
                    // newRows becomes the tallest of the name cell and all the day columns. For
                    // example, a name with two phones gives 3 and a day with one plan line and
                    // four visit lines gives 5, so newRows is 5.
                    newRows = newRows < (wplan[wd].Count + visitl[wd].Count) ? (wplan[wd].Count + visitl[wd].Count) : newRows;
                }
                // The name cell spans the whole group.
                t.GetCell(0, row).RowSpan = newRows;
                for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
                {
                    int wd = (int)dt.DayOfWeek;
                    RepTable.Table.Cell cl = t.GetCell(wd + 1, row);
                    // A day with no entries gets a blank cell that spans the group, so its side
                    // borders run the full height.
                    if (cl == null)
                    {
                        t.Add(wd + 1, row, " ", "");
                        t.GetCell(wd + 1, row).RowSpan = newRows;
                        cl = t.GetCell(wd + 1, row);
                        cl.leftBorderWidth = 0.01f;
                        cl.rightBorderWidth = 0.01f;
                    }
                    // Each day cell at the group's first row gets a top border, which draws the
                    // line separating this client from the one above.
                    cl.topBorderWidth = 0.01f;
                }
                t.AddRowSpace(rowHeight);
                     
                // estimate needed space
                float delta = 0;
                // delta sums every row from row to the end of the table, which covers all rows
                // this client added, including any added by AddRowSpace.
                for (int r = row; r < t.Rows.Count; r++)
                {
                    delta += t.Rows[r].Height;
                }
                // The whole client must fit with more than 0.2 to spare. Otherwise its rows are
                // removed and currentClient is not advanced, so the client is printed whole on the
                // next page; a client taller than a whole page is printed as far as it fits, as
                // the first client of its page.
                if (row > 1 && freeHeight - delta <= 0.2f)
                {
                    // can't add full client, truncate and journal it later
                    while (t.Rows.Count > row)
                    {
                        // Rows are removed from the end back to row, which leaves the table as it
                        // was before this client. For example, a freeHeight of 1.1 and a delta of
                        // 1.0 leave 0.1, which is at most 0.2, so the client is removed.
                        t.RemoveRow(t.Rows.Count - 1);
                    }
                    e.HasMorePages = true;
                    break;
                }
                // The client fits, so its height is taken from the page and the next entry is
                // tried.
                freeHeight -= delta;
                currentClient++;
            }
            // The whole page, headers and every placed group, is drawn at once after the layout is
            // done.
            mt.Print(g, ref clip);
            // Set whenever clients remain, including when the loop stopped because freeHeight ran out.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
