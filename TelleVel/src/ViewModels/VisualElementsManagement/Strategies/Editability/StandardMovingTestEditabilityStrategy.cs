#region Using Directives
using System.Linq;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

using Nlc;
#endregion //Using Directives

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
    /// <summary>
    /// Represenation of a StandardMovingTestEditabilityStrategy.
    /// </summary>
    public class StandardMovingTestEditabilityStrategy : IMovingTestEditabilityStrategy
    {
        #region Public Methods
        /// <summary>
        /// Checks the once radio button editability.
        /// </summary>
        public bool CheckOnceRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return systemState switch
            {
                SystemState.Idle => !IsModuleEntrySystemDeviceInError(moduleEntry),
                SystemState.MovingTest => false,
                _ => !IsModuleEntrySystemDeviceInError(moduleEntry),
            };
        }

        /// <summary>
        /// Checks the endless radio button editability.
        /// </summary>
        public bool CheckEndlessRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return (systemState == SystemState.Idle || systemState == SystemState.Disconnected) && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the cycles radio button editability.
        /// </summary>
        public bool CheckCyclesRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return (systemState == SystemState.Idle || systemState == SystemState.Disconnected) && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the cycles text box editability.
        /// </summary>
        public bool CheckCyclesTextBoxEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return systemState switch
            {
                SystemState.Idle => !IsModuleEntrySystemDeviceInError(moduleEntry),
                SystemState.MovingTest => false,
                _ => !IsModuleEntrySystemDeviceInError(moduleEntry),
            };
        }

        /// <summary>
        /// Checks the postionAbsolute radio button editability.
        /// </summary>
        public bool CheckPositionAbsoluteRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system)
        {
            //if not connected (message box will shown later)
            if (!system.SystemDevice.IsConnectedAny
                || IsModuleEntrySystemDeviceInError(moduleEntry))
            {
                return true;
            }

            return system.State == SystemState.Idle && (system.SystemDevice.SupportedModes & (byte)MotionModes.PositionAbsolute) != 0;
        }

        /// <summary>
        /// Checks the postionRelative radio button editability.
        /// </summary>
        public bool CheckPositionRelativeRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system)
        {
            //if not connected (message box will shown later)
            if (!system.SystemDevice.IsConnectedAny
                || IsModuleEntrySystemDeviceInError(moduleEntry))
            {
                return true;
            }

            return system.State == SystemState.Idle && (system.SystemDevice.SupportedModes & (byte)MotionModes.PositionAbsolute) != 0;
        }

        /// <summary>
        /// Checks the velocity radio button editability.
        /// </summary>
        public bool CheckVelocityRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system)
        {
            //if not connected (message box will shown later)
            if (!system.SystemDevice.IsConnectedAny
                || IsModuleEntrySystemDeviceInError(moduleEntry))
            {
                return true;
            }

            return system.State == SystemState.Idle && (system.SystemDevice.SupportedModes & (byte)MotionModes.Speed) != 0;
        }

        /// <summary>
        /// Checks the torq radio button editability.
        /// </summary>
        public bool CheckTorqRadioButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system)
        {
            //if not connected (message box will shown later)
            if (!system.SystemDevice.IsConnectedAny
                || IsModuleEntrySystemDeviceInError(moduleEntry))
            {
                return true;
            }

            return system.State == SystemState.Idle && (system.SystemDevice.SupportedModes & (byte)MotionModes.Torq) != 0;
        }

        /// <summary>
        /// Checks the start button editability.
        /// </summary>
        public bool CheckStartButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return moduleEntry.GetZenneTraSystem()?.SystemDevice?.ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware
                && systemState == SystemState.Idle
                && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the stop button editability.
        /// </summary>
        public bool CheckStopButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, ZenneTraSystem system)
        {
            ModuleEntry activeModuleEntry = controlService.ActivatedModuleEntry.ToList()?.FirstOrDefault(x => x?.GetZenneTraSystem() == system);

            return system.State == SystemState.MovingTest
                && activeModuleEntry == moduleEntry
                && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the reference button editability.
        /// </summary>
        public bool CheckReferenceButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return false;
        }

        /// <summary>
        /// Checks the SetPosition button editability.
        /// </summary>
        public bool CheckSetPositionButtonEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return systemState == SystemState.Idle && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the SetPosition text box editability.
        /// </summary>
        public bool CheckSetPositionTextBoxEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return systemState != SystemState.MovingTest && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the data grid editability.
        /// </summary>
        public bool CheckDataGridEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return (systemState == SystemState.Idle || systemState == SystemState.Disconnected) && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the data grid run butons editability.
        /// </summary>
        public bool CheckDataGridRunButonsEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return moduleEntry.GetZenneTraSystem()?.SystemDevice?.ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware
                && systemState == SystemState.Idle
                && !IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        /// <summary>
        /// Checks the context menu editability.
        /// </summary>
        public bool CheckContextMenuEditability(ModuleEntry moduleEntry, UIControlService controlService, SystemState systemState)
        {
            return systemState != SystemState.MovingTest || IsModuleEntrySystemDeviceInError(moduleEntry);
        }

        #endregion //Public Methods

        #region Private Methods
        private static bool IsModuleEntrySystemDeviceInError(ModuleEntry moduleEntry)
        {
            if (moduleEntry == null)
            {
                return false;
            }

            var system = moduleEntry.GetZenneTraSystem();

            return system == null ? false : system.DeviceIsInError;
        }
        #endregion //Private Methods
    }
}
