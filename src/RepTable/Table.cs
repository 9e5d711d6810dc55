using System;
using System.Collections.Generic;
using System.Drawing;
using Common.Report.Tool3;

namespace RepTable
{
	/// <summary>
	/// A table drawn on a Graphics at Location. A column keeps a width once it is set or fitted to a
	/// cell; the other columns share what is left of Width. A row keeps a height once it is set or
	/// fitted; the other rows take the height of their content when the table is printed. A cell
	/// holds text, a check box (a bool value) or a nested table, and may span columns and rows.
	/// </summary>
	public class Table : IElement
	{
		public class Row
		{
			internal Row(Table table)
			{
				table_ = table;
			}

			public float Height
			{
				get { return height_; }
				set { height_ = value; set_ = true; }
			}

			/// <summary>Grows the row to the height the cell needs at its column width.</summary>
			public void AdjustHeightByCell(int column, Graphics g)
			{
				float h = table_.CellSize(g, column, table_.Rows.IndexOf(this), true).Height;
				if (!set_ || h > height_)
					Height = h;
			}

			internal readonly Table table_;
			internal readonly List<Cell> cells_ = new List<Cell>();
			internal float height_;
			internal bool set_;
		}

		public class Column
		{
			internal Column(Table table)
			{
				table_ = table;
			}

			public float Width
			{
				get { return set_ ? width_ : table_.FreeShare(); }
				set { width_ = value; set_ = true; }
			}

			/// <summary>Widens the column to the one-line width of the cell's content.</summary>
			public void AdjustWidthByCell(int row, Graphics g)
			{
				float w = table_.CellSize(g, table_.Columns.IndexOf(this), row, false).Width;
				if (!set_ || w > width_)
					Width = w;
			}

			internal readonly Table table_;
			internal float width_;
			internal bool set_;
		}

		public class Cell
		{
			public int ColSpan = 1;
			public int RowSpan = 1;
			public float outerBorderWidth;
			public float leftBorderWidth;
			public float rightBorderWidth;
			public float topBorderWidth;
			public float bottomBorderWidth;

			public object Element { get; internal set; }

			internal Style style_;
		}

		public PointF Location;
		public float Width;
		/// <summary>Space between a cell's edges and its content.</summary>
		public float margin;
		public float outerBorderWidth;
		public float innerBorderWidth;
		public float bottomBorderWidth;

		public List<Row> Rows { get; } = new List<Row>();
		public List<Column> Columns { get; } = new List<Column>();

		/// <summary>Adds a row holding the text in the column.</summary>
		public void Add(int column, string text, string style)
		{
			Add(column, Rows.Count, text, style);
		}

		/// <summary>Puts a value in a cell: a bool becomes a check box, anything else text.</summary>
		public void Add(int column, int row, object value, string style)
		{
			Style s = new Style(style);
			Put(column, row, value is bool ? (object)new CheckBox((bool)value, s) : new Text(value == null ? "" : value.ToString(), s)).style_ = s;
		}

		public Table AddTable(int column, int columns, int rows)
		{
			return AddTable(column, Rows.Count, columns, rows);
		}

		/// <summary>Puts a new table of the given size in a cell; it is as wide as the column.</summary>
		public Table AddTable(int column, int row, int columns, int rows)
		{
			Table t = new Table();
			t.Grow(columns - 1, rows - 1);
			Put(column, row, t);
			t.Width = Columns[column].Width;
			return t;
		}

		/// <summary>
		/// Puts in a cell a one-row table of (value, style) pairs, one line high; with adjust, every
		/// column is fitted to its value.
		/// </summary>
		public Table AddObjectRow(int column, int row, object[] items, Graphics g)
		{
			return AddObjectRow(column, row, items, g, false);
		}

		public Table AddObjectRow(int column, int row, object[] items, Graphics g, bool adjust)
		{
			Table t = AddTable(column, row, 0, 1);
			float h = 0;
			for (int i = 0; i < items.Length; i += 2)
			{
				t.Add(i / 2, 0, items[i], i + 1 < items.Length ? items[i + 1] as string : "");
				h = Math.Max(h, t.CellSize(g, i / 2, 0, false).Height);
			}
			t.Rows[0].Height = h;
			if (adjust)
				t.AdjustAllColumns(0, g);
			return t;
		}

		public void AddRowSpace(float height)
		{
			Grow(0, Rows.Count);
			Rows[Rows.Count - 1].Height = height;
		}

		public void RemoveRow(int row)
		{
			Rows.RemoveAt(row);
		}

		public Cell GetCell(int column, int row)
		{
			return row < Rows.Count && column < Rows[row].cells_.Count ? Rows[row].cells_[column] : null;
		}

		public void AdjustRows(Graphics g)
		{
			for (int r = 0; r < Rows.Count; r++)
				for (int c = 0; c < Rows[r].cells_.Count; c++)
					if (GetCell(c, r) != null && GetCell(c, r).RowSpan == 1)
						Rows[r].AdjustHeightByCell(c, g);
		}

		/// <summary>Fixes the columns not yet sized at their share of the width left.</summary>
		public void AdjustColumns()
		{
			float share = FreeShare();
			foreach (Column c in Columns)
				if (!c.set_)
					c.width_ = share;
			foreach (Column c in Columns)
				c.set_ = true;
		}

		public void AdjustAllColumns(int row, Graphics g)
		{
			for (int c = 0; c < Columns.Count; c++)
				if (GetCell(c, row) != null)
					Columns[c].AdjustWidthByCell(row, g);
		}

		public void Print(Graphics g)
		{
			RectangleF printed = RectangleF.Empty;
			Print(g, ref printed);
		}

		/// <summary>Lays the rows out, draws the table at Location and gives back its rectangle.</summary>
		public void Print(Graphics g, ref RectangleF printed)
		{
			IElement e = this;
			printed = new RectangleF(Location, e.Size(g, Width));
			e.Draw(g, printed);
		}

		SizeF IElement.Size(Graphics g, float width)
		{
			float h = 0;
			for (int r = 0; r < Rows.Count; r++)
				if (!Rows[r].set_)
					Rows[r].height_ = 0;
			// rows grow to their cells first, then a cell spanning rows grows the last of them by
			// what the rows lack
			for (int pass = 0; pass < 2; pass++)
				for (int r = 0; r < Rows.Count; r++)
					for (int c = 0; c < Rows[r].cells_.Count; c++)
					{
						Cell cell = GetCell(c, r);
						if (cell == null || (cell.RowSpan > 1) != (pass == 1))
							continue;
						int last = Math.Min(r + cell.RowSpan, Rows.Count) - 1;
						float lack = CellSize(g, c, r, true).Height - Span(Rows, r, last + 1, x => x.height_);
						if (lack > 0 && !Rows[last].set_)
							Rows[last].height_ += lack;
					}
			foreach (Row row in Rows)
				h += row.height_;
			return new SizeF(Width, h);
		}

		void IElement.Draw(Graphics g, RectangleF r)
		{
			Location = r.Location;
			float y = r.Y;
			for (int row = 0; row < Rows.Count; row++)
			{
				float x = r.X;
				for (int c = 0; c < Columns.Count; c++)
				{
					Cell cell = GetCell(c, row);
					if (cell != null)
						DrawCell(g, cell, new RectangleF(x, y, Span(Columns, c, c + cell.ColSpan, k => k.Width),
							Span(Rows, row, row + cell.RowSpan, k => k.height_)), r);
					x += Columns[c].Width;
				}
				y += Rows[row].height_;
			}
			DrawBox(g, r, outerBorderWidth, outerBorderWidth, outerBorderWidth, outerBorderWidth);
			DrawBox(g, r, 0, 0, 0, bottomBorderWidth);
		}

		private void DrawCell(Graphics g, Cell cell, RectangleF rc, RectangleF table)
		{
			if (cell.style_ != null && !cell.style_.BackColor.IsEmpty)
				using (Brush b = new SolidBrush(cell.style_.BackColor))
					g.FillRectangle(b, rc);
			RectangleF inner = RectangleF.Inflate(rc, -margin, -margin);
			IElement e = (IElement)cell.Element;
			if (e is Table)
				inner.Size = e.Size(g, inner.Width);
			e.Draw(g, inner);
			// inner borders are drawn on the right and bottom edges that are not the table's
			float eps = 0.001f;
			float right = rc.Right < table.Right - eps ? innerBorderWidth : 0;
			float bottom = rc.Bottom < table.Bottom - eps ? innerBorderWidth : 0;
			DrawBox(g, rc, Math.Max(cell.outerBorderWidth, cell.leftBorderWidth), Math.Max(cell.outerBorderWidth, cell.topBorderWidth),
				Math.Max(Math.Max(cell.outerBorderWidth, cell.rightBorderWidth), right), Math.Max(Math.Max(cell.outerBorderWidth, cell.bottomBorderWidth), bottom));
		}

		private static void DrawBox(Graphics g, RectangleF r, float left, float top, float right, float bottom)
		{
			Line(g, left, r.Left, r.Top, r.Left, r.Bottom);
			Line(g, top, r.Left, r.Top, r.Right, r.Top);
			Line(g, right, r.Right, r.Top, r.Right, r.Bottom);
			Line(g, bottom, r.Left, r.Bottom, r.Right, r.Bottom);
		}

		private static void Line(Graphics g, float width, float x1, float y1, float x2, float y2)
		{
			if (width > 0)
				using (Pen p = new Pen(Color.Black, width))
					g.DrawLine(p, x1, y1, x2, y2);
		}

		private static float Span<T>(List<T> list, int from, int to, Func<T, float> size)
		{
			float s = 0;
			for (int i = from; i < to && i < list.Count; i++)
				s += size(list[i]);
			return s;
		}

		/// <summary>What the cell needs with its margins: at its width when wrapped, else on one line.</summary>
		internal SizeF CellSize(Graphics g, int column, int row, bool wrapped)
		{
			Cell cell = GetCell(column, row);
			if (cell == null)
				return SizeF.Empty;
			float width = Span(Columns, column, column + cell.ColSpan, k => k.Width) - 2 * margin;
			SizeF s = ((IElement)cell.Element).Size(g, wrapped ? width : 0);
			return new SizeF(s.Width + 2 * margin, s.Height + 2 * margin);
		}

		private Cell Put(int column, int row, object element)
		{
			Grow(column, row);
			Cell cell = new Cell { Element = element };
			Rows[row].cells_[column] = cell;
			return cell;
		}

		private void Grow(int column, int row)
		{
			while (Columns.Count <= column)
				Columns.Add(new Column(this));
			while (Rows.Count <= row)
				Rows.Add(new Row(this));
			foreach (Row r in Rows)
				while (r.cells_.Count < Columns.Count)
					r.cells_.Add(null);
		}

		private float FreeShare()
		{
			float used = 0;
			int free = 0;
			foreach (Column c in Columns)
			{
				if (c.set_)
					used += c.width_;
				else
					free++;
			}
			return free == 0 ? 0 : Math.Max(0, (Width - used) / free);
		}
	}
}
