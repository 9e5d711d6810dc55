/*
 * Abstracts a visit that exposes its shift, date and warning flag.
 */
using System;

using Common;

public interface IVisit
{
	Shift GetShift();
	DateTime GetDate();
	bool Warning { get; set; }
}
