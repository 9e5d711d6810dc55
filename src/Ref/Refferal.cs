/*
 * Keeps referral sources and screening forms in database tables through CMN.DBItem; each class
 * sets its table name on first load if none is set yet. Both classes cache their whole table in a
 * static dictionary: referrals looked up by referral id, and screening forms by SSN.
 * ScreeningForm.Open lets a user with the screening role pick a referral in a dialog, then saves a
 * new or updated form for the SSN and reloads the cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Utils;
using CMN;
using TELBELIA.Persistence.Facade.Common;

namespace Ref
{
    public class Refferal : CMN.DBItem<Refferal>
    {
        public string Name
        { get { return getString("name"); } }

        static CMN.DBItem<Refferal>.Dict_t refs_ = null;
        /// <summary>
        /// Always rebuilds the cache on a connection from DBUtils.OpenConnection. Refs triggers
        /// this only when nothing is loaded yet.
        /// </summary>
        public static bool Load()
        {
            init();
            refs_ = new CMN.DBItem<Refferal>.Dict_t();
            return CMN.DBItem<Refferal>.LoadDict(SqlMacros.QueryCommand(" select * from " + CMN.DBItem<Refferal>.DBTable, DBUtils.OpenConnection, null), refs_);
        }
        public static CMN.DBItem<Refferal>.Dict_t Refs
        {
            get
            {
                if (refs_ == null)
                    Load();
                return refs_;
            }
        }

        /// <summary>
        /// A table name already set elsewhere is kept; only a null or empty name falls back to the
        /// default.
        /// </summary>
        private static void init()
        {
            if (CMN.DBItem<Refferal>.DBTable == null || CMN.DBItem<Refferal>.DBTable.Length == 0)
                CMN.DBItem<Refferal>.DBTable = "billing__refferals";
        }
    }

    public class ScreeningForm : CMN.DBItem<ScreeningForm>
    {
        public ScreeningForm()
        {
        }

        /// <summary>
        /// A referral of 0 is stored as null rather than 0.
        /// </summary>
        public ScreeningForm(string ln, string fn, string ssn, uint refferal, string username)
        {
            set("lastname", ln);
            set("firstname", fn);
            set("ssn", ssn);
            if (refferal > 0)
                set("refferal", refferal);
            else
                set("refferal", null);
            set("username", username);

        }
        static Dictionary<string, ScreeningForm> scr_ = null;

        private static void init()
        {
            if (CMN.DBItem<ScreeningForm>.DBTable == null || CMN.DBItem<ScreeningForm>.DBTable.Length == 0)
                CMN.DBItem<ScreeningForm>.DBTable = "billing__screeningforms";
        }
        /// <summary>
        /// A later row with the same SSN replaces an earlier one. A failed query leaves the cache
        /// null.
        /// </summary>
        public static bool Load(IDbConnection conn)
        {
            init();
            scr_ = new Dictionary<string, ScreeningForm>();
            List_t l = new List_t();
            if (LoadList(SqlMacros.QueryCommand("select * from " + CMN.DBItem<ScreeningForm>.DBTable, conn, null), l))
            {
                foreach (ScreeningForm s in l)
                    scr_[s.getString("ssn")] = s;
                return true;
            }
            scr_ = null;
            return false;
        }

        public static ScreeningForm Get(string ssn, IDbConnection conn)
        {
            if (scr_ == null)
                Load(conn);
            // A failed Load leaves scr_ null, so the next call loads again; this one throws.
            if (!scr_.ContainsKey(ssn))
                return null;
            return scr_[ssn];
        }

        /// <summary>
        /// Returns 0 when no form exists for the SSN.
        /// </summary>
        public static uint GetRef(string ssn, IDbConnection conn)
        {
            ScreeningForm sf = Get(ssn, conn);
            if (sf != null)
                return sf.getUInt("refferal");
            return 0;
        }
        /// <summary>
        /// Returns false without showing a dialog unless the user has the screening role, both
        /// names are non-empty and the SSN has exactly 11 characters. Referrals are reloaded on
        /// each call, so the list is current.
        /// </summary>
        public static bool Open(IDbConnection conn, string firstname, string lastname, string ssn)
        {
            if (!CommonUserService.Current.HasRole("screening"))
                return false;
            if (firstname.Length > 0 && lastname.Length > 0 && ssn.Length == 11)
            {
                Refferal.Load();
                ScreeningForm sf = Get(ssn, conn);
                List<Refferal> lst = new CMN.DBItem<Refferal>.List_t();
                // A blank Refferal heads the list as the choice for no referral.
                lst.Add(new Refferal());
                lst.AddRange(Refferal.Refs.Values.ToArray());
                Dialog.AskItem ask = new Dialog.AskItem(lst.ToArray(), "Id", "Name");
                // A stored referral that is no longer in Refs leaves no item chosen.
                if (sf != null && Refferal.Refs.ContainsKey(sf.getUInt("refferal")))
                {
                    ask.Value = Refferal.Refs[sf.getUInt("refferal")];
                }
                if (ask.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Refferal r = ask.Value as Refferal;
                    // When no item is chosen, 0 is passed as the referral id, and the constructor
                    // stores that as null.
                    ScreeningForm f = new ScreeningForm(lastname, firstname, ssn, r == null ? 0 : r.Id, CommonUserService.Current.Name);
                    bool ok;
                    if (sf != null)
                    {
                        // CloneFrom copies the new values onto the existing form. Its id is saved
                        // and restored around the copy so the form keeps it.
                        uint id = sf.Id;
                        sf.CloneFrom(f);
                        sf.Id = id;
                    }
                    else
                        sf = f;
                    ok = sf.DBSaveMessage(conn);
                    // Reloading after a successful save keeps Get in step with the database.
                    if (ok)
                        ok = Load(conn);
                    return ok;
                }
            }
            return false;
        }


    }
}
