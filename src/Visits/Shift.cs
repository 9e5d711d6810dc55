using System;

/// <summary>
/// The time of a visit: a start and a number of units of one step; it ends Length steps after it
/// starts.
/// </summary>
public class Shift
{
    public Shift(Common.StepType.Type step, TimeSpan start, uint length)
    {
        step_ = step;
        start_ = start;
        length_ = length;
    }

    public Common.StepType.Type Step { get { return step_; } }
    public TimeSpan StartTime { get { return start_; } }
    public TimeSpan EndTime { get { return start_ + TimeSpan.FromTicks(Common.StepType.Steps[step_].Time.Ticks * length_); } }
    public uint Length { get { return length_; } }

    // e.g. "8:00 AM - 10:00 AM"
    public string IntervalInfo
    {
        get { return DTime.ToPM_AM_Time(StartTime) + " - " + DTime.ToPM_AM_Time(EndTime); }
    }
    // the interval with its units; equal for the same shift
    public string Info
    {
        get { return IntervalInfo + ", " + length_ + " x " + Common.StepType.Steps[step_].Name; }
    }

    public Shift Copy
    {
        get { return new Shift(step_, start_, length_); }
    }

    // true when the two intervals overlap; touching ends do not
    public static bool Conflicted(Shift a, Shift b)
    {
        return a.StartTime < b.EndTime && b.StartTime < a.EndTime;
    }

    private readonly Common.StepType.Type step_;
    private readonly TimeSpan start_;
    private readonly uint length_;
}

namespace Common
{
    // the shift under its second name
    public class Shift : global::Shift
    {
        public Shift(StepType.Type step, TimeSpan start, uint length) : base(step, start, length) { }
    }
}
