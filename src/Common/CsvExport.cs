using System.Collections.Generic;
using System.Text;

namespace Common
{
	public static class CsvExport
	{
		/// <summary>
		/// The header line and one line per record; a field holding the separator, a quote or a
		/// line break is quoted, its quotes doubled.
		/// </summary>
		public static string Generate(List<List<string>> records, string separator, string[] headers)
		{
			StringBuilder sb = new StringBuilder();
			Line(sb, headers, separator);
			foreach (List<string> r in records)
				Line(sb, r, separator);
			return sb.ToString();
		}

		private static void Line(StringBuilder sb, IList<string> fields, string separator)
		{
			for (int i = 0; i < fields.Count; i++)
			{
				string f = fields[i] ?? "";
				if (f.Contains(separator) || f.Contains("\"") || f.Contains("\n") || f.Contains("\r"))
					f = "\"" + f.Replace("\"", "\"\"") + "\"";
				sb.Append(i > 0 ? separator : "").Append(f);
			}
			sb.Append("\r\n");
		}
	}
}
