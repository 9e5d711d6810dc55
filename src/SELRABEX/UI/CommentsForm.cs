/*
 * Shows a dictionary table filtered by a comment type chosen in a drop-down placed in the first
 * row of the inherited layout. Changing the choice reloads the dictionary, the load query keeps
 * only rows of that type, and new rows get the chosen type written into their "type" cell.
 */
using System;
using System.Windows.Forms;
using DataModel;

namespace SELRABEX.UI
{
	public class CommentsForm: DictionaryForm
	{
		private ComboBox cobTypes_;

		public CommentsForm ( TableFormat f):
			base ( f)
		{
			cobTypes_ = new ComboBox();
			cobTypes_.DropDownStyle = ComboBoxStyle.DropDownList;
			cobTypes_.Dock = DockStyle.Fill;
			cobTypes_.ValueMember = "Key";
			cobTypes_.DisplayMember = "Value";
			foreach ( System.Collections.Generic.KeyValuePair<Comment.Type, string> t in Comment.Types)
				cobTypes_.Items.Add ( t);
			// Selecting index 0 before the handler is attached avoids a refresh during
			// construction and gives LoadQuery a selected item; on an empty Comment.Types list
			// this assignment throws.
			cobTypes_.SelectedIndex = 0;
			cobTypes_.SelectedIndexChanged += new EventHandler ( cobTypes__changed);
			TableLayout.Controls.Add ( cobTypes_, 0, 0);
			TableLayout.RowStyles [ 0].SizeType = SizeType.AutoSize;
		}

		void cobTypes__changed ( object sender, EventArgs e)
		{
			RefreshDictionary ();
		}
	
		protected override string LoadQuery ( TableFormat format)
		{
			System.Collections.Generic.KeyValuePair<Comment.Type, string> kvp = 
				( System.Collections.Generic.KeyValuePair<Comment.Type, string>) cobTypes_.SelectedItem;
			// The enum key is written as its integer, so a key whose value is 2 yields "select *
			// from <table> where type= 2".
			return string.Format ( "select * from {0} where type= {1}", format.Name, ( int) kvp.Key);
		}
	
		public override void InitValues ( int row)
		{
			System.Collections.Generic.KeyValuePair<Comment.Type, string> kvp = 
				( System.Collections.Generic.KeyValuePair<Comment.Type, string>) cobTypes_.SelectedItem;
			Grid.Rows [ row].Cells [ "type"].Value = ( int) kvp.Key;
		}
	}
}
