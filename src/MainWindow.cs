using System;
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
        MainMenuStrip = menu_;
        Controls.Add(menu_);
    }

    // the menu later parts add their commands to
    protected readonly MenuStrip menu_;
}
