using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using KDC.DomainModel.Cloud.Common;
using KDC.Persistence.Facade.Common.Services;

/// <summary>
/// A client of the agency. Enrolment periods (client_enrollments) and programs (client_programs)
/// are dated rows: a client is active from the enrolment day up to the day before the discharge.
/// </summary>
public partial class Client : Sql.IdObject<Client>, ILocalClient
{
    /// <summary>
    /// Marker of the items kept in a client's profile.
    /// </summary>
    public interface IClientItem
    {
    }

    private static Dictionary<uint, Client> cache_ = new Dictionary<uint, Client>();
    private DBObject.List_t periods_;
    private DBObject.List_t programs_;
    private Profile profile_;

    public Client()
    {
    }

    public Client(string lastName, string firstName, string midName)
    {
        set("LastName", lastName);
        set("FirstName", firstName);
        set("MidName", midName);
    }

    protected override string DBTable()
    {
        return "clients";
    }

    /// <summary>
    /// Clients are kept once read; reload reads the row again. Null for an unknown id.
    /// </summary>
    public static Client Get(uint id, bool reload)
    {
        if (reload || !cache_.ContainsKey(id))
        {
            Client c = null;
            using (IDbConnection conn = DBUtils.OpenConnection)
                LoadOne(DomainQuery.Command("select * from clients where id = @p0", conn, id), ref c);
            cache_[id] = c;
        }
        return cache_[id];
    }

    public static Client Get(uint id)
    {
        return Get(id, false);
    }

    public static List_t AllClients()
    {
        List_t result = new List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            LoadList(DomainQuery.Command("select * from clients", conn), result);
        return NameOrdered(result);
    }

    public static List_t ActiveClients()
    {
        return ActiveClients(DateTime.Today);
    }

    public static List_t ActiveClients(DateTime day)
    {
        return ActiveClients(day, day);
    }

    /// <summary>
    /// Clients with an enrolment period that meets the days from..to.
    /// </summary>
    public static List_t ActiveClients(DateTime from, DateTime to)
    {
        List_t result = new List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            LoadActive(from, to, conn, result);
        return result;
    }

    public static bool LoadActiveClients(DateTime day, IDbConnection conn, List_t result)
    {
        return LoadActive(day, day, conn, result);
    }

    private static bool LoadActive(DateTime from, DateTime to, IDbConnection conn, List_t result)
    {
        return LoadList(DomainQuery.Command("select * from clients where id in (select client from client_enrollments " +
            "where enrolled <= @p1 and (discharged is null or discharged > @p0))", conn, from.Date, to.Date), result);
    }

    public static List_t NameOrdered(IEnumerable<Client> clients)
    {
        List_t result = new List_t();
        result.AddRange(clients.OrderBy(c => c.LastName).ThenBy(c => c.FirstMidName));
        return result;
    }

    public string LastName { get { return getString("LastName"); } }
    public string FirstName { get { return getString("FirstName"); } }
    public string FirstMidName { get { return (FirstName + " " + getString("MidName")).Trim(); } }
    public string FullName { get { return FirstMidName == "" ? LastName : LastName + ", " + FirstMidName; } }
    public string Medicaid { get { return getString("Medicaid"); } }
    public int? RemoteId { get { return getNullInt("RemoteId"); } }
    public string MaritalName { get { return getString("Marital"); } }
    public string RaceName { get { return getString("Race"); } }

    /// <summary>
    /// The SSN written as 123-45-6789 when it has nine digits.
    /// </summary>
    public string SSNReport
    {
        get
        {
            string s = getString("SSN");
            return s.Length == 9 ? s.Substring(0, 3) + "-" + s.Substring(3, 2) + "-" + s.Substring(5) : s;
        }
    }

    public string FullAddress { get { return ClientAddressService.GetLegal(this).FullAddress; } }
    public string FullRealAddress { get { return ClientAddressService.GetReal(this).FullAddress; } }
    public string LegalCity { get { return ClientAddressService.GetLegal(this).City; } }

    /// <summary>
    /// The client's rows of a dated table, oldest first.
    /// </summary>
    private DBObject.List_t Rows(string table, string dateColumn)
    {
        DBObject.List_t rows = new DBObject.List_t();
        using (IDbConnection conn = DBUtils.OpenConnection)
            DBObject.LoadList(DomainQuery.Command("select * from " + table + " where client = @p0 order by " + dateColumn, conn, Id), rows);
        return rows;
    }

    /// <summary>
    /// The enrolment periods (enrolled, discharged or null).
    /// </summary>
    private DBObject.List_t Periods
    {
        get { return periods_ ?? (periods_ = Rows("client_enrollments", "enrolled")); }
    }

    /// <summary>
    /// The last enrolment period begun on or before the day, or null.
    /// </summary>
    private Record PeriodOn(DateTime date)
    {
        return Periods.LastOrDefault(p => p.getDate("enrolled").Date <= date.Date);
    }

    public bool Active(DateTime day)
    {
        Record p = PeriodOn(day);
        return p != null && (p.getDate("discharged") == null || p.getDate("discharged").Date > day.Date);
    }

    public bool IsActive(DateTime from, DateTime to)
    {
        return Periods.Any(p => p.getDate("enrolled").Date <= to.Date && (p.getDate("discharged") == null || p.getDate("discharged").Date > from.Date));
    }

    /// <summary>
    /// The enrolment day of the period the client is in on the date; null when not active then,
    /// or the current date if returnCurrentIfNull.
    /// </summary>
    public DTime EnrollDate(DateTime date, bool returnCurrentIfNull = false)
    {
        DTime d = Active(date) ? PeriodOn(date).getDate("enrolled") : null;
        return d == null && returnCurrentIfNull ? new DTime(DateTime.Today) : d;
    }

    /// <summary>
    /// The discharge day when the client has been discharged on or before the date and not
    /// enrolled again; otherwise null, or the current date if returnCurrentIfNull.
    /// </summary>
    public DTime DischargeDate(DateTime date, bool returnCurrentIfNull = false)
    {
        DTime d = Active(date) ? null : PeriodOn(date)?.getDate("discharged");
        return d == null && returnCurrentIfNull ? new DTime(DateTime.Today) : d;
    }

    /// <summary>
    /// The client_programs row in force on the date (the last one begun on or before it) while
    /// the client is active, or null.
    /// </summary>
    private Record ProgramRow(DateTime date)
    {
        if (programs_ == null)
            programs_ = Rows("client_programs", "date");
        return Active(date) ? programs_.LastOrDefault(r => r.getDate("date").Date <= date.Date) : null;
    }

    /// <summary>
    /// The program (MedicaidProvider DBId) on the date; 0 for none.
    /// </summary>
    public uint Program(DateTime date)
    {
        Record r = ProgramRow(date);
        return r == null ? 0 : r.getUInt("program");
    }

    public uint Program()
    {
        return Program(DateTime.Today);
    }

    public string ProgramName(DateTime date)
    {
        return ProgramManager.ProgramFullName(Program(date));
    }

    public string ProgramName()
    {
        return ProgramName(DateTime.Today);
    }

    public uint UnitsPerWeek(DateTime date)
    {
        Record r = ProgramRow(date);
        return r == null ? 0 : r.getUInt("units");
    }

    public Common.StepType.Type DefaultUnit(DateTime date)
    {
        Record r = ProgramRow(date);
        return r == null ? Common.StepType.Type.UNKNOWN : (Common.StepType.Type)r.getUInt("unit");
    }

    /// <summary>
    /// Age in whole years on the date, from the real birthday when there is one.
    /// </summary>
    public int AgeOnDate(DateTime date)
    {
        DTime b = getDate("RealBirthday") ?? getDate("DBirth");
        if (b == null)
            return 0;
        int age = date.Year - b.Date.Year;
        return date.Date < b.Date.AddYears(age) ? age - 1 : age;
    }

    public Profile Profile
    {
        get
        {
            if (profile_ == null)
                profile_ = new Profile("client", Id);
            return profile_;
        }
    }

    public Profile Storage { get { return Profile; } }
}
