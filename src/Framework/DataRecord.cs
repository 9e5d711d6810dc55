using System.Collections.Generic;
using System.Data;

/// <summary>
/// A coded field value: a row (owner, code, text) of a table of such rows.
/// </summary>
public class DataRecord : Sql.BaseObject<DataRecord>
{
    public string Value { get { return getString("text"); } }

    /// <summary>
    /// Reads the coded field values of one table.
    /// </summary>
    public class Manager
    {
        private readonly string table_;

        public Manager(string table)
        {
            table_ = table;
        }

        /// <summary>
        /// The values of an owner by code; of a code written twice the last one counts.
        /// </summary>
        public Dictionary<string, DataRecord> Load(uint owner)
        {
            List_t rows = new List_t();
            using (IDbConnection conn = DBUtils.OpenConnection)
                LoadList(DomainQuery.Command("select * from " + table_ + " where owner = @p0 order by id", conn, owner), rows);
            Dictionary<string, DataRecord> result = new Dictionary<string, DataRecord>();
            foreach (DataRecord r in rows)
                result[r.getString("code")] = r;
            return result;
        }
    }

    /// <summary>
    /// A row of a form layout: a group's title, or cells separated by "|" where [code] stands for
    /// the field of that code.
    /// </summary>
    public class Field
    {
        public readonly int Group = -1;
        public readonly string Text;

        public Field(int group, string title) : this(title)
        {
            Group = group;
        }

        public Field(string text)
        {
            Text = text;
        }
    }
}
