/*
 * Prints one employee's schedule for a period on a single landscape page. The page shows a title
 * and the period, then a grid with a time-label column and one column per weekday indexed by
 * DayOfWeek, Sunday first. Each day column is a nested table of stacked rows whose heights are
 * proportional to hours: spacer rows for gaps and rows for SELRABEX, RN and office visits taken
 * from the WeekAttendance. Per-day totals and a week total follow, then the optional notes and a
 * signature line.
 */
using System;
using SELRABEX;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using RepTable;
using Color = Main.Color;
using static Sql;

namespace Reports
{
	public class WeekEmployeeReport : PrintReport
	{
		/// <summary>
		/// Supplies the period, the employee, the time entries, the three visit collections and the
		/// two notes.
		/// </summary>
		private WeekAttendance week_;

		string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
		string style = "fontFamily:Arial;fontSize:10";
		string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
		string styleSmaller = "fontFamily:Arial;fontSize:7;align:center";
		string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
		string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
		string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
		Pen pen = new Pen(Brushes.Black, 0.01f);

		public WeekEmployeeReport(WeekAttendance week)
		{
			week_ = week;
            doc_.DefaultPageSettings.Landscape = true;
		}

		public override void PrintPage(PrintPageEventArgs e)
		{
			PrintPage(e, e.Graphics);
		}
        public override void PrintPage(PrintPageEventArgs e, Graphics g)
        {

            Table tab = new Table();
            tab.Location = new PointF(page.Left, page.Top);
            tab.Width = page.Width;
            tab.margin = 0;
            RectangleF rect = new RectangleF();

            tab.AddObjectRow(0, tab.Rows.Count, new object[]{ Company.Name,
                "fontFamily:Arial;fontSize:14;fontStyle:bold", " ", "-",
                "Personal Support Services",
                "fontFamily:Arial;fontSize:14;fontStyle:bold" }, e.Graphics, true);
			tab.Add(0, tab.Rows.Count, 
				"Schedule on period " 
				+ DTime.ToMMddyyyy(week_.DateFrom, "/") + " - " + DTime.ToMMddyyyy(week_.DateTo, "/") + 
				"  for " + Employee.Get(week_.EmployeeId).FullName,
				 "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center");


			// Column 0 holds time labels, and column 1 + DayOfWeek holds each day.
			Table grid = tab.AddTable(0, tab.Rows.Count, 8, 1);
			grid.Width = tab.Width;
			// gridHeight is the height of the whole time range. hr is one time entry's share of it
			// and is used as the height per hour. For example, the 15 default entries give 0.3 per
			// hour.
			float gridHeight = 4.5f;
			grid.Columns[0].Width = .5f;
            List<TimeSpan[]> times = week_.Times;
            // With no times, one-hour entries from 8:00 to 23:00 are used so the grid still has a range.
            if(times.Count == 0)
            {
                for (int h = 8; h < 23; h++) times.Add(new TimeSpan[]{ new TimeSpan(h, 0, 0), new TimeSpan(h + 1, 0, 0) });
            }
            float hr = gridHeight / times.Count;

			int rowHours = 1;

            // wdLength is indexed by DayOfWeek while growing by one entry per day. That requires
            // the period to start on a Sunday and last at most seven days.
            List<TimeSpan> wdLength = new List<TimeSpan>();
			for (DateTime dtDate = week_.DateFrom; dtDate <= week_.DateTo; dtDate = dtDate.AddDays(1))
			{
				wdLength.Add(new TimeSpan(0, 0, 0));
                grid.Columns[1 + (int)dtDate.DayOfWeek].Width =
                    (grid.Width - grid.Columns[0].Width) / 7;
				grid.Add(1 + (int)dtDate.DayOfWeek, 0, 
					DTime.WeekDayNames3[(int)dtDate.DayOfWeek] + ", " + DTime.ToMMddyyyy(dtDate, "/"),
					 styleBold + ";align:center");
				grid.GetCell(1 + (int)dtDate.DayOfWeek, 0).outerBorderWidth = 0.01f;

				// Nested column at row 1. It is later spanned across all time rows.
				Table dayColumn = grid.AddTable(1 + (int)dtDate.DayOfWeek, 1, 1, 1);
				dayColumn.Width = grid.Columns[1 + (int)dtDate.DayOfWeek].Width;
                dayColumn.outerBorderWidth = 0.01f;

                Dictionary<TimeSpan, object> intervals = new Dictionary<TimeSpan, object>();
                Dictionary<TimeSpan, TimeSpan> endTimes = new Dictionary<TimeSpan,TimeSpan>();
                // SELRABEX, RN and office visits are keyed by start time, plus one tick for each
                // visit keyed before, so two visits starting at the same time on one day both show.
                foreach (SELRABEXVisit item in week_.SELRABEX.Get(week_.EmployeeId, dtDate, false))
                {
                    intervals.Add(item.Shift.StartTime + new TimeSpan(intervals.Count), item);
                    endTimes.Add(item.Shift.StartTime + new TimeSpan(endTimes.Count), item.Shift.EndTime);
                    wdLength[(int)dtDate.DayOfWeek] += item.Shift.EndTime - item.Shift.StartTime;
                }
                foreach (RNVisit item in week_.RN.Get(week_.EmployeeId, dtDate, false))
                {
                    intervals.Add(item.Shift.StartTime + new TimeSpan(intervals.Count), item);
                    endTimes.Add(item.Shift.StartTime + new TimeSpan(endTimes.Count), item.Shift.EndTime);
                    wdLength[(int)dtDate.DayOfWeek] += item.Shift.EndTime - item.Shift.StartTime;
                }
                foreach (EmpVisit item in week_.EMP.Get(week_.EmployeeId, dtDate))
                {
                    intervals.Add(item.Shift.StartTime + new TimeSpan(intervals.Count), item);
                    endTimes.Add(item.Shift.StartTime + new TimeSpan(endTimes.Count), item.Shift.EndTime);
                    wdLength[(int)dtDate.DayOfWeek] += item.Shift.EndTime - item.Shift.StartTime;
                }
                // Sorted starts give the top-to-bottom order. endTimes uses the same keys.
                List<TimeSpan> visitStarts = intervals.Keys.ToList();
                visitStarts.Sort();

                TimeSpan ts1 = times[0][0];
				TimeSpan ts2 = times[times.Count - 1][1];

                // de is the height already used in the column. dx is the gap from there to the
                // next start, and a spacer row is added only for a positive gap. For example, with
                // ts1 at 8:00 and hr 0.3, a 9:00–10:30 visit gets a 0.3 spacer, a 0.45 row and de
                // = 0.75.
                int ri = 0;
                float de = 0;
                for(int i = 0; i < visitStarts.Count; ++i)
                {
                    float dx = (float)(visitStarts[i] - ts1).TotalHours * hr - de;
                    if (dx > 0)
                    {
                        dayColumn.Add(0, ri, "", "");
                        dayColumn.Rows[ri].Height = dx;
                        ++ri;
                    }
                    de += dx;
                    float dy = (float)(endTimes[visitStarts[i]] - visitStarts[i]).TotalHours * hr;
                    de += dy;
                    object o = intervals[visitStarts[i]];
                    string text = "";
                    if (o is SELRABEXVisit)
                    {
                        text = Client.Get((o as SELRABEXVisit).ClientId, false).FullName
                        + "\n" + (o as SELRABEXVisit).Shift.IntervalInfo;
                    }
                    if (o is RNVisit)
                    {
                        text = Client.Get((o as RNVisit).ClientId, false).FullName
                        + "\n" + (o as RNVisit).Shift.IntervalInfo; ;
                    }
                    if (o is EmpVisit)
                    {
                        text = "Office" + "\n" + (o as EmpVisit).Shift.IntervalInfo;
                    }
                    dayColumn.Add(0, ri, text, styleSmall + ";align:center");
                    dayColumn.Rows[ri].Height = dy;
                    // Thicker left and top borders separate the visit blocks.
                    dayColumn.GetCell(0, ri).leftBorderWidth = 0.03f;
                    dayColumn.GetCell(0, ri).topBorderWidth = 0.03f;
                    ++ri;
				}
                // A final filler row takes the column down to the bottom of the time range.
                dayColumn.Add(0, ri, "", "");
                dayColumn.Rows[ri].Height = (float)(ts2 - ts1).TotalHours * hr - de;
                ++ri;
			}

            // One label row per time entry, starting at row 1, each hr tall.
            foreach (TimeSpan[] sp in times)
            {
                grid.Add(0, rowHours,
                    DTime.ToPM_AM_Time(sp[0]), style);
                grid.GetCell(0, rowHours).outerBorderWidth = 0.01f;
                grid.Columns[0].AdjustWidthByCell(rowHours, e.Graphics);
                grid.Rows[rowHours].Height = hr;
                ++rowHours;
            }

            // The totals row gives each day's summed visit time and the week total in column 0.
            int rowTotal = grid.Rows.Count;
            TimeSpan totalWeek = new TimeSpan(0, 0, 0);
            for (DateTime d = week_.DateFrom; d <= week_.DateTo; d = d.AddDays(1))
            {
                grid.GetCell(1 + (int)d.DayOfWeek, 1).RowSpan = times.Count;
                grid.Add(1 + (int)d.DayOfWeek, rowTotal,
                    DTime.ToTime(wdLength[(int)d.DayOfWeek]), style + ";align:center");
                grid.GetCell(1 + (int)d.DayOfWeek, rowTotal).outerBorderWidth = 0.01f;

                totalWeek += wdLength[(int)d.DayOfWeek];
            }
            grid.Add(0, rowTotal, DTime.ToTime(totalWeek), styleData);

            // A blank row of height 1 is added under every day column.
            int r2 = grid.Rows.Count;
            for (DateTime d = week_.DateFrom; d <= week_.DateTo; d = d.AddDays(1))
            {
                grid.GetCell(1 + (int)d.DayOfWeek, 1).RowSpan = times.Count;
                grid.Add(1 + (int)d.DayOfWeek, r2, " ", style + ";align:center");
                grid.GetCell(1 + (int)d.DayOfWeek, r2).outerBorderWidth = 0.01f;
            }
            grid.Rows[r2].Height = 1;
            grid.outerBorderWidth = 0.01f;

            // Blank rows separate sections. Each note row is added only when its text is not
            // empty.
            tab.Add(0, " ", "");
            string note = week_.Note;
            string pnote = week_.PersonalNote;
            if (note.Length > 0)
            {
                Table noteRow = tab.AddObjectRow(0, tab.Rows.Count, new object[]{
                "Note:", styleBold, note, style }, e.Graphics);
                noteRow.GetCell(1, 0).outerBorderWidth = 0.02f;
                noteRow.Columns[0].Width = 1;
                noteRow.Columns[1].Width = tab.Width - noteRow.Columns[0].Width;
                noteRow.Rows[0].AdjustHeightByCell(1, e.Graphics);
            }
            tab.Add(0, " ", "");
            if (pnote.Length > 0)
            {
                Table noteRow = tab.AddObjectRow(0, tab.Rows.Count, new object[]{
                "Personal Note:", styleBold, pnote, style }, e.Graphics);
                noteRow.GetCell(1, 0).outerBorderWidth = 0.02f;
                noteRow.Columns[0].Width = 1;
                noteRow.Columns[1].Width = tab.Width - noteRow.Columns[0].Width;
                noteRow.Rows[0].AdjustHeightByCell(1, e.Graphics);
            }

            tab.Add(0, " ", "");
            tab.AddObjectRow(0, tab.Rows.Count, new object[]{
                "Signature of employee:", style, "__________________________",
                style }, e.Graphics, true);
            tab.Print(g, ref rect);
        }
    }
}
