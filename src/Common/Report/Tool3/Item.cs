using System.Drawing;

namespace Common.Report.Tool3
{
	public class RectangleStyle
	{
		public enum Border { Bottom }
	}

	public class CellStyle : RectangleStyle
	{
		/// <summary>Width of the line around the item's cell; 0 draws none.</summary>
		public float outerBorderWidth_;
	}

	/// <summary>A laid-out element of a table cell.</summary>
	public abstract class Item
	{
		public CellStyle CellStyle { get; } = new CellStyle();
		public int ColSpan { get; set; } = 1;

		/// <summary>The size the item needs at the width; a width of 0 means one unbroken line.</summary>
		internal abstract SizeF Size(Graphics g, float width);
		internal abstract void Draw(Graphics g, RectangleF r);

		internal void DrawItem(Graphics g, RectangleF r)
		{
			Draw(g, r);
			if (CellStyle.outerBorderWidth_ > 0)
				using (Pen p = new Pen(Color.Black, CellStyle.outerBorderWidth_))
					g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
		}
	}

	/// <summary>A text item, drawn as a RepTable.Text with a little padding.</summary>
	internal class Label : Item
	{
		public Label(string value)
		{
			value_ = value;
		}

		internal override SizeF Size(Graphics g, float width)
		{
			SizeF s = ((RepTable.IElement)Text).Size(g, width > 0 ? width - 2 * pad_ : 0);
			return new SizeF(s.Width + 2 * pad_, s.Height + 2 * pad_);
		}

		internal override void Draw(Graphics g, RectangleF r)
		{
			if (!Style.BackColor.IsEmpty)
				using (Brush b = new SolidBrush(Style.BackColor))
					g.FillRectangle(b, r);
			((RepTable.IElement)Text).Draw(g, RectangleF.Inflate(r, -pad_, -pad_));
		}

		private RepTable.Text Text
		{
			get { return new RepTable.Text(value_, Style); }
		}

		internal Style Style = new Style("");
		private readonly string value_;
		private const float pad_ = 0.02f;
	}
}
