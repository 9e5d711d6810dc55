using System;
using System.Collections.Generic;
using System.Data;
using DataModel;

/// <summary>
/// What the employee form shows besides the employee's row: expiring credentials and enrollments.
/// </summary>
public partial class Employee
{
    private ExpiredValues_t expired_;

    // the employee's credentials by kind, read on first use
    public ExpiredValues_t ExpiredValues
    {
        get
        {
            if (expired_ == null)
            {
                expired_ = new ExpiredValues_t();
                ExpiredValue.List_t list = new ExpiredValue.List_t();
                using (IDbConnection conn = DBUtils.OpenConnection)
                    ExpiredValue.LoadList(DomainQuery.Command("select * from expired_values where employee = @p0", conn, Id), list);
                foreach (ExpiredValue v in list)
                    expired_[v.getUInt("kind")] = v;
            }
            return expired_;
        }
    }

    /// <summary>
    /// A credential of an employee that expires (expired_values): its kind, date and note.
    /// </summary>
    public class ExpiredValue : CMN.DBItem<ExpiredValue>
    {
        static ExpiredValue()
        {
            DBTable = "expired_values";
        }
        public ExpiredValue()
        {
        }
        public ExpiredValue(uint kindId, uint employeeId)
        {
            set("kind", kindId);
            set("employee", employeeId);
        }
    }

    public class ExpiredValues_t : Dictionary<uint, ExpiredValue>
    {
        // a field of the member "exval_<kind>_<field>", a date as DTime; null when the employee has no such credential
        public object getValue(string member)
        {
            string[] parts = member.Split('_');
            ExpiredValue v = parts.Length == 3 ? getItem(Convert.ToUInt32(parts[1])) as ExpiredValue : null;
            object value = v == null ? null : v.get(parts[2]);
            return value is DateTime ? new DTime((DateTime)value) : value;
        }
        public object getItem(uint kindId)
        {
            ExpiredValue v;
            return TryGetValue(kindId, out v) ? v : null;
        }
    }

    /// <summary>
    /// A kind of credential (expired_kinds) and its row in the form's credential table: name, date, note.
    /// </summary>
    public class ExpiredInfo
    {
        private static Dictionary<uint, ExpiredInfo> info_;

        // the kinds by id, read once
        public static Dictionary<uint, ExpiredInfo> Info
        {
            get
            {
                if (info_ == null)
                {
                    List<DictItem> kinds = new List<DictItem>();
                    using (IDbConnection conn = DBUtils.OpenConnection)
                        Sql.LoadList(SqlMacros.QueryCommand("select id, name from expired_kinds order by name", conn), kinds);
                    info_ = new Dictionary<uint, ExpiredInfo>();
                    foreach (DictItem k in kinds)
                        info_[k.Id] = new ExpiredInfo { RowFormat = Row(Cell("label", "", k.Name), Cell("date", "exval_" + k.Id + "_date", ""), Cell("text", "exval_" + k.Id + "_note", "")) };
                }
                return info_;
            }
        }

        public static RowLayoutFormat HeaderRowFormat { get; } = Row(Cell("label", "", "Credential"), Cell("label", "", "Expires"), Cell("label", "", "Note"));
        public RowLayoutFormat RowFormat { get; private set; }

        private static RowLayoutFormat Row(params CellLayoutFormat[] cells)
        {
            RowLayoutFormat row = new RowLayoutFormat();
            row.Cells.AddRange(cells);
            return row;
        }
        private static CellLayoutFormat Cell(string type, string member, string text)
        {
            return new CellLayoutFormat { Type = type, Member = member, Text = text };
        }
    }

    /// <summary>
    /// An enrollment of an employee (personal.dep_enroll, department 3), read through the view
    /// employee_enroll that gives it the employee's id.
    /// </summary>
    public class EnrollItem : Common.DataItem
    {
        public static string[] Titles { get; } = { "Date" };

        protected override string DBTable()
        {
            return "employee_enroll";
        }

        // reads the enrollments again into the profiles of the employees read so far
        public static bool Load(IDbConnection conn, IDbTransaction tran)
        {
            Dictionary<uint, Profile.ItemStorage> items = new Dictionary<uint, Profile.ItemStorage>();
            Factory factory = new Factory();
            try
            {
                using (IDataReader r = SqlMacros.QueryCommand("select * from employee_enroll order by date", conn, tran).ExecuteReader())
                    while (r.Read())
                    {
                        Common.DataItem item = factory.Create(r);
                        uint owner = item.getUInt("employee");
                        if (!items.ContainsKey(owner))
                            items[owner] = new Profile.ItemStorage();
                        items[owner].Add(item);
                    }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return false;
            }
            foreach (Employee emp in cache_.Values)
                if (emp != null)
                    emp.Profile[typeof(EnrollItem)] = items.ContainsKey(emp.Id) ? items[emp.Id] : new Profile.ItemStorage();
            return true;
        }

        public class Factory : Sql.Factory<Common.DataItem>
        {
            public override Common.DataItem Create(IDataReader r)
            {
                EnrollItem item = new EnrollItem();
                item.Read(r);
                return item;
            }
            public override Common.DataItem Create()
            {
                return new EnrollItem();
            }
        }
    }
}
