/*
 * Tests the client list reports that lay out their pages as Tool3 tables, plus a CSV export and
 * the providers listing. Clients are seeded through helpers, and the filter is set up by
 * constructing the report dialog before the data is loaded. The tests read private fields by
 * reflection to inspect the built pages, the loaded clients and each cell's text. Printing into an
 * in-memory preview counts the pages that are really produced. The CSV test answers the export's
 * save dialog from a timer, and the providers test draws a page onto a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Report.Tool3;
using Reports;
using Xunit;

public class ClientReportsTests
{
    static object Field(object o, string name)
    {
        // GetField returns null for a name that does not exist, so a misspelt field fails with a
        // NullReferenceException.
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    // the text of a Tool3 cell
    static string Text(Table t, int column, int row)
    {
        // An empty cell has no item and reads as null rather than throwing.
        Item item = t.GetItem(column, row);
        return item == null ? null : (string)Field(item, "value_");
    }

    static IEnumerable<Control> All(Control root)
    {
        // The walk is depth-first, listing each control before its children, so controls nested in
        // panels are found too.
        return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    // the filter set up as the report dialog does, then the report's data loaded
    static ReportDialog Load(PrintReport report)
    {
        // The dialog must be created before PreloadData, because building it sets up the report's
        // filter.
        ReportDialog dlg = new ReportDialog(report);
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(report.PreloadData(conn));
        return dlg;
    }

    // prints the report's document on A4 into a preview; the number of pages
    static int Print(PrintReport report)
    {
        // 827 by 1169 hundredths of an inch is A4. Fixing the paper size keeps the page count
        // independent of the default printer's paper.
        report.Document.DefaultPageSettings.PaperSize = new PaperSize("A4", 827, 1169);
        // PreviewPrintController renders the pages in memory, and GetPreviewPageInfo returns one
        // entry for each page printed.
        PreviewPrintController preview = new PreviewPrintController();
        report.Document.PrintController = preview;
        report.Document.Print();
        return preview.GetPreviewPageInfo().Length;
    }

    [Fact]
    public void ClientsByCountyGroupsPagesByCountyAndContinuesAfterFifty()
    {
        // Fifty-one clients in one county push the group past the fifty rows a page holds.
        for (uint i = 0; i < 51; i++)
            Seed.Client(9800 + i, "Many" + i.ToString("00"), "Ann", "Camden", "Reports7 Many", phone: "555-01" + i.ToString("00"));
        Seed.Client(9851, "Few", "Fay", "Trenton", "Reports7 Few");
        Seed.Client(9852, "Nowhere", "Ned", "Newark", null);
        Seed.Client(9853, "Gone", "Gus", "Trenton", "Reports7 Few", discharged: "2021-01-01");
        ClientsByCounty report = new ClientsByCounty();
        Load(report);

        List<Page> pages = ((Document)Field(report, "pdoc_")).Pages;
        Func<string, List<int>> groups = county => Enumerable.Range(0, pages.Count).Where(p => Text(pages[p].Table, 0, 0) == "Clients in County: " + county).ToList();
        // Single holds because the continuation page repeats no county heading.
        int many = groups("Reports7 Many").Single();
        Table first = pages[many].Table, next = pages[many + 1].Table;
        // The 52 rows are the heading, fifty clients and the "...>" marker row.
        Assert.Equal(52, first.Rows.Count);
        // Each client row holds the running number, "Last, First", the address and the phone.
        Assert.Equal(new[] { "1", "Many00, Ann", "1 Main St, Camden, NJ", "555-0100" }, Enumerable.Range(0, 4).Select(c => Text(first, c, 1)));
        Assert.Equal("...>", Text(first, 0, 51));
        // The next page starts at row 0 with client number 51 and holds only that row.
        Assert.Equal(new[] { "51", "Many50, Ann" }, new[] { Text(next, 0, 0), Text(next, 1, 0) });
        Assert.Single(next.Rows);

        Table few = pages[groups("Reports7 Few").Single()].Table;
        // Gus is discharged, so only Fay is listed under Trenton's test county.
        Assert.Equal(new[] { "Few, Fay" }, Enumerable.Range(1, few.Rows.Count - 1).Select(r => Text(few, 1, r)));
        // the client without a county is in the group begun by the last heading before its page
        int ned = Enumerable.Range(0, pages.Count).Single(p => Enumerable.Range(0, pages[p].Table.Rows.Count).Any(r => Text(pages[p].Table, 1, r) == "Nowhere, Ned"));
        Assert.Equal("Clients in County: No County", Enumerable.Range(0, ned + 1).Select(p => Text(pages[p].Table, 0, 0)).Last(h => h.StartsWith("Clients in County: ")));
        // Printing must give exactly as many pages as the built document holds.
        Assert.Equal(pages.Count, Print(report));
    }

    [Fact]
    public void ClientsByCityListsActiveClientsGroupedByCity()
    {
        Seed.Client(9711, "Alpha", "Al", "Reports7 Alpha");
        Seed.Client(9712, "Beta", "Bo", "Reports7 Beta");
        Seed.Client(9713, "Alpha", "Ada", "Reports7 Alpha");
        Seed.Client(9714, "Beta", "Gone", "Reports7 Beta", discharged: "2021-01-01");
        ClientsByCity report = new ClientsByCity();
        Load(report);

        List<Client> clients = (List<Client>)Field(report, "clients_");
        // The discharged client 9714 is left out, and both Reports7 Alpha clients come before the
        // Reports7 Beta one.
        Assert.Equal(new uint[] { 9711, 9713, 9712 }, clients.Where(c => c.Id >= 9711 && c.Id <= 9714).Select(c => c.Id));
        // 20 two-line rows fit under the heading of an A4 page
        Assert.Equal((clients.Count + 19) / 20, Print(report));
    }

    [Fact]
    public void ClientsByDoctorListsOnlyTheChosenDoctorsClientsOnPagesSplitByHeight()
    {
        Db.Exec("delete from doctors where id in (9701, 9702); insert into doctors (id, name) values (9701, 'Dr Reports7 One'), (9702, 'Dr Reports7 Two')");
        for (uint i = 0; i < 30; i++)
            Seed.Client(9741 + i, "Patient" + i.ToString("00"), "Pat", doctor: 9701);
        Seed.Client(9771, "Other", "Olga", doctor: 9702);
        Seed.Client(9772, "Gone", "Gil", doctor: 9701, discharged: "2021-01-01");
        ClientsByDoctor report = new ClientsByDoctor();
        ReportDialog dlg = new ReportDialog(report);
        // The doctor box is found among all the dialog's controls by its items, because it holds
        // the seeded doctor.
        ComboBox doctors = All(dlg).OfType<ComboBox>().Single(b => b.Items.OfType<DataModel.DictItem>().Any(d => d.Name == "Dr Reports7 One"));
        doctors.SelectedItem = doctors.Items.OfType<DataModel.DictItem>().Single(d => d.Id == 9701);
        using (IDbConnection conn = DBUtils.OpenConnection)
            report.PreloadData(conn);

        List<Client> clients = (List<Client>)Field(report, "clients_");
        // Only doctor 9701's thirty active clients are loaded; Olga belongs to another doctor and
        // Gil is discharged.
        Assert.Equal(Enumerable.Range(9741, 30).Select(i => (uint)i), clients.Select(c => c.Id).OrderBy(i => i));
        Assert.Equal(2, Print(report));
        Assert.Equal(20, (int)Field(report, "currentClient"));   // the second page begins with the 21st client
        // on a day before the discharge, the discharged client is listed too
        report.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Day, new DateTimePicker { Value = new DateTime(2020, 6, 1) });
        using (IDbConnection conn = DBUtils.OpenConnection)
            report.PreloadData(conn);
        // This checks the list read from clients_ before the reload, so the test expects the
        // reload to fill that same list object.
        Assert.Contains(9772u, clients.Select(c => c.Id));
    }

    [Fact]
    public void ClientsCsvWritesAHeaderAndARowPerActiveClient()
    {
        Seed.Client(9791, "Csvson", "Carl", "Paterson", phone: "555-0191", medicaid: "RC11111R");
        Seed.Client(9792, "Csvson", "Gone", "Paterson", discharged: "2021-01-01");
        ClientsCSV report = new ClientsCSV();
        Load(report);
        // A unique temporary path keeps runs from overwriting each other's files.
        string path = Path.Combine(Path.GetTempPath(), "reports7-" + Guid.NewGuid() + ".csv");

        // answers the save dialog with the path once it shows
        Timer answer = new Timer { Interval = 200 };
        answer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => All(f).OfType<Button>().Any(b => b.Text == "Save"));
            // Ticks that fire before the dialog shows simply wait for the next tick.
            if (dialog == null)
                return;
            // The timer is stopped before clicking, so a later tick cannot answer a second time.
            answer.Stop();
            // The file name box is recognised by its default text, which starts with "Clients in
            // CSV".
            All(dialog).OfType<ComboBox>().Single(b => b.Text.StartsWith("Clients in CSV")).Text = path;
            All(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
        };
        answer.Start();
        try
        {
            report.Export();
        }
        catch (System.ComponentModel.Win32Exception)
        {
            // after writing, the folder is opened; Mono has no way to open one without a desktop
        }

        string[] lines = File.ReadAllLines(path);
        File.Delete(path);
        Assert.Equal("Number,Name,Medicaid,Enrolled,Phone,Real Address", lines[0]);
        // The file holds one line per active client plus the header line.
        Assert.Equal(Client.ActiveClients().Count, lines.Length - 1);
        // Name and address are quoted because they contain commas. Lines begin with the client
        // number, so the row is matched by its ending.
        Assert.Contains(lines, l => l.EndsWith(",\"Csvson, Carl\",RC11111R,01/01/2020,555-0191,\"1 Main St, Paterson, NJ\""));
        Assert.DoesNotContain(lines, l => l.Contains("Csvson, Gone"));
    }

    [Fact]
    public void ProvidersReportLeavesOutIndividualAndOutOfHospitalProvidersAndJoinsPhonesAndFaxes()
    {
        // The providers cover types 3, 1, 2 and 6. 9722 and 9723 have empty addresses, and 9724
        // has no phones.
        Db.Exec("delete from medicaid_providers where id between 9721 and 9724;" +
            "insert into medicaid_providers (id, type, name, city, address, phones, faxes) values " +
            "(9721, 3, 'R7 MMIS', 'Trenton', '1 State St', '555-0001, 555-0002', '555-0009'), (9722, 1, 'R7 Person', 'Camden', '', '555-0003', '')," +
            "(9723, 2, 'R7 Clinic', 'Newark', '', '555-0004', ''), (9724, 6, 'R7 Nurses', 'Edison', '2 Oak Ave', '', '555-0008')");
        ProvidersReport report = new ProvidersReport();
        report.Create();

        Table t = report.Pages.Single().Table;
        var rows = Enumerable.Range(0, t.Rows.Count).Select(r => Enumerable.Range(0, 5).Select(c => Text(t, c, r)).ToArray()).ToList();
        Assert.Equal(new[] { "Type", "Name", "City", "Address", "Phones\\Faxes" }, rows[0]);
        // Type 3 is shown as "PCS MMIS". Phones and faxes share one cell on two lines, each part
        // with its own prefix.
        Assert.Equal(new[] { "PCS MMIS", "R7 MMIS", "Trenton", "1 State St", "Phones:555-0001, 555-0002\nFaxes:555-0009" }, rows.Single(r => r[1] == "R7 MMIS"));
        // Empty phones are left out, so only the faxes part remains.
        Assert.Equal("Faxes:555-0008", rows.Single(r => r[1] == "R7 Nurses")[4]);
        Assert.DoesNotContain(rows, r => r[1] == "R7 Person" || r[1] == "R7 Clinic");

        // a landscape page: the table is drawn past the 8 inches of a portrait one
        Bitmap bmp = new Bitmap(1100, 850);
        bmp.SetResolution(100, 100);
        Graphics g = Graphics.FromImage(bmp);
        g.Clear(Color.White);
        report.Pages[0].PrintPage(g).Print(g);
        // The test looks for a dark pixel between x 850 and 1049 and y 50 and 149, which lies past
        // the right edge of a portrait page.
        Assert.Contains(Enumerable.Range(850, 200), x => Enumerable.Range(50, 100).Any(y => bmp.GetPixel(x, y).GetBrightness() < 0.5f));
    }
}
