/*
 * Presents the project's current system to a settings view: the connect/disconnect button's
 * caption and enabled state, the primary and secondary bus addresses, and labels that depend on
 * the project's bus type. It caches the project service's current system. When the service reports
 * a CurrentSystem change, it moves its device PropertyChanged handler from the old system to the
 * new one and re-raises every dependent property, so bindings re-read the computed getters.
 * Connection-state changes on the device and any change on the UI control service also re-raise
 * the affected properties. Setting the primary address goes through the project service, then asks
 * the project bus settings view model to refresh its system-to-device links.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Properties;
using TelleVel.ViewModels.Messages;
using TelleVel.ViewModels.Tabs;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using DorlaDor;

namespace TelleVel.ViewModels.BusSettings {
  public class SystemSettingsViewModel : ViewModelBase {
    private readonly ICommService commService;
    private readonly IProjectService projectService;
    private readonly ProjectBusSettingsViewModel projectBusSettingsViewModel;
    /// <summary>
    /// Cached copy of projectService.CurrentSystem. OnProjectPropertyChanged keeps it in step and
    /// moves the device subscription along with it.
    /// </summary>
    private ZenneTraSystem currentSystem;
    private ViewModelLocator viewModelLocator = new ViewModelLocator();

    private UIControlService UIControlService { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SystemSettingsViewModel"/> class.
    /// </summary>
    /// <param name="commService">The communication service.</param>
    /// <param name="projectService">The project service.</param>
    public SystemSettingsViewModel(ICommService commService, IProjectService projectService) {
      this.commService = commService;
      this.projectService = projectService;
      // This covers later CurrentSystem swaps only; the system present at construction is read and
      // subscribed directly below.
      projectService.PropertyChanged += this.OnProjectPropertyChanged;

      currentSystem = projectService.CurrentSystem;
      currentSystem.SystemDevice.PropertyChanged += OnSystemPropertyChanged;

      // ConnectDisconnectEnabled depends on AdapterConnected, so any UI control service change
      // re-raises it through SetEnableDisableControlsState.
      viewModelLocator.UIControlService.PropertyChanged += this.SetEnableDisableControlsState;

      UIControlService = viewModelLocator.UIControlService;

      this.projectBusSettingsViewModel = viewModelLocator.ProjectBusSettingsViewModel;

    }

    /// <summary>
    /// Gets a value indicating whether the Connect or Disconnect button is enabled.
    /// </summary>
    public bool ConnectDisconnectEnabled {
      // True only when all three hold: the adapter is connected, the device is not disconnecting,
      // and the system is not in firmware update. For example, with the adapter connected and the
      // state Connecting, the result is true, so the button stays clickable while connecting.
      get {
        return UIControlService.AdapterConnected
               && currentSystem.SystemDevice.SystemConnectionState != SystemConnectionState.Disconnecting
               && currentSystem.State != SystemState.FirmwareUpdate;
      }
    }
    /// <summary>
    /// Reads projectService.CurrentSystem rather than the cached field. With no system, or an
    /// unlisted state, it falls back to the Connect caption. Both connected states (bootloader and
    /// firmware) show Disconnect.
    /// </summary>
    public string ConnectionButonCaption {
      get {
        if (projectService.CurrentSystem != null) {
          switch (projectService.CurrentSystem.SystemDevice.SystemConnectionState) {
            case SystemConnectionState.Disconnected:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Connect;
            case SystemConnectionState.Connecting:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Connecting___;
            case SystemConnectionState.ConnectedToBootloader:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Disconnect;
            case SystemConnectionState.ConnectedToFirmware:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Disconnect;
            case SystemConnectionState.Disconnecting:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Disconnecting___;
            default:
              return Resources.SystemSettingsViewModel_ConnectionButonCaption_Connect;
          }
        }
        return Resources.SystemSettingsViewModel_ConnectionButonCaption_Connect;
      }

    }

    /// <summary>
    /// Gets a value indicating whether this instance is system connected.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is system connected; otherwise, <c>false</c>.
    /// </value>
    public bool IsSystemConnected => currentSystem?.SystemDevice.IsConnectedAny ?? false;

    /// <summary>
    /// Gets a value indicating whether this instance is change system enabled.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is change system enabled; otherwise, <c>false</c>.
    /// </value>
    public bool IsChangeSystemEnabled {
      // False when no project is loaded or the project is read-only. It is re-raised whenever the
      // UI control service changes.
      get { return projectService.Project != null && projectService.Project.State != ProjectState.ReadOnly; }
    }

    /// <summary>
    /// Gets or sets the device address.
    /// </summary>
    /// <value>
    /// The device address.
    /// </value>
    public string DeviceAddress {
      get {
        return currentSystem?.SystemDevice.Id.BusId;
      }
      set {
        // The project service performs the ID change first. Only after that are the bus settings
        // links refreshed, so they pick up the new address.
        projectService.ChangeSystemID(currentSystem, value);
        projectBusSettingsViewModel.RefreshSystemToDeviceLinks();
        RaisePropertyChanged("DeviceAddress");
      }
    }

    public string DeviceSecondaryAddress {
      get {
        return currentSystem?.SystemDevice.Id.SecondaryBusId;
      }
      set {
        // Writes directly onto the device Id without going through the project service.
        // IsValidDeviceSecondaryAddress is raised as well because it is derived from this value.
        currentSystem.SystemDevice.Id.SecondaryBusId = value;
        RaisePropertyChanged("DeviceSecondaryAddress");
        RaisePropertyChanged("IsValidDeviceSecondaryAddress");
      }
    }

    public bool IsValidDeviceSecondaryAddress {
      get {
        // The not-specified placeholder counts as valid, so an unset secondary address is not
        // flagged. Any other text is judged by the Id's own IsValidSecondaryBusId.
        if (currentSystem.SystemDevice.Id.SecondaryBusId == Resources.SystemDeviceBusId_BusId_not_specified) return true;
        return currentSystem.SystemDevice.Id.IsValidSecondaryBusId;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the secondary address can be edited.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the system uses a socket bus; otherwise, <c>false</c>.
    /// </value>
    public bool IsSecondaryAddressEnable => currentSystem?.SystemDevice.Id.BusType == BusType.PROFINET
                                            || currentSystem?.SystemDevice.Id.BusType == BusType.RESTFUL
                                            || currentSystem?.SystemDevice.Id.BusType == BusType.MODBUS_TCP;

    /// <summary>
    /// The label comes from the project's bus type, not the current system's Id. The three IP-based
    /// buses share the IP address label, and unlisted values fall back to the generic Linked
    /// Address label.
    /// </summary>
    public string DeviceAddressLabel {
      get {
        switch (projectService.BusType) {
          case BusType.CAN_BUS:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_Node_ID;
          case BusType.MODBUS_RTU:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_Port;
          case BusType.USB:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_Address;
          case BusType.PROFINET:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_IP_Address;
          case BusType.RESTFUL:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_IP_Address;
          case BusType.MODBUS_TCP:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_IP_Address;
          case BusType.UNKNOWN:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_UNKNOWN;
          default:
            return Resources.SystemSettingsViewModel_DeviceAddressLabel_Linked_Address;
        }
      }
    }


    /// <summary>
    /// Only PROFINET, RESTFUL and MODBUS_TCP get the MAC label. These are the same three bus types
    /// for which IsSecondaryAddressEnable is true; every other bus gets an empty label.
    /// </summary>
    public string DeviceSecondaryAddressLabel {
      get {
        switch (projectService.BusType) {
          case BusType.CAN_BUS:
            return string.Empty;
          case BusType.MODBUS_RTU:
            return string.Empty;
          case BusType.USB:
            return string.Empty;
          case BusType.PROFINET:
            return Resources.SystemSettingsViewModel_DeviceSecondaryAddressLabel_MAC;
          case BusType.RESTFUL:
            return Resources.SystemSettingsViewModel_DeviceSecondaryAddressLabel_MAC;
          case BusType.MODBUS_TCP:
            return Resources.SystemSettingsViewModel_DeviceSecondaryAddressLabel_MAC;
          case BusType.UNKNOWN:
            return string.Empty;
          default:
            return string.Empty;
        }
      }
    }

    public string SelectedBusType {
      get => projectService.BusType.AsString();
    }

    /// <summary>
    /// A new command is built on each read. Whatever the caption says, it runs the same handler.
    /// </summary>
    public RelayCommand<object> SystemConnectCommand => new RelayCommand<object>(OnSystemConnect);

    /// <summary>
    /// Called when the systems is connecting.
    /// </summary>
    /// <param name="sender">The sender.</param>
    private void OnSystemConnect(object sender) {
      // With no current system the command does nothing.
      if (currentSystem != null) {
        // If the device is connected in any mode, a Clear ErrorMessage is sent through the
        // weak-reference messenger first. The current system is then handed to ConnectSystem in
        // every case.
        if (currentSystem.SystemDevice.IsConnectedAny) {
          WeakReferenceMessenger.Default.Send(new ErrorMessage { Clear = true });
        }
        projectService.ConnectSystem(currentSystem);
      }
    }


    /// <summary>
    /// Called when the project property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == "CurrentSystem") {
        // Detaching from the old device keeps its connection-state changes from re-raising
        // properties that now describe a different system.
        if (currentSystem != null) currentSystem.SystemDevice.PropertyChanged -= OnSystemPropertyChanged;
        currentSystem = projectService.CurrentSystem;
        if (currentSystem != null) currentSystem.SystemDevice.PropertyChanged += OnSystemPropertyChanged;
        // Every property that reads currentSystem is re-raised, because all of them now see a
        // different system.
        RaisePropertyChanged("DeviceAddress");
        RaisePropertyChanged("SelectedBusType");
        RaisePropertyChanged("ConnectDisconnectEnabled");
        RaisePropertyChanged("ConnectionButonCaption");
        RaisePropertyChanged("IsSystemConnected");
        RaisePropertyChanged("IsSecondaryAddressEnable");
        RaisePropertyChanged("DeviceSecondaryAddress");
        RaisePropertyChanged("IsValidDeviceSecondaryAddress");
      }
    }

    /// <summary>
    /// Called when the system property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void OnSystemPropertyChanged(object sender, PropertyChangedEventArgs e) {
      switch (e.PropertyName) {
        // Only SystemConnectionState is handled; other device property names are ignored. The
        // address properties are re-raised together with the connection-related ones.
        case "SystemConnectionState":
          RaisePropertyChanged("ConnectDisconnectEnabled");
          RaisePropertyChanged("ConnectionButonCaption");
          RaisePropertyChanged("IsSystemConnected");
          RaisePropertyChanged("DeviceAddress");
          RaisePropertyChanged("DeviceSecondaryAddress");
          break;
      }
    }

    /// <summary>
    /// Attached in the constructor to the UI control service. It ignores the sender and property
    /// name, so any change re-raises both flags.
    /// </summary>
    public void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e) {

      RaisePropertyChanged("IsChangeSystemEnabled");
      RaisePropertyChanged("ConnectDisconnectEnabled");
    }

  }
}
