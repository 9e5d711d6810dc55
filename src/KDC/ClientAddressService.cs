using System.Data;
using System.Linq;
using KDC.DomainModel.Cloud.Common;
using TELBELIA.DomainModel.Cloud.Common;

namespace KDC.DomainModel.Cloud.Common
{
    /// <summary>
    /// A client as the services see it.
    /// </summary>
    public interface ILocalClient
    {
    }

    /// <summary>
    /// A row of client_addresses: kind 'legal' or 'real'.
    /// </summary>
    public class BaseClientAddress : Sql.BaseObject<BaseClientAddress>
    {
        public string Address { get { return getString("address"); } }
        public string Room { get { return getString("room"); } }
        public string City { get { return getString("city"); } }
        public string State { get { return getString("state"); } }
        public string Zip { get { return getString("zip"); } }
        public string CountyName { get { return getString("county"); } }

        /// <summary>
        /// "Address Room, City, State Zip" without the empty parts.
        /// </summary>
        public string FullAddress
        {
            get
            {
                string[] parts = { (Address + " " + Room).Trim(), City, (State + " " + Zip).Trim() };
                return string.Join(", ", parts.Where(p => p != ""));
            }
        }
    }
}

namespace TELBELIA.DomainModel.Cloud.Common
{
    /// <summary>
    /// The phone columns of a client's row.
    /// </summary>
    public class ClientPhones : Sql.BaseObject<ClientPhones>
    {
        public string Phone1 { get { return getString("phone1"); } }
        public string Phone2 { get { return getString("phone2"); } }
    }
}

namespace KDC.Persistence.Facade.Common.Services
{
    /// <summary>
    /// Addresses and phones of a client. A client without a row gets an empty address.
    /// </summary>
    public class ClientAddressService
    {
        protected ClientAddressService()
        {
        }

        private static T Load<T>(string query, ILocalClient client) where T : Sql.BaseObject<T>, new()
        {
            T result = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                Sql.BaseObject<T>.LoadOne(DomainQuery.Command(query, conn, ((Client)client).Id), ref result);
            return result;
        }

        public static BaseClientAddress GetLegal(ILocalClient client)
        {
            return Load<BaseClientAddress>("select * from client_addresses where client = @p0 and kind = 'legal'", client)
                ?? new BaseClientAddress();
        }

        /// <summary>
        /// Where the client lives; the legal address when no other is kept.
        /// </summary>
        public static BaseClientAddress GetReal(ILocalClient client)
        {
            return Load<BaseClientAddress>("select * from client_addresses where client = @p0 and kind = 'real'", client)
                ?? GetLegal(client);
        }

        public static ClientPhones GetPhones(ILocalClient client)
        {
            return Load<ClientPhones>("select phone1, phone2 from clients where id = @p0", client) ?? new ClientPhones();
        }

        /// <summary>
        /// The client's phones separated by ", ".
        /// </summary>
        public static string GetPhonesString(ILocalClient client)
        {
            ClientPhones p = GetPhones(client);
            return string.Join(", ", new[] { p.Phone1, p.Phone2 }.Where(s => s != ""));
        }
    }

    /// <summary>
    /// The case manager of a client (case_managers, named by clients.CaseManager).
    /// </summary>
    public static class CaseManagerService
    {
        /// <summary>
        /// Null when the client has no case manager.
        /// </summary>
        public static string GetName(ILocalClient client)
        {
            using (IDbConnection conn = DBUtils.OpenConnection)
                return DomainQuery.Command("select m.name from case_managers m join clients c on c.CaseManager = m.id where c.id = @p0",
                    conn, ((Client)client).Id).ExecuteScalar() as string;
        }

        /// <summary>
        /// Null when the client has no case manager.
        /// </summary>
        public static CaseManager GetRemote(ILocalClient client)
        {
            CaseManager m = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                CaseManager.LoadOne(DomainQuery.Command("select m.* from case_managers m join clients c on c.CaseManager = m.id where c.id = @p0",
                    conn, ((Client)client).Id), ref m);
            return m;
        }
    }
}

namespace TELBELIA.Persistence.Facade.Common.Services
{
    public class ClientAddressService : KDC.Persistence.Facade.Common.Services.ClientAddressService
    {
    }
}
