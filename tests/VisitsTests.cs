/*
 * Tests WeekAttendance, ClientsAttendance and the RN planning code against the database. Each test
 * seeds with the helpers below, then loads a week or period and checks what was read, generated or
 * refused. SeedClient and SeedEmployee clear every row their id owns before inserting, so reruns
 * start from the same state. Visit writes to any of the three visit tables and returns the new id.
 * As the expected intervals show, 8 MEDICAID15 units span two hours, 4 MEDIACID_UNIT units span
 * two hours, and HOLIDAY lengths count hours.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SELRABEX;
using Xunit;
using Step = Common.StepType.Type;

// clients 5101-5199 and employees 5101-5199 are this file's; each test seeds its own ids
public class VisitsTests
{
    static void SeedClient(uint id, string medicaid, DateTime enrolled, DateTime? discharged, uint program, uint units, Step unit, int? remote = null)
    {
        // Dependent rows are deleted before the clients row. The enrolment and the program both
        // start on the enrolled date, with the program's weekly units in the given step.
        foreach (string t in new[] { "client_enrollments", "client_programs", "rn_visits", "selrabex_visits", "visits_custom" })
            Db.Exec("delete from " + t + " where client = @p0", id);
        Db.Exec("delete from clients where id = @p0", id);
        // remote becomes RemoteId, the value pcs_adh_info rows carry as remote_client in the first
        // test.
        Db.Exec("insert into clients(id,LastName,FirstName,Medicaid,RemoteId) values(@p0,@p1,'Ann',@p2,@p3)", id, "Client" + id, medicaid, remote);
        Db.Exec("insert into client_enrollments(client,enrolled,discharged) values(@p0,@p1,@p2)", id, enrolled, discharged);
        Db.Exec("insert into client_programs(client,date,program,units,unit) values(@p0,@p1,@p2,@p3,@p4)", id, enrolled, program, units, (int)unit);
    }

    static void SeedEmployee(uint id)
    {
        foreach (string t in new[] { "rn_visits", "selrabex_visits", "emp_visits" })
            Db.Exec("delete from " + t + " where employee = @p0", id);
        Db.Exec("delete from employees where id = @p0", id);
        Db.Exec("insert into employees(id,LastName,FirstName) values(@p0,@p1,'Eve')", id, "Worker" + id);
    }

    static void Provider(uint id, TELBELIA.DomainModel.Billing.MedicaidProviderType type)
    {
        // The tests pass this id to SeedClient as the client's program.
        Db.Exec("delete from medicaid_providers where id = @p0", id);
        Db.Exec("insert into medicaid_providers(id,type,name) values(@p0,@p1,'PCS program')", id, (int)type);
    }

    // a visit of the table (rn_visits, selrabex_visits, emp_visits) starting at the hour; gives its id
    static uint Visit(string table, uint client, uint employee, DateTime date, int hour, Step step, int len, int status, int adm = 0)
    {
        // emp_visits has no client column, so it gets six values; client is still passed as @p6
        // and goes unused there.
        string cols = table == "emp_visits" ? "employee,date,start,step,len,status" : "employee,date,start,step,len,status,client";
        string vals = table == "emp_visits" ? "@p0,@p1,@p2,@p3,@p4,@p5" : "@p0,@p1,@p2,@p3,@p4,@p5,@p6";
        // Employee 0 is stored as NULL. The start is a time of day carried on 1 January of year 1.
        Db.Exec("insert into " + table + "(" + cols + ") values(" + vals + ")", employee == 0 ? null : (object)employee, date,
            new DateTime(1, 1, 1, hour, 0, 0), (int)step, len, status, client);
        // The largest id is taken as this insert's id, which holds because the tests run one at a
        // time.
        uint id = Convert.ToUInt32(Db.Scalar("select max(id) from " + table));
        // adm is always written to rn_visits, so only RN visits pass it.
        if (adm > 0)
            Db.Exec("update rn_visits set adm = @p0 where id = @p1", adm, id);
        return id;
    }

    static WeekAttendance Week(DateTime day, uint client, uint employee)
    {
        WeekAttendance wa = new WeekAttendance { ClientId = client, EmployeeId = employee };
        // SetDate takes any day of the week, and the loaded week is the one that contains it, as
        // the Sunday-plus-three call below shows.
        wa.SetDate(day);
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(wa.Load(conn));
        return wa;
    }

    [Fact]
    public void WeekAttendanceLoadsTheWeekOfAClientAndOfAnEmployee()
    {
        // 2 March 2031 is a Sunday. Visits on days 1 and 2 fall in this week and day 7 in the
        // next, giving two SELRABEX visits.
        DateTime sun = new DateTime(2031, 3, 2);
        Provider(5101, TELBELIA.DomainModel.Billing.MedicaidProviderType.PCS_MMIS);
        SeedClient(5101, "MA5101", new DateTime(2030, 1, 1), null, 5101, 20, Step.MEDICAID15, 9101);
        SeedEmployee(5101);
        Db.Exec("delete from client_billing_info where medicaid = 'MA5101'");
        Db.Exec("insert into client_billing_info(medicaid,provider_type,date,unit_type) values('MA5101',@p0,'2030-01-01',@p1)",
            (int)TELBELIA.DomainModel.Billing.MedicaidProviderType.PCS_MMIS, (int)KDC.DomainModel.Cloud.Common.PCSUnitType.DAY);
        Visit("selrabex_visits", 5101, 5101, sun.AddDays(1), 9, Step.MEDICAID15, 8, 1);
        uint unitDay = Visit("selrabex_visits", 5101, 5101, sun.AddDays(2), 9, Step.MEDIACID_UNIT, 4, 1);
        Visit("selrabex_visits", 5101, 5101, sun.AddDays(7), 9, Step.MEDICAID15, 8, 1);
        uint rn = Visit("rn_visits", 5101, 5101, sun.AddDays(3), 14, Step.HOLIDAY, 1, 1);
        Db.Exec("delete from secured_docs where name = 'plan5101.pdf'");
        Db.Exec("insert into secured_docs(rnvisit,name) values(@p0,'plan5101.pdf')", rn);
        Visit("emp_visits", 0, 5101, sun.AddDays(4), 8, Step.HOLIDAY, 2, 1);
        Db.Exec("delete from pcs_adh_info where remote_client = 9101");
        // Of the two ADH dates, only Sunday plus 5 lies in the week, hence one entry.
        Db.Exec("insert into pcs_adh_info(remote_client,date) values(9101,@p0),(9101,@p1)", sun.AddDays(5), sun.AddDays(9));
        Db.Exec("delete from employee_notes where weekdate = @p0", sun);
        // The note with no employee is the shared Note, and the one for 5101 is that employee's
        // PersonalNote.
        Db.Exec("insert into employee_notes(weekdate,employee,text) values(@p0,null,'all'),(@p0,5101,'mine')", sun);

        WeekAttendance byClient = Week(sun.AddDays(3), 5101, 0);
        Assert.Equal(2, byClient.SELRABEXVisits.Count);
        // a DAY-billed client may not be planned in MEDIACID_UNIT steps
        Assert.Equal(new[] { unitDay }, byClient.SELRABEXVisits.Where(v => v.InvalidUnitType).Select(v => v.Id).ToArray());
        Assert.Equal("plan5101.pdf", byClient.RNVisits.Single().Docs.Single().getString("name"));
        Assert.Single(byClient.ADHInfo);
        Assert.Equal("all", byClient.Note);

        WeekAttendance byEmployee = Week(sun, 0, 5101);
        // The employee sees two SELRABEX visits, one RN visit and one office visit. The office
        // shift of 2 hours from 8 reads 8 to 10.
        Assert.Equal(4, byEmployee.Visits.Length);
        Assert.Equal("8:00 AM - 10:00 AM", byEmployee.EMPVisits.Single().Shift.IntervalInfo);
        Assert.Equal("mine", byEmployee.PersonalNote);
    }

    [Fact]
    public void GenerateSELRABEXCopiesTheScheduleWeekButTheCustomisedDays()
    {
        DateTime sun = new DateTime(2031, 4, 13);
        Provider(5111, TELBELIA.DomainModel.Billing.MedicaidProviderType.PCS_FFS);
        SeedClient(5111, "MA5111", new DateTime(2030, 1, 1), null, 5111, 20, Step.MEDICAID15);
        SeedEmployee(5111);
        Db.Exec("delete from client_billing_info where medicaid = 'MA5111'");
        Db.Exec("insert into client_billing_info(medicaid,provider_type,date,unit_type) values('MA5111',@p0,'2030-01-01',@p1)",
            (int)TELBELIA.DomainModel.Billing.MedicaidProviderType.PCS_FFS, (int)KDC.DomainModel.Cloud.Common.PCSUnitType.U1);
        // The previous week's Monday, Wednesday and Friday visits form the schedule. Friday of the
        // new week is marked custom, so it is not copied.
        Visit("selrabex_visits", 5111, 5111, sun.AddDays(-6), 9, Step.MEDIACID_UNIT, 6, 2);
        Visit("selrabex_visits", 5111, 5111, sun.AddDays(-4), 13, Step.MEDICAID15, 8, 2);
        Visit("selrabex_visits", 5111, 5111, sun.AddDays(-2), 9, Step.MEDICAID15, 8, 2);
        Db.Exec("insert into visits_custom(client,date,userId) values(5111,@p0,1)", sun.AddDays(5));

        WeekAttendance wa = Week(sun, 5111, 0);
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(wa.GenerateSELRABEX(conn));

        var made = wa.SELRABEXVisits.OrderBy(v => v.Date).ToList();
        // Only Monday and Wednesday are made, unsaved (Id 0) and Planned.
        Assert.Equal(new[] { sun.AddDays(1), sun.AddDays(3) }, made.Select(v => v.Date).ToArray());
        Assert.All(made, v => Assert.Equal(SELRABEXVisit.Statuses.Planned, v.Status));
        Assert.All(made, v => Assert.Equal(0u, v.Id));
        // U1 billing turns 6 half-hour units into 12 quarter hours
        Assert.Equal(new uint[] { 4, 12 }, new[] { made[0].Step, made[0].Units });
        // The Wednesday visit keeps its 1 PM start and 8 quarter hours, giving 1 PM to 3 PM.
        Assert.Equal("1:00 PM - 3:00 PM", made[1].Shift.IntervalInfo);
    }

    [Fact]
    public void GenerateRNProposesTheNextVisitInsideTheWeek()
    {
        DateTime sun = new DateTime(2031, 5, 4);
        SeedClient(5121, "MA5121", new DateTime(2030, 1, 1), null, 0, 40, Step.MEDICAID15);
        SeedEmployee(5121);
        // The last RN visit falls 58 days before Sunday. Adding 60 days lands on Tuesday, inside
        // the week, so it is proposed for that day.
        Visit("rn_visits", 5121, 5121, sun.AddDays(2 - 120), 10, Step.HOLIDAY, 1, 2);
        Visit("rn_visits", 5121, 5121, sun.AddDays(2 - 60), 10, Step.HOLIDAY, 1, 2);

        WeekAttendance wa = new WeekAttendance { ClientId = 5121 };
        wa.SetDate(sun);
        string msg = "";
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(wa.GenerateRN(conn, ref msg));
        // 40 quarter hours a week are 10 hours: a visit every 60 days
        Assert.Equal("RN Visit: (every 60 days ) was 58 days before (" + DTime.ToMMddyyyy(sun.AddDays(-58), "/") + ")", msg);
        RNVisit proposed = wa.RNVisits.Single();
        Assert.Equal(sun.AddDays(2), proposed.Date);
        Assert.Equal(0u, proposed.Id);
        Assert.Equal(RNVisit.SubTypes.None, proposed.SubType);
    }

    [Fact]
    public void CheckVisitRejectsBadIntervalsAndBusyPeopleButNotCancelledVisits()
    {
        DateTime mon = new DateTime(2031, 6, 2);
        SeedClient(5131, "MA5131", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDIACID_UNIT);
        SeedClient(5132, "MA5132", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDIACID_UNIT);
        SeedEmployee(5131);
        SeedEmployee(5132);
        SeedEmployee(5133);
        // Client 5131 is busy 9 to 11 with employee 5131, and its 15 to 17 visit with 5133 has
        // status 4. Employee 5132 has office work from 13 to 15.
        Visit("selrabex_visits", 5131, 5131, mon, 9, Step.MEDIACID_UNIT, 4, 1);
        Visit("selrabex_visits", 5131, 5133, mon, 15, Step.MEDIACID_UNIT, 4, 4);
        Visit("emp_visits", 0, 5132, mon, 13, Step.HOLIDAY, 2, 1);
        WeekAttendance wa = Week(mon, 5131, 0);

        Func<uint, uint, int, int, string> check = (client, employee, hour, status) =>
        {
            SELRABEXVisit v = new SELRABEXVisit(mon, client, employee) { Status = (SELRABEXVisit.Statuses)status };
            v.Shift = new Shift(Step.MEDIACID_UNIT, new TimeSpan(hour, 0, 0), 4);
            string err = "";
            return wa.CheckVisit(v, ref err) ? "ok" : err;
        };
        // Each check builds a two-hour MEDIACID_UNIT visit. A 23:00 start is expected to fail as
        // an interval.
        Assert.Equal("Incorrect time interval", check(5132, 5133, 23, 1));
        // A 10 to 12 visit clashes with the client's 9 to 11 visit. For client 5132 it clashes
        // through employee 5131 instead, and 14 to 16 meets 5132's office hours.
        Assert.StartsWith("Client Client5131, Ann already busy in interval 10:00 AM - 12:00 PM", check(5131, 5133, 10, 1));
        Assert.EndsWith("with client Ann", check(5132, 5131, 10, 1));
        Assert.EndsWith("for office work", check(5132, 5132, 14, 1));
        // 16 to 18 overlaps only the status 4 visit, which is ignored. A new visit of status 4
        // passes although it overlaps.
        Assert.Equal("ok", check(5131, 5133, 16, 1));
        Assert.Equal("ok", check(5131, 5131, 10, 4));

        RNVisit rn = new RNVisit(mon, 5132, 5132, RNVisit.SubTypes.None) { Status = RNVisit.Statuses.Planned };
        // The RN visit runs 12 to 14 and meets the 13 to 15 office work too.
        rn.Shift = new Common.Shift(Step.HOLIDAY, new TimeSpan(12, 0, 0), 2);
        string rnErr = "";
        Assert.False(wa.CheckVisit(rn, ref rnErr));
        Assert.EndsWith("for office work", rnErr);
        // with a status but no shift the visit is invalid
        rn.Shift = null;
        Assert.True(rn.IsInvalid);
    }

    [Fact]
    public void ChangeNoteReplacesTheSharedAndThePersonalNote()
    {
        DateTime sun = new DateTime(2031, 7, 6);
        Db.Exec("delete from employee_notes where weekdate = @p0", sun);
        WeekAttendance wa = new WeekAttendance { EmployeeId = 5141 };
        wa.SetDate(sun.AddDays(3));
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            Assert.True(wa.ChangeNote("old", 0, conn));
            // The shared note is replaced rather than added, so "old" leaves no row behind.
            Assert.True(wa.ChangeNote("for all", 0, conn));
            Assert.True(wa.ChangeNote("for me", 5141, conn));
            // Only the week's own employee may set a personal note. A week without a date and
            // employee is refused.
            Assert.False(wa.ChangeNote("not mine", 5142, conn));
            Assert.False(new WeekAttendance().ChangeNote("nobody", 0, conn));
        }
        Assert.Equal("for all", wa.Note);
        Assert.Equal("for me", wa.PersonalNote);
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar("select count(*) from employee_notes where weekdate = @p0", sun)));
        Assert.Equal("for all", Db.Scalar("select text from employee_notes where weekdate = @p0 and employee is null", sun));
    }

    [Fact]
    public void PlanInfoGivesTheIntervalsAndProjectsTheMissingVisits()
    {
        DateTime d = new DateTime(2031, 1, 6);
        SeedClient(5151, "MA5151", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDICAID15);
        SeedClient(5152, "MA5152", new DateTime(2030, 1, 1), d.AddDays(100), 0, 28, Step.MEDICAID15);
        SeedEmployee(5151);
        Visit("rn_visits", 5151, 5151, d, 10, Step.HOLIDAY, 1, 2);
        Visit("rn_visits", 5152, 5151, d, 11, Step.HOLIDAY, 1, 2);
        Visit("rn_visits", 5152, 5151, d.AddDays(63), 11, Step.HOLIDAY, 1, 2);

        List<RNVisit.RNPlanInfo> infos;
        using (IDbConnection conn = DBUtils.OpenConnection)
            infos = RNVisit.RNPlanInfo.LoadPlanInfoList(conn, d, d, new List<int> { 5151, 5152 }).OrderBy(i => i.Visit.ClientId).ThenBy(i => i.Visit.Date).ToList();
        // 5 hours a week: every 90 days; 7 hours: every 60
        Assert.Equal(new[] { 90, 60, 60 }, infos.Select(i => i.Interval).ToArray());
        // 5151 is due at d+90 with no later visit. 5152's first visit is due at d+60, and its d+63
        // visit would be due at d+123, after the discharge on d+100.
        Assert.Equal(new DateTime?[] { d.AddDays(90), d.AddDays(60), null }, infos.Select(i => i.Missing).ToArray());
        RNVisit missing = infos[0].MissingVisit;
        // The projected visit is unsaved, has no status, and keeps the last visit's employee.
        Assert.Equal(new object[] { 0u, RNVisit.Statuses.None, d.AddDays(90), 5151u }, new object[] { missing.Id, missing.Status, missing.Date, missing.EmployeeId });
        // the second client is discharged before its next projected visit
        Assert.Null(infos[2].MissingVisit);
    }

    [Fact]
    public void MissingVisitsDialogSavesTheTickedRowsAsPlanned()
    {
        DateTime month = new DateTime(2031, 9, 1);
        SeedClient(5161, "MA5161", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDICAID15);
        SeedClient(5162, "MA5162", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDICAID15);
        SeedClient(5163, "MA5163", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDICAID15);
        SeedEmployee(5161);
        // With 90-day intervals, 5161 is due 10 days into the month and 5162 15 days in. 5163,
        // last seen 200 days before, is not expected in the list. Only 5161's last visit carries
        // adm 1.
        Visit("rn_visits", 5161, 5161, month.AddDays(-80), 10, Step.HOLIDAY, 1, 2, 1);
        Visit("rn_visits", 5162, 5161, month.AddDays(-75), 11, Step.HOLIDAY, 1, 2);
        Visit("rn_visits", 5163, 5161, month.AddDays(-200), 11, Step.HOLIDAY, 1, 2);

        List<Client> clients = new[] { 5161u, 5162u, 5163u }.Select(id => Client.Get(id, true)).ToList();
        var missing = MainWindow.MissingRNVisits(month, clients);
        Assert.Equal(new uint[] { 5161, 5162 }, missing.Keys.OrderBy(k => k).ToArray());
        using (RNMissingVisitsForm form = new RNMissingVisitsForm(month, missing, clients))
        {
            form.Show();
            DataGridView grid = Controls(form).OfType<DataGridView>().Single();
            Assert.Equal(new[] { "Client5161, Ann", "Client5162, Ann" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray());
            Assert.Equal("ADM", grid.Rows[0].Cells[2].Value);
            // Unticking the second row leaves only 5161 to save on Confirm.
            grid.Rows[1].Cells[0].Value = false;
            Controls(form).OfType<Button>().Single(b => b.Text == "Confirm").PerformClick();
            Assert.Equal(new uint[] { 5161 }, form.AffectedClientIds.ToArray());
        }
        // 5161's visit is saved with status 1 on its due day, with adm 1 carried over; nothing is
        // written for 5162.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar("select count(*) from rn_visits where client = 5161 and status = 1 and date = @p0 and adm = 1", month.AddDays(10))));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("select count(*) from rn_visits where client = 5162 and date >= @p0", month)));
    }

    /// <summary>
    /// Walks every nested control depth-first, parent before children, so controls inside
    /// containers are found by type.
    /// </summary>
    static IEnumerable<Control> Controls(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            yield return c;
            foreach (Control d in Controls(c))
                yield return d;
        }
    }

    [Fact]
    public void ClientsAttendanceLoadsTheVisitsOfThePeriod()
    {
        DateTime d = new DateTime(2031, 10, 6);
        SeedClient(5171, "MA5171", new DateTime(2030, 1, 1), null, 0, 20, Step.MEDICAID15);
        SeedEmployee(5171);
        Visit("selrabex_visits", 5171, 5171, d, 9, Step.MEDICAID15, 8, 2);
        Visit("selrabex_visits", 5171, 5171, d.AddDays(8), 9, Step.MEDICAID15, 8, 2);
        Visit("rn_visits", 5171, 5171, d.AddDays(1), 9, Step.HOLIDAY, 1, 2);
        Visit("emp_visits", 0, 5171, d.AddDays(2), 9, Step.HOLIDAY, 3, 1);

        // The period runs from d to d+6, so the d+8 visit lies outside it.
        SELRABEXLib.ClientsAttendance ca = new SELRABEXLib.ClientsAttendance(d, d.AddDays(6));
        using (IDbConnection conn = DBUtils.OpenConnection)
            Assert.True(ca.Load(conn));
        Assert.Single(ca.SELRABEX.GetVisits(5171, true));
        Assert.Single(ca.SELRABEX.Get(5171, d, false));
        Assert.Single(ca.RN.Get(5171, d.AddDays(1), true));
        // The office visit of 3 hours from 9 is looked up by employee and day.
        Assert.Equal("9:00 AM - 12:00 PM", ca.EMP.Get(5171, d.AddDays(2)).Single().Shift.IntervalInfo);
    }
}
