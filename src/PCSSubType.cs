/// <summary>
/// Names the PCS subtypes, with Auto as the zero default.
/// </summary>
public enum PCSSubType
{
    Auto = 0,
    SELRABEX = 1,
    EPSS = 2
}
