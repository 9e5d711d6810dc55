using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Runs a report: holds the filter's controls (day, month, from/to, doctor, location, programs,
/// clients), loads the report's data and shows its pages in a preview, or exports it.
/// </summary>
public class ReportDialog : Form
{
    public ReportDialog(PrintReport report) : this(report.Name, report.Filter)
    {
    }

    private ReportDialog(string name, SELRABEX.ReportFilter f)
    {
        Text = name;
        Width = 460;
        Height = 560;
        DateTimePicker month = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "MMMM yyyy" };
        f.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Month, Add("Month", month));
        f.SetTimeDepend(SELRABEX.ReportFilter.TimeDepend.Day, Add("Day", new DateTimePicker()));
        f.SetTimeDepend(Add("From", new DateTimePicker { Value = DateTime.Today.AddMonths(-1) }), Add("To", new DateTimePicker()));
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            f.SetDoctorDepend(Add("Doctor", Lookup("doctors", conn)));
            f.SetLocationDepend(Add("Location", Lookup("locations", conn)));
        }
        CheckedListBox programs = Add("Programs", new CheckedListBox { Height = 90, CheckOnClick = true, DisplayMember = "Name" });
        programs.Items.AddRange(Billing.MedicaidProvider.All.ToArray());
        f.SetProgramsDepend(programs);
        ListBox clients = Add("Clients", new ListBox { Height = 90, DisplayMember = "FullName" });
        f.SetClientDepend(clients);
        choose_ = Add("", new Button { Text = "Choose clients..." });
        choose_.Click += (s, e) =>
        {
            var active = Client.NameOrdered(Client.ActiveClients(DateTime.Today)).ToDictionary(c => c.FullName + " #" + c.Id);
            Utils.Dialog.AskItemList ask = new Utils.Dialog.AskItemList(active.Keys.ToArray());
            if (ask.ShowDialog(this) == DialogResult.OK)
            {
                clients.Items.Clear();
                clients.Items.AddRange(ask.Values.Select(v => (object)active[(string)v]).ToArray());
            }
        };
        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
        buttons.Controls.AddRange(new Control[] { cancel, ok });
        Controls.Add(layout_);
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
    }

    /// <summary>
    /// Asks for the filter; on OK loads the data and shows the pages (or exports).
    /// </summary>
    public static void Run(IWin32Window owner, PrintReport report)
    {
        using (ReportDialog dlg = new ReportDialog(report))
        {
            if (dlg.ShowDialog(owner) != DialogResult.OK)
                return;
        }
        Preview(owner, report);
    }

    /// <summary>
    /// Runs a report made for one client on a day: the first client of the dialog's list and its
    /// day; make gives null when there is nothing to print for them.
    /// </summary>
    public static void Run(IWin32Window owner, string name, Func<Client, DateTime, PrintReport> make)
    {
        SELRABEX.ReportFilter f = new SELRABEX.ReportFilter();
        using (ReportDialog dlg = new ReportDialog(name, f))
        {
            if (dlg.ShowDialog(owner) != DialogResult.OK || f.SelectedClients.Count == 0)
                return;
        }
        PrintReport report = make(f.SelectedClients[0], f.Day.Date);
        if (report == null)
            MessageBox.Show(owner, "Nothing to print for " + f.SelectedClients[0].FullName + " on that day.", name);
        else
            Preview(owner, report);
    }

    private static void Preview(IWin32Window owner, PrintReport report)
    {
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            if (!report.PreloadData(conn))
            {
                MessageBox.Show(owner, "The report's data could not be loaded.", report.Name);
                return;
            }
        }
        if (report.ExternalExport)
            report.Export();
        else
            ShowPages(owner, report.Document);
    }

    // shows the document's pages in the preview; Mono's preview ignores Landscape and draws the sheet
    // as the paper size is, so a landscape document is shown upright on its paper turned
    private static void ShowPages(IWin32Window owner, PrintDocument doc)
    {
        PageSettings s = doc.DefaultPageSettings;
        if (s.Landscape)
        {
            s.PaperSize = new PaperSize(s.PaperSize.PaperName, s.PaperSize.Height, s.PaperSize.Width);
            s.Landscape = false;
        }
        using (PrintPreviewDialog preview = new PrintPreviewDialog { Document = doc, Width = 900, Height = 700 })
            preview.ShowDialog(owner);
    }

    /// <summary>
    /// Prints one supervisory visit: the visits of the clients chosen in the dialog are listed, the
    /// one picked is printed with SVVisitReport.
    /// </summary>
    public static void RunSVVisit(IWin32Window owner)
    {
        SELRABEX.ReportFilter f = new SELRABEX.ReportFilter();
        List<SELRABEX.SVVisit> all = new List<SELRABEX.SVVisit>();
        SELRABEX.SVVisit visit;
        using (ReportDialog dlg = new ReportDialog("Supervisory visit", f))
        {
            ComboBox visits = dlg.Add("Supervisory visit", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Left });
            // filled once the clients are chosen (under Mono a list filled as it drops down shows empty the first time)
            dlg.choose_.Click += (s, e) =>
            {
                visits.Items.Clear();
                all.Clear();
                using (IDbConnection conn = DBUtils.OpenConnection)
                    foreach (Client c in f.SelectedClients)
                        if (SELRABEX.SVVisit.Load(conn, c) && c.Storage.ContainsKey(typeof(SELRABEX.SVVisit)))
                            foreach (SELRABEX.SVVisit v in c.Storage[typeof(SELRABEX.SVVisit)])
                            {
                                all.Add(v);
                                visits.Items.Add(c.FullName + "   " + DTime.ToMMddyyyy(v.Date, "/"));
                            }
            };
            if (dlg.ShowDialog(owner) != DialogResult.OK || visits.SelectedIndex < 0)
                return;
            visit = all[visits.SelectedIndex];
        }
        ShowPages(owner, SVVisitReport(visit).Document);
    }

    /// <summary>
    /// The report of a stored visit: its fields loaded, its Last Visit the date of the client's
    /// visit before it (its own date for the client's first).
    /// </summary>
    public static SELRABEX.Reports.SVVisitReport SVVisitReport(SELRABEX.SVVisit visit)
    {
        Client client = Client.Get(visit.ClientId);
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            visit.LoadFields(conn, true);
            SELRABEX.SVVisit.Load(conn, client);
        }
        if (visit.get("dateSV") == null)
            visit.set("dateSV", new DTime(client.Storage[typeof(SELRABEX.SVVisit)].Cast<SELRABEX.SVVisit>().Select(v => v.Date).Where(d => d < visit.Date).DefaultIfEmpty(visit.Date).Max()));
        return new SELRABEX.Reports.SVVisitReport(client, visit);
    }

    /// <summary>
    /// The week of one employee: the employee is asked with the filter; the week of the filter's
    /// day is loaded for them and printed.
    /// </summary>
    public static void RunWeekEmployee(IWin32Window owner)
    {
        SELRABEX.ReportFilter f = new SELRABEX.ReportFilter();
        WeekAttendance week = new WeekAttendance();
        using (ReportDialog dlg = new ReportDialog("Week of an employee", f))
        {
            ComboBox employee = dlg.Add("Employee", Employees());
            if (dlg.ShowDialog(owner) != DialogResult.OK || employee.SelectedItem == null)
                return;
            week.EmployeeId = ((Employee)employee.SelectedItem).Id;
        }
        week.SetDate(f.Day.Date);
        using (IDbConnection conn = DBUtils.OpenConnection)
            if (!week.Load(conn))
            {
                MessageBox.Show(owner, "The week could not be loaded.", "Week of an employee");
                return;
            }
        // in rows of an hour, wide enough for its visits, as the week is shown
        week.AdjustRange(Common.StepType.Type.HOLIDAY);
        Preview(owner, new Reports.WeekEmployeeReport(week));
    }

    /// <summary>
    /// The RN schedule: the RN and the order (client name or ZIP) are asked with the filter; the
    /// schedule from the filter's day is loaded and its pages shown.
    /// </summary>
    public static void RunRNSchedule(IWin32Window owner)
    {
        SELRABEX.ReportFilter f = new SELRABEX.ReportFilter();
        Reports.RNScheduleReport doc;
        using (ReportDialog dlg = new ReportDialog("RN Schedule Report", f))
        {
            ComboBox rn = dlg.Add("RN", Employees());
            ComboBox sort = dlg.Add("Sort", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            sort.Items.AddRange(new object[] { "Client Name", "ZIP" });
            sort.SelectedIndex = 0;
            if (dlg.ShowDialog(owner) != DialogResult.OK || rn.SelectedItem == null)
                return;
            doc = new Reports.RNScheduleReport((string)sort.SelectedItem);
            using (IDbConnection conn = DBUtils.OpenConnection)
                if (!doc.Load(conn, f.Day.Date, ((Employee)rn.SelectedItem).Id))
                {
                    MessageBox.Show(owner, "The report's data could not be loaded.", doc.Name);
                    return;
                }
        }
        Run(owner, doc);
    }

    /// <summary>
    /// Builds a Tool3 document's pages and shows them, one printed page each.
    /// </summary>
    public static void Run(IWin32Window owner, Common.Report.Tool3.Document doc)
    {
        doc.Create();
        System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument { DocumentName = doc.Name };
        pd.DefaultPageSettings.Landscape = doc.Landscape;
        int next = 0;
        pd.BeginPrint += (s, e) => next = 0;
        pd.PrintPage += (s, e) =>
        {
            if (next < doc.Pages.Count)
                doc.Pages[next++].PrintPage(e.Graphics).Print(e.Graphics);
            e.HasMorePages = next < doc.Pages.Count;
        };
        ShowPages(owner, pd);
    }

    private T Add<T>(string label, T control) where T : Control
    {
        control.Width = 260;
        layout_.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
        layout_.Controls.Add(control);
        return control;
    }

    // every employee by name; the first is chosen
    private static ComboBox Employees()
    {
        ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "FullName" };
        Employee.List_t all = new Employee.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            Employee.LoadList(SqlMacros.QueryCommand("select * from employees", conn), all);
        box.Items.AddRange(Employee.NameOrdered(all).ToArray());
        if (box.Items.Count > 0)
            box.SelectedIndex = 0;
        return box;
    }

    // a picker of an id/name list; the first row is chosen
    private static ComboBox Lookup(string table, IDbConnection conn)
    {
        ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
        DataModel.DictItem.List_t items = new DataModel.DictItem.List_t();
        DataModel.DictItem.LoadList(SqlMacros.QueryCommand("select id, name from " + table + " order by name", conn, null), items);
        box.Items.AddRange(items.ToArray());
        if (box.Items.Count > 0)
            box.SelectedIndex = 0;
        return box;
    }

    private readonly Button choose_;
    private readonly TableLayoutPanel layout_ = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(8) };
}
