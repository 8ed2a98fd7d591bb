namespace TelleVel.ViewModels.BaseControlViewModels.Interface
{
    using TelleVel.ViewModels.ProjectComponents;
    using TelleVel.ViewModels.Widgets.Interfaces;
    using TelleVel.Models.DataEntries;

    /// <summary>
    /// Provide abstraction form baseControlViewModel.
    /// </summary>
    public interface IBaseControlViewModel : IDetachable
    {
        /// <summary>
        /// Gets or sets ModuleEntry
        /// </summary>
        ModuleEntry ModuleEntry { get; set; }

        /// <summary>
        /// Gets DataEntry
        /// </summary>
        DataEntryBase DataEntry { get; }

    }
}
