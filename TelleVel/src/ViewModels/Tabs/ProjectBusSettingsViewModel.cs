/*
 * Drives the project's fieldbus settings tab: bus type, baud rate, parity, adapter choice, links
 * between project systems and bus devices, and setup of Profinet devices. The state itself lives
 * in the comm and project services. This class re-raises their PropertyChanged and scan events as
 * its own notifications so bindings re-read. Two flags, scanningAdapters and
 * updatingSupportedBaudRates, mute adapter selection and baud-rate index access while the lists
 * behind them are rebuilt. Which controls are enabled comes from an editability context and is
 * recomputed whenever the UI control service reports a change. Profinet devices are copied from
 * the adapter after each scan or device action and re-selected by MAC address.
 */
using CommunityToolkit.Mvvm.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Data.Utils;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.Messages;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using Nlc;
using DorlaDor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ProfinetDevice = TelleVel.Models.Other.ProfinetDevice;

namespace TelleVel.ViewModels.Tabs
{
  public class ProjectBusSettingsViewModel : ViewModelBase
  {
    /// <summary>
    /// Each instance creates its own locator; only its UIControlService is used, for the
    /// enable/disable handler and the public UIControlService property.
    /// </summary>
    private readonly ViewModelLocator viewModelLocator = new ViewModelLocator();
    /// <summary>
    /// Answers which controls may be edited, based on the comm service's state and the strategy set
    /// in the constructor.
    /// </summary>
    private readonly BusSettingsEditabilityContext busSettingsEditabilityContext;
    private bool isBusTypeEnabled;
    private bool isAdaptersEnabled;
    private bool isBaudRateEnabled;
    private bool isSystemLinksEnabled;
    private bool isScanButonEnabled;

    private ObservableCollection<SystemToDeviceLink> devices = new ObservableCollection<SystemToDeviceLink>();
    private ObservableCollection<ProfinetDevice> profinetDevices = new ObservableCollection<ProfinetDevice>();

    private bool isCanBusGroupBoxVisible = true;
    private bool isProfineDevicesBoxVisible = false;

    private System.Windows.Visibility isNoDevisesFound = System.Windows.Visibility.Hidden;

    /// <summary>
    /// Enum values of the current bus type's baud-rate enum, filled by UpdateSupportedBaudRates;
    /// the SelectedBaudrate setter reads an entry from it by the index the view sends.
    /// </summary>
    private System.Array enumValues;

    /// <summary>
    /// True while a bus type change swaps the baud-rate lists; SelectedBaudrate then reads 0 and
    /// ignores writes.
    /// </summary>
    private bool updatingSupportedBaudRates;
    /// <summary>
    /// True only during the ScanAdapters call in OnScanBusCommand; AdapterEntry then reads null and
    /// does not forward writes to SelectAdapter.
    /// </summary>
    private bool scanningAdapters;

    private ProfinetDevice selectedProfinetDevice;
    private string profinetDeviceName;
    private string profinetDeviceIpAddress;
    private string profinetDeviceNetworkMask;
    private string profinetDeviceGateway;
    private bool profinetDeviceSavePermanent;

    public ProjectBusSettingsViewModel(IZenneTraService zennetraService)
    {
      this.ZennetraService = zennetraService;
      this.CommService = zennetraService.CommService;
      this.ProjectService = zennetraService.ProjectService;

      // Goes through the AdapterEntry setter, so the comm service's current adapter is selected
      // again and a change is raised.
      this.AdapterEntry = this.CommService.Adapter;

      // The links are copied here without the per-link PropertyChanged handler; RefreshLinks
      // attaches that handler when it rebuilds the collection.
      this.Devices = new ObservableCollection<SystemToDeviceLink>(this.ProjectService.SystemToDeviceLinks.ToList());

      this.ProjectService.PropertyChanged += new PropertyChangedEventHandler(this.ProjectServicePropertyChanged);

      this.CommService.PropertyChanged += new PropertyChangedEventHandler(this.CommServicePropertyChanged);

      this.CommService.ScanBusProgressUpdated += new ProgressChangedEventHandler(this.OnScanningProgress);
      this.CommService.ScanFinished += new Action(this.OnScanFinished);
      this.CommService.ScanStarted += new Action(this.OnScanStarted);

      this.CommService.ScanBusProgressUpdated += new ProgressChangedEventHandler(this.OnScanningProgress);

      this.CommService.ScannedDevices.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnScannedDeviceChanged);

      this.CommService.SystemDeviceConnectionStateUpdated += new SystemDeviceConnectionStateUpdatedHandler(this.CommServiceSystemDeviceConnectionStateUpdated);

      // Removing the handler before adding it keeps this instance from being registered twice on
      // the same service event.
      this.ZennetraService.PropertyChanged -= new PropertyChangedEventHandler(this.ProjectCommServicePropertyChanged);
      this.ZennetraService.PropertyChanged += new PropertyChangedEventHandler(this.ProjectCommServicePropertyChanged);

      // The context reads the comm service's state, so it must be built after CommService is
      // assigned and before the Check calls below.
      this.busSettingsEditabilityContext = new BusSettingsEditabilityContext(this.CommService);
      this.busSettingsEditabilityContext.SetEditabilityStrategy(new StandardBusSettingsEditabilityStrategy());

      this.viewModelLocator.UIControlService.PropertyChanged -= new PropertyChangedEventHandler(this.SetEnableDisableControlsState);
      this.viewModelLocator.UIControlService.PropertyChanged += new PropertyChangedEventHandler(this.SetEnableDisableControlsState);

      this.UIControlService = this.viewModelLocator.UIControlService;

      // Initial enabled states; SetEnableDisableControlsState recomputes the same four values on
      // every UIControlService change.
      this.IsBusTypeEnabled = this.busSettingsEditabilityContext.CheckBusTypeEditability();
      this.IsAdaptersEnabled = this.busSettingsEditabilityContext.CheckAdaptersEditability();
      this.IsBaudRateEnabled = this.busSettingsEditabilityContext.CheckBaudRateEditability();
      this.IsSystemLinksEnabled = this.busSettingsEditabilityContext.CheckSystemLinksEditability();

      // Fills enumValues and SupportedBaudRates for the bus type the project service holds now,
      // before any binding reads SelectedBaudrate.
      this.UpdateSupportedBaudRates();

      this.ScanProgress = 0;

      // The view shows parity names as strings; the ModbusRtuParity property parses them back into
      // the enum.
      this.SupportedParities = Enum.GetValues(typeof(ModbusRtuParity)).Cast<ModbusRtuParity>().Select(x => x.ToString()).ToList();

      // nur in der Entwicklungsumgebung
      if (this.IsInDesignMode)
      {
        // Sample device so the designer shows a filled Profinet list; this branch runs only in
        // design mode.
        ProfinetDevice p = new ProfinetDevice() { MacAddress = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__01_02_03_04_05_06,
                                                  DeviceName = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_DevName,
                                                  DeviceVendor = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel_Drive,
                                                  IpAddress = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_2,
                                                  NetworkMask = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__255_255_255_0,
                                                  Gateway = Resources.ProjectBusSettingsViewModel_ProjectBusSettingsViewModel__192_168_0_1 };
        this.profinetDevices.Add(p);
      }
      // Runs last because it writes SelectedBusType, AdapterEntry and SelectedBaudrate, which need
      // the services and baud lists set up above.
      RestoreProjectBusSettings();
    }

    /// <summary>
    /// Relays the service's IsConnected as IsAdapterConnected, whose getter reads
    /// ZennetraService.IsConnected.
    /// </summary>
    private void ProjectCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsConnected") this.RaisePropertyChanged("IsAdapterConnected");
    }

    /// <summary>
    /// Copies a device's new connection state to each link whose linked system owns that device;
    /// devices are matched by reference.
    /// </summary>
    private void CommServiceSystemDeviceConnectionStateUpdated(object sender, SystemConnectionState systemConnectionState)
    {
      foreach (SystemToDeviceLink systemToDeviceLink in this.Devices)
      {
        if (sender as ISystemDevice == systemToDeviceLink.LinkedSystem?.SystemDevice)
          systemToDeviceLink.ConnectionState = systemConnectionState;
      }
    }

    /// <summary>
    /// The getter builds a new RelayCommand on each read; CanExecute comes from the editability
    /// context through CanScanBusCommand.
    /// </summary>
    public RelayCommand ScanBusCommand => new RelayCommand(new Action(this.OnScanBusCommand), new Func<bool>(this.CanScanBusCommand));

    public RelayCommand ScanDevicesCommand => new RelayCommand(new Action(this.OnScanDevicesCommand), new Func<bool>(this.CanScanDevicesCommand));

    /// <summary>
    /// The command parameter is the SystemToDeviceLink of the row; OnSystemBusConnectCommand
    /// ignores anything else.
    /// </summary>
    public RelayCommand<object> SystemBusConnectCommand => new RelayCommand<object>(new Action<object>(this.OnSystemBusConnectCommand));

    public RelayCommand ConnectCommand => new RelayCommand(new Action(this.OnConnectCommand));

    public RelayCommand ProfinetResetToFactory => new RelayCommand(new Action(this.OnProfinetResetToFactory));

    public RelayCommand ProfinetDeviceBlink => new RelayCommand(new Action(this.OnProfinetDeviceBlink));

    public RelayCommand ProfinetDeviceSaveProperties => new RelayCommand(new Action(this.OnProfinetDeviceSaveProperties));
  /// <summary>
  /// Wird verwendet, wenn bei Scan über Profinet nicht läuft - keine Geräte wurden im Feldbus entdeckt
  /// </summary>
    public System.Windows.Visibility IsNoDevisesFound
    {
      get { return this.isNoDevisesFound; }
      set 
      {  
      this.isNoDevisesFound = value; 
      this.RaisePropertyChanged("IsNoDevisesFound");
      }
    }

    /// <summary>
    /// Reads null while adapters are being scanned, so a bound selector shows no choice while the
    /// adapter list is rebuilt.
    /// </summary>
    public IBusAdapter AdapterEntry
    {
      get
      {
        if (this.scanningAdapters)
          return null;

        return this.CommService.Adapter;
      }
      // A write during an adapter scan (for example null pushed back by a selector) is not
      // forwarded to SelectAdapter, but the change is still raised so the view re-reads.
      set
      {
        if(!this.scanningAdapters)
          this.CommService.SelectAdapter(value);

        this.RaisePropertyChanged("AdapterEntry");
      }
    }

    public bool IsModbusRtuSelected => this.ProjectService.BusType == BusType.MODBUS_RTU;

    public bool IsBusTypeEnabled
    {
      get => this.isBusTypeEnabled;
      set 
      {  
      this.isBusTypeEnabled = value;
      this.RaisePropertyChanged("IsBusTypeEnabled");
      }
    }

    /// <summary>
    /// Only CAN and Modbus RTU have a baud rate; UpdateSupportedBaudRates builds an empty list for
    /// every other bus type.
    /// </summary>
    public bool IsBaudRateRequired => this.ProjectService.BusType == BusType.CAN_BUS || this.ProjectService.BusType == BusType.MODBUS_RTU;
    public bool IsAdaptersEnabled
    {
      get => this.isAdaptersEnabled;
      set 
      {
          this.isAdaptersEnabled = value; 
          this.RaisePropertyChanged("IsAdaptersEnabled");
      }
    }

    public bool IsAdapterConnected => this.ZennetraService.IsConnected;

    public bool IsBaudRateEnabled
    {
      get => this.isBaudRateEnabled;
      set 
      {
      this.isBaudRateEnabled = value;
      this.RaisePropertyChanged("IsBaudRateEnabled");
      }
    }
  
    public bool IsSystemLinksEnabled
    {
      get => this.isSystemLinksEnabled;
      set 
      {  
      this.isSystemLinksEnabled = value;
      this.RaisePropertyChanged("IsSystemLinksEnabled");
      }
    }

    /// <summary>
    /// Enabled while connected so the user can disconnect, or when an adapter is selected so the
    /// user can connect; AdapterEntry is null during an adapter scan.
    /// </summary>
    public bool IsConnectButtonEnabled => this.CommService.IsAdapterConnected || this.AdapterEntry != null;

    public bool IsScanButonEnabled
    {
      get => this.isScanButonEnabled;
      set 
      {
      this.isScanButonEnabled = value;
      this.RaisePropertyChanged("IsScanButonEnabled");
      }
    }

    /// <summary>
    /// Maps between the enum in the project service and the string names in SupportedParities.
    /// Enum.Parse throws on null or an unknown name.
    /// </summary>
    public string ModbusRtuParity 
    { 
      get => this.ProjectService.ModbusRtuParity.ToString();
      set 
      {
        this.ProjectService.ModbusRtuParity = (ModbusRtuParity)Enum.Parse(typeof(ModbusRtuParity), value);
      }
    }

    /// <summary>
    /// Index into SupportedBaudRates of the current bus type's baud rate, found by comparing
    /// display strings. IndexOf gives -1 when the string is not in the list, and -1 is also
    /// returned for bus types without a baud rate.
    /// </summary>
    public int SelectedBaudrate
    {
      get
      {
        if (this.updatingSupportedBaudRates)
          return 0;

        if(this.ProjectService.BusType == BusType.CAN_BUS)
        {
          return this.SupportedBaudRates.IndexOf(this.ProjectService.CanBusBaudrate.GetAsString());
        } else if (this.ProjectService.BusType == BusType.MODBUS_RTU)
        {
          return this.SupportedBaudRates.IndexOf(this.ProjectService.ModbusRtuBaudrate.GetAsString());
        }

        return -1;
      }
      // The index from the view is turned back into an enum value through enumValues; the write is
      // dropped during a list rebuild or for bus types other than CAN and Modbus RTU.
      set
      {
        if (this.updatingSupportedBaudRates)
          return;

        if (this.ProjectService.BusType == BusType.CAN_BUS)
        {
          this.ProjectService.CanBusBaudrate = (CanBusBaudrate)this.enumValues.GetValue(value);
        } else if (this.ProjectService.BusType == BusType.MODBUS_RTU)
        {
          this.ProjectService.ModbusRtuBaudrate = (ModbusRtuBaudrate)this.enumValues.GetValue(value);
        }
      }
    }

    public string ConnectButtonText => this.CommService.IsAdapterConnected ? Resources.ProjectBusSettingsViewModel_ConnectButtonText_Disconnect_adapter : Resources.ProjectBusSettingsViewModel_ConnectButtonText_Connect_to_adapter;

    public List<string> SupportedBaudRates { get; private set; }
    public List<string> SupportedParities { get; private set; }

    public UIControlService UIControlService { get; set; }

    public ObservableCollection<SystemToDeviceLink> Devices
    {
      get => this.devices;
      set
      {
        this.devices = value;
        this.RaisePropertyChanged("Devices");
      }
    }

    public ObservableCollection<ProfinetDevice> ProfinetDevices
    {
      get => this.profinetDevices;
      set
      {
        this.profinetDevices = value;
        this.RaisePropertyChanged("ProfinetDevices");
      }
    }

    /// <summary>
    /// Besides the selection, this raises the two properties derived from it, then copies the
    /// device's values into the editable fields. A null selection leaves the fields as they were.
    /// </summary>
    public ProfinetDevice SelectedProfinetDevice
    {
      get => this.selectedProfinetDevice;
      set
      {
        this.selectedProfinetDevice = value;
        this.RaisePropertyChanged("SelectedProfinetDevice");
        this.RaisePropertyChanged("HaveSelectedProfinetDevice");
        this.RaisePropertyChanged("ProfinetDeviceSaveEnabled");

        if (this.selectedProfinetDevice != null)
        {
          this.ProfinetDeviceName = this.selectedProfinetDevice.DeviceName;
          this.ProfinetDeviceIpAddress = this.selectedProfinetDevice.IpAddress;
          this.ProfinetDeviceNetworkMask = this.selectedProfinetDevice.NetworkMask;
          this.ProfinetDeviceGateway = this.selectedProfinetDevice.Gateway;
        }
      }
    }

    /// <summary>
    /// True only when a device is selected and all three address fields pass BusAddressConverter.
    /// Any exception from the converter, including on an empty or null field, ends in false.
    /// </summary>
    public bool ProfinetDeviceSaveEnabled
    {
      get
      {
        try
        {
          // Versuch -> IpStringToInt -> Exception -> false
          BusAddressConverter.IpStringToUint(this.ProfinetDeviceIpAddress);
          BusAddressConverter.IpStringToUint(this.ProfinetDeviceNetworkMask);
          BusAddressConverter.IpStringToUint(this.ProfinetDeviceGateway);
          return this.HaveSelectedProfinetDevice;
        }
        catch
        {
        }
        return false;
      }
    }

    public bool HaveSelectedProfinetDevice => this.selectedProfinetDevice != null;

    public string ProfinetDeviceName
    {
      get => this.profinetDeviceName;
      set
      {
        this.profinetDeviceName = value;
        this.RaisePropertyChanged("ProfinetDeviceName");
      }
    }

    /// <summary>
    /// Each address setter also raises ProfinetDeviceSaveEnabled, so the save button is checked
    /// again as the user types.
    /// </summary>
    public string ProfinetDeviceIpAddress
    {
      get => this.profinetDeviceIpAddress;
      set
      {
        this.profinetDeviceIpAddress = value;
        this.RaisePropertyChanged("ProfinetDeviceIpAddress");
        this.RaisePropertyChanged("ProfinetDeviceSaveEnabled");
      }
    }

    public string ProfinetDeviceNetworkMask
    {
      get => this.profinetDeviceNetworkMask;
      set
      {
        this.profinetDeviceNetworkMask = value;
        this.RaisePropertyChanged("ProfinetDeviceNetworkMask");
        this.RaisePropertyChanged("ProfinetDeviceSaveEnabled");
      }
    }
    
    public string ProfinetDeviceGateway
    {
      get => this.profinetDeviceGateway;
      set
      {
        this.profinetDeviceGateway = value;
        this.RaisePropertyChanged("ProfinetDeviceGateway");
        this.RaisePropertyChanged("ProfinetDeviceSaveEnabled");
      }
    }

    public bool ProfinetDeviceSavePermanent
    {
      get => this.profinetDeviceSavePermanent;
      set
      {
        this.profinetDeviceSavePermanent = value;
        this.RaisePropertyChanged("ProfinetDeviceSavePermanent");
      }
    }

    /// <summary>
    /// The comm service's own read-only collection is bound directly, so adapter scans update the
    /// list without copying.
    /// </summary>
    public ReadOnlyObservableCollection<IBusAdapter> AdapterEntries => this.CommService.Adapters;

    /// <summary>
    /// Takes the display string of a bus type and parses it into the enum. The project's
    /// FieldbusDefinition is updated, and the project marked changed, only when it differs. That
    /// avoids a spurious HasChanged when the same type is restored. In that case the current
    /// adapter is also set again through AdapterEntry.
    /// </summary>
    public string SelectedBusType
    {
      get => this.ProjectService.BusType.AsString();
      set
      {
        this.ProjectService.BusType = BusTypeTypeExtension.FromString(value);
        if (this.ProjectService.Project != null)
        {
          if (this.ProjectService.Project.FieldbusDefinition != this.ProjectService.BusType.AsString())
          {
            this.ProjectService.Project.FieldbusDefinition = this.ProjectService.BusType.AsString();
            this.ProjectService.HasChanged = true;
            this.AdapterEntry = this.CommService.Adapter;
          }
        }
        // Set on every write, even when the bus type did not change, so restoring a Profinet
        // project shows the device box.
        IsProfineDevicesBoxVisible = this.ProjectService.BusType == BusType.PROFINET;
      }
    }

    /// <summary>
    /// UNKNOWN is left out so the user cannot pick it; BusIdString and IsCanBusGroupBoxVisible
    /// still handle it when the service holds it.
    /// </summary>
    public IEnumerable<string> BusTypeValues => Enum.GetValues(typeof (BusType)).Cast<BusType>().Where(x => x != BusType.UNKNOWN).Select(x => x.AsString());

    public bool Scanning => this.CommService.Scanning;

    public bool IsCanBusGroupBoxVisible
    {
      get
      {
        if (IsInDesignMode)
          return true;

        return this.isCanBusGroupBoxVisible;
      }
      set 
      { 
      this.isCanBusGroupBoxVisible = value;
      this.RaisePropertyChanged("IsCanBusGroupBoxVisible");
      }
    }

    /// <summary>
    /// Needs both the stored flag and a connected adapter, so CommServicePropertyChanged raises
    /// this property again when IsAdapterConnected changes.
    /// </summary>
    public bool IsProfineDevicesBoxVisible
    {
      get 
      {
        if (IsInDesignMode)
          return true;
        return this.isProfineDevicesBoxVisible && this.CommService.IsAdapterConnected; 
      }
      set 
      {  
      this.isProfineDevicesBoxVisible = value;
      this.RaisePropertyChanged("IsProfineDevicesBoxVisible");
      }
    }

    /// <summary>
    /// Label for the bus address column, chosen by bus type; all IP-based buses share the IP
    /// address label.
    /// </summary>
    public string BusIdString
    {
      get
      {
        switch (this.ProjectService.BusType)
        {
          case BusType.CAN_BUS:
            return Resources.ProjectBusSettingsViewModel_BusIdString_Node_ID;
          case BusType.MODBUS_RTU:
            return Resources.ProjectBusSettingsViewModel_BusIdString_Address;
          case BusType.USB:
            return Resources.ProjectBusSettingsViewModel_BusIdString_Location;
          case BusType.MODBUS_TCP:
          case BusType.RESTFUL:
            return Resources.ProjectBusSettingsViewModel_BusIdString_IP_Address;
          case BusType.ETHERCAT:
            return Resources.ProjectBusSettingsViewModel_BusIdString_IP_Address;
          case BusType.PROFINET:
            return Resources.ProjectBusSettingsViewModel_BusIdString_IP_Address;
          case BusType.UNKNOWN:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_UNKNOWN;
          default:
            return Resources.ProjectBusSettingsViewModel_BusIdString_ID;
        }
      }
    }

    /// <summary>
    /// Percentage from the comm service's scan progress events; set to 0 in the constructor.
    /// </summary>
    public int ScanProgress { get; private set; }

    private ICommService CommService { get; set; }
    
    private IProjectService ProjectService { get; set; }

    private IZenneTraService ZennetraService { get; set; }

    /// <summary>
    /// Keeps each system linked to at most one device. When a link's chosen system changes, any
    /// other link holding the same SystemIndex is reset to none (0) after its device is
    /// disconnected. Links whose name equals the "none" resource are left alone. Changes to
    /// ConnectionState are ignored, because this class itself sets that property from device
    /// events.
    /// </summary>
    public void SystemToDeviceLinkPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ConnectionState")
      {
        return;
      }
      if (sender is SystemToDeviceLink changedLink)
      {
        foreach (SystemToDeviceLink systemToDeviceLink in this.Devices)
        {
          // The link that raised the event is skipped by reference, since it also carries the
          // SystemIndex being compared.
          if (!ReferenceEquals(systemToDeviceLink, sender)
             && systemToDeviceLink.SystemIndex == changedLink.SystemIndex
             && systemToDeviceLink.SystemName != Resources.ProjectService_SystemToDeviceLinks_None)
          {
            if (systemToDeviceLink.LinkedSystem != null)
            {
              systemToDeviceLink.LinkedSystem.SystemDevice.DisconnectSync();
              systemToDeviceLink.SystemIndex = 0;
              // LinkedSystem is read again after the index is reset rather than reused, so a link
              // whose system was removed by that assignment is skipped.
              if (systemToDeviceLink.LinkedSystem != null)
                systemToDeviceLink.LinkedSystem.SystemDevice.Id.BusId = Resources.SystemDeviceBusId_BusId_not_specified;
            }
          }
        }
        // SystemIndex 0 stands for no system, so entries are offset by one: SystemIndex 2 links
        // AvailableSystems[1], and 0 unlinks with null.
        var dsystem = (changedLink.SystemIndex > 0) ? changedLink.AvailableSystems[changedLink.SystemIndex - 1] : null;
        changedLink.LinkSystemToDevice(dsystem, changedLink);
      }
    }

    /// <summary>
    /// Handler for every UIControlService property change. It recomputes the four editability flags
    /// and disables scanning while any project system is Busy. With no project or no systems,
    /// scanning stays enabled.
    /// </summary>
    public void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
    {
      this.IsBusTypeEnabled = this.busSettingsEditabilityContext.CheckBusTypeEditability();
      this.IsAdaptersEnabled = this.busSettingsEditabilityContext.CheckAdaptersEditability();
      this.IsBaudRateEnabled = this.busSettingsEditabilityContext.CheckBaudRateEditability();
      this.IsSystemLinksEnabled = this.busSettingsEditabilityContext.CheckSystemLinksEditability();

      bool isAnySystemInternalWork = false;

      if (this.ProjectService.Project != null && this.ProjectService.Project.Systems != null)
        foreach (Models.DataStructures.ZenneTraSystem system in this.ProjectService.Project.Systems)
        {
          // The || keeps the flag true once a busy system has been seen; the loop still visits
          // every system.
          isAnySystemInternalWork = isAnySystemInternalWork || system.State == SystemState.Busy;
        }
      this.IsScanButonEnabled = !isAnySystemInternalWork;

      this.RaisePropertyChanged("IsConnectButtonEnabled");
    }

    public void RefreshSystemToDeviceLinks() => this.RefreshLinks();

    /// <summary>
    /// Replaces Devices with a fresh collection from the project service, so the view gets a single
    /// Devices change. Each link's handler is removed before it is added, so links that were in the
    /// old collection are not subscribed twice. Connection state is copied from the device only
    /// where a link has a system with a device.
    /// </summary>
    public void RefreshLinks()
    {
      Devices = new ObservableCollection<SystemToDeviceLink>(this.ProjectService.SystemToDeviceLinks);
      foreach (SystemToDeviceLink systemToDeviceLink in Devices)
      {
        systemToDeviceLink.PropertyChanged -= new PropertyChangedEventHandler(this.SystemToDeviceLinkPropertyChanged);
        systemToDeviceLink.PropertyChanged += new PropertyChangedEventHandler(this.SystemToDeviceLinkPropertyChanged);
        if(systemToDeviceLink.LinkedSystem != null && systemToDeviceLink.LinkedSystem.SystemDevice != null)
        {
          systemToDeviceLink.ConnectionState = systemToDeviceLink.LinkedSystem.SystemDevice.SystemConnectionState;
        }
      }
    }

    /// <summary>
    /// Builds two lists by bus type: enumValues maps an index back to an enum value, and
    /// SupportedBaudRates holds the display strings. Other bus types get empty lists.
    /// </summary>
    private void UpdateSupportedBaudRates()
    {
      switch (this.ProjectService.BusType)
      {
        case BusType.CAN_BUS: this.enumValues = Enum.GetValues(typeof(CanBusBaudrate)); break;
        case BusType.MODBUS_RTU: this.enumValues = Enum.GetValues(typeof(ModbusRtuBaudrate)); break;
        default: this.enumValues = Array.Empty<Enum>(); break;
      }

      switch (this.ProjectService.BusType)
      {
        // Baud_800K is left out of the CAN display list, while enumValues keeps every
        // CanBusBaudrate value.
        case BusType.CAN_BUS: this.SupportedBaudRates = Enum.GetValues(typeof(CanBusBaudrate)).OfType<CanBusBaudrate>().Where(x => x != CanBusBaudrate.Baud_800K).Select(x => x.GetAsString()).ToList();
          break;
        case BusType.MODBUS_RTU: this.SupportedBaudRates = Enum.GetValues(typeof(ModbusRtuBaudrate)).OfType<ModbusRtuBaudrate>().Select(x => x.GetAsString()).ToList();
          break;
        default: this.SupportedBaudRates = new List<string>();
          break;
      }
    }

    /// <summary>
    /// Keeps bindings in step with the project service. For a bus type change the order matters.
    /// SelectedBaudrate is raised under the guard, so it reads 0 and writes are ignored. Then the
    /// lists are rebuilt and SupportedBaudRates is raised, and any write-back from the selector is
    /// still ignored. Once the guard is cleared, SelectedBaudrate is raised again to show the real
    /// index.
    /// </summary>
    private void ProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "BusType")
      {
        this.updatingSupportedBaudRates = true;
        this.RaisePropertyChanged("SelectedBaudrate");
        this.UpdateSupportedBaudRates();
        this.RaisePropertyChanged("SupportedBaudRates");
        // The settings group is hidden only for UNKNOWN; in design mode its getter returns true
        // regardless.
        this.IsCanBusGroupBoxVisible = this.ProjectService.BusType != BusType.UNKNOWN;
        this.updatingSupportedBaudRates = false;
        this.RaisePropertyChanged("SelectedBusType");
        this.RaisePropertyChanged("SelectedBaudrate");

        this.RaisePropertyChanged("IsModbusRtuSelected");
        this.RaisePropertyChanged("IsBaudRateRequired");
        this.RaisePropertyChanged("BusIdString");
      }
      else if (e.PropertyName == "CanBusBaudrate" || e.PropertyName == "ModbusRtuBaudrate")
      {
        this.RaisePropertyChanged("SelectedBaudrate");
      }
      else if (e.PropertyName == "ModbusRtuParity")
      {
        this.RaisePropertyChanged("ModbusRtuParity");
      }
      else if (e.PropertyName == "Project")
      {
        // A newly loaded project brings its own stored bus settings, which are applied through the
        // same setters the view uses.
        this.RestoreProjectBusSettings();
      }
    }

    /// <summary>
    /// Rescans adapters with scanningAdapters set, so reads and writes of AdapterEntry during the
    /// scan do not reselect an adapter. The flag is cleared straight after ScanAdapters returns.
    /// Then the service's current adapter is selected again; any exception from that step is
    /// dropped and the button state is still refreshed.
    /// </summary>
    private void OnScanBusCommand()
    {
      this.scanningAdapters = true;
      this.CommService.ScanAdapters();
      this.scanningAdapters = false;

      try
      {
        this.CommService.SelectAdapter(this.CommService.Adapter);
        this.AdapterEntry = this.CommService.Adapter;
      }
      catch { }

      this.RaisePropertyChanged("IsConnectButtonEnabled");
    }

    private bool CanScanBusCommand()
    {
      return this.busSettingsEditabilityContext.CheckScanAdaptersEditability();
    }

    /// <summary>
    /// Toggles a device scan on a background task, with the application marked busy until the task
    /// ends. Nothing happens when no adapter is connected. Otherwise a running scan is stopped. If
    /// none is running, every project system's device is disconnected and its complex module
    /// entries are made non-editable before the scan starts.
    /// </summary>
    private void OnScanDevicesCommand()
    {
      MessengerInstance.Send(true, "ApplicationBusy");

      Task.Factory.StartNew(() =>
      {
        try
        {
          if (this.CommService.IsAdapterConnected)
          {
            if (!this.CommService.Scanning)
            {          
              this.ProjectService.Project.Systems.AsEnumerable().ToList().ForEach(s =>
              {
                s.SystemDevice.DisconnectSync();
                s.GetAllItems().OfType<ComplexModuleEntry>().ToList().ForEach(i => i.IsEditable = false);
              });
              this.CommService.ScanBusDevicesStart();
            }
            else
            {
              this.CommService.ScanBusDevicesStop();
            }
          }
        }
        catch (Exception ex)
        {
          // The task runs off the UI thread, so the message box is shown through the dispatcher. A
          // missing project also ends here as an exception.
          Application.Current?.Dispatcher.Invoke(() => MessageBox.Show(ex.Message));
        }
        finally
        {
          // In finally, so the busy state is cleared whether the scan call succeeds or throws.
          MessengerInstance.Send(false, "ApplicationBusy");
        }
      });
    }

    /// <summary>
    /// Toggles the adapter connection. When a connect attempt leaves the adapter unconnected, the
    /// adapter list is scanned again. Both button properties are raised either way.
    /// </summary>
    private void OnConnectCommand()
    {
      if (this.CommService.IsAdapterConnected)
      {
        this.CommService.DisconnectAdapter();
      }
      else
      {
        this.CommService.ConnectSelectedAdapter();
        // refresh after fail
        if (!this.CommService.IsAdapterConnected)
          this.CommService.ScanAdapters();
      }
      this.RaisePropertyChanged("ConnectButtonText");
      this.RaisePropertyChanged("IsConnectButtonEnabled");
    }

    /// <summary>
    /// Any change in the scanned device list rebuilds the links, so new devices and their
    /// connection states appear.
    /// </summary>
    private void OnScannedDeviceChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      this.RefreshLinks();
    }

    private void OnScanningProgress(object sender, ProgressChangedEventArgs e)
    {
      this.ScanProgress = e.ProgressPercentage;
      this.RaisePropertyChanged("ScanProgress");
    }

    /// <summary>
    /// Rebuilds ProfinetDevices from the adapter's device vector, wrapping each Nlc device.
    /// Selection is kept by MAC address because the wrappers are new objects. If the old MAC is
    /// gone, First throws and the selection is cleared. The current adapter must be a
    /// BusAdapterProfinet; otherwise the as-cast yields null and reading ProfinetDevices throws.
    /// </summary>
    private void UpdateProfinetDevices()
    {
      string oldMac = null;
      if (this.selectedProfinetDevice != null)
      {
        oldMac = this.selectedProfinetDevice.MacAddress;
      }

      ProfinetDeviceVector pdv = (this.CommService.Adapter as BusAdapterProfinet).ProfinetDevices;
      ObservableCollection < ProfinetDevice > newProfinetDevices = new ObservableCollection<ProfinetDevice>();

      foreach (Nlc.ProfinetDevice pd in pdv)
      {
        newProfinetDevices.Add(new ProfinetDevice(pd));
      }
      this.ProfinetDevices = newProfinetDevices;

      if (oldMac != null)
      {
        try
        {
          this.SelectedProfinetDevice = this.ProfinetDevices.ToList().First(x => x.MacAddress == oldMac);
        }
        catch
        {
          this.SelectedProfinetDevice = null;
        }
      }
    }

    private void OnScanFinished()
    {
      // The "no devices" marker is set from the Devices count when a scan finishes; OnScanStarted
      // and adapter connection changes hide it again.
      this.IsNoDevisesFound = this.Devices.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
      // Profinet devices are read only when the comm service's bus type is PROFINET, so
      // UpdateProfinetDevices gets a Profinet adapter.
      if (this.CommService.SelectedBusType == BusType.PROFINET)
      {
        this.UpdateProfinetDevices();
      }
    }

    private void OnScanStarted()
    {
      this.IsNoDevisesFound = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// After a factory reset the adapter rescans, and the list is rebuilt so the device's new
    /// values and the MAC-based selection are refreshed.
    /// </summary>
    private void OnProfinetResetToFactory()
    {
      if (this.selectedProfinetDevice != null)
      {
        (this.CommService.Adapter as BusAdapterProfinet).ResetProfinetDevice(this.selectedProfinetDevice.NlcProfinetDevice);
        (this.CommService.Adapter as BusAdapterProfinet).ScanProfinetDevices();
       
        this.UpdateProfinetDevices();
      }
    }

    private void OnProfinetDeviceBlink()
    {
      if (this.selectedProfinetDevice != null)
      {
        (this.CommService.Adapter as BusAdapterProfinet).BlinkProfinetDevice(this.selectedProfinetDevice.NlcProfinetDevice);
      }
    }

    /// <summary>
    /// Writes the edited name and addresses onto the selected device's Nlc object, then has the
    /// adapter apply them, permanently if ProfinetDeviceSavePermanent is set. The adapter then
    /// rescans and the list is rebuilt. Parsing happens inside the try, so an invalid address or a
    /// failing adapter call puts the four old values back on the object and shows the message.
    /// </summary>
    private void OnProfinetDeviceSaveProperties()
    {
      if (this.selectedProfinetDevice != null)
      {
        // pd is the same object that SetupProfinetDevice receives through NlcProfinetDevice, so
        // the values written to pd are the ones sent.
        Nlc.ProfinetDevice pd = this.selectedProfinetDevice.NlcProfinetDevice;
        var oldName = pd.deviceName;
        var oldIp = pd.ipAddress;
        var oldMask = pd.netMask;
        var oldGateway = pd.defaultGateway;
        try
        {
          pd.deviceName = this.ProfinetDeviceName;
          pd.ipAddress = BusAddressConverter.IpStringToUint(this.ProfinetDeviceIpAddress);
          pd.netMask = BusAddressConverter.IpStringToUint(this.ProfinetDeviceNetworkMask);
          pd.defaultGateway = BusAddressConverter.IpStringToUint(this.ProfinetDeviceGateway);

          (this.CommService.Adapter as BusAdapterProfinet).SetupProfinetDevice(this.selectedProfinetDevice.NlcProfinetDevice, this.ProfinetDeviceSavePermanent);
          (this.CommService.Adapter as BusAdapterProfinet).ScanProfinetDevices();

          this.UpdateProfinetDevices();
        }
        catch (Exception ex)
        {
          pd.deviceName = oldName;
          pd.ipAddress = oldIp;
          pd.netMask = oldMask;
          pd.defaultGateway = oldGateway;
          MessageBox.Show(ex.Message);
        }
      }
    }
    
    /// <summary>
    /// Passes comm service changes on under this class's property names. A connection change also
    /// hides the "no devices" marker and raises the Profinet box, whose visibility depends on the
    /// connection.
    /// </summary>
    private void CommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Scanning":
          this.RaisePropertyChanged("Scanning");
          break;
        case "Adapter":
          this.RaisePropertyChanged("AdapterEntry");
          break;
        case "IsAdapterConnected":
          this.RaisePropertyChanged("ConnectButtonText");
          this.RaisePropertyChanged("IsProfineDevicesBoxVisible");
          this.IsNoDevisesFound = System.Windows.Visibility.Hidden;
          break;
      }
    }

    private bool CanScanDevicesCommand()
    {
      return this.busSettingsEditabilityContext.CheckScanDevicesEditability();
    }

    /// <summary>
    /// Only a SystemToDeviceLink with a linked system is handled. When that system's device is
    /// already connected, an ErrorMessage with Clear set is sent first. The project service then
    /// handles the connect.
    /// </summary>
    private void OnSystemBusConnectCommand(object sender)
    {
      if ((sender as SystemToDeviceLink)?.LinkedSystem is { } system)
      {
        if (system.SystemDevice.IsConnectedAny)
        {
          WeakReferenceMessenger.Default.Send(new ErrorMessage() { Clear = true });
        }

        this.ProjectService.ConnectSystem(system);
      }
    }

    /// <summary>
    /// Applies the project's stored communication settings through this class's own setters, so the
    /// same checks and notifications run as for user input. A project with an empty settings list
    /// falls back to CAN bus. With no project or no settings, nothing changes.
    /// </summary>
    private void RestoreProjectBusSettings()
    {
      if (ProjectService.Project != null && ProjectService.Project?.CommunicationsSettings != null)
      {
        if (ProjectService.Project.CommunicationsSettings.Properties.Count > 0)
        {
          this.SelectedBusType = ProjectService.Project.CommunicationsSettings[Resources.ProjectService_UpdateProjectCanBusSettings_Bus_type];
          // The adapter is found by its stored name; when none matches, FirstOrDefault gives null,
          // and null is what the setter passes to SelectAdapter.
          this.AdapterEntry = AdapterEntries.FirstOrDefault(a => a.Name == ProjectService.Project.CommunicationsSettings[Resources.ProjectService_UpdateProjectCanBusSettings_Adapter_name]);
          // For CAN, the stored baud-rate name is parsed into the enum, using the resource default
          // when the entry is null, and its integer value is passed to the SelectedBaudrate setter
          // as an index into enumValues.
          if (this.ProjectService.BusType == BusType.CAN_BUS)
            this.SelectedBaudrate = (int)Enum.Parse(typeof(CanBusBaudrate), ProjectService.Project.CommunicationsSettings[Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate] ?? Resources.ProjectBusSettingsViewModel_RestoreProjectBusSettings_Baudrate_1M);
          this.ModbusRtuParity = ProjectService.Project.CommunicationsSettings[Resources.ModbusRtuSettingsModuleEntry_CreateDefaultDataEntries_Parity];
        }
        else
        {
          this.SelectedBusType = BusType.CAN_BUS.AsString();
        }
      }
    }
  }
}
