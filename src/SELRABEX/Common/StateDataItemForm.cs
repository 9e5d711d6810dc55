using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SELRABEX.Common
{
	/// <summary>
	/// The items of one type in a person's profile, one row each, a column per title (the title names
	/// the item's member); unless read-only, an edited cell is written to the item's row.
	/// </summary>
	public class StateDataItemForm : Form
	{
		private readonly DataGridView grid_ = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
			RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

		public StateDataItemForm ( uint personId, Profile profile, Type itemType, string [] titles, Sql.Factory<global::Common.DataItem> factory)
		{
			Text = itemType.Name + " - " + personId;
			foreach ( string t in titles)
				grid_.Columns.Add ( t, t);
			var items = profile.GetItems ( itemType);
			foreach ( global::Common.DataItem item in items)
				grid_.Rows.Add ( titles.Select ( t => Show ( item.get ( t))).ToArray ());
			grid_.CellValueChanged += ( s, e) =>
			{
				string err = "";
				using ( IDbConnection conn = DBUtils.OpenConnection)
					if ( !items [ e.RowIndex].DBUpdate ( conn, null, titles [ e.ColumnIndex], grid_ [ e.ColumnIndex, e.RowIndex].Value, ref err))
						MessageBox.Show ( err);
			};
			Controls.Add ( grid_);
		}

		public bool ReadOnly
		{
			get { return grid_.ReadOnly; }
			set { grid_.ReadOnly = value; }
		}

		private static object Show ( object value)
		{
			return value is DateTime ? DTime.ToMMddyyyy ( ( DateTime) value) : value;
		}
	}
}
