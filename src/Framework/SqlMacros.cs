using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using MySqlConnector;

/// <summary>
/// Builds commands and SQL literals (MariaDB dialect).
/// </summary>
public class SqlMacros
{
    protected SqlMacros() { }

    public static IDbCommand QueryCommand(string query, IDbConnection conn)
    {
        return QueryCommand(query, conn, null);
    }
    public static IDbCommand QueryCommand(string query, IDbConnection conn, IDbTransaction tran)
    {
        IDbCommand cmd = conn.CreateCommand();
        cmd.CommandText = query;
        cmd.Transaction = tran;
        return cmd;
    }

    /// <summary>
    /// The value as an SQL literal: null, a quoted and escaped string, a quoted date and time, a
    /// number.
    /// </summary>
    public static string SqlValue(object value)
    {
        if (value == null || value is DBNull)
            return "null";
        if (value is DTime)
            value = ((DTime)value).Value;
        if (value is DateTime)
            return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        if (value is bool)
            return (bool)value ? "1" : "0";
        if (value is Enum)
            return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
        if (value is string || value is char)
            return "'" + value.ToString().Replace("\\", "\\\\").Replace("'", "''") + "'";
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    // a value typed into a field of an edited table: empty text is null unless the field is not-null
    public static string SqlValue(object value, string field, DataModel.TableFormat format)
    {
        return value as string == "" && !format.IsNotNull(field) ? "null" : SqlValue(value);
    }

    // INSERT text of the values but the excluded fields (names separated by spaces or commas)
    public static string InsertQuery(string table, Dictionary<string, object> values, string excludedFields)
    {
        string[] excluded = (excludedFields ?? "").Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> cols = values.Keys.Where(k => !excluded.Contains(k, StringComparer.OrdinalIgnoreCase)).ToList();
        return string.Format("INSERT INTO {0}({1}) VALUES({2})", table,
            string.Join(",", cols.Select(c => "`" + c + "`")), string.Join(",", cols.Select(c => SqlValue(values[c]))));
    }
}

public static class SqlValueExtensions
{
    public static string SqlValue(this DateTime value)
    {
        return SqlMacros.SqlValue(value);
    }
}

/// <summary>
/// Connections to the program's database, from the connection string "main" of the settings file.
/// </summary>
public static class DBUtils
{
    // a new open connection on each use
    public static IDbConnection OpenConnection
    {
        get { return Open("main"); }
    }
    public static IDbTransaction BeginTransaction(IDbConnection conn)
    {
        return conn.BeginTransaction();
    }
    internal static IDbConnection Open(string name)
    {
        MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        conn.Open();
        return conn;
    }
}

/// <summary>
/// Connections to the billing data (eligibility), from the connection string "billing".
/// </summary>
public static class BillingDBUtils
{
    public static IDbConnection OpenBillingConnection
    {
        get { return DBUtils.Open("billing"); }
    }
    public static void CloseBillingConnection(IDbConnection conn)
    {
        conn.Close();
    }
}

public static class CommonUtils
{
    // a number as written here ("1,234.50"); text that is no number gives 0
    public static double ToDouble(string text)
    {
        double d;
        return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
    }
}
