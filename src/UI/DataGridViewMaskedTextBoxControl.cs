/*
 * Acts as the grid's editing control for masked cells. The grid sets EditingControlDataGridView,
 * then calls ApplyCellStyleToEditingControl, where the mask is copied from the current cell. Each
 * text change sets changed_ and marks the grid's current cell dirty so the edit can be committed.
 */
using System;
using System.Windows.Forms;
using SELRABEX.UI;

namespace UI
{
	/// <summary>
	/// Editing control of a DataGridViewMaskedTextBoxCell: takes the mask of the cell being edited.
	/// </summary>
	public class DataGridViewMaskedTextBoxControl : MaskedTextBox, IDataGridViewEditingControl
	{
		/// <summary>
		/// Set by any text change. The grid clears it through EditingControlValueChanged.
		/// </summary>
		private bool changed_ = false;

		public DataGridView EditingControlDataGridView { get; set; }
		public int EditingControlRowIndex { get; set; }
		public bool RepositionEditingControlOnValueChange { get { return false; } }
		public Cursor EditingPanelCursor { get { return base.Cursor; } }

		public bool EditingControlValueChanged
		{
			get { return changed_; }
			set { changed_ = value; }
		}

		public object EditingControlFormattedValue
		{
			get { return Text; }
			set { Text = value as string; }
		}

		public object GetEditingControlFormattedValue ( DataGridViewDataErrorContexts context)
		{
			return Text;
		}

		public void ApplyCellStyleToEditingControl ( DataGridViewCellStyle style)
		{
			Font = style.Font;
			ForeColor = style.ForeColor;
			BackColor = style.BackColor;
			// If the current cell is not a masked cell, the last mask stays.
			DataGridViewMaskedTextBoxCell cell = EditingControlDataGridView == null ? null
				: EditingControlDataGridView.CurrentCell as DataGridViewMaskedTextBoxCell;
			if ( cell != null)
				Mask = cell.Mask;
		}

		public bool EditingControlWantsInputKey ( Keys key, bool dataGridViewWantsInputKey)
		{
			// Left, Right, Home, End and Delete stay in the box to move or delete within the text.
			// Any other key goes to the grid when it wants it, so Up moves to the row above.
			switch ( key & Keys.KeyCode)
			{
				case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.Delete:
					return true;
			}
			return !dataGridViewWantsInputKey;
		}

		public void PrepareEditingControlForEdit ( bool selectAll)
		{
			if ( selectAll)
				SelectAll ();
		}

		protected override void OnTextChanged ( EventArgs e)
		{
			changed_ = true;
			// Tells the grid an edit is pending on the current cell.
			if ( EditingControlDataGridView != null)
				EditingControlDataGridView.NotifyCurrentCellDirty ( true);
			base.OnTextChanged ( e);
		}
	}
}
