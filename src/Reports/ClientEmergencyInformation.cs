/*
 * Prints a two-page emergency information sheet for one client, drawing on client, insurance,
 * physician, pharmacy, nurse, hospital, allergy, contact and diagnosis data fetched from services.
 * Each PrintPage call builds a fresh root Table, adds the company header table before branching on
 * currentPage_, and prints the whole table at once. The page-1 branch sets HasMorePages; the
 * page-2 branch leaves it at its false default. Most lines are nested row tables built from
 * alternating text/style pairs. Their columns are widened from their first cell, while blank
 * spacer columns are left unsized or fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;

using Common;
using TELBELIA.DomainModel.Cloud.Common;
using TELBELIA.DomainModel.Cloud.Common.Domain.ReportData;
using RepTable;

using TELBELIA.Persistence;
using TELBELIA.Persistence.Facade.Common.Services;

namespace Reports
{
    public class ClientEmergencyInformation : PrintReport
    {
        /// <summary>
        /// Style strings are semicolon-separated key:value lists handed to the table library; a
        /// suffix such as ";align:center" is appended to them where a cell must be centred.
        /// </summary>
        string styleTitle = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
        string styleTitle1 = "fontName:Arial;fontSize:14;fontStyle:bold";
        string styleAddress = "fontName:Arial;fontSize:10;fontStyle:bold,italic";
        string styleSimple = "fontName:Arial;fontSize:11";
        string styleData = "fontName:Arial;fontSize:12;fontStyle:bold,italic";

        Pen pen = new Pen(Brushes.Black, 0.01f);
        float dy = 0.1f;

        Client client_;
        /// <summary>
        /// The report date: it selects which ICD codes are listed and which CCP profile item counts
        /// as active on page 2.
        /// </summary>
        DateTime dt_;
        public ClientEmergencyInformation(Client c, DateTime date)
        {
            dt_ = date;
            client_ = c;
            // Simplex makes each of the two pages print single-sided, one per sheet.
            doc_.PrinterSettings.Duplex = Duplex.Simplex;
        }

        /// <summary>
        /// Builds a rectangle offset x from the page's left edge, starting at the y field, with the
        /// full page height as its height.
        /// </summary>
        RectangleF Rec(float x, float width)
        {
            return new RectangleF(page.Left + x, y, width, page.Height);
        }

        RectangleF Rec(float x)
        {
            return Rec(x, page.Width);
        }

        /// <summary>
        /// Read by Rec; the loop variables named y inside PrintPage are locals and do not touch
        /// this field.
        /// </summary>
        float y;

        public override void PrintPage(PrintPageEventArgs e)
        {
            // The root table is anchored at the page's top-left, spans the full page width and has
            // no margin, so nested tables placed with Width = table.Width fill the printable
            // width.
            Table table = new Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0;
            RectangleF linesRec = new RectangleF();

            // Judging by the Add calls, which take column then row, this header table has 2
            // columns and 4 rows: the company name on the left and four address lines on the
            // right.
            Table t1 = table.AddTable(0, 2, 4);
            t1.Width = table.Width;
            t1.Add(0, 0, Company.Name.ToUpper(), styleTitle);
            t1.Add(1, 0, Company.Address, styleAddress);
            t1.Add(1, 1, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
            t1.Add(1, 2, "Phone: " + Company.Phone, styleAddress);
            t1.Add(1, 3, "Fax: " + Company.Fax, styleAddress);
            // Column 1 is widened from each address line's text in turn, and every row is fixed at
            // .25 high.
            for (int i = 0; i < t1.Rows.Count; i++)
            {
                t1.Columns[1].AdjustWidthByCell(i, e.Graphics);
                t1.Rows[i].Height = .25f;
            }
            // The name cell spans all four rows, so it sits beside the whole address block.
            t1.GetCell(0, 0).RowSpan = 4;
            if (currentPage_ == 1)
            {
                table.Add(0, "CLIENT EMERGENCY INFORMATION", styleTitle1);
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                // Each text/style pair becomes one cell. The trailing " ", "" pair is a blank
                // filler cell after the value.
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"CLIENT'S NAME:", styleSimple,
					client_.FullName, styleData, " ", ""
				}, e.Graphics);
                // A blank row with a bottom border acts as a horizontal rule between sections; the
                // same pattern recurs before the physician and pharmacy blocks.
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					" ", ""
				}, e.Graphics);
                t1.bottomBorderWidth = .01f;

                var address = ClientAddressService.GetReal(client_);
                var phones = ClientAddressService.GetPhones(client_);
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"CLIENT'S ADDRESS:", styleSimple,
					address.Address, styleData, " ", "",
					"Room#", styleSimple,
					address.Room, styleData
				}, e.Graphics);
                // Column 2 is the blank filler between the address value and "Room#", so it is not
                // sized to its single space.
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    if (i != 2)
                        t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                }

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"CITY:", styleSimple,
					address.City, styleData, " ", "",
					"STATE:", styleSimple,
					address.State, styleData, "  ZIP:", styleSimple,
					address.Zip, styleData, " ", "",
					"COUNTY:", styleSimple,
					address.CountyName, styleData, " ", ""
				}, e.Graphics);
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    // Columns 2, 7 and 10 hold blank spacer cells and are not sized to their
                    // content.
                    switch (i)
                    {
                        case 2:
                        case 7:
                        case 10:
                            break;

                        default:
                            t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }

                // Missing phone numbers print as empty strings; this row's columns are not
                // resized.
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"PHONE#:", styleSimple,
					phones.Phone1 ?? "", styleData, " ", ""  ,
					phones.Phone2 ?? "", styleData, " ", ""
				}, e.Graphics);

                ClientInsurance insurance = ClientInsuranceService.Get(client_);
                // Ten items are laid out five per row. For example, i = 7 gives x = 7 % 5 = 2 and
                // y = 7 / 5 = 1, the spacer in the Medicaid/Medicare row. Values land in columns 1
                // and 4 and take the data style.
                string[] items = new string[]
				{
					"DATE OF BIRTH:", DTime.ToMMddyyyy( client_.getDate("DBirth"),"/"), " ",
					"SSN:", client_.SSNReport, 
					"MEDICAID #", client_.Medicaid, " ",
					"MEDICARE #", insurance?.Medicare ?? ""
				};
                t1 = table.AddTable(0, 5, 2);
                t1.Width = table.Width;
                for (int i = 0; i < items.Length; i++)
                {
                    int x = i % t1.Columns.Count;
                    int y = i / t1.Columns.Count;
                    t1.Add(x, y, items[i],
                        x == 1 || x == 4 || x == 7 ? styleData : styleSimple);
                    t1.Columns[x].AdjustWidthByCell(y, e.Graphics);
                }
                // Column 2 holds the blank spacers of both rows and is fixed at width 1 after the
                // other columns were sized.
                t1.Columns[2].Width = 1;

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					" ", ""
				}, e.Graphics);
                t1.bottomBorderWidth = .01f;

                Doctor doc = DoctorService.Get(client_);
                // With no doctor, the interpolated phone and fax strings become a single space,
                // because null interpolates as empty text around the literal space.
                string doctorName = doc?.Name ?? "";
                string drPhones = $"{doc?.Phone} {doc?.PhoneExt}";
                string drFax = $"{doc?.Fax} {doc?.FaxExt}";

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"PHYSICIAN'S  NAME:", styleSimple,
					doctorName, styleData, " ", "",
					"UPIN #", styleSimple,
					doc?.UPIN ?? "", styleData, " ", ""
				}, e.Graphics);
                // Columns are label, name, spacer, "UPIN #", UPIN, spacer; the two spacer columns,
                // 2 and 5, keep their width.
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 2:
                        case 5:
                            break;

                        default:
                            t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"ADDRESS:", styleSimple,
					doc?.Address ?? "", styleData, " ", ""
				}, e.Graphics);
                // Only the label and value columns are sized; the trailing filler cell is left as
                // is.
                t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t1.Columns[1].AdjustWidthByCell(0, e.Graphics);

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"PHONE:", styleSimple,
					drPhones, styleData, " ", "",
					"FAX:", styleSimple,
					drFax, styleData, " ", ""
				}, e.Graphics);
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 2:
                        case 5:
                            break;

                        default:
                            t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					" ", ""
				}, e.Graphics);
                t1.bottomBorderWidth = .01f;

                var pharmacy = PharmacyService.Get(client_);
                string pharm = pharmacy?.Name ?? "";
                // Unlike the physician block, a missing pharmacy yields truly empty phone and fax
                // strings instead of a lone space.
                string phone = pharmacy == null ? "" : $"{pharmacy.Phone} {pharmacy.PhoneExt}";
                string fax = pharmacy == null ? "" : $"{pharmacy.Fax} {pharmacy.FaxExt}";
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"PHARMACY'S NAME:", styleSimple,
					pharm, styleData, " ", ""
				}, e.Graphics);
                t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t1.Columns[1].AdjustWidthByCell(0, e.Graphics);

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"PHONE:", styleSimple,
					phone, styleData, " ", "",
					"FAX:", styleSimple,
					fax, styleData, " ", ""
				}, e.Graphics);
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 2:
                        case 5:
                            break;

                        default:
                            t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }

                // Only non-empty nurse names are joined. If just the second nurse has a name "B",
                // the result is "B" with no leading comma.
                var names = new List<string>();
                string nurse1 = NurseService.GetName(client_, 1);
                string nurse2 = NurseService.GetName(client_, 2);
                if (nurse1 != "")
                    names.Add(nurse1);
                if (nurse2 != "")
                    names.Add(nurse2);
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"SUPERVISING RN'S NAME:", styleSimple,
					string.Join(", ",names.ToArray()), styleData, " ", ""
				}, e.Graphics);
                t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t1.Columns[1].AdjustWidthByCell(0, e.Graphics);

                // Trimming commas and spaces from both ends drops the separator when either
                // hospital name is empty: "" + ", " + "X" becomes "X", and two empty names give
                // "".
                string hospital = HospitalService.GetName(client_, 1) + ", " +
                    HospitalService.GetName(client_, 2);
                hospital = hospital.Trim(new char[] { ',', ' ' });
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"HOSPITAL PREFERENCE:", styleSimple,
					hospital, styleData, " ", ""
				}, e.Graphics);
                t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t1.Columns[1].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, " ", "");

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"ALLERGIES:", styleSimple,
					AllergyService.Get(client_), styleData, " ", ""
				}, e.Graphics);
                t1.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t1.Columns[1].AdjustWidthByCell(0, e.Graphics);

                table.Add(0, " ", "");

                // The bool cells are true only when the insurance value equals the matching Yes or
                // No. With no insurance record, both comparisons are false for each question.
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"ADVANCE DIRECTIVES:     ",styleSimple,
					"     ", "", insurance?.AdvanceDirectives == LookupYesNo.Yes,styleSimple,
					"  Yes    ",styleSimple,
					insurance?.AdvanceDirectives == LookupYesNo.No,styleSimple,
					"  No    ",styleSimple," ", "",
					"LIVING WILL:       ",styleSimple,
					"     ", "",insurance?.LivingWill == LookupYesNo.Yes,styleSimple,
					"  Yes   ",styleSimple,
					insurance?.LivingWill == LookupYesNo.No,styleSimple,
					"  No   ",styleSimple," ", ""
				}, e.Graphics);
                // Columns 6 and 13 are the blank fillers after each Yes/No group and are not
                // sized.
                for (int i = 0; i < t1.Columns.Count; i++)
                {
                    switch (i)
                    {
                        case 6:
                        case 13:
                            break;

                        default:
                            t1.Columns[i].AdjustWidthByCell(0, e.Graphics);
                            break;
                    }
                }

                table.Add(0, " ", "");

                table.Add(0, " ", "");

                table.Add(0, "CLIENT EMERGENCY CONTACTS", styleTitle1);

                table.Add(0, " ", "");

                // A missing contact is replaced by an empty ClientContact, so the fields below can
                // be read without null checks.
                var emc1 = ClientContactService.Get(client_, 1) ?? new TELBELIA.DomainModel.Cloud.Common.ClientContact();
                var emc2 = ClientContactService.Get(client_, 2) ?? new TELBELIA.DomainModel.Cloud.Common.ClientContact();
                // Five items per row: rows 0–2 are contact 1 (name/relationship, phones, address),
                // rows 3–5 are contact 2, and row 6 is a blank pair.
                items = new string[]
				{
					"NAME:", emc1.Name, " ","RELATIONSHIP:", emc1.Relation,
					 "PHONE# (H)    " , emc1.HomePhone," ","(W)", emc1.WorkPhone,
					"ADDRESS:", emc1.FullAddress,"","","",
					"NAME:", emc2.Name, " ","RELATIONSHIP:", emc2.Relation,
					"PHONE# (H)    ", emc2.HomePhone," ","(W)", emc2.WorkPhone,
					"ADDRESS:", emc2.FullAddress,"","","",
					" ", ""
				};

                t1 = table.AddTable(0, 5, 4);
                t1.Width = table.Width;

                for (int i = 0; i < items.Length; i++)
                {
                    int x = i % t1.Columns.Count;
                    int y = i / t1.Columns.Count;

                    string style = (x == 1 || x == 4 || x == 7) ?
                        styleData : styleSimple;

                    // Column 3 on odd rows is centred: "(W)" on row 1 and "RELATIONSHIP:" on row
                    // 3. The row 5 cell in that column is skipped below.
                    if (x == 3 && y % 2 == 1)
                        style = style + ";align:center";

                    // On the address rows, columns 2–4 hold empty placeholders. They are skipped
                    // before Add, so the address cell can span them instead.
                    if (x > 1 && (y == 2 || y == 5))
                        continue;

                    t1.Add(x, y, items[i], style);
                    if (x == 1)
                    {
                        // The address value spans columns 1 through 4, giving long addresses the
                        // full row.
                        if (y == 2 || y == 5)
                            t1.GetCell(x, y).ColSpan = 4;
                    }
                    t1.Columns[x].AdjustWidthByCell(y, e.Graphics);
                }
                // Column 2 is the spacer between the two label/value pairs, fixed at width 1 as in
                // the birth-date table.
                t1.Columns[2].Width = 1;

                table.Add(0, " ", "");

                table.AddObjectRow(0, table.Rows.Count, new object[] {
					"INFORMATION UPDATES/REVIEWS:",styleData+";align:center",
				}, e.Graphics);

                // Four underline cells give blank lines for handwritten update or review entries.
                table.AddObjectRow(0, table.Rows.Count, new object[] {
					"_______________",styleData,
					"_______________",styleData,
					"_______________",styleData,
					"_______________",styleData
				}, e.Graphics);

                // The whole page is drawn in one call; linesRec is passed by reference but not
                // used afterwards.
                table.Print(e.Graphics, ref linesRec);

                // Requests another page from the print loop; the page-2 branch below handles it
                // when currentPage_ is 2.
                e.HasMorePages = true;
            }
            else
            if (currentPage_ == 2)
            {
                // The company header was already added before the branch, so page 2 also starts
                // with it, followed by the client's name.
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"CLIENT'S NAME:", styleSimple,
					client_.FullName, styleData, " ", ""
				}, e.Graphics);

                table.Add(0, "CLIENT'S DIAGNOSES", styleTitle1);
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                // Each ICD code for the report date gets its own row: the code in data style and
                // its description uppercased.
                var icdCodes = client_.ICDCodes(dt_, true);
                foreach (var icdCodesKvp in icdCodes)
                {
                    table.AddObjectRow(0, table.Rows.Count, new object[] {
						icdCodesKvp.Key, styleData,
						icdCodesKvp.Value.ToUpper(), styleSimple
					}, e.Graphics, true);
                }

                // The CCP active on the report date is preferred. Otherwise the last CCP item in
                // the profile is used, and with none at all the two text blocks below print empty.
                var ccp = client_.Profile.FirstActiveOnDate(dt_, typeof(Client.CCP)) as Client.CCP;
                if (ccp == null)
                {
                    var ccpItems = client_.Profile.GetItems(typeof(Client.CCP));
                    ccp = ccpItems.Count == 0 ? null : ccpItems.Last() as Client.CCP;
                }

                string smi = ccp?.getString("smi") ?? "";
                string symp = ccp?.getString("symp") ?? "";

                table.Add(0, " ", "");
                table.Add(0, " ", "");
                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"SPECIFIC MEDICAL INFORMATION:",styleTitle1
				}, e.Graphics);
                table.Add(0, " ", "");

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					smi, styleSimple
				}, e.Graphics);

                // The free-text row and its single column are stretched to the full width. The row
                // height then grows to fit the text, and the cell is underlined.
                t1.Width = table.Width;
                t1.Columns[0].Width = table.Width;
                t1.Rows[0].AdjustHeightByCell(0, e.Graphics);
                t1.GetCell(0, 0).bottomBorderWidth = .01f;
                table.Add(0, " ", "");

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"SYMPTOMS from SOURCE/CCSP assessment:",styleTitle1
				}, e.Graphics);
                table.Add(0, " ", "");

                t1 = table.AddObjectRow(0, table.Rows.Count, new object[] {
					symp, styleSimple
				}, e.Graphics);

                // Same full-width, height-fitted, underlined layout as the medical information
                // block, applied to the symptoms text.
                t1.Width = table.Width;
                t1.Columns[0].Width = table.Width;
                t1.Rows[0].AdjustHeightByCell(0, e.Graphics);
                t1.GetCell(0, 0).bottomBorderWidth = .01f;
                table.Add(0, " ", "");

                // The blank rows push the review block further down the page.
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                table.Add(0, " ", "");
                var reviewTitle = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"INFORMATION UPDATES/REVIEWS:",styleData+";align:center",
				}, e.Graphics);

                var reviewLines = table.AddObjectRow(0, table.Rows.Count, new object[] {
					"_______________",styleData,
					"_______________",styleData,
					"_______________",styleData,
					"_______________",styleData
				}, e.Graphics);

                // Both review rows are adjusted before printing, unlike on page 1, where the same
                // rows are printed without this step.
                reviewTitle.AdjustRows(e.Graphics);
                reviewLines.AdjustRows(e.Graphics);
                table.Print(e.Graphics, ref linesRec);
            }
        }
    }
}
