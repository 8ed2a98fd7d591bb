using TelleVel.Data;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class NanoJEditabilityContext
    {
        /// <summary>
        /// Current user role
        /// </summary>
        readonly IUserLevelService userLevelService;

        /// <summary>
        /// Current editability strategy.
        /// </summary>
        INanoJEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userLevelService">Current user level.</param>
        public NanoJEditabilityContext(IUserLevelService userLevelService)
        {
            this.userLevelService = userLevelService;
        }

        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired editability strategy.</param>
        public void SetEditabilityStrategy(INanoJEditabilityStrategy strategy)
        {
            this.editabilityStrategy = strategy;
        }

        /// <summary>
        /// Method chages RemoveAllSettingsContextMenu IsEnabled property
        /// </summary>
        /// <returns>True if current role is administrator or engineer.</returns>
        public bool CheckRemoveAllSettingsContextMenuEditability()
        {
            return this.editabilityStrategy.CheckRemoveAllSettingsContextMenuEditability(this.userLevelService);
        }

        /// <summary>
        /// Method checks if Project name and NJProject name are editable
        /// </summary>
        /// <returns>True if current role is not mechanic.</returns>
        public bool CheckIsProjectNameEnabled()
        {
            return this.editabilityStrategy.IsProjectNameTextBoxEnabled(this.userLevelService);
        }

        /// <summary>
        /// Method checks if build button is visible
        /// </summary>
        /// <returns>True if current role is not mechanic.</returns>
        public bool CheckIsBuildButtonVisible()
        {
            return this.editabilityStrategy.IsBuildButtonVisible(this.userLevelService);
        }
    }
}
