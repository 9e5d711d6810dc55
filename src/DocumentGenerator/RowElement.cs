/*
 * Lays out child elements left to right in one row, handing each child the width still free after
 * the children before it and leaving a fixed gap after each one. Print draws the children and
 * reports the occupied rectangle through real, raising its size to at least minSize. It can then
 * draw vertical dividers between children and an outer frame. HintSize repeats the same width
 * arithmetic without drawing, so the two methods must stay in step.
 */
namespace DocumentGenerator
{
	using System.Collections.Generic;
	using System.Drawing;

	public class RowElement : BaseElement
	{
		/// <summary>
		/// Gap added after every child, the last one included, so the row width carries one
		/// trailing gap.
		/// </summary>
		public float space = 0.1f;

		override public void Print(Graphics g, RectangleF rec, ref RectangleF real)
		{
			HintMaxSize(rec.Size);
			float totalWidth = 0;
			float maxHeight = 0;
			float h = rec.Y;

			List<float> middles = new List<float>();
			foreach (BaseElement child in children_)
			{
				RectangleF cr = new RectangleF(); ;

				// Each child gets the rest of the row, from the current offset to the right edge,
				// and its real size comes back in cr.
				child.Print(g, new RectangleF(totalWidth + rec.X, h, rec.Width - totalWidth, rec.Height), ref cr);
				totalWidth += cr.Width + space;
				// Records the centre of the gap that follows this child, as an offset from the
				// row's left edge. Example with space 0.1 and widths 1 and 2: the centres are 1.05
				// and 3.15.
				middles.Add(totalWidth - (space / 2));
				if (cr.Height > maxHeight)
					maxHeight = cr.Height;
			}

			if (minSize.Width > totalWidth)
				totalWidth = minSize.Width;
			if (minSize.Height > maxHeight)
				maxHeight = minSize.Height;

			real = new RectangleF(rec.Location, new SizeF(totalWidth, maxHeight));

			float w = MiddleBorderWidth;
			if (w > 0)
			{
				float lft = real.Left;
				using (Pen p = new Pen(DrawBrush, w))
				for (int i = 0; i < middles.Count - 1; i++)
				{
					float midd = middles[i];
					g.DrawLine(p, new PointF(lft + midd, real.Top), new PointF(lft + midd, real.Bottom));
				}
			}

			w = OuterBorderWidth;
			if (w > 0)
			{
				using (Pen p = new Pen(DrawBrush, w))
				g.DrawRectangle(p, real.X, real.Y, real.Width, real.Height);
			}
		}

		override public SizeF HintSize(Graphics g, SizeF area)
		{
			SizeF size = HintMaxSize(area);
			float totalWidth = 0;
			float maxHeight = 0;

			foreach (BaseElement child in children_)
			{
				SizeF cs = child.HintSize(g, new SizeF(size.Width - totalWidth, size.Height));
				totalWidth += (cs.Width + space);
				if (cs.Height > maxHeight)
					maxHeight = cs.Height;
			}
			if (minSize.Width > totalWidth)
				totalWidth = minSize.Width;
			if (minSize.Height > maxHeight)
				maxHeight = minSize.Height;
			return new SizeF(totalWidth, maxHeight);
		}
	}
}
