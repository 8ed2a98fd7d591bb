namespace TelleVel.ViewModels.ActualValues.Interfaces
{
    /// <summary>
    /// The view model of a control in an actual-values (monitoring) group.
    /// </summary>
    public interface IActualValuesControlViewModel
    {
    }
}
