using System;
using System.Data;

namespace KDC.DomainModel.Cloud.Common
{
    // how a program bills PCS; 0 when no billing info is known
    public enum PCSUnitType { DAY = 1, HOUR = 2, U1 = 3 }
}

namespace KDC.Persistence.Facade.Cloud.Common
{
    /// <summary>
    /// The billing unit of a client's Medicaid number under a provider type (client_billing_info).
    /// </summary>
    public class ClientBillingInfoFacade
    {
        protected ClientBillingInfoFacade() { }

        // the unit in force on the date: the row of the latest date on or before it (0 for none)
        public static KDC.DomainModel.Cloud.Common.PCSUnitType GetUnitType(string medicaid, DateTime date, TELBELIA.DomainModel.Billing.MedicaidProviderType providerType)
        {
            using (IDbConnection conn = DBUtils.OpenConnection)
                return (KDC.DomainModel.Cloud.Common.PCSUnitType)Convert.ToInt32(DomainQuery.Command("select unit_type from client_billing_info " +
                    "where medicaid = @p0 and provider_type = @p1 and date <= @p2 order by date desc limit 1", conn, medicaid, (int)providerType, date.Date).ExecuteScalar());
        }
    }
}

namespace TELBELIA.Persistence.Facade.Cloud.Common
{
    // the facade under its second name
    public class ClientBillingInfoFacade : KDC.Persistence.Facade.Cloud.Common.ClientBillingInfoFacade { }
}
