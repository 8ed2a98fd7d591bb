/*
 * Serves as the base view model for a widget bound to one project data structure. It exposes the
 * structure's properties collection, error and warning flags, and a window caption, and takes its
 * dialog, project, oscilloscope and UI control services from a locator. Change events from the
 * structure and the UI control service become its own notifications, and Detach removes both
 * handlers. Grid edits arrive through CurrentCellChanged, which writes the matching field onto the
 * structure and marks the project changed. RefreshProjectProperties works the other way, copying
 * structure fields into the grid rows.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.Base;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Dialogs;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;

namespace TelleVel.ViewModels.Widgets {
  public class ActualBaseViewModel : BaseErrorWarningReporterViewModel {
    private string windowCaption;
    /// <summary>
    /// Shared with subclasses. The handler attached to it in the constructor must be removed
    /// through Detach.
    /// </summary>
    protected readonly ZenneTraProjectDataStructure StructureModule;
    private ViewModelLocator viewModelLocator = new ViewModelLocator();

    public ActualBaseViewModel(ZenneTraProjectDataStructure zennetraModule) {
      StructureModule = zennetraModule;

      StructureModule.PropertyChanged += StructureModulePropertyChanged;

      DialogMessageService = viewModelLocator.GlobalDialogMessage;
      ModelessDialogService = viewModelLocator.ModelessDialogService;
      ProjectService = viewModelLocator.GlobalProjectService;
      OscilloscopeService = viewModelLocator.OscilloscopeService;
      DialogService = viewModelLocator.GlobalDialogService;

      UIControlService = viewModelLocator.UIControlService;
      // Paired with the removal in Detach, so a detached widget stops reacting to
      // commissioning-mode changes.
      UIControlService.PropertyChanged += OnUiControlServicePropertyChanged;
    }

    public override void Detach() {
      UIControlService.PropertyChanged -= OnUiControlServicePropertyChanged;
      StructureModule.PropertyChanged -= StructureModulePropertyChanged;
      base.Detach();
    }
    public RelayCommand<object> CurrentCellChanged => new RelayCommand<object>(OnCurrentCellChanged);

    public string WindowCaption {
      get => windowCaption;
      set {
        windowCaption = value;
        RaisePropertyChanged("WindowCaption");
      }
    }

    /// <summary>
    /// Both flags are delegated to the structure. StructureModulePropertyChanged forwards its
    /// changes as this view model's notifications.
    /// </summary>
    public override bool HasErrors => StructureModule.HasErrors;
    public override bool HasWarnings => StructureModule.HasWarnings;
    protected UIControlService UIControlService { get; set; }
    public bool IsEnabledDragAndDrop => IsEnabledDragAndDropMethod();
    public ObservableCollection<KeyValuePair> Properties => StructureModule.Properties;

    /// <summary>
    /// Drag and drop is off in commissioning mode. OnUiControlServicePropertyChanged re-raises
    /// IsEnabledDragAndDrop when that mode changes.
    /// </summary>
    protected bool IsEnabledDragAndDropMethod() => !UIControlService.IsCommisioningMode;


    protected IModelessDialogService ModelessDialogService { get; set; }
    protected IDialogService DialogService { get; set; }
    protected IProjectService ProjectService { get; set; }
    protected IOscilloscopeService OscilloscopeService { get; set; }
    protected IDialogMessage DialogMessageService { get; set; }

    /// <summary>
    /// Rows are keyed by the enum descriptions, matching how OnCurrentCellChanged identifies them.
    /// CreationDate is not copied here.
    /// </summary>
    protected void RefreshProjectProperties() {
      UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.UniqueIdentifier), StructureModule.Name);
      UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Version), StructureModule.Version);
      UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), StructureModule.Description);
      WindowCaption = StructureModule.Name;
    }

    protected override System.Collections.Generic.IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => StructureModule.CollectTreeErrors();

    protected override System.Collections.Generic.IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => StructureModule.CollectTreeWarnings();

    private void StructureModulePropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == "HasErrors") {
        RaisePropertyChanged("HasErrors");
        // The tooltip text is re-raised together with its flag, so bound tooltips re-read it at
        // the same moment.
        RaisePropertyChanged("ErrorToolTipMessage");
      }
      else if (e.PropertyName == "HasWarnings") {
        RaisePropertyChanged("HasWarnings");
        RaisePropertyChanged("WarningToolTipMessage");
      } 
    }

    private void UpdatePropertyValueByKey(string key, string value) {
      // Looks for the first row with a matching key; a missing key appends a new row. For example,
      // if there is no Version row, one is added at the end holding the structure's Version.
      KeyValuePair keyValuePair = StructureModule.Properties.FirstOrDefault(i => i.Key == key);
      if (keyValuePair != null) {
        // The existing row object is updated in place rather than replaced.
        var index = StructureModule.Properties.IndexOf(keyValuePair);
        StructureModule.Properties[index].Value = value;
      }
      else StructureModule.Properties.Add(new KeyValuePair { Key = key, Value = value });
    }

    /// <summary>
    /// Senders that are not KeyValuePair are ignored and leave HasChanged untouched. Each key test
    /// is independent of the others.
    /// </summary>
    protected virtual void OnCurrentCellChanged(object sender) {
      if (sender is KeyValuePair keyValuePair) {
        if (EnumHelper.GetDescription(PropertiesType.UniqueIdentifier) == keyValuePair.Key) {
          StructureModule.Name = keyValuePair.Value;
          WindowCaption = StructureModule.Name; // To update Window Title
        }
        if (EnumHelper.GetDescription(PropertiesType.CreationDate) == keyValuePair.Key) {
          try {
            // Invariant culture makes the same text parse the same way regardless of the machine's
            // locale. On unparseable text the exception message is shown and CreationDate keeps
            // its old value.
            StructureModule.CreationDate = DateTime.Parse(keyValuePair.Value, CultureInfo.InvariantCulture);
          }
          catch (FormatException e) {
            MessageBoxHelper.Show(e.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
          }
        }
        if (EnumHelper.GetDescription(PropertiesType.Version) == keyValuePair.Key) {
          StructureModule.Version = keyValuePair.Value;
        }
        if (EnumHelper.GetDescription(PropertiesType.Description) == keyValuePair.Key) {
          StructureModule.Description = keyValuePair.Value;
        }

        // Set for every KeyValuePair edit, even when the key matched none of the four fields or
        // the date failed to parse.
        ProjectService.HasChanged = true;
        RaisePropertyChanged("Name");
      }
    }

    private void OnUiControlServicePropertyChanged(object sender, PropertyChangedEventArgs e) {
      switch (e.PropertyName) {
        // Only the commissioning-mode flag affects this class; other UI control properties are
        // ignored.
        case "IsCommisioningMode":
          RaisePropertyChanged("IsEnabledDragAndDrop");
          break;
      }
    }
  }
}
