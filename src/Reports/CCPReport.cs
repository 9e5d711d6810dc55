/*
 * Lays out a six-page landscape care plan form for printing, drawing one page per PrintPage call
 * and filling it from the CCP record in ccp_ and from the client's diagnosis codes. PrintPage
 * chooses the page from currentPage_ and the optional Pages filter. It builds a fresh root table
 * positioned on the page and hands it to one of six page builders. Each builder appends rows and
 * nested tables to that root, sets widths and heights once the content is added, then prints the
 * root with the event's Graphics. Page 3 takes its task list from one of two flat key/label
 * arrays, chosen by the record's Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using Billing;
using RepTable;
using Common;
using Common.Report;
using Common.Report.Tool3;
using static Client;

namespace Reports
{
    public class CCPReport : PrintReport
    {
        /// <summary>
        /// Source of every filled-in value, read through getValue, RecordValue and Record; every
        /// page builder dereferences it, so a null record throws on the first page drawn.
        /// </summary>
        private CCP ccp_;
        /// <summary>
        /// Page numbers 1 to 6 to print. When it is empty, every page from currentPage_ through 6
        /// prints. Numbers above 6 are never reached, because the skip loop in PrintPage stops
        /// after 6.
        /// </summary>
        public List<int> Pages = new List<int>();

        /// <summary>
        /// Cell styles are semicolon-separated key:value strings. Builders append extra keys to
        /// these fields, such as ";align:center" or ";fontStyle:bold", instead of declaring new
        /// fields.
        /// </summary>
        private string styleTitle = "fontName:Arial;fontSize:14;align:center";
        private string styleSubTitle = "fontName:Arial;fontSize:11;fontStyle:bold";
        private string styleChapter = "fontName:Arial;fontSize:11;";
        private string styleSimple = "fontName:Tahoma;fontSize:10";
        private string styleSmall = "fontName:Tahoma;fontSize:9";
        private string styleSmall1 = "fontName:Tahoma;fontSize:8.5";
        private string styleData = "fontName:Tahoma;fontSize:10;fontStyle:bold";
        private string styleSmallData = "fontName:Tahoma;fontSize:9;fontStyle:bold";
        private string styleData1 = "fontName:Tahoma;fontSize:11;fontStyle:bold";
        private Pen pen = new Pen(Brushes.Black, 0.01f);

        public CCPReport(CCP ccp)
        {
            ccp_ = ccp;
            // Landscape is set on the document's default settings, so every page of the job uses
            // the wide layout that the fixed column widths below assume.
            doc_.DefaultPageSettings.Landscape = true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            bool hasMorePages = false;
            // With no filter, each page prints in turn and more pages follow until page 6. For
            // example, currentPage_ 3 gives hasMorePages true and currentPage_ 6 gives false.
            if (Pages.Count == 0)
            {
                hasMorePages = currentPage_ < 6;
            }
            else
            {
                // With a filter, currentPage_ is advanced to the next listed page. If no listed
                // page remains up to 6, the method returns without drawing and without setting
                // e.HasMorePages.
                while (!Pages.Contains(currentPage_) && currentPage_ <= 6)
                    currentPage_++;
                if (currentPage_ > 6)
                    return;

                // More pages follow only if the current page is not the last entry of Pages, so
                // list order matters. For Pages {2, 4}, page 2 sits at index 0 of 2 and reports
                // more, while page 4 sits at index 1 and ends the job.
                hasMorePages = Pages.IndexOf(currentPage_) < Pages.Count - 1;
            }

            // A new root table is built for each page, so rows from a previous page never carry
            // over. It spans the page width and starts at half of page.Top.
            RepTable.Table main = new RepTable.Table()
            {
                Location = new PointF(page.Left, page.Top / 2),
                Width = page.Width,
                margin = 0
            };
            // Page 1 is the title page, 2 is functional status (item 18), 3 is tasks (item 19), 4
            // covers items 20 to 28 and the visit grid, 5 is the hospital log and 6 is the falls
            // log. Any other number draws nothing.
            switch (currentPage_)
            {
                case 1:
                    PrintTitlePage(e, main);
                    e.HasMorePages = true;
                    break;
                case 2:
                    Print18(e, main);
                    e.HasMorePages = true;
                    break;
                case 3:
                    Print19(e, main);
                    e.HasMorePages = true;
                    break;
                case 4:
                    PrintPage4(e, main);
                    break;
                case 5:
                    PageHospital(e, main);
                    break;
                case 6:
                    PageInjures(e, main);
                    break;
            }
            // This runs after the switch, so it decides the final value and replaces the true set
            // by pages 1 to 3.
            e.HasMorePages = hasMorePages;
        }

        /// <summary>
        /// Builds a bordered hospital admission log: a header row and seven blank rows, followed by
        /// a line for RN initials, signature and name.
        /// </summary>
        private void PageHospital(PrintPageEventArgs e, RepTable.Table main)
        {
            RepTable.Table table = main.AddTable(0, main.Rows.Count, 6, 9);
            string[] hospitalRow = new string[] { "Hospital", "Admission Date", "Reason", "D/C date",
            "Supervisory Visit Date", "First PCA Visit", "RN Signature"};

            // Columns 0 and 2 (Hospital, Reason) get a fixed width of 2, and the other five share
            // what is left. For example, main.Width 10 gives (10 - 4) / 5 = 1.2 each.
            for (int i = 0; i < hospitalRow.Length; i++)
            {
                table.Add(i, 0, hospitalRow[i], styleSimple);
                table.GetCell(i, 0).outerBorderWidth = 0.01f;
                RepTable.Table.Column col = table.Columns[i];
                if (i == 0 || i == 2)
                {
                    col.Width = 2;
                    continue;
                }
                col.Width = (main.Width - 4) / (hospitalRow.Length - 2);
            }

            // Rows 1 to 7 hold a single space in each cell, so they exist with borders and a
            // height of 0.8 as empty write-in lines.
            for (int i = 1; i < 8; i++)
            {
                for (int j = 0; j < hospitalRow.Length; j++)
                {
                    table.Add(j, i, " ", "");
                    table.GetCell(j, i).outerBorderWidth = 0.01f;
                }
                table.Rows[i].Height = 0.8f;
            }

            main.AddRowSpace(0.3f);

            // The array is read as text/style pairs, giving six cells: three captions, each
            // followed by an empty cell. The empty cells at indexes 1, 3 and 5 get width 2 and a
            // bottom border so they act as write-in lines.
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "Initials", "",  "", "", "Signature", "", "", "", "Name", "", "", "" }, e.Graphics, true);
            table.Columns[1].Width = 2;
            table.GetCell(1, 0).bottomBorderWidth = 0.01f;
            table.Columns[3].Width = 2;
            table.GetCell(3, 0).bottomBorderWidth = 0.01f;
            table.Columns[5].Width = 2;
            table.GetCell(5, 0).bottomBorderWidth = 0.01f;
            main.Print(e.Graphics);
        }

        /// <summary>
        /// Builds a falls and injuries log: a caption row, then a three-column grid with a header
        /// and eleven blank rows 0.6 high, with all borders drawn.
        /// </summary>
        private void PageInjures(PrintPageEventArgs e, RepTable.Table main)
        {
            RepTable.Table table = main.AddObjectRow(0, main.Rows.Count, new object[] { "Falls/Injures:", "" }, e.Graphics, true);

            table = main.AddTable(0, main.Rows.Count, 3, 13);
            table.Add(0, 0, "Date", "");
            table.Add(1, 0, "Description", "");
            table.Add(2, 0, "RN Initials", "");

            // Date and RN Initials get 1.5 each and Description takes the rest, so the three
            // widths add up to exactly main.Width.
            table.Columns[0].Width = 1.5f;
            table.Columns[2].Width = 1.5f;
            table.Columns[1].Width = main.Width - 3;

            for (int i = 1; i < 12; i++)
            {
                table.Add(0, i, " ", "");
                table.Add(1, i, " ", "");
                table.Add(2, i, " ", "");
                table.Rows[i].Height = 0.6f;
            }

            table.innerBorderWidth = 0.01f;
            table.outerBorderWidth = 0.01f;
            main.Print(e.Graphics);
        }

        /// <summary>
        /// Builds items 20 to 28 as label/value rows, then a provider RN signature block and a
        /// weekly visit schedule grid.
        /// </summary>
        private void PrintPage4(PrintPageEventArgs e, RepTable.Table main)
        {
            // Each item row is a label/style pair followed by a value/style pair. Column 0 is
            // fixed at 2.5 so labels line up across the separately created row tables.
            RepTable.Table table = main.AddObjectRow(0, main.Rows.Count, new object[] { "20. Client's medications: ", styleSimple, "See Medication Profile", styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;
            
            // getValue results are cast with as string, so a non-string value leaves the value
            // cell null instead of throwing.
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "21. Special needs: ", styleSimple, ccp_.getValue("s_needs") as string, styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "22. DME needs: ", styleSimple, ccp_.getValue("s15") as string, styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "23. Diet: ", styleSimple, ccp_.getValue("s16") as string, styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "24. Nutritional needs: ", styleSimple, ccp_.getValue("s17") as string, styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;
            // The instruction lines are joined with newlines so the cell prints them as separate
            // lines.
            string header = "- Call 911 in case of Client's fall, injury, or any other life threatening emergency.\n" +
                "- Always report any changes in Client's condition to the Supervising RN immediately.\n" +
                "- Promote Client's safety and report any safety hazards in Client's environment to your Supervisor.\n" +
                "- Always consult with your Supervisor and obtain prior authorization before making any changes in Client's schedule for any reason.\n" +
                "- Please contact your Supervisor at (555) 555-0100 should you have any questions about Client's care.";
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "25. Specific instructions: ", styleSimple, header, styleSimple }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            // Column 1 is set to the remaining width before AdjustHeightByCell, so the row height
            // is measured with the text laid out at its final width.
            table.Columns[1].Width = table.Width - table.Columns[0].Width;
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);

            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "26. Goals and objectives of services:", styleSimple,
                "Provide supportive services so that the Client may maintain an optimal level of independent functioning at home. Keep client safe and comfortable in a homelike setting with assistance of family and Home Care Agency’s caregivers.", styleSimple }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table.Columns[1].Width = main.Width - table.Columns[0].Width;
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);


            // These two values are passed exactly as getValue returns them, without a string cast.
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "27.1 Discharge Plan from CM's order:", styleSimple, ccp_.getValue("s28_1"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table.Columns[1].Width = main.Width - table.Columns[0].Width;
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "27.2 D/C Plan from Client's/Family's\n        member info:", styleSimple, ccp_.getValue("s28_2"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table.Columns[1].Width = main.Width - table.Columns[0].Width;
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);
            // The 27.2 label itself contains a newline, so the row is also measured on the label
            // cell.
            table.Rows[0].AdjustHeightByCell(0, e.Graphics);

            // A blank row that spaces the signature block from the items above.
            main.Add(0, " ", "");
            table = main.AddTable(0, 6, 4);
            table.Width = main.Width;
            table.Add(0, 0, "28.Provider RN(s):    ", styleSimple);
            // The loop below reads captions at i - 1, so only entries 0, 2 and 4 (Initials,
            // Signature, Name) are used. The empty entries pad the odd slots.
            string[] tbHeader = {"    Initials   ", "", "     Signature                          ", "", "     Name                  "};

            // For columns 1, 3 and 5, rows 0 and 2 hold underlined blanks and rows 1 and 3 hold
            // the caption under them, which gives two sets of initials, signature and name lines.
            // Columns 2 and 4 stay as 0.6-wide gaps.
            for (int i = 1; i <= 5; i+=2)
            {
                table.Add(i, 0, " ", "");
                table.GetCell(i, 0).bottomBorderWidth = 0.001f;
                table.Add(i, 1, tbHeader[i - 1], styleSimple);

                table.Add(i, 2, " ", "");
                table.GetCell(i, 2).bottomBorderWidth = 0.001f;
                table.Add(i, 3, tbHeader[i - 1], styleSimple);
            }
            table.Columns[2].Width = 0.6f;
            table.Columns[4].Width = 0.6f;

            // Column 0 is sized to the measured width of the label text in styleSimple, using
            // GetSize.
            table.Columns[0].Width = GetSize(e, "27.Provider RN(s):    ", styleSimple).Width;
            table.Columns[1].Width = 1.0f;
            table.Columns[3].Width = 2.0f;
            table.Columns[5].Width = 2.0f;


            // The visit schedule has Date and Frequency, seven weekday columns 0.4 wide taken from
            // DTime.WeekDayNames3 at indexes 0 to 6, then three signature columns at 9, 10 and 11.
            table = main.AddTable(0, 10, 1);
            table.Width = main.Width;
            table.Add(0, 0, "Date", styleData);
            table.Columns[0].Width = 1.0f;
            table.Add(1, 0, "Frequency", styleData);

            for (int i = 0; i < 7; i++)
            {
                table.Add(2 + i, 0, DTime.WeekDayNames3[i], styleData + ";align:center");
                table.Columns[2 + i].Width = 0.4f;
            }
            table.Add(9, 0, "RN's Signature", styleData + ";align:center");
            table.Add(10, 0, "Client's Signature Date",  styleData + ";align:center");
            table.Add(11, 0, "Administrator's\nSignature", styleData + ";align:center");
            // The administrator heading spans two lines, so the header row height is taken from
            // that cell.
            table.Rows[0].AdjustHeightByCell(11, e.Graphics);

            // Ten blank rows 0.25 high follow as write-in lines; only column 0 gets a cell in each
            // row.
            for (int i = 0; i < 10; i++)
            {
                table.Add(0, i + 1, " ", "");
                table.Rows[i + 1].Height = 0.25f;
            }

            table.outerBorderWidth = 0.01f;
            table.innerBorderWidth = 0.01f;
            main.Print(e.Graphics);
        }

        /// <summary>
        /// Builds items 1 to 17: the header fields, a diagnosis line fitted to one block, and a
        /// four-column grid of problems, approach, goals and update dates whose rows are sized so
        /// the columns end together.
        /// </summary>
        private void PrintTitlePage(PrintPageEventArgs e, RepTable.Table main)
        {
            // AdjustRows sizes the title row to its bold 14-point text.
            main.AddObjectRow(0, main.Rows.Count, new object[] { "CLIENT CARE PLAN", styleTitle + ";fontStyle:bold" }, e.Graphics)
                .AdjustRows(e.Graphics);
            RepTable.Table table = main.AddObjectRow(0, main.Rows.Count, new object[] { "1. Client's name:",
                styleSimple, ccp_.getValue("l1"), styleData, "2. Medicaid #:", styleSimple, ccp_.getValue("l2"), styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;

            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "3. Service Provider: ", styleSimple, Company.Name, styleSubTitle }, e.Graphics);
            table.Columns[0].Width = 2.5f;

            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "4. Services provided: ", styleSimple, "PERSONAL CARE SERVICES", styleSubTitle }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "5. Frequency of services: ", styleSimple, ccp_.getValue("l6"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "6. Duration of services: ", styleSimple, ccp_.getValue("l7"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            table.Columns[1].Width = table.Width - table.Columns[0].Width;
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);

            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "7. Total service hours per week: ", styleSimple, ccp_.getValue("l8"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;
            // The date range is four text/style pairs in one row: the start value, " to ", then
            // the end value.
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "8. Effective date of service plan: ", styleSimple, ccp_.getValue("l9_1"), styleData,
                " to ",  styleSimple, ccp_.getValue("l9_2"), styleData }, e.Graphics, true);
            table.Columns[0].Width = 2.5f;

            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "9. Date initial plan is created: ", styleSimple, ccp_.getValue("l10"), styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;

            string pcp = ccp_.getValue("s_pcp") as string;
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { "10. Client’s PCP’s name: ", styleSimple, pcp, styleData }, e.Graphics);
            table.Columns[0].Width = 2.5f;

            List<string> icd = new List<string>();
            // Diagnosis pairs for the record's owner as of the record's date are formatted as
            // Key(Value) and joined with commas. For example, pairs (K1, V1) and (K2, V2) give
            // "K1(V1), K2(V2)". If there are no pairs, only the label prints.
            foreach(KeyValuePair<string, string> st in Client.Get(ccp_.Owner, false).ICDCodes(ccp_.Date.Date, false))
            {
                icd.Add(st.Key + "(" + st.Value + ")");
            }
            string text = string.Join(", ", icd.ToArray());
            text = "11. Client’s Medical diagnosis: " + text;

            // AdjustedText is given the full width and a limit of 0.6. The font size it settles on
            // goes into the style string and its Height goes into the row, so the row is drawn
            // with the same metrics that were fitted.
            AdjustedText at = new AdjustedText(text, new FontFamily("Tahoma"), 10);
            at.Adjust(e.Graphics, main.Width, 0.6f);
            string style = string.Format("fontName:Tahoma;fontSize:{0}", at.font_.Size);
            table = main.AddObjectRow(0, main.Rows.Count, new object[] { text, style }, e.Graphics);
            table.Rows[0].Height = at.Height;

            main.AddRowSpace(0.1f);

            // A one-row outer table whose four column cells each hold a nested table. Its borders
            // join the four columns into one grid.
            RepTable.Table mainT = main.AddTable(0, main.Rows.Count, 1, 1);
            mainT.Width = main.Width;
            mainT.outerBorderWidth = 0.01f;
            mainT.innerBorderWidth = 0.01f;

            // Column 0 holds the problems. The outer column, the nested table and its only column
            // all get 1.5 so the widths agree.
            RepTable.Table table1 = mainT.AddTable(0, 0, 1, 6);
            mainT.Columns[0].Width = 1.5f;
            table1.Width = 1.5f;
            table1.Columns[0].Width = 1.5f;

            // Index 0 is the heading, odd indexes are captions, and even indexes after 0 are
            // recorded values. For example, index 1 "a)Alteration in:" is a caption and index 2 is
            // its value.
            string[] strs1 = new string[] { "12. Problem", "a)Alteration in:", ccp_.RecordValue("s20_aa"), "Related to:", ccp_.RecordValue("s20_ar"),
                "b)Alteration in:", ccp_.RecordValue("s20_ba"), "Related to:", ccp_.RecordValue("s20_br"),
                "c)Alteration in:", ccp_.RecordValue("s20_ca"), "Related to:", ccp_.RecordValue("s20_cr") };

            for (int i = 0; i < strs1.Length; i++)
            {
                string styleT = styleSmall;
                // The heading is bold and centred, values are bold, and captions stay plain.
                if (i == 0)
                {
                    styleT = styleSmallData + ";align:center";
                }
                if (i > 0 && i % 2 == 0)
                    styleT = styleSmallData;
                table1.Add(0, i, strs1[i], styleT);
                // Each caption gets a top border, which separates it from the value above.
                if (i % 2 == 1)
                    table1.GetCell(0, i).topBorderWidth = 0.01f;
            }

            // After the rows are fitted to their text, the heading row is doubled and body rows 1
            // onward are summed into height. The other three columns divide height evenly among
            // their own body rows, so all four columns end on the same line.
            table1.AdjustRows(e.Graphics);
            table1.Rows[0].Height *= 2f;
            float height = 0;
            for (int i = 1; i < table1.Rows.Count; i++)
                height += table1.Rows[i].Height;

            // Column 1 holds the approach statements, each underlined by a bottom border, with the
            // monitoring checklist nested below them at row 4.
            RepTable.Table table2 = mainT.AddTable(1, 0, 1, 4);
            mainT.Columns[1].Width = 2;
            table2.Width = 2;
            table2.Columns[0].Width = 2;

            string[] strs2 = new string[] { "13. Approach", "Assist Client with specific tasks listed in Section 20 of this Care Plan in order to achieve set goals.",
                "Strictly follow the frequency for all services in order to assist Client to reach set goals.",
                "Provide Personal Care Services according to frequency specified in Sections 6,7 of this Care Plan in order to assist Client with ADLs and IADLs."
            };
            for (int i = 0; i < strs2.Length; i++)
            {
                table2.Add(0, i, strs2[i],i == 0 ? styleSmallData + ";align:center" : styleSmall);
                table2.GetCell(0, i).bottomBorderWidth = 0.01f;
            }

            // In the monitoring grid, row 0's caption spans all seven columns. Rows 1 to 3 put a
            // bool in columns 1 and 4 with its label in columns 2 and 5, and columns 0 and 6 are
            // 0.1-wide padding.
            RepTable.Table table2_1 = table2.AddTable(0, 4, 4, 7);
            table2_1.Width = 1.9f;
            table2_1.Add(0, 0, "Medical monitoring:", styleSmall);
            table2_1.GetCell(0, 0).ColSpan = 7;

            // A flag is true only when the record exists and its Value is exactly "1"; a null
            // record gives false.
            DataRecord bp = ccp_.Record("b20_bp");
            DataRecord pulse = ccp_.Record("b20_hr");
            DataRecord rr = ccp_.Record("b20_rr");
            DataRecord bs = ccp_.Record("b20_bs");
            DataRecord psox = ccp_.Record("b20_psox");
            DataRecord weight = ccp_.Record("b20_w");

            table2_1.Add(0, 1, " ", "");
            table2_1.Add(6, 1, " ", "");
            table2_1.Add(1, 1, bp != null && bp.Value == "1", styleSmall);
            table2_1.Add(2, 1, "BP", styleSmall);
            table2_1.Add(4, 1, pulse != null && pulse.Value == "1", styleSmall);
            table2_1.Add(5, 1, "HR", styleSmall);

            table2_1.Add(1, 2, rr != null && rr.Value == "1", styleSmall);
            table2_1.Add(2, 2, "RR", styleSmall);
            table2_1.Add(4, 2, bs != null && bs.Value == "1", styleSmall);
            table2_1.Add(5, 2, "BS", styleSmall);

            table2_1.Add(1, 3, psox != null && psox.Value == "1", styleSmall);
            table2_1.Add(2, 3, "PsOx", styleSmall);
            table2_1.Add(4, 3, weight != null && weight.Value == "1", styleSmall);
            table2_1.Add(5, 3, "Weight", styleSmall);
            table2_1.Columns[0].Width = 0.1f;
            table2_1.Columns[6].Width = 0.1f;
            // Column 5 is fitted to row 3, whose label "Weight" is the longest in that column.
            table2_1.Columns[5].AdjustWidthByCell(3, e.Graphics);
            for (int i = 0; i < table2_1.Rows.Count; i++)
            {
                table2_1.Rows[i].Height = 0.2f;
            }

            // The heading matches column 0's doubled heading, and the body rows split height
            // evenly. For example, if table2 holds 5 rows, height 3 gives each of its 4 body rows
            // 0.75.
            table2.Rows[0].Height = table1.Rows[0].Height;
            for (int i = 1; i < table2.Rows.Count; i++)
                table2.Rows[i].Height = height / (table2.Rows.Count - 1);

            // Column 2 holds the goals list and uses the same sizing scheme as column 1.
            RepTable.Table table3 = mainT.AddTable(2, 0, 1, 6);
            mainT.Columns[2].Width = 2;
            table3.Width = 2;
            table3.Columns[0].Width = 2;
            string[] strs3 = new string[] { "14. Goal", "Maintain home cleanliness.", "Facilitate proper treatment.", "Promote physical, cognitive and emotional health.",
                "Prevent institutionalization", "Strengthen support  system.", "Provide safe environment.", "Assure proper hygiene." };
            for (int i = 0; i < strs3.Length; i++)
            {
                table3.Add(0, i, strs3[i], i == 0 ? styleSmallData + ";align:center" : styleSmall);
                table3.GetCell(0, i).bottomBorderWidth = 0.01f;
            }
            table3.Rows[0].Height = table1.Rows[0].Height;
            // When the table holds the eight rows filled above, there are seven body rows, so
            // height 3.5 gives 0.5 each.
            for (int i = 1; i < table3.Rows.Count; i++)
                table3.Rows[i].Height = height / (table3.Rows.Count - 1);

            // Column 3 takes whatever the first three columns leave. For example, a mainT width of
            // 10 minus 1.5, 2 and 2 leaves 4.5, which splits into 1.5 per date column.
            float newSize = mainT.Width - table1.Width - table2.Width - table3.Width;
            RepTable.Table table4 = mainT.AddTable(3, 0, 3, 6);
            mainT.Columns[3].Width = newSize;
            table4.Width = newSize;
            string[] strs4 = new string[] { "15.Care Plan Update Date", "16.Care Plan Target Date", "17. RN Initials" };
            for (int i = 0; i < strs4.Length; i++)
            {
                table4.Add(i, 0, strs4[i], styleSmallData + ";align:center");
                table4.Columns[i].Width = newSize / 3;
            }
            table4.innerBorderWidth = 0.01f;
            // Twelve body rows of blank date placeholders and initials follow; each gets height /
            // 12 when table4 holds rows 0 to 12.
            for (int i = 1; i <= 12; i++)
            {
                table4.Add(0, i, "/      /", styleSimple + ";align:center");
                table4.Add(1, i, "/      /", styleSimple + ";align:center");
                table4.Add(2, i, " ", styleSimple + ";align:center");
            }
            table4.Rows[0].Height = table1.Rows[0].Height;
            for (int i = 1; i < table4.Rows.Count; i++)
                table4.Rows[i].Height = height / (table4.Rows.Count - 1);

            main.Print(e.Graphics);
        }

        /// <summary>
        /// Builds item 18 as a bordered two-column table with one label/value row per pair in strs.
        /// </summary>
        public void Print18(PrintPageEventArgs e, RepTable.Table main)
        {
            // The array holds pairs of a label and a bracketed key; a null key marks a heading
            // row.
            string[] strs = new string[] {
                "18. Functional status/limitations:", null,
                "Hearing:", "[s18_1]",
                "Vision:", "[s18_2]",
                "Speech:", "[s18_3]",
                "Mobility:", "[s18_4]",
                "Eating, chewing and swallowing:", "[s18_5]",
                "Breathing/Oxygen:", "[s18_6]",
                "Cognitive abilities:", "[s18_7]",
                "Grooming:", "[s18_8]",
                "Hygiene:", "[s18_20]",
                "Ability to dress upper body:", "[s18_9]",
                "Ability to dress lower body:", "[s18_10]",
                "Bathing:", "[s18_11]",
                "Toileting:", "[s18_12]",
                "Planning and preparing light meals:", "[s18_13]",
                "Transportation:", "[s18_14]",
                "Laundry:", "[s18_15]",
                "Housekeeping:", "[s18_16]",
                "Shopping:", "[s18_17]",
                "Ability to use telephone:", "[s18_18]",
                "Management of oral medications:", "[s18_19]"
            };

            RepTable.Table table = main.AddTable(0, 2, 1);
            table.Width = main.Width;
            table.outerBorderWidth = 0.01f;
            table.innerBorderWidth = 0.01f;
            for (int i = 0; i < strs.Length; i += 2)
            {
                int rowInd = table.Rows.Count;
                table.Add(0, rowInd, strs[i], styleData);
                // A heading cell spans both columns. Otherwise the key has its brackets removed,
                // so "[s18_1]" becomes "s18_1", and getValue's result is shown as a string.
                if (strs[i + 1] == null)
                    table.GetCell(0, rowInd).ColSpan = 2;
                else
                    table.Add(1, rowInd, ccp_.getValue(strs[i + 1].Replace("[", "").Replace("]", "")) as string, styleSimple);
                // Column 0 is refitted after every row and column 1 is reset to the remainder, so
                // the two columns always add up to the table width.
                table.Columns[0].AdjustWidthByCell(rowInd, e.Graphics);
                table.Columns[1].Width = table.Width - table.Columns[0].Width;
            }

            main.Print(e.Graphics);
        }

        /// <summary>
        /// Print19 uses this task list when ccp_.Version is 1. It is a flat array of pairs, each a
        /// bracketed key followed by its label, with a null key marking a section heading; the null
        /// before "Cleaning Client's room:" makes that caption print as a heading. Print19 splits
        /// the array in half, so the length, trailing empty pair included, must stay a multiple of
        /// four.
        /// </summary>
        public string[] TasksVersion1
        {
            get
            {
                string[] strs = new string[] { 
                null, "1. VITAL SIGNS MONITORING:", "[fb19_1_1]",   "Blood pressure( <90/50, >180/100)",  "[fb19_1_2]",  "Temperature ( >38.0C or >100F)", "[fb19_1_3]",  "Pulse rate (<50, >100)", 
                                                "[fb19_1_4]",   "Respiratory rate (>30) ",  "[fb19_1_5]",   "Accu-check(<50, >300)", 
                 null, "2. ELIMINATION:", "[fb19_2_1]",   "Changing diaper (report redness/imitation/diaper rash)",  "[fb19_2_2]",  "Assisting with bedpan / urinal (empty, clean, desinfect)", "[fb19_2_3]",  "Assisting with bed side commode (empty, clean, desinfect)", 
                                                "[fb19_2_4]",   "Recording date of last Bowel Movement (B.M.)",  "[fb19_2_5]",   "Reporting to RN if no BM in 3 days", 
                null, "3. AMBULATION AND TRANSFERS:", "[fb19_3_1]",   "Implementing safe techniques",  "[fb19_3_6]",  "Assisting client with transfer (out of bed, chair, w/c)", "[fb19_3_2]",  "Assisting client with transfer / walking", "[fb19_3_3]",  "Transporting client in W/C", 
                                                "[fb19_3_4]",   "Turn and reposition client (every 2 hours)",  "[fb19_3_5]",   "Encouraging physical activity", 
                null, "4. PERSONAL CARE TASKS:", "[fb19_4_1]",   "Bathing: tub bath",  "[fb19_4_2]",  "Bathing: shower", "[fb19_4_3]",  "Bathing: bed bath", "[fb19_4_4]",   "Grooming / shampooing hair", "[fb19_4_5]",  "Oral hygiene: mouth / denture care", 
                                                "[fb19_4_6]",   "Skin care (report any changes in color or condition)",  "[fb19_4_7]",   "Foot care (report any changes in color or condition)", "[fb19_4_8]",  "Nail care (never cut nails)",  "[fb19_4_9]",
                                                "Perineal care",  "[fb19_4_10]",   "Assist with dressing",  "[fb19_4_11]",   "Assist with toileting",  "[fb19_4_12]",   "Assist with shaving",  "[fb19_4_13]",   "Giving Client a back rub", 
                null, "5. PROPER NUTRITION:", "[fb19_5_1]",   "Preparing / serving meals",  "[fb19_5_2]",  "Cleaning up / dish washing", "[fb19_5_3]",  "Assisting with eating / feeding", "[fb19_5_4]",   "Encouraging fluids / proper nutrition", 
                                                "[fb19_5_5]",   "Observing / reporting meal  accumulation & food storage",  "[fb19_5_6]",   "Observing / reporting cooking equipment failure", 
                null, "6. MEDICALLY RELATED TASKS:", "[fb19_6_1]",   "Utilizing universal precautions",  "[fb19_6_2]",  "Observing / reporting changes in client’s condition", "[fb19_6_3]",  "Providing watchful supervision and oversight", "[fb19_6_4]",   "Reminding client to take medications", 
                                                "[fb19_6_5]",   "Assisting client with oral medications",  "[fb19_6_6]",   "Assisting with simple exercises",  "[fb19_6_7]",   "Scheduling medical appointments /  arrange trps to the doctormedical trips", 
                                                "[fb19_6_8]",   "Accompany client on medical appointments",  "[fb19_6_9]",   "Picking up prescription / medications",  "[fb19_6_10]",   "Recording client’s weight",  "[fb19_6_11]",   "Applying First Aid in case of sudden illness or accident",  "[fb19_6_12]",   "Documenting Client's liquid intake / output", 
                null, "7. HOUSEKEEPING TASKS:",  null,   "Cleaning Client's room:", "[fb19_7_1]",  "Vacuuming", "[fb19_7_2]",  "Sweep (hard surface floors only) ", "[fb19_7_3]",  "Mop (hard surface floors only)", 
                                                "[fb19_7_4]",   "Dusting",  "[fb19_7_5]",   "Cleaning bathroom",  "[fb19_7_6]",   "Cleaning kitchen (clean range, defrost refrigerator if needed)", "[fb19_7_7]",  "Emptying trash and garbage", "[fb19_7_8]",  "Doing laundry", 
                                                "[fb19_7_9]",   "Changing linens",  "[fb19_7_10]",   "Ironing", 
                null, "8. HOME MANAGEMENT:", "[fb19_8_1]",   "Assisting with grocery shopping",  "[fb19_8_2]",  "Assisting with bill paying", "[fb19_8_3]",  "Assisting with food stamps or other applications", 
                null, "9. OTHER TASKS:", "[fb19_9_1]",   "Providing caregiver relief",  "[fb19_9_2]",  "Providing companion sitter services", "[fb19_9_3]",  "Assisting with reading / writing / interpreting", "", ""};
                return strs;
            }
        }

        /// <summary>
        /// Print19 uses this task list for any Version other than 1. It keeps the same key/label
        /// pair layout and the same multiple-of-four length rule, with the sections merged into
        /// seven.
        /// </summary>
        public string[] TasksVersion2
        {
            get
            {
                string[] strs = new string[] { 
                null, "1. ELIMINATION:", "[fb19_2_1]",   "Changing diaper (report redness/irritation/diaper rash)",  "[fb19_2_2]",  "Assisting with bedpan / urinal /bed side commode (use/clean)", "[fb19_2_4]", 
                    "Recording date of last BM (report to RN if no BM > 3 days)", "[fb19_2_5]", "Other", 
                null, "2. AMBULATION AND TRANSFERS:", "[fb19_3_1]",   "Implementing safety precaution / fall prevention",  "[fb19_3_6]",  "Assist with transfer (out of bed, chair, w/c)", "[fb19_3_2]",  " Assist with walking (use of cane, walker, w/c)", 
                    "[fb19_3_4]",   "Assisting with simple exercise",  "[fb19_3_5]",   "Encouraging physical activity (as tolerated)", 
                null, "3. PERSONAL CARE TASKS:", "[fb19_4_1]",   "Bathing: (tub, shower, bed bath)",  "[fb19_4_4]",   "Grooming / shampooing hair / shaving", "[fb19_4_5]",  "Maintain oral hygiene / general mouth care (denture care)",
                "[fb19_4_6]",   "Maintain skin integrity / hygiene (body, face, perineal)",  "[fb19_4_7]",   "Foot and nail care (never cut nails)",  "[fb19_4_10]",   "Assist with dressing", 
                "[fb19_4_11]",   "Assist with toileting",  "[fb19_4_13]",   "Giving client back rub", 

                null, "4. PROPER NUTRITION:", "[fb19_5_1]",   "Preparing meals and washing dishes", "[fb19_5_3]",  "Assist with eating / feeding", "[fb19_5_4]",   "Encouraging fluids / proper nutrition", 
                "[fb19_5_5]",   "Observing / reporting meal  accumulation & food storage",
                null, "5. MEDICALLY RELATED TASKS:", "[fb19_6_1]",   "Utilizing universal precautions",  "[fb19_6_2]",  "Observing / reporting changes in client’s condition", "[fb19_6_3]",  "Providing watchful supervision and oversight", "[fb19_6_4]",   "Reminding / Assisting with self-admin of medications", 
                "[fb19_6_6]",   "Assisting with simple exercises (if ordered by PT)",  "[fb19_6_7]",   "Assisting with scheduling / arranging medical trips", 
                "[fb19_6_8]",   "Accompany client on medical appointments",  "[fb19_6_9]",   "Picking up prescription / medications",  "[fb19_6_10]",   "Recording client’s weight (if applicable)",  "[fb19_6_11]",   "Applying first aid in case of accident / injury",  "[fb19_6_12]",   "Documenting client's liquid intake / output (per MD order)", 
                null, "6. HOUSEKEEPING TASKS:",  "[fb19_7_0]",   "Cleaning client's room (vacuum, sweep, mop, dust)", 
                "[fb19_7_5]",   "Cleaning client's bathroom",  "[fb19_7_6]",   "Cleaning client's kitchen (clean range, defrost refrigerator if needed)", "[fb19_7_7]",  "Empty trash and garbage", "[fb19_7_8]",  "Doing client's laundry (iron if needed)", 
                                                "[fb19_7_9]",   "Changing linens",  "[fb19_7_10]",   "Ironing", 
                null, "7. HOME MANAGEMENT and OTHER TASKS:", "[fb19_8_1]",   "Assisting with grocery shopping",  "[fb19_8_2]",  "Assisting with bill paying", "[fb19_8_3]",  "Assisting with food stamps or other applications", 
                "[fb19_9_1]",   "Providing caregiver relief / companionship",
                "[fb19_9_3]",  "Assisting with reading / writing / interpreting", "", ""};
                return strs;
            }
        }

        /// <summary>
        /// Builds item 19 as a two-sided checklist: the left half of the chosen task array goes in
        /// columns 0 and 1, the right half in columns 3 and 4, and column 2 is a 0.3-wide gap.
        /// </summary>
        public void Print19(PrintPageEventArgs e, RepTable.Table main)
        {
            // The legend explains the codes shown in the value columns; each value cell displays
            // whatever string getValue returns for that task's key.
            string title = "19. Tasks are to be performed:\n* - EVERY VISIT, 1 - AS NEEDED(PRN), 2 - PER CLIENT/CAREGIVER REQUEST(PPR)";
            string[] strs = ccp_.Version == 1 ? TasksVersion1 : TasksVersion2;
            float height = 0.2f;
            RepTable.Table table = main.AddTable(0, 5, 1);
            table.Width = main.Width;
            table.outerBorderWidth = 0.01f;
            table.Columns[1].Width = 0.3f;
            table.Columns[2].Width = 0.3f;
            table.Columns[4].Width = 0.3f;
            // The title spans all five columns and is two text lines high, so its row gets twice
            // the 0.2 row height.
            table.Add(0, 0, title, styleSubTitle);
            table.GetCell(0, 0).ColSpan = 5;
            table.GetCell(0, 0).outerBorderWidth = 0.01f;
            table.Rows[0].Height = 2 * height;

            // half is the offset of the right-hand side. With an 8-entry array, half is 4: row 1
            // shows pair (0,1) on the left and (4,5) on the right, and row 2 shows (2,3) and
            // (6,7).
            var half = strs.Length / 2;
            int rows = 0;
            for (int i = 0; i < strs.Length / 2; i += 2)
            {
                // rows is incremented before it is used, so data starts at row 1, under the title.
                rows++;
                // A heading spans the label and value columns and is drawn bold with its own
                // border.
                if (strs[i] == null)
                {
                    table.Add(0, rows, strs[i + 1], styleSmallData);
                    table.GetCell(0, rows).ColSpan = 2;
                    table.GetCell(0, rows).outerBorderWidth = 0.01f;
                }                
                else
                {
                    table.Add(0, rows, strs[i + 1], styleSmall1);
                    table.Add(1, rows, ccp_.getValue(strs[i].Replace("[", "").Replace("]", "")) as string, styleChapter + ";align:center");
                    table.GetCell(0, rows).outerBorderWidth = 0.01f;
                    table.GetCell(1, rows).outerBorderWidth = 0.01f;
                }

                // The right side reads its key at i + half. An odd half would put labels in the
                // key slots, which is why the array length must be a multiple of four.
                if (strs[i + half] == null)
                {
                    table.Add(3, rows, strs[i + 1 + half], styleSmallData);
                    table.GetCell(3, rows).ColSpan = 2;
                    table.GetCell(3, rows).outerBorderWidth = 0.01f;
                }
                else
                {
                    table.Add(3, rows, strs[i + 1 + half], styleSmall1);
                    table.Add(4, rows, ccp_.getValue(strs[i + half].Replace("[", "").Replace("]", "")) as string, styleChapter + ";align:center");
                    table.GetCell(3, rows).outerBorderWidth = 0.01f;
                    table.GetCell(4, rows).outerBorderWidth = 0.01f;
                }
                // Every task row is fixed at 0.2 high and is not fitted to its text, so long
                // labels rely on the small 8.5-point style.
                table.Rows[rows].Height = height;
            }
            main.Print(e.Graphics);
        }
    }
}
