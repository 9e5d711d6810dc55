using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DataModel
{
	/// <summary>
	/// A table the dictionary editor edits, read from tableformats.xml beside the program:
	/// <code>&lt;table name="cultures" title="Cultures"&gt;&lt;field name="id" labels="id"/&gt;&lt;field name="name" title="Name" notnull="1"/&gt;&lt;field name="phone" mask="(999) 000-0000"/&gt;&lt;/table&gt;</code>
	/// Field labels (space separated): id (the key, shown as row header), hidden, SHA256 (a password,
	/// stored as the Base64 of its SHA-256). Only the fields listed are shown.
	/// </summary>
	public class TableFormat
	{
		public string Name { get; private set; }
		public string Title { get; private set; }
		public Dictionary<string, string> FieldMasks { get; } = new Dictionary<string, string> ( StringComparer.OrdinalIgnoreCase);

		private Dictionary<string, string> titles_ = new Dictionary<string, string> ( StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, string[]> labels_ = new Dictionary<string, string[]> ( StringComparer.OrdinalIgnoreCase);
		private HashSet<string> notNull_ = new HashSet<string> ( StringComparer.OrdinalIgnoreCase);

		// null when the field has no title
		public string FieldTitle ( string field)
		{
			string title;
			return titles_.TryGetValue ( field, out title) ? title : null;
		}

		public bool ContainFieldLabel ( string field, string label)
		{
			string[] labels;
			return labels_.TryGetValue ( field, out labels) && Array.IndexOf ( labels, label) >= 0;
		}

		public bool IsNotNull ( string field)
		{
			return notNull_.Contains ( field);
		}

		internal bool HasField ( string field)
		{
			return labels_.ContainsKey ( field);
		}

		/// <summary>
		/// The tables of the file beside the program.
		/// </summary>
		public static List<TableFormat> Load ( )
		{
			XmlDocument doc = new XmlDocument ();
			doc.Load ( Path.Combine ( AppDomain.CurrentDomain.BaseDirectory, "tableformats.xml"));
			List<TableFormat> list = new List<TableFormat> ();
			foreach ( XmlElement t in doc.DocumentElement.SelectNodes ( "table"))
			{
				TableFormat f = new TableFormat { Name = t.GetAttribute ( "name"), Title = t.GetAttribute ( "title") };
				foreach ( XmlElement e in t.SelectNodes ( "field"))
				{
					string name = e.GetAttribute ( "name");
					f.labels_ [ name] = e.GetAttribute ( "labels").Split ( new char [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if ( e.HasAttribute ( "title"))
						f.titles_ [ name] = e.GetAttribute ( "title");
					if ( e.HasAttribute ( "mask"))
						f.FieldMasks [ name] = e.GetAttribute ( "mask");
					if ( e.GetAttribute ( "notnull") == "1")
						f.notNull_.Add ( name);
				}
				list.Add ( f);
			}
			return list;
		}
	}
}
