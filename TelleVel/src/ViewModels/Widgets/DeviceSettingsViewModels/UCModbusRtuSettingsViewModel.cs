/*
 * Exposes the address, baud rate and parity of a Modbus RTU settings module entry for two-way
 * binding. Every read and write passes straight through to that entry, so the view model keeps no
 * copy of its own. Whether the device is reachable is read fresh from the entry's connection state
 * and announced again whenever the base class reports a control-state change. The SetParameters
 * command writes the three values to the device and then sends a store request, but only while the
 * connection is open.
 */
namespace TelleVel.ViewModels.Widgets.DeviceSettingsViewModels
{
    using GalaSoft.MvvmLight.Command;
    using Nlc;
    using TelleVel.ViewModels.ProjectComponents;
    using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
    using TelleVel.ViewModels.ProjectTree;
    using lanbenia.pnds.model.enums;
    using lanbenia.wpfbase.dialogs;
    using TelleVel.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    public class UCModbusRtuSettingsViewModel : UCBaseViewModel
    {
        public UCModbusRtuSettingsViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
        }

        #region Properties

        #region IsDeviceAccessable
        /// <summary>
        /// Evaluated on every read, so bound controls update only because
        /// SetEnableDisableControlsState raises a change notification for it.
        /// </summary>
        public bool IsDeviceAccessable
        {
            get => ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware;
        }
        #endregion IsDeviceAccessable

        #region ModbusRtuSettingsModuleEntry
        public ModbusRtuSettingsModuleEntry ModbusRtuSettingsModuleEntry
        {
            // Yields null when the entry is of another type, and every pass-through property below
            // would then throw; the cast in SetModuleEntry keeps the entry of this type.
            get => ModuleEntry as ModbusRtuSettingsModuleEntry;
        }
        #endregion ModbusRtuSettingsModuleEntry

        #region DeviceID
        public UInt32 DeviceID
        {
            get => ModbusRtuSettingsModuleEntry.DeviceID;
            set
            {
                // Unlike the baud rate and parity setters, this one raises the change notification
                // even when the value is unchanged.
                ModbusRtuSettingsModuleEntry.DeviceID = value;
                RaisePropertyChanged(nameof(DeviceID));
            }
        }
        #endregion DeviceID

        #region SelectedBaudrate
        public ModbusRtuBaudrate SelectedBaudrate
        {
            get => ModbusRtuSettingsModuleEntry.ModbusRtuBaudrate;
            set
            {
                if (ModbusRtuSettingsModuleEntry.ModbusRtuBaudrate != value)
                {
                    ModbusRtuSettingsModuleEntry.ModbusRtuBaudrate = value;
                    RaisePropertyChanged(nameof(SelectedBaudrate));
                }
            }
        }
        #endregion SelectedBaudrate

        #region SelectedParity
        public ModbusRtuParity SelectedParity
        {
            get => ModbusRtuSettingsModuleEntry.Parity;
            set
            {
                if (ModbusRtuSettingsModuleEntry.Parity != value)
                {
                    ModbusRtuSettingsModuleEntry.Parity = value;
                    RaisePropertyChanged(nameof(SelectedParity));
                }
            }
        }
        #endregion SelectedParity
        #region Baudrates

        public IEnumerable<KeyValuePair<object, string>> Baudrates => ModbusRtuSettingsModuleEntry.Baudrates;

        #endregion Baudrates

        #region Parities

        public IEnumerable<KeyValuePair<object, string>> Parities => ModbusRtuSettingsModuleEntry.Parities;

        #endregion Parities

        #region SetParameters
        /// <summary>
        /// Each read of this property builds a new RelayCommand bound to SetParams.
        /// </summary>
        public ICommand SetParameters { get => new RelayCommand(SetParams, false); }
        #endregion SetParameters

        #endregion Properties

        #region Methods
        protected override void SetModuleEntry(ModuleEntry newModuleEntry)
        {
            // The cast throws InvalidCastException for any other entry type, so a wrong entry
            // fails here rather than later in a property getter.
            base.SetModuleEntry((ModbusRtuSettingsModuleEntry)newModuleEntry);
        }

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Raised on every call, so bindings re-read IsDeviceAccessable whenever the base class
            // reacts to a property change.
            RaisePropertyChanged(nameof(IsDeviceAccessable));
            base.SetEnableDisableControlsState(sender, e);
        }

        private void SetParams()
        {
            // When the connection is not open, nothing is written and no message is shown.
            if (ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                // Set Parametes            
                moduleEntry.GetZenneTraSystem().SystemDevice.WriteObject(8232, 0, (int)ModbusRtuSettingsModuleEntry.DeviceID); // 0x2028 DeviceID
                moduleEntry.GetZenneTraSystem().SystemDevice.WriteObject(8234, 0, (int)ModbusRtuSettingsModuleEntry.ModbusRtuBaudrate); // 0x202A Baudrate
                moduleEntry.GetZenneTraSystem().SystemDevice.WriteObject(8237, 0, (int)ModbusRtuSettingsModuleEntry.Parity); // 0x202D Parity
                // Sent after the three writes, so the store request covers the values just
                // written.
                moduleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x1010, 0xB, 0x65766173); // Store all parameter


                // The baud rate is formatted as its integer enum value, while parity is passed as
                // the enum itself and appears by its member name.
                MessageBoxHelper.Show(string.Format(Resources.UCModbusRtuSettingsViewModel_SetParams_, ModbusRtuSettingsModuleEntry.DeviceID, (int)ModbusRtuSettingsModuleEntry.ModbusRtuBaudrate, ModbusRtuSettingsModuleEntry.Parity), "", MessageBoxButton.OK, MessageBoxImage.None);

            }
        }
        #endregion Methods
    }
}
