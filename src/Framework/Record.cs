using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

/// <summary>
/// A row as a bag of column values (column names are case-insensitive); the common base of both
/// record kinds, Sql.BaseObject and CMN.DBItem.
/// </summary>
public class Record
{
    protected Dictionary<string, object> values_ = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public object get(string member)
    {
        object v;
        return values_.TryGetValue(member, out v) ? v : null;
    }
    public void set(string member, object value)
    {
        values_[member] = value is DBNull ? null : value;
    }
    public object getValue(string member)
    {
        return get(member);
    }
    public object this[string member]
    {
        get { return get(member); }
        set { set(member, value); }
    }
    public string getString(string member)
    {
        object v = get(member);
        return v == null ? "" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
    }
    public uint getUInt(string member)
    {
        return getUInt(member, 0);
    }
    public uint getUInt(string member, uint defaultValue)
    {
        object v = get(member);
        return v == null || v is string s && s.Length == 0 ? defaultValue : Convert.ToUInt32(v);
    }
    public int getInt(string member)
    {
        return getInt(member, 0);
    }
    public int getInt(string member, int defaultValue)
    {
        int? v = getNullInt(member);
        return v ?? defaultValue;
    }
    public int? getNullInt(string member)
    {
        object v = get(member);
        return v == null || v is string s && s.Length == 0 ? (int?)null : Convert.ToInt32(v);
    }
    public float getFloat(string member, float defaultValue)
    {
        object v = get(member);
        return v == null || v is string s && s.Length == 0 ? defaultValue : Convert.ToSingle(v);
    }
    public DTime getDate(string member)
    {
        object v = get(member);
        if (v is DTime)
            return (DTime)v;
        if (v is DateTime)
            return new DTime((DateTime)v);
        return null;
    }

    // Reads every column of the current row; a date or date-time column reads as a DTime.
    protected void ReadValues(IDataReader r)
    {
        for (int i = 0; i < r.FieldCount; ++i)
        {
            object v = r.IsDBNull(i) ? null : r.GetValue(i);
            set(r.GetName(i), v is DateTime ? new DTime((DateTime)v) : v);
        }
    }

    // The value as a command parameter takes: a DTime as its DateTime, an enum as its number.
    protected static object DbValue(object value)
    {
        if (value == null)
            return DBNull.Value;
        if (value is DTime)
            return ((DTime)value).Value;
        if (value is Enum)
            return Convert.ToInt64(value);
        return value;
    }

    // a command whose values are bound as the parameters @p0, @p1, ... in their order
    internal static IDbCommand Command(string text, IDbConnection conn, IDbTransaction tran, IEnumerable<object> values)
    {
        IDbCommand cmd = SqlMacros.QueryCommand(text, conn, tran);
        int i = 0;
        foreach (object v in values)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = "@p" + i++;
            p.Value = DbValue(v);
            cmd.Parameters.Add(p);
        }
        return cmd;
    }

    // INSERT of every value but id; gives the new id.
    protected bool InsertValues(string table, IDbConnection conn, IDbTransaction tran, ref long id, ref string err)
    {
        List<string> cols = values_.Keys.Where(k => !k.Equals("id", StringComparison.OrdinalIgnoreCase)).ToList();
        string text = string.Format("insert into {0} ({1}) values ({2})", table,
            string.Join(",", cols.Select(c => "`" + c + "`")), string.Join(",", cols.Select((c, i) => "@p" + i)));
        return Sql.InsertRow(Command(text, conn, tran, cols.Select(c => values_[c])), ref id, ref err);
    }

    // UPDATE of the given columns (all but id when none are given) of the row with this id.
    protected bool UpdateValues(string table, uint id, IDbConnection conn, IDbTransaction tran, ref string err, params string[] columns)
    {
        List<string> cols = columns.Length > 0 ? columns.ToList() : values_.Keys.Where(k => !k.Equals("id", StringComparison.OrdinalIgnoreCase)).ToList();
        string text = string.Format("update {0} set {1} where id = @p{2}", table,
            string.Join(",", cols.Select((c, i) => "`" + c + "`=@p" + i)), cols.Count);
        return Execute(Command(text, conn, tran, cols.Select(c => get(c)).Concat(new object[] { id })), ref err) >= 0;
    }

    protected static bool DeleteRow(string table, uint id, IDbConnection conn, IDbTransaction tran, ref string err)
    {
        return Execute(Command("delete from " + table + " where id = @p0", conn, tran, new object[] { id }), ref err) >= 0;
    }

    // Runs a command; gives the rows it touched, or -1 with the error.
    internal static int Execute(IDbCommand cmd, ref string err)
    {
        try
        {
            return cmd.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            err = e.Message;
            return -1;
        }
    }

    // Ends a transaction of its own: commits what worked, rolls back and shows the error otherwise.
    protected static bool Finish(IDbTransaction tran, bool ok, string err)
    {
        if (ok)
            tran.Commit();
        else
        {
            tran.Rollback();
            System.Windows.Forms.MessageBox.Show(err, "Database", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        return ok;
    }
}
