/*
 * Gives CMN record types list and dictionary loading, cloning, and create, update and delete
 * against a table named by a static per-type setting, plus one shared connection. LoadList reads
 * each row into a new T, and LoadDict builds on it keyed by Id. DBSaveMessage and DBDeleteMessage
 * start their own transaction and pass the outcome and error text to Finish. A zero Id is what
 * sends a save to insert rather than update.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CMN
{
    /// <summary>
    /// A record of the CMN data layer: its table is a static setting of the record type, its key the
    /// id column.
    /// </summary>
    public class DBItem<T> : Record where T : DBItem<T>, new()
    {
        public class List_t : List<T> { }
        public class Dict_t : Dictionary<uint, T> { }

        /// <summary>
        /// This is a static member of a generic type, so each closed DBItem&lt;T&gt; keeps its own
        /// value; ExpiredValue sets it in its static constructor. DBCreate, DBUpdate and DBDelete
        /// read it as the table name, so a type that never sets it passes null.
        /// </summary>
        public static string DBTable { get; set; }

        public uint Id
        {
            get { return getUInt("id"); }
            set { set("id", value); }
        }

        public static bool LoadList(IDbCommand cmd, List_t result)
        {
            // Rows added before an exception stay in result. A false return can therefore come
            // with a partly filled list.
            try
            {
                using (IDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        T t = new T();
                        t.ReadValues(r);
                        result.Add(t);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return false;
            }
        }
        public static bool LoadDict(IDbCommand cmd, Dict_t result)
        {
            List_t l = new List_t();
            bool ok = LoadList(cmd, l);
            // A later row with the same id replaces an earlier one. After a failed load, the rows
            // read so far are still added before false is returned.
            foreach (T t in l)
                result[t.Id] = t;
            return ok;
        }

        public virtual void CloneFrom(T source)
        {
            // The value dictionary is copied into a new case-insensitive one, so set calls on the
            // clone leave the source unchanged. The stored value objects themselves are shared by
            // both.
            values_ = new Dictionary<string, object>(source.values_, StringComparer.OrdinalIgnoreCase);
        }
        public virtual T Clone()
        {
            T t = new T();
            t.CloneFrom((T)this);
            return t;
        }

        public bool DBCreate(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            long id = 0;
            bool ok = InsertValues(DBTable, conn, tran, ref id, ref err);
            // The key comes back as a long and is narrowed to uint. Id is changed only when the
            // insert succeeds.
            if (ok)
                Id = (uint)id;
            return ok;
        }
        public bool DBUpdate(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return UpdateValues(DBTable, Id, conn, tran, ref err);
        }
        public bool DBDelete(IDbConnection conn, IDbTransaction tran, ref string err)
        {
            return DeleteRow(DBTable, Id, conn, tran, ref err);
        }
        // saves in a transaction of its own and shows a failure
        public bool DBSaveMessage(IDbConnection conn)
        {
            string err = "";
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            // Arguments are evaluated left to right, so the create or update runs and fills err
            // before err is passed to Finish.
            return Finish(tran, Id == 0 ? DBCreate(conn, tran, ref err) : DBUpdate(conn, tran, ref err), err);
        }
        public bool DBDeleteMessage(IDbConnection conn)
        {
            string err = "";
            IDbTransaction tran = DBUtils.BeginTransaction(conn);
            return Finish(tran, DBDelete(conn, tran, ref err), err);
        }
    }

    /// <summary>
    /// The connection the CMN parts share, opened on first use.
    /// </summary>
    public static class Adapt
    {
        public static IDbConnection Open
        {
            get
            {
                // A connection that is missing or no longer open is replaced by a newly opened
                // one.
                if (conn_ == null || conn_.State != ConnectionState.Open)
                    conn_ = DBUtils.OpenConnection;
                return conn_;
            }
        }
        private static IDbConnection conn_;
    }
}

namespace CMN.DB
{
    public static class Format
    {
        public static string Value(object value)
        {
            return SqlMacros.SqlValue(value);
        }
    }
}
