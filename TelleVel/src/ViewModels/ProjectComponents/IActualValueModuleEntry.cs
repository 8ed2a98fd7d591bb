namespace TelleVel.ViewModels.ProjectComponents
{
    /// <summary>
    /// A module entry shown in an actual-values (monitoring) group.
    /// </summary>
    public interface IActualValueModuleEntry
    {
    }
}
