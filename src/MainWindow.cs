using System;
using System.Linq;
using System.Windows.Forms;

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
        file.DropDownItems.Add("E&xit", null, (s, e) => Close());
        menu_.Items.Add(file);
        // every report of the program, run through the report dialog
        ToolStripMenuItem reports = new ToolStripMenuItem("&Reports");
        foreach (Type t in typeof(PrintReport).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(PrintReport)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).OrderBy(t => t.Name))
            reports.DropDownItems.Add(t.Name, null, (s, e) => ReportDialog.Run(this, (PrintReport)Activator.CreateInstance(t)));
        foreach (Type t in typeof(PrintReport).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Common.Report.Tool3.Document)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).OrderBy(t => t.Name))
            reports.DropDownItems.Add(t.Name, null, (s, e) => ReportDialog.Run(this, (Common.Report.Tool3.Document)Activator.CreateInstance(t)));
        // the birthday list in its two sorts
        foreach (bool byDate in new[] { true, false })
            reports.DropDownItems.Add(new Reports.ClientsBirthdays(byDate).Name, null, (s, e) => ReportDialog.Run(this, new Reports.ClientsBirthdays(byDate)));
        // the reports made for one client
        reports.DropDownItems.Add("ClientInformation", null, (s, e) => ReportDialog.Run(this, "Client Information", (c, d) => new Reports.ClientInformation(c, d)));
        reports.DropDownItems.Add("ClientEmergencyInformation", null, (s, e) => ReportDialog.Run(this, "Client Emergency Information", (c, d) => new Reports.ClientEmergencyInformation(c, d)));
        reports.DropDownItems.Add("CCPReport", null, (s, e) => ReportDialog.Run(this, "Client Care Plan",
            (c, d) => c.Profile.FirstActiveOnDate(d, typeof(Client.CCP)) is Client.CCP p ? new Reports.CCPReport(p) : null));
        menu_.Items.Add(reports);
        MainMenuStrip = menu_;
        Controls.Add(menu_);
    }

    // the menu later parts add their commands to
    protected readonly MenuStrip menu_;
}
