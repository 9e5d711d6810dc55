using System;
using System.Data;

/// <summary>
/// A command whose values are bound as the parameters @p0, @p1, ... in their order.
/// </summary>
internal static class DomainQuery
{
    public static IDbCommand Command(string query, IDbConnection conn, params object[] values)
    {
        return Record.Command(query, conn, null, values);
    }
}
