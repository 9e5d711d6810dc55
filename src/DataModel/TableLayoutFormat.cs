using System.Collections.Generic;
using System.Xml;

namespace DataModel
{
	/// <summary>
	/// Form layout read from XML: a TABLE of ROWs of CELLs; a cell may hold a nested TABLE.
	/// <code>&lt;table&gt;&lt;row&gt;&lt;cell type="label" text="Name"/&gt;&lt;cell type="text" name="txtName" member="name"/&gt;&lt;/row&gt;&lt;/table&gt;</code>
	/// Cell types: label, text, date, check, lookup, idlist, button; a cell with a nested table
	/// becomes a panel.
	/// </summary>
	public class TableLayoutFormat
	{
		public List<RowLayoutFormat> Rows { get; } = new List<RowLayoutFormat> ();

		/// <summary>
		/// Reads the rows of the TABLE element the reader stands on, up to its end; false when the
		/// table has no rows.
		/// </summary>
		public bool LoadXml ( XmlTextReader reader)
		{
			if ( !reader.IsEmptyElement)
				while ( reader.Read () && reader.NodeType != XmlNodeType.EndElement)
					if ( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper () == "ROW")
						Rows.Add ( RowLayoutFormat.Load ( reader));
			return Rows.Count > 0;
		}

		/// <summary>
		/// The cell of that name, searched through nested tables too; null when there is none.
		/// </summary>
		public CellLayoutFormat GetCell ( string name)
		{
			foreach ( RowLayoutFormat row in Rows)
				foreach ( CellLayoutFormat cell in row.Cells)
				{
					if ( cell.Name == name)
						return cell;
					CellLayoutFormat inner = cell.Table == null ? null : cell.Table.GetCell ( name);
					if ( inner != null)
						return inner;
				}
			return null;
		}
	}

	public class RowLayoutFormat
	{
		public List<CellLayoutFormat> Cells { get; } = new List<CellLayoutFormat> ();

		internal static RowLayoutFormat Load ( XmlTextReader reader)
		{
			RowLayoutFormat row = new RowLayoutFormat ();
			if ( !reader.IsEmptyElement)
				while ( reader.Read () && reader.NodeType != XmlNodeType.EndElement)
					if ( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper () == "CELL")
						row.Cells.Add ( CellLayoutFormat.Load ( reader));
			return row;
		}
	}

	public class CellLayoutFormat
	{
		public string Type { get; set; } = "";
		/// <summary>Name of the control, for DateFieldTable's indexer.</summary>
		public string Name { get; set; } = "";
		/// <summary>Data member the control shows and edits.</summary>
		public string Member { get; set; } = "";
		public string Text { get; set; } = "";
		/// <summary>Name of the list a lookup or idlist cell offers.</summary>
		public string Lookup { get; set; } = "";
		public TableLayoutFormat Table { get; set; }

		internal static CellLayoutFormat Load ( XmlTextReader reader)
		{
			CellLayoutFormat cell = new CellLayoutFormat
			{
				Type = reader.GetAttribute ( "type") ?? "",
				Name = reader.GetAttribute ( "name") ?? "",
				Member = reader.GetAttribute ( "member") ?? "",
				Text = reader.GetAttribute ( "text") ?? "",
				Lookup = reader.GetAttribute ( "lookup") ?? ""
			};
			if ( !reader.IsEmptyElement)
				while ( reader.Read () && reader.NodeType != XmlNodeType.EndElement)
					if ( reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper () == "TABLE")
					{
						cell.Table = new TableLayoutFormat ();
						cell.Table.LoadXml ( reader);
					}
			return cell;
		}
	}
}
