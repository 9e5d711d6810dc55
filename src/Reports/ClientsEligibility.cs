/*
 * Prints a paged list of clients active on a chosen day, together with their Medicaid eligibility
 * status. PreloadData loads the active clients and then, from the billing database, eligibility
 * records keyed by Medicaid number. PrintPage draws a title and a bordered grid, matching each
 * client to a record by that number. Paging works through currentClient, which is reset on page 1
 * and advanced by the rows drawn until all clients are shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using KDC.Persistence.Billing;

namespace Reports
{
	public class ClientsEligibility: PrintReport
	{
        Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();
        /// <summary>
        /// Eligibility records keyed by Medicaid number and matched to client.Medicaid during
        /// printing.
        /// </summary>
        Dictionary<string, GHP.Eligibility> eligibilities_ = new Dictionary<string,GHP.Eligibility>();
        /// <summary>
        /// Report day, taken from the day filter and shown in the title.
        /// </summary>
        private DateTime dt_;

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

		public ClientsEligibility(): base("Clients eligibility")
		{
		}

        public override bool PreloadData(IDbConnection conn)
        {
	        dt_ = Filter.Day.Date;

	        // Eligibility is loaded only when the clients loaded; the result is false if either
	        // load fails.
	        bool res = Client.LoadActiveClients(dt_, conn, clients_);

            // Cleared even when the client load fails, so records from an earlier run are dropped.
            eligibilities_.Clear();
            if(res)
            {	
	        	// A separate billing connection is opened for the eligibility list and closed
	        	// right after.
	        	IDbConnection conn_bill = BillingDBUtils.OpenBillingConnection;
	        	res = GHP.Eligibility.LoadList(conn_bill, null, eligibilities_);
	            BillingDBUtils.CloseBillingConnection(conn_bill);
            }
	        
	        return res;
        }

        /// <summary>
        /// First client of the current page; it persists between PrintPage calls.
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
                "Client's Eligibility", styleBold, " on ", styleBold, DTime.ToMMddyyyy(dt_, "/"), styleBold
            }, e.Graphics);

            // The title is printed first so that its height can be subtracted from the space for
            // the grid.
            table.Print(e.Graphics, ref size);
            y += size.Height + size.Location.Y;

            float clientsH = page.Height * 0.9f - size.Height;
            if (currentPage_ == 1) currentClient = 0;

            float cellH = 0.2f;
            // The header row takes one cellH; for example, 5.3 of space gives 25 rows after
            // truncation, capped at the clients left.
            int rows = (int)((clientsH-cellH) / cellH);
            if(rows > clients_.Count - currentClient)
                rows = clients_.Count - currentClient;

            var t = table.AddTable(0, 6, rows);
            t.Width = table.Width;
            t.Add(0, 0, "", styleBold);
            t.Add(1, 0, "Last Name", styleBold);
            t.Add(2, 0, "First Name", styleBold);
            t.Add(3, 0, "Medicaid", styleBold);
            t.Add(4, 0, "Eligible", styleBold);
            t.Add(5, 0, "Check Date", styleBold);
            t.Add(6, 0, "Provider Name", styleBold);
            t.Rows[0].Height = cellH;
            for(int i = 0; i < t.Columns.Count; i++)
            {
                t.GetCell(i, 0).outerBorderWidth = 0.01f;
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);
            }

            for(int ii=0; ii<rows; ii++)
            {
                Client client = clients_[currentClient + ii];
                t.Add(0, ii + 1, (currentClient + ii + 1).ToString(), style + ";align:center");
                t.Add(1, ii + 1, client.LastName, style + ";align:center");
                t.Add(2, ii + 1, client.FirstName, style + ";align:center");
                t.Add(3, ii + 1, client.Medicaid, style + ";align:center");

                // Clients with no matching Medicaid number get null.
                GHP.Eligibility eligibility = eligibilities_.ContainsKey(client.Medicaid) ? eligibilities_[client.Medicaid] : null;
                // Unknown and not-eligible results print in bold without centering, while an
                // eligible "yes" is plain and centered.
                t.Add(4, ii + 1, eligibility == null ? " unknown " : eligibility.IsEligible ? "yes" : "no", eligibility == null || !eligibility.IsEligible ? styleBold : style + ";align:center");
                t.Add(5, ii + 1, eligibility == null ? " " : DTime.ToMMddyyyy(eligibility.getDate("date"), "/"), style + ";align:center");
                // Provider name uses the plain style without centering.
                t.Add(6, ii + 1, eligibility == null ? "" : eligibility.getString("provider_name"), style);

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
