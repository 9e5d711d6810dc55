/*
 * Prints clients who are active on the filter day and take medications the user picks. For each
 * client, PreloadData uses one medication record and indexes each non-empty lower-cased "name
 * dose" line of it against the clients who have it. It offers the sorted keys in AskItemList. The
 * selected entries fill texts_, and each client is added once, under the first selected medication
 * that includes them. PreloadData returns false if the dialog is not confirmed. PrintPage prints a
 * heading with the joined selection, then a paged, numbered table of name and medication that
 * resumes from currentClient.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using KDC.DomainModel;
using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common.Services;
using RepTable;
using static Sql;
using Utils;
using Utils.Dialog;

namespace Reports
{
	public class ClientsByMedication : PrintReport
	{
		private DateTime dt_;

		private int currentClient;

		private List<string> texts_ = new List<string>();

		/// <summary>
		/// One row per listed client: element 0 is the full name, element 1 the medication key
		/// under which the client was first found.
		/// </summary>
		private List<List<string>> clients_ = new List<List<string>>();

		/// <summary>
		/// Maps a lower-cased "name dose" key to the clients whose chosen record has that line; a
		/// client whose record repeats a line is added twice under that key.
		/// </summary>
		private Dictionary<string, Client.List_t> filtered = new Dictionary<string, Client.List_t>();

		private string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";

		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";

		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";

		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";

		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen(Brushes.Black, 0.01f);

		private float rowHeight = 0.2f;

		private float sepWidth = 0.3f;

		public ClientsByMedication()
			: base("Clients by Medication")
		{
		}

		public override bool PreloadData(System.Data.IDbConnection conn)
		{
			clients_.Clear();
			texts_.Clear();
			filtered.Clear();
			dt_ = Filter.Day.Date;
			foreach (Client item in Client.ActiveClients(dt_))
			{
				// Uses the last record in Medications order dated on or before the day, or failing
				// that the first dated after it; a client with neither is skipped.
				ClientMedication clientMedication = item.Medications.LastOrDefault((ClientMedication d) => d.Date <= dt_);
				if (clientMedication is null)
				{
					clientMedication = item.Medications.FirstOrDefault((ClientMedication d) => d.Date > dt_);
				}
				if (clientMedication == null)
				{
					continue;
				}
				foreach (ClientMedicationLine line in clientMedication.Lines)
				{
					// Name and dose are each trimmed and lower-cased, so " Aspirin" with "81MG"
					// and "aspirin" with "81mg" share the key "aspirin 81mg"; with an empty dose,
					// the outer Trim removes the trailing space.
					string text = (line.Name.Trim().ToLower() + " " + line.Dose.Trim().ToLower()).Trim();
					// A line whose name and dose are both blank gives an empty key and is ignored.
					if (text.Length != 0)
					{
						if (!filtered.ContainsKey(text))
						{
							filtered[text] = new Client.List_t();
						}
						filtered[text].Add(item);
					}
				}
			}
			List<string> choices = filtered.Keys.ToList();
			choices.Sort();
			AskItemList askItemList = new AskItemList(choices.ToArray());
			// Clients are collected only when the dialog is confirmed; any other result returns
			// false with clients_ and texts_ empty.
			if (askItemList.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Client.List_t listed = new Client.List_t();
				object[] values = askItemList.Values;
				foreach (string medication in values)
				{
					texts_.Add(medication);
					// Selected values are indexed back into filtered, whose keys are the offered
					// choices.
					foreach (Client client in filtered[medication])
					{
						// The listed check keeps a client on several selected medications, or on a
						// duplicated line, to a single row under the first selection that contains
						// them.
						if (!listed.Contains(client))
						{
							listed.Add(client);
							List<string> row = new List<string>();
							row.Add(client.FullName);
							row.Add(medication);
							clients_.Add(row);
						}
					}
				}
				return true;
			}
			return false;
		}

		public override void PrintPage(PrintPageEventArgs e)
		{
			float y = page.Top;
			Table table = new Table();
			table.Location = new PointF(page.Left, y + 0.1f);
			table.Width = page.Width;
			table.margin = 0f;
			RectangleF newRect = default(RectangleF);
			table.AddObjectRow(0, table.Rows.Count, new object[] { "SEARCH CLIENTS BY MEDICATION ", styleTitle, " on " + DTime.ToMMddyyyy(dt_), styleBold }, e.Graphics);
			// All selections are joined with ", " into one heading row, repeated on every page.
			table.AddObjectRow(0, table.Rows.Count, new object[] { string.Join(", ", texts_.ToArray()), styleBold }, e.Graphics);
			table.Print(e.Graphics, ref newRect);
			y = newRect.Bottom;
			float availableHeight = page.Height - y;
			if (currentPage_ == 1)
			{
				currentClient = 0;
			}
			float lineHeight = 0.2f;
			// Rows are two lineHeights tall; e.g. 8.4 available gives (8.2 / 0.2) / 2 = 20 rows
			// after truncation.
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
			clientTable.Add(2, 0, "Medication", styleBold);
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
				clientTable.Add(2, j + 1, row[1], styleTitle + ";align:center");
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
			// Continue only while more rows remain than this page printed; e.g. 45 rows at 20 per
			// page print 20, 20, then 5.
			if (clients_.Count - currentClient > rowsOnPage)
			{
				currentClient += rowsOnPage;
				e.HasMorePages = true;
			}
		}
	}
}
