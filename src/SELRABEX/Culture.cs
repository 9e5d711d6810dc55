/*
 * Holds a cached list of culture id and name pairs loaded from the cultures table. CultureName
 * looks names up in that cache and returns an empty string when an id is not found.
 */
namespace SELRABEX
{
	using System.Data;
	using System.Linq;
	using static Sql;
	using Common;

	public class Culture : DataModel.DictItem
	{
		public static BaseObject<DataModel.DictItem>.List_t Items
		{
			get { return items_; }
		}

		public static bool LoadList(IDbConnection conn, IDbTransaction tran)
		{
			// The previous list is replaced before the query runs, so earlier entries are gone
			// even when loading fails.
			items_ = new BaseObject<DataModel.DictItem>.List_t();
			return BaseObject<DataModel.DictItem>.LoadList(SqlMacros.QueryCommand("select id,name from cultures", conn, tran), items_);
		}

		public static string CultureName(uint id)
		{
			return items_?.FirstOrDefault(x => x.Id == id)?.Name ?? string.Empty;
		}

		private static BaseObject<DataModel.DictItem>.List_t items_ = new BaseObject<DataModel.DictItem>.List_t();
	}
}
