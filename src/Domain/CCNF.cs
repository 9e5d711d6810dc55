using System;

/// <summary>
/// A client care notification form, the content of a CCNF letter (table ccnf).
/// </summary>
public class CCNF : Sql.IdObject<CCNF>
{
    public enum Types
    {
        Initial = 1,
        Termination = 2,
    }

    public CCNF() { }
    public CCNF(Client client, DateTime date, Types type)
    {
        set("date", new DTime(date));
        set("client", client.Id);
        set("type", (uint)type);
    }

    public int Version
    {
        get { return getInt("version"); }
        set { set("version", value); }
    }
}
