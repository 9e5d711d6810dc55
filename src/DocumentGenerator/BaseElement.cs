using System.Collections.Generic;
using System.Drawing;

namespace DocumentGenerator
{
	/// <summary>An element of a generated document's layout tree; it prints itself and its children.</summary>
	public abstract class BaseElement
	{
		protected List<BaseElement> children_ = new List<BaseElement>();
		protected SizeF minSize;

		public float MiddleBorderWidth { get; set; }
		public float OuterBorderWidth { get; set; }
		public Brush DrawBrush { get; set; } = Brushes.Black;

		/// <summary>Prints into rec and gives back in real the rectangle it took.</summary>
		public abstract void Print(Graphics g, RectangleF rec, ref RectangleF real);

		public abstract SizeF HintSize(Graphics g, SizeF area);

		/// <summary>The area the element may take: the given area, but never less than minSize.</summary>
		protected SizeF HintMaxSize(SizeF area)
		{
			return new SizeF(System.Math.Max(area.Width, minSize.Width), System.Math.Max(area.Height, minSize.Height));
		}
	}
}
