/*
 * Runs the attendance reports against the database that Db and DBUtils reach. Each test writes
 * rows in its own id range, loads a report through Filtered, and reads the report's private fields
 * through reflection. It then prints into preview bitmaps and compares them coarsely. xUnit builds
 * a new instance for each test, so the constructor clears this file's visits before every test.
 * The seed helpers delete their rows before inserting them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Report.Tool3;
using Reports;
using SELRABEX;
using Xunit;
using Type = TELBELIA.DomainModel.Billing.MedicaidProviderType;

// clients, employees and providers 10101-10199 are this file's; the visits are of March 2031,
// whose 1st is a Saturday
public class AttendanceReportsTests
{
    static readonly DateTime March = new DateTime(2031, 3, 1);
    /// <summary>
    /// A day of March 2031.
    /// </summary>
    static DateTime Day(int d) { return new DateTime(2031, 3, d); }

    // each test starts without this file's visits and enrolments
    public AttendanceReportsTests()
    {
        Db.Exec("delete from client_enrollments where client between 10101 and 10199");
        foreach (string t in new[] { "rn_visits", "selrabex_visits" })
            Db.Exec("delete from " + t + " where client between 10101 and 10199 or employee between 10101 and 10199");
        Db.Exec("delete from emp_visits where employee between 10101 and 10199");
    }

    static void Provider(uint id, Type type)
    {
        // The name and the alias both get "Attend" plus the id, since @p2 is used twice.
        Db.Exec("delete from medicaid_providers where id = @p0; insert into medicaid_providers(id,type,name,alias) values(@p0,@p1,@p2,@p2)", id, (int)type, "Attend" + id);
        // ProgramManager keeps the providers for the process; read the seeded ones
        foreach (string f in new[] { "all_", "providers_" })
            typeof(ProgramManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    static void SeedClient(uint id, string last, uint program, DateTime enrolled, string zip = "07001", string phone = "")
    {
        // Schedule lines are reached only through their schedule, so they are deleted by join
        // before the schedules themselves.
        Db.Exec("delete l from client_schedule_lines l join client_schedules s on s.id = l.schedule where s.client = @p0", id);
        foreach (string t in new[] { "client_enrollments", "client_programs", "client_addresses", "client_schedules", "report_notes", "client_notes" })
            Db.Exec("delete from " + t + " where client = @p0", id);
        // Parameters map as @p0 id, @p1 last name, @p2 enrolment date (also the program date), @p3
        // program, @p4 zip and @p5 phone. The address becomes the id followed by " Elm St".
        Db.Exec("delete from clients where id = @p0; insert into clients(id,LastName,FirstName,phone1) values(@p0,@p1,'Ann',@p5);" +
            "insert into client_enrollments(client,enrolled) values(@p0,@p2); insert into client_programs(client,date,program) values(@p0,@p2,@p3);" +
            "insert into client_addresses(client,kind,address,city,state,zip) values(@p0,'real',concat(@p0,' Elm St'),'Camden','NJ',@p4)",
            id, last, enrolled, program, zip, phone);
        Client.Get(id, true);
    }

    static void SeedEmployee(uint id, string last)
    {
        // The fixed phone shows up in the RN schedule's aide line.
        Db.Exec("delete from employees where id = @p0; insert into employees(id,LastName,FirstName,phone1) values(@p0,@p1,'Eve','555-0199')", id, last);
    }

    // a plan of the client from the date; each line is "code:units:plan", the plan Sunday first
    static void Schedule(uint client, DateTime from, params string[] lines)
    {
        Db.Exec("insert into client_schedules(client,date) values(@p0,@p1)", client, from);
        // The new schedule's id is taken as the highest id.
        object id = Db.Scalar("select max(id) from client_schedules");
        // For example, "SELRABEX:4:-H-H---" gives code SELRABEX, 4 units, and a plan with Monday
        // and Wednesday marked.
        foreach (string[] l in lines.Select(l => l.Split(':')))
            Db.Exec("insert into client_schedule_lines(schedule,code,len,plan) values(@p0,@p1,@p2,@p3)", id, l[0], int.Parse(l[1]), l[2]);
    }

    // a visit of 30-minute units from the hour; status 1 Planned 2 Visited 3 Billable 4 Cancelled
    static void Visit(string table, uint client, uint employee, DateTime date, int hour, int len, int status, string code = null)
    {
        // Step 3 with the given length. Starting at 8 with 4 units runs 8:00 to 10:00 AM, as the
        // RN schedule test expects.
        Db.Exec("insert into " + table + "(client,employee,date,start,step,len,status) values(@p0,@p1,@p2,@p3,3,@p4,@p5)",
            client, employee, date, new DateTime(1, 1, 1, hour, 0, 0), len, status);
        // The code goes onto the newest row of selrabex_visits.
        if (code != null)
            Db.Exec("update selrabex_visits set code = @p0 where id = (select max(id) from selrabex_visits)", code);
    }

    /// <summary>
    /// Loads the report for one day and the given ticked providers. PreloadData must succeed. The
    /// same report is returned, so a test can load it again.
    /// </summary>
    static T Filtered<T>(T r, DateTime day, params uint[] programs) where T : PrintReport
    {
        // The day and the month filters both take the same date.
        r.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Day, new DateTimePicker { Value = day });
        r.Filter.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Month, new DateTimePicker { Value = day });
        CheckedListBox list = new CheckedListBox();
        foreach (uint p in programs)
            list.SetItemChecked(list.Items.Add(Billing.MedicaidProvider.FindByDBId(p)), true);
        r.Filter.SetProgramsDepend(list);
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(r.PreloadData(conn));
        return r;
    }

    static T Built<T>(object r, string field)
    {
        // A field name that does not exist makes GetField return null, and the call then throws.
        return (T)r.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
    }

    // the report printed into a preview: its pages (printing is cut after 25)
    static Bitmap[] Pages(PrintReport r)
    {
        // The preview controller keeps an image of every printed page.
        PreviewPrintController pc = new PreviewPrintController();
        int n = 0;
        // Added after the report's own handlers, this one runs last on each page. On the 25th page
        // n becomes 25, HasMorePages turns false and printing stops.
        PrintPageEventHandler cut = (s, e) => e.HasMorePages &= ++n < 25;
        r.Document.PrintController = pc;
        r.Document.PrintPage += cut;
        r.Document.Print();
        // The cut is removed, so a later print of the same report is not limited.
        r.Document.PrintPage -= cut;
        return pc.GetPreviewPageInfo().Select(p => new Bitmap(p.Image)).ToArray();
    }

    static bool Differ(Bitmap a, Bitmap b)
    {
        // Compares every second pixel in both directions, only as dark or light at brightness 0.5.
        // The sizes are taken from a, and the first differing sample returns true.
        for (int y = 0; y < a.Height; y += 2)
            for (int x = 0; x < a.Width; x += 2)
                if (a.GetPixel(x, y).GetBrightness() < 0.5f != b.GetPixel(x, y).GetBrightness() < 0.5f)
                    return true;
        return false;
    }

    static string Text(Table t, int column, int row)
    {
        Item i = t.GetItem(column, row);
        // Null when the table has no item at that column and row.
        return i == null ? null : Built<string>(i, "value_");
    }

    // one client of a ticked program enrolled on Sunday the 9th, planned Mon and Wed from then on;
    // one of a program not ticked
    static void SeedMonth()
    {
        // Provider 10101 is the program ticked in the tests and 10102 the one left out. Client
        // 10101 is enrolled on the 9th and client 10102 from the 1st.
        Provider(10101, Type.SELRABEX);
        Provider(10102, Type.RN);
        SeedClient(10101, "Amonthly", 10101, Day(9));
        SeedClient(10102, "Bmonthly", 10102, Day(1));
        Schedule(10101, Day(9), "SELRABEX:4:-H-H---", "RN:1:--H----");
        // Visits of client 10101 with no employee: the 10th billable, the 12th visited, the 17th
        // cancelled, and the 19th billable with code X.
        Visit("selrabex_visits", 10101, 0, Day(10), 8, 4, 3);
        Visit("selrabex_visits", 10101, 0, Day(12), 8, 4, 2);
        Visit("selrabex_visits", 10101, 0, Day(17), 8, 4, 4);
        Visit("selrabex_visits", 10101, 0, Day(19), 8, 4, 3, "X");
        // The second note falls in April, outside the month.
        Db.Exec("insert into report_notes(client,date,text) values(10101,@p0,'Came late'),(10101,'2031-04-01','April')", Day(10));
    }

    [Fact]
    public void MonthlyAttendanceGroupsTheTickedProgramsByCalendarWeekWithNotes()
    {
        SeedMonth();
        // Only program 10101 is ticked, so client 10102 is not loaded.
        AttendanceReport r = Filtered(new AttendanceReport(null), March, 10101);

        List<Client> clients = Built<List<Client>>(r, "clients_");
        // The list opens with an entry of id 0 whose LastName is the program's full name. It then
        // has the client and ends with a null entry.
        Assert.Equal(new uint?[] { 0, 10101, null }, clients.Select(c => c?.Id));
        Assert.Equal(ProgramManager.ProgramFullName(10101), clients[0].LastName);
        // a visit with a code is left out; notes of the month only
        SELRABEXVisit.PersonDict_t visits = Built<SELRABEXVisit.PersonDict_t>(r, "pssvisits_");
        Assert.Single(visits.Get(10101, Day(10), true));
        Assert.Empty(visits.Get(10101, Day(19), true));
        ReportNote.ClientDict_t notes = Built<ReportNote.ClientDict_t>(r, "notes_");
        Assert.Equal("Came late", ReportNote.Get(10101, Day(10), notes).Text);
        // The April note is not loaded, so the client has one note.
        Assert.Single(notes[10101]);

        Bitmap[] pages = Pages(r);
        Assert.Single(pages);   // the program's end asks for no empty page
        // March 1 is a Saturday, so the first week is that day alone. Sunday-to-Saturday weeks
        // follow, and the month ends with 30-31.
        Assert.Equal(new[] { "1-1", "2-8", "9-15", "16-22", "23-29", "30-31" },
            Built<List<DateTime[]>>(r, "weeks").Select(w => w[0].Day + "-" + w[1].Day));

        // without the note (and with the other plan) the page is another
        Db.Exec("delete from report_notes where client = 10101");
        Assert.True(Differ(pages[0], Pages(Filtered(new AttendanceReport(null), March, 10101))[0]));
    }

    [Fact]
    public void SecondMonthlyAttendanceBuildsAPageAProgramWithTheAdmissionWeek()
    {
        SeedMonth();
        // Both programs are ticked, and each gets its own page.
        AttendanceReport1 r = Filtered(new AttendanceReport1(null), March, 10101, 10102);

        List<Page> pages = Built<CustomDocument>(r, "pdoc_").Pages;
        // Page 0 holds the client of 10101 and page 1 the client of 10102.
        Assert.Equal(2, pages.Count);
        // The week table is the item at column 0, row 2 of the page's table.
        Table t = (Table)pages[0].Table.GetItem(0, 2);
        Assert.Equal("Allow", Text(t, 7, 0));
        Assert.Equal("Amonthly, Ann", Text(t, 0, 1));
        // the week of the 9th shows the admission and the first planned day, the others are spanned
        Assert.Equal("Admitted: 03/09/2031\nBegin Services:03/10/2031", Text(t, 3, 1));
        // The two weeks before the admission week share column 1, and the three after it share
        // column 4. Together with column 3 that makes March's six weeks.
        Assert.Equal(2, t.GetItem(1, 1).ColSpan);
        Assert.Equal(3, t.GetItem(4, 1).ColSpan);
        Assert.Equal("Bmonthly, Ann", Text((Table)pages[1].Table.GetItem(0, 2), 0, 1));
        // Printing gives exactly the two pages.
        Assert.Equal(2, Pages(r).Length);
        // loaded again, the report builds its pages anew
        Filtered(r, March, 10101, 10102);
        // The reload goes through Filtered, so PreloadData must succeed again, and the page count
        // is still two.
        Assert.Equal(2, pages.Count);
    }

    [Fact]
    public void WeekOfTheClientsListsRNClientsThenPCSClients()
    {
        SeedMonth();
        // A third program with its own client, which must not appear on this report.
        Provider(10103, Type.PCS_MMIS);
        SeedClient(10103, "Cother", 10103, Day(1));
        SeedEmployee(10111, "Aworker");
        Visit("selrabex_visits", 10101, 10111, Day(10), 8, 4, 3);
        Visit("rn_visits", 10102, 10111, Day(11), 9, 2, 1);
        // No program is ticked here.
        WeekClientsReport r = Filtered(new WeekClientsReport(), Day(9));

        List<Client> clients = Built<List<Client>>(r, "clients_");
        int split = clients.IndexOf(null);
        // The null entry divides the groups: the RN client comes before it and the PCS client
        // after.
        Assert.True(clients.FindIndex(c => c?.Id == 10102) < split && split < clients.FindIndex(c => c?.Id == 10101));
        Assert.DoesNotContain(clients, c => c?.Id == 10103);
        Bitmap[] pages = Pages(r);
        // The report takes at least two pages.
        Assert.True(pages.Length >= 2);
        // the RN client has no plan: its visit shows all the same
        Db.Exec("delete from rn_visits where client = 10102");
        Assert.True(Differ(pages[0], Pages(Filtered(new WeekClientsReport(), Day(9)))[0]));
    }

    [Fact]
    public void WeekOfAnEmployeeFromItsWeekAttendance()
    {
        SeedMonth();
        SeedEmployee(10111, "Aworker");
        SeedEmployee(10112, "Bidle");
        Visit("selrabex_visits", 10101, 10111, Day(10), 8, 4, 3);
        Visit("rn_visits", 10102, 10111, Day(11), 9, 2, 1);
        // Office work of 10111 on the 12th from 13:00, two units of step 3, status 2.
        Db.Exec("insert into emp_visits(employee,date,start,step,len,status) values(10111,@p0,'0001-01-01 13:00:00',3,2,2)", Day(12));
        Func<uint, WeekEmployeeReport> week = employee =>
        {
            // Each call loads the week around the 12th for one employee, and Load must succeed.
            WeekAttendance w = new WeekAttendance { EmployeeId = employee };
            w.SetDate(Day(12));
            using (IDbConnection conn = DBUtils.OpenConnection)
                Assert.True(w.Load(conn));
            return new WeekEmployeeReport(w);
        };
        Bitmap[] pages = Pages(week(10111));
        Assert.Single(pages);
        // The idle employee's page differs from that of the busy one.
        Assert.True(Differ(pages[0], Pages(week(10112))[0]));
        // a cancelled visit at the same time as another shows too; without time rows (no
        // AdjustRange) the grid has one-hour rows, 8 AM to 10 PM, and stays on the page
        Visit("rn_visits", 10102, 10111, Day(10), 8, 2, 4);
        // The text of the single printed result.
        string text = ClientDocumentsTests.Print(week(10111)).Single()[0];
        Assert.Contains("8:00 AM - 9:00 AM", text);
        Assert.Contains("10:00 PM", text);
    }

    [Fact]
    public void WeekOfTheEmployeesListsThoseWithVisitsByName()
    {
        SeedMonth();
        SeedEmployee(10112, "Bworker");
        SeedEmployee(10111, "Aworker");
        SeedEmployee(10113, "Cidle");
        Visit("selrabex_visits", 10101, 10112, Day(10), 8, 4, 3);
        Visit("rn_visits", 10102, 10111, Day(11), 9, 2, 1);
        Visit("rn_visits", 10102, 10112, Day(12), 9, 2, 1);
        WeekEmployeesReport r = Filtered(new WeekEmployeesReport(), Day(9));

        // Only ids of this file are kept. Aworker comes before Bworker by name, and Cidle, with no
        // visits, is absent.
        Assert.Equal(new uint[] { 10111, 10112 }, Built<List<Employee>>(r, "employees_").Select(e => e.Id).Where(id => id > 10100 && id < 10200));
        Assert.NotEmpty(Pages(r));
    }

    [Fact]
    public void DailyFeedbackListsTheClientsWithVisitsOrNotesOfTheDay()
    {
        SeedMonth();
        SeedClient(10103, "Cnoted", 10101, Day(1));
        SeedClient(10104, "Dquiet", 10101, Day(1));
        Db.Exec("insert into client_notes(client,date,text) values(10103,@p0,'Called back'),(10103,@p1,'Next day')", Day(10), Day(11));
        DailyClientFeedBackReport r = Filtered(new DailyClientFeedBackReport(), Day(10));
        // Reads the client id of each row in the report's rlist_.
        Func<IEnumerable<uint>> rows = () => Built<IEnumerable>(r, "rlist_").Cast<object>().Select(o => Built<Client>(o, "client").Id);

        // Client 10101 has a visit on the 10th and 10103 a note on the 10th. Client 10104 has
        // neither and is left out.
        Assert.Equal(new uint[] { 10101, 10103 }, rows().Where(id => id > 10100 && id < 10200));
        Assert.NotEmpty(Pages(r));
        // one client: a row every day of the range
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(r.PreloadData(conn, Day(9), Day(11), 10104));
        // The 9th to the 11th gives three rows, all of client 10104, although it has no visits or
        // notes.
        Assert.Equal(new uint[] { 10104, 10104, 10104 }, rows());
        Assert.Single(Pages(r));
    }

    [Fact]
    public void DailyFeedbackShowsTheReasonOfACancelledVisitOnTheFirstLookup()
    {
        SeedMonth();
        // Only two cancel reasons exist, and 71 is Hospital.
        Db.Exec("delete from cancel_reasons; insert into cancel_reasons(id,code,name,mcode) values(71,'HOSP','Hospital',3),(72,'VAC','Vacation',4)");
        // The cancelled visit of the 17th gets reason 71.
        Db.Exec("update selrabex_visits set creason = 71 where client = 10101 and date = @p0", Day(17));
        // whatever an earlier test left in the lookup's cache, the report's lookup is the first
        typeof(CancelReason).GetField("idList_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        string text = ClientDocumentsTests.Print(Filtered(new DailyClientFeedBackReport(), Day(17))).Single()[0];
        Assert.Contains("Cancelled [Hospital]", text);
    }

    [Fact]
    public void ARecordTallerThanAPageIsPrintedAndPrintingGoesOn()
    {
        SeedMonth();
        SeedEmployee(10111, "Aworker");
        for (int i = 0; i < 50; i++)
            Visit("selrabex_visits", 10101, 10111, Day(10), 8, 1, 3);
        Db.Exec("insert into report_notes(client,date,text) values(10101,@p0,@p1)", Day(12), string.Join("\n", Enumerable.Repeat("A long note", 80)));
        // each report ends by itself, long before the cut
        Assert.True(Pages(Filtered(new DailyClientFeedBackReport(), Day(10))).Length < 25);
        Assert.True(Pages(Filtered(new WeekClientsReport(), Day(9))).Length < 25);
        Assert.True(Pages(Filtered(new WeekEmployeesReport(), Day(9))).Length < 25);
        Assert.Single(Pages(Filtered(new AttendanceReport(null), March, 10101)));   // and no empty page after it
    }

    [Fact]
    public void RNScheduleHasABlockAClientWithPastAndNextRNDatesByNameOrByZip()
    {
        Provider(10102, Type.RN);
        SeedEmployee(10121, "Nurse");
        SeedEmployee(10122, "Aide");
        SeedClient(10121, "Zeta", 10102, Day(1), zip: "07001");
        SeedClient(10122, "Alpha", 10102, Day(1), zip: "07009");
        // The nurse visits client 10121 on the 3rd (visited), the 20th and the 12th, and client
        // 10122 on the 14th.
        Visit("rn_visits", 10121, 10121, Day(3), 9, 2, 2);
        Visit("rn_visits", 10121, 10121, Day(20), 9, 2, 1);
        Visit("rn_visits", 10121, 10121, Day(12), 9, 2, 1);
        Visit("rn_visits", 10122, 10121, Day(14), 9, 2, 1);
        // The aide visits client 10122 on the 11th, the 13th and the 17th.
        Visit("selrabex_visits", 10122, 10122, Day(11), 8, 4, 1);
        Visit("selrabex_visits", 10122, 10122, Day(13), 8, 4, 1);
        Visit("selrabex_visits", 10122, 10122, Day(17), 8, 4, 1);   // the eighth day: not in the week
        RNScheduleReport byName = new RNScheduleReport("Client Name"), byZip = new RNScheduleReport("ZIP");
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            // Both reports load the week starting on the 10th for the nurse.
            Assert.True(byName.Load(conn, Day(10), 10121));
            Assert.True(byZip.Load(conn, Day(10), 10121));
        }

        List<List<string>> records = Built<List<List<string>>>(byName, "records");
        Assert.Equal(new[] { "Alpha, Ann", "Zeta, Ann" }, records.Select(r => r[0].Split('\n')[0]));
        // Alpha has no past RN date and its next one is the 14th.
        Assert.Equal(new[] { "", "03/14/2031" }, records[0].Skip(2));
        // Zeta's past date is the 3rd and its next the 12th. The 20th comes later and is not
        // shown.
        Assert.Equal(new[] { "03/03/2031", "03/12/2031" }, records[1].Skip(2));
        // The aide line gives name and phone, then the aide's visits inside the week, each 8 to 10
        // AM.
        Assert.Equal("Aide, Eve, 555-0199\n03/11/2031 8:00 AM - 10:00 AM\n03/13/2031 8:00 AM - 10:00 AM", records[0][1]);
        // Sorted by ZIP, Zeta at 07001 comes before Alpha at 07009.
        Assert.Equal(new[] { "Zeta, Ann", "Alpha, Ann" }, Built<List<List<string>>>(byZip, "records").Select(r => r[0].Split('\n')[0]));
        byName.Create();
        // After Create there is one page, and the nurse heads its table.
        Assert.Equal("Nurse, Eve", Text((Table)byName.Pages.Single().Table.GetItem(0, 0), 0, 0));
        Assert.Equal("Alpha, Ann", Text((Table)byName.Pages[0].Table.GetItem(0, 1), 0, 1).Split('\n')[0]);
    }
}
