/*
 * Lays out every Ask dialog the same way: the input fills the form above a bottom strip with OK
 * and Cancel. Enter and Esc map to those two buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Utils.Dialog
{
	/// <summary>
	/// Plain dialog frame of the Ask dialogs: one input control above OK and Cancel.
	/// </summary>
	internal static class AskFrame
	{
		internal static void Make ( Form form, Control input, string title)
		{
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			// With right-to-left flow, Cancel, added first, sits at the right edge and OK sits to
			// its left.
			buttons.Controls.Add ( cancel);
			buttons.Controls.Add ( ok);
			input.Dock = DockStyle.Fill;
			// The input is added before the buttons, so the bottom strip docks first and the input
			// fills what is left.
			form.Controls.Add ( input);
			form.Controls.Add ( buttons);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.Text = title;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = form.MaximizeBox = false;
			form.StartPosition = FormStartPosition.CenterParent;
			// List boxes, CheckedListBox included, get 300 pixels of height and other inputs get
			// 60.
			form.ClientSize = new Size ( 320, input is ListBox ? 300 : 60);
		}
	}
}
