/*
 * A grid text cell whose editor is the masked text box control type and whose value is a string.
 * When editing starts, the cell's value is copied into the control, with an empty string standing
 * in for null or DBNull. Clone copies Mask into the new cell, such as the cells the grid makes
 * from a column template. Detaching the editor clears its undo history.
 */
using System;
using System.Windows.Forms;

namespace SELRABEX.UI
{
	public class DataGridViewMaskedTextBoxCell : DataGridViewTextBoxCell
	{
		private string mask_ = "";

		public DataGridViewMaskedTextBoxCell ( ) : base() { }

		public override void InitializeEditingControl ( int rowIndex, object	initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			global::UI.DataGridViewMaskedTextBoxControl ctl = DataGridView.EditingControl 
				as global::UI.DataGridViewMaskedTextBoxControl;
			if (ctl != null)
			{
				// DBNull arrives from bound database rows and is treated like a missing value, so
				// the editor opens empty.
				if (Value == null || Value is DBNull)
					ctl.Text = (string)DefaultNewRowValue;
				else
					ctl.Text  = ( string) Value;
			}
		}

		public override Type EditType
		{
			get { return typeof(global::UI.DataGridViewMaskedTextBoxControl); }
		}

		public override Type ValueType
		{
			get { return typeof(string); }
		}

		public override object DefaultNewRowValue
		{
			get { return ""; }
		}

		public string Mask
		{
			get { return mask_; }
			set { mask_ = value; }
		}

		public override object Clone ( )
		{
			DataGridViewMaskedTextBoxCell ret = base.Clone () as DataGridViewMaskedTextBoxCell;
			ret.Mask = Mask;
			return ret;
		}

		public override void DetachEditingControl ( )
		{
			DataGridView dataGridView = DataGridView;
			// Detaching when the cell is not in a grid, or when nothing is being edited, throws
			// InvalidOperationException.
			if ( dataGridView == null || dataGridView.EditingControl == null)
				throw new InvalidOperationException ();
			MaskedTextBox text = dataGridView.EditingControl as MaskedTextBox;
			if (text != null)
				text.ClearUndo ();
			base.DetachEditingControl ();
		}
	}
}
