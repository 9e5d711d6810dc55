/*
 * Models one rn_visits row as a visit that links a client, an employee, a date and a shift, with
 * status and subtype stored as unsigned codes. The static LoadList overloads build filtered
 * queries ordered by date. RNPlanInfo turns each client's date-ordered visits into gap data and
 * proposes a follow-up where the next visit is late or absent. PersonDict_t indexes loaded visits
 * by client and by employee per day to detect overlapping shifts. The display members build
 * schedule text and colours from the same stored fields, looking up client and employee names when
 * called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using CMN.DB;
using RegDoc;
using static Sql;

using TELBELIA.DomainModel.Cloud.PCS;
using TELBELIA.Persistence;

public class RNVisit : Sql.IdObject<RNVisit>, TELBELIA.DomainModel.Cloud.PCS.IVisit
{
    /// <summary>
    /// Kept only in memory; a non-empty list adds the " (files)" marker in ClientText and
    /// EmployeeText.
    /// </summary>
    CMN.DBItem<RegDoc.SecuredDocRecord>.List_t docs_ = new CMN.DBItem<RegDoc.SecuredDocRecord>.List_t();
    public CMN.DBItem<RegDoc.SecuredDocRecord>.List_t Docs { get { return docs_; } }

    public TELBELIA.DomainModel.Cloud.PCS.VSVForm ADHSV { get; set; }
    public TELBELIA.DomainModel.Cloud.PCS.VSVForm PCSSV { get; set; }

    public enum SubTypes { None, Admission, YearlyFU, PostHospital, Reevaluation };
    public enum RNMonitoringFilter { None, NoSV, Draft, Published, Signed, Expired, NurseNotMatch }

    /// <summary>
    /// Indexed by the numeric SubTypes value, so its order must match that enum; SubTypeNames
    /// follows the same order.
    /// </summary>
    public static string[] SubTypeTitles = { "SV", "ADM", "YF", "PH", "RE" };
    public static string[] SubTypeNames = { "Superisory Visit", "Admission", "Yearly Follow Up", "Post Hospital", "Reevaluation" };
    /// <summary>
    /// Stored as these numbers in the status column; Cancelled is 4, which the query in
    /// CancelledWithoutLetter matches with status = 4.
    /// </summary>
    public enum Statuses { None, Planned, Visited, Cancelled = 4, Billable = 3 }

    public class RNPlanInfo
    {
        /// <summary>
        /// Maps client id to visit date to the plan entries on that date, as filled by Load.
        /// </summary>
        public class Dict_t : Dictionary<uint, Dictionary<DateTime, List<RNPlanInfo>>>
        {
            /// <summary>
            /// Flattens every date's entries for one client. The client must already be a key,
            /// since the dictionary indexer throws KeyNotFoundException otherwise.
            /// </summary>
            public RNPlanInfo[] All(uint client)
            {
                List<RNPlanInfo> all = new List<RNPlanInfo>();
                foreach (DateTime vdt in this[client].Keys)
                {
                    all.AddRange(this[client][vdt]);
                }
                return all.ToArray();
            }
        }
        /// <summary>
        /// Loads all visits of one client with no date filter. For each visit it computes the
        /// expected gap and the actual gaps to its neighbours, adding entries into results without
        /// clearing it.
        /// </summary>
        public static bool Load(IDbConnection conn, uint client, Dict_t results)
        {
            RNVisit.List_t visits = new List_t();
            bool res = RNVisit.LoadList(conn, client, 0, null, null, visits);
            if (res)
            {
                // Grouping and then sorting each client's visits by date makes positions i-1 and
                // i+1 the neighbouring visits used for the gap fields.
                Dictionary<uint, List<RNVisit>> visitsByClient = visits.GroupBy(x => x.ClientId).ToDictionary(x => x.Key, x => x.OrderBy(d => d.Date).ToList());
                foreach (uint key in visitsByClient.Keys)
                {
                    Client cl = Client.Get(key, false);
                    for (int i = 0; i < visitsByClient[key].Count; i++)
                    {
                        var vinfo = new RNPlanInfo();
                        vinfo.Visit = visitsByClient[key][i];
                        vinfo.UnitsPerWeek = cl.UnitsPerWeek(vinfo.Visit.Date);
                        double unitHours = Common.StepType.Steps[cl.DefaultUnit(vinfo.Visit.Date)].Time.TotalHours;
                        // Expected gap in days: weekly care hours up to 6 give 90, more give 60.
                        // For example, 2-hour units at 3 per week make 6 hours and give 90; at 4
                        // per week they make 8 hours and give 60.
                        vinfo.Interval = (unitHours * vinfo.UnitsPerWeek) <= 6 ? 90 : 60;
                        // Whole days since the previous visit, or -1 for the first one.
                        // NextInterval does the same toward the following visit, with -1 for the
                        // last.
                        vinfo.PreviousInterval = (i == 0) ? -1 : (int)(vinfo.Visit.Date - visitsByClient[key][i - 1].Date).TotalDays;
                        vinfo.NextInterval = (i == visitsByClient[key].Count - 1) ? -1 : (int)(visitsByClient[key][i + 1].Date - vinfo.Visit.Date).TotalDays;

                        if (!results.ContainsKey(key))
                        {
                            results[key] = new Dictionary<DateTime, List<RNPlanInfo>>();
                        }
                        if (!results[key].ContainsKey(vinfo.Visit.Date))
                        {
                            results[key][vinfo.Visit.Date] = new List<RNPlanInfo>();
                        }
                        results[key][vinfo.Visit.Date].Add(vinfo);
                    }
                }
            }
            return res;
        }

    /// <summary>
    /// Works like Load but for a list of clients, returning a flat list with missing-visit
    /// detection added. The result is null when the query fails.
    /// </summary>
    public static List<RNPlanInfo> LoadPlanInfoList(IDbConnection conn, DateTime from, DateTime to, List<int> clientIds)
        {
            RNVisit.List_t visits = new List_t();
            if (RNVisit.LoadList(conn, null, null, visits, clientIds))
            {
                List<RNPlanInfo> res = new List<RNPlanInfo>();
                Dictionary<uint, List<RNVisit>> visitsByClient = visits.GroupBy(x => x.ClientId).
                    ToDictionary(x => x.Key, x => x.OrderBy(d => d.Date).ToList());
                foreach (uint key in visitsByClient.Keys)
                {
                    Client cl = Client.Get(key, false);
                    for (int i = 0; i < visitsByClient[key].Count; i++)
                    {
                        var vinfo = new RNPlanInfo();
                        vinfo.Visit = visitsByClient[key][i];
                        vinfo.UnitsPerWeek = cl.UnitsPerWeek(vinfo.Visit.Date);
                        double unitHours = Common.StepType.Steps[cl.DefaultUnit(vinfo.Visit.Date)].Time.TotalHours;
                        vinfo.Interval = (unitHours * vinfo.UnitsPerWeek) <= 6 ? 90 : 60;
                        vinfo.PreviousInterval = (i == 0) ? -1 : (int)(vinfo.Visit.Date - visitsByClient[key][i - 1].Date).TotalDays;
                        vinfo.NextInterval = (i == visitsByClient[key].Count - 1) ? -1 : (int)(visitsByClient[key][i + 1].Date - vinfo.Visit.Date).TotalDays;

                        // A visit needs a follow-up when it is the last one, or when the next
                        // visit comes more than two days after the expected gap. With Interval 60,
                        // a next visit 63 days later exceeds 62 and is flagged; one 62 days later
                        // is not.
                        if (vinfo.NextInterval < 0 || vinfo.NextInterval > vinfo.Interval + 2)
                        {
                            var bdate = vinfo.Visit.Date.AddDays(vinfo.Interval);
                            var enrolled = cl.EnrollDate(bdate);
                            var discharged = cl.DischargeDate(bdate);
                            // The follow-up is proposed only if the client is enrolled and not
                            // discharged on the expected date.
                            if (enrolled != null && discharged == null)
                            {
                                vinfo.Missing = vinfo.Visit.Date.AddDays(vinfo.Interval);
                                // The proposal is a copy of this visit with Id reset to 0, status
                                // None and the date moved to the expected one; Missing holds that
                                // same date.
                                vinfo.MissingVisit = vinfo.Visit.Copy();
                                vinfo.MissingVisit.Id = 0;
                                vinfo.MissingVisit.Status = Statuses.None;
                                vinfo.MissingVisit.Date = vinfo.Visit.Date.AddDays(vinfo.Interval);
                            }
                        }

                        res.Add(vinfo);
                    }
                }
                return res;
            }

            return null;
        }

        public RNVisit Visit;
        public uint UnitsPerWeek;
        public int Interval;
        public int PreviousVisitInterval;

        /// <summary>
        /// Null unless LoadPlanInfoList found a gap after this visit.
        /// </summary>
        public DateTime? Missing { get; set; }
        public RNVisit MissingVisit  { get; set; }

        /// <summary>
        /// -1 means there is no neighbouring visit on that side.
        /// </summary>
        public int PreviousInterval = -1;
        public int NextInterval = -1;
    }

    /// <summary>
    /// Indexes visits twice, by client and by employee, each keyed by person id, then date, then
    /// the visits on that date. Add and Clear act on both indexes together.
    /// </summary>
    public class PersonDict_t
    {
        /// <summary>
        /// Concatenates one person's visits across all dates; byclient chooses which index is read.
        /// </summary>
        public List_t GetVisits(uint person, bool byclient)
        {
            List_t list = new List_t();
            var vdict = DateDict(person, byclient);
            foreach (DateTime date in vdict.Keys)
            {
                list.AddRange(vdict[date]);
            }
            return list;
        }

        public List_t EmployeeVisits
        {
            get
            {
                List_t list = new List_t();
                foreach (uint id in byemployee_.Keys)
                {
                    foreach (DateTime date in byemployee_[id].Keys)
                    {
                        list.AddRange(byemployee_[id][date].ToArray());
                    }
                }
                return list;
            }
        }
        public List_t ClientVisits
        {
            get
            {
                List_t list = new List_t();
                foreach (uint id in byclient_.Keys)
                {
                    foreach (DateTime date in byclient_[id].Keys)
                    {
                        list.AddRange(byclient_[id][date].ToArray());
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Compares v with the same client's visits on its date. It returns 0 when nothing matches,
        /// 1 when a visit has the same shift info with equal status and employee, 3 when a
        /// same-shift visit differs in status or employee, and 2 when a different shift overlaps.
        /// Results 3 and 2 stop the scan; 1 lets later visits still change the result.
        /// </summary>
        public int FindLike(RNVisit v)
        {
            int result = 0;
            var visits = Get(v.ClientId, v.Date, true);
            if (visits.Count > 0)
            {
                foreach (RNVisit vi in visits)
                {
                    if (vi.Shift.Info == v.Shift.Info)
                    {
                        result = 1;
                        if (vi.Status != v.Status || vi.EmployeeId != v.EmployeeId)
                        {
                            result = 3;
                            break;
                        }
                    }
                    else if (Common.Shift.Conflicted(vi.Shift, v.Shift))
                    {
                        result = 2;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rejects the visit when another saved visit on the same date overlaps its shift, checking
        /// the client first and then the employee. The employee check runs only if the client check
        /// passed, so err describes only the first conflict found.
        /// </summary>
        public bool CheckVisit(RNVisit visit, ref string err)
        {
            bool res = true;
            if (res && visit.ClientId > 0)
            {
                foreach (RNVisit vi in Get(visit.ClientId, visit.Date, true))
                {
                    // Skipping its own Id lets an edited visit be checked against an index that
                    // already holds it. Visits with Id 0 are unsaved and ignored.
                    if (vi.Id != visit.Id && vi.Id > 0 && Common.Shift.Conflicted(vi.Shift, visit.Shift))
                    {
                        res = false;
                        err = String.Format("Client {0} already busy in interval {1} on {2}"
                            , Client.Get(visit.ClientId, false).FullName,
                            visit.Shift.IntervalInfo,
                            DTime.ToMMddyyyy(visit.Date, "/"));
                        break;
                    }
                }
            }

            if (res && visit.EmployeeId > 0)
            {
                foreach (RNVisit vi in Get(visit.EmployeeId, visit.Date, false))
                {
                    if (vi.Id != visit.Id && vi.Id > 0 && Common.Shift.Conflicted(vi.Shift, visit.Shift))
                    {
                        res = false;
                        err = String.Format("Employee {0} already busy in interval {1} on {2}"
                            , Employee.Get(visit.EmployeeId).FullName,
                            visit.Shift.IntervalInfo,
                            DTime.ToMMddyyyy(visit.Date, "/"));
                        break;
                    }
                }
            }
            return res;
        }

        public bool Contains(uint person, bool byclient)
        {
            if (byclient)
                return byclient_.ContainsKey(person);
            return byemployee_.ContainsKey(person);
        }

        public void Clear()
        {
            byclient_.Clear();
            byemployee_.Clear();
        }

        /// <summary>
        /// An absent person gets a new empty dictionary that is not stored, so adding to it leaves
        /// the index unchanged. A present person's stored dictionary is returned directly.
        /// </summary>
        public Dictionary<DateTime, List_t> DateDict(uint person, bool byclient)
        {
            if (byclient)
            {
                if (!byclient_.ContainsKey(person))
                    return new Dictionary<DateTime, List_t>();
                return byclient_[person];
            }
            else
            {
                if (!byemployee_.ContainsKey(person))
                    return new Dictionary<DateTime, List_t>();
                return byemployee_[person];
            }
        }

        /// <summary>
        /// A visit is indexed only under the ids that are nonzero, so a visit with neither id is
        /// not stored at all.
        /// </summary>
        public void Add(RNVisit v)
        {
            if (v.ClientId > 0)
            {
                if (!byclient_.ContainsKey(v.ClientId))
                    byclient_[v.ClientId] = new Dictionary<DateTime, List_t>();
                if (!byclient_[v.ClientId].ContainsKey(v.Date))
                    byclient_[v.ClientId][v.Date] = new List_t();
                byclient_[v.ClientId][v.Date].Add(v);
            }

            if (v.EmployeeId > 0)
            {
                if (!byemployee_.ContainsKey(v.EmployeeId))
                    byemployee_[v.EmployeeId] = new Dictionary<DateTime, List_t>();
                if (!byemployee_[v.EmployeeId].ContainsKey(v.Date))
                    byemployee_[v.EmployeeId][v.Date] = new List_t();
                byemployee_[v.EmployeeId][v.Date].Add(v);
            }
        }

        /// <summary>
        /// Returns the stored list itself when present, so changes to it alter the index; otherwise
        /// it returns a new empty list.
        /// </summary>
        public List_t Get(uint person, DateTime date, bool byclient)
        {
            if (byclient)
            {
                if (!byclient_.ContainsKey(person) || !byclient_[person].ContainsKey(date))
                    return new List_t();
                return byclient_[person][date];
            }
            else
            {
                if (!byemployee_.ContainsKey(person) || !byemployee_[person].ContainsKey(date))
                    return new List_t();
                return byemployee_[person][date];
            }
        }

        Dictionary<uint, Dictionary<DateTime, List_t>> byclient_ = new Dictionary<uint, Dictionary<DateTime, List_t>>();
        Dictionary<uint, Dictionary<DateTime, List_t>> byemployee_ = new Dictionary<uint, Dictionary<DateTime, List_t>>();
    }

    public DateTime GetDate()
    {
        return Date;
    }

    public Common.Shift GetShift()
    {
        return Shift;
    }

    public override uint GetHistoryType()
    {
        return 5;
    }

    public bool Warning
    {
        // Stored as 1 or 0; a null column reads as 0 and therefore false.
        get { return getUInt("warning", 0) == 1; }
        set { @set("warning", (value ? 1 : 0)); }
    }

    public SVStatus? SVStatus { get; set; }

    public static bool CancelledWithoutLetter(IDbConnection conn, uint client, List_t result)
    {
        // Rows come newest date first.
        return LoadList(SqlMacros.QueryCommand(string.Format("select * from rn_visits where status = 4 and client = {0} and letter is null order by date desc", client), conn, null), result);
    }

    public uint Letter
    {
        get { return getUInt("letter"); }
    }

    public uint Reason
    {
        get { return getUInt("creason"); }
        // A zero reason is stored as null, which reads back as 0.
        set
        {
            if (value > 0)
                @set("creason", value);
            else
                @set("creason", null);
        }
    }

    /// <summary>
    /// Copies all stored column values and the id, so the copy refers to the same row until its Id
    /// is changed, as LoadPlanInfoList does.
    /// </summary>
    public RNVisit Copy()
    {
        RNVisit copy = new RNVisit();
        Sql.copy(DbValues, copy.DbValues, null);
        copy.id_ = Id;
        return copy;
    }

    public string SimpleClientText
    {
        get
        {
            // {0,-3} left-aligns the title in three characters, so "SV" becomes "SV " and titles
            // line up; SimpleEmployeeText uses the same layout with the client's name.
            string text = string.Format("{0,-3}: {1}   {2}   ", SubTypeTitle, DTime.ToMMddyyyy(Date, "/"), Shift.IntervalInfo);
            if (EmployeeId > 0)
            {
                text += Employee.Get(EmployeeId).FullName;
            }
            return text;
        }
    }

    public string SimpleEmployeeText
    {
        get
        {
            string text = string.Format("{0,-3}: {1}   {2}   ", SubTypeTitle, DTime.ToMMddyyyy(Date, "/"), Shift.IntervalInfo);
            if (ClientId > 0)
            {
                text += Client.Get(ClientId, false).FullName;
            }
            return text;
        }
    }

    /// <summary>
    /// Returns the title (with " (files)" when documents are attached), the shift interval, and the
    /// employee's name, or a single space when no employee is set. EmployeeText does the same with
    /// the client's name.
    /// </summary>
    public string[] ClientText(int maxcount)
    {
        string files = Docs.Count > 0 ? " (files)" : "";
        string title = SubTypeTitle + files;
        string tm = Shift.IntervalInfo;
        string emp = EmployeeId > 0 ? Employee.Get(EmployeeId).FullName : " ";

        return new string[] { title, tm, emp };
    }

    public string[] EmployeeText(int maxcount)
    {
        string files = Docs.Count > 0 ? " (files)" : "";
        string title = SubTypeTitle + files;
        string tm = Shift.IntervalInfo;
        string emp = ClientId > 0 ? Client.Get(ClientId, false).FullName : " ";

        return new string[] { title, tm, emp };
    }

    /// <summary>
    /// Measures each candidate from Texts and keeps the last one in list order that fits the width.
    /// The first candidate is taken even when too wide, so some text is always returned.
    /// </summary>
    public string Text(float width, Font f, Graphics g, bool byclient)
    {
        var texts = Texts(byclient);
        string text = "";
        for (int i = 0; i < texts.Count; i++)
        {
            SizeF size = g.MeasureString(texts[i], f);
            if ((i == 0) || (size.Width <= width))
                text = texts[i];
        }
        return text;
    }

    /// <summary>
    /// Unsaved visits (Id 0) stay black on white. Invalid visits take the invalid colours before
    /// status is checked, which also covers status None, since IsInvalid treats None as invalid.
    /// </summary>
    public void GetDrawColors(ref Color back, ref Color fore)
    {
        back = Color.White;
        fore = Color.Black;
        if (Id != 0)
        {
            if (IsInvalid)
            {
                fore = Global.Config.InvalidFColor;
                back = Global.Config.InvalidBGColor;
                return;
            }
            switch (Status)
            {
                case Statuses.Planned:
                    fore = Global.Config.PlannedFColor;
                    back = Global.Config.PlannedBGColor;
                    break;
                case Statuses.Visited:
                    fore = Global.Config.VisitedFColor;
                    back = Global.Config.VisitedBGColor;
                    break;
                case Statuses.Billable:
                    fore = Global.Config.BillableFColor;
                    back = Global.Config.BillableBGColor;
                    break;
                case Statuses.Cancelled:
                    fore = Global.Config.CanceledFColor;
                    back = Global.Config.CanceledBGColor;
                    break;
            }
        }
    }

    /// <summary>
    /// Builds candidates roughly from short to full: the units or cancel code, the cancel reason if
    /// any, the other party's name, the same with the shift interval in angle brackets, and then
    /// with the client's address.
    /// </summary>
    public List<string> Texts(bool byclient)
    {
        List<string> texts = new List<string>();
        // A shift of length 4 gives "4U". Cancelled visits replace this with "?", or with the
        // cancel reason's code when one is set.
        string sunits = string.Format("{0}U", Shift.Length);
        string creason = "";
        if (Status == Statuses.Cancelled)
        {
            sunits = "?";
            if (Reason > 0)
            {
                sunits = CancelReason.Find(Reason).Code;
                creason = sunits + " - " + CancelReason.Find(Reason).Name;
            }
        }
        string person = sunits + " - ";
        // With byclient the employee's name is shown, otherwise the client's; the address entry is
        // added whenever a client is set.
        if (byclient && EmployeeId > 0)
        {
            person += Employee.Get(EmployeeId).FullName;
        }
        if (!byclient && ClientId > 0)
        {
            person += Client.Get(ClientId, false).FullName;
        }
        string person_shift = person + '<';
        person_shift += Shift.IntervalInfo + '>';
        texts.Add(sunits);
        if (creason.Length > 0)
        {
            texts.Add(creason);
        }
        texts.Add(person);
        texts.Add(person_shift);
        if (ClientId > 0)
        {
            string person_shift_client = person_shift + ", ";
            person_shift_client += Client.Get(ClientId, false).FullAddress;
            texts.Add(person_shift_client);
        }
        return texts;
    }

    public string SubTypeTitle
    {
        get
        {
            // Throws if the stored adm value lies outside the five titles.
            return SubTypeTitles[(int)SubType];
        }
    }

    public SubTypes SubType
    {
        get
        {
            return (SubTypes)getUInt("adm");
        }
        set
        {
            @set("adm", (uint)value);
        }
    }

    /// <summary>
    /// Shift is null when step or len is 0, which makes the visit invalid.
    /// </summary>
    public bool IsInvalid
    {
        get
        {
            // Status None counts as invalid, as do a missing employee, client or shift.
            if (EmployeeId == 0
                || ClientId == 0
                || Status == Statuses.None
                || Shift == null || Shift.Length == 0)
            {
                return true;
            }
            return false;
        }
    }

    public Statuses Status
    {
        get
        {
            // A null status column reads as 0, which is None.
            return (Statuses)getUInt("status", 0);
        }
        set
        {
            @set("status", (uint)value);
        }
    }

    public RNVisit()
    {

    }

    public string Description
    {
        get
        {
            Client cl = Client.Get(ClientId, false);
            Employee em = Employee.Get(EmployeeId);
            // The format arguments are swapped so the text reads employee, then client; a missing
            // record gives an empty name.
            return string.Format("RN VISIT [{1}]->[{0}]", cl == null ? "" : cl.FullName, em == null ? "" : em.FullName);
        }
    }

    public static bool LoadList(IDbConnection conn, DTime from, DTime to, List_t visits, List<int> clientIds = null)
    {
        // Passes 0 for client and employee, which adds no filter on either.
        return LoadList(conn, 0, 0, from, to, visits, clientIds);
    }

    public static bool FindPrevious(IDbConnection conn, RNVisit visit, out RNVisit prevVisit)
    {
        // Finds the same client's latest visit strictly before this date, so same-day visits are
        // excluded.
        string cmdText = string.Format("select * from rn_visits where client = {0} and date < {1} order by date desc limit 1", visit.ClientId, CMN.DB.Format.Value(visit.Date));
        List_t visits = new List_t();
        bool res = Sql.LoadList(SqlMacros.QueryCommand(cmdText, conn, null), visits);
        // prevVisit is null when no earlier visit exists or the query fails; the return value
        // reports only the query.
        prevVisit = res && visits.Any() ? visits.First() : null;
        return res;
    }

    public static bool LoadList(IDbConnection conn, uint client, uint employee, DTime from, DTime to, List_t visits, List<int> clientIds = null)
    {
        // An empty id list can match no client. Returning early avoids building "client in ()",
        // which is not valid SQL.
        if (clientIds != null && !clientIds.Any())
        {
            visits.Clear();
            return true;
        }
        // Each supplied filter is joined with and; null dates and zero ids add no condition.
        string cmdText = "select * from rn_visits ";
        List<string> where = new List<string>();
        if (from != null)
        {
            where.Add("date >= " + CMN.DB.Format.Value(from));
        }
        if (to != null)
        {
            where.Add("date <= " + CMN.DB.Format.Value(to));
        }
        if (client > 0)
        {
            where.Add("client = " + client);
        }
        if (clientIds != null)
        {
            where.Add("client in (" + string.Join(",", clientIds.Select(x => x.ToString())) + ")");
        }
        if (employee > 0)
        {
            where.Add("employee = " + employee);
        }
        if (where.Count > 0)
        {
            cmdText += " where " + string.Join(" and ", where.ToArray());
        }
        cmdText += " order by date ";
        return Sql.LoadList(SqlMacros.QueryCommand(cmdText, conn, null), visits);
    }

    public uint ClientId
    {
        get { return getUInt("client"); }
        set { @set("client", value); }
    }

    public uint EmployeeId
    {
        get { return getUInt("employee"); }
        // Zero is stored as null; CoSignEmployeeId follows the same rule.
        set { if (value > 0) @set("employee", value); else @set("employee", null); }
    }

    public uint CoSignEmployeeId
    {
        get { return getUInt("cosignemployee"); }
        set { if (value > 0) @set("cosignemployee", value); else @set("cosignemployee", null); }
    }


    protected override string DBTable()
    {
        return "rn_visits";
    }

    public DateTime Date
    {
        // Time of day is dropped when reading and writing, so all visits on one day share one
        // dictionary key in PersonDict_t and RNPlanInfo.
        get { return getDate("date").Date.Date; }
        set { @set("date", new DTime(value.Date)); }
    }

    public Common.Shift Shift
    {
        get
        {
            // A shift is stored as three columns: step type, start time and length. Only the
            // time-of-day part of start is used.
            uint step = getUInt("step", 0);
            DTime start = getDate("start");
            uint len = getUInt("len", 0);
            if (step == 0 || len == 0)
            {
                return null;
            }
            return new Common.Shift((Common.StepType.Type)step, start.Value.TimeOfDay, len);
        }
        set
        {
            // Clearing sets step to null and start and length to 0, which makes the getter return
            // null.
            if (value == null)
            {
                @set("step", null);
                @set("start", 0);
                @set("len", 0);
            }
            else
            {
                @set("step", (uint)value.Step);
                // The start TimeSpan is stored as a DateTime built from its ticks, so only its
                // time-of-day part carries meaning.
                @set("start", new DTime(new DateTime(value.StartTime.Ticks)));
                @set("len", value.Length);
            }
        }
    }

    public RNVisit(DateTime dt, uint client, uint employee, SubTypes st)
    {
        // Setting through the properties applies their rules, so an employee of 0 is stored as
        // null and the date loses its time.
        Date = dt;
        ClientId = client;
        EmployeeId = employee;
        SubType = st;
    }

    public class Factory : Sql.Factory<RNVisit>
    {
        public override RNVisit Create(IDataReader r)
        {
            RNVisit visit = new RNVisit();
            // A row that fails to read yields null instead of a partly filled visit.
            if (!visit.Read(r))
            {
                return null;
            }
            return visit;
        }

        public override RNVisit Create()
        {
            return new RNVisit();
        }
    }
}
