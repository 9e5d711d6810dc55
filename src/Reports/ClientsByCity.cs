/*
 * Prints active clients as a numbered table of name, city and phone, with clients who share a
 * legal city kept next to each other. PreloadData buckets clients by city in a dictionary and
 * flattens the buckets into clients_. PrintPage is then called once per page. It resumes from
 * currentClient, which carries over between calls, and sets HasMorePages while clients remain.
 * Page 1 resets currentClient, so PreloadData must run before printing starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using KDC.Persistence.Facade.Common.Services;
using RepTable;
using Utils;
using Utils.Dialog;

namespace Reports
{
	public class ClientsByCity : PrintReport
	{
		/// <summary>
		/// Index in clients_ of the first client the next page prints; reset to 0 on page 1 and
		/// advanced by one page's row count after each page that leaves clients over.
		/// </summary>
		private int currentClient;

		private Sql.BaseObject<Client>.List_t clients_ = new Sql.BaseObject<Client>.List_t();

		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";

		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";

		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";

		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen(Brushes.Black, 0.01f);

		private float rowHeight = 0.2f;

		private float sepWidth = 0.3f;

		public ClientsByCity()
			: base("Clients by City")
		{
		}

		public override bool PreloadData(System.Data.IDbConnection conn)
		{
			clients_.Clear();
			// Each bucket keeps the ActiveClients order of its clients, so only the grouping
			// changes, not the order within a city.
			Dictionary<string, Client.List_t> dictionary = new Dictionary<string, Client.List_t>();
			foreach (Client item in Client.ActiveClients())
			{
				if (!dictionary.ContainsKey(item.LegalCity))
				{
					dictionary[item.LegalCity] = new Client.List_t();
				}
				dictionary[item.LegalCity].Add(item);
			}
			foreach (string key in dictionary.Keys)
			{
				clients_.AddRange(dictionary[key]);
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
			table.AddObjectRow(0, table.Rows.Count, new object[] { "Clients by City:", styleBold, "page " + currentPage_, style }, e.Graphics);
			table.Print(e.Graphics, ref newRect);
			y = newRect.Bottom;
			float availableHeight = page.Height - y;
			if (currentPage_ == 1)
			{
				currentClient = 0;
			}
			float lineHeight = 0.2f;
			// Each client row is two lineHeights tall, so the space left under the heading, less
			// one lineHeight, is split into double-height rows and truncated; e.g. 9.0 available
			// gives (8.8 / 0.2) / 2 = 22 rows.
			int rowsOnPage = (int)((availableHeight - lineHeight) / lineHeight / 2f);
			// On the last page fewer clients than that may remain, so the count is clamped to keep
			// clients_[currentClient + j] in range.
			if (rowsOnPage > clients_.Count - currentClient)
			{
				rowsOnPage = clients_.Count - currentClient;
			}
			Table clientTable = table.AddTable(0, 2, rowsOnPage);
			clientTable.Width = table.Width;
			clientTable.Add(0, 0, "", styleBold);
			// Row 0 holds the headers, so client rows are written at j + 1 below.
			clientTable.Add(1, 0, "Name", styleBold);
			clientTable.Add(2, 0, "City", styleBold);
			clientTable.Add(3, 0, "Phone", styleBold);
			clientTable.Rows[0].Height = 2f * lineHeight;
			for (int i = 0; i < clientTable.Columns.Count; i++)
			{
				clientTable.GetCell(i, 0).outerBorderWidth = 0.01f;
				// The Name column (index 1) is never fitted to its cells; every other column is
				// widened to fit the header here and each client cell below.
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
				// Names over 26 characters are broken onto separate lines at each ", ", so "Last,
				// First" becomes two lines within the double-height row; shorter names stay on one
				// line.
				if (text.Length > 26)
				{
					text = text.Replace(", ", "\n");
				}
				clientTable.Add(1, j + 1, text, styleTitle + ";align:center");
				clientTable.Add(2, j + 1, client.LegalCity, styleTitle + ";align:center");
				string phonesString = ClientAddressService.GetPhonesString(client);
				clientTable.Add(3, j + 1, phonesString, styleTitle + ";align:center");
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
			// Continue only while more clients remain than this page printed; e.g. 50 clients at
			// 22 per page print 22, 22, then 6, and the third page stops.
			if (clients_.Count - currentClient > rowsOnPage)
			{
				currentClient += rowsOnPage;
				e.HasMorePages = true;
			}
		}
	}
}
