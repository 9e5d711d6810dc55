/*
 * Draws a one-page supervisory visit form for one client. It prints a plain header, then builds a
 * single outer RepTable grid row by row. Rows carry client details and vital signs, a four-column
 * observation grid driven by SVVisit.Titles, and checkbox rows for diet, hygiene, activity and
 * mental status. Health-monitoring and question rows follow, then comments and a nurse/RN
 * signature block. Values come from svisit_ by string key: DFields holds numeric codes, SFields
 * holds text, and a checkbox cell is a bool followed by its style. Nothing is drawn until
 * table.Print at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using RepTable;

using SELRABEX.Services;
using SELRABEX.Reports;
using SELRABEX.Persistence.Facade.OnTime;
using SELRABEX.Persistence.Facade.Time;

using KDC.Persistence.Facade.Common;
using KDC.Persistence.Facade.Common.Services;
using KDC.DomainModel.Cloud.Common;

namespace SELRABEX.Reports
{
	public class SVVisitReport : PrintReport
	{
		private Client client_;
		private SVVisit svisit_;
        /// <summary>
        /// Style strings are semicolon-separated key:value pairs; other styles are built by
        /// appending more pairs, as in style + ";align:right".
        /// </summary>
        private string style = "fontSize:8";
        private string styleSmall = "fontSize:8";
        private string styleBold = "fontSize:8;fontStyle:bold";
		private string styleData = "fontSize:8;fontStyle:bold";
        private string styleDataSmall = "fontSize:7;fontStyle:bold";
		private string styleCheck = "fontSize:8;fontStyle:bold;align:right";
		private static Pen pen = new Pen(Brushes.Black, 0.01f);

        public SVVisitReport(Client c, SVVisit svisit)
        {
            client_ = c;
            svisit_ = svisit;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            // PrintPlainHeader moves top down past the header by ref, so the table is placed just
            // below it.
            float top = page.Top / 8;
            string[] hStyles = {
				"fontName:Arial;fontSize:10;fontStyle:bold,italic",
				"fontName:Arial;fontSize:9;fontStyle:bold,italic"
			};

            PrintPlainHeader(e, ref top, hStyles);

            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(0.5f, top + 0.1f);
            table.Width = page.Width * 0.95f;
            table.margin = 0;

            RectangleF rect = new RectangleF();

            table.AddObjectRow(0, 0, new object[] { "SUPERVISORY VISIT", "fontFamily:Arial;fontSize:9;fontStyle:bold;align:center" }, e.Graphics);

            uint general = svisit_.getUInt("general");
            string checkGood = "";
            string LOC = "";

            // Object rows list each cell as a value followed by its style string.
            table.AddObjectRow(0, 1,
                new object[]{
                    "CLIENT'S NAME: "  , style, client_.LastName + " "+ client_.FirstMidName, styleData,
                    "",
                    "",
                    "",
                    "",
                    "MEDICAID # ", style, client_.Medicaid, styleData
                }, e.Graphics, true
            );
            // Each appearance option gets a bool that is true only for its code: general == 2
            // checks Fair alone, and a code outside 1 to 3 leaves all three clear.
            table.AddObjectRow(0, 2,
                new object[]{
                    "CLIENT'S GENERAL APPEARANCE: ", style, general == 1, "align:right"," Good",
                    style, general == 2, "align:right", " Fair", style, general == 3, "align:right", " Poor",
                    style,
                    "",
                    "",
                    checkGood,
                    style,
                    "",
                    "",
                    "Level of Care", style,
                    LOC, styleData
                }, e.Graphics, true
            );
            string[] vital = { "T", "BP", "HR", "RR", "BG", "PsOx", "Weight" };
            List<object> cells = new List<object>();
            cells.AddRange(new object[] { "Vital signs:  ", style });
            // Labels and fields line up by offset: i = 1 shows "T:" with field "vital1", and i = 7
            // shows "Weight:" with field "vital7".
            for (int i = 1; i <= 7; i++)
            {
                cells.Add(vital[i - 1] + ":");
                cells.Add(style + ";align:right");
                cells.Add(svisit_.getString("vital" + i)); 
                cells.Add(styleData);
            }
            cells.Add("Last Visit:");
            cells.Add(style + ";align:right");
            cells.Add(svisit_.getDate("dateSV").ToMMddyyyy("/"));
            cells.Add(styleData);
            // Each column of the vitals row is sized to fit its own cell, because these cells
            // differ greatly in length.
            foreach (RepTable.Table.Column column in table.AddObjectRow(0, 3, cells.ToArray(), e.Graphics).Columns)
            {
                column.AdjustWidthByCell(0, e.Graphics);
            }
            table.AddObjectRow(0, 4, new object[] {
                 "OBSERVATION / ASSESSMENT:     (*) New problem     (+) Continuous problem     (±) Periodic problem",
                 styleBold}, 
                e.Graphics
            );

            RepTable.Table tl = table.AddTable(0, 5, 8, 22);
            tl.Width = table.Width * 95 / 100;
            tl.outerBorderWidth = 0.01f;
            tl.innerBorderWidth = 0.01f;

            // The mark columns are as wide as a "+" in the data style. The glyphs *, + and ± fill
            // them.
            SizeF size = GetSize(e, "+", styleData);
            
            float checkWidth = size.Width;
            
            // Example: a grid 7.6 wide with checkWidth 0.1 gets mark columns of 0.1 and text
            // columns of (7.6 − 0.4) / 4 = 1.8.
            for (int i = 0; i < 4; i++)
            {
                tl.Columns[i * 2 + 1].Width = checkWidth;
                // Text columns split what is left after the four mark widths are taken off.
                tl.Columns[i * 2].Width = (tl.Width - 4 * checkWidth) / 4;
            }

            // Every grid row gets the height of one line of data text, measured on "C".
            size = RepTable.Text.OneLineSize(e.Graphics, "C", styleData);

            float rowHeight = size.Height;

            foreach (RepTable.Table.Row row in tl.Rows)
            {
                row.Height = rowHeight;
            }

            // Titles fill the grid down one text/mark column pair. Once the rows run out, they
            // move to the next pair to the right.
            int rNumber = 0;
            int colIndex = 0;

            foreach (SVVisit.Title title in SVVisit.Titles)
            {
                RepTable.Table ct = null;

				// A title with more than one item gets a one-row sub-table in its text cell, one
				// column per item.
				if (title.Items.Count > 1)
				{
                    ct = tl.AddTable(colIndex, rNumber, title.Items.Count, 1);
                    ct.Width = tl.Columns[colIndex].Width;
				}

				for (int i = 0; i < title.Items.Count; i++)
                {
                    string item = title.Items[i];

                    // Only the first item keeps its leading spaces, which indent it; later items
                    // are trimmed.
                    if (i > 0) item = item.Trim();

                    // A bracketed item such as "[b12]" names a DFields key ("b12"). Code 1 prints
                    // "V"; any other value, or no entry, prints a blank.
                    if (item.StartsWith("[b") && item.EndsWith("]"))
                    {
						string key = item.Substring(1, item.Length - 2);

						if (ct == null)
						{
							tl.Add(colIndex, rNumber,
								(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1) ? "V" : " ",
								styleData + ";align:center"
							);
						}
						else if (svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1)
						{
							ct.Add(i, 0, "V", styleBold + ";align:center");
						}
						else
						{
							ct.Add(i, 0, " ", styleBold);
                        }
                    }
					else if (item.StartsWith("[s") && item.EndsWith("]"))
					{
						string key = item.Substring(1, item.Length - 2);
						string value = svisit_.SFields.ContainsKey(key) ? svisit_.SFields[key].Value : "";
						// Only for s214: a ten-character value keeps characters 0–5 and 8–9, so
						// "AB/CD/EFGH" prints as "AB/CD/GH".
						if (key == "s214" && value.Length == 10) value = value.Substring(0, 6) + value.Substring(8, 2);

						if (ct == null)
                        {
							tl.Add(colIndex, rNumber, value, styleData);
						}
						else
						{
							ct.Add(i, 0, value, styleData);
							// Inside a sub-table, each column is sized to its own content.
							ct.Columns[i].AdjustWidthByCell(0, e.Graphics);
						}
					}
                    else 
                    {
						if (ct == null)
						{
							// Plain text that contains ". " is printed bold; other text uses the
							// normal style.
							tl.Add(colIndex, rNumber, item, item.Contains(". ") ? styleBold : style);
						}
						else
						{
							ct.Add(i, 0, item, item.Contains(". ") ? styleBold : style);
							ct.Columns[i].AdjustWidthByCell(0, e.Graphics);
						}
					}
				}

				// The title's key fills the mark column next to its text.
				if (title.Key != null && title.Key.Length > 0)
				{
					// A "b" key is a yes/no mark, shown as "V" when its code is 1.
					if (title.Key.StartsWith("b"))
					{
						string key = title.Key;

						tl.Add(colIndex + 1, rNumber,
							(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1) ? "V" : " ",
							styleData + ";align:center"
						);
					}
					else if (title.Key.StartsWith("d"))
					{
						string key = title.Key;
						uint value = svisit_.DFields.ContainsKey(key) ? svisit_.DFields[key].Value : 0;
						string val = "";

						switch (value)
						{
							case 1:
								val = "*";
								break;
							case 2:
								val = "+";
								break;
							case 3:
								val = "±";
								break;
							default:
								val = "";
								break;
						}
						tl.Add(colIndex + 1, rNumber, val, styleData);
					}
				}
				else
				{
					// A title with no key gets a grey mark cell. A key starting with any letter
					// other than b or d leaves the cell untouched.
					tl.Add(colIndex + 1, rNumber, "", "cellBackColor:lightgray");
				}
				rNumber++;
				// Example: with 22 rows, the 23rd title lands in row 0 of columns 2 and 3.
				if (rNumber >= tl.Rows.Count)
				{
					rNumber = 0;
					colIndex += 2;
				}
            }

            // The label column shrinks to its text, so the allergy list gets the remaining width.
            table.AddObjectRow(0, 6, new object[] { "Allergies:", style, AllergyService.Get(client_), styleData }, e.Graphics).Columns[0].AdjustWidthByCell(0, e.Graphics);

            cells.Clear();
            cells.AddRange(new object[] { "10. DIET:        ", styleBold });
            // Each diet option adds four cells: a bool checked when its DFields code is 1, a
            // right-aligned bold style, the label with a leading space, and the plain style.
            // Hygiene and mental status rows below repeat this pattern.
            foreach (string key in SVVisit.Diets.Keys)
            {
                cells.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                cells.Add(styleBold + ";align:right");
                cells.Add(" " + SVVisit.Diets[key]);
                cells.Add(style);
            }
            table.AddObjectRow(0, 7, cells.ToArray(), e.Graphics, true);

            cells.Clear();
            cells.AddRange(new object[] { "11. HYGIENE:        ", styleBold });
            foreach (string key in SVVisit.Hygienes.Keys)
            {
                cells.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                cells.Add(styleBold + ";align:right");
                cells.Add(" " + SVVisit.Hygienes[key]);
                cells.Add(style);
            }
            table.AddObjectRow(0, 8, cells.ToArray(), e.Graphics, true);

            cells.Clear();
            cells.AddRange(new object[] { "12. ACTIVITY LEVEL: ", styleBold });
            uint activityLevel = svisit_.getUInt("activityLevel");
            uint assistanceNeeded = svisit_.getUInt("assistanceNeeded");
            cells.AddRange(new object[] { activityLevel == 1, styleCheck, "Independent", style, activityLevel == 2, styleCheck, "Assistance Needed", style });
            // Assistance levels appear only for Assistance Needed (2). Otherwise twelve empty
            // entries, the size of the three four-cell options, take their place.
            if (activityLevel == 2)
            {
                cells.AddRange(new object[] { assistanceNeeded == 1, styleCheck, "Total", style });
                cells.AddRange(new object[] { assistanceNeeded == 2, styleCheck, "Moderate", style });
                cells.AddRange(new object[] { assistanceNeeded == 3, styleCheck, "Minimum", style });
            }
            else
            {
                cells.AddRange(new object[] { "", "", "", "", "", "", "", "", "", "", "", "" });
            }
            table.AddObjectRow(0, 9, cells.ToArray(), e.Graphics, true);

            cells.Clear();
            cells.AddRange(new object[] { "13. MENTAL STATUS:  ", styleBold });
            foreach (string key in SVVisit.MentalStatus.Keys)
            {
                cells.Add(svisit_.DFields.ContainsKey(key) && svisit_.DFields[key].Value == 1);
                cells.Add(styleBold + ";align:right");
                cells.Add(" " + SVVisit.MentalStatus[key]);
                cells.Add(style);
            }
            table.AddObjectRow(0, 10, cells.ToArray(), e.Graphics, true);

            table.AddObjectRow(0, 11, new object[] { "14. HEALTH MONITORING (check if any changes from previous SV):", styleBold }, e.Graphics, true);

            string[] mHealth = { "- mental status?", "- functional status", "- medical condition?", "- treatment regimen?", "- medication regimen?",
                "- skin integrity?", "- level of mobility?" };
            string[] mHealthKeys = { "mental", "func", "med", "t_reg", "m_reg", "skin", "lmob" };

            // Columns are label, Yes mark, "Yes", No mark, "No" and comment.
            RepTable.Table hm = table.AddTable(0, 12, 6, 5);
            hm.Width = table.Width;

            for (int i = 0; i < 7; i++)
            {
                // Answer 1 checks Yes, 2 checks No, and anything else, including the default 0 for
                // a missing key, checks neither.
                uint answer = svisit_.DValue("c13_" + mHealthKeys[i], 0);
                string comment = svisit_.SValue("c13_c_" + mHealthKeys[i]);

                hm.Add(0, i, "         " + mHealth[i], style);
                hm.Add(1, i, answer == 1, styleCheck);
                hm.Add(2, i, " Yes", style);
                hm.Add(3, i, answer == 2, styleCheck);
                hm.Add(4, i, " No", style);
                hm.Add(5, i, comment, style);
                // Column 0 is refitted on each row, so it ends up sized by the row measured last.
                hm.Columns[0].AdjustWidthByCell(i, e.Graphics);
            }

            // The comment column takes 60% of the sub-table width.
            hm.Columns[5].Width = hm.Width * 60 / 100;

            string[] questions = { "15. Any  recent  falls?", "16. Any  recent  hospitalizations  or  ER  visits?",
                "17. Any teachings / instructions provided?", "18. Last Doctor's appointment?",
                "19. Is client satisfied with provided services?" };

            List<RepTable.Table> questionRows = new List<RepTable.Table>();

            // Loop value q reads fields "c{q}_ask" and "c{q}_c", goes in row q − 1 and shows
            // questions[q − 14]. For example, q = 14 reads c14_ask into row 13 under "15. Any
            // recent falls?".
            for (int q = 14; q <= 18; q++)
            {
                uint answer = svisit_.DValue("c" + q + "_ask", 0);
                string comment = svisit_.SValue("c" + q + "_c");
                RepTable.Table question;

                // Every question except the doctor's appointment (q = 17) is a Yes/No row whose
                // comment column gets 40% of the width.
                if (q != 17)
                {
                    question = table.AddObjectRow(0, q - 1, new object[] { questions[q - 14], styleBold,
                        answer == 1, styleCheck, " Yes", style, answer == 2, styleCheck, " No", style, comment, style }, e.Graphics);
                    question.Columns[0].AdjustWidthByCell(0, e.Graphics);
                    question.Columns[5].Width = question.Width * 40 / 100;
                    questionRows.Add(question);
                }
                else
                {
                    // The appointment row shows the PCP date and the reason in place of Yes/No
                    // marks. It is not collected for the label alignment below.
                    string pcpDate = DTime.ToMMddyyyy(svisit_.get("datePCP") as DTime, "/");
                    question = table.AddObjectRow(0, q - 1, new object[] { questions[q - 14], styleBold,
                        "Date:", style, pcpDate, styleData, "      Reason:", style, comment, style }, e.Graphics);
                    question.Columns[0].AdjustWidthByCell(0, e.Graphics);
                    question.Columns[1].AdjustWidthByCell(0, e.Graphics);
                    question.Columns[2].AdjustWidthByCell(0, e.Graphics);
                    question.Columns[4].Width = question.Width * 40 / 100;
                }
            }

            foreach (RepTable.Table question in questionRows)
            {
                // Index 1 is the q = 15 row (the hospitalizations question, question 16), so every
                // collected Yes/No row takes that row's label width.
                question.Columns[0].Width = questionRows[1].Columns[0].Width;
            }

            string comments = svisit_.getString("comments");
            // Appended after the last existing row; the one cell spans the whole table width.
            RepTable.Table commentRow = table.AddObjectRow(0, table.Rows.Count, new object[] { "COMMENTS: " + comments, styleSmall }, e.Graphics);
            commentRow.Width = table.Width;
            commentRow.Columns[0].Width = commentRow.Width;
            if (commentRow.GetCell(0, 0).Element is RepTable.Text)
            {
                commentRow.Rows[0].Height = 1;
            }

            // The signature block goes in below the last row of the outer table: six columns, three rows.
            RepTable.Table ts = table.AddTable(0, 6, 3);
            ts.Width = table.Width;

			// Nurse and RN names are resolved from their remote ids. Both signature lines show the
			// same visit date.
			string nurse = NurseService.RemoteName(svisit_.RemoteNurseId);
			string rn = NurseService.RemoteName(svisit_.RemoteRNId);
            string date = DTime.ToMMddyyyy(svisit_.get("date") as DTime, "/");

            ts.Add(0, 0, "Nurse's Name:", style);
			ts.Add(1, 0, nurse, styleDataSmall);
			ts.Add(2, 0, "Nurse's signature:",style);
            ts.Add(3, 0, "____________",style);
            ts.Add(4, 0, "Date:",style);
			ts.Add(5, 0, date, styleData);

            ts.Add(0, 1, "RN's Name:", style);
			ts.Add(1, 1, rn, styleDataSmall);
			ts.Add(2, 1, "RN's signature:",style);
            ts.Add(3, 1, "____________", style);
            ts.Add(4, 1, "Date:",style);
			ts.Add(5, 1, date, styleData);

            // Draws the whole assembled table at once; rect starts empty and is passed by ref.
            table.Print(e.Graphics, ref rect);


        }
    }
}
