using TelleVel.Data;
using TelleVel.Models;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
    /// <summary>
    /// Class represent standard editability strategy. Use this in most cases.
    /// </summary>
    public class StandardNanoJEditabilityStrategy : INanoJEditabilityStrategy
    {
        /// <summary>
        /// Method checks context menu for NanoJ device
        /// </summary>
        /// <param name="userLevelService">Current user level.</param>
        /// <returns>True if current role is administrator or engineer</returns>
        public bool CheckRemoveAllSettingsContextMenuEditability(IUserLevelService userLevelService)
        {
            return !userLevelService.IsMechanic;
        }

        /// <summary>
        /// Method checks if build button is visible
        /// </summary>
        /// <param name="userLevelService">Current user level.</param>
        /// <returns>True if current role is not mechanic.</returns>
        public bool IsBuildButtonVisible(IUserLevelService userLevelService)
        {
            return !userLevelService.IsMechanic;
        }

        /// <summary>
        /// Method checks if Project name and NJProject name are editable
        /// </summary>
        /// <param name="userLevelService">Current user level.</param>
        /// <returns>True if current role is not mechanic.</returns>
        public bool IsProjectNameTextBoxEnabled(IUserLevelService userLevelService)
        {
            return !userLevelService.IsMechanic;
        }
    }
}
