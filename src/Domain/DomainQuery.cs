using System;
using System.Data;

/// <summary>
/// A command whose values are bound as the parameters @p0, @p1, ... in their order.
/// </summary>
internal static class DomainQuery
{
    public static IDbCommand Command(string query, IDbConnection conn, params object[] values)
    {
        IDbCommand cmd = SqlMacros.QueryCommand(query, conn);
        for (int i = 0; i < values.Length; i++)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = "@p" + i;
            p.Value = values[i] ?? DBNull.Value;
            cmd.Parameters.Add(p);
        }
        return cmd;
    }
}
