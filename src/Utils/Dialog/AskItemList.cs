using System.Linq;
using System.Windows.Forms;

namespace Utils.Dialog
{
	/// <summary>
	/// Lets the user tick any number of the given items.
	/// </summary>
	public class AskItemList : Form
	{
		private readonly CheckedListBox list_ = new CheckedListBox { CheckOnClick = true };
		private readonly TextBox typed_ = new TextBox { Dock = DockStyle.Bottom, Multiline = true, AcceptsReturn = true, Height = 60 };

		public AskItemList ( string [] items)
		{
			list_.Items.AddRange ( items);
			AskFrame.Make ( this, list_, "Select items");
			if ( items.Length > 0)
				return;
			// given no items, the user types them below the list, one on each line
			Controls.Add ( typed_);
			Controls.SetChildIndex ( typed_, 1);
			FormClosing += ( s, e) => { if ( DialogResult == DialogResult.OK) foreach ( string t in typed_.Lines.Select ( l => l.Trim ( )).Where ( l => l != "")) list_.Items.Add ( t, true); };
		}

		public object [] Values
		{
			get { return list_.CheckedItems.Cast<object> ().ToArray (); }
		}
	}
}
