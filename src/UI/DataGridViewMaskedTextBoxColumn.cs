using System.Windows.Forms;
using SELRABEX.UI;

namespace UI
{
	/// <summary>
	/// Grid column of masked text cells; the mask lives in the cell template, so every new row's cell
	/// gets it.
	/// </summary>
	public class DataGridViewMaskedTextBoxColumn : DataGridViewColumn
	{
		public DataGridViewMaskedTextBoxColumn ( ) : base ( new DataGridViewMaskedTextBoxCell ()) { }

		public string Mask
		{
			get { return ( ( DataGridViewMaskedTextBoxCell) CellTemplate).Mask; }
			set { ( ( DataGridViewMaskedTextBoxCell) CellTemplate).Mask = value; }
		}
	}
}
