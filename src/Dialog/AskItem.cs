using System.ComponentModel;
using System.Windows.Forms;

namespace Dialog
{
	/// <summary>
	/// Lets the user pick one item; the list shows the display member, and items are told apart by
	/// the value member.
	/// </summary>
	public class AskItem : Form
	{
		private readonly ListBox list_ = new ListBox ();
		private readonly string valueMember_;

		public AskItem ( object [] items, string valueMember, string displayMember)
		{
			valueMember_ = valueMember;
			list_.DisplayMember = displayMember;
			list_.Items.AddRange ( items);
			Utils.Dialog.AskFrame.Make ( this, list_, "Select item");
		}

		private object Key ( object item)
		{
			return TypeDescriptor.GetProperties ( item) [ valueMember_].GetValue ( item);
		}

		/// <summary>
		/// The chosen item; setting it selects the item with the same value member.
		/// </summary>
		public object Value
		{
			get { return list_.SelectedItem; }
			set
			{
				object key = Key ( value);
				foreach ( object item in list_.Items)
					if ( Equals ( Key ( item), key))
						list_.SelectedItem = item;
			}
		}
	}
}
