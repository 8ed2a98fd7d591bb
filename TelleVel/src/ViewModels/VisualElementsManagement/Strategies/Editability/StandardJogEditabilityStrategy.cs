/*
 * Enables jog controls only when the system is idle and the module entry's device reports no
 * error.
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
    /// Represenation of a StandardJogEditabilityStrategy.
    /// </summary>
    public class StandardJogEditabilityStrategy : IJogEditabilityStrategy
    {
        #region Public Methods
        /// <summary>
        /// Checks the editability.
        /// </summary>
        public bool CheckEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState)
        {
            // && stops at a non-Idle state, so the system is only looked up when the system is
            // idle.
            return systemState == SystemState.Idle && moduleEntry.GetZenneTraSystem().DeviceIsInError == false;
        }
        #endregion //Public Methods
    }
}
