/*
 * Prints clients who are active on the filter day and hold one of the diagnosis codes the user
 * picks. PreloadData gathers the distinct "code - description" pairs from every active client's
 * ICD codes, sorts them and offers them in AskItemList. The selected entries become heading lines
 * (texts_), and the code part of each becomes the filter. Each client's ICD record on that date is
 * then checked, and the client is listed once, with the first matching code. PrintPage repeats the
 * heading and the selections on every page, followed by a paged, numbered table of name and code
 * that resumes from currentClient.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using KDC.DomainModel;
using KDC.DomainModel.Common;
using KDC.Persistence.Facade.Cloud.Common;
using RepTable;
using static Sql;
using Utils;
using Utils.Dialog;

namespace Reports
{
	public class ClientsByICD : PrintReport
	{
		private DateTime dt_;

		/// <summary>
		/// Index in clients_ of the first row the next page prints; reset on page 1.
		/// </summary>
		private int currentClient;

		/// <summary>
		/// Selected "code - description" entries, each printed as its own heading row on every
		/// page.
		/// </summary>
		private List<string> texts_ = new List<string>();

		/// <summary>
		/// One row per listed client: element 0 is the full name, element 1 the matching code.
		/// </summary>
		private List<List<string>> clients_ = new List<List<string>>();

		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";

		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";

		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";

		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen(Brushes.Black, 0.01f);

		private float rowHeight = 0.2f;

		private float sepWidth = 0.3f;

		public ClientsByICD()
			: base("Clients by ICD9")
		{
		}

		public override bool PreloadData(System.Data.IDbConnection conn)
		{
			clients_.Clear();
			texts_.Clear();
			dt_ = Filter.Day.Date;
			List<string> choices = new List<string>();
			List<string> chosenCodes = new List<string>();
			// Each entry is Key + " - " + Value, and Distinct drops the copies that arise when
			// many clients share a code.
			choices.AddRange(Client.ActiveClients(dt_).SelectMany(c => c.ICDCodes(dt_, false)).Select(c => c.Key + " - " + c.Value).Distinct());
			choices.Sort();
			AskItemList askItemList = new AskItemList(choices.ToArray());
			// If the dialog is not confirmed, chosenCodes stays empty, no client matches, and the
			// report prints only its heading while still returning true.
			if (askItemList.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				texts_ = new List<string>();
				object[] values = askItemList.Values;
				foreach (string text in values)
				{
					// The code is the text before the first " - ", which every choice contains
					// because it was built that way; "X - description" yields "X".
					chosenCodes.Add(text.Substring(0, text.IndexOf(" - ")).Trim());
					texts_.Add(text);
				}
			}
			Client.List_t listed = new Client.List_t();
			foreach (Client client in Client.ActiveClients(dt_))
			{
				// Clients with no ICD record on the date are skipped.
				ClientICD clientICD = client.ICDOnDate(dt_, returnCurrentIfNull: false);
				if (!(clientICD is null))
				{
					List<ClientICD10> codes = ClientICDFacade.Codes10(clientICD, removeEmpty: true);
					foreach (ClientICD10 code in codes)
					{
						// listed and break together list a client once, under the first code in
						// Codes10 order that was selected; other matching codes for that client
						// are not shown.
						if (chosenCodes.Contains(code.Code) && !listed.Contains(client))
						{
							listed.Add(client);
							List<string> row = new List<string>();
							row.Add(client.FullName);
							row.Add(code.Code);
							clients_.Add(row);
							break;
						}
					}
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
			table.AddObjectRow(0, table.Rows.Count, new object[] { "ICD9 REPORT ", styleTitle, " on " + DTime.ToMMddyyyy(dt_), styleBold }, e.Graphics);
			// Each selection adds a heading row, so a longer selection leaves less height and
			// fewer client rows per page.
			foreach (string text in texts_)
			{
				table.AddObjectRow(0, table.Rows.Count, new object[] { text, styleBold }, e.Graphics);
			}
			table.Print(e.Graphics, ref newRect);
			y = newRect.Bottom;
			float availableHeight = page.Height - y;
			if (currentPage_ == 1)
			{
				currentClient = 0;
			}
			float lineHeight = 0.2f;
			// Rows are two lineHeights tall; e.g. 7.0 available gives (6.8 / 0.2) / 2 = 17 rows.
			int rowsOnPage = (int)((availableHeight - lineHeight) / lineHeight / 2f);
			// Clamped so the last page stays inside clients_.
			if (rowsOnPage > clients_.Count - currentClient)
			{
				rowsOnPage = clients_.Count - currentClient;
			}
			Table clientTable = table.AddTable(0, 2, rowsOnPage);
			clientTable.Width = table.Width;
			clientTable.Add(0, 0, "", styleBold);
			clientTable.Add(1, 0, "Client's Name", styleBold);
			clientTable.Add(2, 0, "Code", styleBold);
			clientTable.Rows[0].Height = 2f * lineHeight;
			for (int i = 0; i < clientTable.Columns.Count; i++)
			{
				clientTable.GetCell(i, 0).outerBorderWidth = 0.01f;
				if (i != 3)
				{
					clientTable.Columns[i].AdjustWidthByCell(0, e.Graphics);
				}
			}
			for (int j = 0; j < rowsOnPage; j++)
			{
				List<string> row = clients_[currentClient + j];
				clientTable.Add(0, j + 1, (currentClient + j + 1).ToString(), style + ";align:center");
				string text = row[0];
				// Names over 26 characters break at each ", " onto separate lines.
				if (text.Length > 26)
				{
					text = text.Replace(", ", "\n");
				}
				clientTable.Add(1, j + 1, text, styleTitle + ";align:center");
				clientTable.Add(2, j + 1, row[1], styleBold + ";align:center");
				clientTable.Rows[j + 1].Height = lineHeight * 2f;
				for (int k = 0; k < clientTable.Columns.Count; k++)
				{
					clientTable.GetCell(k, j + 1).outerBorderWidth = 0.01f;
					if (k != 3)
					{
						clientTable.Columns[k].AdjustWidthByCell(j + 1, e.Graphics);
					}
				}
			}
			table.Print(e.Graphics, ref newRect);
			// Continue only while more rows remain than this page printed; e.g. 30 rows at 17 per
			// page print 17, then 13.
			if (clients_.Count - currentClient > rowsOnPage)
			{
				currentClient += rowsOnPage;
				e.HasMorePages = true;
			}
		}
	}
}
