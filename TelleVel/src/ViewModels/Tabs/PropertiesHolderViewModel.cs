/*
 * Backs a properties panel. It holds the property groups shown for the current module and keeps a
 * communication entry collection registered with the current system's device, so that values of
 * general, non-auto-refreshing data entries are read and copied back onto those entries. The group
 * list arrives either through a callback passed in a request message or through a
 * "RefreshGroupsWidgets" message, and every assignment to ControlsGroup rebuilds the read list.
 * Adding or importing a group updates the project, appends a tree item to the module view model
 * and broadcasts "RefreshGroupsWidgets", which this class also handles. ModuleViewModel must have
 * been supplied through the "AccessModuleTreeViewModel" callback before either command runs.
 */
namespace TelleVel.ViewModels.Tabs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Data;
    using Data.CommUtils;
    using Common;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Models.DataEntries;
    using Models.DataStructures;
    using Properties;
    using ProjectTree;
    using lanbenia.pnds.model.enums;
    using TelleVel.Enums;

    /// <summary>
    /// The view model for the Properties panel
    /// </summary>
    public class PropertiesHolderViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// The comm entries object
        /// </summary>
        private readonly CommObjectEntryCollection commEntries;

        /// <summary>
        /// The data entry list
        /// </summary>
        private readonly ObservableCollection<IObjectDictionaryElement> dataEntryList = new ObservableCollection<IObjectDictionaryElement>();

        /// <summary>
        /// Boolean value that indicate if the properties holder is expanded or not
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// The controls group
        /// </summary>
        private ObservableCollection<PropertiesGroupTreeViewModel> controlsGroup = new ObservableCollection<PropertiesGroupTreeViewModel>();

        /// <summary>
        /// Boolean value that indicate if the current values are shown or not
        /// </summary>
        private bool showCurrentValues;

        #endregion

        /// <summary>
        ///  The values for "drop down" properties
        /// </summary>
        public ObservableCollection<string> ComboBoxLists { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesHolderViewModel" /> class.
        /// </summary>
        public PropertiesHolderViewModel(IProjectService projectService)
        {
            // The locator is used here only to obtain the shared UI control service.
            var locator = new ViewModelLocator();

            // The collection is created once and never replaced: ReloadLastReadedValues clears and
            // refills it, so this completion subscription stays attached for the whole lifetime of
            // the view model.
            this.commEntries = new CommObjectEntryCollection(nameof(PropertiesHolderViewModel));
            this.commEntries.OnOperationCompleted += this.OnValuesUpdated;

            this.ProjectService = projectService;
            this.ProjectService.PropertyChanged += this.OnProjectServiceProjectPropertyChanged;

            this.UIControlService = locator.UIControlService;
            this.UIControlService.PropertyChanged += OnUiControlServicePropertyChanged;

            // The registrations come before the sends. MvvmLight's default messenger delivers
            // synchronously, so the callbacks passed below may already have run, and set
            // ControlsGroup and ModuleViewModel, by the time the constructor returns.
            this.MessengerInstance.Register<PropertyChangedMessage<ModuleTreeViewModel>>(this, this.RefreshGroupsWidgets);
            this.MessengerInstance.Register<NotificationMessage>(this, this.ExpandCollapseAllControlsGroups);
            this.MessengerInstance.Send(new NotificationMessageAction<ObservableCollection<PropertiesGroupTreeViewModel>>("ControlsGroupInfoMessage", this.SenderAction));
            this.MessengerInstance.Send(new NotificationMessageAction<ModuleTreeViewModel>("AccessModuleTreeViewModel", this.AccessModuleTreeViewModel));
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the project service.
        /// </summary>
        /// <value>The project service.</value>
        private IProjectService ProjectService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the properties holder is expanded or not
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.isExpanded = value;
                this.RaisePropertyChanged(() => this.IsExpanded);
            }
        }

        /// <summary>
        /// Gets or sets the controls  groups.
        /// </summary>
        /// <value>
        /// The controls  groups.
        /// </value>
        public ObservableCollection<PropertiesGroupTreeViewModel> ControlsGroup
        {
            get
            {
                return this.controlsGroup;
            }

            // The old collection's handler is detached before the new one is attached, so only
            // Move events from the current group list reach ControlsGroupCollectionChanged.
            set
            {
                if (this.controlsGroup != null)
                {
                    this.controlsGroup.CollectionChanged -= this.ControlsGroupCollectionChanged;
                }

                this.controlsGroup = value;

                if (this.controlsGroup != null)
                {
                    this.controlsGroup.CollectionChanged += this.ControlsGroupCollectionChanged;
                }

                // The read list is rebuilt on every assignment, including null. For null it is
                // rebuilt empty, as long as a project is open.
                this.ReConfigureLastReadValueCollection();

                this.RaisePropertyChanged(() => this.ControlsGroup);
            }
        }

        /// <summary>
        /// Gets the relay command for  adding new controls group.
        /// </summary>
        /// <value>
        /// The add control group command.
        /// </value>
        public RelayCommand AddControlGroupCommand => new RelayCommand(this.OnAddControlGroupCommand);

        /// <summary>
        /// Gets the relay command for importing controls group from file.
        /// </summary>
        /// <value>
        /// The import modules group command.
        /// </value>
        public RelayCommand ImportModulesGroupCommand => new RelayCommand(this.OnImportModulesGroupCommand);

        public bool ShowCurrentValues
        {
            get
            {
                return this.showCurrentValues;
            }

            set
            {
                this.showCurrentValues = value;
                this.RaisePropertyChanged(() => this.ShowCurrentValues);
            }
        }

        /// <summary>
        /// No backing field is used; change notification for this value is raised by
        /// OnProjectServiceProjectPropertyChanged.
        /// </summary>
        public bool IsSystemConnected => this.ProjectService.IsCurrentSystemConnected;
        #endregion Public properties

        /// <summary>
        /// Gets or sets the current module tree view model.
        /// </summary>
        /// <value>The current module tree view model.</value>
        private ModuleTreeViewModel ModuleViewModel { get; set; }

        /// <summary>
        /// Gets the UI control service.
        /// </summary>
        /// <value>
        /// The UI control service.
        /// </value>
        protected UIControlService UIControlService { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled a drag and drop.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled a drag and drop; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabledDragAndDrop => !this.UIControlService.IsCommisioningMode;

        /// <summary>
        /// Extracts the data. 
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        /// The extracted data.
        /// </returns>
        public static IEnumerable ExtractData(object data)
        {
            // Strings are excluded because a string is itself an IEnumerable of chars. For
            // example, "abc" yields one item, a three-element list is returned unchanged, and null
            // yields a sequence holding one null.
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }

            return Enumerable.Repeat(data, 1);
        }

        /// <summary>
        /// Called when a property of the project service changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnProjectServiceProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A HasChanged notification is handled the same way as a connection change, so each
            // project modification re-raises IsSystemConnected and, while connected, rebuilds the
            // read list.
            if (e.PropertyName == nameof(ProjectService.IsCurrentSystemConnected)
                || e.PropertyName == nameof(ProjectService.HasChanged))
            {
                this.RaisePropertyChanged(() => this.IsSystemConnected);

                // While disconnected the read list is not rebuilt here. Entries stay registered
                // until the next reconfiguration.
                if (ProjectService.IsCurrentSystemConnected)
                {
                    ReConfigureLastReadValueCollection();
                }

                return;
            }

            if (e.PropertyName != nameof(ProjectService.Project))
                return;

            // When the project closes, both references are dropped. The ControlsGroup setter then
            // reconfigures, which stops at the null-project check in ReloadLastReadedValues.
            if (ProjectService.Project == null)
            {
                ModuleViewModel = null;
                ControlsGroup = null;
            }
        }

        /// <summary>
        /// Collects the data entries whose values this panel reads: entries directly under each
        /// group that are not auto-refreshed and whose type is General. Only one level of each
        /// group is scanned.
        /// </summary>
        private void ReConfigureLastReadValueCollection()
        {
            var newDataEntryList = new List<DataEntryBase>();
            if (this.ControlsGroup != null && this.ControlsGroup.Count > 0)
            {
                foreach (PropertiesGroupTreeViewModel group in this.ControlsGroup)
                {
                    if (group.ModuleTreeItems != null)
                    {
                        foreach (var item in group.ModuleTreeItems)
                        {
                            var moduleEntryTreeViewModel = item as ModuleEntryTreeViewModel;
                            // Items that are not module entries are skipped. A null DataEntry
                            // yields a null type through ?. and so never matches General.
                            if (moduleEntryTreeViewModel != null && !moduleEntryTreeViewModel.ModuleEntry.AutoRefresh &&
                                moduleEntryTreeViewModel.ModuleEntry.DataEntry?.DataEntryType == DataEntryType.General)
                            {

                                newDataEntryList.Add(moduleEntryTreeViewModel.ModuleEntry.DataEntry);
                            }
                        }
                    }
                }
            }
            else
            {
                newDataEntryList = new List<DataEntryBase>();
            }

            this.ReloadLastReadedValues(newDataEntryList);
        }

        /// <summary>
        /// Sets the controls group received by message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void SenderAction(ObservableCollection<PropertiesGroupTreeViewModel> message)
        {
            this.ControlsGroup = message;
        }

        /// <summary>
        /// Only the "RefreshGroupsWidgets" property name is handled. The sender's PropertyGroup
        /// becomes the panel's group list, and the module tree view model is requested again so
        /// that ModuleViewModel follows the sender.
        /// </summary>
        private void RefreshGroupsWidgets(PropertyChangedMessage<ModuleTreeViewModel> message)
        {
            if (message.PropertyName == "RefreshGroupsWidgets")
            {
                var treeViewGroup = message.NewValue.PropertyGroup;
                this.ControlsGroup = treeViewGroup;

                this.MessengerInstance.Send(new NotificationMessageAction<ModuleTreeViewModel>("AccessModuleTreeViewModel", this.AccessModuleTreeViewModel));
            }
        }

        /// <summary>
        /// The two checks are independent and any other notification text is ignored. ToList takes
        /// a snapshot, and a null group list is skipped through ?..
        /// </summary>
        private void ExpandCollapseAllControlsGroups(NotificationMessage notificationMessage)
        {
            if (notificationMessage.Notification == "ExpandAllControlsGroups")
            {
                this.ControlsGroup?.ToList().ForEach(group => group.IsExpanded = true);
            }

            if (notificationMessage.Notification == "CollapseAllControlsGroups")
            {
                this.ControlsGroup?.ToList().ForEach(group => group.IsExpanded = false);
            }
        }

        /// <summary>
        /// Re-registers the read list with the device of the current system. Without an open
        /// project nothing is cleared or registered.
        /// </summary>
        private void ReloadLastReadedValues(List<DataEntryBase> newDataEntryList)
        {
            if (this.ProjectService.Project == null)
            {
                return;
            }

            // The same lock is taken in OnValuesUpdated, so completed values are never mapped
            // while the two lists are being rebuilt.
            lock (this.commEntries.SyncRoot)
            {
                // The collection is removed from every system's device, not only the current one,
                // because it may still be registered with a system that was current before.
                foreach (ZenneTraSystem system in this.ProjectService.Project.Systems)
                {
                    system.SystemDevice?.RemoveCommObjectEntryCollection(this.commEntries);
                }

                // Both lists are cleared and refilled together because they are index-aligned:
                // commEntries[i] is read for dataEntryList[i], and OnValuesUpdated relies on that
                // pairing.
                this.dataEntryList.Clear();
                this.commEntries.Clear();

                ZenneTraSystem zenneTraSystem = ProjectService.CurrentSystem;

                if (zenneTraSystem != null)
                {
                    if (newDataEntryList != null)
                    {
                        foreach (DataEntryBase dataEntry in newDataEntryList)
                        {
                            // Entries that are not object dictionary elements are left out of both
                            // lists, which keeps their indexes matched.
                            if (dataEntry is IObjectDictionaryElement objectDictionaryElement)
                            {
                                this.commEntries.AddNewFor(objectDictionaryElement);
                                this.dataEntryList.Add(objectDictionaryElement);
                            }
                        }
                    }

                    // The collection is registered even when it is empty, and only with the
                    // current system's device.
                    zenneTraSystem.SystemDevice?.AddCommObjectEntryCollection(
                        this.commEntries,
                        384L);
                }
            }
        }

        /// <summary>
        /// Copies each read value from commEntries onto the data entry at the same index,
        /// converting it according to the comm entry's value type.
        /// </summary>
        private void OnValuesUpdated(object sender, CommEventCompletedEventArgs eventArgs)
        {
            lock (this.commEntries.SyncRoot)
            {
                // Partial progress is ignored; values are copied only once the whole operation on
                // the collection has completed.
                if (!this.commEntries.IsOperationCompleted)
                {
                    return;
                }

                for (var i = 0; i < this.dataEntryList.Count; i++)
                {
                    // Exact type comparison is used, so a subclass of either generic entry falls
                    // through to the integer branch.
                    if (this.commEntries[i].GetType() == typeof(CommObjectEntry<string>))
                    {
                        this.dataEntryList[i].SetLastReadValueFromString(this.commEntries[i].GetValueAsString());
                    }
                    else if (this.commEntries[i].GetType() == typeof(CommObjectEntry<byte[]>))
                    {
                        // Byte array values are copied only when the data entry holds byte arrays
                        // as well; otherwise that entry is left unchanged.
                        if (this.dataEntryList[i] is ObjectDictionaryDataEntry<byte[]> dataEntry)
                        {
                            dataEntry.LastReadValue = ((CommObjectEntry<byte[]>)this.commEntries[i]).Value;
                        }
                    }
                    else
                    {
                        // Every other entry type is transferred as an integer.
                        this.dataEntryList[i].SetLastReadValueFromInt(this.commEntries[i].GetValueAsInt());
                    }
                }
            }
        }

        /// <summary>
        /// Called when [add control group command].
        /// </summary>
        private void OnAddControlGroupCommand()
        {
            ZenneTraModule currentModule = ProjectService.CurrentModule;

            // A new group starts with the default name from resources and with both access and
            // edit restricted to the Expert role.
            var pnDpropertiesGroup =
                new ZenneTraPropertiesGroup(Resources.ModuleTreeViewModel_OnAddControlGroupCommand_New_control_group)
                                          {
                                              Accessibility = UserRoles.Expert,
                                              Editability = UserRoles.Expert
                                          };

            // The group is added to the project model first, and only afterwards to the tree view
            // below.
            ProjectService.AddControlsGroup(currentModule, pnDpropertiesGroup);

            var propertiesGroupTreeViewModel = new PropertiesGroupTreeViewModel(pnDpropertiesGroup, this.ModuleViewModel)
                                                   {
                                                       IsGroupExpanded = true,
                                                       IsExpanded = true
                                                   };
            
            // ModuleViewModel must be set at this point; it comes from the
            // "AccessModuleTreeViewModel" callback.
            this.ModuleViewModel.ModuleTreeItems.Add(propertiesGroupTreeViewModel);

            // This broadcast also reaches RefreshGroupsWidgets in this class, which reassigns
            // ControlsGroup from the module's PropertyGroup and so rebuilds the read list.
            this.MessengerInstance.Send(
                new PropertyChangedMessage<ModuleTreeViewModel>(null, this.ModuleViewModel, "RefreshGroupsWidgets"));

            // Marks the project as modified after the group has been added to both the model and
            // the tree.
            this.ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when [import module group command].
        /// </summary>
        private void OnImportModulesGroupCommand()
        {
            ZenneTraModule currentModule = ProjectService.CurrentModule;

            // The dialog opens in a "Groups" folder under the application directory when that
            // folder exists, and otherwise in the application directory itself.
            var startupPath = System.Windows.Forms.Application.StartupPath;
            if (System.IO.Directory.Exists(startupPath + "\\Groups"))
            {
                startupPath += "\\Groups";
            }

            var openFileDialog = new OpenFileDialog()
                                     {
                                         InitialDirectory = startupPath,
                                         Filter = Resources
                                             .ModuleTreeViewModel_OnImportGroupCommand_Lanbenia_properties_groups___grp
                                     };

            
            // The using block disposes the dialog after it closes, whether or not a file was
            // chosen.
            using (openFileDialog)
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var pnDpropertiesGroup = ProjectService.OpenPropertiesGroupFromFile(openFileDialog.FileName);
                    // A null result means no group was loaded; the method returns without changing
                    // the project or the tree.
                    if (pnDpropertiesGroup == null)
                    {
                        return;
                    }
                    // The group's IDs are changed before it is added to the current module.
                    pnDpropertiesGroup.ChangeAllIDs();

                    ProjectService.AddControlsGroup(currentModule, pnDpropertiesGroup);

                    var propertiesGroupTreeViewModel = new PropertiesGroupTreeViewModel(pnDpropertiesGroup, this.ModuleViewModel)
                                                           {
                                                               IsGroupExpanded = true,
                                                               IsExpanded = true
                                                           };
                    
                    this.ModuleViewModel.ModuleTreeItems.Add(propertiesGroupTreeViewModel);

                    // The check against the device dictionary runs only after the group has been
                    // added to the module and the tree, using the system that the group itself
                    // resolves to.
                    var globalBehaviorSystem = pnDpropertiesGroup.GetZenneTraSystem();
                    pnDpropertiesGroup.DataEntriesToODCheck(globalBehaviorSystem.SystemDevice.DeviceDictionary);

                    this.MessengerInstance.Send(
                        new PropertyChangedMessage<ModuleTreeViewModel>(null, this.ModuleViewModel, "RefreshGroupsWidgets"));

                    this.ProjectService.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Receives the module tree view model through the callback sent in the constructor and
        /// again after each "RefreshGroupsWidgets" message.
        /// </summary>
        private void AccessModuleTreeViewModel(ModuleTreeViewModel currentModuleTreeViewModel)
        {
            this.ModuleViewModel = currentModuleTreeViewModel;
        }

        /// <summary>
        /// Mirrors a reorder in the panel's group list into the current project module and rebuilds
        /// the module tree in the new order. Only Move actions are handled.
        /// </summary>
        private void ControlsGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move && e.NewItems != null)
            {
                foreach (var d in e.NewItems)
                {
                    var group = d as PropertiesGroupTreeViewModel;
                    if (group == null)
                    {
                        continue;
                    }

                    // Only groups whose parent is a module tree view model are reordered; any
                    // other group in the moved items is skipped.
                    if (group.ParentViewModel is ModuleTreeViewModel treeView)
                    {
                        var ee = 0;
                        // The move is applied to the module using the collection's old and new
                        // indexes, so the module's group order must match the panel list.
                        ProjectService.CurrentModule.MoveItem(e.OldStartingIndex, e.NewStartingIndex);
                        // All positions are reset and then numbered in list order. For example,
                        // after moving the third of three groups to the front, they get 0, 1 and 2
                        // in their new order, because ee is post-incremented.
                        ProjectService.CurrentModule.Groups.ToList().ForEach(g => g.PositionNo = 0);
                        ProjectService.CurrentModule.Groups.ToList().ForEach(g => g.PositionNo = ee++);

                        // The tree items are replaced with a new collection sorted by position.
                        // OfType keeps only group view models, so any other item type is dropped
                        // from the tree.
                        treeView.ModuleTreeItems =
                        new ObservableCollection<ViewModelBase>(
                        treeView.ModuleTreeItems.OfType<PropertiesGroupTreeViewModel>()
                            .OrderBy(x => x.PropertiesGroup.PositionNo));
                            
                        this.ProjectService.HasChanged = true;
                    }
                }
                
            }
        }

        /// <summary>
        /// Drag and drop depends on commissioning mode, so a change of that mode re-raises
        /// IsEnabledDragAndDrop.
        /// </summary>
        private void OnUiControlServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommisioningMode")
            {
                this.RaisePropertyChanged(nameof(this.IsEnabledDragAndDrop));
            }
        }
    }
}
