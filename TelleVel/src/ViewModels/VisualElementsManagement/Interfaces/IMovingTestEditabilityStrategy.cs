/*
 * These checks decide, control by control, whether the moving test panel can be used. Each check
 * takes the UIControlService rather than a user level service, so it can read the user level, the
 * commissioning mode, the busy flag and the activated module entries together. Most checks also
 * take the system state. The position, velocity, torque and stop checks take the whole
 * ZenneTraSystem instead.
 */
using System.Linq;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using Nlc;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardMovingTestEditabilityStrategy).
    /// </summary>
    public interface IMovingTestEditabilityStrategy
    {
        bool CheckOnceRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckEndlessRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckCyclesRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckCyclesTextBoxEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        /// <summary>
        /// Takes the system itself rather than only its state, as do the relative, velocity, torque
        /// and stop checks below.
        /// </summary>
        bool CheckPositionAbsoluteRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system);

        bool CheckPositionRelativeRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system);

        bool CheckVelocityRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system);

        bool CheckTorqRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system);

        /// <summary>
        /// Start takes only a SystemState, while Stop below takes the whole system, so the two
        /// buttons are decided from different inputs.
        /// </summary>
        bool CheckStartButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckStopButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system);

        bool CheckReferenceButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckSetPositionButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckSetPositionTextBoxEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        /// <summary>
        /// The data grid and its run buttons have separate checks, so a row can stay visible while
        /// its run buttons are disabled.
        /// </summary>
        bool CheckDataGridEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckDataGridRunButonsEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);

        bool CheckContextMenuEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState);
    }
}
