/*
 * Builds and prints a single-page information sheet for one client as of a given report date. The
 * constructor only stores the client and date. PrintPage assembles one nested RepTable.Table from
 * top to bottom: company header, referral and admission dates, name, address, phones,
 * demographics, program and case manager, primary payor, and a closing updates/reviews area. Each
 * section is a sub-table or object row whose columns are fitted against the printer Graphics, and
 * the whole tree is drawn by one Print call at the end. Address, phone, case manager and insurance
 * data are looked up through services while the page prints, and HasMorePages is never set.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Billing;
using KDC.Persistence.Facade.Cloud.Common;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Facade.Common.Services;

namespace Reports
{
	public class ClientInformation: PrintReport
	{
        /// <summary>
        /// Client whose fields and service lookups supply every data cell on the sheet.
        /// </summary>
        Client client_;
        /// <summary>
        /// Report date passed to EnrollDate, DischargeDate and ProgramName, so those values reflect
        /// this date rather than today.
        /// </summary>
        private DateTime dt_;
        /// <summary>
        /// Top edge used by both Rec overloads for the rectangles they build.
        /// </summary>
        private float y;

        /// <summary>
        /// Styles for fonts
        /// </summary>
        private string style14 = "fontSize:10";
        /// <summary>
        /// Used by the PrintStringMember and PrintDateMember helpers and for a checked box in
        /// PrintBool; style14 is used for an unchecked one.
        /// </summary>
        private string style14Bold = "fontSize:10;fontStyle:bold,italic";

        /// <summary>
        /// Style strings are semicolon-separated key:value pairs, and fontStyle takes
        /// comma-separated flags such as bold,italic.
        /// </summary>
        private string styleTitle = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
        private string styleTitle1 = "fontName:Arial;fontSize:14;fontStyle:bold";

        private string styleAddress = "fontName:Arial;fontSize:10;fontStyle:bold,italic";
        private string styleSimple = "fontName:Arial;fontSize:10";
        /// <summary>
        /// Style for values read from the client or services, while label cells use styleSimple;
        /// PrintPage appends ";align:center" to it for the updates heading.
        /// </summary>
        private string styleData = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
        
        /// <summary>
        /// Thin black pen for the box outline that PrintBool draws.
        /// </summary>
        private Pen pen = new Pen(Brushes.Black, 0.01f);
        private float dy = 0.1f;

		/// <summary>
		/// Only stores the inputs; all data lookups happen later, inside PrintPage.
		/// </summary>
		public ClientInformation(Client c, DateTime date)
		{
            dt_ = date;
            client_ = c;
        }

        /// <summary>
        /// Rectangle starting x past page.Left at the current y, with the given width and the full
        /// page height.
        /// </summary>
        RectangleF Rec(float x, float width)
        {
            return new RectangleF(page.Left + x, y, width, page.Height);
        }
        /// <summary>
        /// Same rectangle, with page.Width as its width.
        /// </summary>
        RectangleF Rec(float x)
        {
            return Rec(x, page.Width);
        }

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Root table anchored at the page's top-left corner with no margin; every section
            // below is added to it and drawn by the single Print call at the end.
            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0f;
            RectangleF size = new RectangleF();

            // Header sub-table with the company name in column 0 and the address lines in column
            // 1, rows 0 to 3.
            RepTable.Table t = table.AddTable(0, 2, 4);
            t.Width = table.Width;
            t.Add(0, 0, Company.Name.ToUpper(), styleTitle);
            t.Add(1, 0, Company.Address, styleAddress);
            t.Add(1, 1, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
            t.Add(1, 2, "Phone: " + Company.Phone, styleAddress);
            t.Add(1, 3, "Fax: " + Company.Fax, styleAddress);

            // Fits column 1 to each address line and fixes every row at 0.25, so the four lines
            // stack beside the name.
            for (int i = 0; i < t.Rows.Count; i++)
            {
                t.Columns[1].AdjustWidthByCell(i, e.Graphics);
                t.Rows[i].Height = 0.25f;
            }
            // The name cell spans all four rows, so it sits beside the whole address block.
            t.GetCell(0, 0).RowSpan = 4;

            // Section title, then a single-space row used as vertical spacing; the same " " with
            // an empty style pattern recurs throughout.
            table.Add(0, "CLIENT INFORMATION", styleTitle1);
            table.Add(0, " ", "");

            // Three runs of eight cells, each run holding label, value and spacer per field, with
            // " " entries padding the first two runs to eight.
            string[] vals = {
                    "REFERRAL DATE:", DTime.ToMMddyyyy(client_.getDate("DReferral"), "/"), " ",
                    "CONTACT DATE:", DTime.ToMMddyyyy(client_.getDate("DContact"), "/"), " ",
                    " ", " ",
                    "ADMISSION DATE:", DTime.ToMMddyyyy(client_.EnrollDate(dt_, true), "/"), " ",
                    "DISCHARGE DATE:", DTime.ToMMddyyyy(client_.DischargeDate(dt_, true), "/"), " ",
                    " ", " ",
                    "LAST NAME:", client_.LastName, " ",
                    "FIRST NAME", client_.FirstName, " ",
                    "MI:", client_.getString("MidName")};

            t = table.AddTable(0, 8, 4);
            t.Width = table.Width;

            // Fills the table row by row: column i mod Columns.Count, row i div Columns.Count.
            // With eight columns, i = 17 gives column 1, row 2, which is the last name. Columns 1,
            // 4 and 7 hold values and get styleData, and each column is refitted to the cell just
            // placed.
            for (int i = 0; i < vals.Length; i++)
            {
                int c = i % t.Columns.Count;
                int r = i / t.Columns.Count;
                t.Add(c, r, vals[i], c == 1 || c == 4 ||c == 7 ? styleData : styleSimple);
                t.Columns[c].AdjustWidthByCell(r, e.Graphics);
            }

            // Row 3 becomes a separator: one blank cell spanning all columns, a 0.03-tall row and
            // a bottom border, drawn as a thin horizontal rule.
            t.Add(0, 3, " ", "");
            t.GetCell(0, 3).ColSpan = t.Columns.Count;
            // Columns 2 and 5 are the spacer columns between fields; these fixed widths set the
            // gaps.
            t.Columns[2].Width = 1f;
            t.Columns[5].Width = 0.5f;
            t.Rows[3].Height = 0.03f;
            t.GetCell(0, 3).bottomBorderWidth = 0.01f;

            // Both records are fetched during printing, once per PrintPage call.
            var address = ClientAddressService.GetReal(client_);
            var phones = ClientAddressService.GetPhones(client_);

            table.Add(0, " ", "");

            // AddObjectRow takes alternating value and style pairs and appends a row at
            // table.Rows.Count; it returns the row's table, which is fitted next.
            t = table.AddObjectRow(0, table.Rows.Count, new object[]{
                "ADDRESS:", styleSimple, address.Address, styleData, " ", "",
                "APT#", styleSimple, address.Room, styleData
            }, e.Graphics);

            // Column 2 holds the " " spacer and is not fitted to its content, so it separates the
            // address from APT#.
            for (int i = 0; i < t.Columns.Count; i++)
                if (i != 2) t.Columns[i].AdjustWidthByCell(0, e.Graphics);

            t = table.AddObjectRow(0, table.Rows.Count, new object[]{
                "CITY:", styleSimple, address.City, styleData, " ", "",
                "STATE:", styleSimple, address.State, styleData,
                "  ZIP:", styleSimple, address.Zip, styleData, " ", "",
                "COUNTY:", styleSimple, address.CountyName, styleData, " ", ""
            }, e.Graphics);

            // Cells here are 0 "CITY:", 1 city, 2 spacer, 3 "STATE:", 4 state, 5 "ZIP:", 6 zip, 7
            // spacer, 8 "COUNTY:", 9 county, 10 spacer. Columns 2, 7 and 10 are left unsized.
            for (int i = 0; i < t.Columns.Count; i++)
            {
                switch (i)
                {
                    case 2: case 7: case 10:
                        continue;
                }
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);
            }

            // Two rows with labels in columns 0 and 3 and values in columns 1 and 4; columns 2 and
            // 5 are not fitted and act as gaps. A null phone becomes an empty string.
            t = table.AddTable(0, 6, 2);
            t.Width = table.Width;
            t.Add(0, 0, "PHONE:", styleSimple);
            t.Add(0, 1, "PHONE:", styleSimple);
            t.Add(3, 0, "DOB:", styleSimple);
            t.Add(3, 1, "SSN:", styleSimple);

            t.Add(1, 0, phones.Phone1 ?? "", styleData);
            t.Add(1, 1, phones.Phone2 ?? "", styleData);
            t.Add(4, 0, DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), styleData);
            t.Add(4, 1, client_.SSNReport, styleData);

            t.Columns[0].AdjustWidthByCell(0, e.Graphics);
            t.Columns[3].AdjustWidthByCell(0, e.Graphics);
            // Value columns are fitted against both rows, so each is measured against both
            // entries.
            t.Columns[1].AdjustWidthByCell(0, e.Graphics);
            t.Columns[1].AdjustWidthByCell(1, e.Graphics);
            t.Columns[4].AdjustWidthByCell(0, e.Graphics);
            t.Columns[4].AdjustWidthByCell(1, e.Graphics);

            // A blank row with a bottom border draws a rule under the phone block; the same is
            // done after the demographics row.
            t = table.AddObjectRow(0, table.Rows.Count, new object[]{" ", ""}, e.Graphics);
            t.bottomBorderWidth = 0.01f;

            table.Add(0, " ", "");

            // Boolean cells for M and F sit before their " Male" and " Female" labels, so at most
            // one of them is true. Age is computed for DateTime.Now, not for the report date dt_.
            string sex = SexService.GetAbbreviation(client_);
            t = table.AddObjectRow(0, table.Rows.Count, new object[]{
                "AGE: ", styleSimple, client_.AgeOnDate(DateTime.Now).ToString(), styleData, 
                    "  ", "",
                "   MARITAL STATUS: ", styleSimple, client_.MaritalName, styleData, " ", "",
                    "   SEX: ", styleSimple, (sex == "M"), styleSimple, " Male", styleSimple, " ", "",
                                                         (sex == "F"), styleSimple, " Female", styleSimple, " ", "",
                    "  RACE: ", styleSimple, client_.RaceName, styleData
            }, e.Graphics);
            for (int i = 0; i < t.Columns.Count; i++)
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);

            t = table.AddObjectRow(0, table.Rows.Count, new object[] { " ", "" }, e.Graphics);
            t.bottomBorderWidth = 0.01f;

            table.Add(0, " ", "");

            // PROGRAM and the program name sit in columns 1 and 2 of row 0, and rows 1 and 2 hold
            // blanks there; column 0 of rows 0 and 1 receives the case manager rows added below.
            t = table.AddTable(0, 3, 3);
            t.Width = table.Width;
            t.Add(1, 0, "PROGRAM:", styleSimple);
            t.Add(2, 0, client_.ProgramName(dt_), styleData);
            t.Add(1, 1, " ", styleSimple);
            t.Add(2, 1, " ", styleSimple);
            t.Add(1, 2, " ", styleSimple);
            t.Add(2, 2, " ", styleSimple);

            t.Columns[1].AdjustWidthByCell(0, e.Graphics);
            t.Columns[2].AdjustWidthByCell(0, e.Graphics);

            RepTable.Table programTable = t;
            // cm may be null: then the name cell shows " ", while a case manager with no name
            // shows "".
            var cm = CaseManagerService.GetRemote(client_);
            t = programTable.AddObjectRow(0, 0, new object[]{
                "CASE MANAGER NAME:", styleSimple, cm != null ? cm.Name ?? "" : " ", styleData, " ", ""}, e.Graphics);
            for (int i = 0; i < t.Columns.Count; i++)
                if (i != 2) t.Columns[i].AdjustWidthByCell(0, e.Graphics);

            // Appends the extension when one is set; for example, phone P with extension 12 gives
            // "P (ext. 12)". With no case manager both ?. lookups give null, so the result is "".
            string cmPhone = cm?.Phone ?? "";
            if(!String.IsNullOrEmpty(cm?.PhoneExt)) cmPhone += $" (ext. {cm.PhoneExt})";

            t = programTable.AddObjectRow(0, 1, new object[]{
                "PHONE:", styleSimple, cmPhone, styleData, " ", "",
                "         FAX: ", styleSimple, cm?.Fax ?? "", styleData
            }, e.Graphics);
            for (int i = 0; i < t.Columns.Count; i++)
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);

            table.Add(0, " ", "");
            table.Add(0, " ", "");

            table.Add(0, "PRIMARY PAYOR SOURCE", styleTitle1);

            table.Add(0, " ", "");

            // Insurance may be null, and every cell below then falls back to "" or false. The
            // Medicaid number comes from the client, not from this record.
            var insurance = ClientInsuranceService.Get(client_);

            // Labels sit in columns 0, 3, 5, 7 and 9 of row 0 and in columns 0, 3, 5 and 7 of row
            // 1, each followed by its value. Row 0 holds the Medicare number and the Part A to D
            // flags; row 1 holds the Medicaid number and the private-pay and indigent flags.
            t = table.AddTable(0, 9, 2);
            t.Width = table.Width;
            t.Add(0, 0, "MEDICARE #", styleSimple);
            t.Add(3, 0, "PART \"A\"", styleSimple);
            t.Add(5, 0, "    PART \"B\"", styleSimple);
            t.Add(7, 0, "    PART \"C\"   ", styleSimple);
            t.Add(9, 0, "    PART \"D\"   ", styleSimple);
            t.Add(0, 1, "MEDICAID #", styleSimple);
            t.Add(3, 1, "PRIVATE PAY        ", styleSimple);
            t.Add(5, 1, " ", styleSimple);
            t.Add(7, 1, "    INDIGENT", styleSimple);

            t.Add(1, 0, insurance?.Medicare ?? "", styleData);
            t.Add(4, 0, insurance?.MedicareA ?? false, styleSimple);
            t.Add(6, 0, insurance?.MedicareB ?? false, styleSimple);
            t.Add(8, 0, insurance?.MedicareC ?? false, styleSimple);
            t.Add(10, 0, insurance?.MedicareD ?? false, styleSimple);
            t.Add(1, 1, client_.Medicaid, styleData);
            t.Add(4, 1, insurance?.PrivatePay ?? false, styleSimple);
            t.Add(8, 1, insurance?.Indigent ?? false, styleSimple);

            // Column 2 is the gap after the number values and is not fitted; every other column is
            // fitted against both rows.
            for (int i = 0; i < t.Columns.Count; i++)
            {
                if(i!=2) t.Columns[i].AdjustWidthByCell(0, e.Graphics);
                if(i!=2) t.Columns[i].AdjustWidthByCell(1, e.Graphics);
            }

            t = table.AddObjectRow(0, table.Rows.Count, new object[]{
                    "PRIVATE INSURANCE:", styleSimple, insurance?.PrivateInsurance ?? "", styleData, " ", ""}, e.Graphics);
            for (int i = 0; i < t.Columns.Count; i++)
                t.Columns[i].AdjustWidthByCell(0, e.Graphics);

            // Blank rows push the updates section further down the page.
            table.Add(0, " ", "");
            table.Add(0, " ", "");
            table.Add(0, " ", "");
            table.Add(0, " ", "");

            table.Add(0, " ", "");
            table.Add(0, " ", "");

            // Centered heading made by appending an alignment to styleData.
            table.AddObjectRow(0, table.Rows.Count, new object[] {
                "INFORMATION UPDATES/REVIEWS:", styleData + ";align:center"
            }, e.Graphics);

            // Four underscore blanks placed in a single row.
            table.AddObjectRow(0, table.Rows.Count, new object[] {
                "_______________", styleData,
                "_______________", styleData,
                "_______________", styleData,
                "_______________", styleData
            }, e.Graphics);

            // Draws the whole table tree in one pass; size is filled in by Print but not read
            // afterwards.
            table.Print(e.Graphics, ref size);
        }

        /// <summary>
        /// Formats client_.get(member) through string.Format, so a null value prints as an empty
        /// string, in style14Bold.
        /// </summary>
        private void PrintStringMember(PrintPageEventArgs e, string member, RectangleF rec, ref SizeF size) 
        {
            string str = string.Format("{0}", client_.get(member));

            PrintString(e, str, style14Bold, rec, ref size);
        }

        /// <summary>
        /// Casts the member value to DTime with as, so a value of any other type is passed on as
        /// null; the date is printed in MM/dd/yyyy form.
        /// </summary>
        private void PrintDateMember(PrintPageEventArgs e, string member, RectangleF rec, ref SizeF size) 
        {
            string str = DTime.ToMMddyyyy(client_.get(member) as DTime, "/");

            PrintString(e, str, style14Bold, rec, ref size);
        }

        /// <summary>
        /// Prints "V" when check is true and a blank otherwise, then draws a square at rec's
        /// top-left corner whose side equals the height of "V".
        /// </summary>
        private void PrintBool(PrintPageEventArgs e, bool check, RectangleF rec, ref SizeF size) 
        {
            string str = check ? "V" : " ";

            // Measured in the bold style whatever check is, so the box is the same size either
            // way.
            SizeF sz = GetSize(e, "V", style14Bold);

            PrintString(e, str, check ? style14Bold : style14, rec, ref size);

            e.Graphics.DrawRectangle(pen, 
                rec.X, rec.Y, 
                sz.Height, sz.Height);

            // Replaces the size reported by PrintString with the box size, so the caller advances
            // by the square rather than by the text.
            size.Height  = sz.Height;
            size.Width  = sz.Height;
        }

    }
}
