/*
 * Prints a consent-to-treatment form for the clients chosen in the filter, one client per printed
 * page. PreloadData copies the selected clients into clients_. Each PrintPage call then lays out
 * the form for clients_[currentClient] in one RepTable.Table and moves currentClient forward for
 * the next call. Paragraphs that open with a bold lead go through PrintBoldBeginText, which splits
 * each paragraph into a one-line row and a full-width overflow row. The style strings are shared
 * by every page.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    using Report;
    using KDC.Persistence.Facade.Common;

    /// <summary>
    /// Builds the consent form on top of PrintReport, which supplies page, currentPage_, Filter and
    /// PlainHeader.
    /// </summary>
    public class ConsentTreatmentReport : PrintReport
    {
        /// <summary>
        /// Index into clients_ of the client printed on the current page; it persists between
        /// PrintPage calls.
        /// </summary>
        int currentClient = 0;
        Client.List_t clients_ = new Client.List_t();
        string styleTitle       = "fontSize:12;fontStyle:bold;align:center";
        string style            = "fontSize:9";
        string styleBold        = "fontSize:9;fontStyle:bold";
        string styleData        = "fontSize:10;fontStyle:bold";
        string styleCheck       = "fontSize:9;fontStyle:bold;align:right";

        Pen pen = new Pen(Brushes.Black, 0.01f);

        public ConsentTreatmentReport() : base("Consent Treatment ") { }


        /// <summary>
        /// Takes the filter's selected clients as they are, without querying conn, and always
        /// reports success.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            clients_ = Filter.SelectedClients;
            return true;
        }

        /// <summary>
        /// Draws the full form for one client, then sets HasMorePages while unprinted clients
        /// remain.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e)
        {
            float topMargin = page.Top;

            RepTable.Table main = new RepTable.Table();
            main.Location = new PointF(page.Left, topMargin + 0.1f);
            main.Width = page.Width;
            main.margin = 0f;
            RectangleF skinny = RectangleF.Empty;

            PlainHeader(main, null);

            // Restarting at the first client on page 1 lets a second print run begin again from
            // the start instead of from where the last run stopped.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            // The paging test below compares against this value, so the form is one client per
            // page.
            int perPage = 1;

            if (currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];

                // The blank rows in data style serve as vertical spacing before and after the
                // title.
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                main.AddObjectRow(0, main.Rows.Count,
                    new object[]
                    {
                        "CONSENT TO TREATMENT, EMERGENCY TREATMENT,\n" +
                        "RELEASE OF INFORMATION AND\n" +
                        "STATEMENT TO PERMIT PAYMENT FOR PERSONAL CARE SERVICES.", 
                        "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center"
                    }, e.Graphics);

                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                PrintBoldBeginText("I",
                   ", knowing that I am suffering from condition requiring Personal Care Services encompassing routine medical and personal care services as may be ordered by my attending physician or by any other physician responsible for my medical care. I consent to treatment by authorized employees of %Company% and by those members of its Professional Staff who are assigned to my care.\n\n",
                   main, e.Graphics);

                PrintBoldBeginText("I",
                    " authorize %Company% to obtain emergency medical treatment that might be required for me while %Company% staff is rendering services. In authorizing such treatment I agree to pay all costs related to the medical care, including the cost associated with emergency transportation. I understand that in case of emergency the person I designed as “Emergency Contacts” will be notified immediately.\n\n",
                    main, e.Graphics);

                PrintBoldBeginText("I",
                    " hereby authorize %Company% the release of any medical records concerning my illness and/or treatment from hospitals, physicians, and other medical agencies or institutions.\n\n",
                    main, e.Graphics);

                // The bold lead here includes the DO / DO NOT blanks, so it is much wider and
                // leaves a narrower first-line column for the text beside it.
                PrintBoldBeginText("I DO  _______   DO NOT   ______", 
                    "  authorize %Company% the release of information, including, if applicable, to specific laboratory test of HIV Infection (Human Immunodeficiency Virus, the causative agent of AIDS) or the diagnosis of Acquired Immune Deficiency Syndrome (AIDS) or AIDS related conditions, all medical records or other information regarding my treatment, hospitalization, including psychosocial or psychiatric impairment, drug abuse and/or alcoholism or sickle cell anemia.\n\n",
                    main, e.Graphics);

                // A 4-column by 2-row inner table: row 0 alternates label cells (columns 0 and 2)
                // with underlined values (columns 1 and 3).
                RepTable.Table tbl = main.AddTable(0, main.Rows.Count, 4, 2);
                tbl.Width = main.Width;

                tbl.Add(0, 0, "The payor source is   ", style);
                tbl.Add(2, 0, "   and the policy # is   ", style);

                tbl.Add(1, 0, "Medicaid", styleTitle + ";align:center");
                tbl.Add(3, 0, client.Medicaid, styleTitle + ";align:center");
                tbl.GetCell(1, 0).bottomBorderWidth = 0.01f;
                tbl.GetCell(3, 0).bottomBorderWidth = 0.01f;

                // Fitting columns 0 and 2 to their label text leaves the rest of tbl.Width for the
                // two underlined value columns.
                tbl.Columns[0].AdjustWidthByCell(0, e.Graphics);
                tbl.Columns[2].AdjustWidthByCell(0, e.Graphics);

                tbl.Add(0, 1, "I certify that the information given by me in applying for payment is correct.\n\n", style);
                // The certification sentence spans all four columns of row 1, so it is not
                // squeezed into the narrow label column.
                tbl.GetCell(0, 1).ColSpan = 4;

                PrintBoldBeginText("I",
                    " hereby authorize %Company% the release of all records required to act on this request and hereby request that payment of authorized medical benefits to be made on my behalf to %Company% I further agree to promptly pay %Company% any unpaid balance not covered by my insurance company or the third party payor. In the event that medical benefits are paid to myself for services rendered by %Company%, I agree to promptly forward all monies received to %Company%\n\n",
                    main, e.Graphics);

                // An empty lead measures to little or no width, so almost the whole width goes to
                // the first line of plain text.
                PrintBoldBeginText("",
                    "This consent form expires on   ________________________   " +
                    "(If no date is stated, this consent form will expire five years from date of signature). Client may revoke this consent at any time by giving %Company% written notification.\n\n\n",
                    main, e.Graphics);

                main.AddObjectRow(0, main.Rows.Count,
                    new object[]
                    {
                        "This form has been fully explained to me and I certify that I understand its contents.\n\n\n", 
                        styleData
                    }, e.Graphics);

                // A 5-column by 4-row signature block: rows 0 and 2 hold underlined fields, rows 1
                // and 3 hold their captions below. Columns 1 and 3 are gaps between fields.
                RepTable.Table sign = main.AddTable(0, main.Rows.Count, 5, 4);
                sign.Width = main.Width;
                // Each gap is a fifteenth of the page width; for example, a width of 7.5 gives
                // gaps of 0.5.
                sign.Columns[1].Width = main.Width / 15;
                sign.Columns[3].Width = main.Width / 15;

                sign.Add(0, 0, client.FullName, styleData);
                sign.GetCell(0, 0).bottomBorderWidth = 0.01f;
                sign.Add(0, 1, "Client’s name:", styleBold);

                sign.Add(2, 0, " ", styleData);
                sign.GetCell(2, 0).bottomBorderWidth = 0.01f;
                sign.Add(2, 1, "Client’s signature:", styleBold);

                sign.Add(4, 0, " ", styleData);
                sign.GetCell(4, 0).bottomBorderWidth = 0.01f;
                sign.Add(4, 1, "Authorized Representative’s signature:", styleBold);
                // Column 4 is sized from its row-1 caption, the longest label, so that caption
                // fits on one line.
                sign.Columns[4].AdjustWidthByCell(1, e.Graphics);

                // The administrator's name is the user currently logged in, not a field of the
                // client.
                string user = KDC.Persistence.Facade.Common.CommonUserService.Current.Name;

                sign.Add(0, 2, user, styleData);
                sign.GetCell(0, 2).bottomBorderWidth = 0.01f;
                sign.Add(0, 3, "Administrator's name:", styleBold);

                sign.Add(2, 2, " ", styleData);
                sign.GetCell(2, 2).bottomBorderWidth = 0.01f;
                sign.Add(2, 3, "Administrator's signature:", styleBold);

                sign.Add(4, 2, " ", styleData);
                sign.GetCell(4, 2).bottomBorderWidth = 0.01f;
                sign.Add(4, 3, "Date:", styleBold);

                // Nothing is drawn until this call; all the rows added above are laid out and
                // printed together.
                main.Print(e.Graphics, ref skinny);
            }

            // With 3 clients: on page 1 the test is 3-0>1, so currentClient becomes 1. On page 2
            // it is 3-1>1, so it becomes 2. On page 3 it is 3-2=1, so printing stops. With no
            // clients, only the header prints, on a single page.
            if ((clients_.Count - currentClient) > perPage)
            {
                currentClient += perPage;
                e.HasMorePages = true;
            }
        }

        /// <summary>
        /// Adds two rows to main. The first has a bold lead with as much of the paragraph as
        /// Text.Trim keeps on one line beside it; the second holds the remaining text at full
        /// width.
        /// </summary>
        void PrintBoldBeginText(string begin, string last, RepTable.Table main, Graphics g)
        {
            // Only the paragraph text is scanned for the company placeholder; the bold lead is
            // used as given.
            last = last.Replace("%Company%", Company.Name);

            // The lead is measured as a single bold line; its width decides how much space is left
            // for the paragraph beside it.
            SizeF beginBoldSize = RepTable.Text.OneLineSize(g, begin, styleBold);
            float beginBoldWidth = beginBoldSize.Width;
            float lastWidth = main.Width - beginBoldWidth;
            RepTable.Text lastText = new RepTable.Text(last, style);
            // The string returned by Trim becomes the second row, with leading spaces removed so
            // it lines up with the left margin.
            string left = lastText.Trim(lastWidth, g).TrimStart(new[] { ' ' });

            RepTable.Table row = main.AddObjectRow(0, main.Rows.Count,
                new object[] { begin, styleBold, lastText.Value, style }, g);
            row.Columns[0].Width = beginBoldWidth;
            row.Columns[1].Width = lastWidth;
            // Fixing the first row at one bold line's height keeps it to a single line, whatever
            // the length of lastText.Value.
            row.Rows[0].Height = beginBoldSize.Height;

            RepTable.Table left_row = main.AddObjectRow(0, main.Rows.Count,
                new object[] { left, style }, g);
            left_row.Columns[0].Width = main.Width;
            // The overflow row grows to fit its wrapped text, since its length depends on the
            // paragraph and the lead's width.
            left_row.Rows[0].AdjustHeightByCell(0, g);
        }
    }
}
