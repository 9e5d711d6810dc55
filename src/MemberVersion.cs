/*
 * Caches member_versions rows in a static in-memory dictionary keyed by client, then year, then
 * code, so lookups need no query. Load clears the cache, reads the table, files each row through
 * Add, and then derives extra "CP" entries from cached ones. Get results are complete only after
 * Load has run.
 */
using System.Collections.Generic;
using System.Data;

using static Sql;

public class MemberVersion : IdObject<MemberVersion>
{
    private static ClientDict_t cd_ = new ClientDict_t();

    public string Code { get { return getString("code"); } }

    public DTime Date { get { return getDate("date"); } }

    public string Text { get { return getString("text"); } }

    public uint Year { get { return getUInt("year"); } }

    public uint ClientId { get { return getUInt("client"); } }

    public static void Remove(MemberVersion mv)
    {
        // A missing client, year or code makes this a no-op. Inner dictionaries left empty stay in
        // place.
        if (cd_.ContainsKey(mv.ClientId) && cd_[mv.ClientId].ContainsKey(mv.Year))
            if (cd_[mv.ClientId][mv.Year].ContainsKey(mv.Code))
                cd_[mv.ClientId][mv.Year].Remove(mv.Code);
    }

    public static void Add(MemberVersion mv)
    {
        if (!cd_.ContainsKey(mv.ClientId))
            cd_[mv.ClientId] = new YearDict_t();
        if (!cd_[mv.ClientId].ContainsKey(mv.Year))
            cd_[mv.ClientId][mv.Year] = new CodeDict_t();
        // The first record for a given client, year and code wins; a later duplicate is ignored
        // rather than replacing it.
        if (!cd_[mv.ClientId][mv.Year].ContainsKey(mv.Code))
            cd_[mv.ClientId][mv.Year][mv.Code] = mv;
    }

    public static MemberVersion Get(uint client, uint year, string code)
    {
        // A missing level at any depth yields null rather than an exception.
        YearDict_t yd = cd_.ContainsKey(client) ? cd_[client] : null;
        if (yd != null)
        {
            CodeDict_t cd = yd.ContainsKey(year) ? yd[year] : null;
            if (cd != null)
                return cd.ContainsKey(code) ? cd[code] : null;
        }
        return null;
    }

    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }
    protected override string DBTable()
    {
        return "member_versions";
    }

    public static bool Load(IDbConnection conn)
    {
        cd_.Clear();
        List_t lst = new List_t();
        bool success = LoadList(SqlMacros.QueryCommand("select * from member_versions", conn, null), lst);
        // All rows are cached before the second pass, because that pass reads the "MV" record of
        // the same client and year through Get.
        foreach (MemberVersion mv in lst)
            Add(mv);
        foreach (MemberVersion mv in lst)
        {
            // temp fix. simply create EOC record as a copy of MV record
            if (mv.Id == 0 && mv.Code == "F5588")
            {
                // The derived entry has Id 0 and is only cached, not written. Its text stays unset
                // when no "MV" record exists, and Add skips it if a "CP" entry for that client and
                // year is already cached.
                MemberVersion eoc = new MemberVersion();
                eoc.set("client", mv.ClientId);
                eoc.set("code", "CP");
                eoc.set("date", mv.Date);
                eoc.set("year", mv.Year);
                MemberVersion mvRecord = Get(mv.ClientId, mv.Year, "MV");
                if (mvRecord != null)
                    eoc.set("text", mvRecord.Text);
                Add(eoc);
            }
        }
        return success;
    }

    public class CodeDict_t : Dictionary<string, MemberVersion> { }
    public class YearDict_t : Dictionary<uint, CodeDict_t> { }
    public class ClientDict_t : Dictionary<uint, YearDict_t> { }
}
