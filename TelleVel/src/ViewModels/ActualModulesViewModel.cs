/*
 * Presents one monitoring module as four observable column collections of group view models and
 * keeps the last-read values of its entries up to date from the current system's device. Each
 * column collection writes its column number into every group added to it, and RefreshGroups
 * rebuilds all four collections from the module. ReloadLastReadedValues fills commEntries and
 * dataEntryList together, in the same order, under commEntries.SyncRoot, and OnValuesUpdated
 * copies results from one to the other by index under the same lock. Groups move through the
 * clipboard as deep clones in a custom format, and messenger notifications remove, copy or reload
 * groups. Detach undoes the handler hookups and the device registration made by the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Data.CommUtils;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Properties;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using TelleVel.Views.Dialogs;

namespace TelleVel.ViewModels;

public class ActualModulesViewModel : ActualBaseViewModel
{
    /// <summary>
    /// Communication requests read from the device; position i here must match position i in
    /// dataEntryList, which OnValuesUpdated relies on.
    /// </summary>
    private readonly CommObjectEntryCollection commEntries;
    /// <summary>
    /// Entries that receive the values read by commEntries, kept in the same order as commEntries.
    /// </summary>
    private readonly ObservableCollection<IObjectDictionaryElement> dataEntryList = new();
    private readonly IDialogMessage dialogMessageService;
    /// <summary>
    /// The four collections are columns 0 to 3, mirroring Module.ActualValuesGroup0 to
    /// ActualValuesGroup3.
    /// </summary>
    private ObservableCollection<ActualGroupsViewModel> actualValuesGroup0 = new();
    private ObservableCollection<ActualGroupsViewModel> actualValuesGroup1 = new();
    private ObservableCollection<ActualGroupsViewModel> actualValuesGroup2 = new();
    private ObservableCollection<ActualGroupsViewModel> actualValuesGroup3 = new();
    private bool _isSelected;
    /// <summary>
    /// A new locator per view model, used here for the global dialog and project services.
    /// </summary>
    private readonly ViewModelLocator viewModelLocator = new();

    public ActualModulesViewModel(ZenneTraMonitoringModule module) : base(module)
    {
        dialogMessageService = viewModelLocator.GlobalDialogMessage;
        // The collection is named from a resource prefix followed by the module ID.
        commEntries =
            new CommObjectEntryCollection(Resources.ActualModulesViewModel_ActualModulesViewModel_Monitor +
                                          module.ID);

        commEntries.OnOperationCompleted += OnValuesUpdated;

        // The handlers are attached before RefreshGroups runs below, so every group view model
        // added during construction gets its column index written back to its group.
        ActualValuesGroup0.CollectionChanged += ActualValuesCollection0Changed;
        ActualValuesGroup1.CollectionChanged += ActualValuesCollection1Changed;
        ActualValuesGroup2.CollectionChanged += ActualValuesCollection2Changed;
        ActualValuesGroup3.CollectionChanged += ActualValuesCollection3Changed;

        ModelessDialogService.Register<ActualModulesViewModel, PropertiesDialogView>();
#pragma warning disable WPF0041,MVVMTK0038
        // Both handlers are registered for the same message type, so every such message reaches
        // both, and each one filters on the Notification text.
        MessengerInstance.Register<NotificationMessage<ActualGroupsViewModel>>(this, RemoveActualValuesGroupMessage);
        MessengerInstance.Register<NotificationMessage<ActualGroupsViewModel>>(this, CopyActualValuesGroupMessage);
        MessengerInstance.Register<NotificationMessage>(this, RefreshActualValuesListMessage);
#pragma warning restore WPF0041,MVVMTK0038

        // Goes through the setter, so the module receives the same value and PropertyChanged is
        // raised.
        IsSelected = module.IsSelected;

        RefreshGroups();
        // Does nothing when no project is loaded, so no comm entries are registered with a device
        // in that case.
        ReloadLastReadedValues();
        RefreshProjectProperties();
    }

    /// <summary>
    /// Undoes the constructor's hookups so that the module's collections and the device stop
    /// calling into this instance.
    /// </summary>
    public override void Detach()
    {
        ActualValuesGroup0.CollectionChanged -= ActualValuesCollection0Changed;
        ActualValuesGroup1.CollectionChanged -= ActualValuesCollection1Changed;
        ActualValuesGroup2.CollectionChanged -= ActualValuesCollection2Changed;
        ActualValuesGroup3.CollectionChanged -= ActualValuesCollection3Changed;

        commEntries.OnOperationCompleted -= OnValuesUpdated;

        // The collection is removed from every system's device, not just the current one, because
        // the current system may have changed since it was registered; the lock keeps
        // OnValuesUpdated from running at the same time.
        if (ProjectService.Project is not null)
            lock (commEntries.SyncRoot)
            {
                foreach (var system in ProjectService.Project.Systems)
                    system.SystemDevice?.RemoveCommObjectEntryCollection(commEntries);
            }

        ActualValuesGroup0.ToList().ForEach(x => x.Detach());
        ActualValuesGroup1.ToList().ForEach(x => x.Detach());
        ActualValuesGroup2.ToList().ForEach(x => x.Detach());
        ActualValuesGroup3.ToList().ForEach(x => x.Detach());

        ModelessDialogService.CloseModelessDialogs(this, DataObject);
        base.Detach();
    }

    public object DataObject => StructureModule;

    /// <summary>
    /// Each read builds a new RelayCommand, and CanExecute is evaluated through the delegate given
    /// here.
    /// </summary>
    public RelayCommand AddActualValuesGroupCommand =>
        new(OnAddActualValuesGroup, IsEnabledDragAndDropMethod);

    public RelayCommand PasteActualValuesGroupCommand =>
        new(OnPasteActualValuesGroup, CanPasteActualValuesGroup);

    public RelayCommand ExportActualValueModuleCommand =>
        new(OnExportActualValueModule, IsEnabledDragAndDropMethod);

    public RelayCommand ActualValueModuleClickCommand =>
        new(OnActualValueModuleClickCommand);

    public RelayCommand PropertiesActualValuesModulesCommand =>
        new(OnPropertiesActualValuesModules, IsEnabledDragAndDropMethod);

    public RelayCommand RemoveMonitoringModuleCommand =>
        new(OnRemoveMonitoringModule);

    /// <summary>
    /// Cast of the structure module passed to the base constructor, which is always a
    /// ZenneTraMonitoringModule.
    /// </summary>
    public ZenneTraMonitoringModule Module => (ZenneTraMonitoringModule)StructureModule;


    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            Module.IsSelected = value;
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<ActualGroupsViewModel> ActualValuesGroup0 => actualValuesGroup0;

    public ObservableCollection<ActualGroupsViewModel> ActualValuesGroup1 => actualValuesGroup1;

    public ObservableCollection<ActualGroupsViewModel> ActualValuesGroup2 => actualValuesGroup2;

    public ObservableCollection<ActualGroupsViewModel> ActualValuesGroup3 => actualValuesGroup3;

    public string Name => Module.Name;

    private void OnPropertiesActualValuesModules()
    {
        ModelessDialogService.Show(this, true, true, true);
    }

    private void OnRemoveMonitoringModule()
    {
        // Only after the user confirms is the module removed from its system and disposed.
        if (dialogMessageService.ShowQuestion(Resources.msgAreYouSure, Resources.msgDelete))
        {
            Module.GetZenneTraSystem().RemoveMonitoringModule(Module);
            Module.Dispose();
        }
    }

    /// <summary>
    /// Only added items are handled, so a group added to this collection gets ColumnIndex 0;
    /// removals and resets leave the group's ColumnIndex unchanged.
    /// </summary>
    private void ActualValuesCollection0Changed(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (var newItem in e.NewItems)
                if (newItem is ActualGroupsViewModel express)
                    express.Group.ColumnIndex = 0;
    }

    private void ActualValuesCollection1Changed(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (var newItem in e.NewItems)
                if (newItem is ActualGroupsViewModel express)
                    express.Group.ColumnIndex = 1;
    }

    private void ActualValuesCollection2Changed(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (var newItem in e.NewItems)
                if (newItem is ActualGroupsViewModel express)
                    express.Group.ColumnIndex = 2;
    }

    private void ActualValuesCollection3Changed(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (var newItem in e.NewItems)
                if (newItem is ActualGroupsViewModel express)
                    express.Group.ColumnIndex = 3;
    }

    /// <summary>
    /// A new group always starts in column 0, and RefreshGroups then rebuilds all four columns from
    /// the module so that the new group appears.
    /// </summary>
    private void OnAddActualValuesGroup()
    {
        Module.AddActualValuesGroup(new ZenneTraActualValuesGroup
            { Name = Resources.ActualModulesViewModel_OnAddActualValuesGroup_New_group, ColumnIndex = 0 });
        ProjectService.HasChanged = true;
        RefreshGroups();
    }

    private void RemoveActualValuesGroupMessage(NotificationMessage<ActualGroupsViewModel> message)
    {
        // NotificationMessage<T> derives from GenericMessage<T>, whose Content is the group view
        // model; the pattern skips a null payload.
        if (message.Notification == "RemoveActualValuesGroupMessage" &&
            ((GenericMessage<ActualGroupsViewModel>)message).Content is { } viewModel)
        {
            // The group is removed from the module and disposed before the columns are rebuilt, so
            // no view model keeps the disposed group.
            Module.RemoveActualValuesGroup(viewModel.Group);
            viewModel.Group.Dispose();
            ProjectService.HasChanged = true;
            RefreshGroups();
        }
    }

    private void CopyActualValuesGroupMessage(NotificationMessage<ActualGroupsViewModel> message)
    {
        if (message.Notification == "CopyActualValuesGroupMessage" &&
            ((GenericMessage<ActualGroupsViewModel>)message).Content is { } groupViewModel)
        {
            // GetFormat returns the same named format every time, so the copy, paste and can-paste
            // code all agree on the clipboard key.
            var format = DataFormats.GetFormat("ActualValuesGroup");
            // The deep clone means later edits to the live group do not change what was copied.
            DataStructure structure = groupViewModel.Group.CloneStructure(true);
            var dataObject = new DataObject(format.Name, structure);
            Clipboard.SetDataObject(dataObject);
        }
    }

    private void OnPasteActualValuesGroup()
    {
        var format = DataFormats.GetFormat("ActualValuesGroup");
        try
        {
            if (Clipboard.ContainsData(format.Name))
            {
                var data = Clipboard.GetDataObject();
                // The clipboard object is cloned again, so each paste adds a distinct group; wrong
                // or missing data gives null and nothing is added.
                var group = (data?.GetData(format.Name) as ZenneTraActualValuesGroup)?.CloneStructure(true) as ZenneTraActualValuesGroup;
                if (group != null)
                {
                    Module.AddActualValuesGroup(group);
                    // This call assumes the module's system has a device; it checks the pasted
                    // entries against that device's dictionary.
                    group.DataEntriesToODCheck(Module.GetZenneTraSystem().SystemDevice!.DeviceDictionary);
                    ProjectService.HasChanged = true;
                    // Every registered module view model, including this one, reloads its comm
                    // entries, so the pasted entries start being read.
                    MessengerInstance.Send(new NotificationMessage("RefreshActualValuesListMessage"));
                    RefreshGroups();
                }
            }
        }
        catch (System.Runtime.InteropServices.ExternalException ex)
        {
            Serilog.Log.Error(ex, "Error acessing clipboard");
        }
    }

    /// <summary>
    /// Returns true only when the clipboard holds a group in the custom format and drag and drop is
    /// enabled; a clipboard error gives false.
    /// </summary>
    private bool CanPasteActualValuesGroup()
    {
        var format = DataFormats.GetFormat("ActualValuesGroup");
        try
        {
            if (Clipboard.ContainsData(format.Name))
            {
                var data = Clipboard.GetDataObject();
                if (data?.GetData(format.Name) is ZenneTraActualValuesGroup) return IsEnabledDragAndDrop;
            }
        }
        catch (System.Runtime.InteropServices.ExternalException ex)
        {
            Serilog.Log.Error(ex, "Error acessing clipboard");
        }

        return false;
    }


    private void OnExportActualValueModule()
    {
        // The export folder under the startup path is created on first use and offered as the
        // dialog's initial folder.
        if (!Directory.Exists(Application.StartupPath + "\\ActualValuesModules"))
            Directory.CreateDirectory(Application.StartupPath + "\\ActualValuesModules");
        using var saveFileDialog = new SaveFileDialog();
        saveFileDialog.InitialDirectory = Application.StartupPath + "\\ActualValuesModules";
        saveFileDialog.Filter = Resources.ActualModulesViewModel_OnExportActualValueModule_Actual_values_modules___avm;
        saveFileDialog.FileName = string.Format(Resources.ActualModulesViewModel_OnExportActualValueModule__0__avm,
            Name);

        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
            // If the chosen name lacks the expected extension, the whole chosen path is passed
            // through the same format string used for the default name.
            if (Path.GetExtension(saveFileDialog.FileName) !=
                Resources.ActualModulesViewModel_OnExportActualValueModule__avm)
                saveFileDialog.FileName = string.Format(
                    Resources.ActualModulesViewModel_OnExportActualValueModule__0__avm,
                    saveFileDialog.FileName);
            viewModelLocator.GlobalProjectService.SaveMonitoringModuleToFile(saveFileDialog.FileName, Module);
        }
    }

    private void OnActualValueModuleClickCommand()
    {
        ModelessDialogService.Show(this, false);
    }

    /// <summary>
    /// Old view models are detached before each column is cleared, and each new one is added in
    /// module order. Adding an item fires the column handler, which writes that column's number
    /// back into its group.
    /// </summary>
    private void RefreshGroups()
    {
        actualValuesGroup0.ToList().ForEach(x => x.Detach());
        actualValuesGroup0.Clear();
        Module.ActualValuesGroup0.ToList().ForEach(x => actualValuesGroup0.Add(new ActualGroupsViewModel(x)));
        actualValuesGroup1.ToList().ForEach(x => x.Detach());
        actualValuesGroup1.Clear();
        Module.ActualValuesGroup1.ToList().ForEach(x => actualValuesGroup1.Add(new ActualGroupsViewModel(x)));
        actualValuesGroup2.ToList().ForEach(x => x.Detach());
        actualValuesGroup2.Clear();
        Module.ActualValuesGroup2.ToList().ForEach(x => actualValuesGroup2.Add(new ActualGroupsViewModel(x)));
        actualValuesGroup3.ToList().ForEach(x => x.Detach());
        actualValuesGroup3.Clear();
        Module.ActualValuesGroup3.ToList().ForEach(x => actualValuesGroup3.Add(new ActualGroupsViewModel(x)));
    }

    /// <summary>
    /// Rebuilds the read list under the lock, so OnValuesUpdated never sees the two lists at
    /// different lengths. If there is no current system, the registration is removed from every
    /// device and the lists are left as they were.
    /// </summary>
    private void ReloadLastReadedValues()
    {
        if (ProjectService.Project is null) return;
        lock (commEntries.SyncRoot)
        {
            foreach (var system in ProjectService.Project.Systems)
                system.SystemDevice?.RemoveCommObjectEntryCollection(commEntries);

            var zenneTraSystem = ProjectService.CurrentSystem;

            if (zenneTraSystem != null)
            {
                dataEntryList.Clear();
                commEntries.Clear();
                var dataEntriesList = new List<DataEntryBase>();

                foreach (var actualValuesGroup in Module.ActualValuesGroups)
                {
                    var modulesEntries = actualValuesGroup.ActualValuesModuleEntries.ToList();
                    // Only module entries whose AutoRefresh is false are collected; the cast
                    // throws if an entry is not a ModuleEntry.
                    modulesEntries.Where(x => !((ModuleEntry)x).AutoRefresh).ToList()
                        .ForEach(x => dataEntriesList.Add(((ModuleEntry)x).DataEntry));
                }

                // Only data entries that implement IObjectDictionaryElement are added to both
                // lists in the same step, which keeps the indexes aligned.
                foreach (var dataEntryBase in dataEntriesList)
                    if (dataEntryBase is IObjectDictionaryElement iODElement)
                    {
                        // An entry with its own hardware connectivity gets notifications enabled;
                        // otherwise it is linked to the module's connectivity.
                        if (dataEntryBase.GetRealHardwareConnectivity() != null)
                            dataEntryBase.EnableHardwareConnectivityNotification(true);
                        else
                            dataEntryBase.LinkToAnotherHardwareConnectivity(Module);

                        commEntries.AddNewFor(iODElement);
                        dataEntryList.Add(iODElement);
                    }

                // Registration happens only on the current system's device, after the collection
                // has been removed from all devices above, so it is never registered twice.
                zenneTraSystem.SystemDevice?.AddCommObjectEntryCollection(commEntries, 200);
            }
        }
    }

    /// <summary>
    /// Copies each read value into the entry at the same index, choosing the conversion by the
    /// exact runtime type of the request. For example, requests [string, ushort] send index 0
    /// through the string path and index 1 through GetValueAsInt.
    /// </summary>
    private void OnValuesUpdated(object? sender, CommEventCompletedEventArgs eventArgs)
    {
        lock (commEntries.SyncRoot)
        {
            // Values are copied only once the collection reports its operation as completed.
            if (commEntries.IsOperationCompleted)
                for (var i = 0; i < dataEntryList.Count; i++)
                    if (commEntries[i].GetType() == typeof(CommObjectEntry<string>))
                    {
                        var index = i;
                        dataEntryList[index].SetLastReadValueFromString(commEntries[index].GetValueAsString());
                    }
                    else if (commEntries[i].GetType() == typeof(CommObjectEntry<byte[]>))
                    {
                        // A byte array is assigned only when the entry is an
                        // ObjectDictionaryDataEntry<byte[]>; other entries keep their previous
                        // value.
                        if (dataEntryList[i] is ObjectDictionaryDataEntry<byte[]> iOdElement)
                            iOdElement.LastReadValue = ((CommObjectEntry<byte[]>)commEntries[i]).Value;
                    }
                    else
                    {
                        // Every request type other than the exact string and byte array types is
                        // read as an int.
                        var value = commEntries[i].GetValueAsInt();
                        dataEntryList[i].SetLastReadValueFromInt(value);
                    }
        }
    }

    private void RefreshActualValuesListMessage(NotificationMessage notificationMessage)
    {
        // Reacts to the broadcast sent after a paste from any module view model.
        if (notificationMessage.Notification == "RefreshActualValuesListMessage") ReloadLastReadedValues();
    }
}
