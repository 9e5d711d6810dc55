/*
 * Exercises the employee form by calling its private DateFieldTable handlers through reflection
 * with hand-built event args, then checks the args' Cancel flag, the tables and the controls. Seed
 * recreates an employee and clears its credential values; Open loads one employee after filling
 * the navigation list. Handlers may open modal dialogs that block the call, so Answer starts a
 * timer before the handler runs and clicks the expected buttons from inside the dialog's message
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using KDC.DomainModel.Personal;
using KDC.Persistence.Facade.Common;
using NEW_EMP;
using SELRABEX.UI;
using Xunit;

// the employee form driven through its own handlers, on seeded employees 9101..9199 (needs an X display)
public class EmployeeFormTests
{
    // an employee row of the test's own (personal id = id + 100), with the credential kind 9301 every form shows
    private static void Seed(uint id, string last)
    {
        // insert ignore keeps the shared credential kind from failing once it exists.
        Db.Exec("insert ignore into expired_kinds(id,name) values(9301,'CPR')");
        Db.Exec("delete from employees where id = @p0", id);
        Db.Exec("delete from expired_values where employee = @p0", id);
        // personal_id is computed in SQL, so employee 9105 maps to 9205, the id the personal
        // schema rows below use.
        Db.Exec("insert into employees(id,personal_id,LastName,FirstName,SSN) values(@p0,@p0+100,@p1,'Jane','123-45-6789')", id, last);
    }

    private static EmployeeForm Open(uint id, params uint[] list)
    {
        EmployeeForm form = new EmployeeForm();
        foreach (uint e in list)
            form.AddEmployee(e);
        form.Show();
        // LoadEmployee must succeed; the list only sets up prior and next navigation.
        Assert.True(form.LoadEmployee(id));
        return form;
    }

    private static T Ctl<T>(Form form, string name) where T : Control
    {
        // Searches all descendants and throws if the name is missing or used twice.
        return (T)form.Controls.Find(name, true).Single();
    }
    private static IEnumerable<Control> All(Control parent)
    {
        // Flattens the control tree depth first, each parent before its children.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    // calls the form's handler of a DateFieldTable event
    private static void Raise(EmployeeForm form, string handler, EventArgs args)
    {
        // Handlers take sender and args; sender is passed as null.
        typeof(EmployeeForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, args });
    }

    // clicks the button of that text in each dialog the code opens, in turn (an AskDate gets the date first)
    private static Timer Answer(DateTime date, params string[] buttons)
    {
        Queue<string> answers = new Queue<string>(buttons);
        Timer t = new Timer { Interval = 100 };
        t.Tick += (s, e) =>
        {
            // Each tick takes the first modal form and does nothing until one is open and answers
            // remain.
            Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dlg == null || answers.Count == 0)
                return;
            // The date is set before any button is pressed, so it is what the code reads back from
            // the dialog.
            if (dlg is Utils.Dialog.AskDate)
                ((Utils.Dialog.AskDate)dlg).Date = new DTime(date);
            // Ampersands are stripped so a mnemonic label matches the plain text; if no such
            // button exists yet, a later tick retries.
            Button button = All(dlg).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answers.Peek());
            if (button != null)
            {
                // Dequeued only after a click, so answers are used strictly in dialog order.
                answers.Dequeue();
                button.PerformClick();
            }
        };
        t.Start();
        // Returned so the caller disposes it with using, which stops polling once the handler
        // returns.
        return t;
    }

    [Fact]
    public void LoadingAnEmployeeFillsTheFieldsFromTheLayout()
    {
        Seed(9101, "Doe");
        Db.Exec("update employees set phone1 = '555-0101' where id = 9101");
        Db.Exec("insert into expired_values(kind,employee,date,note) values(9301,9101,'2026-03-31','card')");
        using (EmployeeForm form = Open(9101))
        {
            Assert.Equal("Doe", Ctl<TextBox>(form, "txtLastName").Text);
            Assert.Equal("555-0101", Ctl<TextBox>(form, "txtPhone").Text);
            Assert.Equal("123-45-6789", Ctl<Label>(form, "lblSSN").Text);
            // Only the credential with a stored date shows a checked picker.
            DateTimePicker expires = All(form).OfType<DateTimePicker>().Single(p => p.Checked);
            Assert.Equal(new DateTime(2026, 3, 31), expires.Value.Date);
        }
    }

    [Fact]
    public void AChangedFieldIsWrittenAndARefusedOneRollsBack()
    {
        Seed(9102, "Doe");
        using (EmployeeForm form = Open(9102))
        {
            // An accepted value leaves Cancel false and is written immediately.
            var ok = new DateFieldTable.SetValueArgs("LastName", "Roe");
            Raise(form, "tbl_SetValueMember", ok);
            Assert.False(ok.Cancel);
            Assert.Equal("Roe", Db.Scalar("select LastName from employees where id = 9102"));

            // A 300-character first name is refused: the handler shows a dialog, answered OK, sets
            // Cancel and leaves the old value.
            var refused = new DateFieldTable.SetValueArgs("FirstName", new string('x', 300));
            using (Answer(DateTime.Today, "OK"))
                Raise(form, "tbl_SetValueMember", refused);
            Assert.True(refused.Cancel);
            Assert.Equal("Jane", Db.Scalar("select FirstName from employees where id = 9102"));
        }
    }

    [Fact]
    public void AnExpiringCredentialIsSavedAndClearingItsDateDeletesIt()
    {
        Seed(9103, "Doe");
        using (EmployeeForm form = Open(9103))
        {
            // The member name carries the credential kind id between exval_ and _date.
            var set = new DateFieldTable.SetDateArgs("exval_9301_date", new DTime(new DateTime(2027, 1, 31)));
            Raise(form, "tbl_SetDateMember", set);
            Assert.False(set.Cancel);
            Assert.Equal(new DateTime(2027, 1, 31), Db.Scalar("select date from expired_values where employee = 9103 and kind = 9301"));

            // A null date deletes the stored row, and Employee.Get then has no item for that kind.
            var clear = new DateFieldTable.SetDateArgs("exval_9301_date", null);
            Raise(form, "tbl_SetDateMember", clear);
            Assert.False(clear.Cancel);
            Assert.Equal(0L, Db.Scalar("select count(*) from expired_values where employee = 9103"));
            Assert.Null(Employee.Get(9103).ExpiredValues.getItem(9301));
        }
    }

    [Fact]
    public void AnIdListMemberIsStoredCommaSeparatedAndReadBack()
    {
        Seed(9104, "Doe");
        using (EmployeeForm form = Open(9104))
        {
            Raise(form, "tbl_SetIdListMember", new DateFieldTable.SetIdListArgs("cultures", new List<uint> { 3, 5 }));
            // The list is stored as ids joined by commas without spaces, and read back in the same
            // order.
            Assert.Equal("3,5", Db.Scalar("select cultures from employees where id = 9104"));
            var get = new DateFieldTable.GetIdListArgs("cultures");
            Raise(form, "tbl_GetIdListMember", get);
            Assert.Equal(new uint[] { 3, 5 }, get.Value.ToArray());
        }
    }

    [Fact]
    public void EnrollingAnApplicantRemovesTheApplicationStampsTheChangeAndRecordsTheEnrollment()
    {
        Seed(9105, "Doe");
        // The application date marks the employee as an applicant; personal id 9205 is put on
        // department 3's application list.
        Db.Exec("update employees set application = '2024-05-01' where id = 9105");
        Db.Exec("delete from personal.dep_application where employee = 9205");
        Db.Exec("delete from personal.dep_enroll where employee = 9205");
        Db.Exec("delete from personal.employees where id = 9205");
        Db.Exec("insert into personal.employees(id) values(9205)");
        Db.Exec("insert into personal.dep_application(department,employee) values(3,9205)");
        using (EmployeeForm form = Open(9105))
        {
            Assert.False(Ctl<CheckBox>(form, "chkAdminVisit").Enabled);
            // Two dialogs in turn: Yes to the confirmation, then the date prompt gets its date and
            // OK.
            using (Answer(new DateTime(2024, 6, 3), "Yes", "OK"))
                Raise(form, "tbl_ClickButtonMember", new DateFieldTable.ClickButtonArgs("application"));
            // Enrolling moves the department from the application list to an enrolment dated with
            // the prompt's answer, stamps app_changed and enables the admin visit box.
            Assert.Equal(0L, Db.Scalar("select count(*) from personal.dep_application where employee = 9205"));
            Assert.NotEqual(DBNull.Value, Db.Scalar("select app_changed from personal.employees where id = 9205"));
            Assert.Equal(new DateTime(2024, 6, 3), Db.Scalar("select date from personal.dep_enroll where employee = 9205 and department = 3"));
            Assert.True(Ctl<CheckBox>(form, "chkAdminVisit").Enabled);
            Assert.Single(Employee.Get(9105).Profile.GetItems(typeof(Employee.EnrollItem)));
        }
    }

    [Fact]
    public void PriorAndNextStepThroughTheListAndStopAtItsEnds()
    {
        Seed(9106, "Ames");
        Seed(9107, "Bell");
        // Loads the first of two listed employees: prior is disabled at the list's start, next at
        // its end.
        using (EmployeeForm form = Open(9106, 9106, 9107))
        {
            Button prior = Ctl<Button>(form, "btnPriorEmployee"), next = Ctl<Button>(form, "btnNextEmployee");
            Assert.False(prior.Enabled);
            Assert.True(next.Enabled);
            next.PerformClick();
            Assert.Equal("Bell", Ctl<TextBox>(form, "txtLastName").Text);
            Assert.True(prior.Enabled);
            Assert.False(next.Enabled);
        }
    }

    [Fact]
    public void TheChartKeepsOneItemPerTypeAndANewItemRecordsTheCurrentUser()
    {
        Seed(9108, "Doe");
        Db.Exec("insert ignore into userlist(id,name) values(1,'admin')");
        Db.Exec("delete from personal.chart_items where employee = 9208");
        // Two items share type 1; Get returns the later of them, 92082.
        Db.Exec("insert into personal.chart_items(id,employee,type) values(92081,9208,1),(92082,9208,1),(92083,9208,2)");
        PCSChartItemService chart = new PCSChartItemService(Employee.Get(9108));
        chart.ResetChart();
        // Get is called once through the interface and once on the class, so both are checked.
        Assert.Equal(92082u, ((SELRABEX.Rules.IChartItemService)chart).Get(1).Id);
        Assert.Equal(92083u, chart.Get(2).Id);
        Assert.Null(chart.Get(3));

        // A created item carries the requested type, the personal id and the current user's id.
        ChartItem made = chart.Create(3);
        Assert.Equal(3, made.TypeId);
        Assert.Equal(9208u, made.getUInt("employee"));
        Assert.Equal(CommonUserService.Current.UserId, made.getInt("user"));
    }
}
