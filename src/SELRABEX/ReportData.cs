/*
 * Holds style classes by key plus a default style. GetClass returns an empty string for unknown
 * keys, and Clear resets both.
 */
namespace SELRABEX
{
	using System.Collections.Generic;

	using static Sql;
	using Common;

	public class ReportData
	{
		private Dictionary<string, string> classes_ = new Dictionary<string, string>();
		public string DefaultStyle = "";

		public string GetClass(string c)
		{
			if (!classes_.ContainsKey(c))
				return "";
			return classes_[c];
		}

		public void Clear()
		{
			classes_.Clear();
			DefaultStyle = "";
		}
	}
}
