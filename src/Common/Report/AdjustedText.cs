using System.Drawing;

namespace Common.Report
{
	/// <summary>Text whose font shrinks until the text, wrapped at a width, fits a height.</summary>
	public class AdjustedText
	{
		public AdjustedText(string text, FontFamily family, float size)
		{
			text_ = text;
			font_ = new Font(family, size);
		}

		public Font font_;

		/// <summary>The height of the wrapped text at the adjusted font.</summary>
		public float Height { get; private set; }

		/// <summary>Steps the font down half a point at a time, to no less than one point.</summary>
		public void Adjust(Graphics g, float width, float height)
		{
			Height = RepTable.PixelText.Measure(g, text_, font_, width).Height;
			while (Height > height && font_.Size > 1)
			{
				font_ = new Font(font_.FontFamily, font_.Size - 0.5f, font_.Style);
				Height = RepTable.PixelText.Measure(g, text_, font_, width).Height;
			}
		}

		private readonly string text_;
	}
}
