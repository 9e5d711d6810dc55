/*
 * Lays out a one-page supervisory-visit assessment form and prints it with every data slot left
 * empty. PrintPage builds an outer table T row by row: a header, client and vital-sign rows, a
 * wrapped 8-column checklist grid filled from the shared static Titles list, the diet, hygiene,
 * activity and mental-status choice rows, the yes/no questions, a comments area and two signature
 * lines. It then prints T. Each Title encodes one grid row as comma-separated segments, and its
 * Key decides what goes into the narrow marker cell beside it. The closing rows are placed at
 * T.Rows.Count, so they must come after all the rows that are added at fixed indexes.
 */
using KCOA;
using System;
using System.Collections.Generic;
using KDC.Common;
using RepTable;
using KDCWorkRow;
using System.Drawing.Printing;
using Report;
using System.Drawing;

namespace SELRABEX.Reports
{
    public partial class SVPCSFormGenerator
    {
        public SVPCSFormGenerator()
        {
        }
        /// <summary>
        /// A print report for the form layout only. Values are empty strings, false checks or
        /// selection numbers that match no option, so nothing is filled in.
        /// </summary>
        public class BlankReport : Report.PrintReport
        {
            /// <summary>
            /// Shared by all BlankReport instances. It stays null until Titles is first read.
            /// </summary>
            static List<Title> titles;
            public static List<Title> Titles
            {
                get
                {
                    // The list is built on the first read, and every later page reuses the same
                    // instance.
                    if (titles == null)
                    {
                        titles = new List<Title>();
                        titles.Add(new Title("1. CARDIOVASCULAR"));
                        titles.Add(new Title("Heart rhythm:"));
                        titles.Add(new Title("   Regular rhythm", "b103"));
                        titles.Add(new Title("   Irregular rhythm", "d104"));
                        titles.Add(new Title("Chest pain:", "d105"));
                        titles.Add(new Title("Edema:", "d106"));
                        titles.Add(new Title("   Type:"));
                        titles.Add(new Title("      Pitting", "d108"));
                        titles.Add(new Title("      Non-pitting", "d109"));
                        titles.Add(new Title("   Location and Size:"));
                        titles.Add(new Title("      Generalized", "d111"));
                        titles.Add(new Title("      Local:", "d112"));
                        // Commas split the text into segments. This one becomes "     RUE(",
                        // "[b113a]", ")  LUE(", "[b113b]", ")", which is five cells, two of them
                        // blank boxes.
                        titles.Add(new Title("     RUE(,[b113a],)  LUE(,[b113b],)", "d113"));
                        titles.Add(new Title("     RLE(,[b114a],)  LLE(,[b114b],)", "d114"));
                        titles.Add(new Title("Cap refill:   <  3 seconds", "b115"));
                        titles.Add(new Title("Cap refill:   >  3 seconds", "b116"));

                        titles.Add(new Title("2. RESPIRATORY"));
                        // A bare "[sNNN]" segment makes a value slot. Here it follows a label, and
                        // a title that is only "[s119]" puts the slot alone in its own grid row.
                        titles.Add(new Title("Lung sounds:,[s118]", "d118"));
                        titles.Add(new Title("[s119]"));
                        titles.Add(new Title("Dyspnea / SOB", "d120"));
                        titles.Add(new Title("   With exertion", "d121"));
                        titles.Add(new Title("   Without exertion", "d122"));
                        titles.Add(new Title("Oxygen:,[s201]", "d201"));
                        titles.Add(new Title("[s202]"));
                        titles.Add(new Title("Cough:"));
                        titles.Add(new Title("   Productive", "d204"));
                        titles.Add(new Title("   Non-productive", "d205"));
                        // Empty titles pad the column so the next section starts where intended in
                        // the 22-row grid.
                        titles.Add(new Title(""));

                        titles.Add(new Title("3. GI"));
                        titles.Add(new Title("Indigestion ,[b208a], / Heartburn ,[b208b]", "d208"));
                        titles.Add(new Title("Nausea ,[b209a],/ Vomiting ,[b209b]", "d209"));
                        titles.Add(new Title("Appetite", "d210"));
                        titles.Add(new Title("Flatus", "d211"));
                        titles.Add(new Title("Diarrhea", "d212"));
                        titles.Add(new Title("Constipation", "d213"));
                        titles.Add(new Title("Date of last BM:,[s214]"));
                        titles.Add(new Title(""));

                        titles.Add(new Title("4. GU"));
                        titles.Add(new Title("Nocturia,[s221]","d221"));
                        titles.Add(new Title("Incontinence", "d222"));
                        titles.Add(new Title("Bowel", "d223"));
                        titles.Add(new Title("Urine", "d224"));

                        titles.Add(new Title("5. MOBILITY"));
                        titles.Add(new Title("Poor balance", "d302"));
                        titles.Add(new Title("Unsteady gait", "d303"));
                        titles.Add(new Title("Chair bound", "d305"));
                        titles.Add(new Title("Paralysis,[s306]", "d306"));
                        titles.Add(new Title("Amputation,[s307]", "d307"));
                        titles.Add(new Title("Cast,[s308]", "d308"));
                        titles.Add(new Title("Supportive devices:,[s309]", "d309"));
                        titles.Add(new Title("[s310]"));

                        titles.Add(new Title("6. SKIN"));
                        titles.Add(new Title("Integrity"));
                        titles.Add(new Title("   Lesion,[s313]", "d313"));
                        titles.Add(new Title("   Bruises,[s314]", "d314"));
                        titles.Add(new Title("   Scars,[s315]", "d315"));
                        titles.Add(new Title("   Stasis Ulcer,[s316]", "d316"));
                        titles.Add(new Title("   Rash,[s317]", "d317"));
                        titles.Add(new Title("   Burn", "d318"));
                        titles.Add(new Title("   Other:,[s319]", "d319"));
                        titles.Add(new Title(""));

                        titles.Add(new Title("7. MUSCULOSCELETAL"));
                        titles.Add(new Title("Weakness", "d322"));
                        titles.Add(new Title("Joint Pain:,[s401]", "d401"));
                        titles.Add(new Title("Tenderness,[s402]", "d402"));
                        titles.Add(new Title("Swollen Joints:,[s403]", "d403"));
                        titles.Add(new Title("Stiffness,[s404]", "d404"));
                        titles.Add(new Title("Leg cramps", "d405"));
                        titles.Add(new Title("Numbness,[s406]", "d406"));
                        titles.Add(new Title("ROM:"));
                        titles.Add(new Title("      RUE(,[b408a],)  LUE(,[b408b],)", "d408"));
                        titles.Add(new Title("      RLE(,[b409a],)  LLE(,[b409b],)", "d409"));
                        titles.Add(new Title(""));

                        titles.Add(new Title("8. NERVOUS  SYSTEM"));
                        titles.Add(new Title("Headache", "d412"));
                        titles.Add(new Title("Vertigo(,[b413a],)  Dizziness(,[b413b],)", "d413"));
                        titles.Add(new Title("Tinnitus,[s414]", "d414"));
                        titles.Add(new Title("Tremors,[s415]", "d415"));
                        titles.Add(new Title("Unequal grasp:,[s416]", "d416"));
                        titles.Add(new Title("Aphasia ,[b417a],/ Inarticulate speech ,[b417b]", "d417"));
                        titles.Add(new Title(""));

                        titles.Add(new Title("9. PSYCHOSOCIAL"));
                        titles.Add(new Title("Coping ability", "d420"));
                        titles.Add(new Title("Delaved grieving reaction", "d421"));
                        // The text is empty but the key starts with "d", so this row gets a marker
                        // cell instead of the gray filler that key-less titles get.
                        titles.Add(new Title("", "d422"));
                    }
                    return titles;
                }
            }

            /// <summary>
            /// One grid row of the checklist. Items holds the comma-split segments in order, and
            /// Key is null for heading or spacer rows.
            /// </summary>
            public class Title
            {
                List<string> items = new List<string>();
                public string Key;

                public List<string> Items
                {
                    get { return items; }
                }

                public Title(string text, string key)
                {
                    // Splitting an empty text yields one empty item, so every Title has at least
                    // one item and Count is never zero.
                    items = new List<string>(text.Split(','));
                    Key = key;
                }

                /// <summary>
                /// Passing a null key sends the row to the gray marker branch of PrintPage.
                /// </summary>
                public Title(string text) : this(text, null) { }
            }

            /// <summary>
            /// Styles are semicolon-separated key:value strings. Several of these are identical,
            /// and the variants append more pairs such as ";align:right".
            /// </summary>
            string style = "fontSize:8";
            string styleSmall = "fontSize:8";
            string styleBold = "fontSize:8;fontStyle:bold";
            string styleData = "fontSize:8;fontStyle:bold";
            string styleCheck = "fontSize:8;fontStyle:bold;align:right";
            static Pen pen = new Pen(Brushes.Black, 0.01f);

            //------------------------------------------------------------------------------------
            // Print the report
            //------------------------------------------------------------------------------------
            public override void PrintPage(PrintPageEventArgs e)
            {
                // Y is passed by ref so PrintPlainHeader can move it past the header. The outer
                // table then starts 0.1 below that point.
                float Y = page.Top / 8f;
                string[] reportFonts = { "fontName:Arial;fontSize:10;fontStyle:bold,italic", "fontName:Arial;fontSize:9;fontStyle:bold,italic" };
                PrintPlainHeader(e, ref Y, reportFonts);
                Table T = new Table();
                T.Location = new PointF(0.5f, Y + 0.1f);
                T.Width = page.Width * 0.95f;
                T.margin = 0;
                RectangleF r = new RectangleF();

                // Row 0 holds the centered form title. The other fixed rows follow at indexes 1 to
                // 12, plus 13 to 17 for the questions.
                T.AddObjectRow(0, 0, new object[] { "SUPERVISORY VISIT", "fontFamily:Arial;fontSize:9;fontStyle:bold;align:center" }, e.Graphics);
                string schedule = "Schedule:";
                int appearance = 100;
                // The object arrays alternate content and style. This row is label, empty data,
                // four blank slots, then the Medicaid label and its empty data.
                T.AddObjectRow(0, 1, new object[] { "CLIENT'S NAME: ", style, "                       ", styleData,
                    "", "", "", "",
                    "MEDICAID #                ", style, "            ", styleData}, e.Graphics, true);
                // Each option is a bool followed by its style. It is true only when appearance
                // equals that option's number, 1 to 3, and 100 matches none of them.
                T.AddObjectRow(0, 2, new object[] { "CLIENT'S GENERAL APPEARANCE: ", style, 
                    appearance == 1, "align:right", " Good", style,
                    appearance == 2, "align:right", " Fair", style,
                    appearance == 3, "align:right", " Poor", style,
                    "", "", schedule, style, "", ""
                }, e.Graphics, true);
                string[] titleV = { "T", "BP", "HR", "RR", "BG", "PsOx", "Weight" };
                List<object> list = new List<object>();
                list.AddRange(new object[] { "Vital signs:  ", style });
                // Each of the 7 vital signs adds four entries: a right-aligned label, its style,
                // an empty value and the data style. titleV is read with i-1 because i runs from
                // 1.
                for (int i = 1; i <= 7; i++)
                {
                    list.Add(titleV[i-1] + ":");
                    list.Add(style + ";align:right");
                    list.Add("");
                    list.Add(styleData);
                }
                list.Add("Last Visit:");
                list.Add(style + ";align:right");
                list.Add("");
                list.Add(styleData);
                // AddObjectRow returns the row's own table, so each column of that row is sized to
                // its cell in row 0.
                foreach (Table.Column column in T.AddObjectRow(0, 3, list.ToArray(), e.Graphics).Columns)
                {
                    column.AdjustWidthByCell(0, e.Graphics);
                }

                T.AddObjectRow(0, 4, new object[] { "OBSERVATION / ASSESSMENT:     (*) New problem     (+) Continuous problem     (±) Periodic problem",
styleBold}, e.Graphics);

                // Eight columns by 22 rows. The even columns hold labels and each odd column is a
                // narrow marker cell. Titles beyond 88 rows have no place in the grid.
                Table t = T.AddTable(0, 5, 8, 22);
                t.Width = T.Width;
                t.outerBorderWidth = 0.01f;
                t.innerBorderWidth = 0.01f;
                // The marker column width is the measured width of "+", one of the legend symbols,
                // in the bold data style.
                SizeF size = GetSize(e, "+", styleData);
                float checkWidth = size.Width;
                for (int i = 0; i < 4; i++)
                {
                    t.Columns[i * 2 + 1].Width = checkWidth;
                    // The four label columns share what the marker columns leave. For example, a
                    // width of 7.6 with a check width of 0.1 gives labels of (7.6 - 0.4) / 4 =
                    // 1.8, and 4 × (1.8 + 0.1) fills the 7.6 exactly.
                    t.Columns[i * 2].Width = (t.Width - 4 * checkWidth) / 4;
                }
                // Every grid row is one line of bold 8-point text high, which fixes the 22-row
                // grid height.
                size = Text.OneLineSize(e.Graphics, "C", styleData);
                float rowHeight = size.Height;
                foreach (Table.Row R in t.Rows)
                {
                    R.Height = rowHeight;
                }

                int iRow = 0;
                int iCol = 0;
                // Titles fill column 0 top to bottom, then 2, 4 and 6. With 85 titles, index 22
                // ("Oxygen:") starts column 2, and the last title (index 84) lands in column 6,
                // row 18.
                foreach (Title title in Titles)
                {
                    Table tt = null;
                    // A title with more than one segment gets a nested one-row table inside its
                    // label cell. That table has one column per segment and the label column's
                    // width, so the parts stay in line within the cell.
                    if (title.Items.Count > 1)
                    {
                        tt = t.AddTable(iCol, iRow, title.Items.Count, 1);
                        tt.Width = t.Columns[iCol].Width;
                    }
                    for (int i = 0; i < title.Items.Count; i++)
                    {
                        string item = title.Items[i];
                        // The first segment keeps its leading spaces as indentation. Later ones
                        // are trimmed, so " / Heartburn " prints as "/ Heartburn".
                        if (i > 0)
                            item = item.Trim();
                        // A "[b...]" segment prints a single-space cell as a blank box. It is
                        // centered when alone in the grid cell, and bold inside a nested table.
                        if (item.StartsWith("[b") && item.EndsWith("]"))
                        {
                            item = item.Substring(1, item.Length - 2);
                            if (tt == null)
                                t.Add(iCol, iRow, " ", styleData + ";align:center");
                            else
                                tt.Add(i, 0, " ", styleBold);
                        }
                        else if (item.StartsWith("[s") && item.EndsWith("]"))
                        {
                            // The brackets are stripped to get the slot name, for example "[s118]"
                            // gives "s118". The value written is an empty string.
                            string key = item.Substring(1, item.Length - 2);
                            string value = "";
                            if (key == "s214")
                            {
                                // A 10-character value would keep characters 0–5 and 8–9, so
                                // "ABCDEFGHIJ" becomes "ABCDEFIJ".
                                if (value.Length == 10)
                                    value = value.Substring(0, 6) + value.Substring(8, 2);
                            }
                            if (tt == null)
                                t.Add(iCol, iRow, value, styleData);
                            else
                            {
                                tt.Add(i, 0, value, styleData);
                                tt.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            }
                        }
                        else
                        {
                            // Text containing ". " is printed bold, which picks out the numbered
                            // section headings such as "1. CARDIOVASCULAR".
                            if (tt == null)
                                t.Add(iCol, iRow, item, item.Contains(". ") ? styleBold : style);
                            else
                            {
                                tt.Add(i, 0, item, item.Contains(". ") ? styleBold : style);
                                // In nested tables each text or value column is fitted to its
                                // content. This leaves the rest of the label width to the other
                                // segments.
                                tt.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            }
                        }
                    }
                    if (title.Key != null && title.Key.Length > 0)
                    {
                        if (title.Key.StartsWith("b"))
                        {
                            // A "b" key gives the marker cell a centered blank box.
                            t.Add(iCol + 1, iRow, " ", styleData + ";align:center");
                        }
                        else if (title.Key.StartsWith("d"))
                        {
                            int ask = 0;
                            string txt = "";
                            // The codes 1, 2 and 3 map to the legend symbols *, + and ± printed in
                            // row 4. Any other code leaves the marker empty.
                            switch (ask)
                            {
                                case 1:
                                    txt = "*";
                                    break;
                                case 2:
                                    txt = "+";
                                    break;
                                case 3:
                                    txt = "±";
                                    break;
                                default:
                                    txt = "";
                                    break;
                            }
                            t.Add(iCol + 1, iRow, txt, styleData);
                        }
                    }
                    else
                    {
                        // Titles with no key get a light-gray marker cell, so headings and spacers
                        // show no mark box.
                        t.Add(iCol + 1, iRow, "", "cellBackColor:lightgray");
                    }
                    iRow++;
                    // After row 22 the fill wraps to the top of the next label/marker column pair.
                    if (iRow >= t.Rows.Count)
                    {
                        iRow = 0;
                        iCol = iCol + 2;
                    }
                }
                // The returned row table lets the Allergies label column be fitted to its text,
                // leaving the rest for the value.
                T.AddObjectRow(0, 6, new object[] { "Allergies:", style, "", styleData
                }, e.Graphics).Columns[0].AdjustWidthByCell(0,e.Graphics);

                list.Clear();
                list.AddRange(new object[] { "10. DIET:        ", styleBold });
                // Every entry in SVVisit.Diets adds four slots: an unchecked false, a
                // right-aligned bold style, the entry's text with a leading space, and the plain
                // style.
                foreach (string item in SVVisit.Diets.Keys)
                {
                    list.Add(false);
                    list.Add(styleBold + ";align:right");
                    list.Add(" " + SVVisit.Diets[item]);
                    list.Add(style);
                }
                T.AddObjectRow(0, 7, list.ToArray(), e.Graphics, true);

                list.Clear();
                list.AddRange(new object[] { "11. HYGIENE:        ", styleBold });
                foreach (string item in SVVisit.Hygienes.Keys)
                {
                    list.Add(false);
                    list.Add(styleBold + ";align:right");
                    list.Add(" " + SVVisit.Hygienes[item]);
                    list.Add(style);
                }
                T.AddObjectRow(0, 8, list.ToArray(), e.Graphics, true);

                list.Clear();
                list.AddRange(new object[] { "12. ACTIVITY LEVEL: ", styleBold });
                int activityLevel = 0;
                int assistanceNeeded = 0;
                // Each option is true only for its own level number, 1 or 2. A value of 0 selects
                // neither.
                list.AddRange(new object[] {
                    activityLevel == 1, styleCheck, "Independent", style,
                    activityLevel == 2, styleCheck, "Assistance Needed", style});
                    
                // The three assistance choices are listed only when "Assistance Needed" is the
                // selected level.
                if (activityLevel == 2)
                {
                    list.AddRange(new object[] {
                        assistanceNeeded == 1, styleCheck, "Total", style});
                    list.AddRange(new object[] {
                        assistanceNeeded == 2, styleCheck, "Moderate", style});
                    list.AddRange(new object[] {
                        assistanceNeeded == 3, styleCheck, "Minimum", style});
                }
                else
                {
                    // When the level is not 2, twelve empty strings take the place of the three
                    // 4-entry options, so row 9 has the same number of cells either way.
                    list.AddRange(new object[] {
                        "", "", "", "", "", "", "", "", "", "", "", "" //Total, Moderate, Minimum 12 parameters
                    });
                }
                T.AddObjectRow(0, 9, list.ToArray(), e.Graphics, true);

                list.Clear();
                list.AddRange(new object[] { "13. MENTAL STATUS:  ", styleBold });
                foreach (string item in SVVisit.MentalStatus.Keys)
                {
                    list.Add(false);
                    list.Add(styleBold + ";align:right");
                    list.Add(" " + SVVisit.MentalStatus[item]);
                    list.Add(style);
                }
                T.AddObjectRow(0, 10, list.ToArray(), e.Graphics, true);

                T.AddObjectRow(0, 11, new object[] { "14. HEALTH MONITORING (check if any changes from previous SV):", styleBold }, e.Graphics, true);

                string[] titleArray = { "- mental status?", "- functional status", "- medical condition?", "- treatment regimen?",
                                            "- medication regimen?", "- skin integrity?", "- level of mobility?" };
                string[] titleVarName = {"mental","func","med","t_reg","m_reg","skin","lmob" };
                // The health-monitoring answers go in a nested table under row 11. Its columns are
                // indented question, Yes box, "Yes", No box, "No" and a comment.
                Table tb = T.AddTable(0, 12, 6, 5);
                tb.Width = T.Width;
                // Column 0 is measured against each question row in turn as the rows are added.
                for (int i = 0; i < titleArray.Length; i++)
                {
                    int ask = 100;
                    string c_content = "";
                    tb.Add(0, i, "         " + titleArray[i], style);
                    // ask is 100, so both boxes are false. Yes is true only for 0 and No only for
                    // 1.
                    tb.Add(1, i, ask == 0, styleCheck);
                    tb.Add(2, i, " Yes", style);
                    tb.Add(3, i, ask == 1, styleCheck);
                    tb.Add(4, i, " No", style);
                    tb.Add(5, i, c_content, style);
                    tb.Columns[0].AdjustWidthByCell(i, e.Graphics);
                }
                // The comment column takes 60% of the table width. The other columns share the
                // remaining 40%.
                tb.Columns[5].Width = tb.Width * 60 / 100;

                titleArray = new string[] {"15. Any  recent  falls?",
                                            "16. Any  recent  hospitalizations  or  ER  visits?",
                                            "17. Any teachings / instructions provided?",
                                            "18. Last Doctor's appointment?",
                                            "19. Is client satisfied with provided services?" };
                // This collects the Yes/No question rows so that their label columns can be lined
                // up afterwards.
                List<RepTable.Table> tables = new List<RepTable.Table>();
                // i runs 14 to 18, placing rows 13 to 17 right after the health monitoring table
                // and picking titleArray[i - 14], which is questions 15 to 19.
                for (int i = 14; i <= 18; i++)
                {
                    int ask = 100;
                    string c_content = "";
                    // i == 17 is question 18, the doctor's appointment. It gets Date and Reason
                    // fields instead of Yes and No.
                    if (i != 17)
                    {
                        tb = T.AddObjectRow(0, i - 1, new object[] { titleArray[i - 14], styleBold,
                        ask == 1, styleCheck, " Yes", style,
                        ask == 2, styleCheck, " No", style,
                        c_content, style
                    }, e.Graphics);
                        tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                        // In each Yes/No row the trailing comment cell takes 40% of that row's
                        // width.
                        tb.Columns[5].Width = tb.Width * 40 / 100;
                        tables.Add(tb);
                    }
                    else
                    {
                        // The date slot is sized to its content, like the labels before it, and
                        // the Reason text gets 40% of the row.
                        string c17_date = "";
                        tb = T.AddObjectRow(0, i - 1, new object[] { titleArray[i - 14], styleBold,
                        "Date:", style,
                        c17_date, styleData,
                        "      Reason:", style,
                        c_content, style
                    }, e.Graphics);
                        tb.Columns[0].AdjustWidthByCell(0, e.Graphics);
                        tb.Columns[1].AdjustWidthByCell(0, e.Graphics);
                        tb.Columns[2].AdjustWidthByCell(0, e.Graphics);
                        tb.Columns[4].Width = tb.Width * 40 / 100;
                    }
                }
                // tables holds the rows for i = 14, 15, 16 and 18. tables[1] is question 16, the
                // longest label, so every row takes its label width and the Yes/No boxes line up.
                foreach (var questionRow in tables)
                {
                    questionRow.Columns[0].Width = tables[1].Columns[0].Width;
                }
                // Nine line breaks make the comments cell several lines tall, leaving blank
                // writing space.
                string txt_ = "\n\n\n\n\n\n\n\n\n";

                // T.Rows.Count appends after the last row so far, which is 17 here, without
                // hard-coding the index.
                tb = T.AddObjectRow(0, T.Rows.Count, new object[] { "COMMENTS: ", styleBold, txt_, styleSmall }, e.Graphics);
                tb.Columns[0].AdjustWidthByCell(0,e.Graphics);
                tb.AdjustColumns();

                string nurse_name = "";

                // A one-cell empty row separates the comments from the signature lines.
                T.AddObjectRow(0, T.Rows.Count, new object[] { "", style }, e.Graphics);
                string date_sv_sign = "";
                string date_cs_sign = "";
                // Each signature line holds a name slot, a printed underline for the signature,
                // and a date slot. This first one uses date_sv_sign.
                T.AddObjectRow(0, T.Rows.Count, new object[] { "Name:", style, nurse_name, styleData,
                    "        Signature:____________________", style,
                    "       Date:", style, date_sv_sign, styleData}, e.Graphics, true);
                T.AddRowSpace(0.5f); //space between 2 sign lines
                // The second line repeats the layout with its own date slot, date_cs_sign.
                T.AddObjectRow(0, T.Rows.Count, new object[] { "Name:", style, nurse_name, styleData,
                    "        Signature:____________________", style,
                    "       Date:", style, date_cs_sign, styleData}, e.Graphics, true);

                // Only this call draws the assembled rows and nested tables onto the page
                // graphics.
                T.Print(e.Graphics, ref r);
            }
        }
    }
}
