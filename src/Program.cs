using System;
using System.Windows.Forms;

/// <summary>
/// The program's start: opens the main window.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main()
    {
        // the program's files (settings, layouts) lie beside it
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // an error in a command is shown and the program goes on, as .NET's own error dialog lets it
        Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // the supervisory visit tables (SVVisit names them only through DBTable)
        SELRABEX.SVVisit.DBTable = "sv_visits";
        SELRABEX.SVVisit.DField.DBTable = "sv_visits_d";
        SELRABEX.SVVisit.SField.DBTable = "sv_visits_s";
        Application.Run(new MainWindow());
    }
}
