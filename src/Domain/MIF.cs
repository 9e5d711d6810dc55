/// <summary>
/// The settings of a member information form that the form's other half fills by default.
/// </summary>
public partial class MIF
{
    public enum ServiceTypes
    {
        HHAide = 1,
    }

    public enum Reasonability
    {
        Reasonable = 1,
    }
}
