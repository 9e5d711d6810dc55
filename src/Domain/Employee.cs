using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

/// <summary>
/// An employee of the agency; active from the enrolment day up to the day before the discharge
/// (employee_enrollments).
/// </summary>
public partial class Employee : Sql.IdObject<Employee>
{
    private static Dictionary<uint, Employee> cache_ = new Dictionary<uint, Employee>();
    private Profile profile_;

    protected override string DBTable()
    {
        return "employees";
    }

    /// <summary>
    /// Employees are kept once read. Null for an unknown id.
    /// </summary>
    public static Employee Get(uint id)
    {
        if (!cache_.ContainsKey(id))
        {
            Employee e = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                LoadOne(DomainQuery.Command("select * from employees where id = @p0", conn, id), ref e);
            cache_[id] = e;
        }
        return cache_[id];
    }

    public static List_t ActiveEmployees(DateTime day)
    {
        List_t result = new List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            LoadActiveEmployees(day, conn, result);
        return result;
    }

    public static bool LoadActiveEmployees(DateTime day, IDbConnection conn, List_t result)
    {
        return LoadList(DomainQuery.Command("select * from employees where id in (select employee from employee_enrollments " +
            "where enrolled <= @p0 and (discharged is null or discharged > @p0))", conn, day.Date), result);
    }

    public static List_t NameOrdered(List_t employees)
    {
        List_t result = new List_t();
        result.AddRange(employees.OrderBy(e => e.FullName));
        return result;
    }

    public string FullName { get { return (getString("LastName") + ", " + getString("FirstName")).Trim(' ', ','); } }
    public string SSN { get { return getString("SSN"); } }
    public uint PersonalId { get { return getUInt("personal_id"); } }
    public DTime ApplicationDate { get { return getDate("application"); } }

    public Profile Profile
    {
        get
        {
            if (profile_ == null)
                profile_ = new Profile("employee", Id);
            return profile_;
        }
    }

    /// <summary>
    /// Writes one column of the employee's row and keeps the value.
    /// </summary>
    public bool UpdateMember(IDbConnection conn, IDbTransaction tran, string member, object value, ref string err)
    {
        // a refused update leaves the member as it was
        object old = get(member);
        bool ok = DBUpdate(conn, tran, member, value, ref err);
        if (!ok)
            set(member, old);
        return ok;
    }
}
