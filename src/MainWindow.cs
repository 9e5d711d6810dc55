using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataModel;
using SELRABEX.UI;

/// <summary>
/// The main window: one menu from which each report and form of the program is started.
/// </summary>
public class MainWindow : Form
{
    public MainWindow()
    {
        Text = "Home Care";
        Width = 800;
        Height = 600;
        menu_ = new MenuStrip();
        ToolStripMenuItem file = new ToolStripMenuItem("&File");
        Command(file, "E&xit", () => Close());
        menu_.Items.Add(file);
        ToolStripMenuItem employees = new ToolStripMenuItem("&Employees");
        Command(employees, "&Employee...", () => OpenEmployee());
        menu_.Items.Add(employees);
        // every report of the program, run through the report dialog
        ToolStripMenuItem reports = new ToolStripMenuItem("&Reports");
        foreach (Type t in typeof(PrintReport).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(PrintReport)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).OrderBy(t => t.Name))
            Command(reports, t.Name, () => ReportDialog.Run(this, (PrintReport)Activator.CreateInstance(t)));
        foreach (Type t in typeof(PrintReport).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Common.Report.Tool3.Document)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).OrderBy(t => t.Name))
            Command(reports, t.Name, () => ReportDialog.Run(this, (Common.Report.Tool3.Document)Activator.CreateInstance(t)));
        // the birthday list in its two sorts
        foreach (bool byDate in new[] { true, false })
            Command(reports, new Reports.ClientsBirthdays(byDate).Name, () => ReportDialog.Run(this, new Reports.ClientsBirthdays(byDate)));
        // the reports made for one client
        Command(reports, "ClientInformation", () => ReportDialog.Run(this, "Client Information", (c, d) => new Reports.ClientInformation(c, d)));
        Command(reports, "ClientEmergencyInformation", () => ReportDialog.Run(this, "Client Emergency Information", (c, d) => new Reports.ClientEmergencyInformation(c, d)));
        Command(reports, "CCPReport", () => ReportDialog.Run(this, "Client Care Plan",
            (c, d) => c.Profile.FirstActiveOnDate(d, typeof(Client.CCP)) is Client.CCP p ? new Reports.CCPReport(p) : null));
        Command(reports, "SVVisitReport", () => ReportDialog.RunSVVisit(this));
        // reports made with an input: the monthly attendance loads its own notes; the week of an employee and the RN schedule are asked for
        Command(reports, "AttendanceReport", () => ReportDialog.Run(this, new Reports.AttendanceReport(null)));
        Command(reports, "AttendanceReport1", () => ReportDialog.Run(this, new Reports.AttendanceReport1(null)));
        Command(reports, "WeekEmployeeReport", () => ReportDialog.RunWeekEmployee(this));
        Command(reports, "RNScheduleReport", () => ReportDialog.RunRNSchedule(this));
        menu_.Items.Add(reports);
        ToolStripMenuItem dictionaries = new ToolStripMenuItem("&Dictionaries");
        foreach (TableFormat f in TableFormat.Load())
            Command(dictionaries, f.Title, () => OpenDictionary(f));
        menu_.Items.Add(dictionaries);
        ToolStripMenuItem visits = new ToolStripMenuItem("&Visits");
        Command(visits, "&Missing RN visits...", () => PlanMissingRNVisits());
        menu_.Items.Add(visits);
        ToolStripMenuItem billing = new ToolStripMenuItem("&Billing");
        Command(billing, "&Units statistics", () => new SELRABEX.UnitsReportForm().Show(this));
        Command(billing, "&Screening...", () => Screening());
        menu_.Items.Add(billing);
        MainMenuStrip = menu_;
        Controls.Add(menu_);
    }

    // adds a command to the menu: its error is shown and the program goes on, however it was picked
    // (under Mono, Application.ThreadException does not see the errors of an item picked with the keyboard)
    private static void Command(ToolStripMenuItem menu, string text, Action command)
    {
        menu.DropDownItems.Add(text, null, (s, e) =>
        {
            try
            {
                command();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        });
    }

    // picks an employee and opens the employee form on it; prior and next go through all employees by name
    private void OpenEmployee()
    {
        Employee.List_t all = new Employee.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            Employee.LoadList(SqlMacros.QueryCommand("select * from employees", conn), all);
        all = Employee.NameOrdered(all);
        Dialog.AskItem ask = new Dialog.AskItem(all.ToArray(), "Id", "FullName");
        if (ask.ShowDialog(this) != DialogResult.OK || ask.Value == null)
            return;
        SELRABEX.UI.EmployeeForm form = new SELRABEX.UI.EmployeeForm();
        all.ForEach(x => form.AddEmployee(x.Id));
        form.Show(this);
        form.LoadEmployee(((Employee)ask.Value).Id);
    }

    // comments are edited one type at a time
    private static void OpenDictionary(TableFormat f)
    {
        DictionaryForm form = f.Name == "comments" ? new CommentsForm(f) : new DictionaryForm(f);
        if (form.RefreshDictionary())
            form.Show();
    }

    // asks for a month and lists the RN visits the active clients miss in it, to plan them
    private void PlanMissingRNVisits()
    {
        using (Utils.Dialog.AskDate ask = new Utils.Dialog.AskDate { Text = "Month" })
        {
            if (ask.ShowDialog(this) != DialogResult.OK)
                return;
            DateTime month = new DateTime(ask.Date.Value.Year, ask.Date.Value.Month, 1);
            List<Client> clients = Client.NameOrdered(Client.ActiveClients(month, month.AddMonths(1).AddDays(-1)));
            using (SELRABEX.RNMissingVisitsForm form = new SELRABEX.RNMissingVisitsForm(month, MissingRNVisits(month, clients), clients))
                form.ShowDialog(this);
        }
    }

    // the projected visit of each client that falls in the month, by client and month
    public static Dictionary<uint, Dictionary<DateTime, RNVisit>> MissingRNVisits(DateTime month, List<Client> clients)
    {
        Dictionary<uint, Dictionary<DateTime, RNVisit>> missing = new Dictionary<uint, Dictionary<DateTime, RNVisit>>();
        using (IDbConnection conn = DBUtils.OpenConnection)
            foreach (RNVisit.RNPlanInfo info in RNVisit.RNPlanInfo.LoadPlanInfoList(conn, month, month.AddMonths(1).AddDays(-1), clients.Select(c => (int)c.Id).ToList()))
                if (info.MissingVisit != null && info.Missing.Value.Year == month.Year && info.Missing.Value.Month == month.Month && !missing.ContainsKey(info.Visit.ClientId))
                    missing[info.Visit.ClientId] = new Dictionary<DateTime, RNVisit> { { month, info.MissingVisit } };
        return missing;
    }

    // the screening of a client chosen from the active ones; ScreeningForm refuses a user without the role
    private void Screening()
    {
        Dialog.AskItem ask = new Dialog.AskItem(Client.NameOrdered(Client.ActiveClients()).ToArray(), "Id", "FullName");
        Client c = ask.ShowDialog(this) == DialogResult.OK ? ask.Value as Client : null;
        if (c != null && !Ref.ScreeningForm.Open(CMN.Adapt.Open, c.FirstName, c.LastName, c.SSNReport)
            && !KDC.Persistence.Facade.Common.CommonUserService.Current.HasRole("screening"))
            MessageBox.Show(this, "Screening needs the \"screening\" role.", Text);
    }

    // the menu later parts add their commands to
    protected readonly MenuStrip menu_;
}
