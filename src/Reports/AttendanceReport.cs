/*
 * Builds a landscape monthly attendance printout that lists the selected clients by program, with
 * one column per calendar week followed by Allow and Total columns. PreloadData fills clients_ as
 * a flat sequence: for each program, a header client whose LastName is shown as the program name,
 * then that program's clients in name order, then a null. PrintPage walks that sequence with
 * currentClient across successive calls, measuring each client block against the height left on
 * the page. A null always ends the page, so each program starts on a new page. PreloadData must
 * run before printing because PrintPage reads month_, year_, clients_, notes_ and pssvisits_.
 */
using System;
using SELRABEX;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Color = Main.Color;
using RepTable;
using static Sql;


namespace Reports
{
	public class AttendanceReport : PrintReport
	{
        /// <summary>
        /// Shown in the page title; it is updated when PrintPage reaches a program header entry.
        /// </summary>
        string programName = "";
        /// <summary>
        /// Notes keyed by client id, then by date, with a list of notes for each date. When this is
        /// null, PreloadData loads the notes for the month.
        /// </summary>
        private ReportNote.ClientDict_t notes_ = null;
        /// <summary>
        /// Flat print sequence built by PreloadData: header client, the program's clients, then
        /// null, repeated for each program.
        /// </summary>
        private BaseObject<Client>.List_t clients_ = new BaseObject<Client>.List_t();
        /// <summary>
        /// Visits kept by PreloadData, queried in PrintPage by client and day.
        /// </summary>
        private SELRABEXVisit.PersonDict_t pssvisits_ = new SELRABEXVisit.PersonDict_t();
        private RNVisit.PersonDict_t rnvisits_ = new RNVisit.PersonDict_t();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);
        /// <summary>
        /// Height in page units of the week header row and of the spacer row added after each
        /// client block.
        /// </summary>
        float rowHeight = 0.2f;

        Dictionary<int, uint> WeekCounts = new Dictionary<int, uint>();
        /// <summary>
        /// PrintPage rebuilds the month's first day from these, so they must be set before
        /// printing.
        /// </summary>
        int month_, year_;
        /// <summary>
        /// Index into clients_ that persists between PrintPage calls, so the next page resumes
        /// where the last one stopped.
        /// </summary>
        int currentClient;
        /// <summary>
        /// Each entry holds the first and last day of one Sunday-to-Saturday week, clipped to the
        /// month.
        /// </summary>
        List<DateTime[]> weeks = new List<DateTime[]>();

        /// <summary>
        /// Notes given here are used as they are, so PreloadData skips loading them.
        /// </summary>
        public AttendanceReport(ReportNote.ClientDict_t notes) : base("Monthly Attendance")
        {
            notes_ = notes;
            doc_.DefaultPageSettings.Landscape = true;
        }

		/// <summary>
		/// Sets the month and loads the clients active in it, without program headers or null
		/// markers.
		/// </summary>
		public AttendanceReport(int year, int month)
		{
			DateTime day = new DateTime(year, month, 1);
			month_ = month;
			year_ = year;
			clients_ = Client.ActiveClients(day, day.AddMonths(1).AddDays(-1));
            doc_.DefaultPageSettings.Landscape = true;
		}

        /// <summary>
        /// dt is taken as the first day of the month. The report covers dt through
        /// dt.AddMonths(1).AddDays(-1), so any other day would cover a span that crosses into the
        /// next month. Returns false if the SELRABEX or RN visits fail to load.
        /// </summary>
        public bool PreloadData(IDbConnection conn, DateTime dt, List<uint> plist, List<uint>clientIdList)
        {
            pssvisits_.Clear();
            month_ = dt.Month;
            year_ = dt.Year;

            // Loaded notes are grouped by client, then by date, in a SortedList, so each date's
            // notes stay in one list.
            if(notes_ == null)
            {

                notes_ = new ReportNote.ClientDict_t();
                ReportNote.List_t list = new ReportNote.List_t();
                ReportNote.Load(dt, dt.AddMonths(1).AddDays(-1), 0,
                    DBUtils.OpenConnection, list);
                foreach (ReportNote n in list)
                {
                    if (!notes_.ContainsKey(n.ClientId))
                    {
                        notes_[n.ClientId] =
                            new SortedList<DateTime, ReportNote.List_t>();
                    }
                    if (!notes_[n.ClientId].ContainsKey(n.Date))
                    {
                        notes_[n.ClientId][n.Date] = new ReportNote.List_t();
                    }
                    notes_[n.ClientId][n.Date].Add(n);
                }
            }

            List<uint> plst = new List<uint>();
            foreach (uint pid in plist) { plst.Add(pid); }
            Dictionary<uint, Client.List_t> clientProg =
                new Dictionary<uint, Client.List_t>();
            // All clients active at some point in the month. A null or empty clientIdList keeps
            // every one of them.
            Client.List_t clients = Client.ActiveClients(dt,
                dt.AddMonths(1).AddDays(-1));

            if(clientIdList != null && clientIdList.Any()) clients.RemoveAll(x => !clientIdList.Contains(x.Id));


            // Sorting happens before grouping, so the clients within each program stay in name
            // order.
            clients = Client.NameOrdered(clients.ToArray());
            clients_.Clear();
            foreach(Client c in clients)
            {
				// A client is placed under the program it has on the first day it is active whose
				// program is selected. The break means a client appears under at most one program.
				// For example, a client first active on the 10th in a selected program is listed
				// there, even if the client moves to another selected program later.
				for (DateTime d = dt; d <= dt.AddMonths(1).AddDays(-1); d = d.AddDays(1))
                {
                    if(c.Active(d))
                    {
                        UInt32 progid = c.Program(d);
                        if(plst.Contains(progid))
                        {
                            if (!clientProg.ContainsKey(progid))
                                clientProg[progid] = new Client.List_t();
                            clientProg[progid].Add(c);
                            break;
                        }
                    }
                }
            }

            // For each program a header client is built from the program's full name. PrintPage
            // treats a client whose Id is 0 as a header and reads its LastName as the program
            // name.
            foreach(UInt32 progid in clientProg.Keys)
            {
                Client c = new Client(
                    ProgramManager.ProgramFullName(progid), "", "");
                clients_.Add(c);
                clients_.AddRange(clientProg[progid]);
                // Null ends the program's run and makes PrintPage finish the page.
                clients_.Add(null);
            }


            BaseObject<SELRABEXVisit>.List_t pssvisits = new BaseObject<SELRABEXVisit>.List_t();
            BaseObject<RNVisit>.List_t rnvisits = new BaseObject<RNVisit>.List_t();

            bool success = SELRABEXVisit.LoadList(DBUtils.OpenConnection,
                new DTime(dt), new DTime(dt.AddMonths(1).AddDays(-1)), pssvisits);
            // RN visits are loaded only when the SELRABEX load succeeded, so success reflects both
            // loads.
            success = success ? RNVisit.LoadList(DBUtils.OpenConnection,
                new DTime(dt), new DTime(dt.AddMonths(1).AddDays(-1)), rnvisits) : success;

            if (success)
            {
                foreach (SELRABEXVisit p in pssvisits)
                {
                    // SELRABEX visits are kept only when the client's program on the visit date is
                    // selected and the visit has an empty Code.
                    uint progid = Client.Get(p.ClientId, false).Program(p.Date);
                    if (plst.Contains(progid))
                    {
                        if (string.IsNullOrEmpty(p.Code))
                        {
                            pssvisits_.Add(p);
                        }
                    }
                }
                // RN visits are appended without any program or code filter.
                foreach (RNVisit r in rnvisits)
                {
                    rnvisits_.Add(r);
                }
            }

            return success;
        }

        /// <summary>
        /// Uses the filter's month when one is set, otherwise the first day of the current month.
        /// For example, on the 17th, AddDays(1 - 17) moves back 16 days to the 1st. Clients are not
        /// filtered by id.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            DateTime day;
            if(Filter.Month != null)
            {
                day = Filter.Month.Date;
            }
            else
            {
                day = DateTime.Now;
                day = day.AddDays(1 - DateTime.Now.Day).Date;
            }

            return PreloadData(conn, day, Filter.SeveralPrograms, null); 
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintPage(e, e.Graphics);
        }
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {
            DateTime day = new DateTime(year_, month_, 1);
            DateTime lastDay =day.AddMonths(1).AddDays(-1);

            // Weeks are split only on page 1, and currentClient is reset there, so printing again
            // starts from the first entry. For example, a 30-day month starting on a Wednesday
            // gives five weeks: Wed 1–Sat 4, Sun 5–Sat 11, Sun 12–Sat 18, Sun 19–Sat 25 and Sun
            // 26–Mon 30.
            if (currentPage_ == 1)
            {
                currentClient = 0;
                weeks = new List<DateTime[]>();
                for (DateTime d = day; d <= lastDay; d = d.AddDays(1))
                {
                    if (d == day || d.DayOfWeek == DayOfWeek.Sunday)
                    {
                        weeks.Add(new DateTime[]{d, d});
                    }
                    if (d == lastDay || d.DayOfWeek == (DayOfWeek.Saturday))
                    {
                        weeks[weeks.Count - 1][1] = d;
                    }
                }
            }

            Table tab = new Table();

            tab.Location = new PointF(page.Left, page.Top / 4);
            tab.Width = page.Width;
            tab.margin = 0;
            // H starts as the full page height and is reduced as rows are placed.
            float H = page.Height;

            RectangleF rect = new RectangleF();
            Table pageRow = tab.AddObjectRow(0, tab.Rows.Count, new object[]{ "Page " + currentPage_.ToString(), style + ";align:right" }, e.Graphics);
            pageRow.AdjustRows(e.Graphics);
            // The title row has the company name, a spacer, the attendance label with the program
            // name, and the month and year. Cell 2 is rewritten when a program header is reached.
            Table titleRow = tab.AddObjectRow(0, tab.Rows.Count, new object[]{ Company.Name,
                "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "",
                "PCS ATTENDANCE - " + programName,
                "fontFamily:Arial;fontSize:14;fontStyle:bold", 
                DTime.Months[month_ - 1] + ", " + year_.ToString(),
                "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right" }, e.Graphics);
            titleRow.Columns[0].AdjustWidthByCell(0, e.Graphics);
            titleRow.Columns[2].AdjustWidthByCell(0, e.Graphics);
            titleRow.AdjustRows(e.Graphics);

            // The page and title rows use up part of the page height.
            H -= pageRow.Rows[0].Height;
            H -= titleRow.Rows[0].Height;
            // Column 0 holds names and schedule lines, columns 1 to weeks.Count hold the weeks,
            // colCount is Allow and colCount + 1 is Total.
            int colCount = weeks.Count + 1;
			Table grid = tab.AddTable(0, tab.Rows.Count, 1, 1);
			grid.Width = tab.Width;
            // Each header shows the week's first date. The first week is prefixed with its weekday
            // name, a week longer than one day adds its end date, and the last week also adds its
            // end weekday.
            for (int i = 0; i < weeks.Count; ++i)
            {
                string str = DTime.ToMMddyyyy(weeks[i][0], "/");
                if(i == 0) str =
                    DTime.WeekDayNames3[(int)weeks[i][0].DayOfWeek] + ", " + str;

                if(weeks[i][0] != weeks[i][1])
                {
                    str += " - " + DTime.ToMMddyyyy(weeks[i][1], "/");
                    if(i == weeks.Count - 1) str += ", " + DTime.WeekDayNames3[(int)weeks[i][1].DayOfWeek];
                }
                grid.Add(i + 1, 0, str, styleSmaller);
                grid.GetCell(i + 1, 0).outerBorderWidth = 0.01f;
                grid.Rows[0].Height = rowHeight;
            }
            H -= rowHeight;
            grid.Add(colCount, 0, "Allow", styleSmall);
            grid.GetCell(colCount, 0).outerBorderWidth = 0.01f;
            grid.Columns[colCount].AdjustWidthByCell(0, e.Graphics);
            grid.outerBorderWidth = 0.01f;

            grid.Add(colCount + 1, 0, "Total", styleSmall);
            grid.GetCell(colCount + 1, 0).outerBorderWidth = 0.01f;
            grid.Columns[colCount + 1].AdjustWidthByCell(0, e.Graphics);
            // H is the height still free on this page. Each client block is measured after it is
            // built and removed again if it does not fit. The null that ends a program is taken
            // even when a block taller than the page has used it all.
            while(currentClient < clients_.Count && (H > 0 || clients_[currentClient] == null))
            {
                Client c = clients_[currentClient];
                // Skipping the null and breaking ends the page. HasMorePages is set only if
                // entries remain after it.
                if(c == null)
                {
                    ++currentClient;
                    e.HasMorePages = currentClient < clients_.Count;
                    break;
                }
                // A header row takes no grid height. It only sets the program name in the title
                // cell and in programName.
                if(c.Id == 0)
                {
                    Text txt = titleRow.GetCell(2, 0).Element as Text;
                    if(txt != null) txt.Value = "PCS ATTENDANCE - " + c.LastName;
                    programName = c.LastName;
                    titleRow.Columns[2].AdjustWidthByCell(0, e.Graphics);
                    ++currentClient;
                    continue;
                }

                // dt is the enroll date returned for the month's last day. Schedule items dated
                // before it are skipped, and a null dt skips them all.
                DTime dt = c.EnrollDate(lastDay, true);

				// r1 is the first grid row of this client's block. Every row from r1 on is
				// measured, and removed if the block does not fit.
				int r1 = grid.Rows.Count;
				grid.Add(0, r1, c.FullName, style + ";align:center");
                grid.GetCell(0, r1).outerBorderWidth = 0.01f;
                grid.Columns[0].AdjustWidthByCell(r1, e.Graphics);

                BaseObject<Common.DataItem>.List_t clientdata = Client.Schedule.ItemsOnDate(day, lastDay, c.Profile);
                // With no enroll date in the month, one blank cell spans all week columns plus
                // Allow and Total.
                if(dt == null || !DTime.IsBetween(dt.Date, day, lastDay))
                {
                    grid.Add(1, r1, " ", "");
                    grid.GetCell(1, r1).ColSpan = weeks.Count + 2;
                    grid.GetCell(1, r1).outerBorderWidth = 0.01f;
                }
                else
                {
                    // Otherwise the admission week gets a pink cell, and blank cells span the
                    // weeks before and after it. For example, with 5 weeks and admission in week 3
                    // (i = 2), column 1 spans 2, column 3 is pink and column 4 spans 5 - 2 - 1 =
                    // 2.
                    for(int i = 0; i < weeks.Count; ++i)
                    {
                        DateTime d1 = weeks[i][0];
                        DateTime d2 = weeks[i][1];
                        if(DTime.IsBetween(dt.Date, d1, d2))
                        {
                            string enrollInfo = "Admitted: " +
                                DTime.ToMMddyyyy(dt, "/");
                            DTime beginServices = null;
                            foreach(Client.Schedule item in clientdata)
                            {
                                DTime fd = item.FirstDay;
                                // Begin Services is the earliest schedule FirstDay on or after the
                                // admission date.
                                if(fd == null || fd.Date < dt.Date) continue;
                                if(beginServices == null || (fd != null && fd.Date < beginServices.Date))
                                    beginServices = fd;
                            }
                            if(beginServices != null) enrollInfo +=
                                "\nBegin Services:" + DTime.ToMMddyyyy(beginServices, "/");

                            grid.Add(i + 1, r1, enrollInfo,
                                styleSmall + ";cellBackColor:pink");
                            grid.Rows[r1].AdjustHeightByCell(i + 1, e.Graphics);
                            grid.GetCell(i + 1, r1).outerBorderWidth = 0.01f;


                            if(i > 0)
                            {
                                grid.Add(1, r1, " ", "");
                                grid.GetCell(1, r1).ColSpan = i;
                                grid.GetCell(1, r1).outerBorderWidth = 0.01f;
                            }
                            // An admission in the last week leaves no weeks to cover after it.
                            if(i >= weeks.Count - 1) break;
                            grid.Add(i + 2, r1, " ", "");
                            grid.GetCell(i + 2, r1).ColSpan = weeks.Count - i - 1;
                            grid.GetCell(i + 2, r1).outerBorderWidth = 0.01f;
                            break;
                        }
                    }
                }

                grid.Rows[r1].AdjustHeightByCell(0, e.Graphics);

                // total sums the scheduled units for the month (Allow), actual sums units of
                // billable or visited visits, and actual4allow also adds cancelled visits' units
                // for the percentage row.
                uint total = 0, actual = 0, actual4allow = 0;

                foreach(Client.Schedule item in clientdata)
                {
                    if(dt == null || item.Date.Date < dt.Date) continue;
                    uint w_total = 0;
                    uint w_allow = 0;
                    // r2 is the row for this schedule item. A notes row may follow it at r2 + 1.
                    int r2 = grid.Rows.Count;
                    // The first line is the item's date, followed by one line for each SELRABEX
                    // schedule line, such as its weekdays and its length in units.
                    List<string> hrs = new List<string>();

                    hrs.Add(DTime.ToMMddyyyy(item.Date, "/"));
                    Dictionary<int, uint> wkdayCount = new Dictionary<int, uint>();
                    // Indexed by DayOfWeek, 0 being Sunday. A day marked 'H' in a SELRABEX line's week
                    // plan adds that line's length in units.
                    for(int j = 0; j < 7; ++j) wkdayCount[j] = 0;
                    foreach (Client.Schedule.Line l in item.Lines)
                    {
                        if (l.TotalLength > 0 &&
                            l.Code.Equals("SELRABEX",
                            StringComparison.InvariantCultureIgnoreCase)
                        )
                        {
                            hrs.Add(l.WeekDays + " x " + l.TotalLength.ToString() + "U");
                            for (int d = 0; d < 7; ++d)
                            {
                                if (l.WeekPlan(d) == 'H')
                                {
                                    wkdayCount[d] += l.TotalLength;
                                }
                            }
                        }
                    }
                    // Items with no scheduled SELRABEX units get no row.
                    if(wkdayCount.Any(x => x.Value != 0))
                    {
                        grid.Add(0, r2, string.Join("\n", hrs.ToArray()), styleSmall);
                        grid.Columns[0].AdjustWidthByCell(r2, e.Graphics);
                        grid.Rows[r2].AdjustHeightByCell(0, e.Graphics);
                        grid.GetCell(0, r2).outerBorderWidth = 0.01f;

                        // Distinct notes found on the dates of this item's visits, printed under
                        // the item's row.
                        List<ReportNote> itemNotes = new List<ReportNote>();
                        for (int i = 0; i < weeks.Count; ++i)
                        {
                            Dictionary<uint, string> visits = new Dictionary<uint, string>();
                            Dictionary<uint, string> cancels = new Dictionary<uint, string>();
                            // Only days within the item's range on which the client is active
                            // count. Each such day adds that weekday's scheduled units. For
                            // example, a line of 4U planned for Monday and Wednesday adds 8 to
                            // w_allow for a full week inside the range.
                            for (DateTime d = weeks[i][0]; d <= weeks[i][1];
                                d = d.AddDays(1))
                            {
                                if (d < item.Date.Date) continue;
                                if (item.DateTo != null && d > item.DateTo.Date) continue;
                                if (!c.Active(d)) continue;
                                w_allow += wkdayCount[(int)d.DayOfWeek];
                                total += wkdayCount[(int)d.DayOfWeek];

                                // Billable or visited visits are grouped by shift length, such as
                                // "Mon, Wed x 4U". Cancelled visits are grouped by reason, and
                                // reason 0 prints "?".
                                foreach (SELRABEXVisit selrabex in
                                    pssvisits_.Get(c.Id, d, true))
                                {
                                    if (selrabex.Status == SELRABEXVisit.Statuses.Billable ||
                                        selrabex.Status == SELRABEXVisit.Statuses.Visited)
                                    {
                                        UInt32 vt = selrabex.Shift.Length;
                                        w_total += vt;
                                        actual += vt;
                                        actual4allow += vt;
                                        if (!visits.ContainsKey(vt))
                                            visits.Add(vt, DTime.WeekDayNames3[
                                                (int)selrabex.Date.DayOfWeek]);
                                        else visits[vt] += ", " + DTime.WeekDayNames3[
                                            (int)selrabex.Date.DayOfWeek];
                                    }
                                    else if (selrabex.Status == SELRABEXVisit.Statuses.Cancelled)
                                    {
                                        uint reason = selrabex.Reason;
                                        UInt32 vt = selrabex.Shift.Length;
                                        actual4allow += vt;
                                        if (!cancels.ContainsKey(reason))
                                        {
                                            cancels.Add(reason,
                                                DTime.WeekDayNames3[
                                                (int)selrabex.Date.DayOfWeek]);
                                        }
                                        else cancels[reason] += ", " +
                                            DTime.WeekDayNames3[
                                                (int)selrabex.Date.DayOfWeek];
                                    }
                                    // A note is looked up for each visit's date, whatever the
                                    // visit's status.
                                    ReportNote note =
                                        ReportNote.Get(c.Id, selrabex.Date, notes_);
                                    if(note != null)
                                    {
                                        if(!itemNotes.Contains(note)) itemNotes.Add(note);
                                    }
                                }

                            }

                            List<string> vs = new List<string>();

                            foreach (UInt32 dur in visits.Keys)
                                vs.Add(visits[dur] + " x " + dur.ToString() + "U");
                            foreach (UInt32 key in cancels.Keys)
                                vs.Add(cancels[key] + "  - " + (key == 0 ? "?" : CancelReason.Find(key).Code));

                            // When Add leaves no cell at that position, a blank cell is added
                            // before its border is set.
                            grid.Add(1 + i, r2, string.Join("\n", vs.ToArray()), styleSmall);
                            grid.Rows[r2].AdjustHeightByCell(1 + i, e.Graphics);
                            if(grid.GetCell(1 + i, r2) == null)
                            {
                                grid.Add(1 + i, r2, " ", "");
                            }
                            grid.GetCell(1 + i, r2).outerBorderWidth = 0.01f;
                        }
                        // w_allow and w_total cover the item across the whole month, not a single
                        // week.
                        grid.Add(colCount, r2, w_allow.ToString(), styleSmall);
                        grid.Add(colCount + 1, r2, w_total.ToString(), styleSmall);
                        grid.GetCell(colCount, r2).outerBorderWidth = 0.01f;
                        grid.GetCell(colCount + 1, r2).outerBorderWidth = 0.01f;
                        grid.Columns[colCount].AdjustWidthByCell(r2, e.Graphics);
                        grid.Columns[colCount + 1].AdjustWidthByCell(r2, e.Graphics);

                        // Notes go in a row under the item spanning the week columns. The name,
                        // Allow and Total cells span both rows.
                        if (itemNotes.Count > 0)
                        {
                            List<string> noteText = new List<string>();
                            foreach(ReportNote n in itemNotes)
                            {
                                noteText.Add(n.Text);
                            }

                            grid.Add(1, r2 + 1, string.Join("\n", noteText.ToArray()), "fontFamily:Arial;fontSize:7");
                            grid.GetCell(1, r2 + 1).ColSpan = weeks.Count;
                            grid.GetCell(1, r2 + 1).outerBorderWidth = 0.01f;
                            grid.GetCell(0, r2).RowSpan = 2;
                            grid.GetCell(colCount, r2).RowSpan = 2;
                            grid.GetCell(colCount + 1, r2).RowSpan = 2;
                            grid.Rows[r2 + 1].AdjustHeightByCell(1, e.Graphics);
                        }
                    }
                }
                // Client totals row: units scheduled over the month and units actually visited.
                int r3 = grid.Rows.Count;
				grid.Add(colCount, r3, total.ToString(), styleSmall);
				grid.GetCell(colCount, r3).outerBorderWidth = 0.01f;
				grid.Add(colCount + 1, r3, actual.ToString(), styleSmall);
				grid.GetCell(colCount + 1, r3).outerBorderWidth = 0.01f;
                grid.Rows[r3].AdjustHeightByCell(colCount, e.Graphics);

                // The percentage row is added only when units were scheduled, which avoids
                // dividing by zero. Cancelled units count toward it, and the result is capped at
                // 100%. For example, total 40 and actual4allow 30 give 75%.
                if(total > 0)
				{
                    r3 = grid.Rows.Count;
                    grid.Add(colCount, r3, "100%", styleSmall);
                    grid.GetCell(colCount, r3).outerBorderWidth = 0.01f;
                    grid.Add(colCount + 1, r3, actual4allow > total ? "100%" :
                        Math.Round(((float)actual4allow / total) * 100).ToString() + "%", styleSmall);
                    grid.GetCell(colCount + 1, r3).outerBorderWidth = 0.01f;
                    grid.Rows[r3].AdjustHeightByCell(colCount, e.Graphics);
				    grid.Columns[colCount].AdjustWidthByCell(r3, e.Graphics);
                    grid.Columns[colCount + 1].AdjustWidthByCell(r3, e.Graphics);
                }

                grid.AddRowSpace(rowHeight);

                // The week columns share equally whatever width is left after the name, Allow and
                // Total columns. h adds up the heights of this block's rows.
                float h = 0;
                float w = grid.Width - grid.Columns[0].Width
                    - grid.Columns[colCount].Width - grid.Columns[colCount + 1].Width;
                for(int i = 0; i < weeks.Count; ++i)
                {
                    grid.Columns[i + 1].Width = w/weeks.Count;
                }
                for(int i = r1; i < grid.Rows.Count; ++i)
                {
                    h += grid.Rows[i].Height;
                }
                // If the block does not fit, its rows are removed and currentClient is left
                // unchanged, so the same client is printed first on the next page; a block taller
                // than a whole page is printed as far as it fits, as the first block of its page.
                if(r1 > 1 && H - h <= 0)
                {
                    while(grid.Rows.Count > r1) grid.RemoveRow(grid.Rows.Count - 1);
                    e.HasMorePages = true;
                    break;
                }
                // The block fits, so its height is taken from the space left and the next entry is
                // processed.
                H -= h;
                ++currentClient;
            }

            tab.Print(g, ref rect);
            // Set when the loop stopped because the page ran out of space with entries still left.
            if (currentClient < clients_.Count) e.HasMorePages = true;
        }
    }
}
