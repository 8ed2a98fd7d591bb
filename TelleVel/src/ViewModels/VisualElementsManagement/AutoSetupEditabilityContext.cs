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
    public class AutoSetupEditabilityContext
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
        IAutoSetupEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="moduleEntry">Module entry item.</param>
        /// <param name="userLevelService">Current user level.</param>
        public AutoSetupEditabilityContext(ModuleEntry moduleEntry, IUserLevelService userLevelService)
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
        public void SetEditabilityStrategy(IAutoSetupEditabilityStrategy strategy)
        {
            this.editabilityStrategy = strategy;
        }

        /// <summary>
        /// Method checks editability of the module.
        /// </summary>
        /// <returns>True if module can be edited.</returns>
        public bool CheckEditability()
        {
            return this.editabilityStrategy.CheckEditability(
                this.moduleEntry, this.userLevelService, this.system.State);
        }

        /// <summary>
        /// Method checks editability of the module's context menu.
        /// </summary>
        /// <returns>True if context menu can be edited.</returns>
        public bool CheckContextMenuEditability()
        {
            return this.editabilityStrategy.CheckContextMenuEditability(
                this.moduleEntry, this.userLevelService, this.system.State);
        }
    }
}
