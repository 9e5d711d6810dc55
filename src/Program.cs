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
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainWindow());
    }
}
