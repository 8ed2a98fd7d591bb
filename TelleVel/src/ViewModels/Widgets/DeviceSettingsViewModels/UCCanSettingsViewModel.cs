/*
 * Edits a device's bus node ID and bit rate held on a settings module entry and, on command,
 * writes them to the connected device. Both setters copy each change straight into the module
 * entry, so the entry always matches the panel. The connection state decides whether the controls
 * are usable and whether the write command does anything.
 */
using GalaSoft.MvvmLight.Command;
using lanbenia.pnds.model.enums;
using TelleVel.Models.Enums;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
using TelleVel.ViewModels.ProjectTree;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Nlc;

namespace TelleVel.ViewModels.Widgets.DeviceSettingsViewModels
{
    public class UCCanSettingsViewModel : UCBaseViewModel
    {
        private bool isDeviceAccessable;
        private uint deviceID;
        private int selectedBaudrate;

        public UCCanSettingsViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel)
            : base(moduleEntry, parentViewModel)
        {
            // Assigning through the setters writes the same values back to the entry. A module
            // entry of another type makes the "as" cast null, and this line throws.
            DeviceID = (ModuleEntry as CanSettingsModuleEntry).DeviceID;
            SelectedBaudrate = (int)(ModuleEntry as CanSettingsModuleEntry).CanBusBaudrate; 

            // Read once here; SetEnableDisableControlsState refreshes it later.
            IsDeviceAccessable = ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware;
        }

        public bool IsDeviceAccessable
        {
            get => isDeviceAccessable;
            set
            {
                isDeviceAccessable = value;
                RaisePropertyChanged(nameof(IsDeviceAccessable));
            }
        }

        public uint DeviceID
        {
            get => deviceID;
            set
            {
                deviceID = value;
                (ModuleEntry as CanSettingsModuleEntry).DeviceID = deviceID;
                RaisePropertyChanged(nameof(DeviceID));
            }
        }

        public int SelectedBaudrate
        {
            get => selectedBaudrate;
            set
            {
                // The int is cast straight to the enum, so any number is stored even if it names
                // no member.
                selectedBaudrate = value;
                (ModuleEntry as CanSettingsModuleEntry).CanBusBaudrate = (CanBusBaudrate)selectedBaudrate;
                RaisePropertyChanged(nameof(SelectedBaudrate));
            }
        }

        public IEnumerable<CanBusBaudrate> CanBusBaudrates
        {
            // Lists every member of the enum for the drop-down.
            get => Enum.GetValues(typeof(CanBusBaudrate)).Cast<CanBusBaudrate>();
        }
        
        public ICommand SetParameters { get => new RelayCommand(SetParams); }

        private CanSettingsModuleEntry CanSettingsModuleEntry
        { 
            get => ModuleEntry as CanSettingsModuleEntry;
        }

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Recomputed on every call, before the base handler runs.
            IsDeviceAccessable = ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware;
            base.SetEnableDisableControlsState(sender, e);
        }
        

        protected override void SetModuleEntry(ModuleEntry newModuleEntry)
        {
            // The explicit cast throws InvalidCastException for any other entry type.
            base.SetModuleEntry((CanSettingsModuleEntry)newModuleEntry);
        }

        private void SetParams()
        {
            // When the device is not connected, the command does nothing and shows no message.
            if(ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                // Starts at 0x88, the code of Baud_10K; each member has its own case. For example,
                // Baud_250K maps to 0x84.
                int nBaudrate = 0x88;
                switch ((ModuleEntry as CanSettingsModuleEntry).CanBusBaudrate)
                {
                    case CanBusBaudrate.Baud_1000K:
                        nBaudrate = 0x81;
                        break;

                    case CanBusBaudrate.Baud_800K:
                        nBaudrate = 0x82;
                        break;

                    case CanBusBaudrate.Baud_500K:
                        nBaudrate = 0x83;
                        break;

                    case CanBusBaudrate.Baud_250K:
                        nBaudrate = 0x84;
                        break;

                    case CanBusBaudrate.Baud_125K:
                        nBaudrate = 0x85;
                        break;

                    case CanBusBaudrate.Baud_50K:
                        nBaudrate = 0x86;
                        break;

                    case CanBusBaudrate.Baud_20K:
                        nBaudrate = 0x87;
                        break;

                    case CanBusBaudrate.Baud_10K:
                        nBaudrate = 0x88;
                        break;
                }
                
                (ModuleEntry as CanSettingsModuleEntry).GetZenneTraSystem().SystemDevice.WriteObject(0x2009, 0, Convert.ToInt32((ModuleEntry as CanSettingsModuleEntry).DeviceID));
                (ModuleEntry as CanSettingsModuleEntry).GetZenneTraSystem().SystemDevice.WriteObject(0x2005, 0, nBaudrate);
                (ModuleEntry as CanSettingsModuleEntry).GetZenneTraSystem().SystemDevice.WriteObject(0x1010, 10, 0x65766173);

                // This follows three writes made in order: the node ID to 0x2009, the bit-rate
                // code to 0x2005, then a fixed value to sub-index 10 of 0x1010. An ID above
                // Int32.MaxValue makes Convert.ToInt32 throw before any write. The code is printed
                // in decimal, so 0x84 shows as 132.
                lanbenia.wpfbase.dialogs.MessageBoxHelper.Show(String.Format($"The device new parameters are: \r\nID: {(ModuleEntry as CanSettingsModuleEntry).DeviceID}\r\nBaudrate: {nBaudrate}"), "", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }
    }
}
