/*
 * These three checks decide whether the firmware update buttons can be used, from the module
 * entry, the user level service and the system state; the view model also requires a loaded file
 * before Update can be used.
 */
using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardFirmwareUpdateEditabilityStrategy).
    /// </summary>
    public interface IFirmwareUpdateEditabilityStrategy
    {
        bool CheckLoadFromFileButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);

        bool CheckRemoveFromProjectButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);

        /// <summary>
        /// UCFirmwareUpdateViewModel combines this result with a check that the FW or Bin file
        /// entry holds a valid value.
        /// </summary>
        bool CheckUpdateDeviceButtonEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);
    }
}
