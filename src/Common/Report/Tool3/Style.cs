/*
 * Parses a semicolon-separated key:value style string into font family, size, style flags,
 * alignment and back color. It keeps the original text so that Right can rebuild it with an
 * alignment appended. The Font is built on first use and then cached.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Common.Report.Tool3
{
	/// <summary>
	/// A style written as "fontFamily:Arial;fontSize:10;fontStyle:bold,italic;align:center;cellBackColor:pink"
	/// (fontName is the same as fontFamily); a later key overrides an earlier one.
	/// </summary>
	public class Style
	{
		public Style(string style)
		{
			text_ = style ?? "";
			foreach (string part in text_.Split(';'))
			{
				int i = part.IndexOf(':');
				// Parts without a colon, such as the empty part after a trailing semicolon, are
				// skipped; unknown keys match no case.
				if (i < 0)
					continue;
				string value = part.Substring(i + 1).Trim();
				switch (part.Substring(0, i).Trim())
				{
					case "fontFamily":
					case "fontName":
						family_ = value;
						break;
					case "fontSize":
						// The number is read in the current culture, so its decimal separator must
						// match that culture.
						size_ = float.Parse(value, CultureInfo.CurrentCulture);
						break;
					case "fontStyle":
						// The flags are reset so that a later fontStyle key replaces an earlier
						// one; the names are case-insensitive, so "bold,italic" gives Bold|Italic.
						fontStyle_ = FontStyle.Regular;
						foreach (string s in value.Split(','))
							fontStyle_ |= (FontStyle)Enum.Parse(typeof(FontStyle), s.Trim(), true);
						break;
					case "align":
						// Any value other than center or right gives Near.
						Align = value == "center" ? StringAlignment.Center : value == "right" ? StringAlignment.Far : StringAlignment.Near;
						break;
					case "cellBackColor":
						BackColor = Color.FromName(value);
						break;
				}
			}
		}

		public Style Right
		{
			// The alignment is appended last, so it overrides any align key already in the text.
			get { return new Style(text_ + ";align:right"); }
		}

		internal Font Font
		{
			get { return font_ ?? (font_ = new Font(family_, size_, fontStyle_)); }
		}

		internal StringAlignment Align = StringAlignment.Near;
		internal Color BackColor = Color.Empty;

		public override string ToString()
		{
			return text_;
		}

		private readonly string text_;
		private string family_ = "Arial";
		private float size_ = 10;
		private FontStyle fontStyle_ = FontStyle.Regular;
		private Font font_;
	}
}
