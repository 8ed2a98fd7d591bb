using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using Serilog;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class JogEditabilityContext
    {
        /// <summary>
        /// Represents the Jog module entry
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
        IJogEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="moduleEntry">Jog module entry item.</param>
        /// <param name="userLevelService">Current user level.</param>
        public JogEditabilityContext(ModuleEntry moduleEntry, IUserLevelService userLevelService)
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
        public void SetEditabilityStrategy(IJogEditabilityStrategy strategy)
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
    }
}
