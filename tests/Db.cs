/*
 * Runs parameterised SQL for test setup and checks, opening and disposing its own connection per
 * call. Exec returns the affected row count and Scalar the first column of the first row.
 */
using System.Data;

// Seeds and reads rows for the tests, on the program's own connection.
static class Db
{
    public static int Exec(string sql, params object[] values)
    {
        using (IDbConnection conn = DBUtils.OpenConnection)
        {
            IDbCommand cmd = Command(conn, sql, values);
            return cmd.ExecuteNonQuery();
        }
    }
    public static object Scalar(string sql, params object[] values)
    {
        using (IDbConnection conn = DBUtils.OpenConnection)
            return Command(conn, sql, values).ExecuteScalar();
    }
    private static IDbCommand Command(IDbConnection conn, string sql, object[] values)
    {
        IDbCommand cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < values.Length; ++i)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = "@p" + i;
            p.Value = values[i] ?? System.DBNull.Value;
            cmd.Parameters.Add(p);
        }
        return cmd;
    }
}
