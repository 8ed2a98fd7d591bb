/*
 * Enables auto-setup controls for a module entry only when its system's device is connected to
 * firmware, the system is idle and the device is free of errors. The context menu is available
 * whenever the system is idle or disconnected.
 */
#region Using Directives
using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using Nlc;
#endregion //Using Directives

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
    /// <summary>
    /// Represenation of a StandardAutoSetupEditabilityStrategy.
    /// </summary>
    public class StandardAutoSetupEditabilityStrategy : IAutoSetupEditabilityStrategy
    {
        #region Public Methods
        /// <summary>
        /// Checks the editability.
        /// </summary>
        public bool CheckEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            // A missing system or device makes the first comparison false, so && stops before the
            // second GetZenneTraSystem result is dereferenced.
            return moduleEntry.GetZenneTraSystem()?.SystemDevice?.ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware
                && systemState == SystemState.Idle
                && moduleEntry.GetZenneTraSystem().DeviceIsInError == false;
        }

        /// <summary>
        /// Checks the context menu editability.
        /// </summary>
        public bool CheckContextMenuEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            // Here neither the module entry nor the device is consulted.
            return systemState == SystemState.Idle || systemState == SystemState.Disconnected;
        }
        #endregion //Public Methods
    }
}
