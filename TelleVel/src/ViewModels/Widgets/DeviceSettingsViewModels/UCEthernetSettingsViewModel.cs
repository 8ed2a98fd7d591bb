using CommunityToolkit.Mvvm.Messaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Data;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.Messages;
using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
using TelleVel.ViewModels.ProjectTree;
using DorlaDor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using CommonServiceLocator;

namespace TelleVel.ViewModels.Widgets.DeviceSettingsViewModels
{
    /// <summary>
    /// Ethernet settings view model
    /// </summary>
    public class UCEthernetSettingsViewModel : UCBaseViewModel
    {
        /// <summary>
        /// Bit value in device IP configuration for a static IP
        /// </summary>
        private const int IP_CONFIGURATION_BIT_STATIC_IP = 0x0001; // bit 0 (here tested as value and not as a bit mask)

        /// <summary>
        /// Bit value in device IP configuration to use DHCP
        /// </summary>
        private const int IP_CONFIGURATION_BIT_DHCP = 0x0004;  // bit 2

        /// <summary>
        /// Bit value in device IP configuration to use AUTO IP
        /// </summary>
        private const int IP_CONFIGURATION_BIT_AUTO = 0x0008; // bit 3

        /// <summary>
        /// Bit value in device IP configuration to use NBIOS
        /// </summary>
        private const int IP_CONFIGURATION_BIT_NBIOS = 0x0020; // bit 5

        /// <summary>
        /// Bit value in device IP configuration to use LLMNR
        /// </summary>
        private const int IP_CONFIGURATION_BIT_LLMNR = 0x0040; // bit 6

        private static readonly Nlc.OdIndex IPConfigurationODIndex = new Nlc.OdIndex(0x2010, 0x00);

        private static readonly Nlc.OdIndex StaticIPODIndex = new Nlc.OdIndex(0x2011, 0x00);

        private static readonly Nlc.OdIndex StaticSubnetMaskODIndex = new Nlc.OdIndex(0x2012, 0x00);

        private static readonly Nlc.OdIndex StaticGatewayODIndex = new Nlc.OdIndex(0x2013, 0x00);

        private static readonly Nlc.OdIndex PhysicalAddressODIndex = new Nlc.OdIndex(0x200F, 0x00);
        private static readonly Nlc.OdIndex PhysicalAddressODIndex_v1650 = new Nlc.OdIndex(0x6503, 0x00);

        private static readonly Nlc.OdIndex SaveEthernetSettingsODIndex = new Nlc.OdIndex(0x1010, 0x0C);

        private const int START_SAVING_ETHERNET_SETTINGS = 1702257011;

        private const int PHYSICAL_ADDRESS_ODINDEX_V1650 = 1650;

        private string _deviceIPConfiguration;

        private string _deviceIP;

        private string _deviceSubnetMask;

        private string _deviceGateway;

        private string _devicePhysicalAddress;

        private string _deviceIPConfigurationToolTip;

        private string _deviceIPTooltip;

        private string _deviceSubnetMaskTooltip;

        private string _deviceGatewayTooltip;

        private string _devicePhysicalAddressTooltip;

        // when true, the product is compatible -> we can display hardware information on it
        private bool _compatibleDevice = true;

        private readonly string cszUnavailable = Resources.UCEthernetSettingsViewModel_cszUnavailable_unavailable;

        private readonly string cszUnableToRead = Resources.UCEthernetSettingsViewModel_cszUnableToRead_Unable_to_read_the_target_OD_entry_;

        private readonly string cszDefaultDeviceIPConfigDesc = Resources.UCEthernetSettingsViewModel_cszDefaultDeviceIPConfigDesc_IP_configuration;
        
        private readonly string cszDefaultDeviceIPDesc = Resources.UCEthernetSettingsViewModel_cszDefaultDeviceIPDesc_Static_IP_address;
        
        private readonly string cszDefaultDeviceSubnetMaskDesc = Resources.UCEthernetSettingsViewModel_cszDefaultDeviceSubnetMaskDesc_Static_IP_subnet_mask;
        
        private readonly string cszDefaultDeviceGatewayDesc = Resources.UCEthernetSettingsViewModel_cszDefaultDeviceGatewayDesc_Static_IP_gateway_address;
        
        private readonly string cszDefaultMACAddressDesc = Resources.UCEthernetSettingsViewModel_cszDefaultMACAddressDesc_MAC_address;

        private readonly string cszIPToolTipDesc = Resources.UCEthernetSettingsViewModel_cszIPToolTipDesc_Please_enter_a_valid_IP_address_;

        private readonly string cszSubnetMaskToolTipDesc = Resources.UCEthernetSettingsViewModel_cszSubnetMaskToolTipDesc_Please_enter_a_valid_Subnet_mask_;

        private readonly string cszGatewayToolTipDesc = Resources.UCEthernetSettingsViewModel_cszGatewayToolTipDesc_Please_enter_a_valid_Gateway_;

        // indicates whether the settings can be written in the device -> false on initialization
        private bool _storeParameterEnabled = false;

        // RelayCommand button command
        private readonly RelayCommand _storeParametersCommand;

        INanolibTranslationService nanolibTranslationService = ServiceLocator.Current.GetInstance<INanolibTranslationService>();

        /// <summary>
        /// Ctor
        /// </summary>
        public UCEthernetSettingsViewModel(EthernetSettingsControlEntry controlEntry, ModuleEntryTreeViewModel parentViewModel)
            : base(controlEntry, parentViewModel)
        {
            _storeParametersCommand = new RelayCommand(StoreParameters, StoreParametersEnabled);

            controlEntry.PropertyChanged += OnControlEntryPropertyChanged;
            if (controlEntry.IsHardwareConnectivity())
            {
                ReadDeviceSettings();
                UpdateStoreParametersEnabled();
            }
        }

        /// <summary>
        /// Detach view model
        /// </summary>
        public override void Detach()
        {
            // unsubscribe PropertyChanged
            ModuleEntry.PropertyChanged -= OnControlEntryPropertyChanged;

            base.Detach();
        }

        /// <summary>
        /// Indicate if context menu handler are used to bring some modifications
        /// (yes for the project and no for the device settings that have their own management
        /// </summary>
        public bool IsContextMenuEditable { get; set; }

        /// <summary>
        /// Current device IP configuration
        /// </summary>
        public string DeviceIPConfiguration
        {
            get
            {
                return _deviceIPConfiguration;
            }
        }

        /// <summary>
        /// Current device IP configuration tooltip
        /// </summary>
        public string DeviceIPConfigurationToolTip
        {
            get { return _deviceIPConfigurationToolTip; }
        }
        
        /// <summary>
        /// Current device IP value
        /// </summary>
        public string DeviceIP
        {
            get
            {
                return _deviceIP;
            }
        }

        /// <summary>
        /// Current device IP tooltip
        /// </summary>
        public string DeviceIPToolTip
        {
            get
            {
                return _deviceIPTooltip;
            }
        }

        /// <summary>
        /// Current device IP subnet mask
        /// </summary>
        public string DeviceSubnetMask
        {
            get
            {
                return _deviceSubnetMask;
            }
        }

        /// <summary>
        /// Current device IP subnet mask tooltip
        /// </summary>
        public string DeviceSubnetMaskToolTip
        {
            get
            {
                return _deviceSubnetMaskTooltip;
            }
        }

        /// <summary>
        /// Current device IP gateway
        /// </summary>
        public string DeviceGateway
        {
            get
            {
                return _deviceGateway;
            }
        }

        /// <summary>
        /// Current device IP gateway tooltip
        /// </summary>
        public string DeviceGatewayToolTip
        {
            get
            {
                return _deviceGatewayTooltip;
            }
        }

        /// <summary>
        /// Current device physical address
        /// </summary>
        public string DevicePhysicalAddress
        {
            get
            {
                return _devicePhysicalAddress;
            }
        }

        /// <summary>
        /// Current device IP Physical address tooltip
        /// </summary>
        public string DevicePhysicalAddressToolTip
        {
            get
            {
                return _devicePhysicalAddressTooltip;
            }
        }

        /// <summary>
        /// Tooltip if IP is invalid
        /// </summary>
        public string IPToolTip
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidIP() ? string.Empty : cszIPToolTipDesc; }
        }

        /// <summary>
        /// Tooltip if Subnet mask is invalid
        /// </summary>
        public string SubnetMaskToolTip
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidSubnetMask() ? string.Empty : cszSubnetMaskToolTipDesc; }
        }

        /// <summary>
        /// Tooltip if IP gateway is invalid
        /// </summary>
        public string GatewayToolTip
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidGateway() ? string.Empty : cszGatewayToolTipDesc; }
        }

        /// <summary>
        /// True in case static IP is needed
        /// </summary>
        public bool IsStaticChecked
        {
            get { return ControlEntry.StaticIP; }
            set { ControlEntry.StaticIP = value; }
        }

        /// <summary>
        /// True in case DHCP is needed
        /// </summary>
        public bool IsAutoDHCPChecked
        {
            get { return !ControlEntry.StaticIP; }
            set { ControlEntry.StaticIP = !value; }
        }

        /// <summary>
        /// ip
        /// </summary>
        public string IP
        {
            get { return ControlEntry.IP; }
            set { ControlEntry.IP = value; }
        }

        /// <summary>
        /// mask value
        /// </summary>
        public string SubnetMask
        {
            get { return ControlEntry.SubnetMask; }
            set { ControlEntry.SubnetMask = value; }
        }

        /// <summary>
        /// gateway value
        /// </summary>
        public string Gateway
        {
            get { return ControlEntry.Gateway; }
            set { ControlEntry.Gateway = value; }
        }

        /// <summary>
        /// Is true if parameters are ok and we are connected hardware
        /// This is used to enable the store parameter button
        /// </summary>
        public bool StoreParametersEnabled
        {
            get
            {
                return _storeParameterEnabled;
            }
        }

        /// <summary>
        /// Command used when pressing the StoreParameter button
        /// </summary>
        public RelayCommand StoreParametersCommand
        {
            get
            {
                return _storeParametersCommand;
            }
        }
        
        /// <summary>
        /// Yields true if the IP is valid
        /// </summary>
        public bool IsValidIP
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidIP(); }
        }

        /// <summary>
        /// Yields true if the subnetMask is valid
        /// </summary>
        public bool IsValidSubnetMask
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidSubnetMask(); }
        }
        
        /// <summary>
        /// Yields true if the gateway is valid
        /// </summary>
        public bool IsValidGateway
        {
            get { return (ControlEntry.DataEntry as EthernetSettingsDataEntry).IsValidGateway(); }
        }

        /// <summary>
        /// Associated control entry
        /// </summary>
        protected EthernetSettingsControlEntry ControlEntry
        {
            get
            {
                return ModuleEntry as EthernetSettingsControlEntry;
            }
        }
        
        /// <summary>
        /// Yields true if the given physical Address is valid.
        /// </summary>
        /// <param name="physicalAddress">MAC String to be checked.</param>
        protected static bool IsValidPhysicalAddress(string physicalAddress)
        {
            if (string.IsNullOrEmpty(physicalAddress))
            {
                return false;
            }

            physicalAddress = physicalAddress.Trim();

            if (physicalAddress.Length != 17)
            {
                return false;
            }

            string[] hexValues = physicalAddress.Split('-');
            int arraySize = hexValues.Length;
            if (arraySize != 6)
            {
                return false;
            }

            try
            {
                int convertedValue;
                for (int i = 0; i < arraySize; i++)
                {
                    convertedValue = int.Parse(hexValues[i], NumberStyles.HexNumber);
                    if ((convertedValue < 0x00) || (convertedValue > 0xff))
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extracts the version from the device FirmwareVersion property using the format FIR-v0000-00000000
        /// </summary>
        /// <param name="firmwareVersion">Device firmware version</param>
        /// <returns>The version number, or 0 if it cannot be extracted</returns>
        protected static uint ExtractFirmwareVersion(string firmwareVersion)
        {
            if (string.IsNullOrEmpty(firmwareVersion))
            {
                return 0;
            }

            firmwareVersion = firmwareVersion.Trim();
            if (firmwareVersion.Length < 10  || !firmwareVersion.StartsWith(Resources.UCEthernetSettingsViewModel_ExtractFirmwareVersion_FIR_v) || firmwareVersion[9] != '-')
            {
                // Pattern FIR-v0000-00000000 does not match
                return 0;
            }

            uint value;
            string convert = firmwareVersion.Substring(5, 4);
            try
            {
                value = uint.Parse(convert);
            }
            catch
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// Tries to read the given entry and return the read value.
        /// </summary>
        /// <param name="value">number that will be updated by the read</param>
        /// <param name="device">device</param>
        /// <param name="entry">OD index</param>
        /// <returns>Returns true in case the number could be read</returns>
        protected bool ReadRequiredNumber(ref int value, ISystemDevice device, Nlc.OdIndex entry)
        {
            try
            {
                value = device.ReadObject(entry.Index, entry.SubIndex);
            }
            catch (DorlaDorException pe)
            {
                _compatibleDevice = false;
                var txt = nanolibTranslationService.ImproveNanolibErrorMessage(pe.Message, "EthernetSettings");
                var desc = nanolibTranslationService.TranslateErrorCode(pe.ExErrorCode);
                var error = new ZenneTraError { Description = $"{txt} - {desc}" };
                WeakReferenceMessenger.Default.Send(new ErrorMessage { Errors = new List<ZenneTraError> { error } });
                
                // abort reading unless the error code is 400
                if ((int)pe.ErrorCode != 400)
                {
                    throw;
                }
                // If we cannot read an OD entry, set it to 0
                value = 0;
                return false;
            }
            catch
            {
                _compatibleDevice = false;
                throw;
            }
            
            return true;
        }

        /// <summary>
        /// Gets an OD number setting
        /// </summary>
        /// <param name="value">value to get</param>
        /// <param name="description">description/tooltip</param>
        /// <param name="device">device</param>
        /// <param name="entry">OD index</param>
        /// <param name="defaultDescription">default description in case the OD entry has no description</param>
        /// <returns>true if the setting is available</returns>
        protected bool ReadNumberSetting(ref int value, ref string description, ISystemDevice device, Nlc.OdIndex entry, string defaultDescription)
        {
            if (!ReadRequiredNumber(ref value, device, entry))
            {
                description = cszUnableToRead;
                return false;
            }
            description = GetODDescription(entry, defaultDescription);
            return true;
        }
        
        /// <summary>
        /// Reads an IP configuration setting
        /// </summary>
        /// <param name="value">value to get</param>
        /// <param name="description">description/tooltip</param>
        /// <param name="device">device</param>
        /// <param name="entry">OD index</param>
        /// <param name="defaultDescription">default description in case the OD entry has no description</param>
        /// <returns>true if the setting is available</returns>
        protected bool ReadIPConfigurationSetting(ref string value, ref string description, ISystemDevice device, Nlc.OdIndex entry, string defaultDescription)
        {
            int v = 0;
            if (!ReadNumberSetting(ref v, ref description, device, entry, defaultDescription))
            {
                value = cszUnavailable;
                return false;
            }
            value = IPConfigurationToString(v);
            return true;
        }

        /// <summary>
        /// Reads an IP value stored as a integer number in the OD and convert it to its dotted string representation
        /// </summary>
        /// <param name="value">value to get</param>
        /// <param name="description">description/tooltip</param>
        /// <param name="device">device</param>
        /// <param name="entry">OD index</param>
        /// <param name="defaultDescription">default description in case the OD entry has no description</param>
        /// <returns>true if the setting is available</returns>
        protected bool ReadIPValueSetting(ref string value, ref string description, ISystemDevice device, Nlc.OdIndex entry, string defaultDescription)
        {
            int v = 0;
            if (!ReadNumberSetting(ref v, ref description, device, entry, defaultDescription))
            {
                value = cszUnavailable;
                return false;
            }
            value = EthernetSettingsDataEntry.CastUintToIpIpv4((uint)v);
            return true;
        }

        /// <summary>
        /// Read physical Address
        /// </summary>
        /// <param name="value">value to get</param>
        /// <param name="description">description/tooltip</param>
        /// <param name="device">device</param>
        /// <param name="entry">OD index</param>
        /// <param name="defaultDescription">default description in case the OD entry has no description</param>
        /// <returns>true if the setting is available</returns>
        protected bool ReadPhysicalAddress(ref string value, ref string description, ISystemDevice device, Nlc.OdIndex entry, string defaultDescription)
        {
            try
            {
                value = device.ReadString(entry.Index, entry.SubIndex);
            }
            catch (DorlaDorException pe)
            {
                var txt = nanolibTranslationService.ImproveNanolibErrorMessage(pe.Message, "EthernetSettings");
                var desc = nanolibTranslationService.TranslateErrorCode(pe.ExErrorCode);
                var error = new ZenneTraError { Description = $"{txt} - {desc}" };
                WeakReferenceMessenger.Default.Send(new ErrorMessage { Errors = new List<ZenneTraError> { error } });

                // device is incompatible unless the error code is 400
                if ((int)pe.ErrorCode != 400)
                {
                    _compatibleDevice = false;
                    throw;
                }
                // If we cannot read an OD entry, set it to its unavailable description
                value = cszUnavailable;
                description = cszUnableToRead;
                return false;
            }
            catch
            {
                _compatibleDevice = false;
                throw;
            }
            description = GetODDescription(entry, defaultDescription);
            if (IsValidPhysicalAddress(_devicePhysicalAddress))
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Updates the StoreEnabled property and raise property change events if needed
        /// </summary>
        protected void UpdateStoreParametersEnabled()
        {
            bool saveEnabled = false;

            var entry = ControlEntry;
            if (_compatibleDevice && entry.IsHardwareConnectivity())
                saveEnabled = (entry.DataEntry as EthernetSettingsDataEntry).IsValid();

            if (_storeParameterEnabled != saveEnabled)
            {
                _storeParameterEnabled = saveEnabled;
                RaisePropertyChanged("StoreParametersEnabled");
            }
        }

        /// <summary>
        /// Raises property changed events to notify about changed current settings in device
        /// </summary>
        protected void RaiseCurrentSettingsChanged()
        {
            RaisePropertyChanged("DeviceIPConfiguration");
            RaisePropertyChanged("DeviceIP");
            RaisePropertyChanged("DeviceSubnetMask");
            RaisePropertyChanged("DeviceGateway");
            RaisePropertyChanged("DevicePhysicalAddress");
            RaisePropertyChanged("DeviceIPConfigurationToolTip");
            RaisePropertyChanged("DeviceIPToolTip");
            RaisePropertyChanged("DeviceSubnetMaskToolTip");
            RaisePropertyChanged("DeviceGatewayToolTip");
            RaisePropertyChanged("DevicePhysicalAddressToolTip");
        }

        /// <summary>
        /// Resets the current device settings.
        /// </summary>
        protected void ResetKnownDeviceSettings()
        {
            _compatibleDevice = true;
            _deviceIPConfiguration = string.Empty;
            _deviceIP = string.Empty;
            _deviceSubnetMask = string.Empty;
            _deviceGateway = string.Empty;
            _devicePhysicalAddress = string.Empty;
            _deviceIPConfigurationToolTip = string.Empty;
            _deviceIPTooltip = string.Empty;
            _deviceSubnetMaskTooltip = string.Empty;
            _deviceGatewayTooltip = string.Empty;
            _devicePhysicalAddressTooltip = string.Empty;
            RaiseCurrentSettingsChanged();
        }

        /// <summary>
        /// Read the needed device settings
        /// </summary>
        protected void ReadDeviceSettings()
        {
            // we can read the settings only in case device is accessible in hardware
            if (!(ControlEntry.GetRealHardwareConnectivity() is IZenneTraSystem sys))
                return;
            if (!(sys.SystemDevice is ISystemDevice device))
                return;
            if (device.ConnectionState != Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                return;

            _compatibleDevice = true;

            int dummy = 0;
            if (!ReadRequiredNumber(ref dummy, device, SaveEthernetSettingsODIndex))
            {
                return;
            }
            
            ReadIPConfigurationSetting(ref _deviceIPConfiguration, ref _deviceIPConfigurationToolTip, device, IPConfigurationODIndex, cszDefaultDeviceIPConfigDesc);
            ReadIPValueSetting(ref _deviceIP, ref _deviceIPTooltip, device, StaticIPODIndex, cszDefaultDeviceIPDesc);
            ReadIPValueSetting(ref _deviceSubnetMask, ref _deviceSubnetMaskTooltip, device, StaticSubnetMaskODIndex, cszDefaultDeviceSubnetMaskDesc);
            ReadIPValueSetting(ref _deviceGateway, ref _deviceGatewayTooltip, device, StaticGatewayODIndex, cszDefaultDeviceGatewayDesc);
            string firmwareVersion = device.FirmwareBuildId;
            Nlc.OdIndex idx = PhysicalAddressODIndex;
            uint fw = ExtractFirmwareVersion(firmwareVersion);
            if (fw <= PHYSICAL_ADDRESS_ODINDEX_V1650 )
            {
                idx = PhysicalAddressODIndex_v1650;
            }
            ReadPhysicalAddress(ref _devicePhysicalAddress, ref _devicePhysicalAddressTooltip, device, idx, cszDefaultMACAddressDesc);
            RaiseCurrentSettingsChanged();
        }

        /// <summary>
        /// Write the user edited settings to the device, if the device is accesssible and if the settings are valid,
        /// and if not, show corresponding messages
        /// </summary>
        protected void WriteDeviceSettings()
        {
            var entryValue = ControlEntry.DataEntry as EthernetSettingsDataEntry;
            if (!entryValue.IsValid())
                return;
            if (!(ControlEntry.GetRealHardwareConnectivity() is IZenneTraSystem sys))
                return;
            if (!(sys.SystemDevice is ISystemDevice device))
                return;

            Nlc.DeviceConnectionStateInfo deviceState = device.ConnectionState;
            if (deviceState != Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                string name = sys.Name;
                string text = (deviceState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToBootloader) ?
                    string.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_in_firmware_mode_, name) :
                    string.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_connected_, name);
                throw new InvalidOperationException(text);
            }

            // LLMNR and NBIOS are always enabled
            int iPConfigurationByte = IP_CONFIGURATION_BIT_LLMNR | IP_CONFIGURATION_BIT_NBIOS;
            // static IP or DHCP
            iPConfigurationByte |= ControlEntry.StaticIP ? IP_CONFIGURATION_BIT_STATIC_IP : IP_CONFIGURATION_BIT_DHCP | IP_CONFIGURATION_BIT_AUTO;

            uint iPAddress;
            uint subnetMask;
            uint iPGateway;
            EthernetSettingsDataEntry.ConvertIpv4ToUint(out iPAddress, entryValue.IP);
            EthernetSettingsDataEntry.ConvertIpv4ToUint(out subnetMask, entryValue.SubnetMask);
            EthernetSettingsDataEntry.ConvertIpv4ToUint(out iPGateway, entryValue.Gateway);

            try
            {
                device.WriteObjectEx(SaveEthernetSettingsODIndex.Index, SaveEthernetSettingsODIndex.SubIndex, START_SAVING_ETHERNET_SETTINGS);

                device.WriteObjectEx(IPConfigurationODIndex.Index, IPConfigurationODIndex.SubIndex, iPConfigurationByte);
                device.WriteObjectEx(StaticIPODIndex.Index, StaticIPODIndex.SubIndex, (int)iPAddress);
                device.WriteObjectEx(StaticSubnetMaskODIndex.Index, StaticSubnetMaskODIndex.SubIndex, (int)subnetMask);
                device.WriteObjectEx(StaticGatewayODIndex.Index, StaticGatewayODIndex.SubIndex, (int)iPGateway);
            }
            catch (Exception ex)
            {
                DialogMessage.ShowError(string.Format(Resources.UCEthernetSettingsViewModel_WriteDeviceSettings_, ex.Message), Resources.DeviceSystemInfoViewModel_NanoJStatusText_Error);
                ReadDeviceSettings();
                return;
            }
            ReadDeviceSettings(); // Perform MVVM update
            DialogMessage.ShowInfo(Resources.UCEthernetSettingsViewModel_WriteDeviceSettings_Settings_have_been_saved_successfully__you_need_to_reboot_the_device_to_take_effect_, Resources.UCEthernetSettingsViewModel_WriteDeviceSettings_Info);
        }

        /// <summary>
        /// Store the edited Ethernet settings in the connected device
        /// </summary>
        protected void StoreParameters()
        {
            if (!_storeParameterEnabled)
                return;

            WriteDeviceSettings();
        }

        /// <summary>
        /// Gets the description of an OD entry. If device is not available, the default description is used.
        /// </summary>
        /// <param name="entry">OD index</param>
        /// <param name="defaultDescription">default description</param>
        /// <returns>The OD description</returns>
        protected string GetODDescription(Nlc.OdIndex entry, string defaultDescription)
        {
            string s = null;
            ushort index = entry.Index;
            byte subIndex = entry.SubIndex;

            if (ControlEntry.GetRealHardwareConnectivity() is IZenneTraSystem sys)
            {
                if (sys.SystemDevice is ISystemDevice device)
                {
                    DeviceObjectDictionary.ObjectDictionary dict = device.DeviceDictionary;
                    if (dict != null)
                    {
                        if (dict.IsObjectExist(index, subIndex))
                        {
                            DeviceObjectDictionary.ObjectSubEntryBase obj = dict.GetObject(index, subIndex);
                            s = obj.Name;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(s))
            {
                s = defaultDescription;
            }

            return string.Format(Resources.UCEthernetSettingsViewModel_GetODDescription__0_X4___1_X2___2_, index, subIndex, s);
        }

        /// <summary>
        /// Raised when a property of the control entry has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnControlEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsHardwareConnectivity":
                    ResetKnownDeviceSettings();
                    if (ControlEntry.IsHardwareConnectivity())
                    {
                        ReadDeviceSettings();
                    }
                    UpdateStoreParametersEnabled();
                    break;

                case "IP":
                    RaisePropertyChanged("IsValidIP");
                    RaisePropertyChanged("IPToolTip");
                    if (ControlEntry.IsHardwareConnectivity())
                    {
                        UpdateStoreParametersEnabled();
                    }
                    break;
                case "SubnetMask":
                    RaisePropertyChanged("IsValidSubnetMask");
                    RaisePropertyChanged("SubnetMaskToolTip");
                    if (ControlEntry.IsHardwareConnectivity())
                    {
                        UpdateStoreParametersEnabled();
                    }
                    break;
                case "Gateway":
                    RaisePropertyChanged("IsValidGateway");
                    RaisePropertyChanged("GatewayToolTip");
                    if (ControlEntry.IsHardwareConnectivity())
                    {
                        UpdateStoreParametersEnabled();
                    }
                    break;
                    
                case "StaticIP":
                    if (ControlEntry.IsHardwareConnectivity())
                    {
                        UpdateStoreParametersEnabled();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns a string showing the specified IP configuration bit-mask
        /// </summary>
        /// <param name="configuration">Bit given in device IP configuration</param>
        /// <returns>string showing the set bits of the specified IP configuration, separated by '|'</returns>
        protected static string IPConfigurationToString(int configuration)
        {
            string ipConfig = string.Empty;
            if ((configuration & IP_CONFIGURATION_BIT_LLMNR) == IP_CONFIGURATION_BIT_LLMNR)
                ipConfig = Resources.UCEthernetSettingsViewModel_IPConfigurationToString_LLMNR;
            if ((configuration & IP_CONFIGURATION_BIT_NBIOS) == IP_CONFIGURATION_BIT_NBIOS)
            {
                if (!string.IsNullOrEmpty(ipConfig)) ipConfig += "|";
                ipConfig += Resources.UCEthernetSettingsViewModel_IPConfigurationToString_NBIOS;
            }
            if ((configuration & IP_CONFIGURATION_BIT_AUTO) == IP_CONFIGURATION_BIT_AUTO)
            {
                if (!string.IsNullOrEmpty(ipConfig)) ipConfig += "|";
                ipConfig += Resources.UCEthernetSettingsViewModel_IPConfigurationToString_AUTO;
            }
            if ((configuration & IP_CONFIGURATION_BIT_DHCP) == IP_CONFIGURATION_BIT_DHCP)
            {
                if (!string.IsNullOrEmpty(ipConfig)) ipConfig += "|";
                ipConfig += Resources.UCEthernetSettingsViewModel_IPConfigurationToString_DHCP;
            }
            if ((configuration & IP_CONFIGURATION_BIT_STATIC_IP) == IP_CONFIGURATION_BIT_STATIC_IP)
            {
                if (!string.IsNullOrEmpty(ipConfig)) ipConfig += "|";
                ipConfig += Resources.UCEthernetSettingsViewModel_IPConfigurationToString_STATIC_IP;
            }
            return ipConfig;
        }
    }       
}
