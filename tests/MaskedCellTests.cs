using System.Windows.Forms;
using SELRABEX.UI;
using UI;
using Xunit;

// needs an X display (the CI runs the tests under xvfb-run)
public class MaskedCellTests
{
    [Fact]
    public void MaskedCellEditsWithItsMaskAndItsCloneKeepsIt()
    {
        using (Form form = new Form())
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            form.Controls.Add(grid);
            grid.Columns.Add(new DataGridViewMaskedTextBoxColumn { Name = "phone", Mask = "(999) 000-0000" });
            grid.Columns.Add(new DataGridViewMaskedTextBoxColumn { Name = "zip", Mask = "00000" });
            grid.Rows.Add();
            form.CreateControl();
            DataGridViewMaskedTextBoxCell cell = Assert.IsType<DataGridViewMaskedTextBoxCell>(grid.Rows[0].Cells[0]);
            Assert.Equal("(999) 000-0000", cell.Mask);
            Assert.Equal("(999) 000-0000", ((DataGridViewMaskedTextBoxCell)cell.Clone()).Mask);

            // the editing control as the grid drives it (Mono's text box cell puts its own text box
            // in place of the cell's EditType, so it is driven here through its editing interface)
            grid.CurrentCell = cell;
            DataGridViewMaskedTextBoxControl ctl = new DataGridViewMaskedTextBoxControl();
            grid.Controls.Add(ctl);
            IDataGridViewEditingControl ec = ctl;
            ec.EditingControlDataGridView = grid;
            ec.ApplyCellStyleToEditingControl(cell.InheritedStyle);
            Assert.Equal("(999) 000-0000", ctl.Mask);
            ctl.Text = "5551234567x";
            Assert.True(ec.EditingControlValueChanged);
            cell.Value = ec.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit);
            Assert.Equal("(555) 123-4567", cell.Value);

            grid.CurrentCell = grid.Rows[0].Cells[1];
            ec.ApplyCellStyleToEditingControl(grid.CurrentCell.InheritedStyle);
            ctl.Text = "12a345";
            Assert.Equal("12345", ec.EditingControlFormattedValue);
        }
    }
}
