namespace Common
{
    /// <summary>
    /// Billing unit steps; the visits store the number (0 = none).
    /// </summary>
    public class StepType
    {
        public enum Type { UNKNOWN = 0, HOLIDAY = 1, MEDIACID_UNIT = 3, MEDICAID15 = 4 }
    }
}
