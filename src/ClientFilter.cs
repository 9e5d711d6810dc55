/*
 * Loads a user's client filter row and fills the name letter and the program id list from it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using KDC.Persistence;

public class ClientFilter
{
    // new 06/07/17
    public bool LoadForUser(IDbConnection conn, IDbTransaction tran, uint user)
    {
        DBObject filter = new DBObject();
        bool ok = Sql.BaseObject<DBObject>.LoadOne(SqlMacros.QueryCommand("select * from client_filters where userId = "+ user.ToString(), conn, tran), ref filter);
        if (ok)
        {
            NameLetter = filter.getString("name");
            // The program column is split on commas and spaces, so "3, 7,12" gives 3, 7 and 12.
            string[] ids = filter.getString("program").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in ids)
            {
                // Ids are appended to any already in Programs, and a non-numeric entry makes
                // Convert.ToUInt32 throw.
                Programs.Add(Convert.ToUInt32(id));
            }
        }
        return ok;
    }
    public DateTime dateFrom = DateTime.Now;
    public DateTime dateTo = DateTime.Now;
    public string NameLetter = "";
    public List<uint> Programs = new List<uint>();
}
