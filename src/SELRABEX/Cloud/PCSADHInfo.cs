using System;
using System.Collections.Generic;
using System.Data;

namespace SELRABEX.Cloud
{
    /// <summary>
    /// A day a client attended adult day health (pcs_adh_info), keyed by the client's remote id.
    /// </summary>
    public class PCSADHInfo : Sql.BaseObject<PCSADHInfo>
    {
        public static IEnumerable<PCSADHInfo> LoadList(DateTime from, DateTime to, int remoteClientId)
        {
            List_t list = new List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                LoadList(Command("select * from pcs_adh_info where remote_client = @p0 and date >= @p1 and date <= @p2 order by date",
                    conn, null, new object[] { remoteClientId, from.Date, to.Date }), list);
            return list;
        }
    }
}
