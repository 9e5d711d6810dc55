/*
 * Exercises SVVisit against the database, and its report and blank form through the print preview.
 * Each test clears a client id of its own, stores visits through FromJSON and a committed save,
 * reads them back with Find and LoadFields, and checks values, child rows or printed pixels. The
 * constructor sets the three static table names before every test, because the helpers' SQL names
 * the same tables. Page renders a report to a single preview bitmap. Ink compares bitmaps by
 * sampled dark pixels, so the report checks count ink rather than read text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SELRABEX;
using SELRABEX.Reports;
using Xunit;

public class SVVisitTests
{
    public SVVisitTests()
    {
        // as the program's start sets them
        SVVisit.DBTable = "sv_visits";
        // The child tables are static on the nested field types too. Clear and Count name these
        // same tables in raw SQL, so the two must agree.
        SVVisit.DField.DBTable = "sv_visits_d";
        SVVisit.SField.DBTable = "sv_visits_s";
    }

    static void Clear(uint client)
    {
        // Child rows are deleted first because their subselect finds the client's visit ids
        // through sv_visits; deleting the parent rows first would leave the children behind.
        Db.Exec("delete from sv_visits_d where visit in (select id from sv_visits where client = @p0);" +
            "delete from sv_visits_s where visit in (select id from sv_visits where client = @p0);" +
            "delete from sv_visits where client = @p0", client);
    }

    static SVVisit Store(uint client, DateTime date, string json)
    {
        SVVisit v = new SVVisit { ClientId = client, Date = date };
        v.FromJSON(json);
        Assert.True(Save(v));
        return v;
    }

    static bool Save(SVVisit v)
    {
        string err = "";
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            bool b = v.Save(conn, tran, ref err);
            // The transaction is committed whatever Save returns. The error text is dropped, and
            // only the returned result reaches the caller.
            tran.Commit();
            return b;
        }
    }

    static SVVisit FindLoaded(uint client, DateTime date)
    {
        // LoadFields fills the child fields on a connection of its own. A null from Find would
        // throw here rather than in the test's asserts.
        SVVisit v = SVVisit.Find(client, date);
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(v.LoadFields(conn, false));
        return v;
    }

    static long Count(string table, uint visit)
    {
        // The table name is concatenated into the SQL; callers pass only the two child table
        // names.
        return Convert.ToInt64(Db.Scalar("select count(*) from " + table + " where visit = @p0", visit));
    }

    // the report's one page as the preview shows it
    static Bitmap Page(PrintReport report)
    {
        // The preview controller renders each printed page to an image instead of a printer. The
        // Single check below fails any report that spills onto a second page.
        PreviewPrintController c = new PreviewPrintController();
        report.Document.PrintController = c;
        report.Document.Print();
        PreviewPageInfo[] pages = c.GetPreviewPageInfo();
        Assert.Single(pages);
        return new Bitmap(pages[0].Image);
    }

    static int Ink(Bitmap page, Bitmap other)
    {
        int n = 0;
        // Only every second pixel of every second row is sampled, so a 100 by 100 page gives 2500
        // points. A point counts when it is dark (brightness under 0.5) on exactly one of the two
        // pages; with other null, every dark point counts. other must be at least as large as
        // page, or GetPixel goes out of range.
        for (int y = 0; y < page.Height; y += 2)
            for (int x = 0; x < page.Width; x += 2)
                if ((page.GetPixel(x, y).GetBrightness() < 0.5f) != (other != null && other.GetPixel(x, y).GetBrightness() < 0.5f))
                    n++;
        return n;
    }

    /// <summary>
    /// The JSON is single-quoted. The doubled backslash reaches the parser as an escaped quote, so
    /// the comment reads O'Neil.
    /// </summary>
    const string Json = "{'general':'1','activityLevel':'1','assistanceNeeded':'0','vital1':'98.6 F orally','vital2':'120/80'," +
        "'comments':'O\\'Neil visited','datePCP':'11/20/2026','c13_mental':'0','c14_ask':'1','b113a':'1','d104':'2','hyg_2':'1'," +
        "'c14_c':'fell once','s118':'clear'}";

    [Fact]
    public void FromJSONSaveFindLoadFieldsAndToJSON()
    {
        Clear(91201);
        Store(91201, new DateTime(2026, 12, 1), Json);

        SVVisit v = FindLoaded(91201, new DateTime(2026, 12, 1));
        // general, activityLevel and assistanceNeeded come back one higher than sent, and vital1
        // is cut to its first ten characters.
        Assert.Equal(2u, v.getUInt("general"));
        Assert.Equal(2u, v.getUInt("activityLevel"));
        Assert.Equal(1u, v.getUInt("assistanceNeeded"));
        Assert.Equal("98.6 F ora", v.getString("vital1"));
        Assert.Equal(new DateTime(2026, 11, 20), ((DTime)v.get("datePCP")).Date);   // dates read as DTime
        Assert.Equal(1u, v.DValue("c13_mental"));   // sent zero-based
        Assert.Equal(2u, v.DValue("c14_ask"));
        Assert.True(v.BValue("b113a"));
        // d104 is expected to read 2 as sent, unlike the c-prefixed answers above, which come back
        // one higher.
        Assert.Equal(2u, v.DValue("d104"));
        Assert.True(v.BValue("hyg_2"));
        Assert.Equal("fell once", v.SValue("c14_c"));
        Assert.Equal("clear", v.SValue("s118"));
        // Find matches the exact date, so the next day has no visit.
        Assert.Null(SVVisit.Find(91201, new DateTime(2026, 12, 2)));

        string json = v.ToJSON();
        // ToJSON is expected to write child fields with a leading underscore, choices zero-based
        // again, dates as MM/dd/yyyy, and an unset vital as an empty string.
        foreach (string pair in new[] { "'_c13_mental':'1'", "'_b113a':'1'", "'_s118':'clear'", "'general':'1'",
            "'comments':'O\\'Neil visited'", "'datePCP':'11/20/2026'", "'vital3':''" })
            Assert.Contains(pair, json);

        // exported and imported again, the visit reads the same; a vital sent as null or a number stops nothing
        SVVisit back = new SVVisit();
        back.FromJSON(json);
        Assert.Equal(2u, back.getUInt("general"));
        Assert.Equal(1u, back.getUInt("assistanceNeeded"));
        Assert.Equal("O'Neil visited", back.getString("comments"));
        // In the C# source, C:\\\\notes is the JSON C:\\notes, which parses to a single backslash;
        // ToJSON escapes it back to two.
        back.FromJSON("{'vital1':null,'vital2':120,'comments':'C:\\\\notes'}");
        Assert.Equal("C:\\notes", back.getString("comments"));
        Assert.Contains("'comments':'C:\\\\notes'", back.ToJSON());
    }

    [Fact]
    public void SavingAgainReplacesTheChildRowsAndDeleteRemovesThem()
    {
        Clear(91202);
        Store(91202, new DateTime(2026, 12, 1), Json);
        SVVisit v = FindLoaded(91202, new DateTime(2026, 12, 1));
        // Removing d104, adding d105 and replacing s118 lets the second save show that child rows
        // are rewritten rather than merged.
        v.DFields.Remove("d104");
        v.SetDField("d105", 3);
        v.SetSField("s118", "wheezing");
        Assert.True(Save(v));

        // The second save updates the one parent row. The d table holds exactly the remaining
        // DFields, and the s table its two strings, c14_c and s118.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from sv_visits where client = 91202")));
        Assert.Equal(v.DFields.Count, Count("sv_visits_d", v.Id));
        Assert.Equal(2L, Count("sv_visits_s", v.Id));
        SVVisit again = FindLoaded(91202, new DateTime(2026, 12, 1));
        Assert.False(again.DFields.ContainsKey("d104"));
        Assert.Equal(3u, again.DValue("d105"));
        Assert.Equal("wheezing", again.SValue("s118"));

        string err = "";
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            // Delete runs here with a null transaction, and returns false for a visit that was
            // never saved.
            Assert.False(new SVVisit().Delete(conn, null, ref err));   // never saved
            Assert.True(again.Delete(conn, null, ref err));
        }
        Assert.Null(SVVisit.Find(91202, new DateTime(2026, 12, 1)));
        // The child rows of the deleted id are gone as well.
        Assert.Equal(0L, Count("sv_visits_d", v.Id) + Count("sv_visits_s", v.Id));
    }

    [Fact]
    public void LoadLastFieldDDateFindsTheLastMatchingVisitOnOrBeforeTheDay()
    {
        Clear(91203);
        Clear(91204);
        // c15_ask sent as '1' reads as 2, the value searched for below. The 20 February visit
        // holds 1 and never matches, and client 91204's visit tests the client filter.
        Store(91203, new DateTime(2026, 1, 10), "{'c15_ask':'1'}");
        Store(91203, new DateTime(2026, 2, 10), "{'c15_ask':'1'}");
        Store(91203, new DateTime(2026, 2, 20), "{'c15_ask':'0'}");
        Store(91203, new DateTime(2026, 3, 10), "{'c15_ask':'1'}");
        Store(91204, new DateTime(2026, 2, 25), "{'c15_ask':'1'}");

        // On 1 March the latest match on or before the day is 10 February, skipping 20 February.
        // On 10 March the same-day visit counts. On 9 January nothing precedes, giving null.
        Assert.Equal(new DateTime(2026, 2, 10), SVVisit.LoadLastFieldDDate(new DateTime(2026, 3, 1), "c15_ask", 2, 91203).Date);
        Assert.Equal(new DateTime(2026, 3, 10), SVVisit.LoadLastFieldDDate(new DateTime(2026, 3, 10), "c15_ask", 2, 91203).Date);
        Assert.Null(SVVisit.LoadLastFieldDDate(new DateTime(2026, 1, 9), "c15_ask", 2, 91203));
    }

    [Fact]
    public void SVVisitReportPrintsTheTitlesWithTheVisitsValues()
    {
        Clear(91205);
        // The clients row for this id is replaced on each run, not kept from an earlier one.
        Db.Exec("delete from clients where id = 91205; insert into clients (id, LastName, FirstName, Medicaid) values (91205, 'Doe', 'Jane', 'MCD-91205')");
        // The first visit stores no fields, so its page carries the form's titles with few values.
        Store(91205, new DateTime(2026, 10, 2), "{}");
        Store(91205, new DateTime(2026, 12, 1), Json);

        // the first visit takes its own date as Last Visit, the second the first's
        SVVisit first = SVVisit.Find(91205, new DateTime(2026, 10, 2)), second = SVVisit.Find(91205, new DateTime(2026, 12, 1));
        Bitmap empty = Page(ReportDialog.SVVisitReport(first));
        Bitmap filled = Page(ReportDialog.SVVisitReport(second));
        Assert.Equal(new DateTime(2026, 10, 2), first.getDate("dateSV").Date);
        Assert.Equal(new DateTime(2026, 10, 2), second.getDate("dateSV").Date);
        Assert.Equal("clear", second.SValue("s118"));
        // The thresholds count sampled points: over 5000 dark points on the empty visit's page,
        // and over 300 points where the filled page differs from it.
        Assert.True(Ink(empty, null) > 5000);            // the titles
        Assert.True(Ink(filled, empty) > 300);           // and the second visit's values
    }

    [Fact]
    public void BlankFormPrints()
    {
        Assert.True(Ink(Page(new SVPCSFormGenerator.BlankReport()), null) > 5000);
        // Print gives each page as strings: page[0] holds its text, and page[1] the drawing
        // commands the regex reads.
        string[] page = ClientDocumentsTests.Print(new SVPCSFormGenerator.BlankReport())[0];
        Assert.Contains("11. HYGIENE:", page[0]);
        // every title has its cell in the grid: the right borders of the four label columns (the grid's
        // 2nd, 4th, 6th and 8th vertical lines) count them
        int[] down = Regex.Matches(page[1], @"(?m)^([\d.]+) [\d.]+ m \1 [\d.]+ l S").Cast<Match>().GroupBy(m => m.Groups[1].Value)
            .OrderBy(g => double.Parse(g.Key, CultureInfo.InvariantCulture)).Select(g => g.Count()).ToArray();
        Assert.Equal(SVPCSFormGenerator.BlankReport.Titles.Count, down[1] + down[3] + down[5] + down[7]);
    }
}
