using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

public partial class Client
{
    /// <summary>
    /// Which clients a list shows: a part of the name, and the month of the enrolment day (0 = any).
    /// </summary>
    public class SearchFilter
    {
        public string Name { get; set; } = "";
        public int EnrollInMonth { get; set; }

        public bool Check(Client c)
        {
            return c.FullName.IndexOf(Name, StringComparison.OrdinalIgnoreCase) >= 0
                && (EnrollInMonth == 0 || c.EnrollDate(DateTime.Today, true).Date.Month == EnrollInMonth);
        }
    }
}

public partial class Employee
{
    /// <summary>
    /// Which employees a list shows: a part of the name.
    /// </summary>
    public class SearchFilter
    {
        public string Name { get; set; } = "";

        public bool Check(Employee e)
        {
            return e.FullName.IndexOf(Name, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

/// <summary>
/// Edits a Client.SearchFilter; the filter takes the values on OK.
/// </summary>
public class ClientSearchFilterForm : Form
{
    public ClientSearchFilterForm(Client.SearchFilter filter)
    {
        TextBox name = new TextBox();
        ComboBox month = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        month.Items.Add("any");
        month.Items.AddRange(CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToArray());
        month.SelectedIndex = 0;
        SearchFilterFrame.Make(this, "Client search", "Name contains", name, "Enrolled in", month);
        FormClosing += (s, e) =>
        {
            if (DialogResult == DialogResult.OK)
            {
                filter.Name = name.Text.Trim();
                filter.EnrollInMonth = month.SelectedIndex;
            }
        };
    }
}

/// <summary>
/// Edits an Employee.SearchFilter; the filter takes the values on OK.
/// </summary>
public class EmployeeSearchFilterForm : Form
{
    public EmployeeSearchFilterForm(Employee.SearchFilter filter)
    {
        TextBox name = new TextBox();
        SearchFilterFrame.Make(this, "Employee search", "Name contains", name);
        FormClosing += (s, e) =>
        {
            if (DialogResult == DialogResult.OK)
                filter.Name = name.Text.Trim();
        };
    }
}

// labelled inputs above OK and Cancel
static class SearchFilterFrame
{
    public static void Make(Form form, string title, params object[] labelsAndInputs)
    {
        TableLayoutPanel panel = new TableLayoutPanel { ColumnCount = 2, Padding = new Padding(6) };
        for (int i = 0; i < labelsAndInputs.Length; i += 2)
        {
            panel.Controls.Add(new Label { Text = (string)labelsAndInputs[i], AutoSize = true, Anchor = AnchorStyles.Left });
            Control input = (Control)labelsAndInputs[i + 1];
            input.Width = 180;
            panel.Controls.Add(input);
        }
        Utils.Dialog.AskFrame.Make(form, panel, title);
        form.ClientSize = new Size(320, 40 + 30 * labelsAndInputs.Length / 2);
    }
}
