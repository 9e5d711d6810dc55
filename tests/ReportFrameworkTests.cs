/*
 * Tests report layout and printing by rendering onto a 900 by 900 bitmap at 100 dpi and probing
 * pixel brightness at page positions. The tests cover a row of elements with gaps and dividers,
 * style strings and alignment, table column and row sizing with spans and inner borders, trimming
 * text to a width, and page tables sized by column policy. They also cover CSV quoting and text
 * printed to a file and read back through Ghostscript. Box records where it was asked to print, so
 * placement can be checked without looking at pixels.
 */
using System.Collections.Generic;
using System.Drawing;
using Common;
using Common.Report.Tool3;
using DocumentGenerator;
using Xunit;

public class ReportFrameworkTests
{
    // a leaf of fixed size for the row to lay out; it records where it was printed
    class Box : BaseElement
    {
        /// <summary>
        /// The size is fixed: HintSize ignores the area offered, and Print reports the box's own
        /// size at the position it was given.
        /// </summary>
        public Box(float w, float h) { minSize = new SizeF(w, h); }
        public RectangleF At;
        public override void Print(Graphics g, RectangleF rec, ref RectangleF real) { At = rec; real = new RectangleF(rec.Location, minSize); }
        public override SizeF HintSize(Graphics g, SizeF area) { return minSize; }
    }

    class Row : RowElement
    {
        public Row(params BaseElement[] children) { children_.AddRange(children); }
    }

    static Graphics Page(out Bitmap bmp, GraphicsUnit unit)
    {
        // At 100 dpi one inch spans 100 pixels, which matches the scaling in Ink. In Pixel units,
        // coordinates are pixels directly.
        bmp = new Bitmap(900, 900);
        bmp.SetResolution(100, 100);
        Graphics g = Graphics.FromImage(bmp);
        g.Clear(Color.White);
        g.PageUnit = unit;
        return g;
    }

    /// <summary>
    /// Converts inches to pixels by multiplying by 100. It counts a pixel as ink when its
    /// brightness is below 0.5, checking it and the ones just above and below.
    /// </summary>
    static bool Ink(Bitmap bmp, float x, float y)
    {
        // a thin line may land on the pixel next to the one its position rounds to
        for (int d = -1; d <= 1; d++)
            if (bmp.GetPixel((int)(x * 100), (int)(y * 100) + d).GetBrightness() < 0.5f)
                return true;
        return false;
    }

    [Fact]
    public void RowElementPlacesChildrenWithGapsAndDividesOnlyBetweenThem()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Pixel);
        Box a = new Box(20, 10), b = new Box(30, 40), c = new Box(20, 10);
        // The Box widths are 20, 30 and 20, each followed by a 10-unit gap, so b starts at 5 + 20
        // + 10 = 35. The row is 20 + 10 + 30 + 10 + 20 + 10 = 100 wide and as tall as b, 40.
        Row row = new Row(a, b, c) { space = 10, MiddleBorderWidth = 2 };
        RectangleF real = RectangleF.Empty;
        row.Print(g, new RectangleF(5, 5, 200, 100), ref real);
        Assert.Equal(35, b.At.X);
        Assert.Equal(new RectangleF(5, 5, 100, 40), real);   // widths and a gap after each child
        Assert.Equal(new SizeF(100, 40), row.HintSize(g, new SizeF(200, 100)));
        // dividers in the middle of the gaps after a and b, none after c
        Assert.True(bmp.GetPixel(5 + 25, 20).GetBrightness() < 0.5f);
        Assert.True(bmp.GetPixel(5 + 65, 20).GetBrightness() < 0.5f);
        Assert.True(bmp.GetPixel(5 + 95, 20).GetBrightness() > 0.5f);
    }

    [Fact]
    public void StylesReadBothFontKeysSizesStylesAlignmentAndBackColor()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Inch);
        // fontFamily and fontName are read as the same key, so both give the same size.
        SizeF plain = RepTable.Text.OneLineSize(g, "Hello", "fontFamily:Arial;fontSize:20");
        Assert.Equal(plain, RepTable.Text.OneLineSize(g, "Hello", "fontName:Arial;fontSize:20"));
        Assert.True(RepTable.Text.OneLineSize(g, "Hello", "fontFamily:Arial;fontSize:10").Width < plain.Width);
        Assert.True(RepTable.Text.OneLineSize(g, "Hello", "fontFamily:Arial;fontSize:20;fontStyle:bold,italic").Width > plain.Width);
        Style s = new Style("fontFamily:Arial;fontSize:10");
        // Adding a string to a Style gives its text with the string appended.
        Assert.Equal("fontFamily:Arial;fontSize:10;align:center", s + ";align:center");

        RepTable.Table t = new RepTable.Table { Width = 4 };
        // Add takes the column first and then the row. This right-aligned text in a 4-inch table
        // leaves the left of the first row blank.
        t.Add(0, 0, "Right", "fontSize:20;align:right");
        t.Add(0, 1, " ", "cellBackColor:black");
        // The second row is given a height and a black cell background. The check at x = 2 expects
        // its ink.
        t.Rows[1].Height = 0.2f;
        t.Print(g);
        Assert.False(Ink(bmp, 0.5f, 0.12f));
        Assert.True(Ink(bmp, 2, 0.5f) || Ink(bmp, 2, 0.45f));
        bool right = false;
        for (float x = 3.3f; x < 4; x += 0.01f)
            right |= Ink(bmp, x, 0.15f);
        Assert.True(right);
    }

    [Fact]
    public void RepTableSizesColumnsAndRowsSpansCellsAndDrawsInnerBordersInside()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Inch);
        // With column 0 fixed at 1 inch, the other two columns share the remaining 3, giving 1.5
        // each.
        RepTable.Table t = new RepTable.Table { Width = 4, innerBorderWidth = 0.02f };
        t.Add(0, 0, "Name", "");
        t.Add(1, 0, "x", "");
        t.Add(2, 0, "a wide heading", "");
        t.Columns[0].Width = 1;
        Assert.Equal(1.5f, t.Columns[1].Width);
        t.Columns[2].AdjustWidthByCell(0, g);
        float w = t.Columns[2].Width;
        Assert.Equal(RepTable.Text.OneLineSize(g, "a wide heading", "").Width, w, 3);
        // Fitting column 2 to its heading leaves column 1 the rest of the 3 inches.
        Assert.Equal(3 - w, t.Columns[1].Width, 3);
        t.Add(2, 0, "x", "");
        t.Columns[2].AdjustWidthByCell(0, g);
        Assert.Equal(w, t.Columns[2].Width);   // fitting only widens

        t.Add(0, 1, "1\n2\n3\n4", "");
        // The four-line cell spans rows 1 and 2. The cell at column 1, row 2 spans columns 1 and
        // 2, so column 2 of row 2 has no cell of its own.
        t.GetCell(0, 1).RowSpan = 2;
        t.Add(1, 1, "b", "");
        t.Add(1, 2, "c", "");
        t.GetCell(1, 2).ColSpan = 2;
        Assert.Null(t.GetCell(2, 2));
        RectangleF r = RectangleF.Empty;
        t.Print(g, ref r);
        float line = t.Rows[0].Height;
        // Row 1 holds only one-line text, so it is as tall as row 0.
        Assert.Equal(line, t.Rows[1].Height, 3);
        // the cell spanning rows 1 and 2 grows the last of them to its height
        Assert.Equal(RepTable.Text.OneLineSize(g, "1\n2\n3\n4", "").Height, t.Rows[1].Height + t.Rows[2].Height, 3);
        Assert.Equal(t.Rows[0].Height + t.Rows[1].Height + t.Rows[2].Height, r.Height, 3);

        // Column 0 is 1 inch wide, so this is the x of the line between columns 1 and 2.
        float x12 = 1 + t.Columns[1].Width;
        Assert.True(Ink(bmp, x12, line / 2));                    // between columns 1 and 2
        Assert.False(Ink(bmp, x12, r.Bottom - 0.05f));           // inside the spanned cell
        Assert.True(Ink(bmp, 0.5f, line));                       // under the first row
        Assert.False(Ink(bmp, 0.95f, line + t.Rows[1].Height));  // inside the row-spanned cell
        Assert.False(Ink(bmp, 3.99f, line / 2));                 // no inner line on the table's edge
    }

    [Fact]
    public void AddObjectRowPairsValuesWithStylesAndFitsColumnsWhenAsked()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Inch);
        RepTable.Table main = new RepTable.Table { Width = 6 };
        // Four items make two value and style pairs, so the nested table has two columns that
        // split 6 inches into 3 each.
        RepTable.Table shared = main.AddObjectRow(0, 0, new object[] { "Label:", "fontSize:10", true, "" }, g);
        Assert.Equal(3, shared.Columns[1].Width);
        Assert.IsType<RepTable.Text>(shared.GetCell(0, 0).Element);
        Assert.Equal("Label:", ((RepTable.Text)shared.GetCell(0, 0).Element).Value);
        // With fitting on, column 0 takes the label's width and the row takes the height of the
        // taller 20-point value.
        RepTable.Table fitted = main.AddObjectRow(0, 1, new object[] { "Label:", "fontSize:10", "Value", "fontSize:20" }, g, true);
        Assert.Equal(RepTable.Text.OneLineSize(g, "Label:", "fontSize:10").Width, fitted.Columns[0].Width, 3);
        Assert.Equal(RepTable.Text.OneLineSize(g, "Value", "fontSize:20").Height, fitted.Rows[0].Height, 3);
    }

    [Fact]
    public void TextTrimKeepsTheWordsThatFitAndReturnsTheRest()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Inch);
        RepTable.Text t = new RepTable.Text("one two three four", "fontSize:10");
        // This width holds "one two" but not the whole of "three". Trim keeps only whole words and
        // returns the rest with its leading space.
        float w = RepTable.Text.OneLineSize(g, "one two thr", "fontSize:10").Width;
        Assert.Equal(" three four", t.Trim(w, g));
        Assert.Equal("one two", t.Value);
        t.Value = "short\nnext line";
        // A newline ends the kept part, and the text after it is returned without the newline.
        Assert.Equal("next line", t.Trim(5, g));
        Assert.Equal("short", t.Value);
    }

    [Fact]
    public void Tool3PageSizesColumnsByPolicyAndHidesZeroHeightRows()
    {
        Bitmap bmp;
        Graphics g = Page(out bmp, GraphicsUnit.Inch);
        CustomDocument doc = new CustomDocument("Test");
        Page p = doc.AddPage();
        // Starts with one column. The four-value row appended below widens the table to four
        // columns, as the assert on the count shows.
        p.Table.AddColumns(1);
        p.Table.Columns[0].Width = 0.5f;
        p.Table.Append("Clients in County: Kings", new Style("fontFamily:Arial;fontSize:9;fontStyle:bold"), 2);
        p.Table.Append("1", "Jane Doe", "1 Main Street, Apt 5", "555-0100");
        // The bottom border of row 1, the data row, is what the ink check at x = 3 finds.
        p.Table.SetBorder(1, RectangleStyle.Border.Bottom, 0.02f);
        p.Bounds = new RectangleF(0, 0, 6.5f, 8);
        p.PrintPage(g).Print(g);
        Assert.Equal(4, p.Table.Columns.Count);
        Assert.Equal(2, ((Item)p.Table.GetItem(0, 0)).ColSpan);
        // Column 0 keeps 0.5 inch, and the three Auto columns share the remaining 6 evenly: 2
        // each.
        Assert.Equal(2, p.Table.Columns[1].Width, 3);   // Auto columns share the rest evenly
        Assert.True(Ink(bmp, 3, p.Table.Rows[0].Height + p.Table.Rows[1].Height));

        p.Table.SetColumnWidth(Table.Column.SizePolicy.Proportional, 1, 2);
        p.Table.SetColumnWidth(Table.Column.SizePolicy.Optimal, 3);
        // A zero height hides the heading row on the next layout.
        p.Table.Rows[0].Height = 0;
        p.PrintPage(g);
        float optimal = p.Table.Columns[3].Width;
        Assert.True(optimal > 0.3f && optimal < 1.5f);
        // The two proportional columns take what the optimal column leaves of 6 inches. The name
        // column gets less than the address column, following their content widths.
        Assert.Equal(6 - optimal, p.Table.Columns[1].Width + p.Table.Columns[2].Width, 3);
        Assert.True(p.Table.Columns[1].Width < p.Table.Columns[2].Width);   // by content width

        Bitmap hidden;
        Graphics h = Page(out hidden, GraphicsUnit.Inch);
        p.PrintPage(h).Print(h);
        // With the heading hidden, the data row's bottom border is at the data row's own height
        // from the top.
        Assert.True(Ink(hidden, 5.5f, p.Table.Rows[1].Height));   // the data row moved to the top
        bool ink = false;
        // Scans the area where the heading text would sit, just inside row 1's height.
        for (float x = 1.3f; x < 1.6f; x += 0.01f)
            for (float y = 0.02f; y < p.Table.Rows[1].Height - 0.03f; y += 0.01f)
                ink |= Ink(hidden, x, y);
        Assert.False(ink);   // the heading row of height 0 is not drawn
    }

    [Fact]
    public void CsvQuotesFieldsThatNeedIt()
    {
        string csv = CsvExport.Generate(new List<List<string>> { new List<string> { "1", "Doe, Jane", "say \"hi\"" } }, ",", new[] { "N", "Name", "Note" });
        // Fields holding a comma or a quote are quoted, inner quotes are doubled, lines end in
        // CRLF, and the header line comes first.
        Assert.Equal("N,Name,Note\r\n1,\"Doe, Jane\",\"say \"\"hi\"\"\"\r\n", csv);
    }

    [Fact]
    public void TableTextReachesAPrintedFile()
    {
        string ps = System.IO.Path.GetTempFileName();
        var pd = new System.Drawing.Printing.PrintDocument();
        pd.PrinterSettings.PrintToFile = true;
        pd.PrinterSettings.PrintFileName = ps;
        // StandardPrintController prints without showing a progress dialog. PrintToFile sends the
        // output to the temporary file.
        pd.PrintController = new System.Drawing.Printing.StandardPrintController();
        pd.PrintPage += (s, e) =>
        {
            e.Graphics.PageUnit = GraphicsUnit.Inch;
            RepTable.Table t = new RepTable.Table { Location = new PointF(1, 1), Width = 5 };
            t.Add(0, "Printed cell text", "fontFamily:Arial;fontSize:10");
            t.Print(e.Graphics);
        };
        pd.Print();
        // Runs Ghostscript with its txtwrite device to extract the page text to standard output.
        // This needs gs on the PATH.
        var gs = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=- " + ps) { UseShellExecute = false, RedirectStandardOutput = true });
        string text = gs.StandardOutput.ReadToEnd();
        gs.WaitForExit();
        System.IO.File.Delete(ps);
        Assert.Contains("Printed cell text", text);
    }
}
