/*
 * Keeps every row of cancel_reasons in two static lookups, one by id and one by code. Both are
 * filled on first use by Init through LoadList and then shared by all callers. Find and Items call
 * Init first, so the table is read once unless LoadList is called again, which rebuilds both
 * lookups from scratch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

public class CancelReason : Sql.IdObject<CancelReason>
{
    private static void Init()
    {
        // Only a null id lookup triggers a load. An empty table still counts as loaded, because
        // LoadList assigns a new dictionary before querying.
        if (idList_ == null) {
            using (IDbConnection conn = DBUtils.OpenConnection) LoadList(conn, null);
        }
    }

    public static CancelReason Find(uint id)
    {
        Init();
       if (idList_ == null || !idList_.ContainsKey(id))
        {
            return null;
        }
        return idList_[id];
    }
    public static CancelReason Find(string code)
    {
        Init();
        if (codeList_ == null || !codeList_.ContainsKey(code))
        {
            return null;
        }
        return codeList_[code];
    }


    private static Sql.BaseObject<CancelReason>.Dict_t idList_;
    private static Dictionary<string, CancelReason> codeList_;

    public string Code {
        get { return getString("code"); }
    }
    public string Name {
        get { return getString("name"); }
    }
    public int MCode {
        get { return getInt("mcode"); }
    }
    public string FullName {
        get { return $"{Code} - {Name}"; }
    }

    public static Sql.BaseObject<CancelReason>.List_t Items {
        get {
            Init();
            Sql.BaseObject<CancelReason>.List_t l = new Sql.BaseObject<CancelReason>.List_t();
            // Returns a new list on each call, so callers can change it without touching the
            // cache.
            l.AddRange(idList_.Values);
            return l;
        }
    }
    public static bool LoadList(IDbConnection conn, IDbTransaction tran)
    {
        idList_ = new Sql.BaseObject<CancelReason>.Dict_t();
        codeList_ = new Dictionary<string, CancelReason>();
        bool ret =  LoadDict(SqlMacros.QueryCommand($"select * from cancel_reasons", conn, tran), idList_);
        if (ret) {
            foreach(CancelReason r in idList_.Values)
            {
                // If two rows share a code, the one enumerated last wins, so Find(code) returns
                // one of them while Items still lists both.
                codeList_[r.Code] = r;
            }
        }
        return ret;
    }

}
