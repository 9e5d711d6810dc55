/*
 * Asks for one date in a modal frame with OK and Cancel. Date reads back only the day part of the
 * picker's value.
 */
using System.Windows.Forms;

namespace Utils.Dialog
{
	/// <summary>
	/// Asks for one date.
	/// </summary>
	public class AskDate : Form
	{
		private readonly DateTimePicker picker_ = new DateTimePicker { Format = DateTimePickerFormat.Short };

		public AskDate ( )
		{
			AskFrame.Make ( this, picker_, "Date");
		}

		public DTime Date
		{
			get { return new DTime ( picker_.Value.Date); }
			set { picker_.Value = value.Date; }
		}
	}
}
