using TelleVel.Data;
using TelleVel.Models;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using Serilog;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class EditabilityContext
    {
        /// <summary>
        /// Item for which editability is checked.
        /// </summary>
        readonly Item item;

        /// <summary>
        /// Current user level service.
        /// </summary>
        readonly IUserLevelService userLevelService;

        /// <summary>
        /// Current application mode.
        /// </summary>
        readonly ApplicationMode applicationMode = ApplicationMode.ConfigurationMode;

        /// <summary>
        /// Current project service.
        /// </summary>
        readonly IProjectService projectService;

        /// <summary>
        /// Current system state.
        /// </summary>
        SystemState systemState;

        /// <summary>
        /// Current editability strategy.
        /// </summary>
        IEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">Current item.</param>
        /// <param name="userLevelService">Current user level.</param>
        /// <param name="projectService">Current project service.</param>
        public EditabilityContext(Item item, IUserLevelService userLevelService, IProjectService projectService)
        {
            this.item = item;
            this.userLevelService = userLevelService;
            this.projectService = projectService;
            this.systemState = this.projectService.CurrentSystem != null
                    ? this.projectService.CurrentSystem.State
                    : SystemState.Disconnected;
        }

        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired editability strategy.</param>
        public virtual void SetEditabilityStrategy(IEditabilityStrategy strategy)
        {
            this.editabilityStrategy = strategy;
        }

        /// <summary>
        /// Method checks editability based on strategie and current values of item and user.
        /// </summary>
        /// <returns>True if item can be edited.</returns>
        public bool CheckEditability()
        {
            this.systemState = this.projectService.CurrentSystem != null
                                ? this.projectService.CurrentSystem.State
                                : SystemState.Disconnected;

            return this.editabilityStrategy.CheckEditability(
                this.item, this.userLevelService, this.systemState, this.applicationMode);
        }

        /// <summary>
        /// Method checks editability based on strategie and given user role.
        /// </summary>
        /// <param name="userRole">User role to compare with.</param>
        /// <returns>True if item can be edited.</returns>
        public bool CheckEditability(UserRoles userRole)
        {
            this.systemState = this.projectService.CurrentSystem != null
                                    ? this.projectService.CurrentSystem.State
                                    : SystemState.Disconnected;

            return this.editabilityStrategy.CheckEditability(
                this.item, userRole, this.systemState, this.applicationMode);
        }
    }
}
