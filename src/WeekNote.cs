/*
 * Reads one week's notes and returns two of them through ref parameters: the shared note, from a
 * row with no employee, and the given employee's personal note.
 */
using System;
using System.Data;

using static KDC.DBMapper.Oracle;
using static KDC.DBMapper.OracleMacros;

public class WeekNote : Sql.IdObject<WeekNote>
	{
	public static bool Load(uint employee, DateTime weekdate, IDbConnection conn, ref string note, ref string personal)
		{
		var list = new List_t();

		bool ok = LoadList(SqlMacros.QueryCommand(
						String.Format("select * from employee_notes where weekdate = {0} and (employee={1} or employee is null)",
									  SqlMacros.SqlValue(weekdate),
									  employee
									  ), conn, null), list);
		if (ok)
			{
			note = "";
			personal = "";
			foreach (WeekNote wn in list)
				{
				// A null employee reads as the default 0, so that row fills note; if several rows
				// match, the last one wins.
				if (wn.getUInt("employee", 0) == 0)
					note = wn.getString("text");
				else if (wn.getUInt("employee", 0) == employee)
					personal = wn.getString("text");
				}
			}

		return ok;
		}
	}
