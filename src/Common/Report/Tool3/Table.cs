using System;
using System.Collections.Generic;
using System.Drawing;

namespace Common.Report.Tool3
{
	/// <summary>
	/// A table of items sized when its page is laid out: a column with a set Width keeps it, an
	/// Optimal column takes its widest one-line content (all of them shrink together when they do
	/// not fit), and Auto and Proportional columns share the rest, Auto evenly and Proportional by
	/// content width. A row takes its tallest item unless its Height is set.
	/// </summary>
	public class Table : Item
	{
		public class Row
		{
			public float Height
			{
				get { return set_ ?? height_; }
				set { set_ = value; }
			}

			internal readonly List<Item> items_ = new List<Item>();
			internal float? set_;
			internal float height_;
			internal float bottom_;
		}

		public class Column
		{
			public enum SizePolicy { Auto, Optimal, Proportional }

			public float Width
			{
				get { return width_; }
				set { width_ = value; set_ = true; }
			}

			internal SizePolicy policy_ = SizePolicy.Auto;
			internal float width_;
			internal bool set_;
		}

		public List<Row> Rows { get; } = new List<Row>();
		public List<Column> Columns { get; } = new List<Column>();

		/// <summary>
		/// Adds a row: each text (or other value) is a cell, a Style styles the cell before it and
		/// an int is that cell's column span.
		/// </summary>
		public void Append(params object[] items)
		{
			int row = Rows.Count;
			Grow(0, row);
			int column = 0;
			Item last = null;
			foreach (object o in items)
			{
				if (o is Style)
					((Label)last).Style = (Style)o;
				else if (o is int)
					last.ColSpan = (int)o;
				else
				{
					if (last != null)
						column += last.ColSpan;
					last = Put(column, row, new Label(o == null ? "" : o.ToString()));
				}
			}
		}

		public Table AppendTable()
		{
			Table t = AppendTable(0);
			t.ColSpan = Math.Max(1, Columns.Count);
			return t;
		}

		/// <summary>Adds a row with a new table in the column.</summary>
		public Table AppendTable(int column)
		{
			return (Table)Put(column, Rows.Count, new Table());
		}

		/// <summary>Puts a value in a cell; after it a Style or style string styles it, an int spans it.</summary>
		public void Add(int column, int row, params object[] items)
		{
			Label l = (Label)Put(column, row, new Label(items[0] == null ? "" : items[0].ToString()));
			for (int i = 1; i < items.Length; i++)
			{
				if (items[i] is int)
					l.ColSpan = (int)items[i];
				else
					l.Style = items[i] as Style ?? new Style(items[i] as string);
			}
		}

		public Item GetItem(int column, int row)
		{
			return column < Rows[row].items_.Count ? Rows[row].items_[column] : null;
		}

		public void AddColumns(int count)
		{
			Grow(Columns.Count + count - 1, -1);
		}

		/// <summary>Gives the columns (all of them when none are named) the size policy.</summary>
		public void SetColumnWidth(Column.SizePolicy policy, params int[] columns)
		{
			for (int c = 0; c < Columns.Count; c++)
				if (columns.Length == 0 || Array.IndexOf(columns, c) >= 0)
				{
					Columns[c].policy_ = policy;
					Columns[c].set_ = false;
				}
		}

		/// <summary>Draws a line of the width under the row.</summary>
		public void SetBorder(int row, RectangleStyle.Border border, float width)
		{
			Rows[row].bottom_ = width;
		}

		internal override SizeF Size(Graphics g, float width)
		{
			int n = Columns.Count;
			float[] natural = new float[n];
			foreach (Row r in Rows)
				for (int c = 0; c < r.items_.Count; c++)
					if (r.items_[c] != null && r.items_[c].ColSpan == 1)
						natural[c] = Math.Max(natural[c], r.items_[c].Size(g, 0).Width);
			float fixedSum = 0, optimal = 0, proportional = 0;
			int flex = 0, proportionals = 0;
			foreach (Column c in Columns)
			{
				float w = natural[Columns.IndexOf(c)];
				if (c.set_)
					fixedSum += c.width_;
				else if (c.policy_ == Column.SizePolicy.Optimal)
					optimal += w;
				else
				{
					flex++;
					if (c.policy_ == Column.SizePolicy.Proportional)
					{
						proportionals++;
						proportional += w;
					}
				}
			}
			float scale = optimal > 0 && fixedSum + optimal > width ? Math.Max(0, width - fixedSum) / optimal : 1;
			float rest = Math.Max(0, width - fixedSum - optimal * scale);
			for (int c = 0; c < n; c++)
			{
				Column col = Columns[c];
				if (col.set_)
					continue;
				if (col.policy_ == Column.SizePolicy.Optimal)
					col.width_ = natural[c] * scale;
				else if (col.policy_ == Column.SizePolicy.Proportional && proportional > 0)
					col.width_ = rest * proportionals / flex * natural[c] / proportional;
				else
					col.width_ = rest / flex;
			}
			float h = 0;
			foreach (Row r in Rows)
			{
				r.height_ = 0;
				for (int c = 0; c < r.items_.Count; c++)
					if (r.items_[c] != null)
						r.height_ = Math.Max(r.height_, r.items_[c].Size(g, SpanWidth(c, r.items_[c].ColSpan)).Height);
				h += r.Height;
			}
			return new SizeF(width, h);
		}

		internal override void Draw(Graphics g, RectangleF rect)
		{
			float y = rect.Y;
			foreach (Row r in Rows)
			{
				if (r.Height > 0)
				{
					float x = rect.X;
					for (int c = 0; c < r.items_.Count; c++)
					{
						if (r.items_[c] != null)
							r.items_[c].DrawItem(g, new RectangleF(x, y, SpanWidth(c, r.items_[c].ColSpan), r.Height));
						x += Columns[c].width_;
					}
				}
				y += r.Height;
				if (r.bottom_ > 0)
					using (Pen p = new Pen(Color.Black, r.bottom_))
						g.DrawLine(p, rect.Left, y, rect.Right, y);
			}
		}

		private float SpanWidth(int column, int span)
		{
			float w = 0;
			for (int c = column; c < column + span && c < Columns.Count; c++)
				w += Columns[c].width_;
			return w;
		}

		private Item Put(int column, int row, Item item)
		{
			Grow(column, row);
			Rows[row].items_[column] = item;
			return item;
		}

		private void Grow(int column, int row)
		{
			while (Columns.Count <= column)
				Columns.Add(new Column());
			while (Rows.Count <= row)
				Rows.Add(new Row());
			foreach (Row r in Rows)
				while (r.items_.Count < Columns.Count)
					r.items_.Add(null);
		}
	}
}
