using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using Common.Report.Tool3;

/// <summary>
/// Base of the printed reports: the report loads its data (PreloadData), then its PrintDocument
/// asks for one page after another (PrintPage) in inches, page being the printable area and
/// currentPage_ the page number, 1 on the first page.
/// </summary>
public abstract class PrintReport
{
    protected PrintReport() : this("") { }
    protected PrintReport(string name)
    {
        Name = name;
        doc_.DocumentName = name;
        doc_.BeginPrint += (s, e) => currentPage_ = 0;
        doc_.PrintPage += (s, e) =>
        {
            ++currentPage_;
            e.Graphics.PageUnit = GraphicsUnit.Inch;
            Rectangle m = e.MarginBounds;
            page = new RectangleF(m.X / 100f, m.Y / 100f, m.Width / 100f, m.Height / 100f);
            PrintPage(e);
        };
    }

    public string Name { get; }
    public SELRABEX.ReportFilter Filter { get; } = new SELRABEX.ReportFilter();
    public bool Landscape
    {
        get { return doc_.DefaultPageSettings.Landscape; }
        set { doc_.DefaultPageSettings.Landscape = value; }
    }
    // the report writes a file of its own (Export) instead of printing pages
    public bool ExternalExport { get; set; }
    public PrintDocument Document { get { return doc_; } }

    protected PrintDocument doc_ = new PrintDocument();
    protected RectangleF page;
    protected int currentPage_;

    public virtual bool PreloadData(IDbConnection conn)
    {
        return true;
    }
    public abstract void PrintPage(PrintPageEventArgs e);
    public virtual void PrintPage(PrintPageEventArgs e, Graphics g)
    {
        PrintPage(e);
    }
    // a report without a file of its own exports to the printer
    public virtual void Export()
    {
        doc_.Print();
    }

    // the agency's name and address as the first rows of a table
    protected void PlainHeader(RepTable.Table table, string[] styles)
    {
        foreach (string[] line in HeaderLines(styles))
            table.Add(0, line[0], line[1]);
    }
    // the agency's name and address centred at the top; top moves below them
    protected void PrintPlainHeader(PrintPageEventArgs e, ref float top, string[] styles)
    {
        foreach (string[] line in HeaderLines(styles))
        {
            SizeF size = SizeF.Empty;
            PrintString(e, line[0], line[1] + ";align:center", new RectangleF(page.Left, top, page.Width, page.Height), ref size);
            top += size.Height;
        }
    }
    protected SizeF GetSize(PrintPageEventArgs e, string text, string style)
    {
        return RepTable.PixelText.Measure(e.Graphics, text, new Style(style).Font, page.Width);
    }
    // draws the text in the rectangle; size is what it took
    protected void PrintString(PrintPageEventArgs e, string text, string style, RectangleF rec, ref SizeF size)
    {
        Style s = new Style(style);
        size = RepTable.PixelText.Measure(e.Graphics, text, s.Font, rec.Width);
        RepTable.PixelText.Draw(e.Graphics, text, s.Font, rec, new StringFormat { Alignment = s.Align });
    }

    private static string[][] HeaderLines(string[] styles)
    {
        string nameStyle = styles != null && styles.Length > 0 ? styles[0] : "fontFamily:Arial;fontSize:12;fontStyle:bold";
        string restStyle = styles != null && styles.Length > 1 ? styles[1] : "fontFamily:Arial;fontSize:9";
        return new[] {
            new[] { Company.Name, nameStyle },
            new[] { Company.Address + ", " + Company.City + ", " + Company.State + " " + Company.Zip, restStyle },
            new[] { "Phone: " + Company.Phone + "   Fax: " + Company.Fax, restStyle } };
    }
}

namespace Report
{
    // the report base under its second name
    public abstract class PrintReport : global::PrintReport
    {
        protected PrintReport() { }
        protected PrintReport(string name) : base(name) { }
    }
}
