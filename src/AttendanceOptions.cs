/*
 * Holds the view settings for an attendance display: a month and year, a zoom scale that limits
 * how many days are shown, and whether the view is by client or by employee. ZoomIn and ZoomOut
 * step the scale one level at a time, and DayCount applies the current scale to a day count.
 * DateFrom and DateTo are derived from the stored year and month, which SetDate and AddMonth
 * change. Setting a non-zero ClientId or EmployeeId clears the other id and switches the mode to
 * match.
 */
using System;

public class AttendanceOptions
{
    public enum Scales { All, TwoWeek, OneWeek, Day }       // new, 04/12/16

    // public
    public void ZoomIn()
    {
        // Each step widens the shown span (Day to OneWeek to TwoWeek to All); All has no case and
        // stays as it is.
        switch (scale_)
        {
            case Scales.Day:
                scale_ = Scales.OneWeek;
                break;
            case Scales.OneWeek:
                scale_ = Scales.TwoWeek;
                break;
            case Scales.TwoWeek:
                scale_ = Scales.All;
                break;
        }
    }
    public void ZoomOut()
    {
        // The reverse of ZoomIn, narrowing one level per call; Day has no case and stays as it is.
        switch (scale_)
        {
            case Scales.All:
                scale_ = Scales.TwoWeek;
                break;
            case Scales.TwoWeek:
                scale_ = Scales.OneWeek;
                break;
            case Scales.OneWeek:
                scale_ = Scales.Day;
                break;
        }
    }
    // added 04/12/16
    public Scales Scale
    {
        get { return scale_; }
        set { scale_ = value; }
    }
    public int DayCount(int count)
    {
        // Caps the count by scale, for example 31 days gives 31 for All, 14 for TwoWeek, 7 for
        // OneWeek and 1 for Day, while 5 days under TwoWeek stays 5.
        switch (scale_)
        {
            case Scales.All: return count;
            case Scales.TwoWeek: if (count < 14) return count; else return 14;
            case Scales.OneWeek: if (count < 7) return count; else return 7;
            case Scales.Day: return 1;
            default: return count;
        }
    }
    public DateTime DateFrom    // get only
    {
        get { return new DateTime(year_, month_, 1); }
    }
    public DateTime DateTo
    {
        // Last day of the month: for February 2024, the first of March less one day gives 29
        // February.
        get { return DateFrom.AddMonths(1).AddDays(-1); }
    }

    // month and year
    public void SetDate(int year, int month)
    {
        year_ = year;
        month_ = month;
    }
    public void AddMonth(int month)
    {
        // Moving by months through DateTime rolls the year over, so December plus 1 gives January
        // of the next year.
        DateTime date = this.DateFrom.AddMonths(month);
        year_ = date.Year;
        month_ = date.Month;
    }

    // in which mode (client or employee)
    public bool ByClient
    {
        get { return byClient_; }
        set { byClient_ = value; }
    }
    public bool ByEmployee
    {
        // Always the inverse of ByClient, so both share the single byClient_ flag.
        get { return !ByClient; }
        set { ByClient = !value; }
    }
    public uint ClientId
    {
        get { return client_; }
        set 
        { 
            client_ = value; 
            // the other must be cleared
            if (client_ > 0) { employee_ = 0; byClient_ = true; }   // new, 30/10/17
        }
    }
    public uint EmployeeId
    {
        get { return employee_; }
        set 
        {
            employee_ = value;
            // the other must be cleared
            if (employee_ > 0) { client_ = 0; byClient_ = false; }  // new, 30/10/17
        }
    }
    public bool ShowUnused
    {
        get { return unusedPersons_; }
        set { unusedPersons_ = value; }
    }

    //private data
    private int year_ = DateTime.Now.Year;
    private int month_ = DateTime.Now.Month;
    private bool byClient_ = true;
    // new, 04/12/16
    private Scales scale_ = Scales.All;
    // new, 19/10/17
    private uint client_ = 0;
    private uint employee_ = 0;
    private bool unusedPersons_ = false;
}
