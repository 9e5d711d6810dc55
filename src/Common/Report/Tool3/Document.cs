using System.Collections.Generic;
using System.Drawing;

namespace Common.Report.Tool3
{
	/// <summary>A paged document; a report builds its pages in Create.</summary>
	public abstract class Document
	{
		public virtual string Name
		{
			get { return name_; }
		}

		/// <summary>Builds the pages; a custom document is filled from outside instead.</summary>
		public virtual void Create()
		{
		}

		public bool Landscape { get; set; }
		public bool AskPage { get; set; }
		public List<Page> Pages { get; } = new List<Page>();

		/// <summary>Adds a page whose default bounds are a Letter sheet less half-inch margins.</summary>
		public Page AddPage()
		{
			Page p = new Page(Landscape ? new RectangleF(0.5f, 0.5f, 10, 7.5f) : new RectangleF(0.5f, 0.5f, 7.5f, 10));
			Pages.Add(p);
			return p;
		}

		protected string name_;
	}

	public class CustomDocument : Document
	{
		public CustomDocument(string name)
		{
			name_ = name;
		}
	}

	/// <summary>A page holds one table; PrintPage lays it out in Bounds (inches), Print draws it.</summary>
	public class Page
	{
		internal Page(RectangleF bounds)
		{
			DefaultBounds = bounds;
		}

		public Table Table { get; } = new Table();

		/// <summary>The bounds used while no Bounds are given.</summary>
		public RectangleF DefaultBounds;

		public RectangleF Bounds
		{
			get { return bounds_ ?? DefaultBounds; }
			set { bounds_ = value; }
		}

		public Page PrintPage(Graphics g)
		{
			g.PageUnit = GraphicsUnit.Inch;
			size_ = Table.Size(g, Bounds.Width);
			return this;
		}

		public void Print(Graphics g)
		{
			Table.DrawItem(g, new RectangleF(Bounds.Location, size_));
		}

		private RectangleF? bounds_;
		private SizeF size_;
	}
}
