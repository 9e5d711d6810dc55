using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.DomainModel.Billing;
using KDC.DomainModel.Cloud.Common;

namespace KDC.DomainModel.Cloud.Common
{
    /// <summary>
    /// A row of case_managers.
    /// </summary>
    public class CaseManager : Sql.BaseObject<CaseManager>
    {
        public string Name { get { return getString("name"); } }
        public string Phone { get { return getString("phone"); } }
        public string PhoneExt { get { return getString("phone_ext"); } }
        public string Fax { get { return getString("fax"); } }
    }

    /// <summary>
    /// A client as the cloud knows it: the clients row of a RemoteId.
    /// </summary>
    public class RemoteClient : Sql.BaseObject<RemoteClient>
    {
        internal int RemoteId { get { return getInt("RemoteId"); } }
        public int? CaseManagerId { get { return getNullInt("CaseManager"); } }
    }
}

namespace KDC.DomainModel.Billing
{
    /// <summary>
    /// The program a client is locked in to: a row of medicaid_providers.
    /// </summary>
    public class LockInProvider : Sql.BaseObject<LockInProvider>
    {
        public string ShortName { get { return getString("alias"); } }
    }
}

namespace KDC.Persistence.Billing
{
    public static class LockInProviderFacade
    {
        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public static LockInProvider GetByDbId(int? dbId)
        {
            LockInProvider p = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                LockInProvider.LoadOne(DomainQuery.Command("select * from medicaid_providers where id = @p0", conn, dbId), ref p);
            return p;
        }
    }
}

namespace KDC.Persistence.Facade.Cloud.Common
{
    public static class CaseManagerFacade
    {
        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public static CaseManager GetById(int id)
        {
            CaseManager m = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                CaseManager.LoadOne(DomainQuery.Command("select * from case_managers where id = @p0", conn, id), ref m);
            return m;
        }
    }

    /// <summary>
    /// Remote clients by remote id, kept once read.
    /// </summary>
    public static class RemoteClientFacade
    {
        internal static Dictionary<int, RemoteClient> cache_ = new Dictionary<int, RemoteClient>();

        /// <summary>
        /// Null for no id or an unknown one; cached uses a client read before.
        /// </summary>
        public static RemoteClient GetById(int? remoteId, bool cached)
        {
            if (remoteId == null)
                return null;
            if (!cached || !cache_.ContainsKey(remoteId.Value))
            {
                RemoteClient c = null;
                using (IDbConnection conn = DBUtils.OpenConnection)
                    RemoteClient.LoadOne(DomainQuery.Command("select * from clients where RemoteId = @p0", conn, remoteId), ref c);
                cache_[remoteId.Value] = c;
            }
            return cache_[remoteId.Value];
        }
    }
}

namespace KDC.Persistence.Facade.Common
{
    public static class LocalClientService
    {
        /// <summary>
        /// Reads the remote clients of the clients in one query, for RemoteClientFacade.GetById(id, true).
        /// </summary>
        public static void PreloadRemoteClients(List<ILocalClient> clients)
        {
            string ids = string.Join(",", clients.Select(c => ((Client)c).RemoteId).Where(id => id != null));
            if (ids == "")
                return;
            RemoteClient.List_t remote = new RemoteClient.List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                RemoteClient.LoadList(DomainQuery.Command("select * from clients where find_in_set(RemoteId, @p0)", conn, ids), remote);
            foreach (RemoteClient c in remote)
                KDC.Persistence.Facade.Cloud.Common.RemoteClientFacade.cache_[c.RemoteId] = c;
        }
    }
}
