/// <summary>
/// Lists the supervisory visit states: Draft, Published, then Signed.
/// </summary>
public enum SVStatus
{
    Draft = 1,
    Published = 2,
    Signed = 3
}
