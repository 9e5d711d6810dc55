/*
 * Checks AttendanceOptions in one pass. It covers the zoom steps from Day to All and how DayCount
 * caps the days. It also covers a month's first and last day, and that client and employee exclude
 * each other.
 */
using System;
using Xunit;

public class AttendanceOptionsTests
{
    [Fact]
    public void ZoomDayCountMonthAndPersonFollowTheirRules()
    {
        AttendanceOptions o = new AttendanceOptions();
        o.Scale = AttendanceOptions.Scales.Day;
        Assert.Equal(1, o.DayCount(31));
        o.ZoomIn();
        Assert.Equal(AttendanceOptions.Scales.OneWeek, o.Scale);
        Assert.Equal(7, o.DayCount(31));
        // DayCount never goes past the days it is given: a week scale over 5 days gives 5.
        Assert.Equal(5, o.DayCount(5));
        o.ZoomIn();
        Assert.Equal(14, o.DayCount(31));
        o.ZoomIn();
        // From TwoWeek, two more zoom steps reach All.
        o.ZoomIn();
        Assert.Equal(AttendanceOptions.Scales.All, o.Scale);
        Assert.Equal(31, o.DayCount(31));
        o.ZoomOut();
        Assert.Equal(AttendanceOptions.Scales.TwoWeek, o.Scale);

        o.SetDate(2024, 2);
        Assert.Equal(new DateTime(2024, 2, 1), o.DateFrom);
        // 2024 is a leap year, so February ends on the 29th.
        Assert.Equal(new DateTime(2024, 2, 29), o.DateTo);
        o.SetDate(2023, 12);
        o.AddMonth(1);
        // Adding a month to December moves to January of the next year.
        Assert.Equal(new DateTime(2024, 1, 1), o.DateFrom);

        o.ClientId = 5;
        o.EmployeeId = 7;
        // Setting an employee clears the client, and the next assert shows the reverse.
        Assert.Equal(0u, o.ClientId);
        Assert.True(o.ByEmployee);
        o.ClientId = 3;
        Assert.Equal(0u, o.EmployeeId);
        Assert.True(o.ByClient);
    }
}
