using System;
using SELRABEX;
using System.Data;
using System.Collections.Generic;

namespace SELRABEXLib {

public class ClientsAttendance
	{
	private DateTime from_, to_;
	private SELRABEXVisit.PersonDict_t psslist_ = new SELRABEXVisit.PersonDict_t();
	private RNVisit.PersonDict_t rnlist_ = new RNVisit.PersonDict_t();
	private EmpVisit.PersonDict_t emplist_ = new EmpVisit.PersonDict_t();
	public List<DateTime> adhvisits_ = new List<DateTime>();

	public ClientsAttendance(DateTime from, DateTime to)
		{
		from_ = from;
		to_ = to;
		}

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

	public bool Load(IDbConnection conn)
		{
		// Clearing first means a failed load leaves all collections empty rather than holding the
		// previous range.
		adhvisits_.Clear();
		psslist_.Clear();
		rnlist_.Clear();
		emplist_.Clear();
		SELRABEXVisit.List_t l1 = new SELRABEXVisit.List_t();
		RNVisit.List_t l2 = new RNVisit.List_t();
		EmpVisit.List_t l3 = new EmpVisit.List_t();

		var ok = SELRABEXVisit.LoadList(conn, new DTime(from_), new DTime(to_), l1);
		// Each later query runs only if the earlier ones succeeded, so one failure skips the rest.
		ok = ok ? RNVisit.LoadList(conn, new DTime(from_), new DTime(to_), l2, null) : ok;
		ok = ok ? EmpVisit.LoadList(conn, new DTime(from_), new DTime(to_), l3) : ok;
		// Dictionaries are filled only once all three lists have loaded.
		if (ok)
			{
			foreach (SELRABEXVisit pv in l1)
				psslist_.Add(pv);
			foreach (RNVisit n in l2)
				rnlist_.Add(n);
			foreach (EmpVisit n in l3)
				emplist_.Add(n);
			}
			return ok;
		}
	}

}
