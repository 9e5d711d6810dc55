/*
 * Prints a numbered list of the names of clients who are active on the filter day and whose Doctor
 * value equals the doctor chosen in the filter. PreloadData copies the filter's day, doctor id and
 * doctor label into fields and collects the matching clients. PrintPage puts a heading at the top
 * of each page and as many double-height rows as fit below it. On later pages it resumes from
 * currentClient and sets HasMorePages while clients remain.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using DataModel;
using KDC.Persistence.Facade.Common.Services;
using RepTable;
using static Sql;
using Utils;
using Utils.Dialog;

namespace Reports
{
	public class ClientsByDoctor : PrintReport
	{
		private DateTime dt_;

		/// <summary>
		/// Doctor id taken from the filter and compared against each client's "Doctor" value.
		/// </summary>
		private uint doctor_;

		/// <summary>
		/// Index in clients_ of the first client the next page prints; reset on page 1 and advanced
		/// after each page that leaves clients over.
		/// </summary>
		private int currentClient;

		private Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();

		/// <summary>
		/// Doctor label shown in the page heading; the id itself is not printed.
		/// </summary>
		private string doctorText = "";

		private DictItem.List_t doctors = new DictItem.List_t();

		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";

		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";

		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";

		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen(Brushes.Black, 0.01f);

		private float rowHeight = 0.2f;

		private float sepWidth = 0.3f;

		public ClientsByDoctor()
			: base("Clients by doctor")
		{
		}

		public override bool PreloadData(System.Data.IDbConnection conn)
		{
			clients_.Clear();
			dt_ = Filter.Day.Date;
			doctor_ = Filter.Doctor;
			doctorText = Filter.DoctorText;
			foreach (Client item in Client.ActiveClients(dt_))
			{
				// Exact match on the unsigned id; a client with any other value is left off the
				// report.
				if (item.getUInt("Doctor") == doctor_)
				{
					clients_.Add(item);
				}
			}
			return true;
		}

		public override void PrintPage(PrintPageEventArgs e)
		{
			float y = page.Top;
			Table table = new Table();
			table.Location = new PointF(page.Left, y + 0.1f);
			table.Width = page.Width;
			table.margin = 0f;
			RectangleF newRect = default(RectangleF);
			// Every page repeats the doctor label, the filter day in MMddyyyy form and the page
			// number.
			table.AddObjectRow(0, table.Rows.Count, new object[] { "Clients for PCP: " + doctorText + " on " + DTime.ToMMddyyyy(dt_), styleBold, "page " + currentPage_, style }, e.Graphics);
			table.Print(e.Graphics, ref newRect);
			y = newRect.Bottom;
			float availableHeight = page.Height - y;
			if (currentPage_ == 1)
			{
				currentClient = 0;
			}
			float lineHeight = 0.2f;
			// Rows are two lineHeights tall; e.g. 8.0 available gives (7.8 / 0.2) / 2 = 19 client
			// rows after truncation.
			int rowsOnPage = (int)((availableHeight - lineHeight) / lineHeight / 2f);
			// Clamped so the last page reads no index past the end of clients_.
			if (rowsOnPage > clients_.Count - currentClient)
			{
				rowsOnPage = clients_.Count - currentClient;
			}
			Table clientTable = table.AddTable(0, 2, rowsOnPage);
			clientTable.Width = table.Width;
			clientTable.Add(0, 0, "", styleBold);
			// Only two header columns are written: a blank one for the running number and the
			// name.
			clientTable.Add(1, 0, "Client's Name", styleBold);
			clientTable.Rows[0].Height = 2f * lineHeight;
			for (int i = 0; i < clientTable.Columns.Count; i++)
			{
				clientTable.GetCell(i, 0).outerBorderWidth = 0.01f;
				if (i != 1)
				{
					clientTable.Columns[i].AdjustWidthByCell(0, e.Graphics);
				}
			}
			for (int j = 0; j < rowsOnPage; j++)
			{
				Client client = clients_[currentClient + j];
				clientTable.Add(0, j + 1, (currentClient + j + 1).ToString(), style + ";align:center");
				string text = client.FullName;
				// Names longer than 26 characters are split onto new lines at each ", " to fit the
				// row.
				if (text.Length > 26)
				{
					text = text.Replace(", ", "\n");
				}
				clientTable.Add(1, j + 1, text, styleTitle + ";align:center");
				_ = ClientAddressService.GetPhonesString(client);
				clientTable.Rows[j + 1].Height = lineHeight * 2f;
				for (int k = 0; k < clientTable.Columns.Count; k++)
				{
					clientTable.GetCell(k, j + 1).outerBorderWidth = 0.01f;
					if (k != 1)
					{
						clientTable.Columns[k].AdjustWidthByCell(j + 1, e.Graphics);
					}
				}
			}
			table.Print(e.Graphics, ref newRect);
			// Continue only while more clients remain than this page printed; e.g. 40 clients at
			// 19 per page print 19, 19, then 2.
			if (clients_.Count - currentClient > rowsOnPage)
			{
				currentClient += rowsOnPage;
				e.HasMorePages = true;
			}
		}
	}
}
