using System.Collections.Generic;
using System.Data;

namespace KDC.DomainModel.Cloud.Common
{
    // the lists of lookup_values, by the number kept in its type column
    public enum LookupType
    {
        County = 1,
        Sex = 2
    }

    /// <summary>
    /// A value of a lookup list (lookup_values).
    /// </summary>
    public class LookupValue : Sql.IdObject<LookupValue>
    {
        public int LookupValueId { get { return (int)Id; } }
        public string Value { get { return getString("value"); } }
        public int Sort { get { return getInt("sort"); } }
    }
}

namespace KDC.Persistence.Facade.Cloud.Common
{
    using KDC.DomainModel.Cloud.Common;

    public static class LookupFacade
    {
        // the values of the list (every caller gives a null filter: there is nothing to narrow them by)
        public static List<LookupValue> GetValues(LookupType type, object filter)
        {
            List<LookupValue> list = new List<LookupValue>();
            using (IDbConnection conn = DBUtils.OpenConnection)
                Sql.LoadList(DomainQuery.Command("select * from lookup_values where type = @p0", conn, (int)type), list);
            return list;
        }
    }
}
