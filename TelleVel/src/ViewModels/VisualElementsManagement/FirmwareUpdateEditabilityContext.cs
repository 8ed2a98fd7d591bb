using TelleVel.Data;
using TelleVel.DataManagement.Managers;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using Serilog;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class FirmwareUpdateEditabilityContext
    {
        /// <summary>
        /// Represents the Module entry
        /// </summary>
        readonly ModuleEntry moduleEntry;

        /// <summary>
        /// Current user role
        /// </summary>
        readonly IUserLevelService userLevelService;

        /// <summary>
        /// Current ZenneTra system
        /// </summary>
        readonly Models.DataStructures.ZenneTraSystem system;

        /// <summary>
        /// Current editability strategy.
        /// </summary>
        IFirmwareUpdateEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="moduleEntry">Module entry item.</param>
        /// <param name="userLevelService">Current user level.</param>
        public FirmwareUpdateEditabilityContext(ModuleEntry moduleEntry, IUserLevelService userLevelService)
        {
            this.moduleEntry = moduleEntry;
            this.userLevelService = userLevelService;

            // Retrieve system
            this.system = this.moduleEntry.GetZenneTraSystem();
        }

        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired editability strategy.</param>
        public void SetEditabilityStrategy(IFirmwareUpdateEditabilityStrategy strategy)
        {
            this.editabilityStrategy = strategy;
        }
        
        /// <summary>
        /// Method checks editability of the button for loading firmware update from file.
        /// </summary>
        /// <returns>True if button can be edited.</returns>
        public bool CheckLoadFromFileButtonEditability()
        {
            return this.editabilityStrategy.CheckLoadFromFileButtonEditability(
                this.moduleEntry, this.userLevelService, this.system.State);
        }

        /// <summary>
        /// Method checks editability of the button for updating the firmware.
        /// </summary>
        /// <returns>True if button can be edited.</returns>
        public bool CheckUpdateDeviceButtonEditability()
        {
            return this.editabilityStrategy.CheckUpdateDeviceButtonEditability(
                this.moduleEntry, this.userLevelService, this.system.State);
        }

        /// <summary>
        /// Method checks editability of the button for removing this module from project.
        /// </summary>
        /// <returns>True if button can be edited.</returns>
        public bool CheckRemoveFromProjectButtonEditability()
        {
            return this.editabilityStrategy.CheckRemoveFromProjectButtonEditability(
                this.moduleEntry, this.userLevelService, this.system.State);
        }
    }
}
