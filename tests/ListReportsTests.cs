/*
 * Exercises list reports against a seeded database and checks what each one builds. Each test
 * writes rows for its own block of client or employee ids and sets the report's day through its
 * filter. It arms a timer that answers the report's dialog, loads data with PreloadData, prints
 * into a memory preview, and then reads the report's private fields by reflection. Answer or When
 * must be armed before Preload or Export, because the dialog is shown while that call is running
 * and the timer only acts once the form is open. Assertions narrow results by last-name prefix or
 * id range, so other rows in the same tables do not change the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Reports;
using Xunit;

public class ListReportsTests
{
    /// <summary>
    /// The day every report is run for. The seeded enrolments start before it, so those clients
    /// count as active on it.
    /// </summary>
    static readonly DateTime Day = new DateTime(2024, 5, 1);

    // clients 9801.. with an enrolment from the date on
    static void SeedClient(uint id, string last, string first, string enrolled, string discharged = null)
    {
        // The deletes clear this id's rows in each child table before the insert, so a test can be
        // rerun on the same database. Medicaid becomes 'L8' followed by the id, e.g. 9851 gives
        // 'L89851', which the eligibility test uses as member keys. A null discharged leaves the
        // enrolment open.
        Db.Exec("delete from clients where id = @p0; delete from client_enrollments where client = @p0; delete from client_programs where client = @p0;" +
            "delete from client_icd_codes where client = @p0; delete from client_medications where client = @p0; delete from client_contacts where client = @p0;" +
            "insert into clients (id, LastName, FirstName, Medicaid) values (@p0, @p1, @p2, concat('L8', @p0));" +
            "insert into client_enrollments (client, enrolled, discharged) values (@p0, @p3, @p4)", id, last, first, enrolled, discharged);
    }

    /// <summary>
    /// Sets both the Day and the Month time dependence to the same date, so a report reading either
    /// one sees it. Returns r so the call can wrap the constructor.
    /// </summary>
    static T Report<T>(T r, DateTime day) where T : PrintReport
    {
        r.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Day, new DateTimePicker { Value = day });
        r.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Month, new DateTimePicker { Value = day });
        return r;
    }

    // answers the next dialog of type T: fill sets it up, then it closes with the result
    static void Answer<T>(Action<T> fill, DialogResult result) where T : Form
    {
        // Matches the form by type. Setting DialogResult on a modal form closes it and makes its
        // ShowDialog return that result.
        When(f => f is T, f => { fill((T)f); f.DialogResult = result; });
    }

    // acts on the next window shown that is the one looked for
    static void When(Func<Form, bool> which, Action<Form> act)
    {
        // A WinForms timer ticks through the message loop, which a modal dialog keeps running, so
        // the check runs while ShowDialog is blocking the test. It looks for the form every 50 ms.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // The first open form that matches. Null means it is not shown yet, so the timer keeps
            // waiting.
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(which);
            if (f == null)
                return;
            // Stopped before acting, so the action runs once even if the form stays open over
            // another tick.
            timer.Stop();
            act(f);
        };
        timer.Start();
    }

    /// <summary>
    /// Joins each row's cells with spaces and keeps the lines starting with prefix, e.g. the row
    /// ["Icdone, Ann", "I10"] becomes "Icdone, Ann I10".
    /// </summary>
    static IEnumerable<string> Mine(IEnumerable<List<string>> rows, string prefix)
    {
        return rows.Select(l => string.Join(" ", l)).Where(l => l.StartsWith(prefix));
    }

    /// <summary>
    /// The connection is disposed once PreloadData returns. Its bool result is what the tests
    /// assert.
    /// </summary>
    static bool Preload(PrintReport r)
    {
        using (var conn = DBUtils.OpenConnection)
            return r.PreloadData(conn);
    }

    /// <summary>
    /// Depth-first search over the whole control tree, yielding each match before its descendants,
    /// so controls nested in panels of a dialog are found too.
    /// </summary>
    static IEnumerable<C> Controls<C>(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is C found)
                yield return found;
            foreach (C inner in Controls<C>(c))
                yield return inner;
        }
    }

    // prints the report into a preview: the number of pages
    static int Pages(PrintReport r)
    {
        // PreviewPrintController renders the pages into memory instead of a printer.
        // GetPreviewPageInfo has one entry per page printed.
        PreviewPrintController pc = new PreviewPrintController();
        r.Document.PrintController = pc;
        r.Document.Print();
        return pc.GetPreviewPageInfo().Length;
    }

    // what the report built, by the name of its field
    static T Built<T>(PrintReport r, string field)
    {
        // Looks up a non-public instance field on the report's runtime type. GetField does not
        // return private fields declared in a base class, so the named field must belong to the
        // concrete report class.
        return (T)r.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
    }

    [Fact]
    public void ClientsByICDListsTheClientsWithAChosenCodeOnTheDay()
    {
        SeedClient(9801, "Icdone", "Ann", "2024-01-01");
        SeedClient(9802, "Icdtwo", "Ben", "2024-01-01");
        SeedClient(9803, "Icdthree", "Cy", "2024-01-01");
        // Ann has I10 before the day and E11 after it. Ben has three rows on one date, one of them
        // with an empty code. Cy has only a record after the day.
        Db.Exec("insert into client_icd_codes (client, date, code, description) values " +
            "(9801, '2024-01-01', 'I10', 'Hypertension'), (9801, '2024-06-01', 'E11', 'Diabetes'), " +
            "(9802, '2024-03-01', '', ''), (9802, '2024-03-01', 'E11', 'Diabetes'), (9802, '2024-03-01', 'I10', 'Hypertension'), " +
            "(9803, '2024-07-01', 'I10', 'Hypertension')");
        var r = Report(new ClientsByICD(), Day);
        List<string> offered = null;
        Answer<Utils.Dialog.AskItemList>(f =>
        {
            var list = Controls<CheckedListBox>(f).Single();
            offered = list.Items.Cast<string>().ToList();
            // Checks I10 in the offered list and confirms with OK, so the report keeps only
            // clients whose current record holds I10.
            list.SetItemChecked(list.Items.IndexOf("I10 - Hypertension"), true);
        }, DialogResult.OK);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // the codes of the active clients' records on the day, once each, sorted
        Assert.Equal(new[] { "E11 - Diabetes", "I10 - Hypertension" }, offered.Where(s => s.EndsWith("Diabetes") || s.EndsWith("Hypertension")));
        // texts_ holds just the items checked in the dialog.
        Assert.Equal(new[] { "I10 - Hypertension" }, Built<List<string>>(r, "texts_"));
        // the codes of the record on the day: Ann's later record and Cy's first one come after it
        Assert.Equal(new[] { "Icdone, Ann I10", "Icdtwo, Ben I10" }, Mine(Built<List<List<string>>>(r, "clients_"), "Icd"));
    }

    [Fact]
    public void ClientsByMedicationListsTheClientsWhoseListOnTheDayHasTheChosenOne()
    {
        SeedClient(9811, "Medone", "Al", "2024-01-01");
        SeedClient(9812, "Medtwo", "Bo", "2024-01-01");
        // Al has a January list and an April list. Bo's only list is from June, with a padded,
        // mixed-case name and an upper-case dose and an empty row.
        Db.Exec("insert into client_medications (client, date, name, dose) values (9811, '2024-01-01', 'Metformin', '500mg'), " +
            "(9811, '2024-04-01', 'Lisinopril', '10mg'), (9812, '2024-06-01', ' Metformin ', '500MG'), (9812, '2024-06-01', '', '')");
        var r = Report(new ClientsByMedication(), Day);
        List<string> offered = null;
        Answer<Utils.Dialog.AskItemList>(f =>
        {
            var list = Controls<CheckedListBox>(f).Single();
            offered = list.Items.Cast<string>().ToList();
            // The offered entry is lower-case and trimmed, so Bo's ' Metformin ' with '500MG'
            // shows up as "metformin 500mg".
            list.SetItemChecked(list.Items.IndexOf("metformin 500mg"), true);
        }, DialogResult.OK);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // Al's list in force is the April one; Bo has only a later list, which stands in
        Assert.Contains("lisinopril 10mg", offered);
        // Al's April list, the one in force on the day, has no metformin, so only Bo is listed,
        // under the lower-cased text.
        Assert.Equal(new[] { "Medtwo, Bo metformin 500mg" }, Mine(Built<List<List<string>>>(r, "clients_"), "Med"));
    }

    [Fact]
    public void DiagnosisListGivesTheActiveClientsWithTheirCurrentCodes()
    {
        SeedClient(9821, "Diagone", "Al", "2024-01-01");
        // Bo is discharged on 2024-04-01, before the day, so he is not active and is left out.
        SeedClient(9822, "Diagtwo", "Bo", "2024-01-01", "2024-04-01");
        SeedClient(9823, "Diagthree", "Cy", "2024-01-01");
        Db.Exec("insert into client_icd_codes (client, date, code, description) values (9821, '2024-02-01', 'I10', 'Hypertension'), " +
            "(9821, '2024-02-01', 'E11', 'Diabetes'), (9822, '2024-02-01', 'I10', 'Hypertension'), (9823, '2024-09-01', 'F32', 'Depression')");
        var r = Report(new ClientsDiagnosisList(), Day);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        var mine = Built<Client.List_t>(r, "clients_").Where(c => c.LastName.StartsWith("Diag")).ToList();
        Assert.Equal(new[] { "Diagone", "Diagthree" }, mine.Select(c => c.LastName));
        // Keys come back in the order they were inserted, I10 then E11, for Al's single record
        // date.
        Assert.Equal(new[] { "I10", "E11" }, mine[0].ICDCodes(Day, true).Keys);
        // without a record on the day the latest one is the client's current
        Assert.Equal("Depression", mine[1].ICDCodes(Day, true)["F32"]);
        // With false, Cy's only record, dated after the day, yields no codes.
        Assert.Empty(mine[1].ICDCodes(Day, false));
    }

    [Fact]
    public void PhoneListHonoursTheClientSearchFilter()
    {
        SeedClient(9831, "Phoneann", "Ann", "2024-03-05");
        SeedClient(9832, "Phonebob", "Bob", "2024-04-10");
        SeedClient(9833, "Zmith", "Zed", "2024-03-01");
        // Ann gets contact number 1. No other contact is seeded.
        Db.Exec("insert into client_contacts (client, number, name, home_phone, work_phone) values (9831, 1, 'Mary', '555-1111', '555-2222')");
        var r = Report(new ClientsPhoneList(), Day);
        Answer<ClientSearchFilterForm>(f =>
        {
            // The search text in capitals matches Phoneann and Phonebob. The combo's fourth entry
            // adds the enrolment-month condition, which keeps Ann (March) and drops Bob (April).
            Controls<TextBox>(f).Single().Text = "PHONE";
            Controls<ComboBox>(f).Single().SelectedIndex = 3;
        }, DialogResult.OK);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // the name part and the month of enrolment (March) both hold only for Ann
        Assert.Equal(new[] { "Phoneann" }, Built<Client.List_t>(r, "clients_").Where(c => c.Id >= 9831 && c.Id <= 9833).Select(c => c.LastName));
        // The report's displayenroll flag is expected to be set after this filter.
        Assert.True(Built<bool>(r, "displayenroll"));
        Client ann = Client.Get(9831, true);
        Assert.Equal("Mary", KDC.Persistence.Facade.Common.Services.ClientContactService.Get(ann, 1).Name);
        // Ann has no contact number 2, so the lookup gives null.
        Assert.Null(TELBELIA.Persistence.Facade.Common.Services.ClientContactService.Get(ann, 2));
    }

    [Fact]
    public void BirthdaysOfTheMonthSortedByDateAndByName()
    {
        SeedClient(9841, "Bdayb", "Amy", "2024-01-01");
        SeedClient(9842, "Bdaya", "Bill", "2024-01-01");
        SeedClient(9843, "Bdayc", "Cat", "2024-01-01");
        SeedClient(9844, "Bdayd", "Dan", "2024-01-01", "2024-04-01");
        SeedClient(9845, "Bdaye", "Eve", "2024-01-01");
        // Amy is born May 20, Bill May 3, and Dan May 7, but Dan is discharged. Cat's DBirth is in
        // August, but her RealBirthday is May 11. Eve's DBirth is May 9, but her RealBirthday is
        // June 9. The expected lists show RealBirthday winning when set, so Cat is in and Eve is
        // out.
        Db.Exec("update clients set DBirth = '1950-05-20' where id = 9841; update clients set DBirth = '1960-05-03' where id = 9842;" +
            "update clients set DBirth = '1970-08-11', RealBirthday = '1970-05-11' where id = 9843; update clients set DBirth = '1955-05-07' where id = 9844;" +
            "update clients set DBirth = '1965-05-09', RealBirthday = '1965-06-09' where id = 9845");
        foreach (bool byDate in new[] { true, false })
        {
            var r = Report(new ClientsBirthdays(byDate), new DateTime(2024, 5, 17));
            Assert.True(Preload(r));
            Assert.True(Pages(r) > 0);
            var mine = Built<Sql.BaseObject<Client>.List_t>(r, "clients_").Where(c => c.LastName.StartsWith("Bday")).Select(c => c.FirstName);
            // By date the order is Bill (3), Cat (11), Amy (20). By name it follows last names
            // Bdaya, Bdayb, Bdayc, giving Bill, Amy, Cat.
            Assert.Equal(byDate ? new[] { "Bill", "Cat", "Amy" } : new[] { "Bill", "Amy", "Cat" }, mine);
        }
    }

    [Fact]
    public void EligibilityShowsEachActiveClientsStoredEligibility()
    {
        SeedClient(9851, "Eligone", "Al", "2024-01-01");
        SeedClient(9852, "Eligtwo", "Bo", "2024-01-01");
        SeedClient(9853, "Eligthree", "Cy", "2024-01-01");
        // Al is stored as eligible with a plan, Bo as not eligible, and Cy has no stored row at
        // all.
        Db.Exec("delete from eligibility where member in ('L89851', 'L89852', 'L89853');" +
            "insert into eligibility (member, eligible, provider_name, date) values ('L89851', 1, 'Plan A', '2024-04-20'), ('L89852', 0, '', '2024-04-21')");
        var r = Report(new ClientsEligibility(), Day);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // All three active clients are listed, including Cy, who has no stored eligibility.
        Assert.Equal(3, Built<Sql.BaseObject<Client>.List_t>(r, "clients_").Count(c => c.LastName.StartsWith("Elig")));
        var stored = Built<Dictionary<string, GHP.Eligibility>>(r, "eligibilities_");
        Assert.True(stored["L89851"].IsEligible);
        Assert.Equal("Plan A", stored["L89851"].getString("provider_name"));
        Assert.False(stored["L89852"].IsEligible);
        // The dictionary is keyed by member, and Cy's 'L89853' has no entry.
        Assert.False(stored.ContainsKey("L89853"));
    }

    [Fact]
    public void CaseManagerExportWritesTheClientsOfEachProgramByCaseManager()
    {
        // Two programs with aliases L8A and L8B, and two case managers with ids 9861 and 9862.
        Db.Exec("delete from medicaid_providers where id in (9861, 9862); delete from case_managers where id in (9861, 9862);" +
            "insert into medicaid_providers (id, type, name, alias) values (9861, 3, 'L8 Program A', 'L8A'), (9862, 4, 'L8 Program B', 'L8B');" +
            "insert into case_managers (id, name) values (9861, 'Cm One'), (9862, 'Cm Two')");
        SeedClient(9861, "Cmb", "Bea", "2024-01-01");
        SeedClient(9862, "Cma", "Abe", "2024-01-01");
        SeedClient(9863, "Cmc", "Cal", "2024-01-01");
        SeedClient(9864, "Cmd", "Dee", "2024-01-01");
        // Bea and Abe get remote ids 98610 and 98620 under Cm Two. Cal gets 98630 under Cm One.
        // Dee is under Cm One but has no remote id. The first three clients are in program A and
        // Dee is in program B.
        Db.Exec("update clients set RemoteId = id * 10, CaseManager = 9862 where id in (9861, 9862); update clients set RemoteId = 98630, CaseManager = 9861 where id = 9863;" +
            "update clients set CaseManager = 9861 where id = 9864;" +
            "insert into client_programs (client, date, program) values (9861, '2024-01-01', 9861), (9862, '2024-01-01', 9861), (9863, '2024-01-01', 9861), (9864, '2024-01-01', 9862)");
        // Any file from an earlier run is deleted first, so the reads below can only see what this
        // export wrote.
        string file = Path.Combine(Path.GetTempPath(), "l8-cm.csv");
        File.Delete(file);
        var r = new ClientsByCM();
        Assert.True(Preload(r));
        // Answers the save dialog by typing the path into the file-name combo, the one whose text
        // ends in .csv, and clicking Save.
        When(f => f.Text == "Save As", f =>
        {
            Controls<ComboBox>(f).Single(c => c.Text.EndsWith(".csv")).Text = file;
            Controls<Button>(f).Single(b => b.Text == "Save").PerformClick();
        });
        try
        {
            r.Export();
        }
        catch (Win32Exception)
        {
            // no program here opens the folder afterwards
        }
        string[] lines = File.ReadAllLines(file);
        // Finds the program A heading line. Skip(a - 1) also takes the blank ",," line written
        // before it.
        int a = Array.IndexOf(lines, ",L8A,");
        // case managers in id order, clients by name; Dee has no remote client, so no case manager
        Assert.Equal(new[] { ",,", ",L8A,", "1,\"Cmc, Cal\",Cm One", "2,\"Cma, Abe\",Cm Two", "3,\"Cmb, Bea\",Cm Two" }, lines.Skip(a - 1).Take(5));
        int b = Array.IndexOf(lines, ",L8B,");
        Assert.Equal(new[] { ",L8B,", "1,\"Cmd, Dee\"," }, lines.Skip(b).Take(2));
    }

    [Fact]
    public void EmployeePhoneListHonoursTheEmployeeFilter()
    {
        // Ann and Bob are named Emplist and Zed is named Other. All three are enrolled before the
        // day.
        Db.Exec("delete from employees where id between 9871 and 9873; delete from employee_enrollments where employee between 9871 and 9873;" +
            "insert into employees (id, LastName, FirstName, phone1, address, room, city, state, zip) values " +
            "(9871, 'Emplist', 'Ann', '555-0001', '1 Elm St', '3B', 'Newark', 'NJ', '07102'), (9872, 'Emplist', 'Bob', '', '2 Oak St', '', 'Trenton', 'NJ', '08601'), (9873, 'Other', 'Zed', '', '', '', '', '', '');" +
            "insert into employee_enrollments (employee, enrolled) values (9871, '2024-01-01'), (9872, '2024-01-01'), (9873, '2024-01-01')");
        var r = Report(new EmployeesPhoneList(), Day);
        // The lower-case search matches 'Emplist', so Ann and Bob are kept and Zed is dropped.
        Answer<EmployeeSearchFilterForm>(f => Controls<TextBox>(f).Single().Text = "emplist", DialogResult.OK);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // FullName reads "Last, First".
        Assert.Equal(new[] { "Emplist, Ann", "Emplist, Bob" }, Built<Employee.List_t>(r, "employees_").Where(e => e.Id >= 9871 && e.Id <= 9873).Select(e => e.FullName));
    }

    [Fact]
    public void LevelOfCareListsTheClientsWithoutAMemberVersionOfTheLast11Months()
    {
        // Lu has no member version. Sy's MV of 2023-05-15 is more than 11 months before
        // 2024-05-01. Fy's MV of 2024-01-10 is recent, so only Lu and Sy should be listed.
        SeedClient(9891, "Level", "Lu", "2024-01-01");
        SeedClient(9892, "Levelstale", "Sy", "2024-01-01");
        SeedClient(9893, "Levelfresh", "Fy", "2024-01-01");
        // the F5588 row comes first; its CP copy takes the text of the MV row all the same
        Db.Exec("delete from member_versions where client between 9891 and 9893; insert into member_versions (client, code, date, year, text) values " +
            "(9892, 'F5588', '2023-05-20', 2023, ''), (9892, 'MV', '2023-05-15', 2023, 'Level 2'), (9893, 'MV', '2024-01-10', 2024, 'Level 1')");
        var r = Report(new LevelOfCareReport(), Day);
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        Assert.Equal(new uint[] { 9891, 9892 }, Built<Client.List_t>(r, "clients_").Select(c => c.Id).Where(id => id >= 9891 && id <= 9893));
        // dates_ maps each listed client to the date of their last MV, or null when they have
        // none, as for Lu.
        var dates = Built<Dictionary<uint, DTime>>(r, "dates_");
        Assert.Null(dates[9891]);
        Assert.Equal(new DateTime(2023, 5, 15), dates[9892].Date);
        // The CP version derived for 2023 takes its text from Sy's MV row.
        Assert.Equal("Level 2", MemberVersion.Get(9892, 2023, "CP").Text);
    }

    [Fact]
    public void EmergencyRoomVisitsInTheDateRange()
    {
        SeedClient(9881, "Erone", "Al", "2024-01-01");
        SeedClient(9882, "Ertwo", "Bo", "2024-01-01");
        // Remote ids 98810 and 98820 link the visits to Al and Bo. Al's visits on April 30 and
        // June 1 fall outside May.
        Db.Exec("update clients set RemoteId = id * 10 where id in (9881, 9882); delete from client_emergency_rooms where remote_client in (98810, 98820);" +
            "insert into client_emergency_rooms (remote_client, date, hospital, note) values (98810, '2024-04-30', 'St Mary', 'fall'), " +
            "(98810, '2024-05-31', 'St Mary', 'fever'), (98810, '2024-05-01', 'General', 'fall'), (98810, '2024-06-01', 'General', ''), (98820, '2024-05-15', 'General', 'chest pain')");
        var r = new ClientEmergencyRoomReport();
        // Two pickers set the start and the end of the range, from May 1 to May 31.
        r.Filter.SetTimeDepend(new DateTimePicker { Value = Day }, new DateTimePicker { Value = new DateTime(2024, 5, 31) });
        Assert.True(Preload(r));
        Assert.True(Pages(r) > 0);
        // Both end days are included (May 1 and May 31). Rows are ordered by client and then date,
        // with dates written as MM/dd/yyyy.
        Assert.Equal(new[] { "Erone, Al 05/01/2024 General fall", "Erone, Al 05/31/2024 St Mary fever", "Ertwo, Bo 05/15/2024 General chest pain" },
            Mine(Built<List<List<string>>>(r, "records"), "Er"));
    }

    [Fact]
    public void ACancelledFilterDialogPrintsNothing()
    {
        SeedClient(9831, "Phoneann", "Ann", "2024-03-05");
        foreach (PrintReport r in new PrintReport[] { new ClientsPhoneList(), new EmployeesPhoneList(), new ClientsByMedication(), new ClientsByICD() })
        {
            Report(r, Day);
            // Cancels whichever form is shown first while the report loads.
            When(f => true, f => f.DialogResult = DialogResult.Cancel);
            // the ICD report goes on with no code chosen, so it lists nobody
            if (r is ClientsByICD)
                Assert.True(Preload(r) && Built<List<List<string>>>(r, "clients_").Count == 0);
            else
                Assert.False(Preload(r));
        }
    }
}
