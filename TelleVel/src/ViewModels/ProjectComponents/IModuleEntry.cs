namespace TelleVel.ViewModels.ProjectComponents
{
    /// <summary>
    /// Marks the entries that a properties group holds in the project tree.
    /// </summary>
    public interface IModuleEntry
    {
    }
}
