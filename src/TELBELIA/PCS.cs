namespace TELBELIA.DomainModel.Cloud.PCS
{
    /// <summary>
    /// A visit of the PCS model (RNVisit declares it); nothing is called through it.
    /// </summary>
    public interface IVisit { }

    /// <summary>
    /// A supervisory-visit form that an RN visit may carry.
    /// </summary>
    public class VSVForm { }
}
