using System;
using System.Collections.Generic;
using System.Data;

namespace RegDoc
{
    /// <summary>
    /// A document kept for a visit (secured_docs); RN visits find theirs by the rnvisit column.
    /// </summary>
    public class SecuredDocRecord : CMN.DBItem<SecuredDocRecord>
    {
        /// <summary>
        /// The documents of the RN visits dated from..to, by visit id.
        /// </summary>
        public static bool LoadForRN(IDbConnection conn, DateTime from, DateTime to, Dictionary<uint, CMN.DBItem<SecuredDocRecord>.List_t> result)
        {
            List_t list = new List_t();
            bool ok = LoadList(Command("select d.* from secured_docs d join rn_visits v on v.id = d.rnvisit where v.date >= @p0 and v.date <= @p1",
                conn, null, new object[] { from.Date, to.Date }), list);
            foreach (SecuredDocRecord d in list)
            {
                uint visit = d.getUInt("rnvisit");
                if (!result.ContainsKey(visit))
                    result[visit] = new List_t();
                result[visit].Add(d);
            }
            return ok;
        }
    }
}
