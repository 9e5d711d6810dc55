/*
 * Prints a landscape, multi-page list of clients whose birthday falls in one month and who are
 * active during that month. MonthBirthdayFilter builds the ordered clients_ list, either from all
 * clients in PreloadData or from a list supplied to the second constructor. PrintPage then draws a
 * title row and a bordered grid with one client per row, resuming from currentClient on each page.
 * The birthday used is RealBirthday when it is set, otherwise DBirth, and DateSort chooses between
 * day-of-month order and the order of the input list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Cloud.Common;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Facade.Common.Services;

namespace Reports
{
	public class ClientsBirthdays: PrintReport
	{
        /// <summary>
        /// Filtered, ordered output of MonthBirthdayFilter; PrintPage indexes into it page by page.
        /// </summary>
        Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();
        /// <summary>
        /// First day of the report month; the activity window and the age column both derive the
        /// month's last day from it.
        /// </summary>
        private DateTime dt_;
        private bool DateSort;

        /// <summary>
        /// Styles for fonts
        /// </summary>
        private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        private string style = "fontFamily:Arial;fontSize:10";
        private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        
        private Pen pen = new Pen(Brushes.Black, 0.01f);
        private float rowHeight = 0.2f;
        private float sepWidth = 0.3f;

		/// <summary>
		/// The base receives the title that matches the sort mode, and pages print in landscape.
		/// DateSort is set here, before the chained constructor runs the filter that reads it.
		/// </summary>
		public ClientsBirthdays(bool dsort): base(dsort ? "Client birthdays (sort by date)" : "Client birthdays (sort by name)")
		{
            DateSort = dsort;
            doc_.DefaultPageSettings.Landscape = true;
		}

        /// <summary>
        /// Clears clients_ and refills it. Without DateSort, matching clients keep input order.
        /// With DateSort they are grouped by birth day, the days are sorted ascending, and each day
        /// keeps input order; for example, days 17, 3, 17 give the 3rd first, then both 17ths.
        /// </summary>
        private void MonthBirthdayFilter(Sql.BaseObject<Client>.List_t clients)
        {
            clients_.Clear();

            Dictionary<int, Sql.BaseObject<Client>.List_t> days_ = new Dictionary<int, Sql.BaseObject<Client>.List_t>();
            List<int> idays = new List<int>();

            foreach(Client cl in clients)
            {
                DTime dt = cl.get("DBirth") as DTime;
                DTime birthday = cl.getDate("RealBirthday");
                if(birthday != null) dt = birthday;
                if(dt != null)
                {
                    // Only the month is compared, never the year. The activity window runs from
                    // dt_ to one month later minus a day, which is the month's last day when dt_
                    // is the 1st.
                    if(dt.Date.Month == dt_.Month)
                    {
                        if(cl.IsActive(dt_, dt_.AddMonths(1).AddDays(-1)))
                        {
                            if(DateSort)
                            {
                                if(!days_.ContainsKey(dt.Date.Day)) days_[dt.Date.Day] = new Sql.BaseObject<Client>.List_t();
                                days_[dt.Date.Day].Add(cl);
                                if(!idays.Contains(dt.Date.Day)) idays.Add(dt.Date.Day);
                            }
                            else
                            {
                                clients_.Add(cl);
                            }
                        }
                    }
                }
            }

            if(DateSort)
            {
                idays.Sort();
                foreach(int i in idays) if(days_.ContainsKey(i)) foreach(Client cl in days_[i]) clients_.Add(cl);
            }
        }

        public override bool PreloadData(IDbConnection conn)
        {
            // dt_ must be set before the filter runs, because the filter reads it.
            dt_ = Filter.Month.Date;

            var clients = Client.AllClients();
            MonthBirthdayFilter(clients);
            
            return true;
        }

        public ClientsBirthdays(Sql.BaseObject<Client>.List_t clients, DateTime dt, bool dsort): this(dsort)
        {
            // Moves dt back to the 1st of its month; for example, the 17th plus (1 - 17) days is
            // the 1st.
            dt_ = dt.AddDays(1-dt.Day);
            MonthBirthdayFilter(clients);
        }

        /// <summary>
        /// Index of the first client on the current page; it persists across PrintPage calls.
        /// </summary>
        private int currentClient = 0;

		public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
		{
            float y = page.Top;

            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left, y + 0.1f);
            table.Width = page.Width;
            table.margin = 0f;
            RectangleF size = new RectangleF();

            table.AddObjectRow(0, table.Rows.Count, new object[] {
                "Client's Birthday", styleBold, DTime.Months[dt_.Month - 1], styleBold, dt_.Year.ToString(), styleBold
            }, e.Graphics);

            // The title row is printed first so that size.Height is known when computing room for
            // the grid.
            table.Print(e.Graphics, ref size);
            y += size.Height + size.Location.Y;

            // Space for the grid is 90% of the page height minus the title.
            float clientsH = page.Height * 0.9f - size.Height;
            // Reset on page 1, so each print run starts from the first client.
            if (currentPage_ == 1) currentClient = 0;

            float cellH = 0.2f;
            // One cellH is reserved for the header row. For example, clientsH 5.3 gives (5.3 -
            // 0.2) / 0.2 = 25.5, which truncates to 25 rows, then is capped at the clients left.
            int rows = (int)((clientsH-cellH) / cellH);
            if(rows > clients_.Count - currentClient)
                rows = clients_.Count - currentClient;

            var t = table.AddTable(0, 11, rows);
            t.Width = table.Width;
            t.Add(0, 0, "", styleBold);
            t.Add(1, 0, "Last Name", styleBold);
            t.Add(2, 0, "First Name", styleBold);
            t.Add(3, 0, "DOB", styleBold);
            t.Add(4, 0, "Age", styleBold);
            t.Add(5, 0, "Phone", styleBold);
            t.Add(6, 0, "Address", styleBold);
            t.Add(7, 0, "Room", styleBold);
            t.Add(8, 0, "City", styleBold);
            t.Add(9, 0, "State", styleBold);
            t.Add(10, 0, "ZIP", styleBold);
            t.Rows[0].Height = cellH;
            for(int i = 0; i < t.Columns.Count; i++)
            {
                t.GetCell(i, 0).outerBorderWidth = 0.01f;
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);
            }

            for(int ii=0; ii<rows; ii++)
            {
                // The number column counts across pages as currentClient + ii + 1.
                Client client = clients_[currentClient + ii];
                BaseClientAddress address = ClientAddressService.GetReal(client);

                DTime birthday = client.getDate("RealBirthday");
                if(birthday == null) birthday = client.getDate("DBirth");

                t.Add(0, ii + 1, (currentClient + ii + 1).ToString(), style + ";align:center");
                t.Add(1, ii + 1, client.LastName, style + ";align:center");
                t.Add(2, ii + 1, client.FirstName, style + ";align:center");
                t.Add(3, ii + 1, DTime.ToMMddyyyy(birthday, "/"), style + ";align:center");
                // Age is given as of the month's last day.
                t.Add(4, ii + 1, client.AgeOnDate(dt_.AddMonths(1).AddDays(-1)).ToString(), style + ";align:center");
                t.Add(5, ii + 1, ClientAddressService.GetPhonesString(client), style + ";align:center");
                t.Add(6, ii + 1, address.Address, style + ";align:center");
                t.Add(7, ii + 1, address.Room, style + ";align:center");
                t.Add(8, ii + 1, address.City, style + ";align:center");
                t.Add(9, ii + 1, address.State, style + ";align:center");
                t.Add(10, ii + 1, address.Zip, style + ";align:center");

                t.Rows[ii + 1].Height = cellH;
                for(int i = 0; i < t.Columns.Count; i++)
                {
                    t.GetCell(i, ii+1).outerBorderWidth = 0.01f;
                    t.Columns[i].AdjustWidthByCell(ii + 1, e.Graphics);
                }
            }

            table.Print(e.Graphics, ref size);

            // If clients remain, advance by the rows drawn and request another page; for example,
            // 60 clients at 25 rows per page print 25, 25, then 10.
            if (clients_.Count - currentClient > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }
}
