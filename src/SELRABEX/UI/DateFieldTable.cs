/*
 * Builds a form out of a TableLayoutFormat and ties every cell that names a member to the host
 * through the Get/Set events. Make clears both maps and calls Build, which places each cell's
 * control at its row and column and recurses into nested tables with the same maps. FillMembers
 * then pulls values in through the Get events. While it does, filling_ is set, so the change
 * handlers that those writes trigger raise nothing. User edits go out through SetValue, SetDate or
 * SetIdList. Make must run before FillMembers, or there is nothing to fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataModel;

namespace SELRABEX.UI
{
	/// <summary>
	/// Builds the controls of a TableLayoutFormat into a TableLayoutPanel. Every read and write of a
	/// member goes through the Get/Set events; a Set left with Cancel = true puts the stored value
	/// back into the control.
	/// </summary>
	public class DateFieldTable
	{
		public class GetDateArgs : EventArgs
		{
			public GetDateArgs ( string member) { Member = member; }
			public string Member { get; }
			/// <summary>
			/// Left null by the handler, the picker is shown unchecked, meaning no date.
			/// </summary>
			public DTime date;
		}

		public class SetDateArgs : EventArgs
		{
			public SetDateArgs ( string member, DTime newValue) { Member = member; NewValue = newValue; }
			public string Member { get; }
			public DTime NewValue { get; }
			/// <summary>
			/// Cancel starts true, so a handler must set it to false to keep the change. With no
			/// handler attached, every edit is undone.
			/// </summary>
			public bool Cancel { get; set; } = true;
		}

		public class GetTextArgs : EventArgs
		{
			public GetTextArgs ( string member) { Member = member; }
			public string Member { get; }
			public string Text { get; set; }
		}

		public class GetValueArgs : EventArgs
		{
			public GetValueArgs ( string member) { Member = member; }
			public string Member { get; }
			public object Value { get; set; }
		}

		public class SetValueArgs : EventArgs
		{
			public SetValueArgs ( string member, object newValue) { Member = member; NewValue = newValue; }
			public string Member { get; }
			public object NewValue { get; }
			public bool Cancel { get; set; } = true;
		}

		public class ClickButtonArgs : EventArgs
		{
			public ClickButtonArgs ( string member) { Member = member; }
			public string Member { get; }
		}

		public class GetIdListArgs : EventArgs
		{
			public GetIdListArgs ( string member) { Member = member; }
			public string Member { get; }
			/// <summary>
			/// A null list leaves every item unchecked.
			/// </summary>
			public List<uint> Value { get; set; }
		}

		public class SetIdListArgs : EventArgs
		{
			public SetIdListArgs ( string member, List<uint> newValue) { Member = member; NewValue = newValue; }
			public string Member { get; }
			public List<uint> NewValue { get; }
			/// <summary>
			/// For an idlist, a cancel stops the pending check rather than refilling the control.
			/// </summary>
			public bool Cancel { get; set; } = true;
		}

		public event EventHandler<GetDateArgs> GetDateMember;
		public event EventHandler<SetDateArgs> SetDateMember;
		public event EventHandler<GetTextArgs> GetTextMember;
		public event EventHandler<GetValueArgs> GetValueMember;
		public event EventHandler<SetValueArgs> SetValueMember;
		public event EventHandler<ClickButtonArgs> ClickButtonMember;
		public event EventHandler<GetIdListArgs> GetIdListMember;
		public event EventHandler<SetIdListArgs> SetIdListMember;

		/// <summary>
		/// Values of a lookup or idlist cell by its lookup name; a name it gives nothing for is read as
		/// the table of that name (id, name) through Make's connection.
		/// </summary>
		public Func<string, List<DictItem>> GetLookupValues { get; set; }

		/// <summary>
		/// Keyed by cell name, including cells of nested tables. A later cell with the same name
		/// replaces the earlier one.
		/// </summary>
		private readonly Dictionary<string, Control> controls_ = new Dictionary<string, Control> ();
		/// <summary>
		/// Holds the cells with a member, in build order. It is a list, so two cells bound to one
		/// member are both filled.
		/// </summary>
		private readonly List<KeyValuePair<CellLayoutFormat, Control>> members_ = new List<KeyValuePair<CellLayoutFormat, Control>> ();
		/// <summary>
		/// True only while Fill writes into a control, so the handlers those writes fire return
		/// early.
		/// </summary>
		private bool filling_ = false;

		/// <summary>The control built for the cell of that name, or null.</summary>
		public Control this [ string name]
		{
			get { Control c; return controls_.TryGetValue ( name, out c) ? c : null; }
		}

		/// <summary>
		/// Returns false for a format with no rows, yet Build still leaves the panel one row by one
		/// column and empty.
		/// </summary>
		public bool Make ( TableLayoutFormat format, TableLayoutPanel panel, IDbConnection conn)
		{
			controls_.Clear ();
			members_.Clear ();
			Build ( format, panel, conn);
			return format.Rows.Count > 0;
		}

		private void Build ( TableLayoutFormat format, TableLayoutPanel panel, IDbConnection conn)
		{
			panel.Controls.Clear ();
			panel.RowCount = Math.Max ( 1, format.Rows.Count);
			// The column count is that of the widest row. For example, rows of 2 and 3 cells give
			// 3 columns. With no rows, DefaultIfEmpty gives 0, which is raised to 1.
			panel.ColumnCount = Math.Max ( 1, format.Rows.Select ( r => r.Cells.Count).DefaultIfEmpty ().Max ());
			panel.AutoSize = true;
			for ( int r = 0; r < format.Rows.Count; ++r)
				for ( int c = 0; c < format.Rows [ r].Cells.Count; ++c)
				{
					CellLayoutFormat cell = format.Rows [ r].Cells [ c];
					Control ctl = Create ( cell, conn);
					// Create returns null for an unknown cell type, so that grid position stays
					// empty.
					if ( ctl == null)
						continue;
					if ( cell.Name.Length > 0)
						controls_ [ ctl.Name = cell.Name] = ctl;
					if ( cell.Member.Length > 0)
						members_.Add ( new KeyValuePair<CellLayoutFormat, Control> ( cell, ctl));
					panel.Controls.Add ( ctl, c, r);
				}
		}

		private Control Create ( CellLayoutFormat cell, IDbConnection conn)
		{
			// A nested table is built into its own panel, and its type is not looked at. Its named
			// and member cells still land in controls_ and members_.
			if ( cell.Table != null)
			{
				TableLayoutPanel inner = new TableLayoutPanel ();
				Build ( cell.Table, inner, conn);
				return inner;
			}
			switch ( cell.Type)
			{
				case "label":
					return new Label { Text = cell.Text, AutoSize = true, Anchor = AnchorStyles.Left };
				case "text":
					TextBox text = new TextBox { Width = 160 };
					// Validated fires on leaving the box. Modified limits the event to text the
					// user typed, since Fill clears Modified after writing.
					text.Validated += ( s, e) => { if ( text.Modified) SetValue ( cell, text, text.Text); };
					return text;
				case "check":
					CheckBox check = new CheckBox { Text = cell.Text, AutoSize = true };
					check.CheckedChanged += ( s, e) => SetValue ( cell, check, check.Checked);
					return check;
				case "lookup":
					ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Width = 160 };
					combo.Items.AddRange ( Lookup ( cell.Lookup, conn).ToArray ());
					// When Fill clears the selection to -1, SelectedItem is null, so no Set is
					// raised. Otherwise the selected DictItem's Id is sent.
					combo.SelectedIndexChanged += ( s, e) => { if ( combo.SelectedItem != null) SetValue ( cell, combo, ( ( DictItem) combo.SelectedItem).Id); };
					return combo;
				case "date":
					// ShowCheckBox lets an unchecked picker stand for no date.
					DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Width = 120 };
					picker.ValueChanged += ( s, e) => SetDate ( cell, picker);
					// Mono raises no ValueChanged when the check box is toggled
					picker.MouseUp += ( s, e) => SetDate ( cell, picker);
					// SetDate compares against Tag, so the repeated calls from ValueChanged,
					// MouseUp and KeyUp raise at most one event per change.
					picker.KeyUp += ( s, e) => SetDate ( cell, picker);
					return picker;
				case "idlist":
					CheckedListBox ids = new CheckedListBox { DisplayMember = "Name", CheckOnClick = true, Height = 80 };
					ids.Items.AddRange ( Lookup ( cell.Lookup, conn).ToArray ());
					// ItemCheck fires before the item's state changes, so SetIdList reads the new
					// state from the event arguments.
					ids.ItemCheck += ( s, e) => SetIdList ( cell, ids, e);
					return ids;
				case "button":
					Button button = new Button { Text = cell.Text, AutoSize = true };
					if ( cell.Member.Length > 0)
						button.Click += ( s, e) => ClickButtonMember?.Invoke ( this, new ClickButtonArgs ( cell.Member));
					return button;
			}
			return null;
		}

		private List<DictItem> Lookup ( string name, IDbConnection conn)
		{
			// A non-empty list from GetLookupValues is used as it stands. Only an empty one falls
			// back to the query, and with no connection the lookup stays empty.
			List<DictItem> list = GetLookupValues == null ? new List<DictItem> () : GetLookupValues ( name);
			if ( list.Count == 0 && conn != null)
				Sql.LoadList ( SqlMacros.QueryCommand ( "select id,name from " + name + " order by name", conn), list);
			return list;
		}

		public void FillMembers ( )
		{
			// An empty prefix matches every member.
			FillMembers ( "");
		}

		/// <summary>Refills the controls whose member starts with the prefix.</summary>
		public void FillMembers ( string prefix)
		{
			foreach ( KeyValuePair<CellLayoutFormat, Control> m in members_)
				if ( m.Key.Member.StartsWith ( prefix))
					Fill ( m.Key, m.Value);
		}

		private void Fill ( CellLayoutFormat cell, Control ctl)
		{
			filling_ = true;
			switch ( cell.Type)
			{
				case "label":
					GetTextArgs t = new GetTextArgs ( cell.Member);
					GetTextMember?.Invoke ( this, t);
					ctl.Text = t.Text;
					break;
				case "text":
					// Convert.ToString turns null and DBNull into an empty string. Clearing
					// Modified afterwards keeps Validated from sending the value back.
					ctl.Text = Convert.ToString ( GetValue ( cell));
					( ( TextBox) ctl).Modified = false;
					break;
				case "check":
					// Null or DBNull shows as unchecked. Anything else goes through
					// Convert.ToBoolean, so 1 gives checked.
					object v = GetValue ( cell);
					( ( CheckBox) ctl).Checked = v != null && !( v is DBNull) && Convert.ToBoolean ( v);
					break;
				case "lookup":
					object id = GetValue ( cell);
					ComboBox combo = ( ComboBox) ctl;
					// An id missing from the items gives -1, which clears the selection. For
					// example, id 7 among items with ids 3 and 7 selects index 1.
					combo.SelectedIndex = id == null || id is DBNull ? -1
						: combo.Items.Cast<DictItem> ().ToList ().FindIndex ( x => x.Id == Convert.ToUInt32 ( id));
					break;
				case "date":
					GetDateArgs d = new GetDateArgs ( cell.Member);
					GetDateMember?.Invoke ( this, d);
					DateTimePicker picker = ( DateTimePicker) ctl;
					// With no date, the picker keeps its old value but is unchecked.
					if ( d.date != null)
						picker.Value = d.date.Date;
					picker.Checked = d.date != null;
					// Tag records what is now shown, so SetDate can tell a real change from a
					// repeat.
					picker.Tag = d.date;
					break;
				case "idlist":
					GetIdListArgs l = new GetIdListArgs ( cell.Member);
					GetIdListMember?.Invoke ( this, l);
					CheckedListBox ids = ( CheckedListBox) ctl;
					// Each item is checked exactly when its Id is in the handler's list.
					for ( int i = 0; i < ids.Items.Count; ++i)
						ids.SetItemChecked ( i, l.Value != null && l.Value.Contains ( ( ( DictItem) ids.Items [ i]).Id));
					break;
			}
			filling_ = false;
		}

		private object GetValue ( CellLayoutFormat cell)
		{
			GetValueArgs a = new GetValueArgs ( cell.Member);
			GetValueMember?.Invoke ( this, a);
			return a.Value;
		}

		private void SetValue ( CellLayoutFormat cell, Control ctl, object value)
		{
			if ( filling_)
				return;
			SetValueArgs a = new SetValueArgs ( cell.Member, value);
			SetValueMember?.Invoke ( this, a);
			// Only this cell is refilled from the stored value.
			if ( a.Cancel)
				Fill ( cell, ctl);
		}

		private void SetDate ( CellLayoutFormat cell, DateTimePicker picker)
		{
			// the date last shown is kept in Tag, so only a real change is raised
			DTime value = picker.Checked ? new DTime ( picker.Value.Date) : null;
			// Three cases return early: both value and last are null, both hold the same day, or a
			// fill is running. For example, Tag 03/10 with the user picking 03/10 again raises
			// nothing.
			DTime last = picker.Tag as DTime;
			if ( filling_ || ( value == null ? last == null : last != null && last.Date == value.Date))
				return;
			SetDateArgs a = new SetDateArgs ( cell.Member, value);
			SetDateMember?.Invoke ( this, a);
			// On cancel, Fill resets Tag to the stored date. On accept, Tag takes the new value.
			if ( a.Cancel)
				Fill ( cell, picker);
			else
				picker.Tag = value;
		}

		private void SetIdList ( CellLayoutFormat cell, CheckedListBox ids, ItemCheckEventArgs e)
		{
			if ( filling_)
				return;
			List<uint> list = new List<uint> ();
			// The list describes the state after the click. The clicked item uses e.NewValue and
			// the rest use their current state. For example, with item 0 checked, checking item 2
			// sends the ids of items 0 and 2.
			for ( int i = 0; i < ids.Items.Count; ++i)
				if ( i == e.Index ? e.NewValue == CheckState.Checked : ids.GetItemChecked ( i))
					list.Add ( ( ( DictItem) ids.Items [ i]).Id);
			SetIdListArgs a = new SetIdListArgs ( cell.Member, list);
			SetIdListMember?.Invoke ( this, a);
			// Setting NewValue back to CurrentValue stops the pending change. No refill is needed
			// because the box has not changed yet.
			if ( a.Cancel)
				e.NewValue = e.CurrentValue;
		}
	}
}
