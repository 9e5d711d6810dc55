/*
 * Prints a one-page notice for each client active on the filter's day. PreloadData loads those
 * clients into clients_. PrintPage then prints the next one on each call, using the same
 * currentClient paging as the consent form. Only the name and Medicaid row vary between clients;
 * the rest of the letter is fixed text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace Reports
{
    using Report;

    public class PeggyLetter : PrintReport
    {
        DateTime dt_;
        int currentClient = 0;
        Client.List_t clients_ = new Client.List_t();
        string styleTitle       = "fontSize:14;fontStyle:bold;align:center";
        string style            = "fontSize:12";
        string styleBold        = "fontSize:12;fontStyle:bold";
        string styleData        = "fontSize:12;fontStyle:bold";
        string styleCheck       = "fontSize:12;fontStyle:bold;align:right";

        Pen pen = new Pen(Brushes.Black, 0.01f);

        public PeggyLetter() : base("Peggy Letter") { }


        /// <summary>
        /// The list is cleared first so a repeated preload does not append to clients left from an
        /// earlier run. The result comes from Client.LoadActiveClients.
        /// </summary>
        public override bool PreloadData(IDbConnection conn)
        {
            clients_.Clear();
            // Only the date part of the filter day is used, so any time of day is dropped before
            // the lookup.
            dt_ = Filter.Day.Date;
            return Client.LoadActiveClients(dt_, conn, clients_);
        }


        public override void PrintPage(PrintPageEventArgs e)
        {
            float topMargin = page.Top;

            RepTable.Table main = new RepTable.Table();
            main.Location = new PointF(page.Left, topMargin + 0.1f);
            main.Width = page.Width;
            main.margin = 0f;
            RectangleF skinny = RectangleF.Empty;

            PlainHeader(main, null);

            // Resetting on page 1 makes each print run start at the first active client.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            int perPage = 1;

            if (currentClient < clients_.Count)
            {
                Client client = clients_[currentClient];

                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                main.Add(0, "From: Alex Morgan, Director", style);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                // Items come in text/style pairs, giving seven cells: name label, name, two
                // spacers, Medicaid label, Medicaid number, and one more spacer.
                RepTable.Table row = main.AddObjectRow(0, main.Rows.Count,
                        new object[]
                        {
                        "Client’s name: ", style, client.FullName, styleBold, " ", "-", " ", "-", "Medicaid # ", style, client.Medicaid, styleBold, " ", "-"

                    }, e.Graphics);
                // Each column is sized to its row-0 content, so the underlines below span only the
                // name and the number.
                row.AdjustAllColumns(0, e.Graphics);

                // Cells 1 and 5 are the name and Medicaid values from the pairs above.
                row.GetCell(1, 0).bottomBorderWidth = 0.01f;
                row.GetCell(5, 0).bottomBorderWidth = 0.01f;

                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                main.Add(0, "MIF’s dates were sent to UniHealth SOURCE on 08/12/2009. ", style);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);
                main.Add(0, " ", styleData);

                main.Add(0, "Alex Morgan", style);
                main.Add(0, " ", styleData);
                main.Add(0, "08/12/2009", style);

                main.Print(e.Graphics, ref skinny);
            }

            // Same paging as the consent form: a page is requested only while more than one client
            // remains from currentClient onward.
            if ((clients_.Count - currentClient) > perPage)
            {
                currentClient += perPage;
                e.HasMorePages = true;
            }
        }


        /// <summary>
        /// Splits a paragraph into a bold one-line lead row and a full-width overflow row, as in
        /// the consent form, after inserting the company name.
        /// </summary>
        void PrintBoldBeginText(string begin, string last, RepTable.Table main, Graphics g)
        {
            last = last.Replace("%Company%", Company.Name);

            SizeF beginBoldSize = RepTable.Text.OneLineSize(g, begin, styleBold);
            float beginBoldWidth = beginBoldSize.Width;
            float lastWidth = main.Width - beginBoldWidth;
            RepTable.Text lastText = new RepTable.Text(last, style);
            string left = lastText.Trim(lastWidth, g).TrimStart(new[] { ' ' });

            RepTable.Table row = main.AddObjectRow(0, main.Rows.Count,
                new object[] { begin, styleBold, lastText.Value, style }, g);
            row.Columns[0].Width = beginBoldWidth;
            row.Columns[1].Width = lastWidth;
            row.Rows[0].Height = beginBoldSize.Height;

            RepTable.Table left_row = main.AddObjectRow(0, main.Rows.Count,
                new object[] { left, style }, g);
            left_row.Columns[0].Width = main.Width;
            left_row.Rows[0].AdjustHeightByCell(0, g);
        }
    }
}
