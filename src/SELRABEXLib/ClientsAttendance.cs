/*
 * Loads three kinds of visits (SELRABEX, RN and employee) that fall between the constructor's two
 * dates, and files each into its own per-person dictionary exposed through a read-only property.
 * Every call to Load clears the earlier results, reads the three lists in turn and fills the
 * dictionaries only when all three reads succeed.
 */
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
		adhvisits_.Clear();
		psslist_.Clear();
		rnlist_.Clear();
		emplist_.Clear();
		SELRABEXVisit.List_t selrabexVisits = new SELRABEXVisit.List_t();
		RNVisit.List_t rnVisits = new RNVisit.List_t();
		EmpVisit.List_t empVisits = new EmpVisit.List_t();

		var ok = SELRABEXVisit.LoadList(conn, new DTime(from_), new DTime(to_), selrabexVisits);
		// Each later read runs only if the earlier ones succeeded, so once ok turns false it stays
		// false.
		ok = ok ? RNVisit.LoadList(conn, new DTime(from_), new DTime(to_), rnVisits, null) : ok;
		ok = ok ? EmpVisit.LoadList(conn, new DTime(from_), new DTime(to_), empVisits) : ok;
		// On any failure the dictionaries stay empty, because they were cleared above.
		if (ok)
			{
			foreach (SELRABEXVisit pv in selrabexVisits)
				psslist_.Add(pv);
			foreach (RNVisit n in rnVisits)
				rnlist_.Add(n);
			foreach (EmpVisit n in empVisits)
				emplist_.Add(n);
			}
			return ok;
		}
	}

}
