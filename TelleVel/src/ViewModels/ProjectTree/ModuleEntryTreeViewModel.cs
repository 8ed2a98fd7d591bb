/*
 * Wraps one ModuleEntry as a node of the project tree and picks the editor view model that the
 * node shows for it. The constructor switches on ModuleEntry.Type and builds one UC… view model,
 * passing this node as its owner. Several cases cast the entry to a more specific ModuleEntry
 * subclass, so an entry whose Type does not match its runtime class throws InvalidCastException at
 * construction. Types that no case handles leave ModuleEntryControl null. Detach tears down that
 * control before the base class detaches.
 */
using System;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
using TelleVel.ViewModels.Widgets;
using TelleVel.ViewModels.Widgets.DeviceSettingsViewModels;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.ViewModels.Widgets.PdoMappingViewModels;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using IDataObject = System.Windows.IDataObject;


namespace TelleVel.ViewModels.ProjectTree
{
    public class ModuleEntryTreeViewModel : BaseControlViewModel
    {
        /// <summary>
        /// Backing field for IsExpanded. The constructor sets it to true, so nodes start expanded.
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// Backing field for IsLevelVisible. The constructor sets it to true.
        /// </summary>
        private bool isLevelVisible;

        /// <summary>
        /// The moduleEntry is handed to the base class and also kept in ModuleEntry. The editor is
        /// chosen once here, so a later change of the entry's Type does not swap the control.
        /// </summary>
        public ModuleEntryTreeViewModel(ModuleEntry moduleEntry, PropertiesGroupTreeViewModel parentViewModel) : base(
            moduleEntry)
        {
            IsExpanded = true;
            IsLevelVisible = true;
            ParentViewModel = parentViewModel;
            ModuleEntry = moduleEntry;
            // Any Type without a case falls through, and ModuleEntryControl stays null.
            switch (ModuleEntry.Type)
            {
                case ModuleEntryType.ComboBox:
                    ModuleEntryControl = new UCComboBoxViewModel(ModuleEntry, this);
                    break;

                case ModuleEntryType.SliderBox:
                    ModuleEntryControl = new UCSliderViewModel(ModuleEntry, this);
                    break;

                case ModuleEntryType.YesNoRadioBox:
                    ModuleEntryControl = new UCYesNoRadioGroupViewModel(ModuleEntry, this);
                    break;

                case ModuleEntryType.TextBox:
                    ModuleEntryControl = new UCTextBoxViewModel(ModuleEntry, this);
                    break;
                case ModuleEntryType.SimpleTextBox:
                    ModuleEntryControl = new UCReadOnlyViewModel(ModuleEntry, this);
                    break;
                case ModuleEntryType.YesNoCheckBox:
                    // YesNoCheckBox reuses the same radio-group view model as YesNoRadioBox.
                    ModuleEntryControl = new UCYesNoRadioGroupViewModel(ModuleEntry, this);
                    break;
                case ModuleEntryType.MemoTextControl:
                    ModuleEntryControl = new UCMemoViewModel(ModuleEntry, this);
                    break;
                case ModuleEntryType.JogMode:
                    // Direct cast: the entry must actually be a JogModeModuleEntry, or this throws
                    // InvalidCastException.
                    ModuleEntryControl = new UCJogModeViewModel((JogModeModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.Autosetup:
                    ModuleEntryControl = new UCAutosetupViewModel(ModuleEntry, this);
                    break;
                case ModuleEntryType.MovingTest:
                    ModuleEntryControl = new UCMovingTestViewModel((MovingTestModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.FirmwareUpdate:
                    ModuleEntryControl = new UCFirmwareUpdateViewModel((FirmwareUpdateModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.NanoJ:
                    ModuleEntryControl = new UCNanoJViewModel((NanoJModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.CanSettings:
                    ModuleEntryControl = new UCCanSettingsViewModel((CanSettingsModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.ModbusRTUSettings:
                    ModuleEntryControl = new UCModbusRtuSettingsViewModel((ModbusRtuSettingsModuleEntry)ModuleEntry, this);
                    break;
                case ModuleEntryType.ModbusTCPSettings:
                    // ModbusTCPSettings is served by the Ethernet settings view model and requires
                    // an EthernetSettingsControlEntry.
                    ModuleEntryControl = new UCEthernetSettingsViewModel((EthernetSettingsControlEntry)ModuleEntry, this);
                    break;
               
                case ModuleEntryType.BitControl:
                    ModuleEntryControl = new UCBitControlViewModel(ModuleEntry, this);
                    break;
                
                case ModuleEntryType.ListBoxMaskControl:
                    ModuleEntryControl = new UCListBoxMaskControlViewModel(ModuleEntry, this);
                    break;

                case ModuleEntryType.ReadOnlyKeyValueList:
                    ModuleEntryControl = new UCReadOnlyKeyValueListViewModel(ModuleEntry, this);
                    break;

                case ModuleEntryType.PdoMappingControl:
                    ModuleEntryControl = new UCPdoMappingViewModel((PdoMappingModuleEntry)ModuleEntry, this);
                    break;

                case ModuleEntryType.ReadOnlyTableViewControl:
                    ModuleEntryControl = new UCColoredKeyValueListViewModel(ModuleEntry, this);
                    break;

            }
        }

        public override void Detach()
        {
            // The null check covers entry types that got no control in the constructor.
            if (ModuleEntryControl != null)
            {
                ModuleEntryControl.Detach();
            }
            // The control is detached before the base, which reverses the order in which they were
            // built.
            base.Detach();
        }

        /// <summary>
        /// The owning group node, set once from the constructor argument.
        /// </summary>
        public PropertiesGroupTreeViewModel ParentViewModel { get; set; }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // The setter raises the notification even when the value is unchanged.
                isExpanded = value;
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsLevelVisible
        {
            get => isLevelVisible;
            set
            {
                isLevelVisible = value;
                this.RaisePropertyChanged("IsLevelVisible");
            }
        }

        /// <summary>
        /// Get-only, so it is fixed after construction. It is null for unhandled entry types.
        /// </summary>
        public IUserControlViewModel ModuleEntryControl { get; }
    }
}
