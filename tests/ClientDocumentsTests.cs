/*
 * Tests printed client documents from start to finish. Each test writes fixed-id rows straight
 * into the database, builds a report object and prints it to PostScript. Ghostscript then turns
 * that file into text, one file per page, and the tests check both the page text and the number of
 * diagonal strokes drawn. Each test first deletes the ids it uses, so a rerun starts from the same
 * rows. Separate tests cover the nurse and allergy lookups and the shared cache of care plan
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using KDC.Persistence.Facade.Common.Services;
using Reports;
using Xunit;

public class ClientDocumentsTests
{
    /// <summary>
    /// The reference day for reports and day filters. The seeded dates are placed around it:
    /// enrollments of 2024-01-01 and 2024-06-01, and a discharge on 2024-04-01.
    /// </summary>
    static readonly DateTime Day = new DateTime(2024, 5, 1);

    // a client enrolled from the day given, or not enrolled
    static Client SeedClient(uint id, string last, string first, string enrolled = null)
    {
        // Rows are deleted before they are inserted, so a rerun does not hit duplicate keys.
        // Medicaid becomes 'D9' followed by the id, so 9941 gives D99941, which the tests look
        // for. The enrollment insert selects from dual only when the date is not null, so passing
        // no date leaves the client with no enrollment row.
        Db.Exec("delete from clients where id = @p0; delete from client_enrollments where client = @p0; delete from client_programs where client = @p0;" +
            "insert into clients (id, LastName, FirstName, Medicaid) values (@p0, @p1, @p2, concat('D9', @p0));" +
            "insert into client_enrollments (client, enrolled) select @p0, @p3 from dual where @p3 is not null", id, last, first, enrolled);
        // The client is read back only after the inserts, so it reflects the seeded rows.
        return Client.Get(id, true);
    }

    // prints the report to a PostScript file and reads its text back with ghostscript: the text
    // and the PostScript of each page
    internal static List<string[]> Print(PrintReport r)
    {
        // A new folder named by a GUID for each call keeps page files from other runs out of the
        // directory listing below.
        string dir = Path.Combine(Path.GetTempPath(), "docs9-" + Guid.NewGuid());
        Directory.CreateDirectory(dir);
        r.Document.PrinterSettings.PrintToFile = true;
        r.Document.PrinterSettings.PrintFileName = Path.Combine(dir, "out.ps");
        // StandardPrintController prints without the status dialog that the default controller
        // shows.
        r.Document.PrintController = new StandardPrintController();
        r.Document.DefaultPageSettings.PrinterResolution = new PrinterResolution { Kind = PrinterResolutionKind.Custom, X = 72, Y = 72 };
        // The report's data must load over this connection before Print is called; the connection
        // is disposed as soon as loading ends.
        using (var conn = DBUtils.OpenConnection)
            Assert.True(r.PreloadData(conn));
        r.Document.Print();
        // The txtwrite device writes one text file per page, named p001.txt, p002.txt and so on.
        // WaitForExit makes sure those files exist before they are read.
        Process.Start(new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=" + dir + "/p%03d.txt " + dir + "/out.ps") { UseShellExecute = false }).WaitForExit();
        // Each page of the PostScript begins with a "%%Page: " comment. The first chunk is the
        // prolog before page one and is skipped, so ps[i] lines up with text page i.
        string[] ps = Regex.Split(File.ReadAllText(Path.Combine(dir, "out.ps")), "%%Page: ").Skip(1).ToArray();
        // The %03d zero padding makes the name order match the page order. Runs of whitespace are
        // collapsed to one space so that asserted phrases still match across line breaks. Element
        // 0 holds the text and element 1 the PostScript.
        List<string[]> pages = Directory.GetFiles(dir, "p*.txt").OrderBy(f => f).Select((f, i) => new[] { Regex.Replace(File.ReadAllText(f), @"\s+", " "), ps[i] }).ToList();
        Directory.Delete(dir, true);
        return pages;
    }

    // the crosses of ticked boxes on a page: lines that are neither across nor down
    static int Ticks(string ps)
    {
        // Each match is a single stroked segment "x1 y1 m x2 y2 l S". A segment counts only when
        // both of its coordinates change, and a cross is two such strokes. Two ticked boxes draw
        // four diagonals, and 4 / 2 gives 2.
        return Regex.Matches(ps, @"([\d.]+) ([\d.]+) m ([\d.]+) ([\d.]+) l S").Cast<Match>()
            .Count(m => m.Groups[1].Value != m.Groups[3].Value && m.Groups[2].Value != m.Groups[4].Value) / 2;
    }

    [Fact]
    public void SupervisingNursesRemoteNursesAndAllergies()
    {
        Client c = SeedClient(9901, "Nurse", "Nora");
        // Only slot 2 of the client's nurses is filled. Nurse 9901 is tied to no client.
        Db.Exec("delete from nurses where id in (9901, 9902); delete from client_nurses where client = 9901; delete from client_allergies where client = 9901;" +
            "insert into nurses (id, name) values (9901, 'Rita RN'), (9902, 'Sam RN');" +
            "insert into client_nurses (client, number, nurse) values (9901, 2, 9902);" +
            "insert into client_allergies (client, allergy) values (9901, 'Penicillin'), (9901, 'Latex')");
        // Slot 1 has no row, so the name is an empty string, not an error.
        Assert.Equal("", NurseService.GetName(c, 1));
        Assert.Equal("Sam RN", TELBELIA.Persistence.Facade.Common.Services.NurseService.GetName(c, 2));
        // RemoteName takes a nurse id directly rather than a client.
        Assert.Equal("Rita RN", NurseService.RemoteName(9901));
        // Both a null id and an id that has no row give an empty string.
        Assert.Equal("", NurseService.RemoteName(null));
        Assert.Equal("", NurseService.RemoteName(9903));
        // The allergies are joined with ", " in the order they were inserted.
        Assert.Equal("Penicillin, Latex", AllergyService.Get(c));
    }

    [Fact]
    public void InformationSheetsCarryTheClientsStoredData()
    {
        Client c = SeedClient(9911, "Doe", "Dora");
        // Each table this test fills is cleared for id 9911 first, including the shared doctor,
        // pharmacy and case manager rows.
        Db.Exec("delete from client_addresses where client = 9911; delete from client_insurance where client = 9911; delete from client_contacts where client = 9911;" +
            "delete from client_hospitals where client = 9911; delete from client_icd_codes where client = 9911; delete from client_ccp where client = 9911; delete from client_ccp_records where owner = 9911;" +
            "delete from doctors where id = 9911; delete from pharmacies where id = 9911; delete from case_managers where id = 9911;" +
            "insert into client_addresses (client, kind, address, city, state, zip, county) values (9911, 'real', '5 Oak Rd', 'Newark', 'NJ', '07102', 'Essex County Township Area');" +
            "insert into case_managers (id, name, phone, phone_ext) values (9911, 'Carl Manager', '555-0190', '12');" +
            "insert into doctors (id, name, upin, phone) values (9911, 'Dr Adams', 'UP9911', '555-0111');" +
            "insert into pharmacies (id, name, phone) values (9911, 'Corner Pharmacy', '555-0122');" +
            "update clients set Sex = 'F', Doctor = 9911, Pharmacy = 9911, CaseManager = 9911 where id = 9911;" +
            "insert into client_insurance (client, medicare, medicare_b, private_insurance, advance_directives) values (9911, 'MC9911', 1, 'Blue Shield', 1);" +
            "insert into client_contacts (client, number, name, relation, home_phone) values (9911, 1, 'Ella Doe', 'Daughter', '555-0133'), (9911, 2, 'Fred Doe', 'Son', '555-0144');" +
            "insert into client_hospitals (client, number, name) values (9911, 2, 'St Mary');" +
            "insert into client_icd_codes (client, date, code, description) values (9911, '2023-01-01', 'I10', 'old'), (9911, '2024-02-01', 'E11.9', 'Type 2 diabetes'), (9911, '2024-02-01', 'I10', 'Hypertension');" +
            "insert into client_ccp (id, client, date, version) values (9911, 9911, '2024-03-01', 2);" +
            "insert into client_ccp_records (owner, code, text) values (9911, 'smi', 'Uses a walker')");

        // Single fails unless the information sheet prints exactly one page.
        string info = Print(new ClientInformation(c, Day)).Single()[0];
        // The phone and its extension are combined as "555-0190 (ext. 12)". D99911 is the Medicaid
        // value written by SeedClient.
        foreach (string s in new[] { "Doe", "5 Oak Rd", "Essex", "Carl Manager", "555-0190 (ext. 12)", "MC9911", "Blue Shield", "D99911" })
            Assert.Contains(s, info);

        List<string[]> pages = Print(new ClientEmergencyInformation(c, Day));
        Assert.Equal(2, pages.Count);
        // Unlike the information sheet, the emergency sheet shows the county name in full.
        foreach (string s in new[] { "Essex County Township Area", "Dr Adams", "UP9911", "Corner Pharmacy", "555-0122", "St Mary", "Ella Doe", "Daughter", "Fred Doe", "555-0144", "MC9911" })
            Assert.Contains(s, pages[0][0]);
        // St Mary is stored in slot 2 while slot 1 is empty. The page must not show the name
        // followed by a comma, whatever the letter case.
        Assert.DoesNotContain("ST MARY,", pages[0][0].ToUpper());
        // the diagnoses of the record in force on the day, and the care plan's medical information
        foreach (string s in new[] { "E11.9TYPE 2 DIABETES", "I10HYPERTENSION", "Uses a walker" })
            Assert.Contains(s, pages[1][0]);
        // The asserted diagnoses are upper case, so the page prints descriptions in upper case.
        // The 2023 record's "old" would therefore show as "OLD" if it leaked in.
        Assert.DoesNotContain("OLD", pages[1][0]);
    }

    [Fact]
    public void CarePlanPrintsTheLayoutOfItsVersionWithTheStoredValues()
    {
        Client c = SeedClient(9921, "Plan", "Paula");
        // The records are deleted through a subquery on client_ccp, so this must run before the
        // plans themselves are deleted.
        Db.Exec("delete from client_icd_codes where client = 9921; delete from client_ccp_records where owner in (select id from client_ccp where client = 9921);" +
            "delete from client_ccp where client = 9921;" +
            "insert into client_icd_codes (client, date, code, description) values (9921, '2024-01-01', 'I10', 'Hypertension');" +
            "insert into client_ccp (id, client, date, version) values (9921, 9921, '2024-02-01', 1), (9922, 9921, '2024-04-01', 2);" +
            "insert into client_ccp_records (owner, code, text) values (9921, 'l1', 'Plan, Paula'), (9921, 'b20_bp', '1'), (9921, 'b20_hr', '0'), " +
            "(9921, 'b20_rr', '1'), (9921, 's18_1', 'Impaired'), (9921, 's18_1', 'Hard of hearing'), (9921, 's_pcp', 'Dr Pcpname'), (9922, 'l1', 'Plan, P.')");
        var plans = c.Profile.GetItems(typeof(Client.CCP)).Cast<Client.CCP>().ToList();
        // On 2024-03-01 only the first plan has begun, so it is the one in force.
        Assert.Same(plans[0], c.Profile.FirstActiveOnDate(new DateTime(2024, 3, 1), typeof(Client.CCP)));
        Assert.Equal("1", plans[0].Record("b20_bp").Value);
        // A code with no stored row gives null rather than an empty record.
        Assert.Null(plans[0].Record("b20_w"));

        List<string[]> v1 = Print(new CCPReport(plans[0]));
        // The version 1 layout prints six pages.
        Assert.Equal(6, v1.Count);
        Assert.Contains("Plan, Paula", v1[0][0]);
        Assert.Contains("I10(Hypertension)", v1[0][0]);
        // The label uses a typographic apostrophe, not an ASCII one.
        Assert.Contains("PCP’s name: Dr Pcpname", v1[0][0]);
        Assert.Equal(2, Ticks(v1[0][1]));                    // BP and RR, not HR
        Assert.Contains("Hard of hearing", v1[1][0]);       // the last value of a code counts
        // In version 1, vital signs monitoring is section 1 on the third page.
        Assert.Contains("1. VITAL SIGNS MONITORING:", v1[2][0]);

        List<string[]> v2 = Print(new CCPReport(plans[1]));
        Assert.Contains("Plan, P.", v2[0][0]);
        // Plan 9922 stores no b20 values, so no box is ticked.
        Assert.Equal(0, Ticks(v2[0][1]));
        Assert.DoesNotContain("VITAL SIGNS", v2[2][0]);
        // The version 2 layout drops vital signs, and elimination becomes section 1.
        Assert.Contains("1. ELIMINATION:", v2[2][0]);

        CCPReport some = new CCPReport(plans[1]);
        // Filling Pages limits printing to the listed pages, so two pages come out instead of the
        // whole plan.
        some.Pages.AddRange(new[] { 2, 4 });
        List<string[]> chosen = Print(some);
        Assert.Equal(2, chosen.Count);
        Assert.Contains("Functional status", chosen[0][0]);
        Assert.Contains("Client's medications", chosen[1][0]);
    }

    [Fact]
    public void CarePlanTextsKeepOneListOfDistinctTextsPerCode()
    {
        // Owners 9931 and 9932 have no plan rows; the texts are only looked up by code.
        Db.Exec("delete from client_ccp_records where code like 'zz9%';" +
            "insert into client_ccp_records (owner, code, text) values (9931, 'zz9_a', 'Poor'), (9932, 'zz9_a', 'Poor'), (9932, 'zz9_a', 'Good')");
        // The private static items_ cache is cleared by reflection so that Items reloads from the
        // database instead of reusing lists built by earlier calls.
        typeof(CCPRecordManager).GetField("items_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // The same text stored under two owners appears once, in first-seen order.
        Assert.Equal(new[] { "Poor", "Good" }, CCPRecordManager.Items("zz9_a"));
        // Adding exact "Poor" again changes nothing, while "poor" is kept as a separate entry, so
        // the comparison is case-sensitive. The empty text is not added.
        CCPRecordManager.AddItem("zz9_a", "Poor");
        CCPRecordManager.AddItem("zz9_a", "poor");
        CCPRecordManager.AddItem("zz9_b", "");
        Assert.Equal(new[] { "Poor", "Good", "poor" }, CCPRecordManager.Items("zz9_a"));
        Assert.Empty(CCPRecordManager.Items("zz9_b"));
        CCPRecordManager.AddItem("zz9_b", "Fair");
        Assert.Equal(new[] { "Fair" }, CCPRecordManager.Items("zz9_b"));
    }

    [Fact]
    public void ConsentPrintsOnePagePerSelectedClient()
    {
        ConsentTreatmentReport r = new ConsentTreatmentReport();
        ListBox chosen = new ListBox();
        chosen.Items.AddRange(new object[] { SeedClient(9941, "Consent", "Carl"), SeedClient(9942, "Agree", "Ada") });
        // The client filter takes the ListBox of chosen clients. Each client prints on its own
        // page, in the list's order.
        r.Filter.SetClientDepend(chosen);
        List<string[]> pages = Print(r);
        Assert.Equal(2, pages.Count);
        Assert.Contains("Consent, Carl", pages[0][0]);
        Assert.Contains("D99941", pages[0][0]);
        Assert.Contains("Agree, Ada", pages[1][0]);
    }

    [Fact]
    public void PeggyLetterGoesToTheClientsActiveOnTheDay()
    {
        // Lena was enrolled before Day and Leo after it. Gus is discharged on 2024-04-01, also
        // before Day, so only Lena is active on Day.
        SeedClient(9951, "Letter", "Lena", "2024-01-01");
        SeedClient(9952, "Later", "Leo", "2024-06-01");
        SeedClient(9953, "Gone", "Gus", "2023-01-01");
        Db.Exec("update client_enrollments set discharged = '2024-04-01' where client = 9953");
        PeggyLetter r = new PeggyLetter();
        // The filter is set to the single day Day.
        r.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Day, new DateTimePicker { Value = Day });
        string all = string.Join("\n", Print(r).Select(p => p[0]));
        Assert.Contains("Letter, Lena", all);
        Assert.Contains("D99951", all);
        Assert.DoesNotContain("Later, Leo", all);
        Assert.DoesNotContain("Gone, Gus", all);
    }
}
