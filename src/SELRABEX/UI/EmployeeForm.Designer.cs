using System.Drawing;
using System.Windows.Forms;

namespace SELRABEX.UI
{
	partial class EmployeeForm
	{
		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel layoutTable;

		protected override void Dispose ( bool disposing)
		{
			if ( disposing && components != null)
				components.Dispose ();
			base.Dispose ( disposing);
		}

		private void InitializeComponent ( )
		{
			layoutTable = new TableLayoutPanel ();
			SuspendLayout ();
			layoutTable.AutoSize = true;
			layoutTable.ColumnCount = 1;
			layoutTable.ColumnStyles.Add ( new ColumnStyle ( SizeType.Percent, 50F));
			layoutTable.ColumnStyles.Add ( new ColumnStyle ( SizeType.Percent, 50F));
			layoutTable.Dock = DockStyle.Fill;
			layoutTable.Location = new Point ( 0, 0);
			layoutTable.Name = "layoutTable";
			layoutTable.RowCount = 1;
			layoutTable.RowStyles.Add ( new RowStyle ( SizeType.Percent, 50F));
			layoutTable.RowStyles.Add ( new RowStyle ( SizeType.Percent, 50F));
			layoutTable.Size = new Size ( 120, 0);
			layoutTable.TabIndex = 0;
			AutoScaleDimensions = new SizeF ( 6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			ClientSize = new Size ( 120, 0);
			Controls.Add ( layoutTable);
			Name = "EmployeeForm";
			Text = "EmployeeForm";
			Load += new System.EventHandler ( EmployeeForm_Load);
			ResumeLayout ( false);
			PerformLayout ();
		}
	}
}
