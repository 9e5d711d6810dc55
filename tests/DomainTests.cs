/*
 * Checks domain queries for clients, employees, programs and users against rows seeded under fixed
 * ids, plus the text of an X12 270 request. Each seeding step deletes its ids before inserting, so
 * tests can rerun on the same database. ProgramManager caches its provider lists in static fields,
 * so SeedProviders clears them through reflection before any title or alias is read.
 */
using System;
using System.Linq;
using System.Reflection;
using Billing;
using EDI;
using Xunit;

public class DomainTests
{
    static void SeedClient(uint id, string last, string first, string medicaid)
    {
        // Enrolment and program rows of the id go too, so a rerun starts from a client with no
        // history.
        Db.Exec("delete from clients where id = @p0; delete from client_enrollments where client = @p0; delete from client_programs where client = @p0;" +
            "insert into clients (id, LastName, FirstName, Medicaid) values (@p0, @p1, @p2, @p3)", id, last, first, medicaid);
    }

    static void SeedProviders()
    {
        Db.Exec("delete from medicaid_providers where id between 9401 and 9403;" +
            "insert into medicaid_providers (id, type, name, alias, provider_id, city, hidden) values " +
            "(9401, 3, 'Medicaid MMIS', 'MMIS', '1234567', 'Trenton', 0), (9402, 4, 'Medicaid FFS', 'FFS', '7654321', 'Newark', 0), " +
            "(9403, 6, 'Old RN', 'ORN', '1111111', 'Camden', 1)");
        // ProgramManager keeps the providers for the process; read the seeded ones
        foreach (string f in new[] { "all_", "providers_" })
            typeof(ProgramManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void ProgramManagerTitlesAliasesAndServiceProviderIds()
    {
        SeedProviders();
        SeedClient(9411, "Program", "Paula", "PP11111P");
        Db.Exec("insert into client_enrollments (client, enrolled) values (9411, '2024-03-01');" +
            "insert into client_programs (client, date, program) values (9411, '2024-03-01', 9401)");
        Client c = Client.Get(9411, true);

        var titles = ProgramManager.GetTitles;
        // A title is alias, dash, provider id, a comma and three spaces, then name and city in
        // brackets.
        Assert.Equal("MMIS - 1234567,   [Medicaid MMIS Trenton]", titles[9401]);
        Assert.Equal("FFS - 7654321,   [Medicaid FFS Newark]", titles[9402]);
        // The third provider, seeded hidden, gets no title.
        Assert.False(titles.ContainsKey(9403));
        Assert.Equal("MMIS", ProgramManager.GetAlias(9401));
        // An unknown id gets ?? as its alias.
        Assert.Equal("??", ProgramManager.GetAlias(9499));
        Assert.Equal("MMIS_PROVIDER_ID", ProgramManager.ServiceProviderId(9401));
        Assert.Equal("FFS_PROVIDER_ID", ProgramManager.ServiceProviderId(9402));
        // Only the first two seeded providers map to a named id; the third gives an empty string.
        Assert.Equal("", ProgramManager.ServiceProviderId(9403));
        // The dated overload uses the client's program on that day: a day in the enrolment
        // resolves the first provider's id, a day before it gives an empty string.
        Assert.Equal("MMIS_PROVIDER_ID", ProgramManager.ServideProviderId(new DateTime(2024, 3, 31), c));
        Assert.Equal("", ProgramManager.ServideProviderId(new DateTime(2024, 2, 29), c));
        Assert.Equal("PCS MMIS Medicaid MMIS", c.ProgramName(new DateTime(2024, 3, 15)));
    }

    [Fact]
    public void Form270OfAClient()
    {
        SeedClient(9421, "Doe", "Jane", "AB12345C");
        Form270 f = new Form270(Client.Get(9421, true), new DateTime(2024, 3, 5));
        f.ISA.Date = new DateTime(2024, 3, 5, 9, 7, 0);
        // Split on CRLF, so each array item is one segment ending in ~.
        string[] lines = f.ToText().Split(new[] { "\r\n" }, StringSplitOptions.None);

        // ISA fields are fixed width and space padded; date and time come from the ISA.Date set
        // above.
        Assert.Equal("ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240305*0907*U*00401*000000001*0*T:~", lines[0]);
        // GS01-GS08: code, sender, receiver, date, time, group control number, agency, version
        string[] gs = lines[1].Split('*');
        // The tag plus eight elements; the two skipped by the checks below are the date and time.
        Assert.Equal(9, gs.Length);
        Assert.Equal(new[] { "GS", "HS", "SENDER", "RECEIVER" }, gs.Take(4));
        Assert.Equal(new[] { "1", "X", "004010X092A1~" }, gs.Skip(6));
        Assert.Equal("ST*270*1~", lines[2]);
        Assert.Equal("NM1***Doe*Jane****MI*AB12345C~", lines[5]);
        // SE's count of 6 covers the segments from ST through SE.
        Assert.Equal("SE*6*1~", lines[7]);
        Assert.Equal("GE*1*1~", lines[8]);
        Assert.Equal("IEA*1*000000001~", lines[9]);

        f.Login = "user";
        f.Password = "secret";
        // Login and password fill the two ISA authorisation fields, padded to ten characters
        // ("user" plus six spaces), and their qualifiers change from 00 to 03 and 01.
        Assert.StartsWith("ISA*03*user      *01*secret    *ZZ*", f.ToText());
    }

    [Fact]
    public void ClientActiveEnrolDischargeAndProgramAtTheEdges()
    {
        SeedClient(9431, "Edge", "Eddie", "EE11111E");
        // Two enrolment periods with a gap between them, and two program rows, the second inside
        // the later period.
        Db.Exec("insert into client_enrollments (client, enrolled, discharged) values (9431, '2024-01-10', '2024-02-01'), (9431, '2024-03-01', null);" +
            "insert into client_programs (client, date, program, units, unit) values (9431, '2024-01-10', 9401, 20, 4), (9431, '2024-03-15', 9402, 10, 3)");
        Client c = Client.Get(9431, true);
        DateTime d = new DateTime(2024, 1, 10);

        // The enrolled day is active and the discharge day is not: a client discharged on a day is
        // already inactive on it.
        Assert.False(c.Active(d.AddDays(-1)));
        Assert.True(c.Active(d));
        Assert.True(c.Active(new DateTime(2024, 1, 31)));
        Assert.False(c.Active(new DateTime(2024, 2, 1)));
        Assert.True(c.Active(new DateTime(2024, 3, 1)));
        // IsActive over a range is true if any day in it is active; the range ending on the
        // re-enrolment day reaches the second period, the one ending a day earlier does not.
        Assert.True(c.IsActive(new DateTime(2024, 2, 1), new DateTime(2024, 3, 1)));
        Assert.False(c.IsActive(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)));

        Assert.Null(c.EnrollDate(d.AddDays(-1)));
        Assert.Equal(d, c.EnrollDate(new DateTime(2024, 1, 31)).Date);
        Assert.Null(c.EnrollDate(new DateTime(2024, 2, 1)));
        // returnCurrentIfNull gives today instead of null when no enrolment covers the day.
        Assert.Equal(DateTime.Today, c.EnrollDate(new DateTime(2024, 2, 1), returnCurrentIfNull: true).Date);
        Assert.Null(c.DischargeDate(new DateTime(2024, 1, 31)));
        // Only the discharge day itself returns the discharge; a day inside a period, or in the
        // open period, gives null.
        Assert.Equal(new DateTime(2024, 2, 1), c.DischargeDate(new DateTime(2024, 2, 1)).Date);
        Assert.Null(c.DischargeDate(new DateTime(2024, 3, 1)));

        // A day gets the latest program row on or before it, but only while enrolled: the gap
        // gives 0, and the first program carries into the second period until the next row starts.
        Assert.Equal(0u, c.Program(d.AddDays(-1)));
        Assert.Equal(9401u, c.Program(d));
        Assert.Equal(0u, c.Program(new DateTime(2024, 2, 1)));
        Assert.Equal(9401u, c.Program(new DateTime(2024, 3, 14)));
        Assert.Equal(9402u, c.Program(new DateTime(2024, 3, 15)));
        Assert.Equal(10u, c.UnitsPerWeek(new DateTime(2024, 3, 15)));
        Assert.Equal(Common.StepType.Type.MEDICAID15, c.DefaultUnit(d));

        // Listing follows the same range rule as IsActive.
        Func<DateTime, DateTime, bool> listed = (from, to) => Client.ActiveClients(from, to).Any(x => x.Id == 9431);
        Assert.False(listed(d.AddDays(-1), d.AddDays(-1)));
        Assert.True(listed(d, d));
        Assert.False(listed(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)));
        Assert.True(listed(new DateTime(2024, 2, 1), new DateTime(2024, 3, 1)));
    }

    [Fact]
    public void NameOrderedSortsByLastThenFirstName()
    {
        Client[] clients = { new Client("Smith", "John", ""), new Client("Adams", "Zoe", ""), new Client("Smith", "Anna", "B") };
        // FullName is last name, comma, first name, then the middle part if any; the two clients
        // sharing a surname sort by first name.
        Assert.Equal(new[] { "Adams, Zoe", "Smith, Anna B", "Smith, John" }, Client.NameOrdered(clients).Select(c => c.FullName));
    }

    [Fact]
    public void EmployeesActiveOnADayInNameOrder()
    {
        Db.Exec("delete from employees where id between 9441 and 9443; delete from employee_enrollments where employee between 9441 and 9443;" +
            "insert into employees (id, LastName, FirstName) values (9441, 'Young', 'Al'), (9442, 'Brown', 'Bea'), (9443, 'Gone', 'Gil');" +
            "insert into employee_enrollments (employee, enrolled, discharged) values (9441, '2024-01-01', null), (9442, '2024-05-01', null), (9443, '2024-01-01', '2024-05-01')");
        // Filtering to the seeded ids ignores other employees; the one enrolled on that day is
        // listed, the one discharged on it is not.
        var active = Employee.NameOrdered(Employee.ActiveEmployees(new DateTime(2024, 5, 1))).Where(e => e.Id >= 9441 && e.Id <= 9443);
        Assert.Equal(new[] { "Brown, Bea", "Young, Al" }, active.Select(e => e.FullName));
    }

    [Fact]
    public void AddressesPhonesCaseManagerAndCurrentUser()
    {
        SeedClient(9451, "Home", "Hal", "HH11111H");
        Db.Exec("delete from client_addresses where client = 9451; delete from case_managers where id = 9451;" +
            "insert into client_addresses (client, kind, address, room, city, state, zip, county) values (9451, 'legal', '1 Elm St', 'Apt 2', 'Newark', 'NJ', '07102', 'Essex');" +
            "insert into case_managers (id, name) values (9451, 'Carla Case'); update clients set phone2 = '555-0102' where id = 9451");
        Client c = Client.Get(9451, true);
        // Street and room are joined by a space, then city, then state and zip.
        Assert.Equal("1 Elm St Apt 2, Newark, NJ 07102", c.FullRealAddress);
        Assert.Equal("Newark", c.LegalCity);
        Assert.Equal("555-0102", TELBELIA.Persistence.Facade.Common.Services.ClientAddressService.GetPhonesString(c));
        // The lookup reads the link at call time: null before the update, the name after it,
        // without reloading the client.
        Assert.Null(KDC.Persistence.Facade.Common.Services.CaseManagerService.GetName(c));
        Db.Exec("update clients set CaseManager = 9451 where id = 9451");
        Assert.Equal("Carla Case", KDC.Persistence.Facade.Common.Services.CaseManagerService.GetName(c));

        // The assertions expect the test run's user to be admin, with the screening role and
        // without billing.
        var user = TELBELIA.Persistence.Facade.Common.CommonUserService.Current;
        Assert.Equal("admin", user.Name);
        Assert.True(user.HasRole("screening"));
        Assert.False(user.HasRole("billing"));
        Assert.Equal("admin", KDC.Persistence.Facade.Common.CommonUserService.GetUserName(user.UserId));
    }
}
