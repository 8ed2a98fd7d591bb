/*
 * Wraps one parameter group of a motor-controller project as a node in the project tree, keeping
 * the group model and its child tree items in step. The constructor creates a child view model for
 * every module entry and seeds the group's property list. It also sets up visibility and
 * editability checks against the current user role, then subscribes to changes in that role and in
 * the group itself. Every command getter returns a new RelayCommand, and most of them are disabled
 * in commissioning mode. Each add or paste puts the entry into both the model and ModuleTreeItems,
 * marks the project as changed and may tell the widgets to refresh. Detach must be called when the
 * node goes away, because it drops the subscriptions and closes any open property dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;
using TelleVel.Controls.Helpers;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
using TelleVel.ViewModels.ProjectTree.Interfaces;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Visibility;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.Views.Dialogs;

namespace TelleVel.ViewModels.ProjectTree
{
    /// <summary>
    /// Represents the view model of a properties group object, holding all the module entries.
    /// </summary>
    public class PropertiesGroupTreeViewModel : ProjectTreeItemBaseViewModel
    {
        /// <summary>
        /// The visibility context instance.
        /// </summary>
        private VisibilityContext visibilityContext;

        /// <summary>
        /// The editability context instance.
        /// </summary>
        private EditabilityContext editabilityContext;

        /// <summary>
        /// True if the group is expanded, otherwise false.
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// True if the group is expanded, otherwise false.
        /// </summary>
        private bool isGroupExpanded;

        /// <summary>
        /// Use to hold the edit state of the group element.
        /// </summary>
        private bool isEditable;

        /// <summary>
        /// True if the group element visible to the user.
        /// </summary>
        private bool isLevelVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesGroupTreeViewModel"/> class.
        /// </summary>
        /// <param name="group">The properties group instance that is represented by the created view model object.</param>
        /// <param name="parentViewModel">A reference to the parent group view model object, holding this module.</param>
        public PropertiesGroupTreeViewModel(ZenneTraPropertiesGroup group, ModuleTreeViewModel parentViewModel)
            : base(@group, parentViewModel)
        {
            // Add module entries to the list
            PropertiesGroup.ModuleEntries.ToList().ForEach(x => ModuleTreeItems.Add(new ModuleEntryTreeViewModel(x, this)));

            // Initialize the project tree item name
            // (The property changed event should not be directly used for first initialization)
            this.ProjectTreeItemName = PropertiesGroup.Name;

            // Fill the properties list
            UpdatePropertyValueByKey(((PropertiesType)PropertiesType.Name).GetDescription(), PropertiesGroup.Name);
            // Calling UpdatePropertyValueByKey for a key that already exists overwrites that
            // entry's value, so rebuilding a view model for the same group never adds duplicate
            // rows; Version and Description become plain key-value rows.
            UpdatePropertyValueByKey(((PropertiesType)PropertiesType.Version).GetDescription(), PropertiesGroup.Version);
            UpdatePropertyValueByKey(((PropertiesType)PropertiesType.Description).GetDescription(), PropertiesGroup.Description);
            // Both user-role fields are shown by their enum description; OnCurrentCellChanged
            // turns the edited text back into a UserRoles value with
            // EnumHelper.GetValueFromDescription, so these descriptions must map back to exactly
            // one role.
            UpdatePropertyValueByKey(((PropertiesType)PropertiesType.Visibility).GetDescription(), ((UserRoles)PropertiesGroup.Accessibility).GetDescription());
            UpdatePropertyValueByKey(((PropertiesType)PropertiesType.Editability).GetDescription(), ((UserRoles)PropertiesGroup.Editability).GetDescription());

            // Initialize the visibility context
            this.visibilityContext = new VisibilityContext(PropertiesGroup, UserLevelService);
            // The strategy has to be set before CheckVisibility runs, and the first such run is
            // the ChangeUserLevelProperty call at the end of this constructor.
            this.visibilityContext.SetVisibilityStrategy(new SimpleVisibilityStrategy());

            // Initialize the editability context
            this.editabilityContext = new EditabilityContext(PropertiesGroup, UserLevelService, ProjectService);
            // Unlike the visibility context, the editability context is also given ProjectService,
            // so its result can depend on project state as well as on the user role.
            this.editabilityContext.SetEditabilityStrategy(new SimpleEditabilityStrategy());

            // Register the view model -> view type mapping
            ModelessDialogService.Register<PropertiesGroupTreeViewModel, PropertiesDialogView>();

            // Register alle needed event handlers
            UserLevelService.PropertyChanged += this.OnUserLevelPropertyChanged;
            // Both subscriptions hold a reference to this instance, and Detach removes exactly
            // these two handlers; without Detach, a removed group would keep reacting to role and
            // model changes.
            PropertiesGroup.PropertyChanged += this.OnPropertiesGroupPropertyChanged;

            // Do all needed stuff to check editability and visibility...
            this.ChangeUserLevelProperty();
        }

        /// <summary>
        /// Performs a clean up before detaching from that model.
        /// </summary>
        public override void Detach()
        {
            // Call detach on all child entries
            ModuleTreeItems.OfType<IDetachable>().ToList().ForEach(x => x.Detach());

            // Unregister event handlers
            PropertiesGroup.PropertyChanged -= this.OnPropertiesGroupPropertyChanged;
            // These removals mirror the two subscriptions made in the constructor, handler for
            // handler.
            UserLevelService.PropertyChanged -= this.OnUserLevelPropertyChanged;

            // Closes any modeless properties dialog opened for this view model and its data
            // object, so removing the node leaves no orphaned window.
            this.ModelessDialogService.CloseModelessDialogs(this, this.DataObject);

            // Call general implementation.
            base.Detach();
        }

        /// <summary>
        /// Gets the data object, which is used to show the properties in the property dialog.
        /// </summary>
        public object DataObject => this.ZenneTraProjectDataStructure;

        /// <summary>
        /// Gets or sets a value indicating whether the group is expanded in the tree view.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.isExpanded = value;
                // The setter raises the notification on every assignment, even when the value is
                // unchanged; OnPropertiesGroupPropertyChanged writes it whenever the model's
                // IsSelected changes.
                this.RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Determines whether the add paramater button is enabled.
        /// </summary>
        public bool IsAddParamaterEnabled()
        {
            // Shared CanExecute for nearly every command here: while commissioning mode is on, the
            // add, copy, export, send, receive, validate and properties commands are all disabled.
            return !UIControlService.IsCommisioningMode;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the group is expanded in the tool window group.
        /// </summary>
        public bool IsGroupExpanded
        {
            get
            {
                return this.isGroupExpanded;
            }

            set
            {
                this.isGroupExpanded = value;
                // SetActiveGroup sets this to false on every sibling and true on one of them, so
                // at most one group is expanded in the tool window after it runs.
                this.RaisePropertyChanged("IsGroupExpanded");
            }
        }

        /// <summary>
        /// Gets the ZenneTra properties group data object.
        /// </summary>
        public ZenneTraPropertiesGroup PropertiesGroup
        {
            get
            {
                // The as-cast yields null when the stored structure is of another type; every
                // member here uses the result unchecked, so the stored structure must be a
                // ZenneTraPropertiesGroup.
                return this.ZenneTraProjectDataStructure as ZenneTraPropertiesGroup;
            }
        }

        /// <summary>
        /// Gets the command for adding controls.
        /// </summary>
        public RelayCommand AddControlsCommand
        {
            get
            {
                // A new command object is built each time the property is read; enablement comes
                // only from the delegate, which is re-evaluated whenever WPF requeries commands.
                return new RelayCommand(this.OnAddControlsCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets the command for adding special controls.
        /// </summary>
        public RelayCommand AddSpecialControlsCommand
        {
            get
            {
                // Guarded the same way as the normal add command; the dialog it opens chooses
                // which special entry is created.
                return new RelayCommand(this.OnAddSpecialControlsCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets the command request to export this PropertiesGroup.
        /// </summary>
        public RelayCommand ExportGroupCommand
        {
            get
            {
                // CanExportGroupCommand only forwards to IsAddParamaterEnabled, so exporting
                // follows the same commissioning-mode rule.
                return new RelayCommand(this.OnExportGroupCommand, this.CanExportGroupCommand);
            }
        }

        /// <summary>
        /// Gets the command to remove the current properties group from the parent module.
        /// </summary>
        public RelayCommand RemoveGroupCommand
        {
            get
            {
                // Removal has a stricter guard than the other commands: besides commissioning
                // mode, it also checks the state of the current system in CanRemoveGroupCommand.
                return new RelayCommand(this.OnRemoveGroupCommand, this.CanRemoveGroupCommand);
            }
        }

        /// <summary>
        /// Gets the command to paste a module entry.
        /// </summary>
        public RelayCommand PasteControlCommand
        {
            get
            {
                // CanPasteCommand reads the clipboard every time it is evaluated, so the paste
                // item becomes enabled as soon as a module entry is copied anywhere.
                return new RelayCommand(this.OnPasteControlCommand, this.CanPasteCommand);
            }
        }

        /// <summary>
        /// Gets the command to copy a properties group.
        /// </summary>
        public RelayCommand CopyGroupControlsCommand
        {
            get
            {
                // Copying puts a clone of the whole group on the clipboard rather than a single
                // entry.
                return new RelayCommand(this.OnCopyGroupControlsCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets a command for group send.
        /// </summary>
        public RelayCommand SendGroupCommand
        {
            get
            {
                // The commissioning-mode guard is the only CanExecute check; adapter and device
                // connection are tested only when the command runs, and a failure shows a warning.
                return new RelayCommand(this.OnSendGroupCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets a command for group receive.
        /// </summary>
        public RelayCommand ReceiveGroupCommand
        {
            get
            {
                // Uses the same guard and the same runtime connection checks as the send command.
                return new RelayCommand(this.OnReceiveGroupCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets a command for group valid check.
        /// </summary>
        public RelayCommand ValidateGroupCommand
        {
            get
            {
                // Validation touches only the entry controls, not the device, so it needs no
                // connection.
                return new RelayCommand(this.OnValidateGroupCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets a command for group un valid check.
        /// </summary>
        public RelayCommand UnValidateGroupCommand
        {
            get
            {
                // Mirrors ValidateGroupCommand and calls the un-validation handler of each entry
                // control.
                return new RelayCommand(this.OnUnValidateGroupCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets the command to show the group properties.
        /// </summary>
        public RelayCommand GroupPropertiesCommand
        {
            get
            {
                // Opens the same modeless properties dialog as a click, but with different display
                // flags.
                return new RelayCommand(this.OnGroupPropertiesCommand, IsAddParamaterEnabled);
            }
        }

        /// <summary>
        /// Gets the command for the click event on the control.
        /// </summary>
        public RelayCommand UserControlClick
        {
            get
            {
                // Has no CanExecute delegate, so a click always opens the properties view, even in
                // commissioning mode.
                return new RelayCommand(this.OnUserControlClick);
            }
        }

        /// <summary>
        /// Gets the command for the current cell changed event.
        /// </summary>
        public RelayCommand<object> CurrentCellChanged
        {
            get
            {
                // The parameter is the property row that was edited; OnCurrentCellChanged ignores
                // anything that is not a KeyValuePair.
                return new RelayCommand<object>(this.OnCurrentCellChanged);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the project tree group entry edit mode is active .
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.isEditable = value;
                // Raised on every set; ChangeUserLevelProperty writes the same value down to every
                // model entry, so entries follow the group's right.
                this.RaisePropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the project tree group entry is visible in the actual user level.
        /// </summary>
        public bool IsLevelVisible
        {
            get
            {
                return this.isLevelVisible;
            }

            set
            {
                // The equality check suppresses redundant notifications, because CheckLevelState
                // assigns this on every role change even when nothing changed.
                if (this.isLevelVisible != value)
                {
                    this.isLevelVisible = value;
                    this.RaisePropertyChanged("IsLevelVisible");
                }
            }
        }

        /// <summary>
        /// Opens the group and selects the first child entry.
        /// </summary>
        public void OpenAndSelectFirstChild()
        {
            // Only the first child is expanded; an empty list, or a first item of another type,
            // leaves everything as it was.
            var child = ModuleTreeItems.FirstOrDefault() as ModuleEntryTreeViewModel;
            if (child != null)
            {
                child.IsExpanded = true;
            }
        }

        /// <summary>
        /// Is called when user level changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The property changed event argument.</param>
        private void OnUserLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The user-level service may raise other property changes, and only a role change
            // triggers a new visibility and editability check.
            if (e.PropertyName == "CurrentUserRole")
            {
                this.ChangeUserLevelProperty();
            }
        }

        /// <summary>
        /// Called when one of the ZenneTra properties group members is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The property changed event argument.</param>
        private void OnPropertiesGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selecting the group in the model expands its tree node, and deselecting it collapses
            // the node.
            if (e.PropertyName == "IsSelected")
            {
                this.IsExpanded = PropertiesGroup.IsSelected;
            }

            // Keeps the tree label in step with renames, including those made through the
            // properties grid in OnCurrentCellChanged.
            if (e.PropertyName == "Name")
            {
                this.ProjectTreeItemName = PropertiesGroup.Name;
            }
        }

        /// <summary>
        /// Change user level property.
        /// </summary>
        private void ChangeUserLevelProperty()
        {
            // Visibility is checked first so a group that becomes hidden closes its open dialogs
            // before its editability is changed.
            this.CheckLevelState();

            // The group-level result overrides every entry's own flag: when CheckEditability
            // returns false, each module entry gets IsEditable = false, whatever its own
            // Editability setting is.
            this.IsEditable = this.editabilityContext.CheckEditability();
            PropertiesGroup.ModuleEntries.ToList().ForEach(x => x.IsEditable = this.IsEditable);
        }

        /// <summary>
        /// Activate a group and deactivate all other groups.
        /// </summary>
        /// <param name="groupViewModel">The group.</param>
        private void SetActiveGroup(PropertiesGroupTreeViewModel groupViewModel = null)
        {
            // Without a ModuleTreeViewModel parent there are no sibling groups to coordinate, so
            // the method does nothing.
            var moduleViewModel = ParentViewModel as ModuleTreeViewModel;
            if (moduleViewModel != null)
            {
                // The count covers all tree items of the module, not only groups.
                if (moduleViewModel.ModuleTreeItems.Count > 0)
                {
                    if (groupViewModel == null)
                    {
                        // When no group is passed, the first sibling group in tree order becomes
                        // active; after a removal, this is the first group still in the list.
                        groupViewModel = new ObservableCollection<PropertiesGroupTreeViewModel>(moduleViewModel.ModuleTreeItems.OfType<PropertiesGroupTreeViewModel>().ToList()).First();
                    }

                    // All sibling groups, including the target, are cleared before the target is
                    // set, so exactly one group ends up expanded and selected.
                    moduleViewModel.ModuleTreeItems.OfType<PropertiesGroupTreeViewModel>().ToList().ForEach(x =>
                    {
                        x.IsGroupExpanded = false;
                        x.IsSelected = false;
                    });

                    groupViewModel.IsGroupExpanded = true;
                    groupViewModel.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Called when the export group context menu item is pressed.
        /// </summary>
        private void OnExportGroupCommand()
        {
            // The Groups folder beside the executable is created if it is missing, so the save
            // dialog can always open there.
            if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\Groups"))
            {
                Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\Groups");
            }

            using (var sfd = new System.Windows.Forms.SaveFileDialog())
            {
                sfd.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\Groups";
                // The default file name comes from the export format resource applied to the group
                // name.
                sfd.FileName = string.Format(Resources.PropertiesGroupTreeViewModel_OnExportGroupCommand__0__grp, PropertiesGroup.Name);
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // If the chosen name does not end with the export extension resource, the same
                    // format resource is applied to the whole chosen path, just as it was for the
                    // default name.
                    if (Path.GetExtension(sfd.FileName) != Resources.PropertiesGroupTreeViewModel_OnExportGroupCommand__grp)
                    {
                        sfd.FileName = string.Format(Resources.PropertiesGroupTreeViewModel_OnExportGroupCommand__0__grp, sfd.FileName);
                    }

                    // Saving happens only when the dialog is confirmed; a cancelled dialog writes
                    // nothing, and the using block disposes the dialog in both cases.
                    ProjectService.SavePropertiesGroupToFile(sfd.FileName, PropertiesGroup);
                }
            }
        }

        /// <summary>
        /// Called when the remove group context menu item is pressed.
        /// </summary>
        private void OnRemoveGroupCommand()
        {
            // Removal needs the parent module view model, because the tree item is taken out of
            // its ModuleTreeItems.
            var moduleViewModel = ParentViewModel as ModuleTreeViewModel;
            if (moduleViewModel != null)
            {
                // Anything other than Yes, including closing the box, leaves the group untouched.
                var result = MessageBoxHelper.Show(Resources.ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Are_you_sure_, Resources.PropertiesGroupTreeViewModel_OnRemoveGroupCommand_Remove_Group, MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Remove group
                    moduleViewModel.ModuleTreeItems.Remove(this);

                    // The tree item is removed first, then the model group is taken out of the
                    // project and disposed; HasChanged marks the project as needing a save.
                    ProjectService.RemovePropertiesGroupGroup(PropertiesGroup);
                    PropertiesGroup.Dispose();

                    // After the flag, the widgets get a refresh message and another group is
                    // activated; because this group is already gone from the list, a null argument
                    // picks the first remaining group, and Detach runs last to close dialogs and
                    // drop subscriptions.
                    ProjectService.HasChanged = true;

                    // Refresh group widgets
                    this.MessengerInstance.Send(new PropertyChangedMessage<ModuleTreeViewModel>(null, moduleViewModel, "RefreshGroupsWidgets"));

                    // Set the active group
                    this.SetActiveGroup(null);

                    // Detach to remove the model less dialog views
                    this.Detach();
                }
            }
        }

        /// <summary>
        /// Determines whether it is allowed to execute the export group command.
        /// </summary>
        private bool CanExportGroupCommand()
        {
            // Exporting is allowed whenever commissioning mode is off; no system state is checked.
            return IsAddParamaterEnabled();
        }

        /// <summary>
        /// Determines whether it is allowed to execute the remove group command.
        /// </summary>
        private bool CanRemoveGroupCommand()
        {
            // With no current system the state is null, which is neither Idle nor Disconnected, so
            // removal is disabled; for example, a Connected system also disables it.
            var state = ProjectService.CurrentSystem?.State;
            return IsAddParamaterEnabled() && (state == SystemState.Idle || state == SystemState.Disconnected);
        }

        /// <summary>
        /// Called when the add controls context menu item is pressed.
        /// </summary>
        private void OnAddControlsCommand()
        {
            // This group becomes the active one before the wizard opens, so the tool window shows
            // where the new entries will go.
            this.SetActiveGroup(this);

            // The view model to view mapping must be registered before ShowDialog can resolve the
            // wizard window.
            this.DialogService.Register<ParametersWizardViewModel, ParametersWizard>();

            var locator = new ViewModelLocator();
            // The wizard view model comes from the locator rather than being created here; the
            // group name and ActivePage are set on it before it is shown.
            var ownerViewModel = locator.ParametersWizardViewModel;
            ownerViewModel.GroupName = this.PropertiesGroup.Name;
            ownerViewModel.ActivePage = 1;

            // ShowDialog returns a nullable bool; only an explicit true adds entries, while false
            // or null adds nothing and does not mark the project changed.
            bool? result = this.DialogService.ShowDialog<ParametersWizardViewModel>(ownerViewModel);
            if (result.HasValue && result.Value)
            {
                ObservableCollection<DataEntryBase> selectedDatas = ownerViewModel.DataEntryCollection;
                ModuleEntryType moduleType = ownerViewModel.ModuleType;
                foreach (var item in selectedDatas)
                {
                    // Each selected data entry becomes one ModuleEntry named from a resource
                    // prefix plus locator.GlobalRandGenerator_4; new entries start with Expert
                    // accessibility and editability and with AutoRefresh off.
                    var newEntry = new ModuleEntry(Resources.PropertiesGroupTreeViewModel_OnAddControlsCommand_Module_ + locator.GlobalRandGenerator_4.ToString(), item, moduleType)
                    {
                        Editability = UserRoles.Expert,
                        Accessibility = UserRoles.Expert,
                        AutoRefresh = false
                    };

                    var entry = item as IObjectDictionaryElement;
                    // A fresh data entry of the element's value type is built through
                    // DataEntryFactory and attached against the device dictionary of this group's
                    // system.
                    var odE = DataEntryFactory.CreateDataEntry(entry as IObjectDictionaryElement, entry.ValueType);
                    newEntry.AddDataEntry(odE as DataEntryBase, this.PropertiesGroup.GetZenneTraSystem().SystemDevice.DeviceDictionary);
                    // Entries of type OCTET_STRING get the ASCII display format; all other types
                    // keep their default format.
                    if (newEntry.DataEntry != null && newEntry.DataEntry.ValueType == DeviceObjectDictionary.ObjectEntryDataType.OS)
                    {
                        newEntry.ODFormat = ODFormatEnum.ASCII.ToString();
                    }

                    // The entry is added to the model first and then wrapped for the tree, keeping
                    // both collections in the same order.
                    this.PropertiesGroup.AddModuleEntry(newEntry);
                    this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

                    // Refresh group widgets
                    if (this.ParentViewModel is ModuleTreeViewModel widgetsViewModel)
                    {
                        // The refresh message is sent inside the loop, so selecting three
                        // parameters sends three refresh messages.
                        this.MessengerInstance.Send(new PropertyChangedMessage<ModuleTreeViewModel>(null, widgetsViewModel, "RefreshGroupsWidgets"));
                    }
                }

                ownerViewModel = null;
                // The project is marked changed once, after all selected entries are added.
                ProjectService.HasChanged = true;
            }
        }

        /// <summary>
        /// Called when the send group button is pressed.
        /// </summary>
        private void OnSendGroupCommand()
        {
            // Two gates must pass before anything is written: the adapter must be connected, and
            // the device must report connected_and_ready; otherwise a warning is shown and nothing
            // is sent.
            if (CommService.IsAdapterConnected)
            {
                if (ProjectService.CurrentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                {
                    // Writes go one entry at a time in tree order; children whose control does not
                    // implement IWriteValue are skipped without notice.
                    foreach (var item in this.ModuleTreeItems)
                    {
                        // Call write value on module entry control. 
                        if (item is ModuleEntryTreeViewModel child && child.ModuleEntryControl is IWriteValue writeValue)
                        {
                            writeValue.OnWriteValueCommand();
                        }
                    }
                }
                else
                {
                    // The warning reuses the write-value resources for both its text and its
                    // title.
                    DialogMessage.ShowWarning(Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected, Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
                }
            }
            else
            {
                DialogMessage.ShowWarning(Resources.PropertiesGroupTreeViewModel_OnSendGroupCommand_Adapter_is_not_connected, Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
            }
        }

        /// <summary>
        /// Called when the receive group button is pressed.
        /// </summary>
        private void OnReceiveGroupCommand()
        {
            // Uses the same two connection gates as sending, so a read never starts on a device
            // that is not ready.
            if (CommService.IsAdapterConnected)
            {
                if (ProjectService.CurrentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                {
                    foreach (var item in this.ModuleTreeItems)
                    {
                        // Call read value on module entry control.
                        if (item is ModuleEntryTreeViewModel child && child.ModuleEntryControl is IWriteValue writeValue)
                        {
                            // Reading goes through the same IWriteValue interface, using its read
                            // handler.
                            writeValue.OnReadValueCommand();
                        }
                    }
                }
                else
                {
                    DialogMessage.ShowWarning(Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected, Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
                }
            }
            else
            {
                DialogMessage.ShowWarning(Resources.PropertiesGroupTreeViewModel_OnSendGroupCommand_Adapter_is_not_connected, Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
            }
        }

        /// <summary>
        /// Called when the group validated button is pressed.
        /// </summary>
        private void OnValidateGroupCommand()
        {
            // There is no connection check here, so validation runs even when the device is
            // offline.
            foreach (var item in this.ModuleTreeItems)
            {
                // Call validation check on module entry control.
                if (item is ModuleEntryTreeViewModel child && child.ModuleEntryControl is IWriteValue writeValue)
                {
                    // Only entry controls that implement IWriteValue take part; other children are
                    // skipped.
                    writeValue.OnValidationCheckCommand();
                }
            }
        }

        /// <summary>
        /// Called when the group un valid button is pressed.
        /// </summary>
        private void OnUnValidateGroupCommand()
        {
            // Has no connection check and skips the same children as validation.
            foreach (var item in this.ModuleTreeItems)
            {
                // Call un validation check on module entry control.
                if (item is ModuleEntryTreeViewModel child && child.ModuleEntryControl is IWriteValue writeValue)
                {
                    // Calls the un-validation handler of each IWriteValue control in tree order.
                    writeValue.OnUnValidationCheckCommand();
                }
            }
        }

        /// <summary>
        /// Called when one of the special controls context menu item is pressed.
        /// </summary>
        private void OnAddSpecialControlsCommand()
        {
            // The dialog view model is created fresh each time, so no earlier selection carries
            // over.
            this.DialogService.Register<ComplexParametersViewModel, ComplexParameters>();
            var ownerViewModel = new ComplexParametersViewModel();

            bool? result = this.DialogService.ShowDialog<ComplexParametersViewModel>(ownerViewModel);
            if (result.HasValue && result.Value)
            {
                // A confirmed dialog with no selected control adds nothing.
                TelleVel.Controls.Helpers.ComplexItemsControl complexControl = ownerViewModel.SelectedControl;
                if (complexControl != null)
                {
                    // Dispatch uses the runtime class name of the selected user control, so
                    // renaming any of these control classes sends that choice to the default
                    // branch.
                    switch (complexControl.UserControlObject.GetType().Name)
                    {
                        case "UCJogConsole":
                            this.OnAddJogConsoleCommand();
                            break;
                        case "UCAutosetup":
                            this.OnAddAutosetupCommand();
                            break;
                        case "UCMovingTest":
                            this.OnAddMovingTestCommand();
                            break;
                        case "UCPdoMapping":
                            this.OnAddPdoMappingCommand();
                            break;
                        case "UCCanSettings":
                            this.OnAddCanSettingsCommand();
                            break;
                        case "UCModbusRTUSettings":
                            this.OnAddModbusRTUSettingsCommand();
                            break;
                        case "UCEthernetSettings":
                            this.OnEthernetSettingsCommand();
                            break;
                        case "UCFirmwareUpdateConsole":
                            this.OnAddFirmwareUpdateCommand();
                            break;
                        case "UCMemoText":
                            this.OnAddMemoTextCommand();
                            break;
                        case "UCNanoJConsole":
                            this.OnAddNanoJCommand();
                            break;
                        default:
                            // An unknown control type throws instead of being ignored, so every
                            // new special control needs a case here.
                            throw new ArgumentOutOfRangeException("complexControl", Resources.PropertiesGroupTreeViewModel_OnAddSpecialControlsCommand_Invalid_complex_control_selection_);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the pdo mapping context menu item is pressed.
        /// </summary>
        private void OnAddPdoMappingCommand()
        {
            // Each special-entry helper creates the entry, fills its default data entries, adds it
            // to the model and the tree, and marks the project changed; unlike the parameter
            // wizard, they send no widget refresh and do not change the active group.
            var newEntry = new PdoMappingModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the memo text context menu item is pressed.
        /// </summary>
        private void OnAddMemoTextCommand()
        {
            // Memo text is the one special entry created without calling CreateDefaultDataEntries.
            var newEntry = new MemoTextModuleEntry();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the jog console context menu item is pressed.
        /// </summary>
        private void OnAddJogConsoleCommand()
        {
            // Follows the same create, fill defaults, add and mark-changed steps as the other
            // special entries.
            var newEntry = new JogModeModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the autosetup context menu item is pressed.
        /// </summary>
        private void OnAddAutosetupCommand()
        {
            // Same pattern, for the autosetup entry.
            var newEntry = new AutosetupModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the moving test context menu item is pressed.
        /// </summary>
        private void OnAddMovingTestCommand()
        {
            // Same pattern, for the moving-test entry.
            var newEntry = new MovingTestModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the can settings context menu item is pressed.
        /// </summary>
        private void OnAddCanSettingsCommand()
        {
            // Same pattern, for the CAN settings entry.
            var newEntry = new CanSettingsModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the MODBUS RTU settings context menu item is pressed.
        /// </summary>
        private void OnAddModbusRTUSettingsCommand()
        {
            // Same pattern, for the MODBUS RTU settings entry.
            var newEntry = new ModbusRtuSettingsModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the settings context menu item is pressed.
        /// </summary>
        private void OnEthernetSettingsCommand()
        {
            // Same pattern, though this entry type is named as a control entry rather than a
            // module entry.
            var newEntry = new EthernetSettingsControlEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the firmware update context menu item is pressed.
        /// </summary>
        private void OnAddFirmwareUpdateCommand()
        {
            // Same pattern, for the firmware update entry.
            var newEntry = new FirmwareUpdateModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the NanoJ context menu item is pressed.
        /// </summary>
        private void OnAddNanoJCommand()
        {
            // Same pattern, for the NanoJ entry.
            var newEntry = new NanoJModuleEntry();
            newEntry.CreateDefaultDataEntries();
            this.PropertiesGroup.AddModuleEntry(newEntry);
            this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(newEntry, this));

            ProjectService.HasChanged = true;
        }

        /// <summary>
        /// Called when the properties context menu item is pressed.
        /// </summary>
        private void OnGroupPropertiesCommand()
        {
            // Properties is set to the group's live list before the dialog opens, so edits in the
            // grid act on the model's own entries.
            this.Properties = this.PropertiesGroup.Properties;
            this.ModelessDialogService.Show(this, true, true, true);
        }

        /// <summary>
        /// Called when the user control is clicked.
        /// </summary>
        private void OnUserControlClick()
        {
            this.Properties = this.PropertiesGroup.Properties;
            // Shows the same dialog as the properties command, but passes a different flag
            // argument.
            this.ModelessDialogService.Show(this, false);
        }

        /// <summary>
        /// Update the properties list.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        private void UpdatePropertyValueByKey(string key, string value)
        {
            // The first entry with a matching key is used; later duplicates are never touched.
            var item = PropertiesGroup.Properties.FirstOrDefault(i => i.Key == key);
            if (item != null)
            {
                var position = PropertiesGroup.Properties.IndexOf(item);
                // An existing user-role row that is a combo box has its type, option list of all
                // UserRoles names and enabled state refreshed before its value is set.
                if ((key == ((PropertiesType)PropertiesType.Visibility).GetDescription() || key == ((PropertiesType)PropertiesType.Editability).GetDescription()) && PropertiesGroup.Properties[position] is ComboBoxPropertyKeyValuePair)
                {
                    (PropertiesGroup.Properties[position] as ComboBoxPropertyKeyValuePair).PropertyType = ((PropertyTypeEnum)PropertyTypeEnum.ComboBox).GetDescription();
                    (PropertiesGroup.Properties[position] as ComboBoxPropertyKeyValuePair).PropertyValue = Enum.GetNames(typeof(UserRoles)).ToList();
                    (PropertiesGroup.Properties[position] as ComboBoxPropertyKeyValuePair).IsControlEnabled = true;
                    (PropertiesGroup.Properties[position] as ComboBoxPropertyKeyValuePair).Value = value;
                }
                else
                {
                    // Any other existing row, including a user-role row that is not a combo box,
                    // only gets its value replaced.
                    PropertiesGroup.Properties[position].Value = value;
                }
            }
            else
            {
                // Missing user-role rows are created as combo boxes listing every UserRoles name,
                // while any other missing key becomes a plain key-value row.
                if (key == ((PropertiesType)PropertiesType.Visibility).GetDescription() || key == ((PropertiesType)PropertiesType.Editability).GetDescription())
                {
                    PropertiesGroup.Properties.Add(new ComboBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = ((PropertyTypeEnum)PropertyTypeEnum.ComboBox).GetDescription(),
                        PropertyValue = Enum.GetNames(typeof(UserRoles)).ToList(),
                        IsControlEnabled = true,
                    });
                }
                else
                {
                    PropertiesGroup.Properties.Add(new KeyValuePair() { Key = key, Value = value });
                }
            }
        }

        /// <summary>
        /// Set visibility value based on visibility strategy results.
        /// </summary>
        private void CheckLevelState()
        {
            // A group that becomes hidden for the current role also closes any open properties
            // dialog, so a hidden group cannot be edited through a window that is still open.
            this.IsLevelVisible = this.visibilityContext.CheckVisibility();
            if (!this.IsLevelVisible)
            {
                this.ModelessDialogService.CloseModelessDialogs(this, this.DataObject);
            }
        }

        /// <summary>
        /// Called when the cell on the properties grid view changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        private void OnCurrentCellChanged(object sender)
        {
            // Only KeyValuePair rows are handled; a null or foreign sender is ignored and leaves
            // the project clean.
            var item = sender as KeyValuePair;

            if (item != null)
            {
                // Any edited row marks the project changed, even when the new text equals the old
                // value.
                ProjectService.HasChanged = true;
                if (((PropertiesType)PropertiesType.Name).GetDescription() == item.Key)
                {
                    // Renaming the model raises the Name change that
                    // OnPropertiesGroupPropertyChanged uses to update the tree label.
                    PropertiesGroup.Name = item.Value;
                }

                if (((PropertiesType)PropertiesType.Version).GetDescription() == item.Key)
                {
                    PropertiesGroup.Version = item.Value;
                }

                if (((PropertiesType)PropertiesType.Description).GetDescription() == item.Key)
                {
                    PropertiesGroup.Description = item.Value;
                }

                if (((PropertiesType)PropertiesType.Visibility).GetDescription() == item.Key)
                {
                    // The edited description is turned back into a UserRoles value; only
                    // visibility is checked again, because accessibility does not affect editing
                    // rights.
                    PropertiesGroup.Accessibility = EnumHelper.GetValueFromDescription<UserRoles>(item.Value);
                    this.CheckLevelState();
                }

                if (((PropertiesType)PropertiesType.Editability).GetDescription() == item.Key)
                {
                    // An editability change runs the full role check, which re-evaluates
                    // visibility and pushes the new IsEditable value to every module entry.
                    PropertiesGroup.Editability = EnumHelper.GetValueFromDescription<UserRoles>(item.Value);
                    this.ChangeUserLevelProperty();
                }
            }
        }

        /// <summary>
        /// Called when the paste module entry context menu item is pressed.
        /// </summary>
        private void OnPasteControlCommand()
        {
            // The clipboard is read again at paste time, so what gets pasted is whatever entry is
            // on it now.
            ModuleEntry control = this.HaveModuleEntryInClipboard();
            if (control != null)
            {
                // Set new ID's for each
                control.ResetID();
                // ResetID is called on the entry and on its data entry when there is one, before
                // anything is added to the group.
                if (control.DataEntry != null)
                {
                    control.DataEntry.ResetID();
                }

                // The dictionary check runs after the entry has joined this group and uses the
                // device dictionary of the system the entry reports.
                this.PropertiesGroup.AddModuleEntry(control);
                this.ModuleTreeItems.Add(new ModuleEntryTreeViewModel(control, this));
                (control.DataEntry as IObjectDictionaryElement)?.DataEntryToOdCheck(control.GetZenneTraSystem().SystemDevice.DeviceDictionary);

                // Refresh group widgets
                if (this.ParentViewModel is ModuleTreeViewModel widgetsViewModel)
                {
                    // Sends one widget refresh, as the parameter wizard does for each added entry.
                    this.MessengerInstance.Send(new PropertyChangedMessage<ModuleTreeViewModel>(null, widgetsViewModel, "RefreshGroupsWidgets"));
                }

                ProjectService.HasChanged = true;
            }
        }

        /// <summary>
        /// Determines whether it is allowed to execute the paste module entry command.
        /// </summary>
        private bool CanPasteCommand()
        {
            // The clipboard is queried on every CanExecute evaluation, and commissioning mode
            // blocks pasting just as it blocks adding.
            return !UIControlService.IsCommisioningMode && this.HaveModuleEntryInClipboard() != null;
        }

        /// <summary>
        /// Checks the clipboard for module entry.
        /// </summary>
        /// <returns>The module entry, otherwise null.</returns>
        private ModuleEntry HaveModuleEntryInClipboard()
        {
            // The custom clipboard format is looked up by the name "ModuleEntry", which must match
            // the name the copying side used.
            System.Windows.Forms.DataFormats.Format format = System.Windows.Forms.DataFormats.GetFormat("ModuleEntry");
            if (Clipboard.ContainsData(format.Name))
            {
                IDataObject returnObj = Clipboard.GetDataObject();
                // The as-cast returns null when the clipboard holds data under that format name
                // that is not a ModuleEntry, so both callers treat that case as an empty
                // clipboard.
                var obj = returnObj.GetData(format.Name) as ModuleEntry;
                if (obj != null)
                {
                    return obj;
                }
            }

            // An empty clipboard, another data format or a mismatched type all lead here.
            return null;
        }

        /// <summary>
        /// Called when the copy group context menu item is pressed.
        /// </summary>
        private void OnCopyGroupControlsCommand()
        {
            // The group goes onto the clipboard under the "ZenneTraPropertiesGroup" format, not the
            // "ModuleEntry" format that this node's paste reads.
            System.Windows.Forms.DataFormats.Format format = System.Windows.Forms.DataFormats.GetFormat("ZenneTraPropertiesGroup");
            var group = this.PropertiesGroup.CloneStructure(true) as ZenneTraPropertiesGroup;
            // The clone made by CloneStructure is what goes onto the clipboard, so later edits to
            // this group do not reach the copied data.
            var data = new System.Windows.DataObject(format.Name, group);
            Clipboard.SetDataObject(data);
            // The flag is set after the clipboard has been replaced, so anything that checks it
            // sees the new content.
            UIControlService.ClipboardChanged = true;
        }
    }
}
