/*
 * Enables the firmware update page's buttons for a module entry. Loading a file and removing from
 * the project work in every system state except Error. Updating a device also needs a connected
 * device and an idle system.
 */
#region Using Directives
using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
#endregion //Using Directives

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
    /// <summary>
    /// Represenation of a StandardFirmwareUpdateEditabilityStrategy.
    /// </summary>
    public class StandardFirmwareUpdateEditabilityStrategy : IFirmwareUpdateEditabilityStrategy
    {
        #region Public Methods
        /// <summary>
        /// Checks the LoadFromFile button editability.
        /// </summary>
        public bool CheckLoadFromFileButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            // The module entry and user level are not consulted for this button or the next one.
            return systemState != SystemState.Error;
        }
        /// <summary>
        /// Checks the RemoveFromProject button editability.
        /// </summary>
        public bool CheckRemoveFromProjectButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            return systemState != SystemState.Error;
        }
        /// <summary>
        /// Checks the UpdateDevice button editability.
        /// </summary>
        public bool CheckUpdateDeviceButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            // Comparing with true turns a missing system or device, for which the ?. chain yields
            // null, into false, so the button stays disabled when no device is found.
            return moduleEntry.GetZenneTraSystem()?.SystemDevice?.IsConnectedAny == true && systemState == SystemState.Idle;
        }
        #endregion //Public Methods
    }
}
