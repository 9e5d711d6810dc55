/*
 * Represents a visit as a row of selrabex_visits, reading and writing columns by name through the
 * base get and set helpers. It derives the shift, status, display strings and colours from those
 * columns. PersonDict_t indexes visits by client and by employee for each date. GenerateFrom uses
 * it to expand a weekly template into planned visits over a date range, skipping client days
 * marked in visits_custom. It then groups each new visit by how it matches existing visits, as
 * rated by FindLike.
 */
namespace SELRABEX
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	using static Sql;
	using Common;
	using KDC.DomainModel.Cloud.Common;

	/// <summary>
	/// A personal care visit row in selrabex_visits; date, start, step and len together describe its
	/// shift, and status drives colour and validity.
	/// </summary>
	public class SELRABEXVisit : Sql.IdObject<SELRABEXVisit>, IVisit
	{
		public DateTime GetDate()
		{
			return Date;
		}

		public Shift GetShift()
		{
			return Shift;
		}

		/// <summary>
		/// In-memory flag only; it is not backed by a column and Copy does not carry it over.
		/// </summary>
		bool changed_ = false;

		public bool Warning
		{
			// Stored as 1 or 0; any other stored value reads as false.
			get { return (getUInt("warning", 0) == 1); }
			set { set("warning", value ? 1 : 0); }
		}

		public float BillingRate
		{
			get { return getFloat("billingrate", 0); }
		}

		public bool Changed
		{
			get { return changed_; }
			set { changed_ = value; }
		}

		public static bool CancelledWithoutLetter(IDbConnection conn, uint client, BaseObject<SELRABEXVisit>.List_t result)
		{
			// Status 4 is Statuses.Cancelled. The client id is written into the SQL text as a
			// number, and the newest visits come first.
			return Sql.BaseObject<SELRABEXVisit>.LoadList(SqlMacros.QueryCommand("select * from selrabex_visits where status = 4 and client = " + client.ToString() + " and letter is null order by date desc", conn), result);
		}

		public string Code
		{
			get { return getString("code"); }
			// An empty code is stored as null, so the column is cleared rather than set to an
			// empty string.
			set { set("code", string.IsNullOrEmpty(value) ? null : value); }
		}

		public PCSSubType SubType
		{
			get { return (PCSSubType) getInt("subType", 0); }
			set { set("subType", (int) value); }
		}

		public uint Letter
		{
			get { return getUInt("letter"); }
		}

		public uint Reason
		{
			get { return getUInt("creason"); }
			set
			{
				// Zero is stored as null, meaning no cancel reason.
				if (value > 0)
					set("creason", value);
				else
					set("creason", null);
			}
		}

		/// <summary>
		/// Builds a new object from the same column values and the same id, so it refers to the
		/// same row. changed_ and InvalidUnitType keep their defaults.
		/// </summary>
		public SELRABEXVisit Copy()
		{
			SELRABEXVisit v = new SELRABEXVisit();
			Sql.copy(DbValues, v.DbValues);
			v.id_ = Id;
			return v;
		}

		public string VisitCaption()
		{
			string rslt = "PCS";
			if (!string.IsNullOrEmpty(Code))
				rslt += " - " + Code;
			// The reason code is shown only for cancelled visits that have a reason, which gives a
			// caption such as "PCS - code (reason code)".
			string reas = (Status != Statuses.Cancelled || Reason == 0) ? "" : CancelReason.Find(Reason).Code;
			if (!string.IsNullOrEmpty(reas))
				rslt += " (" + reas + ")";
			return rslt;
		}

		public string SimpleClientText
		{
			get
			{
				// Expects Shift to be set; a visit with zero step or len has a null Shift.
				string text = "PCS: " + DTime.ToMMddyyyy(Date, "/") + "    " + Shift.IntervalInfo + "    ";
				if (EmployeeId > 0)
					text += Employee.Get(EmployeeId).FullName;
				return text;
			}
		}

		public string[] ClientText(int maxcount)
		{
			// Uses a single space in place of the employee name when none is assigned.
			return new string[] { VisitCaption(), Shift.IntervalInfo, EmployeeId > 0 ? Employee.Get(EmployeeId).FullName : " " };
		}

		public string SimpleEmployeeText
		{
			get
			{
				string text = "PCS: " + DTime.ToMMddyyyy(Date, "/") + "    " + Shift.IntervalInfo + "    ";
				if (ClientId > 0)
					text += Client.Get(ClientId, false).FullName;
				return text;
			}
		}

		public string[] EmployeeText(int maxcount)
		{
			return new string[] { VisitCaption(), Shift.IntervalInfo, ClientId > 0 ? Client.Get(ClientId, false).FullName : " " };
		}

		/// <summary>
		/// Texts returns candidates of growing length. This keeps the last one whose measured width
		/// fits, and the first one is always the fallback. Example with widths 20, 60 and 90
		/// against 70: the 60 one wins. A later candidate that does not fit does not stop the loop.
		/// </summary>
		public string Text(float width, Font f, System.Drawing.Graphics g, bool byclient)
		{
			List<string> texts = Texts(byclient);
			string text = "";
			for (int i = 0; i < texts.Count; i++)
			{
				SizeF sz = g.MeasureString(texts[i], f);
				if (i == 0 || sz.Width <= width)
					text = texts[i];
			}
			return text;
		}

		public void GetDrawColors(ref Color back, ref Color fore)
		{
			back = Color.White;
			fore = Color.Black;
			// An unsaved visit (Id 0) keeps white on black.
			if (Id == 0)
				return;

			// Invalid colours take priority over status; a None status is always invalid, so it
			// lands here.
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
				case Statuses.Volonteer:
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

		public override uint GetHistoryType()
		{
			return 4;
		}

		/// <summary>
		/// Builds display variants from shortest to longest. They are the unit count or cancel
		/// code, then an optional cancel reason, then the same with a person's name, then with the
		/// interval in angle brackets, and finally with the client address.
		/// </summary>
		public List<string> Texts(bool byclient)
		{
			List<string> strings = new List<string>();
			// For example, a 4-unit shift gives "4U". A cancelled visit shows its reason code
			// instead, or "?" when it has no reason.
			string step = Shift.Length + "U";
			string reason = "";
			if (Status == Statuses.Cancelled)
			{
				step = "?";
				if (Reason > 0)
				{
					step = CancelReason.Find(Reason).Code;
					reason = step + " - " + CancelReason.Find(Reason).Name;
				}
			}
			string tiStep = step + " - ";

			// By client the employee's name is shown; by employee the client's name.
			if (byclient && EmployeeId > 0)
				tiStep += Employee.Get(EmployeeId).FullName;

			if (!byclient && ClientId > 0)
				tiStep += Client.Get(ClientId, false).FullName;

			string withInterval = tiStep + "<";
			withInterval += Shift.IntervalInfo + ">";

			strings.Add(step);
			if (reason.Length > 0)
				strings.Add(reason);
			strings.Add(tiStep);
			strings.Add(withInterval);

			if (ClientId > 0)
			{
				string more = withInterval + ", ";
				more += Client.Get(ClientId, false).FullAddress;
				strings.Add(more);
			}
			return strings;
		}

		public bool InvalidUnitType { get; set; }
		public bool IsInvalid
		{
			get
			{
				// Any missing party, a None status, a zero-length shift or a flagged unit type
				// makes the visit invalid.
				if (EmployeeId == 0 || ClientId == 0 || Status == Statuses.None || Shift.Length == 0 || InvalidUnitType)
					return true;
				return false;
			}
		}

		public Statuses Status
		{
			get { return (Statuses) getUInt("status", (uint) Statuses.None); }
			set { set("status", (uint) value); }
		}

		public SELRABEXVisit()
			: base()
		{
		}

		/// <summary>
		/// Fills result keyed by the FindLike rating of each generated visit against visits. result
		/// is cleared only when the custom marks load, so on failure it is left untouched and false
		/// is returned. Both from and to are included.
		/// </summary>
		public static bool GenerateFrom(DateTime from, DateTime to, PersonDict_t template, PersonDict_t visits, Dictionary<int, PersonDict_t> result)
		{
			CustomVisit.Dict_t customized = new CustomVisit.Dict_t();
			bool rslt = CustomVisit.LoadList(from, to, DBUtils.OpenConnection, null, customized);
			if (rslt)
			{
				result.Clear();
				foreach (Client c in Client.AllClients())
				{
					for (DateTime dt = from; dt <= to; dt = dt.AddDays(1))
					{
						// A custom mark for this client and day suppresses generation for that
						// day.
						if (customized.ContainsKey(c.Id) && customized[c.Id].Contains(dt))
							continue;

						if (!c.Active(dt) || !template.Contains(c.Id, true))
							continue;

						var provider = Billing.MedicaidProvider.FindByDBId(c.Program(dt));

						// When no provider matches the client's program, the default provider type
						// is used for the unit-type lookup.
						var unitType = global::KDC.Persistence.Facade.Cloud.Common.ClientBillingInfoFacade.GetUnitType(c.Medicaid, dt, provider?.ProviderType ?? default(global::TELBELIA.DomainModel.Billing.MedicaidProviderType));

						foreach (SELRABEXVisit vin in template.Generate(dt, c.Id, unitType))
						{
							// 0 means no match, 1 means the same shift with the same status and
							// employee, 2 means an overlapping shift, and 3 means the same shift
							// with a different status or employee.
							int idx = visits.FindLike(vin);
							if (!result.ContainsKey(idx))
								result[idx] = new PersonDict_t();
							result[idx].Add(vin);
						}
					}
				}
			}
			return rslt;
		}

		public string Description
		{
			get
			{
				Client c = Client.Get(ClientId, false);
				Employee e = Employee.Get(EmployeeId);
				// Employee comes first, then client: "PCS VISIT [employee]->[client]". A missing
				// person gives an empty name.
				return string.Format("PCS VISIT [{1}]->[{0}]", c == null ? "" : c.FullName, e == null ? "" : e.FullName);
			}
		}

		public static bool LoadList(IDbConnection conn, DTime from, DTime to, BaseObject<SELRABEXVisit>.List_t visits)
		{
			return LoadList(conn, 0, 0, from, to, visits);
		}

		/// <summary>
		/// A client or employee of 0 means no filter on that column; both date bounds are inclusive
		/// and use the date part only.
		/// </summary>
		public static bool LoadList(IDbConnection conn, uint client, uint employee, DTime from, DTime to, BaseObject<SELRABEXVisit>.List_t visits)
		{
			string sql = "select * from selrabex_visits ";
			sql += " where date >= " + SqlMacros.SqlValue(from.Date.Date);
			sql += " and date <=" + SqlMacros.SqlValue(to.Date.Date);
			if (client > 0)
				sql += " and client = " + client.ToString();
			if (employee > 0)
				sql += " and employee = " + employee.ToString();
			return Sql.LoadList(SqlMacros.QueryCommand(sql, conn), visits);
		}

		public uint ClientId
		{
			get { return getUInt("client"); }
			set { set("client", value); }
		}
		public uint EmployeeId
		{
			get { return getUInt("employee"); }
			set
			{
				// Zero is stored as null, meaning no employee.
				if (value > 0)
					set("employee", value);
				else set("employee", null);
			}
		}

		protected override string DBTable()
		{
			return "selrabex_visits";
		}

		public DateTime Date
		{
			// The time of day is dropped, so visits compare and group by calendar day.
			get { return getDate("date").Date.Date; }
			set { set("date", new DTime(value.Date)); }
		}

		public uint Step
		{
			get { return getUInt("step", 0); }
			set { set("step", value); }
		}

		public uint Units
		{
			get { return getUInt("len", 0); }
			set { set("len", value); }
		}

		public Shift Shift
		{
			get
			{
				DTime start = getDate("start");

				// No shift without both a step and a unit count. Only the time part of start is
				// used.
				if (Step == 0 || Units == 0)
					return null;

				return new Shift((StepType.Type)Step, start.Value.TimeOfDay, Units);
			}
			set
			{
				// Clearing nulls step and zeroes start and len, so the getter then returns null.
				if (value == null)
				{
					set("step", null);
					set("start", 0);
					set("len", 0);
					return;
				}
				set("step", (uint)value.Step);
				set("start", new DTime(new DateTime(value.StartTime.Ticks)));
				set("len", value.Length);
			}
		}

		public SELRABEXVisit(DateTime dt, uint client, uint employee)
			: base()
		{
			Date = dt;
			ClientId = client;
			EmployeeId = employee;
		}

		/// <summary>
		/// Stored as numbers in the status column; Cancelled = 4 is the value the query in
		/// CancelledWithoutLetter tests.
		/// </summary>
		public enum Statuses
		{
			None = 0,
			Planned = 1,
			Visited = 2,
			Billable = 3,
			Cancelled = 4,
			Volonteer = 5
		}

		public class CustomVisit : Sql.IdObject<CustomVisit>
		{
			public uint UserId
			{
				get { return getUInt("userId"); }
			}

			public DateTime Date
			{
				get { return getDate("date").Date; }
			}

			public uint ClientId
			{
				get { return getUInt("client"); }
			}

			/// <summary>
			/// Replaces any existing custom mark for this client and date with one owned by the
			/// current user; an exception is reported as false, with its message in err.
			/// </summary>
			public static bool Update(DateTime dt, uint client, IDbConnection conn, IDbTransaction tran, ref string err)
			{
				bool rslt = false;
				try
				{
					// Delete and insert run as one command, so a client has at most one mark per
					// date; LAST_INSERT_ID returns the new row id.
					IDbCommand cmd = SqlMacros.QueryCommand(
							"DELETE from visits_custom where client = " + client.ToString() + " and date = " + SqlMacros.SqlValue(dt) + ";" +
							String.Format("INSERT INTO visits_custom(client,date,userId) values({0},{1},{2}); SELECT LAST_INSERT_ID() ;",
								SqlMacros.SqlValue(client), SqlMacros.SqlValue(dt), SqlMacros.SqlValue((uint)global::KDC.Persistence.Facade.Common.CommonUserService.Current.UserId)),
							conn, tran
						);
					long id = 0;
					rslt = Sql.InsertRow(cmd, ref id, ref err);
				}
				catch (Exception e) { err = e.Message; }
				return rslt;
			}

			public static bool LoadList(DateTime from, DateTime to, IDbConnection conn, IDbTransaction tran, Dict_t result)
			{
				// result is cleared before loading, so it is empty if the query fails.
				result.Clear();
				List<CustomVisit> list = new List<CustomVisit>();
				bool rslt = Sql.LoadList(SqlMacros.QueryCommand(
						String.Format("select * from visits_custom where date >= {0} and date <= {1}", SqlMacros.SqlValue(from), SqlMacros.SqlValue(to)), conn, tran
					), list);
				if (rslt)
				{
					// Groups the marks by client into date lists, dropping a repeated date for the
					// same client.
					foreach (CustomVisit cv in list)
					{
						if (!result.ContainsKey(cv.ClientId))
							result[cv.ClientId] = new List<DateTime>();
						if (!result[cv.ClientId].Contains(cv.Date))
							result[cv.ClientId].Add(cv.Date);
					}
				}
				return rslt;
			}


			public class Dict_t : Dictionary<uint, List<DateTime>>
			{
			}
		}

		/// <summary>
		/// Two indexes over the same visit objects: a visit with both ids sits in both, and a visit
		/// with neither sits in none.
		/// </summary>
		public class PersonDict_t
		{
			private Dictionary<uint, Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>> byclient_ = new Dictionary<uint, Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>>();
			private Dictionary<uint, Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>> byemployee_ = new Dictionary<uint, Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>>();

			public BaseObject<SELRABEXVisit>.List_t Generate(DateTime dt, uint client, KDC.DomainModel.Cloud.Common.PCSUnitType unitType)
			{
				BaseObject<SELRABEXVisit>.List_t rslt = new BaseObject<SELRABEXVisit>.List_t();
				if (Contains(client, true))
				{
					Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t> holder = DateDict(client, true);
					foreach (DateTime d in holder.Keys)
					{
						// Matches template dates on the same weekday as dt: a date 14 days before
						// dt gives -14 % 7 == 0. Since Date has no time part, the day difference
						// is whole.
						if ((d - dt).TotalDays % 7 == 0)
						{
							foreach (SELRABEXVisit v in holder[d])
							{
								SELRABEXVisit vv = new SELRABEXVisit(dt, v.ClientId, v.EmployeeId);
								// Copies the template shift so the new visit does not share it.
								vv.Shift = v.Shift.Copy;
								vv.Status = Statuses.Planned;

								// For U1 clients a MEDIACID_UNIT shift is doubled and switched to
								// MEDICAID15: 4 units become 8.
								if (unitType == KDC.DomainModel.Cloud.Common.PCSUnitType.U1 && vv.Step == (uint)StepType.Type.MEDIACID_UNIT)
								{
									vv.Units = vv.Units * 2;
									vv.Step = (uint)StepType.Type.MEDICAID15;
								}

								rslt.Add(vv);
							}
						}
					}
				}

				return rslt;
			}


			public BaseObject<SELRABEXVisit>.List_t GetVisits(uint person, bool byclient)
			{
				BaseObject<SELRABEXVisit>.List_t rslt = new BaseObject<SELRABEXVisit>.List_t();

				// An unknown person yields an empty dictionary, so the result is an empty list.
				Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t> holder = DateDict(person, byclient);
				foreach (DateTime d in holder.Keys)
					rslt.AddRange(holder[d]);

				return rslt;
			}

			public BaseObject<SELRABEXVisit>.List_t EmployeeVisits
			{
				get
				{
					BaseObject<SELRABEXVisit>.List_t rslt = new BaseObject<SELRABEXVisit>.List_t();
					foreach (uint v in byemployee_.Keys)
					{
						foreach (DateTime dt in byemployee_[v].Keys)
						{
							// Visits without an employee were never indexed here, so they are
							// missing from this list.
							rslt.AddRange(byemployee_[v][dt].ToArray());
						}
					}
					return rslt;
				}
			}

			public BaseObject<SELRABEXVisit>.List_t ClientVisits
			{
				get
				{
					BaseObject<SELRABEXVisit>.List_t rslt = new BaseObject<SELRABEXVisit>.List_t();
					foreach (uint v in byclient_.Keys)
					{
						foreach (DateTime dt in byclient_[v].Keys)
						{
							rslt.AddRange(byclient_[v][dt].ToArray());
						}
					}
					return rslt;
				}
			}

			/// <summary>
			/// Scans the client's visits on the same day. An identical shift with the same status
			/// and employee sets 1 and keeps scanning, so a later entry can raise the rating to 2
			/// or 3. An identical shift that differs stops at 3, and an overlap stops at 2.
			/// </summary>
			public int FindLike(SELRABEXVisit v)
			{
				int rslt = 0;
				BaseObject<SELRABEXVisit>.List_t holder = Get(v.ClientId, v.Date, true);
				if (holder.Count > 0)
				{
					foreach (SELRABEXVisit q in holder)
					{
						if (q.Shift.Info == v.Shift.Info)
						{
							rslt = 1;
							if (q.Status == v.Status && q.EmployeeId == v.EmployeeId)
								continue;

							rslt = 3;
							break;
						}

						if (Shift.Conflicted(q.Shift, v.Shift))
						{
							rslt = 2;
							break;
						}
					}
				}
				return rslt;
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
			/// For an unknown person a new, unstored dictionary is returned, so adding to it does
			/// not change this index.
			/// </summary>
			public Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t> DateDict(uint person, bool byclient)
			{
				if (byclient)
				{
					if (!byclient_.ContainsKey(person))
						return new Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>();
					return byclient_[person];
				}
				if (!byemployee_.ContainsKey(person))
					return new Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>();

				return byemployee_[person];
			}

			/// <summary>
			/// There is no duplicate check; adding the same visit twice lists it twice.
			/// </summary>
			public void Add(SELRABEXVisit v)
			{
				if (v.ClientId > 0)
				{
					if (!byclient_.ContainsKey(v.ClientId))
						byclient_[v.ClientId] = new Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>();
					if (!byclient_[v.ClientId].ContainsKey(v.Date))
						byclient_[v.ClientId][v.Date] = new BaseObject<SELRABEXVisit>.List_t();

					byclient_[v.ClientId][v.Date].Add(v);
				}

				if (v.EmployeeId > 0)
				{
					if (!byemployee_.ContainsKey(v.EmployeeId))
						byemployee_[v.EmployeeId] = new Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>();
					if (!byemployee_[v.EmployeeId].ContainsKey(v.Date))
						byemployee_[v.EmployeeId][v.Date] = new BaseObject<SELRABEXVisit>.List_t();

					byemployee_[v.EmployeeId][v.Date].Add(v);
				}
			}

			/// <summary>
			/// Returns the live internal dictionary, so changes made to it by callers alter this
			/// index.
			/// </summary>
			public Dictionary<uint, Dictionary<DateTime, BaseObject<SELRABEXVisit>.List_t>> GetDict(bool byclient)
			{
				if (!byclient)
					return byemployee_;
				return byclient_;
			}

			/// <summary>
			/// As with DateDict, a missing person or date gives a new, unstored list.
			/// </summary>
			public BaseObject<SELRABEXVisit>.List_t Get(uint person, DateTime date, bool byclient)
			{
				if (byclient)
				{
					if (!byclient_.ContainsKey(person) || !byclient_[person].ContainsKey(date))
						return new BaseObject<SELRABEXVisit>.List_t();
					return byclient_[person][date];
				}

				if (!byemployee_.ContainsKey(person) || !byemployee_[person].ContainsKey(date))
					return new BaseObject<SELRABEXVisit>.List_t();
				return byemployee_[person][date];
			}

		}

		public class Factory : Sql.Factory<SELRABEXVisit>
		{
			override public SELRABEXVisit Create(IDataReader r)
			{
				SELRABEXVisit c = new SELRABEXVisit();
				// Returns null when the row cannot be read into the visit.
				if (!c.Read(r))
					return null;
				return c;
			}

			override public SELRABEXVisit Create()
			{
				return new SELRABEXVisit();
			}
		}
	}
}
