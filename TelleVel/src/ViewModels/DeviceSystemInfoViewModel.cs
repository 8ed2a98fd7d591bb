/*
 * Turns the state of the project, communication and UI-control services, plus the current system
 * and its device, into read-only strings and status values for a device information display. The
 * constructor subscribes to those services. The handlers keep the current system and its device
 * subscribed and turn each source change into PropertyChanged notifications for the dependent
 * properties, with adapter, interface and system changes all cascading into the device group.
 * Device-related getters read the cached current system, which is set only once the project
 * service reports a CurrentSystem change, and they return empty or neutral values whenever that
 * system's device is not connected.
 */
using GalaSoft.MvvmLight;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.Utils.ChmParser;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using DorlaDor;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace TelleVel.ViewModels
{
  public class DeviceSystemInfoViewModel : ViewModelBase
  {

    #region Fields
    /// <summary>
    /// Key/value pairs read once by the chm parser; ControllerErrorDescription looks up the entry
    /// whose key equals the formatted error code string.
    /// </summary>
    private readonly ReadOnlyCollection<KeyValuePair> errorCodesDescriptionList;

    private readonly IProjectService projectService;
    private readonly ICommService commService;
    private readonly UIControlService userInterfaceControlService;

    /// <summary>
    /// Cached on each CurrentSystem change so the old instance can be unsubscribed; the device
    /// field serves only the same unsubscribing, while the getters read currentSystem.SystemDevice
    /// afresh.
    /// </summary>
    private ZenneTraSystem currentSystem = null;
    private ISystemDevice currentSystemDevice = null;
    #endregion

    #region c'tor
    public DeviceSystemInfoViewModel()
    {
      ViewModelLocator vml = new ViewModelLocator();

      projectService = vml.GlobalProjectService;
      projectService.PropertyChanged += OnProjectServicePropertyChanged;

      commService = vml.GlobalCommService;
      commService.PropertyChanged += OnCommServicePropertyChanged;
      commService.SystemDeviceIsConnectedAnyUpdated += OnSystemDeviceIsConnectedAnyChanged;

      userInterfaceControlService = vml.UIControlService;
      userInterfaceControlService.PropertyChanged += OnUIControlServicePropertyChanged;

      // Get the error codes description from chm file.
      IChmListParser parser = new ChmListParser
      {
        Index = 24639
      };

      // Assigned only here, so the error descriptions stay as parsed at construction.
      errorCodesDescriptionList = parser.Values;
    }
    #endregion

    #region Properties

    //
    // Provide the above device information.
    // Used to render the UI.
    //
    public string AdapterName
    {
      get
      {
        if (commService.IsAdapterConnected)
        {
          return commService.Adapter.Name;
        }
        return string.Empty;
      }
    }

    public string InterfaceName
    {
      get
      {
        BusType busType = commService.SelectedBusType;
        // The enum's default (zero) value is treated as no bus selected and shown as an empty
        // string.
        return busType == default(BusType) ?
          string.Empty :
          busType.AsString();
      }
    }

    public string SystemName
    {
      get
      {
        // Reads the service directly rather than the cached field, so the name is available before
        // any CurrentSystem notification has been handled.
        ZenneTraSystem system = projectService.CurrentSystem;
        if (system != null)
        {
          return system.Name;
        }
        return string.Empty;
      }
    }

    public string DeviceName
    {
      get => GetDeviceName(true);
    }

    public enum PatternMatch : int
    {
      PatternNotApplicable,
      PatternMismatch,
      PatternMatching
    }

    public PatternMatch DeviceNameMatch
    {
      get
      {
        // PatternNotApplicable is kept when no device is connected (empty name) or when the
        // system's filter is blank after trimming. Otherwise a case-sensitive substring test
        // decides: the name "AB12-C" matches the filter "AB12" but mismatches "ab12".
        PatternMatch match = PatternMatch.PatternNotApplicable;

        string deviceName = GetDeviceName(false);
        if (!string.IsNullOrEmpty(deviceName))
        {
          // A non-empty name means IsCurrentSystemDeviceConnected was true, so currentSystem is
          // non-null here.
          string deviceNamePattern = currentSystem.CompatibleDevicesFilter.Trim();
          if (!string.IsNullOrEmpty(deviceNamePattern))
          {
            match = deviceName.Contains(deviceNamePattern)
              ? PatternMatch.PatternMatching
              : PatternMatch.PatternMismatch;
          }
        }

        return match;
      }
    }

    public string FirmwareBuildId
    {
      get => GetFirmwareBuildId();
    }

    public PatternMatch FirmwareBuildIdMatch
    {
      get
      {
        // Same rules as DeviceNameMatch, applied to the firmware build id and the system's
        // firmware filter.
        PatternMatch match = PatternMatch.PatternNotApplicable;

        string firmwareBuildId = GetFirmwareBuildId();
        if (!string.IsNullOrEmpty( firmwareBuildId))
        {
          string firmwareBuildIdPattern = currentSystem.CompatibleFirmwaresFilter.Trim();
          if (!string.IsNullOrEmpty( firmwareBuildIdPattern))
          {
            match = firmwareBuildId.Contains(firmwareBuildIdPattern)
              ? PatternMatch.PatternMatching
              : PatternMatch.PatternMismatch;
          }
        }

        return match;
      }
    }

    public enum ErrorSeverity : int
    {
      Success, Warning, Error
    }

    public ErrorSeverity DeviceErrorStatus
    {
      get
      {
        if (IsCurrentSystemDeviceConnected())
        {
          ISystemDevice sysDevice = currentSystem.SystemDevice;
          if (sysDevice != null)
          {
            // Limit error severity reporting to error/warning reported by statusword.
            const ushort cStatusMask = 136; // 8 Error present; 128 warning present.
            // Only bits 8 and 128 survive the mask, and Error is checked first. A status word of
            // 136 therefore reports Error, 128 alone reports Warning, and 0 or any other bits give
            // Success.
            ushort ctrlstatus = (ushort)(sysDevice.StatusWord & cStatusMask);

            if ((ctrlstatus & 8) != 0)
              return ErrorSeverity.Error;

            if ((ctrlstatus & 128) != 0)
              return ErrorSeverity.Warning;
          }
        }

        return ErrorSeverity.Success;
      }
    }

    public string ControllerErrorDescription
    {
      get
      {
        if (IsCurrentSystemDeviceConnected())
        {
          ISystemDevice sysDevice = currentSystem.SystemDevice;

          ushort deviceErrorCode = sysDevice.ActualErrorCode;

          // Both a non-zero error code and an error or warning bit are required; a leftover code
          // with a clear status word shows the no-error text.
          if ((deviceErrorCode != 0) && (DeviceErrorStatus != ErrorSeverity.Success))
          {
            var errorCodeStr = string.Format(Resources.DeviceSystemInfoViewModel_ControllerErrorDescription__0_X4_, deviceErrorCode);

            // The formatted code string doubles as the lookup key. If no list entry has that key,
            // FirstOrDefault yields null and the description part of the message is formatted as
            // empty.
            return string.Format(Resources.DeviceSystemInfoViewModel_ControllerErrorDescription__0x_0____1_,
              errorCodeStr,
              errorCodesDescriptionList
                .Where(x => x.Key == errorCodeStr)
                .Select(x => x.Value)
                .FirstOrDefault());
          }

          return Resources.DeviceSystemInfoViewModel_ControllerErrorDescription_No_Error;
        }

        // Empty rather than the no-error text when no device is connected.
        return string.Empty;
      }
    }

    public string NanoJStatusText
    {
      get
      {
        // -1 is used when no device is connected and, like any status other than 0, 1 or 4, falls
        // through to an empty string.
        int nanoJStatus = IsCurrentSystemDeviceConnected() ?
          currentSystem.SystemDevice.NanoJStatus : -1;

        switch (nanoJStatus)
        {
          case 0:
            return Resources.DeviceSystemInfoViewModel_NanoJStatusText_OFF;

          case 1:
            return Resources.DeviceSystemInfoViewModel_NanoJStatusText_RUN;

          case 4:
            return Resources.DeviceSystemInfoViewModel_NanoJStatusText_Error;
        }

        return string.Empty;
      }
    }

    public bool IsConfigMode
    {
      // Configuration mode requires commissioning mode to be off and the user level to equal the
      // UserRoles default (zero) value.
      get =>
        !userInterfaceControlService.IsCommisioningMode &&
          (userInterfaceControlService.CurrentUserLevel == default(UserRoles));
    }

    public string ConfigMode
    {
      get => IsConfigMode ?
        Resources.DeviceSystemInfoViewModel_ConfigMode_Active :
        Resources.DeviceSystemInfoViewModel_ConfigMode_Inactive;
    }
    #endregion

    #region Privates
    private bool IsCurrentSystemDeviceConnected()
    {
      // A null system, a null device or a disconnected device all yield false.
      return (currentSystem?.SystemDevice?.IsConnectedAny).GetValueOrDefault();
    }

    /// <summary>
    /// With displayName true, the name is formatted together with the device's bus id; with false,
    /// the bare name is returned for filter matching.
    /// </summary>
    private string GetDeviceName(bool displayName)
    {
      if (IsCurrentSystemDeviceConnected())
      {
        ISystemDevice systemDevice = currentSystem.SystemDevice;
        return displayName ?
          string.Format(Resources.DeviceSystemInfoViewModel_GetDeviceName__0___ID___1__, systemDevice.DeviceName, systemDevice.Id.BusId) :
          systemDevice.DeviceName;
      }

      return string.Empty;
    }

    private string GetFirmwareBuildId()
    {
      if (IsCurrentSystemDeviceConnected())
      {
        ISystemDevice systemDevice = currentSystem.SystemDevice;
        return systemDevice.FirmwareBuildId;
      }

      return string.Empty;
    }

    /// <summary>
    /// Both properties are raised together because ControllerErrorDescription reads
    /// DeviceErrorStatus.
    /// </summary>
    private void DeviceErrorStatusChanged()
    {
      RaisePropertyChanged("DeviceErrorStatus");
      RaisePropertyChanged("ControllerErrorDescription");
    }

    /// <summary>
    /// Covers everything derived from the current device; it is called from every source that can
    /// change which device is read or whether it counts as connected.
    /// </summary>
    private void DeviceChanged()
    {
      RaisePropertyChanged("DeviceName");
      RaisePropertyChanged("DeviceNameMatch");
      RaisePropertyChanged("FirmwareBuildId");
      RaisePropertyChanged("FirmwareBuildIdMatch");
      DeviceErrorStatusChanged();
      RaisePropertyChanged("NanoJStatusText");
    }

    private void SystemChanged()
    {
      RaisePropertyChanged("SystemName");
      DeviceChanged();
    }

    private void AdapterChanged()
    {
      RaisePropertyChanged("AdapterName");
      DeviceChanged();
    }

    private void InterfaceChanged()
    {
      RaisePropertyChanged("InterfaceName");
      DeviceChanged();
    }
    #endregion

    #region eventHandlers
    /// <summary>
    /// On CurrentSystem, the old system and device are unsubscribed before the fields are replaced,
    /// so a previous instance no longer raises into this view model. The new pair is then
    /// subscribed and every system and device property is re-raised. Project, error code and NanoJ
    /// status changes re-raise only the affected properties.
    /// </summary>
    private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var propertyName = e.PropertyName;
      if (propertyName == "CurrentSystem")
      {
        if (currentSystemDevice != null)
        {
          currentSystemDevice.PropertyChanged -= OnCurrentSystemDevicePropertyChanged;
        }
        if (currentSystem != null)
        {
          currentSystem.PropertyChanged -= OnCurrentSystemPropertyChanged;
        }

        currentSystem = projectService.CurrentSystem;
        currentSystemDevice = currentSystem?.SystemDevice;

        if (currentSystem != null)
        {
          currentSystem.PropertyChanged += OnCurrentSystemPropertyChanged;
        }
        if (currentSystemDevice != null)
        {
          currentSystemDevice.PropertyChanged += OnCurrentSystemDevicePropertyChanged;
        }

        SystemChanged();
        return;
      }
      if (propertyName == "Project")
      {
        SystemChanged();
        return;
      }
      if (propertyName == "CurrentSystemErrorCode")
      {
        DeviceErrorStatusChanged();
        return;
      }
      if (propertyName == "CurrentSystemNanoJStatus")
      {
        RaisePropertyChanged(nameof(NanoJStatusText));
        return;
      }
    }

    /// <summary>
    /// A Name change refreshes SystemName; a filter change re-evaluates only its own match
    /// property, since the device data itself is unchanged.
    /// </summary>
    private void OnCurrentSystemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var propertyName = e.PropertyName;
      if (propertyName == nameof(ZenneTraSystem.Name))
      {
        RaisePropertyChanged(nameof(SystemName));
        return;
      }
      if (propertyName == "CompatibleDevicesFilter")
      {
        RaisePropertyChanged(nameof(DeviceNameMatch));
        return;
      }
      if (propertyName == "CompatibleFirmwaresFilter")
      {
        RaisePropertyChanged(nameof(FirmwareBuildIdMatch));
        return;
      }
    }

    /// <summary>
    /// ConnectionState refreshes the whole device group because every device getter depends on the
    /// connection; StatusWord drives both error properties.
    /// </summary>
    private void OnCurrentSystemDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = e.PropertyName;
      if (propertyName == nameof(ISystemDevice.ConnectionState))
      {
        DeviceChanged();
        return;
      }
      if (propertyName == nameof(ISystemDevice.NanoJStatus))
      {
        RaisePropertyChanged(nameof(NanoJStatusText));
        return;
      }
      if (propertyName == nameof(ISystemDevice.StatusWord))
      {
        DeviceErrorStatusChanged();
        return;
      }
    }

    /// <summary>
    /// Adapter connection or identity changes and bus type changes each cascade into DeviceChanged
    /// besides refreshing their own name property.
    /// </summary>
    private void OnCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = e.PropertyName;
      if (propertyName == "IsAdapterConnected" || propertyName == "Adapter")
      {
        AdapterChanged();
        return;
      }
      if (propertyName == "SelectedBusType")
      {
        InterfaceChanged();
        return;
      }
    }

    /// <summary>
    /// The bool argument is ignored; the getters re-read the connection state themselves.
    /// </summary>
    private void OnSystemDeviceIsConnectedAnyChanged(object sender, bool isConnectedAny)
    {
      DeviceChanged();
    }

    /// <summary>
    /// Both config properties derive from the same two service values, so a change to either raises
    /// both.
    /// </summary>
    private void OnUIControlServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      string propertyName = e.PropertyName;
      if (propertyName == nameof(UIControlService.IsCommisioningMode)
        || propertyName == nameof(UIControlService.CurrentUserLevel))
      {
        RaisePropertyChanged(nameof(ConfigMode));
        RaisePropertyChanged(nameof(IsConfigMode));
      }
    }

    #endregion

  }
}
