/*
 * Loads one week of SELRABEX, RN and office visits into three per-person dictionaries and exposes
 * them filtered to the current client or employee, chosen by ClientId, EmployeeId and ByClient.
 * Load must run first, because GenerateSELRABEX, GenerateRN and the CheckVisit overloads read and
 * add to those same dictionaries. The checkers reject bad intervals and overlaps against the
 * loaded visits. AdjustRange sizes an hourly grid that FirstRow, LastRow and Times map shift times
 * onto. ChangeNote saves the week's shared or personal note inside a transaction and keeps the
 * cached copy in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using TELBELIA.Persistence;
using TELBELIA.Persistence.Facade.Cloud.Common;
using TELBELIA.Persistence.Predicates;
using TELBELIA.DomainModel.Cloud.Common;
using KDC.DomainModel.Cloud.Common;
using TELBELIA.Framework;
using TELBELIA.PersistenceDomain;
using SELRABEX;
using SELRABEX.Cloud;
using SELRABEX.Common;

using CMNDocument;
using static DBMapper.SQL;


using Billing;
using utils;

/// <summary>
/// Holds one week (Sunday to Saturday) of SELRABEX, RN and office visits, viewed either for one client
/// or for one employee.
/// </summary>
public class WeekAttendance
{
    #region Members
    private System.Collections.Generic.List<IVisit> warnings_;
    /// <summary>
    /// Shared week note, stored with a null employee. Filled by WeekNote.Load during Load, and
    /// replaced by ChangeNote only after a commit.
    /// </summary>
    private string note_;
    /// <summary>
    /// The current employee's own note for the week. Filled and updated the same way as note_.
    /// </summary>
    private string personal_;


    /// <summary>
    /// Any day inside the displayed week; DateFrom and DateTo are derived from it.
    /// </summary>
    System.DateTime date_;
    /// <summary>
    /// Any day inside the week that GenerateSELRABEX copies visits from.
    /// </summary>
    System.DateTime scheduleDate_;

    /// <summary>
    /// Kept consistent by the ClientId and EmployeeId setters: a nonzero client turns client mode
    /// on, and a nonzero employee turns it off.
    /// </summary>
    private bool byClient_;
    private uint client_;
    private uint employee_;

	private bool unusedPersons_;

    /// <summary>
    /// Hold the whole loaded week for all persons, not just the current one. The public visit
    /// properties filter them by the current id and mode.
    /// </summary>
    private SELRABEXVisit.PersonDict_t    psslist_;
    private RNVisit.PersonDict_t     rnlist_;
    private EmpVisit.PersonDict_t    emplist_;

    /// <summary>
    /// Cleared by Load and replaced with that week's data only when the client has a RemoteId. In
    /// every other case it stays empty.
    /// </summary>
    public System.Collections.Generic.IList<PCSADHInfo> ADHInfo; 
    #endregion

    #region Properties
    /// <summary>
    /// Grid state. It holds default values from the constructor and is recomputed by AdjustRange.
    /// FirstRow, LastRow and Times all read it.
    /// </summary>
    System.TimeSpan start_;
    System.TimeSpan end_;
    Common.StepType step_;
    /// <summary>
    /// Flat list of hour boundaries added in pairs (slot start, slot end). Times regroups them into
    /// pairs.
    /// </summary>
    List<TimeSpan> times_;

    public List<IVisit> Warnings
    {
        get { return warnings_; }
    }

    public uint PersonId
    {
        get
        {
            if (!byClient_)
                return EmployeeId;
            else
                return ClientId;
        }
    }

    public string PersonalNote
    {
        get { return personal_; }
    }

    public string Note
    {
        get { return note_; }
    }
    

    /// <summary>
    /// Requires a loaded employee, even for the shared note. An employee argument of 0 writes the
    /// shared note; a nonzero argument must equal EmployeeId and writes the personal note. The old
    /// row is deleted and a new one inserted in one transaction keyed by the week's Sunday, so the
    /// table keeps at most one row per week and employee.
    /// </summary>
    public bool ChangeNote(string text, uint employee, IDbConnection conn)
    {
        if (EmployeeId <= 0)
            return false;

        if (employee > 0 && employee != EmployeeId)
            return false;

        string msg = "";
        IDbTransaction tr = DBUtils.BeginTransaction(conn);
        string q = "delete from employee_notes where weekdate = {0}";
        q = string.Format(q, SqlMacros.SqlValue(DateFrom));
        bool saved = false;
        if (employee > 0)
        {
            q += " and employee = " + employee.ToString();
        }
        else
        {
            q += " and employee is null";
        }
        try
        {
            SqlMacros.QueryCommand(q, conn, tr).ExecuteNonQuery();
            q = "insert into employee_notes(weekdate,employee,text) values({0},{1},{2})";
            q = string.Format(q, SqlMacros.SqlValue(DateFrom), employee > 0 ? employee.ToString() : "null", SqlMacros.SqlValue(text));
            // The change counts as saved only when the insert reports exactly one affected row;
            // any other count rolls back.
            saved = SqlMacros.QueryCommand(q, conn, tr).ExecuteNonQuery() == 1;
        }
        catch (Exception ex)
        {
            msg = ex.Message;
        }
        if (saved)
        {
            tr.Commit();
            if (employee > 0)
            {
                personal_ = text;
            }
            else
            {
                note_ = text;
            }
        }
        else
        {
            tr.Rollback();
            // msg is empty when the insert ran without an exception but did not affect exactly one
            // row.
            System.Windows.Forms.MessageBox.Show(msg);
        }
        return saved;
    }
    /// <summary>
    /// DayOfWeek counts from Sunday = 0, so subtracting it lands on Sunday. For example, a
    /// Wednesday (3) minus 3 days gives the Sunday before, and a Sunday is unchanged. Dropping the
    /// time part first makes the result midnight.
    /// </summary>
    System.DateTime SundayDate(System.DateTime dt)
    {
        dt = dt.Date;
        dt = dt.AddDays(-(int)dt.DayOfWeek);
        return dt;
    }

    public System.DateTime DateFrom
    {
        get
        {
            return SundayDate(date_);
        }
    }

    public System.DateTime DateTo
    {
        get
        {
            // Saturday of the same week. Load passes DateFrom and DateTo as the range for every
            // list it loads.
            return DateFrom.AddDays(6);
        }
    }

    public System.DateTime ScheduleDate
    {
        get { return SundayDate(scheduleDate_); }
        // Normalized on both set and get, so any day in the source week gives the same result.
        set { scheduleDate_ = SundayDate(value); }
    }

    /// <summary>
    /// The schedule source defaults to the previous week, used by GenerateSELRABEX.
    /// </summary>
    public void SetDate(DateTime dt) 
    {

        date_ = dt.Date;
        // The schedule source is reset to the previous week, discarding any earlier ScheduleDate
        // assignment.
        scheduleDate_ = date_.AddDays(-7);     
    }

    public void AddWeek(int week)
    {
        // Moves from the week's Sunday by whole weeks; a negative value goes back. This also
        // resets the schedule source to the week before the new one.
        date_ = DateFrom.AddDays(7*week);
        scheduleDate_ = date_.AddDays(-7);
    }

    public bool ByClient
    {
        get { return byClient_; }
        set { byClient_ = value; }
    }

    public bool ByEmployee
    {
        get { return !ByClient; }
        set { ByClient = !value; }
    }

    public uint ClientId
    {
        get { return client_; }
        set
        {
            // Setting 0 clears only the client. The employee and the mode are left unchanged.
            client_ = value;
            if (client_ > 0)
            {
                employee_ = 0;
                byClient_ = true;
            }
        }
    }

    public uint EmployeeId
    {
        get { return employee_; }
        set
        {
            employee_ = value;
            if (employee_ > 0)
            {
                client_ = 0;
                byClient_ = false;
            }
        }
    }

    public bool ShowUnused
    {
        get { return unusedPersons_; }
        set { unusedPersons_ = value; }
    }

    #endregion

    #region Accessors
    public SELRABEXVisit.PersonDict_t SELRABEX
    {
        get { return psslist_; }
    }
    public RNVisit.PersonDict_t RN
    {
        get { return rnlist_; }
    }
    public EmpVisit.PersonDict_t EMP
    {
        get { return emplist_; }
    }

    /// <summary>
    /// Runs only in client mode. Each SELRABEX visit from ClientVisits is checked against the unit
    /// type recorded for its client's program on that visit's date. The flag is set when a DAY unit
    /// meets a MEDIACID_UNIT step or an HOUR unit meets a MEDICAID15 step. Visits whose program has
    /// no provider keep their previous flag.
    /// </summary>
    public void MarkInvalidUnitType()
    {
        if (ClientId <= 0)
            return;
        
        foreach (SELRABEXVisit v in psslist_.ClientVisits)
        {
            Client c = Client.Get(v.ClientId, false);
            string medicaid = c.Medicaid;
            var p = MedicaidProvider.FindByDBId(c.Program(v.Date));
            if (p != null)
            {
                var unit = ClientBillingInfoFacade.GetUnitType(medicaid, v.Date, p.ProviderType);
                v.InvalidUnitType = false;
                if (unit == PCSUnitType.DAY && v.Step == (uint)StepType.Type.MEDIACID_UNIT)
                    v.InvalidUnitType = true;
                else if (unit == PCSUnitType.HOUR && v.Step == (uint)StepType.Type.MEDICAID15)
                    v.InvalidUnitType = true;
            }
        }
    }

    /// <summary>
    /// Clears everything, then loads the week into temporary lists. The &amp;&amp; chain stops at
    /// the first failed load, so the dictionaries are filled only when all four loads succeed.
    /// Otherwise they stay empty and false is returned.
    /// </summary>
    public bool Load(IDbConnection conn)
    {
        ADHInfo.Clear();
        psslist_.Clear();
        rnlist_.Clear();
        emplist_.Clear();
        Sql.BaseObject<SELRABEXVisit>.List_t psstmp = new Sql.BaseObject<SELRABEXVisit>.List_t();
        Sql.BaseObject<RNVisit>.List_t rntmp = new Sql.BaseObject<RNVisit>.List_t();
        Sql.BaseObject<EmpVisit>.List_t emptmp = new Sql.BaseObject<EmpVisit>.List_t();
        var rndocs = new Dictionary<uint, CMN.DBItem<RegDoc.SecuredDocRecord>.List_t>();
        bool res = SELRABEXVisit.LoadList(conn, new DTime(DateFrom), new DTime(DateTo), psstmp);
        res = res && RNVisit.LoadList(conn, new DTime(DateFrom), new DTime(DateTo), rntmp, null);
        res = res && EmpVisit.LoadList(conn, new DTime(DateFrom), new DTime(DateTo), emptmp);
        res = res && RegDoc.SecuredDocRecord.LoadForRN(conn, DateFrom, DateTo, rndocs);
        if (res)
        {
            foreach (SELRABEXVisit v in psstmp)
                psslist_.Add(v);
            foreach (RNVisit v in rntmp)
            {
                rnlist_.Add(v);
                // RN documents are grouped by visit id and attached to their visit here.
                if (rndocs.ContainsKey(v.Id))
                    v.Docs.AddRange (rndocs[v.Id]);
            }
            foreach (EmpVisit v in emptmp)
                emplist_.Add(v);
            // Uses EmployeeId, which is 0 in client mode, so which notes are read follows the
            // current mode.
            res = WeekNote.Load(EmployeeId, DateFrom, conn, ref note_, ref personal_);
        }

        if (res && ClientId > 0)
        {
            var remoteId = Client.Get(ClientId).RemoteId;
            if (remoteId.HasValue)
                ADHInfo = PCSADHInfo.LoadList(DateFrom, DateTo, remoteId.Value).ToList();
        }
        // Runs even when loading failed. In that case there are no visits to mark.
        MarkInvalidUnitType();
        return res;
    }

    public SELRABEXVisit.PersonDict_t SELRABEXDict
    {
        get { return psslist_; }
    }
    public RNVisit.PersonDict_t RNDIct
    {
        get { return rnlist_; }
    }
    public EmpVisit.PersonDict_t EMPDict
    {
        get { return emplist_; }
    }


    public Sql.BaseObject<SELRABEXVisit>.List_t SELRABEXVisits
    {
        get
        {
            // Visits of the current person only. The id and the client-or-employee lookup both
            // follow ByClient.
            return psslist_.GetVisits(ByClient ? ClientId : EmployeeId, ByClient);
        }
    }

    public Sql.BaseObject<RNVisit>.List_t RNVisits
    {
        get
        {
            return rnlist_.GetVisits(ByClient ? ClientId : EmployeeId, ByClient);
        }
    }

    public Sql.BaseObject<EmpVisit>.List_t EMPVisits
    {
        get
        {
            // Office visits belong only to employees, so client mode gets an empty list.
            if (EmployeeId <= 0)
                return new Sql.BaseObject<EmpVisit>.List_t();

            return emplist_.GetVisits(EmployeeId);
        }
    }
    #endregion

    #region Generators
    /// <summary>
    /// Copies the schedule week's SELRABEX visits into the current week. Only the visits that
    /// GenerateFrom returns under warning key 0 are added here; the conn argument is not used for
    /// loading.
    /// </summary>
    public bool GenerateSELRABEX(IDbConnection conn)
    {
        Sql.BaseObject<SELRABEXVisit>.List_t schedule = new Sql.BaseObject<SELRABEXVisit>.List_t();
        bool result = SELRABEXVisit.LoadList(DBUtils.OpenConnection, new DTime(ScheduleDate), new DTime(ScheduleDate.AddDays(6)), schedule);
        // With an empty source week nothing is generated, and the result is the load result.
        if (schedule.Count > 0)
        {
            SELRABEXVisit.PersonDict_t from = new SELRABEXVisit.PersonDict_t();
            foreach (SELRABEXVisit v in schedule)
                from.Add(v);
            Dictionary<int, SELRABEXVisit.PersonDict_t> warnings = new Dictionary<int, SELRABEXVisit.PersonDict_t>();
            // GenerateFrom's result replaces the load result. Which visits it files under which
            // warning key is decided inside it.
            result =   SELRABEXVisit.GenerateFrom(DateFrom, DateTo, from, psslist_, warnings);
            if (warnings.ContainsKey(0))
                foreach (SELRABEXVisit v in warnings[0].ClientVisits)
                {
                    psslist_.Add(v);
                    schedule.Add(v);
                }
        }
        return result;
    }

    /// <summary>
    /// Client mode only. Among the client's RN plans it picks the latest visit, skipping
    /// PostHospital visits whose PreviousInterval is over 2, and stops once the pick falls after
    /// the week. It writes a status message into msg. When the last visit is before this week, it
    /// may add one unsaved copy. The return value is the plan load result, whether or not a visit
    /// was added.
    /// </summary>
    public bool GenerateRN(IDbConnection conn, ref string msg)
    {

        if (ClientId <= 0)
            return false;
        RNVisit.RNPlanInfo.Dict_t all = new RNVisit.RNPlanInfo.Dict_t();
        bool result = RNVisit.RNPlanInfo.Load(CMN.Adapt.Open, ClientId, all);

        if (all.Count == 0)
            return false;

        RNVisit.RNPlanInfo found = null;
        foreach (RNVisit.RNPlanInfo info in all.All(ClientId))
        {
            RNVisit v = info.Visit;
            if (v.SubType == RNVisit.SubTypes.PostHospital && info.PreviousInterval > 2)
                continue;
            if (found == null || found.Visit.Date < v.Date)
                found = info;
            if (found != null && found.Visit.Date > DateTo)
                break;
        }
        msg = "RN Visit: ";
        if (found != null)
            msg += "(every " + found.Interval.ToString() + " days ) ";
        if (found == null)
        {
            msg += " was never ";
        }
        else if (found.Visit.Date < DateFrom)
        {
            int days = (int)(DateFrom - found.Visit.Date).TotalDays;
            msg += "was " + days.ToString() + " days before (" + DTime.ToMMddyyyy(found.Visit.Date, "/") + ")";
            // Tries the due day (last visit plus Interval) and the day after, and adds the first
            // one that falls inside the week. For example, with a last visit 3 days before
            // DateFrom and an Interval of 2, the due day is DateFrom minus 1, which is outside the
            // week, so the copy goes on DateFrom.
            for (DateTime d = found.Visit.Date.AddDays(found.Interval); d <= found.Visit.Date.AddDays(found.Interval + 1); d = d.AddDays(1))
            {
                if (DTime.IsBetween(d, DateFrom, DateTo))
                {
                    RNVisit visit = found.Visit.Copy();
                    visit.Warning = false;
                    visit.SubType = RNVisit.SubTypes.None;
                    // Id 0 marks the copy as unsaved, so the CheckVisit loops skip it as a
                    // conflict source.
                    visit.Id = 0;
                    visit.Date = d;
                    rnlist_.Add(visit);
                    break;
                }
            }

        }
        else if (found.Visit.Date > DateTo)
        {
            msg += "will after " + (found.Visit.Date - DateTo).TotalDays.ToString() + " days (" + DTime.ToMMddyyyy(found.Visit.Date, "/") + ")";
        }
        else
        {
            msg += "wiil on this week (" + DTime.ToMMddyyyy(found.Visit.Date, "/") + ")";
        }
        return result;
    }
    #endregion

    #region Checkers
    /// <summary>
    /// Regroups times_ into [start, end] pairs. The count is always even because AdjustRange adds
    /// boundaries two at a time.
    /// </summary>
    public List<TimeSpan[]> Times
    {
        get
        {
            List<TimeSpan[]> list = new List<TimeSpan[]>();
            for (int i = 0; i < times_.Count; i += 2)
            {
                list.Add(new TimeSpan[2] { times_[i], times_[i + 1] });
            }
            return list;
        }
    }
    /// <summary>
    /// Rejects an empty or reversed interval, or one ending after 24h. It then coerces the unit to
    /// the client's default unit. After that it checks for overlap against the client's SELRABEX visits
    /// and the employee's SELRABEX and office visits. Cancelled visits, the visit itself and unsaved (id
    /// 0) visits never count as conflicts.
    /// </summary>
    public bool CheckVisit(SELRABEXVisit visit, ref string err)
    {
        bool ret = true;
        if (visit == null || visit.Shift == null || visit.Shift.StartTime >= visit.Shift.EndTime || visit.Shift.EndTime.TotalHours > 24)
        {
            ret = false;
            err = "Incorrect time interval";
            return ret;
        }
        if (ret && visit.ClientId > 0)
        {
            Common.StepType.Type defstep = Client.Get(visit.ClientId).DefaultUnit(visit.Date);            
            if (defstep != visit.Shift.Step && defstep != Common.StepType.Type.UNKNOWN)
            {
                // The unit count is the shift length divided by the default step's Time, truncated
                // by integer division. For example, with a 30-minute step, a 100-minute shift
                // becomes 3 units, which shortens the shift.
                visit.Shift = new Shift(defstep, visit.Shift.StartTime, (uint)((visit.Shift.EndTime - visit.Shift.StartTime).Ticks / Common.StepType.Steps[defstep].Time.Ticks));
                err = string.Format("Type of Unit was changed to: " + Common.StepType.Steps[defstep].Name);
                // err is set while ret stays true, so the caller can receive a message on success.
                // A later conflict overwrites it.
                ret = true;
            }

            foreach (SELRABEXVisit v in psslist_.Get(visit.ClientId, visit.Date, true))
            {
                // The visit itself and unsaved visits (Id 0) are never treated as conflicts, and a
                // cancelled visit on either side never conflicts.
                if (v.Id != visit.Id && v.Id != 0)
                    if ((v.Status != SELRABEXVisit.Statuses.Cancelled) && visit.Status!= SELRABEXVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Client {0} already busy in interval {1} on {2} with employee {3}",
                            Client.Get(visit.ClientId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                            v.EmployeeId == 0 ? "???" :Employee.Get(v.EmployeeId).FullName);
                        break;
                    }
            }
        }
        
        if (ret && visit.EmployeeId > 0)
        {
            foreach (SELRABEXVisit v in psslist_.Get(visit.EmployeeId, visit.Date, false))
            {
                if (v.Id != visit.Id && v.Id != 0)
                    if (v.Status != SELRABEXVisit.Statuses.Cancelled && visit.Status != SELRABEXVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} with client {3}",
                            Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                            v.ClientId == 0 ? "???" :Client.Get(v.ClientId).FirstName);
                        break;
                    }
            }
        }
        
        if (ret && visit.EmployeeId > 0 )
        {
            // Office visits are a different type, so no self-exclusion by id is needed here.
            foreach (EmpVisit v in emplist_.Get(visit.EmployeeId, visit.Date))
            {
                if (v.Id != 0)
                    if (v.Status != EmpVisit.Statuses.Cancelled && visit.Status != SELRABEXVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} for office work",
                            Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"));
                        break;
                    }
            }
        }
        return ret;
    }

    /// <summary>
    /// Same rules as the SELRABEX check, applied to RN visits and office work; the unit is not coerced.
    /// </summary>
    public bool CheckVisit(RNVisit visit, ref string err)
    {
        bool ret = true;
        if (visit == null || visit.Shift == null || visit.Shift.StartTime >= visit.Shift.EndTime || visit.Shift.EndTime.TotalHours > 24)
        {
            ret = false;
            err = "Incorrect time interval";
            return ret;
        }

        if (ret && visit.ClientId > 0)
        {
            // Only RN visits are compared. An RN visit is never checked against SELRABEX visits of
            // the same client or employee.
            foreach (RNVisit v in rnlist_.Get(visit.ClientId, visit.Date, true))
            {
                if (v.Id != visit.Id && v.Id != 0)
                    if ((v.Status != RNVisit.Statuses.Cancelled) && visit.Status != RNVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Client {0} already busy in interval {1} on {2} with employee {3}",
                            Client.Get(visit.ClientId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                            v.EmployeeId == 0 ? "???" : Employee.Get(v.EmployeeId).FullName);
                        break;
                    }
            }
        }
        if (ret && visit.EmployeeId > 0)
        {
            foreach (RNVisit v in rnlist_.Get(visit.EmployeeId, visit.Date, false))
            {
                if (v.Id != visit.Id && v.Id != 0)
                    if (v.Status != RNVisit.Statuses.Cancelled && visit.Status != RNVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} with client {3}",
                            Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                            v.ClientId == 0 ? "???" : Client.Get(v.ClientId).FullName);
                        break;
                    }
            }
        }
        if (ret && visit.EmployeeId > 0)
        {
            foreach (EmpVisit v in emplist_.Get(visit.EmployeeId, visit.Date))
            {
                if (v.Id != 0)
                    if (v.Status != EmpVisit.Statuses.Cancelled && visit.Status != RNVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} for office work",
                            Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy(visit.Date, "/"));
                        break;
                    }
            }
        }
        return ret;
    }

    /// <summary>
    /// Office work is checked against the employee's RN and SELRABEX visits only, never against other
    /// office visits.
    /// </summary>
    public bool CheckVisit(EmpVisit visit, ref string err)
    {
        bool ret = true;
        if (visit == null || visit.Shift == null || visit.Shift.StartTime >= visit.Shift.EndTime || visit.Shift.EndTime.TotalHours > 24)
        {
            ret = false;
            err = "Incorrect time interval";
            return ret;
        }
        if (ret && visit.EmployeeId > 0)
        {
            foreach (RNVisit v in rnlist_.Get(visit.EmployeeId, visit.Date, false))
            {
                // No id check against the visit itself is needed here, because only RN and
                // SELRABEX visits are compared.
                if (v.Id != 0)
                    if (v.Status != RNVisit.Statuses.Cancelled && visit.Status != EmpVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} with client {3}",
                            Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                            v.ClientId == 0 ? "???" : Client.Get(v.ClientId).FirstName);
                        break;
                    }
            }
        }
        if (ret && visit.EmployeeId > 0)
        {
            foreach (SELRABEXVisit v in psslist_.Get(visit.EmployeeId, visit.Date, false))
            {
                if (v.Id != 0)
                    if (v.Status != SELRABEXVisit.Statuses.Cancelled && visit.Status != EmpVisit.Statuses.Cancelled && Shift.Conflicted(v.Shift, visit.Shift))
                    {
                        ret = false;
                        err = string.Format("Employee {0} already busy in interval {1} on {2} with client {3}",
                                Employee.Get(visit.EmployeeId).FullName, visit.Shift.IntervalInfo, DTime.ToMMddyyyy (visit.Date, "/"),
                                v.ClientId == 0 ? "???" : Client.Get(v.ClientId).FirstName);
                        break;
                    }
            }
        }
        return ret;
    }

    #endregion


    #region Time Treatment

    /// <summary>
    /// Rounds down to the hour, then counts steps from start_. For example, with start_ at 06:00
    /// and a 30-minute step, 08:20 becomes 08:00, giving row 4. The result is meaningful only after
    /// AdjustRange has set start_ and step_.
    /// </summary>
    public int FirstRow(TimeSpan start)
    {
        start = DTime.TimeRoundHourDown(start);        
        return (int)((start - start_).Ticks / step_.Time.Ticks);
    }

    /// <summary>
    /// Rounds up to the hour, then returns the index of the last step ending at that time. With the
    /// same grid, 09:10 becomes 10:00, which is 8 steps, giving row 7.
    /// </summary>
    public int LastRow(TimeSpan end)
    {
        end = DTime.TimeRoundHourUp(end);
        long diff = (end - start_).Ticks;
        long step = step_.Time.Ticks;
        return (int)((diff / step) - 1);
    }

    public int[] FindRows(TimeSpan start, TimeSpan end)
    {
        return new int[] { FirstRow(start), LastRow(end) };
    }

    /// <summary>
    /// Starts from 06:00–23:00 and widens that range to cover every visit of the current person;
    /// office visits count only in employee mode. The edges are rounded to whole hours, and times_
    /// is rebuilt with one slot per hour. The loop includes the hour starting at end_, so
    /// 06:00–23:00 yields 18 slots, the last being 23:00–24:00.
    /// </summary>
    public void AdjustRange(Common.StepType.Type step)
    {
        start_ = new System.TimeSpan(6, 0, 0);
        end_ = new System.TimeSpan(23, 0, 0);
        step_ = Common.StepType.Steps[step];
        uint id = ByClient ? ClientId : EmployeeId;
        foreach (SELRABEXVisit visit in psslist_.GetVisits(id, ByClient))
        {
            if (start_ > visit.Shift.StartTime)
                start_ = visit.Shift.StartTime;
            if (end_ < visit.Shift.EndTime)
                end_ = visit.Shift.EndTime;
        }
        foreach (RNVisit visit in rnlist_.GetVisits(id, ByClient))
        {
            if (start_ > visit.Shift.StartTime)
                start_ = visit.Shift.StartTime;
            if (end_ < visit.Shift.EndTime)
                end_ = visit.Shift.EndTime;
        }
        if (!ByClient)
        {
            foreach (EmpVisit visit in emplist_.GetVisits(id))
            {
                if (start_ > visit.Shift.StartTime)
                    start_ = visit.Shift.StartTime;
                if (end_ < visit.Shift.EndTime)
                    end_ = visit.Shift.EndTime;
            }
        }
        start_ = DTime.TimeRoundHourDown(start_);
        end_ = DTime.TimeRoundHourUp(end_);

        times_.Clear();

        for (TimeSpan s = start_; s <= end_; s = s + new TimeSpan(1, 0, 0))
        {
            times_.Add(s);
            times_.Add(s + new TimeSpan(1, 0, 0));
        }


    }
    #endregion

    /// <summary>
    /// Concatenates SELRABEX visits, then RN visits, then office visits. Office visits are included
    /// only when an employee is set.
    /// </summary>
    public object[] Visits
    {
        get
        {
            List<object> list = new List<object>();
            var vpss = psslist_.GetVisits(ByClient ? ClientId : EmployeeId, ByClient);
            var vrn = rnlist_.GetVisits(ByClient ? ClientId : EmployeeId, ByClient);
            var vemp = EmployeeId > 0 ? emplist_.GetVisits(EmployeeId) : new Sql.BaseObject<EmpVisit>.List_t();
            foreach (var v in vpss)
                list.Add(v);
            foreach (var v in vrn)
                list.Add(v);
            foreach (var v in vemp)
                list.Add(v);
            return list.ToArray();
        }
    }
    #region Class Constructor
    public WeekAttendance()
    {
        warnings_ = new List<IVisit>();
        note_ = "";
        personal_ = "";

        // A new instance shows the current week in client mode with no client chosen. The schedule
        // source is the previous week.
        date_ = DateTime.Now.Date;
        scheduleDate_ = DateTime.Now.Date.AddDays(-7);

        byClient_ = true;

        psslist_ = new SELRABEXVisit.PersonDict_t();
        rnlist_ = new RNVisit.PersonDict_t();
        emplist_ = new EmpVisit.PersonDict_t();
        ADHInfo = new List<PCSADHInfo>();
        start_ = new TimeSpan(6, 0, 0);
        end_ = new TimeSpan(23, 0, 0);
        // Placeholder step used until AdjustRange chooses the real one.
        step_ = Common.StepType.Steps[Common.StepType.Type.HOLIDAY];
        times_ = new List<TimeSpan>();
    }
    #endregion
}
