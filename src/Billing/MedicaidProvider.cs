/*
 * Maps rows of the medicaid_providers table to read-only objects, loading either the whole table
 * ordered by id or a single row by id through a connection that is disposed once the load returns.
 * The getters read columns of the loaded row: the type column is cast to MedicaidProviderType, and
 * the phone and fax columns are split at commas.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TELBELIA.DomainModel.Billing;

namespace TELBELIA.DomainModel.Billing
{
    /// <summary>
    /// The type column's number is cast to this enum, so a number outside these values still
    /// converts and its name prints as the number.
    /// </summary>
    public enum MedicaidProviderType { UNKNOWN = 0, Individual, OutOfHospital, PCS_MMIS, PCS_FFS, SELRABEX, RN }
}

namespace Billing
{
    /// <summary>
    /// A payer program (medicaid_providers); its DBId is what a client's program names.
    /// Phones and faxes are kept comma separated.
    /// </summary>
    public class MedicaidProvider : Sql.IdObject<MedicaidProvider>
    {
        protected override string DBTable()
        {
            return "medicaid_providers";
        }

        public static List<MedicaidProvider> All
        {
            get
            {
                List_t result = new List_t();
                using (IDbConnection conn = DBUtils.OpenConnection)
                    LoadList(DomainQuery.Command("select * from medicaid_providers order by id", conn), result);
                return result;
            }
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public static MedicaidProvider FindByDBId(uint dbId)
        {
            MedicaidProvider p = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                LoadOne(DomainQuery.Command("select * from medicaid_providers where id = @p0", conn, dbId), ref p);
            return p;
        }

        public uint DBId { get { return Id; } }
        public MedicaidProviderType ProviderType { get { return (MedicaidProviderType)getUInt("type"); } }
        /// <summary>
        /// For example, PCS_MMIS is shown as "PCS MMIS".
        /// </summary>
        public string TypeName { get { return ProviderType.ToString().Replace('_', ' '); } }
        /// <summary>
        /// Any nonzero value counts as hidden.
        /// </summary>
        public bool ProviderIsHidden { get { return getUInt("hidden") != 0; } }
        public string Name { get { return getString("name"); } }
        public string Alias { get { return getString("alias"); } }
        public string ProviderId { get { return getString("provider_id"); } }
        public string City { get { return getString("city"); } }
        public string Address { get { return getString("address"); } }
        public string[] Phones { get { return Split("phones"); } }
        public string[] Faxes { get { return Split("faxes"); } }

        private string[] Split(string column)
        {
            // Entries are trimmed and blank ones dropped, so "555-1234, ,555-9876" gives two
            // entries.
            return getString(column).Split(',').Select(s => s.Trim()).Where(s => s != "").ToArray();
        }
    }
}
