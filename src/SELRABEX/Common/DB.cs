using System.Data;

namespace SELRABEX.Common
{
    /// <summary>
    /// Commands of SQL text on the program's database.
    /// </summary>
    public static class DB
    {
        public static IDbTransaction BeginTransaction(IDbConnection conn)
        {
            return DBUtils.BeginTransaction(conn);
        }
        // runs the text (one or more statements); true when it touched a row
        public static bool ExecuteOnRow(IDbConnection conn, IDbTransaction tran, string query, ref string err)
        {
            return Sql.ExecuteOnRow(SqlMacros.QueryCommand(query, conn, tran), ref err);
        }
    }

    public static class Logger
    {
        public static void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}
