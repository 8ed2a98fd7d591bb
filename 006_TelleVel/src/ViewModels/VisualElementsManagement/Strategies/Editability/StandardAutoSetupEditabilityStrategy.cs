#region Using Directives
using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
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
            return moduleEntry.GetZenneTraSystem()?.SystemDevice?.ConnectionState == DeviceConnectionStateInfo.DCSI_connected
                && systemState == SystemState.Ready
                && moduleEntry.GetZenneTraSystem().DeviceIsInError == false;
        }

        /// <summary>
        /// Checks the context menu editability.
        /// </summary>
        public bool CheckContextMenuEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            return systemState == SystemState.Ready || systemState == SystemState.Undefined;
        }
        #endregion //Public Methods
    }
}
