/*
 * Models letters about a client, each stored in the letters table as either an MIF or a CCNF,
 * whose form content lives in the mif or ccnf table linked back by a letter column. The static
 * Load methods read letter rows, and LoadContent then attaches each letter's content and the
 * SELRABEX visits pointing at it, wrapped as Context objects. Callers change the attached visits
 * through AddContext and RemoveContext. Save then writes the letter, relinks or unlinks those
 * visits and saves the content inside one transaction. PrintRecord keeps print events keyed by a
 * type string and a printed id.
 */
using System;
using SELRABEX;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.Persistence.Facade.Common;
using KDC.Persistence.Facade.Common.Services;

public class Letter : Sql.IdObject<Letter>
{
    public override uint GetHistoryType()
    {
        return 7u;
    }
    /// <summary>
    /// History entries for a letter are referenced by its client id, not by the letter's own id.
    /// </summary>
    public override int GetHistoryRefValue()
    {
        return (int)ClientId;
    }
    /// <summary>
    /// Maps the type-specific content into the generic Info slots. dd3 is always the letter date,
    /// while dd1, dd2 and t1 to t3 come from different columns for MIF and CCNF; CCNF puts its
    /// comment in t1 and leaves t3 empty. If the content was never loaded, only Name and dd3 are
    /// set. Any other Type gives a default Info with a null Name.
    /// </summary>
    public Info GetInfo { get {
            Info res = new Info();
                switch (Type)
            {
                case Types.MIF:
                    res.Name = "MIF";
                    res.dd3 = new DTime(Date);
                    if (mif_ != null) {
                        res.dd1 = mif_.getDate("c_date");
                        res.dd2 = mif_.getDate("d_date");
                        res.t1 = mif_.getString("c_text");
                        res.t2 = mif_.getString("d_text");
                        res.t3 = mif_.getString("comment");
                    }
                    break;
                case Types.CCNF:
                    res.Name = "CCNF";
                    res.t1 = "";
                    res.dd3 = new DTime(Date);
                    if (ccnf_ != null)
                    {
                        res.dd1 = ccnf_.getDate("c_date");
                        res.dd2 = ccnf_.getDate("d_date");
                        res.t1 = ccnf_.getString("comment");
                        res.t2 = ccnf_.getString("d_text");
                        res.t3 = "";
                    }
                    break;
            }
            return res;
        }
    }

    /// <summary>
    /// Writes the letter row, then the visit links, then the content, all in one transaction, and
    /// any false result rolls everything back. Removed visits are saved with letter 0, which
    /// SaveLetter turns into a null link, before the current visits get this letter's Id as it
    /// stands after DBSave.
    /// </summary>
    public bool Save(IDbConnection conn, ref string err)
    {
        using IDbTransaction ta = DBUtils.BeginTransaction(conn);
        bool ret =  base.DBSave(conn, ta, ref err);
        if (ret)
        {
            foreach (Context ct in removedContext_)
            {
                ret = ct.SaveLetter(0, conn, ta, ref err);
                if (!ret) break;
            }
            if (ret)
            {
                foreach (Context ct in context_)
                {
                    ret = ct.SaveLetter(Id, conn, ta, ref err);
                    if (!ret) break;
                }
            }
        }
        if (ret)
        {
            // Throws if the content of the matching type was never created or loaded; the
            // transaction, disposed on the way out, then rolls back.
            if (Type == Types.MIF)
            {
                mif_.set("letter", Id);
                ret = mif_.DBSave(conn, ta, ref err);
            }
            else if (Type == Types.CCNF)
            {
                ccnf_.set("letter", Id);
                ret = ccnf_.DBSave(conn, ta, ref err);
            }
            else
            {
                // A type other than MIF or CCNF has no content table here, so the save fails and
                // rolls back.
                ret = false;
            }
        }
        if (ret)
        {
            ta.Commit();
            // Removed visits are forgotten only after a commit, so a failed save keeps them queued
            // and a later Save unlinks them again.
            removedContext_.Clear();
        }
        else
        {
            ta.Rollback();
        }
        return ret;
  }

    /// <summary>
    /// Visits detached with RemoveContext, waiting for Save to clear their letter link.
    /// </summary>
    private List<Context> removedContext_ = new List<Context>();
    private List<Context> context_ = new List<Context>();

    public Letter() { }

    private CCNF ccnf_;
    public MIF MIF { get { return mif_; } }
    public CCNF CCNF { get { return ccnf_; } }

    private MIF mif_;

    public Types Type { get { return (Types)getUInt("type"); } }
    public DateTime Date {
        // The getter drops the time of day, so a letter stored with a time still reads back at
        // midnight.
        get { return getDate("date").Date; }
        set { set("date", new DTime(value)); } }

    public uint ClientId { get { return getUInt("client"); } }

    protected override string DBTable() {
        return "letters";
    }

    public enum Types {
        MIF = 1,
        CCNF = 2,
    }

    public Letter(DateTime dt, Types t, uint client) : this(dt, t, client, false) { }
    /// <summary>
    /// With cancellation set, the new content is an MIF of type FYI or a CCNF of type Termination
    /// instead of Initial, and a new CCNF also gets Version 3. Any other Types value creates no
    /// content, so a later Save fails.
    /// </summary>
    public Letter(DateTime dt, Types t, uint client, bool cancellation)
    {
        set("date", new DTime(dt));
        set("type", (uint)t);
        set("client", client);
        if (t == Types.MIF)
        {
            mif_ = new MIF(Client.Get(client, false), dt, cancellation? MIF.Types.FYI: MIF.Types.Initial);
        }
        if (t == Types.CCNF)
        {
            ccnf_ = new CCNF(Client.Get(client, false), dt, cancellation? CCNF.Types.Termination : CCNF.Types.Initial);
            ccnf_.Version = 3;
        }
    }
    /// <summary>
    /// A letter holds one content object, so adding one kind clears the other.
    /// </summary>
    private void AddContent(CCNF c)
    {
        this.ccnf_ = c;
        this.mif_ = null;
    }
    private void AddContent(MIF c)
    {
        this.mif_ = c;
        this.ccnf_ = null;
    }
    public bool LoadContent(IDbConnection conn)
    {
        Sql.BaseObject<Letter>.List_t l = new Sql.BaseObject<Letter>.List_t();
        l.Add(this);
        return LoadContent(conn, l);
    }
    /// <summary>
    /// Loads content and linked visits for a whole batch with one query per table instead of one
    /// per letter. Rows are fetched for letter ids up to the largest Id in the batch and matched
    /// back through byId, so rows of letters outside the batch are ignored. CCNF rows are attached
    /// before MIF rows, so a letter with both ends up with the MIF. Two letters with the same Id
    /// make Dictionary.Add throw.
    /// </summary>
    public static bool LoadContent(IDbConnection conn, Sql.BaseObject<Letter>.List_t letters)
    {
        uint minId = 0, maxId = 0;
        Dictionary<uint, Letter> byId = new Dictionary<uint, Letter>();
        foreach (Letter letter in letters)
        {
            byId.Add(letter.Id, letter);
            minId = minId > letter.Id ? letter.Id : minId;
            maxId = maxId < letter.Id ? letter.Id : maxId;
        }
        string q = String.Format("select * from ccnf where letter>={0} and letter <= {1}",
            minId, maxId);
        Sql.BaseObject<CCNF>.List_t lc = new Sql.BaseObject<CCNF>.List_t();
        bool ret = Sql.BaseObject<CCNF>.LoadList(SqlMacros.QueryCommand(q, conn, null), lc);
        if (ret)
        {
            foreach (CCNF c in lc)
            {
                uint letterId = c.getUInt("letter");
                Letter lt = byId.ContainsKey(letterId) ? byId[letterId] : null;
                if (lt != null)
                {
                    lt.AddContent(c);
                }
            }

        }
        // Each step runs only if the earlier queries succeeded, so a failure can leave letters
        // with partial content.
        if (ret)
        {
            string q2 = String.Format("select * from mif where letter>={0} and letter <= {1}",
                minId, maxId);
            Sql.BaseObject<MIF>.List_t lm = new Sql.BaseObject<MIF>.List_t();
            ret = Sql.BaseObject<MIF>.LoadList(SqlMacros.QueryCommand(q2, conn, null), lm);
            if (ret)
            {
                foreach (MIF c in lm)
                {
                    uint letterId = c.getUInt("letter");
                    Letter lt = byId.ContainsKey(letterId) ? byId[letterId] : null;
                    if (lt != null)
                    {
                        lt.AddContent(c);
                    }
                }

            }
        }
        if (ret)
        {
            string q3 = String.Format("select * from selrabex_visits where not letter is null and (letter >={0} and letter <= {1})",
                minId, maxId);
            Sql.BaseObject<SELRABEXVisit>.List_t lp = new Sql.BaseObject<SELRABEXVisit>.List_t();
            ret = Sql.BaseObject<SELRABEXVisit>.LoadList(SqlMacros.QueryCommand(q3, conn, null), lp);
            if (ret)
            {
                foreach (SELRABEXVisit c in lp)
                {
                    if (byId.ContainsKey(c.Letter))
                    {
                        // Visits are appended to the existing context list without clearing it
                        // first, unlike LoadContext.
                        byId[c.Letter].AddContext(new Context(c));
                    }
                }
            }
        }

        return ret;
    }

    public static bool Load(IDbConnection conn, uint client, Sql.BaseObject<Letter>.List_t result)
    {
        // Newest letters come first, and content is loaded only if the letter query succeeded.
        bool ret =  LoadList(SqlMacros.QueryCommand($"select * from letters where client = {client} order by date desc", conn, null),
                        result);
        ret = ret? LoadContent(conn, result) : ret;
        return ret;
    }
    public static bool Load(IDbConnection conn, uint id, ref Letter result)
    {
        Sql.BaseObject<Letter>.List_t lts = new Sql.BaseObject<Letter>.List_t();
        bool ret = LoadList(SqlMacros.QueryCommand($"select * from letters where id = {id}", conn, null),
                        lts);
        ret = ret ? LoadContent(conn, lts) : ret;
        // Anything but exactly one row, including a failed query, returns false and leaves result
        // unchanged. The count is checked even when LoadContent failed, so result can be set while
        // false is returned.
        if (lts.Count == 1)
        {
            result = lts[0];
        }
        else
        {
            ret = false;
        }
        return ret;
    }
    public static bool Load(IDbConnection conn, uint client, DateTime from, DateTime to, Sql.BaseObject<Letter>.List_t result)
    {
        bool ret = LoadList(SqlMacros.QueryCommand($"select * from letters where client = {client} and date>={SqlMacros.SqlValue(from)} and date <={SqlMacros.SqlValue(to)} order by id",
                        conn, null), result);
        ret = ret ? LoadContent(conn, result) : ret;
        return ret;
    }
    public static bool Load(IDbConnection conn, DateTime from, DateTime to, Sql.BaseObject<Letter>.List_t result)
    {
        bool ret = LoadList(SqlMacros.QueryCommand($"select * from letters where date>={SqlMacros.SqlValue(from)} and date <={SqlMacros.SqlValue(to)} order by id", conn, null),
                        result);
        ret = ret ? LoadContent(conn, result) : ret;
        return ret;
    }

    /// <summary>
    /// Wraps an item a letter refers to. The only constructor always sets the SELRABEX cancellation
    /// type.
    /// </summary>
    public class Context {
        public enum Types {
            None = 0,
            SELRABEXCancellation = 1,
            SVCancellation = 2,
        }

        private Types type_;
        private object item_;

        /// <summary>
        /// The "selrabex" prefix keeps ids unique across context types, e.g. visit 42 gives
        /// "selrabex42".
        /// </summary>
        public string UID {
            get {
                string ret = "";
                if (type_ == Types.SELRABEXCancellation)
                {
                    SELRABEXVisit v = item_ as SELRABEXVisit;
                    if (v != null)
                    {
                        ret = "selrabex" + v.Id.ToString();
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Returns an empty string for other types or a missing visit; otherwise the visit date is
        /// formatted as MM/dd/yyyy with slashes.
        /// </summary>
        public string Text {
            get {
                string ret = "";
                if (type_ == Types.SELRABEXCancellation)
                {
                    SELRABEXVisit v = item_ as SELRABEXVisit;
                    if (v != null)
                    {
                        ret = "PCS Visit Canceled " + DTime.ToMMddyyyy(v.Date, "/");
                    }
                }
                return ret;
            }
        }

        public Context(SELRABEXVisit v) {
            type_ = Types.SELRABEXCancellation;
            item_ = v;
        }
        /// <summary>
        /// Writes the link on the visit row itself: a positive letter id is stored, while 0 stores
        /// null and detaches the visit. Any context type other than SELRABEXCancellation returns
        /// false, which fails the whole Save.
        /// </summary>
        public bool SaveLetter(uint letter, IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool ret = false;
            if (type_ == Types.SELRABEXCancellation)
            {
                ret = (item_ as SELRABEXVisit).DBUpdate(conn, tran, "letter", letter > 0? (object)letter : null, ref err);
            }
            return ret;
        }
    }
    /// <summary>
    /// Reloads only this letter's visits and discards both pending additions and pending removals,
    /// so unsaved changes made before this call are lost.
    /// </summary>
    public bool LoadContext(IDbConnection conn)
    {
        context_.Clear();
        removedContext_.Clear();
        Sql.BaseObject<SELRABEXVisit>.List_t lp = new Sql.BaseObject<SELRABEXVisit>.List_t();
        bool ret = Sql.BaseObject<SELRABEXVisit>.LoadList(SqlMacros.QueryCommand("select * from selrabex_visits where letter = " + Id.ToString(), conn, null), lp);
        if (ret)
        {
            foreach (SELRABEXVisit c in lp)
            {
                context_.Add(new Context(c));
            }
        }

        return ret;
    }
    public List<Context> ContextList {
        get { return context_; }
    }
    public void AddContext(Context c)
    {
        context_.Add(c);
    }
    /// <summary>
    /// The visit is only queued here; its link is cleared in the database on the next Save.
    /// </summary>
    public void RemoveContext(Context c)
    {
        removedContext_.Add(c);
        context_.Remove(c);
    }
    public struct Info {
        public DTime dd1, dd2, dd3;
        public string t1, t2, t3;
        public string Name;
    }
}

public partial class MIF : Sql.IdObject<MIF>
{
    public override uint GetHistoryType()
    {
        return 8u;
    }

    public MIF() { }
    /// <summary>
    /// Runs parallel to CheckKeys: the title at index i belongs to the key at the same index, so
    /// index 7, "Service not delivered", is checked when c_checks contains 'H'.
    /// </summary>
    public static string[] CheckTitles = {
        "Recommendation for Change in Service",
        "Change in frequency/units SOURCE",
        "Approved by SCM or PM",
        "Change in Member's financial status",
        "Change of Phisician/Case Manager",
        "Hospitalization",
        "Other",
        "Service not delivered",
        "FYI",
    };
    public static char[] CheckKeys = "ABCDEFGHJ".ToCharArray();

    public enum Types
    {
        Initial = 1,
        Change = 2,
        Discharge = 3,
        FYI = 4,
    }

    public enum WayDir
    {
        FromProvider = 1,
        ToProvider = 0,
    }

    protected override string DBTable()
    {
        return "mif";
    }

    /// <summary>
    /// Fills the header fields from the client and sets defaults, with c_checks empty so that no
    /// box starts checked. A null case manager name is stored as an empty string.
    /// </summary>
    public MIF(Client c, DateTime date, Types type)
    {
        set("date", new DTime(date));
        set("client", c.Id);
        set("member", $"{c.LastName}, {c.FirstName}");
        set("medicaid", c.get("Medicaid"));
        set("cmname", CaseManagerService.GetName(c) ?? "");
        set("type", (uint)type);

        // Default settings
        set("serviceType", (uint)MIF.ServiceTypes.HHAide);
        set("direction", (uint)MIF.WayDir.FromProvider);
        set("resp", (uint)MIF.Reasonability.Reasonable);
        set("c_checks", "");
        set("provider", Company.SELRABEXName);

    }

    public Types Type { get { return (Types)getUInt("type"); } }

    /// <summary>
    /// Out-of-range indexes return false instead of throwing; for example, CCheck(8) tests key 'J',
    /// while CCheck(9) is false.
    /// </summary>
    public bool CCheck(int index)
    {
    return index >= 0 && index < CheckKeys.Length && CCheck(CheckKeys[index]);
    }

    public bool CCheck(char c)
    {
        // A null c_checks counts as no box checked.
        object ch = @get("c_checks");
        if (ch != null && (ch as string).Contains(c))
        {
            return true;
        }
        return false;
    }
}

public class PrintRecord : Sql.IdObject<PrintRecord>
{
    /// <summary>
    /// Loads the row with the largest id for this type and printId. Single quotes in type are
    /// doubled for the SQL literal, and a null type becomes an empty literal.
    /// </summary>
    public static bool LoadLastRecord(IDbConnection conn, string type, uint printId, ref PrintRecord rec)
    {
        return Sql.BaseObject<PrintRecord>.LoadOne(
            SqlMacros.QueryCommand($@"select * from print_records where id in ( select max(pr.id) from print_records pr where type = '{type?.Replace("'", "''")}' and printId = {printId})", conn, null),
            ref rec);
    }

    public static bool LoadRecords(IDbConnection conn, string type, uint printId, Sql.BaseObject<PrintRecord>.List_t result)
    {
        // The list is cleared first, so it holds only this query's rows.
        result.Clear();
        return LoadList(
            SqlMacros.QueryCommand($@"select * from print_records where type = '{type?.Replace("'", "''")}' and printId = {printId}", conn, null),
            result);
    }

    public string Type {
        get { return getString("type"); }
    }
    public string PrintCode {
        get { return getString("printCode"); }
    }
    public uint PrintId {
        get { return getUInt("printId"); }
    }

    public PrintRecord() { }
    public PrintRecord(string type, uint id, string code)
    {
        set("type", type);
        // An id of 0 is stored as null in printId.
        if (id > 0)
        {
            set("printId", id);
        } else
        {
            set("printId", null);
        }
        if (code.Length > 0)
        {
            set("printCode", code);
        } else
        {
            set("printCode", code);
        }
        set("userId", (uint)CommonUserService.Current.UserId);
    }

    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    /// <summary>
    /// Inserts only when the record has no id yet; an already saved record returns false and leaves
    /// err unchanged. The new id comes back from InsertRow and is stored in id_.
    /// </summary>
    public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool ret = false;
        if (id_ <= 0)
        {
            string s = SqlMacros.InsertQuery("print_records", values_,
                "id date");
            long id = 0;
            ret = Sql.InsertRow(SqlMacros.QueryCommand(s, conn, tran), ref id, ref err);
            if (ret)
            {
                id_ = (uint)id;
            }
        }
        return ret;
    }


    public string UserName {
        get
        {
            return CommonUserService.GetUserName((int)getUInt("userId"));
        }
    }

    public string PrintDate {
        get
        {
            // A date value that is not a DTime is passed on as null.
            return DTime.ToMMddyyyyHHmmSS(@get("date") as DTime, "/");
        }
    }
}
