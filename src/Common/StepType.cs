using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// A billing unit step (the length of one unit) and the table of the known steps; the visits
    /// store the step as its number.
    /// </summary>
    public class StepType
    {
        public enum Type { UNKNOWN = 0, HOLIDAY = 1, MEDIACID_UNIT = 3, MEDICAID15 = 4 }

        public class Steps_t : Dictionary<Type, StepType>
        {
            public StepType this[int index] { get { return this[(Type)index]; } }
        }

        public TimeSpan Time { get; private set; }
        public string Name { get; private set; }

        public static Steps_t Steps { get { return steps_; } }

        protected StepType() { }

        private static readonly Steps_t steps_ = new Steps_t
        {
            { Type.UNKNOWN, new StepType { Time = TimeSpan.Zero, Name = "Unknown" } },
            { Type.HOLIDAY, new StepType { Time = TimeSpan.FromHours(1), Name = "Hour" } },
            { Type.MEDIACID_UNIT, new StepType { Time = TimeSpan.FromMinutes(30), Name = "Medicaid unit (30 min)" } },
            { Type.MEDICAID15, new StepType { Time = TimeSpan.FromMinutes(15), Name = "Medicaid 15 min" } },
        };
    }
}

namespace SELRABEX.Common
{
    // the step under its second name
    public class StepType : global::Common.StepType { }
}
