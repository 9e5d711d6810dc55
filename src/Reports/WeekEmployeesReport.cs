/*
 * Builds a landscape, paged attendance sheet for one seven-day window, with one row group per
 * employee who has a SELRABEX or RN visit in it. PreloadData must run first. It loads both kinds
 * of visits for the window, indexes them by employee, and collects the distinct employees in name
 * order. PrintPage is then called once per page. It draws the headers and day columns, adds
 * employee groups from currentEmployee onward until the page is full, and keeps currentEmployee
 * between calls so the next page resumes there.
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
    /// Weekly attendance sheet with one row group per employee who has at least one SELRABEX or RN visit
    /// in the week.
    /// </summary>
    public class WeekEmployeesReport : PrintReport
    {
        /// <summary>
        /// Employees to print, each listed once and in name order. The list is filled only from
        /// visits that have an employee assigned.
        /// </summary>
        private Employee.List_t employees_ = new Employee.List_t();
        /// <summary>
        /// SELRABEX visits of the week, read back per employee and date. It stays empty if either
        /// load failed.
        /// </summary>
        private SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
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
        /// Height of each text line in a group and of the gap after the group.
        /// </summary>
        private float rowHeight = 0.2f;
        private DateTime from_;
        private DateTime to_;
        /// <summary>
        /// Index into employees_ of the next employee to print. It is carried between PrintPage
        /// calls and reset when page 1 is printed.
        /// </summary>
        private int currentEmployee;

        /// <summary>
        /// Sets the window to dt through dt plus six days. The list of people comes from the visits
        /// themselves. If either load fails, both indexes and employees_ stay empty, the sheet has
        /// only headers, and the return value reports the failure.
        /// </summary>
        public bool PreloadData(IDbConnection conn, DateTime dt)
        {
            pssvisits_.Clear();
            rnvisits_.Clear();
            employees_.Clear();
            // Ids already added, so an employee with many visits is fetched and listed once.
            List<uint> eids = new List<uint>();

            from_ = dt;
            to_ = dt.AddDays(6);


            SELRABEXVisit.List_t pssvl = new SELRABEXVisit.List_t();
            RNVisit.List_t rnvl = new RNVisit.List_t();

            bool ok = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), pssvl);
            ok = ok ? RNVisit.LoadList(DBUtils.OpenConnection, new DTime(from_), new DTime(to_), rnvl, null) : ok;

            if (ok)
            {
                foreach (SELRABEXVisit v in pssvl)
                {
                    pssvisits_.Add(v);
                    // Visits with no employee, shown by an id of 0, are still indexed but add
                    // nobody to the list.
                    if (v.EmployeeId > 0 && !eids.Contains(v.EmployeeId))
                    {
                        eids.Add(v.EmployeeId);
                        employees_.Add(Employee.Get(v.EmployeeId));
                    }
                }
                foreach (RNVisit v in rnvl)
                {
                    rnvisits_.Add(v);
                    if (v.EmployeeId > 0 && !eids.Contains(v.EmployeeId))
                    {
                        eids.Add(v.EmployeeId);
                        employees_.Add(Employee.Get(v.EmployeeId));
                    }
                }
                // Sorting happens after both visit lists are read, so SELRABEX and RN employees are
                // mixed in a single name order.
                employees_ = Employee.NameOrdered(employees_);
            }
            return ok;
        }

        /// <summary>
        /// The filter's day is used as the first day of the window as it is.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            return PreloadData(conn, Filter.Day.Date);
        }

        public WeekEmployeesReport()
        : base("Weekly Employees Attendance")
        {
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }

        /// <summary>
        /// Uses the same page layout as the client sheet. It places the page number, the title row
        /// and the Sunday-to-Saturday day header, then adds whole employee groups while freeHeight
        /// stays positive.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            if (currentPage_ == 1)
                currentEmployee = 0;
                                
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

            // Column 0 holds the employee. Columns 1 to 7 are indexed by DayOfWeek, so Sunday is
            // always column 1 whatever day the window starts on.
            RepTable.Table t = mt.AddTable(0, mt.Rows.Count, 8, 1);
            t.Width = mt.Width;
            for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
            {
                t.Add(1 + (int)(dt.DayOfWeek), 0,
                    DTime.WeekDayNames3[(int)(dt.DayOfWeek)]
                        + "\n" + DTime.ToMMddyyyy(dt, "/"), styleSmaller);
                t.GetCell(1 + (int)dt.DayOfWeek, 0).outerBorderWidth = 0.01f;
            }
            // The day header has two lines, the weekday and the date, so it gets twice rowHeight.
            t.Rows[0].Height = 2 * rowHeight;
            freeHeight -= 2 * rowHeight;
            t.outerBorderWidth = 0.01f;

            // go on as they fit
            while (freeHeight > 0 && currentEmployee < employees_.Count)
            {
                // try to add employees' lines
                Employee c = employees_[currentEmployee];
                // A null entry is passed over and ends the page, and another page is requested.
                if (c == null)
                {
                    currentEmployee++;
                    e.HasMorePages = true;
                    break;
                }
                int newRows = 1;
                int row = t.Rows.Count;
                string nn = c.FullName;
                // Employee phones are cleaned like client phones: spaces and dashes are trimmed at
                // both ends, and a value still ending in ')' is dropped. Each phone kept adds a
                // line and one to newRows.
                string p1 = (c.getString("phone1")).Trim(new char[] {' ', '-'});
                if (p1.EndsWith(")"))
                    p1 = "";
                string p2 = (c.getString("phone2")).Trim(new char[] { ' ', '-' });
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

                // Lines per weekday, keyed 0 (Sunday) to 6 like DayOfWeek. There is no plan part
                // here, and every line comes from a visit.
                Dictionary<int, List<string>> visitl = new Dictionary<int, List<string>>();
                for (int wd = 0; wd <= 6; wd++)
                {
                    visitl[wd] = new List<string>();
                }
                for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
                {
                    int wd = (int)dt.DayOfWeek;
                    // Get is called here with the employee's id and false. The client sheet calls
                    // it with a client id and true.
                    foreach (SELRABEXVisit v in pssvisits_.Get(c.Id, dt, false))
                    {
                        // Each visit adds its shift interval. When a client is set, it also adds
                        // the client's name and the client's kept phones.
                        visitl[wd].Add(v.Shift.IntervalInfo);
                        if (v.ClientId > 0)
                        {
                            string cln = Client.Get(v.ClientId, false).FullName;
                            // SELRABEX client names longer than 20 characters are split at the first
                            // comma into two lines to keep the day column narrow. RN client names
                            // are never split.
                            if (cln.Length > 20)
                            {
                                visitl[wd].Add(cln.Substring(0, cln.IndexOf(",")));
                                visitl[wd].Add(cln.Substring(1 + cln.IndexOf(",")));
                            }
                            else
                            {
                                visitl[wd].Add(cln);
                            }
                            ClientPhones p = ClientAddressService.GetPhones(Client.Get(v.ClientId, false));
                            string cp1 = (p.Phone1 ?? "").Trim(new char[] { ' ', '-' });
                            if (cp1.EndsWith(")"))
                                cp1 = "";
                            string cp2 = (p.Phone2 ?? "").Trim(new char[] { ' ', '-' });
                            if (cp2.EndsWith(")"))
                                cp2 = "";
                            if (cp1.Length > 0)
                            {
                                visitl[wd].Add(cp1);
                            }
                            if (cp2.Length > 0)
                            {
                                visitl[wd].Add(cp2);
                            }
                        }
                    }
                    // RN visits follow the SELRABEX ones on the same day, with the client name
                    // always on one line.
                    foreach (RNVisit v in rnvisits_.Get(c.Id, dt, false))
                    {
                        visitl[wd].Add(v.Shift.IntervalInfo);
                        if (v.ClientId > 0)
                        {
                            string cln = Client.Get(v.ClientId, false).FullName;
                            visitl[wd].Add(cln);
                            ClientPhones p = ClientAddressService.GetPhones(Client.Get(v.ClientId, false));
                            string cp1 = (p.Phone1 ?? "").Trim(new char[] { ' ', '-' });
                            if (cp1.EndsWith(")"))
                                cp1 = "";
                            string cp2 = (p.Phone2 ?? "").Trim(new char[] { ' ', '-' });
                            if (cp2.EndsWith(")"))
                                cp2 = "";
                            if (cp1.Length > 0)
                            {
                                visitl[wd].Add(cp1);
                            }
                            if (cp2.Length > 0)
                            {
                                visitl[wd].Add(cp2);
                            }
                        }
                    }
                }
                // Each line takes its own row, from row downward, in its day column, with side
                // borders and a height of rowHeight.
                for (int wd = 0; wd <= 6; wd++)
                {
                    for (int i = 0; i < visitl[wd].Count; i++)
                    {
                        t.Add(1 + wd, row + i, visitl[wd][i], styleSmall + ";align:center");
                        t.Rows[row + i].Height = rowHeight;
                        t.GetCell(1 + wd, row + i).leftBorderWidth = 0.01f;
                        t.GetCell(1 + wd, row + i).rightBorderWidth = 0.01f;
                    }
                    // newRows grows to the longest day column, so the group is as tall as the
                    // taller of the name cell and the busiest day. For example, a name plus one
                    // phone gives 2, and a day with two visits of three lines each gives 6.
                    newRows = newRows < (visitl[wd].Count) ? (visitl[wd].Count) : newRows;
                }
                // The name cell spans the whole group.
                t.GetCell(0, row).RowSpan = newRows;
                for (DateTime dt = from_; dt <= to_; dt = dt.AddDays(1))
                {
                    int wd = (int)dt.DayOfWeek;
                    RepTable.Table.Cell cl = t.GetCell(wd + 1, row);
                    // A day with no entries gets a blank cell that spans the group, so the column
                    // borders stay unbroken.
                    if (cl == null)
                    {
                        t.Add(wd + 1, row, " ", "");
                        t.GetCell(wd + 1, row).RowSpan = newRows;
                        cl = t.GetCell(wd + 1, row);
                        cl.leftBorderWidth = 0.01f;
                        cl.rightBorderWidth = 0.01f;
                    }
                    // The top border on each day cell marks the start of this employee's group.
                    cl.topBorderWidth = 0.01f;
                }
                t.AddRowSpace(rowHeight);

                // estimate needed space
                float delta = 0;
                // delta is the height of every row this employee added, including any gap row.
                for (int r = row; r < t.Rows.Count; r++)
                {
                    delta += t.Rows[r].Height;
                }
                // An employee who would leave 0.2 or less is removed and retried whole on the next
                // page, since currentEmployee is not advanced; an employee taller than a whole page
                // is printed as far as it fits, as the first employee of its page.
                if (row > 1 && freeHeight - delta <= 0.2f)
                {
                    // can't add full Employee, truncate and journal it later
                    while (t.Rows.Count > row)
                    {
                        // Rows are dropped from the end back to row. For example, a freeHeight of
                        // 0.9 and a delta of 0.8 leave 0.1, so the employee moves to the next
                        // page.
                        t.RemoveRow(t.Rows.Count - 1);
                    }
                    e.HasMorePages = true;
                    break;
                }
                // The employee fits, so its height is taken from the page and the next employee is
                // tried.
                freeHeight -= delta;
                currentEmployee++;
            }
            mt.Print(g, ref clip);
            // The loop can stop because freeHeight is used up without setting HasMorePages, so it
            // is set here whenever employees remain.
            if (currentEmployee < employees_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
