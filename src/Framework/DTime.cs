/*
 * Wraps a DateTime so that a missing date can be a null reference. It formats and parses the
 * month/day/year form with any separator, using the invariant culture so that output does not
 * depend on machine settings. The static DTime overloads print null as an empty string, while the
 * instance members format the held value. It also offers small helpers for date ranges and lengths
 * of time.
 */
using System;
using System.Globalization;

/// <summary>
/// A date value that may be missing (a null DTime); the database's date and datetime columns read
/// as DTime.
/// </summary>
public class DTime
{
    public DTime(DateTime value)
    {
        value_ = value;
    }

    public DateTime Value { get { return value_; } }
    public DateTime Date { get { return value_.Date; } }

    public static DTime Today { get { return new DTime(DateTime.Today); } }

    public static string[] Months { get; } = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
    public static string[] WeekDayNames3 { get; } = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames;

    public string ToMMddyyyy(string separator)
    {
        return ToMMddyyyy(value_, separator);
    }
    public override string ToString()
    {
        return ToMMddyyyy(value_, "/");
    }

    // a missing date prints as an empty string
    public static string ToMMddyyyy(DTime value)
    {
        return ToMMddyyyy(value, "/");
    }
    public static string ToMMddyyyy(DTime value, string separator)
    {
        return value == null ? "" : ToMMddyyyy(value.value_, separator);
    }
    public static string ToMMddyyyy(DateTime value)
    {
        return ToMMddyyyy(value, "/");
    }
    public static string ToMMddyyyy(DateTime value, string separator)
    {
        // The separator is quoted so it is copied literally; an unquoted '/' in a .NET format
        // string stands for the culture's date separator. Month and day are always two digits.
        return value.ToString("MM'" + separator + "'dd'" + separator + "'yyyy", CultureInfo.InvariantCulture);
    }
    public static string ToMMddyyyyHHmmSS(DTime value, string separator)
    {
        return value == null ? "" : ToMMddyyyy(value.value_, separator) + value.value_.ToString(" HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads "MM/dd/yyyy" (one- or two-digit month and day) with the given separator; a missing or
    /// malformed text gives null.
    /// </summary>
    public static DTime fromMMddyyyy(string text, string separator)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;
        // The text is split on the whole separator string, and empty pieces are kept. For example,
        // "3//12" gives three parts whose empty middle fails TryParse.
        string[] parts = text.Trim().Split(new string[] { separator }, StringSplitOptions.None);
        int m, d, y;
        if (parts.Length != 3 || !int.TryParse(parts[0], out m) || !int.TryParse(parts[1], out d) || !int.TryParse(parts[2], out y))
            return null;
        // int.TryParse accepts values such as month 13 or day 31 of a 30-day month. The DateTime
        // constructor throws for those, and the catch turns that into null.
        try { return new DTime(new DateTime(y, m, d)); }
        catch (ArgumentOutOfRangeException) { return null; }
    }

    public static string IntervalText(DateTime from, DateTime to)
    {
        return ToMMddyyyy(from, "/") + " - " + ToMMddyyyy(to, "/");
    }
    public static bool IsBetween(DateTime value, DateTime from, DateTime to)
    {
        // Both ends are inclusive and the time of day counts, so a value later in the day than a
        // midnight 'to' falls outside.
        return value >= from && value <= to;
    }
    // hours and minutes of a length, e.g. 2:30
    public static string ToTime(TimeSpan value)
    {
        // TotalHours is truncated rather than wrapped at 24. For example, 26 hours 5 minutes gives
        // 26:05.
        return string.Format("{0}:{1:00}", (int)value.TotalHours, value.Minutes);
    }
    public static string ToPM_AM_Time(TimeSpan value)
    {
        // The length is added to today's midnight, so 13:30 gives 1:30 PM, and 25 hours shows as
        // 1:00 AM.
        return DateTime.Today.Add(value).ToString("h:mm tt", CultureInfo.InvariantCulture);
    }
    public static TimeSpan TimeRoundHourDown(TimeSpan value)
    {
        // 2h30 gives 2h, and exactly 3h stays 3h.
        return TimeSpan.FromHours(Math.Floor(value.TotalHours));
    }
    public static TimeSpan TimeRoundHourUp(TimeSpan value)
    {
        // 2h30 gives 3h, and exactly 3h stays 3h.
        return TimeSpan.FromHours(Math.Ceiling(value.TotalHours));
    }

    private readonly DateTime value_;
}
