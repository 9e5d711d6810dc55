/*
 * Reads nurse names and a client's allergies directly from the database, each call opening its own
 * connection for one query. The TELBELIA classes add nothing, so calls through either namespace
 * run the same static methods.
 */
using System.Data;
using System.Linq;
using KDC.DomainModel.Cloud.Common;

namespace KDC.Persistence.Facade.Common.Services
{
    /// <summary>
    /// Nurses by their remote id (nurses), and the supervising RNs 1 and 2 of a client
    /// (client_nurses). An unknown nurse has the name "".
    /// </summary>
    public class NurseService
    {
        /// <summary>
        /// Protected so the class can be derived from but not built; its methods are all static.
        /// </summary>
        protected NurseService()
        {
        }

        /// <summary>
        /// Joins client_nurses to nurses on the client's local Id and the RN number (1 or 2); no
        /// match or a null name gives "".
        /// </summary>
        public static string GetName(ILocalClient client, int number)
        {
            using (IDbConnection conn = DBUtils.OpenConnection)
                return DomainQuery.Command("select n.name from nurses n join client_nurses c on c.nurse = n.id where c.client = @p0 and c.number = @p1",
                    conn, ((Client)client).Id, number).ExecuteScalar() as string ?? "";
        }

        public static string RemoteName(int? remoteNurseId)
        {
            // A null id returns at once, opening no connection.
            if (remoteNurseId == null)
                return "";
            using (IDbConnection conn = DBUtils.OpenConnection)
                return DomainQuery.Command("select name from nurses where id = @p0", conn, remoteNurseId).ExecuteScalar() as string ?? "";
        }
    }

    /// <summary>
    /// The allergies of a client (client_allergies), in the order written, separated by ", ".
    /// </summary>
    public class AllergyService
    {
        protected AllergyService()
        {
        }

        public static string Get(ILocalClient client)
        {
            DBObject.List_t rows = new DBObject.List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                DBObject.LoadList(DomainQuery.Command("select allergy from client_allergies where client = @p0 order by id", conn, ((Client)client).Id), rows);
            // A client with no rows gets "", since joining nothing is empty.
            return string.Join(", ", rows.Select(r => r.getString("allergy")));
        }
    }
}

namespace TELBELIA.Persistence.Facade.Common.Services
{
    public class NurseService : KDC.Persistence.Facade.Common.Services.NurseService
    {
    }

    public class AllergyService : KDC.Persistence.Facade.Common.Services.AllergyService
    {
    }
}
