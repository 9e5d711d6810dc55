using System.Data;
using KDC.DomainModel.Cloud.Common;

namespace KDC.DomainModel.Cloud.Common
{
    /// <summary>
    /// A row of client_contacts: an emergency contact of a client, numbered 1 or 2.
    /// </summary>
    public class ClientContact : Sql.BaseObject<ClientContact>
    {
        public string Name { get { return getString("name"); } }
        public string Relation { get { return getString("relation"); } }
        public string HomePhone { get { return getString("home_phone"); } }
        public string WorkPhone { get { return getString("work_phone"); } }
        public string FullAddress { get { return getString("address"); } }
    }
}

namespace TELBELIA.DomainModel.Cloud.Common
{
    public class ClientContact : KDC.DomainModel.Cloud.Common.ClientContact
    {
    }
}

namespace KDC.Persistence.Facade.Common.Services
{
    /// <summary>
    /// Emergency contacts of a client; null when the client has no contact of that number.
    /// </summary>
    public class ClientContactService
    {
        protected ClientContactService()
        {
        }

        public static ClientContact Get(ILocalClient client, int number)
        {
            ClientContact result = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                ClientContact.LoadOne(DomainQuery.Command("select * from client_contacts where client = @p0 and number = @p1",
                    conn, ((Client)client).Id, number), ref result);
            return result;
        }
    }
}

namespace TELBELIA.Persistence.Facade.Common.Services
{
    public class ClientContactService : KDC.Persistence.Facade.Common.Services.ClientContactService
    {
    }
}
