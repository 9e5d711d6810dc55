using System;
using System.Drawing;
using Common.Report.Tool3;

namespace RepTable
{
	/// <summary>What a cell holds: it is measured for a width and drawn into a rectangle.</summary>
	internal interface IElement
	{
		SizeF Size(Graphics g, float width);
		void Draw(Graphics g, RectangleF r);
	}

	/// <summary>
	/// Text measured and drawn in device pixels, converted from and to the page unit: libgdiplus
	/// (Mono) ignores the page unit for text and would measure and place it as pixels.
	/// </summary>
	internal static class PixelText
	{
		public static SizeF Measure(Graphics g, string text, Font font, float width)
		{
			float k = Scale(g);
			SizeF s = InPixels(g, () => width > 0 ? g.MeasureString(text, font, new SizeF(width * k, float.MaxValue)) : g.MeasureString(text, font));
			// one pixel more, or drawing at exactly the measured width clips the last letter
			return new SizeF((s.Width + 1) / k, s.Height / k);
		}

		public static void Draw(Graphics g, string text, Font font, RectangleF r, StringFormat f)
		{
			float k = Scale(g);
			f = new StringFormat(f) { FormatFlags = f.FormatFlags | StringFormatFlags.NoClip };
			InPixels(g, () => { g.DrawString(text, font, Brushes.Black, new RectangleF(r.X * k, r.Y * k, r.Width * k, r.Height * k), f); return SizeF.Empty; });
		}

		private static SizeF InPixels(Graphics g, Func<SizeF> f)
		{
			GraphicsUnit unit = g.PageUnit;
			float scale = g.PageScale;
			g.PageUnit = GraphicsUnit.Pixel;
			g.PageScale = 1;
			try
			{
				return f();
			}
			finally
			{
				g.PageUnit = unit;
				g.PageScale = scale;
			}
		}

		private static float Scale(Graphics g)
		{
			float perUnit = g.PageUnit == GraphicsUnit.Inch ? 1 : g.PageUnit == GraphicsUnit.Point ? 1 / 72f
				: g.PageUnit == GraphicsUnit.Document ? 1 / 300f : g.PageUnit == GraphicsUnit.Millimeter ? 1 / 25.4f : 0;
			return (perUnit == 0 ? 1 : perUnit * g.DpiX) * g.PageScale;
		}
	}

	/// <summary>
	/// Styled text; it wraps at the width of its cell and takes at least one line of height.
	/// </summary>
	public class Text : IElement
	{
		public Text(string value, string style) : this(value, new Style(style)) { }

		internal Text(string value, Style style)
		{
			Value = value ?? "";
			style_ = style;
		}

		public string Value { get; set; }

		/// <summary>
		/// Keeps in Value the words that fit on one line of the width (up to a line break) and
		/// returns the rest; a first word wider than the line is cut between characters.
		/// </summary>
		public string Trim(float width, Graphics g)
		{
			string v = Value;
			int nl = v.IndexOf('\n');
			int cut = nl < 0 ? v.Length : nl;
			while (cut > 0 && PixelText.Measure(g, v.Substring(0, cut), style_.Font, 0).Width > width)
			{
				int space = v.LastIndexOf(' ', cut - 1);
				cut = space > 0 ? space : cut - 1;
			}
			if (cut == 0)
				cut = Math.Min(1, v.Length);
			Value = v.Substring(0, cut);
			return v.Substring(cut < v.Length && v[cut] == '\n' ? cut + 1 : cut);
		}

		public static SizeF OneLineSize(Graphics g, string text, string style)
		{
			return ((IElement)new Text(text, style)).Size(g, 0);
		}

		SizeF IElement.Size(Graphics g, float width)
		{
			SizeF s = PixelText.Measure(g, Value, style_.Font, width);
			return new SizeF(s.Width, Math.Max(s.Height, style_.Font.GetHeight(g)));
		}

		void IElement.Draw(Graphics g, RectangleF r)
		{
			using (StringFormat f = new StringFormat { Alignment = style_.Align, LineAlignment = StringAlignment.Center })
				PixelText.Draw(g, Value, style_.Font, r, f);
		}

		internal readonly Style style_;
	}

	/// <summary>A check box (a bool value of a row), a square crossed when checked.</summary>
	internal class CheckBox : IElement
	{
		public CheckBox(bool value, Style style)
		{
			value_ = value;
			style_ = style;
		}

		public SizeF Size(Graphics g, float width)
		{
			float h = style_.Font.GetHeight(g);
			return new SizeF(h, h);
		}

		public void Draw(Graphics g, RectangleF r)
		{
			float side = style_.Font.GetHeight(g) * 0.7f;
			float x = style_.Align == StringAlignment.Near ? r.X : style_.Align == StringAlignment.Center ? r.X + (r.Width - side) / 2 : r.Right - side;
			RectangleF box = new RectangleF(x, r.Y + (r.Height - side) / 2, side, side);
			using (Pen p = new Pen(Color.Black, side / 12))
			{
				g.DrawRectangle(p, box.X, box.Y, box.Width, box.Height);
				if (value_)
				{
					g.DrawLine(p, box.Left, box.Top, box.Right, box.Bottom);
					g.DrawLine(p, box.Left, box.Bottom, box.Right, box.Top);
				}
			}
		}

		private readonly bool value_;
		private readonly Style style_;
	}
}
