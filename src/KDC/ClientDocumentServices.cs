using System.Data;
using KDC.DomainModel.Cloud.Common;
using TELBELIA.DomainModel.Cloud.Common;

namespace TELBELIA.DomainModel.Cloud.Common
{
    public enum LookupYesNo
    {
        Yes = 1,
        No = 2
    }

    /// <summary>
    /// A row of client_insurance; the Medicare parts and the payors are ticked with 1.
    /// </summary>
    public class ClientInsurance : Sql.BaseObject<ClientInsurance>
    {
        public string Medicare { get { return getString("medicare"); } }
        public bool MedicareA { get { return getInt("medicare_a") == 1; } }
        public bool MedicareB { get { return getInt("medicare_b") == 1; } }
        public bool MedicareC { get { return getInt("medicare_c") == 1; } }
        public bool MedicareD { get { return getInt("medicare_d") == 1; } }
        public bool PrivatePay { get { return getInt("private_pay") == 1; } }
        public bool Indigent { get { return getInt("indigent") == 1; } }
        public string PrivateInsurance { get { return getString("private_insurance"); } }
        public LookupYesNo AdvanceDirectives { get { return (LookupYesNo)getInt("advance_directives"); } }
        public LookupYesNo LivingWill { get { return (LookupYesNo)getInt("living_will"); } }
    }

    /// <summary>
    /// A row of doctors.
    /// </summary>
    public class Doctor : Sql.BaseObject<Doctor>
    {
        public string Name { get { return getString("name"); } }
        public string Phone { get { return getString("phone"); } }
        public string PhoneExt { get { return getString("phone_ext"); } }
        public string Fax { get { return getString("fax"); } }
        public string FaxExt { get { return getString("fax_ext"); } }
        public string UPIN { get { return getString("upin"); } }
        public string Address { get { return getString("address"); } }
    }

    /// <summary>
    /// A row of pharmacies.
    /// </summary>
    public class Pharmacy : Sql.BaseObject<Pharmacy>
    {
        public string Name { get { return getString("name"); } }
        public string Phone { get { return getString("phone"); } }
        public string PhoneExt { get { return getString("phone_ext"); } }
        public string Fax { get { return getString("fax"); } }
        public string FaxExt { get { return getString("fax_ext"); } }
    }
}

namespace KDC.Persistence.Facade.Common.Services
{
    /// <summary>
    /// The insurance of a client; null when none is kept.
    /// </summary>
    public class ClientInsuranceService
    {
        protected ClientInsuranceService()
        {
        }

        public static ClientInsurance Get(ILocalClient client)
        {
            return ClientQuery.One<ClientInsurance>("select * from client_insurance where client = @p0", client);
        }
    }

    public static class SexService
    {
        /// <summary>
        /// "M" or "F" as kept in clients.Sex.
        /// </summary>
        public static string GetAbbreviation(ILocalClient client)
        {
            return ((Client)client).getString("Sex");
        }
    }

    /// <summary>
    /// One row read for a client, whose id is the parameter @p0; null when there is none.
    /// </summary>
    internal static class ClientQuery
    {
        public static T One<T>(string query, ILocalClient client) where T : Sql.BaseObject<T>, new()
        {
            T result = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                Sql.BaseObject<T>.LoadOne(DomainQuery.Command(query, conn, ((Client)client).Id), ref result);
            return result;
        }

        public static string Text(string query, ILocalClient client, int number)
        {
            using (IDbConnection conn = DBUtils.OpenConnection)
                return DomainQuery.Command(query, conn, ((Client)client).Id, number).ExecuteScalar() as string ?? "";
        }
    }
}

namespace TELBELIA.Persistence.Facade.Common.Services
{
    using KDC.Persistence.Facade.Common.Services;

    public class ClientInsuranceService : KDC.Persistence.Facade.Common.Services.ClientInsuranceService
    {
    }

    /// <summary>
    /// The physician of a client (clients.Doctor); null when none.
    /// </summary>
    public static class DoctorService
    {
        public static Doctor Get(ILocalClient client)
        {
            return ClientQuery.One<Doctor>("select d.* from doctors d join clients c on c.Doctor = d.id where c.id = @p0", client);
        }
    }

    /// <summary>
    /// The pharmacy of a client (clients.Pharmacy); null when none.
    /// </summary>
    public static class PharmacyService
    {
        public static Pharmacy Get(ILocalClient client)
        {
            return ClientQuery.One<Pharmacy>("select p.* from pharmacies p join clients c on c.Pharmacy = p.id where c.id = @p0", client);
        }
    }

    /// <summary>
    /// The preferred hospitals 1 and 2 of a client; "" for none.
    /// </summary>
    public static class HospitalService
    {
        public static string GetName(ILocalClient client, int number)
        {
            return ClientQuery.Text("select name from client_hospitals where client = @p0 and number = @p1", client, number);
        }
    }
}
