/*
 * Holds one member's eligibility as named values in the Sql.IdObject base, filled either from XML
 * attributes by ReadXml or from the eligibility table by Read. Find serves lookups from a static
 * dictionary that it loads from the whole table on its first call and never refreshes afterward.
 * Rows written later by Save are therefore not seen through Find.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;

namespace GHP
{
    public class Eligibility: Sql.IdObject<Eligibility>
    {
        private static Dictionary<string, Eligibility> eligibilities_;
        /// <summary>
        /// Returns null for a member with no row. The first call opens and closes a billing
        /// connection to fill the cache.
        /// </summary>
        public static Eligibility Find(string member)
        {
            if (eligibilities_ == null)
            {
                eligibilities_ = new Dictionary<string, Eligibility>();
                IDbConnection dbc = BillingDBUtils.OpenBillingConnection;
                LoadList(dbc, null, eligibilities_);
                BillingDBUtils.CloseBillingConnection(dbc);
            }

            if (!eligibilities_.ContainsKey(member))
                return null;
            return eligibilities_[member];
        }

        public string MemberID
        {
            get
            { return getString("member"); }
        }

        public override bool InitMembers(System.Data.IDbConnection conn, System.Data.IDbTransaction tran)
        {
            return true;
        }


        /// <summary>
        /// GetAttribute returns null for a missing attribute, so address1 and address2 must be
        /// present for the Replace calls, which turn "%%AMP%%" back into "&amp;". eligible becomes
        /// 1 only for exactly "yes"; a missing or "YES" value stores 0.
        /// </summary>
        public bool ReadXml(XmlTextReader r)
        {
            set("member", r.GetAttribute("memberID"));

            DTime dob = DTime.fromMMddyyyy(r.GetAttribute("dob"), "/");
            set("dob", dob);

            set("lastname", r.GetAttribute("lastname"));
            set("firstname", r.GetAttribute("firstname"));
            set("middle", r.GetAttribute("middle"));
            set("address1", r.GetAttribute("address1").Replace("%%AMP%%", "&"));
            set("address2", r.GetAttribute("address2").Replace("%%AMP%%", "&"));
            set("city", r.GetAttribute("city"));
            set("state", r.GetAttribute("state"));
            set("zip", r.GetAttribute("zip"));

            set("eligible", r.GetAttribute("eligible") == "yes" ? 1 : 0);
            set("provider_name", r.GetAttribute("provider_name"));
            return true;
        }
        public bool IsEligible
        {
            get { return getUInt("eligible") == 1; }
        }
        /// <summary>
        /// Any exception while reading the columns is swallowed and reported as false.
        /// </summary>
        public override bool Read(IDataReader r)
        {
            try
            {
                return ReadAllMembers(r);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// A later row with the same member ID overwrites an earlier one. If the query fails,
        /// result is left untouched.
        /// </summary>
        public static bool LoadList(IDbConnection conn, IDbTransaction tran, Dictionary<string, Eligibility> result)
        {
            List_t l = new List_t();
            bool ok = LoadList(SqlMacros.QueryCommand("select * from eligibility", conn, tran), l);
            if (ok)
            {
                foreach (Eligibility e in l)
                {
                    result[e.MemberID] = e;
                }
            }

            return ok;
        }
        /// <summary>
        /// Replaces the member's rows in one command: a DELETE for the member, then the insert.
        /// Backslashes and single quotes in the member ID are doubled, so a'b becomes a''b. Any
        /// exception gives false.
        /// </summary>
        public bool Save(IDbConnection conn, IDbTransaction tran)
        {
            bool ok = false;
            try
            {
                IDbCommand insertCommand = SqlMacros.QueryCommand(
                    "DELETE from eligibility where member = '" + (MemberID ?? "").Replace("\\", "\\\\").Replace("'", "''") + "';" +
                    SqlMacros.InsertQuery("eligibility", values_, "id")
                    , conn, tran);


                string error = "";
                long newId = 0;
                ok = Sql.InsertRow(insertCommand, ref newId, ref error);
            }
            catch (Exception ex)
            {

            }

            return ok;
        }
    }


}
