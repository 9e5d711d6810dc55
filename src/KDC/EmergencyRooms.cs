using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.DomainModel;
using KDC.DomainModel.Cloud.Common;

namespace KDC.DomainModel
{
    /// <summary>
    /// A row of client_emergency_rooms: a client's visit to an emergency room.
    /// </summary>
    public class ClientEmergencyRoom : Sql.BaseObject<ClientEmergencyRoom>
    {
        internal int RemoteClient { get { return getInt("remote_client"); } }
        public DateTime Date { get { return getDate("date").Date; } }
        public string Hospital { get { return getString("hospital"); } }
        public string Note { get { return getString("note"); } }
    }
}

namespace KDC.Persistence.Facade.Cloud.Common
{
    /// <summary>
    /// Emergency-room visits of clients by remote id: LoadList reads them for many clients at
    /// once, GetList hands out one client's. The database holds one agency, so the facility
    /// selects nothing here.
    /// </summary>
    public static class ClientEmergencyRoomFacade
    {
        private static Dictionary<int, List<ClientEmergencyRoom>> visits_ = new Dictionary<int, List<ClientEmergencyRoom>>();

        public static void Reset()
        {
            visits_.Clear();
        }

        public static void LoadList(List<int> remoteClientIds, object facility)
        {
            ClientEmergencyRoom.List_t rows = new ClientEmergencyRoom.List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                ClientEmergencyRoom.LoadList(DomainQuery.Command("select * from client_emergency_rooms where find_in_set(remote_client, @p0) order by date",
                    conn, string.Join(",", remoteClientIds)), rows);
            foreach (var g in rows.GroupBy(r => r.RemoteClient))
                visits_[g.Key] = g.ToList();
        }

        /// <summary>
        /// The loaded visits of the client, oldest first; none when not loaded.
        /// </summary>
        public static List<ClientEmergencyRoom> GetList(ILocalClient client, object facility)
        {
            int? id = ((Client)client).RemoteId;
            return id != null && visits_.ContainsKey(id.Value) ? visits_[id.Value] : new List<ClientEmergencyRoom>();
        }
    }
}

namespace KDC.Persistence.Facade.Common.Services
{
    /// <summary>
    /// The running program: the agency it serves, from the settings.
    /// </summary>
    public static class ClientApplicationService
    {
        public class ApplicationCompany
        {
            public object Facility { get { return global::Company.Name; } }
        }

        public class ClientApplication
        {
            public ApplicationCompany Company { get; } = new ApplicationCompany();
        }

        public static ClientApplication Current { get; } = new ClientApplication();
    }
}
