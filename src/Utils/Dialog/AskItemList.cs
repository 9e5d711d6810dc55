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

		public AskItemList ( string [] items)
		{
			list_.Items.AddRange ( items);
			AskFrame.Make ( this, list_, "Select items");
		}

		public object [] Values
		{
			get { return list_.CheckedItems.Cast<object> ().ToArray (); }
		}
	}
}
