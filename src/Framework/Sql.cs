using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

/// <summary>
/// The data layer: records read from and written to MariaDB, and helpers that run commands.
/// </summary>
public class Sql
{
    protected Sql() { }

    /// <summary>
    /// A row kept as column values; Read fills it from a reader, InitMembers completes it once the
    /// reader is closed.
    /// </summary>
    public abstract class BaseObject<T> : Record where T : BaseObject<T>, new()
    {
        public class List_t : List<T> { }
        public class Dict_t : Dictionary<uint, T> { }

        public Dictionary<string, object> DbValues { get { return values_; } }

        public virtual bool Read(IDataReader r)
        {
            return ReadAllMembers(r);
        }
        public virtual bool InitMembers(IDbConnection conn, IDbTransaction tran)
        {
            return true;
        }
        // the table of the record; by default the class name in lower case
        protected virtual string DBTable()
        {
            return typeof(T).Name.ToLowerInvariant();
        }
        // a type above 0 makes every save write a history row
        public virtual uint GetHistoryType()
        {
            return 0;
        }
        public virtual int GetHistoryRefValue()
        {
            return 0;
        }

        protected bool ReadAllMembers(IDataReader r)
        {
            ReadValues(r);
            AfterRead();
            return true;
        }
        protected virtual void AfterRead() { }

        protected static void ReadUInt(IDataReader r, string column, ref uint value)
        {
            object v = r[column];
            if (!(v is DBNull)) value = Convert.ToUInt32(v);
        }
        protected static void ReadULong(IDataReader r, string column, ref ulong value)
        {
            object v = r[column];
            if (!(v is DBNull)) value = Convert.ToUInt64(v);
        }
        protected static void ReadString(IDataReader r, string column, ref string value)
        {
            object v = r[column];
            if (!(v is DBNull)) value = Convert.ToString(v);
        }
        protected static void ReadString(IDataReader r, string column, ref string value, string defaultValue)
        {
            object v = r[column];
            value = v is DBNull ? defaultValue : Convert.ToString(v);
        }
        protected static void ReadDTime(IDataReader r, string column, ref DTime value)
        {
            object v = r[column];
            value = v is DBNull ? null : new DTime(Convert.ToDateTime(v));
        }
        protected static void ReadFloat(IDataReader r, string column, ref float value)
        {
            object v = r[column];
            if (!(v is DBNull)) value = Convert.ToSingle(v);
        }
        protected static void ReadDateTime(IDataReader r, string column, ref DateTime value)
        {
            object v = r[column];
            if (!(v is DBNull)) value = Convert.ToDateTime(v);
        }

        public static bool LoadList(IDbCommand cmd, List_t result)
        {
            return Sql.LoadList<T>(cmd, result);
        }
        public static bool LoadDict(IDbCommand cmd, Dict_t result)
        {
            List_t l = new List_t();
            bool ok = LoadList(cmd, l);
            foreach (T t in l)
                result[t.getUInt("id")] = t;
            return ok;
        }
        // false when the query fails or finds no row
        public static bool LoadOne(IDbCommand cmd, ref T result)
        {
            List_t l = new List_t();
            if (!LoadList(cmd, l) || l.Count == 0)
                return false;
            result = l[0];
            return true;
        }

        // inserts a record without an id, updates one that has it; a record with a history type
        // also writes its history row
        public bool DBSave(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            bool ok;
            if (RowId > 0)
                ok = UpdateValues(DBTable(), RowId, conn, tran, ref err);
            else
            {
                long newId = 0;
                ok = InsertValues(DBTable(), conn, tran, ref newId, ref err);
                if (ok)
                    RowId = (uint)newId;
            }
            if (ok && GetHistoryType() > 0)
            {
                string text = string.Join("; ", values_.Select(kv => kv.Key + "=" + SqlMacros.SqlValue(kv.Value)));
                var h = new SELRABEX.Entities.Persistence.HistoryRecord(RowId, GetHistoryType(), text,
                    (uint)KDC.Persistence.Facade.Common.CommonUserService.Current.UserId, GetHistoryRefValue());
                ok = Record.Execute(SqlMacros.QueryCommand(h.DBInsertQuery, conn, tran), ref err) > 0;
            }
            return ok;
        }
        // sets one column and writes it alone
        public bool DBUpdate(IDbConnection conn, IDbTransaction tran, string member, object value, ref string err)
        {
            set(member, value);
            return UpdateValues(DBTable(), RowId, conn, tran, ref err, member);
        }
        protected virtual uint RowId
        {
            get { return getUInt("id"); }
            set { set("id", value); }
        }
    }

    /// <summary>
    /// A record with a numeric key, the id column.
    /// </summary>
    public abstract class IdObject<T> : BaseObject<T> where T : IdObject<T>, new()
    {
        protected uint id_;
        public uint Id
        {
            get { return id_; }
            set { id_ = value; }
        }
        protected override uint RowId
        {
            get { return id_; }
            set { id_ = value; }
        }
        protected override void AfterRead()
        {
            id_ = getUInt("id");
        }
    }

    /// <summary>
    /// Makes records of a kind chosen per row.
    /// </summary>
    public abstract class Factory<T>
    {
        public abstract T Create(IDataReader r);
        public abstract T Create();
    }

    /// <summary>
    /// Reads every row (Read), closes the reader, then lets each record complete itself
    /// (InitMembers) on the same connection. False when the command fails.
    /// </summary>
    public static bool LoadList<T>(IDbCommand cmd, List<T> result) where T : BaseObject<T>, new()
    {
        List<T> read = new List<T>();
        try
        {
            using (IDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    T t = new T();
                    if (t.Read(r))
                        read.Add(t);
                }
            }
            foreach (T t in read)
                if (t.InitMembers(cmd.Connection, cmd.Transaction))
                    result.Add(t);
            return true;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return false;
        }
    }

    // Runs an insert (possibly after other statements); gives the id it made.
    public static bool InsertRow(IDbCommand cmd, ref long newId, ref string err)
    {
        if (Record.Execute(cmd, ref err) < 0)
            return false;
        IDbCommand last = SqlMacros.QueryCommand("select last_insert_id()", cmd.Connection, cmd.Transaction);
        newId = Convert.ToInt64(last.ExecuteScalar());
        return true;
    }
    // true when the command touched a row
    public static bool ExecuteOnRow(IDbCommand cmd, ref string err)
    {
        int n = Record.Execute(cmd, ref err);
        if (n == 0)
            err = "No row was changed.";
        return n > 0;
    }
    public static bool ExecuteOnRow(string query, ref string err)
    {
        using (IDbConnection conn = DBUtils.OpenConnection)
            return ExecuteOnRow(SqlMacros.QueryCommand(query, conn, null), ref err);
    }
    // the rows deleted, -1 on failure
    public static int DeleteRows(IDbCommand cmd, ref string err)
    {
        return Record.Execute(cmd, ref err);
    }
    // the columns of the reader that the format lists, in the reader's order
    public static List<string> FieldList(IDataReader r, DataModel.TableFormat format)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < r.FieldCount; ++i)
            if (format.HasField(r.GetName(i)))
                list.Add(r.GetName(i));
        return list;
    }
    public static void copy(Dictionary<string, object> from, Dictionary<string, object> to, string[] except = null)
    {
        foreach (KeyValuePair<string, object> kv in from)
            if (except == null || !except.Contains(kv.Key))
                to[kv.Key] = kv.Value;
    }
}

/// <summary>
/// A row of any query (select distinct code, text ...).
/// </summary>
public class DBObject : Sql.BaseObject<DBObject> { }

namespace DBMapper
{
    // the data layer under its second name
    public class SQL : Sql { }
}

namespace KDC.DBMapper
{
    public class Oracle : Sql { }
    public class OracleMacros : SqlMacros { }
}
