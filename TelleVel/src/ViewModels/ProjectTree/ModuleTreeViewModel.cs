/*
 * Presents one device module as a tree node, with one child node per control group, and edits the
 * module's name, version, description and auto-import flag through a properties dialog. The
 * constructor builds the child nodes from the module's groups, writes the four values into the
 * module's property list and subscribes to the module, the user-level service and the messenger.
 * Detach undoes those subscriptions. Adding, importing or pasting a group updates both the project
 * model and ModuleTreeItems, then sends a "RefreshGroupsWidgets" message. Export writes the module
 * to a file, copy puts a deep clone on the clipboard, and remove asks for confirmation before it
 * disposes the module.
 */
namespace TelleVel.ViewModels.ProjectTree
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;

    using TelleVel.Data;
    using TelleVel.Models.DataStructures;
    using TelleVel.Models.Helpers;
    using TelleVel.Properties;
    using TelleVel.ViewModels.ProjectTree.Interfaces;
    using TelleVel.ViewModels.Widgets.Interfaces;
    using TelleVel.Views.Dialogs;

    using lanbenia.pnds.model.enums;
    using TelleVel.Enums;
    using lanbenia.techbase.general;
    using lanbenia.wpfbase.dialogs;

    using Application = System.Windows.Forms.Application;
    using Clipboard = System.Windows.Clipboard;
    using DataFormats = System.Windows.Forms.DataFormats;
    using IDataObject = System.Windows.IDataObject;

    /// <summary>
    /// View model managing module tree items.
    /// </summary>
    public class ModuleTreeViewModel : ProjectTreeItemBaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Backing field for IsExpanded; writing it through the property also forces the parent
        /// node open.
        /// </summary>
        private bool isExpanded;
        private UserRoles userRole;

        #endregion Private Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleTreeViewModel"/> class.
        /// </summary>
        /// <param name="module">Project tree data loaded from project file.</param>
        /// <param name="parentViewModel">Module system's ViewModel.</param>
        public ModuleTreeViewModel(
            ZenneTraModule module,
            ViewModelBase parentViewModel)
            : base(module, parentViewModel)
        {
            // Every command except remove and paste uses IsAddControlGroupEnabled as its
            // CanExecute check, so these commands are all disabled in commissioning mode.
            AddControlGroupCommand = new RelayCommand(OnAddControlGroupCommand, IsAddControlGroupEnabled);
            AddToMonitoringPanelCommand = new RelayCommand(OnAddToMonitoringPanelCommand, IsAddControlGroupEnabled);
            ImportGroupCommand = new RelayCommand(OnImportGroupCommand, IsAddControlGroupEnabled);
            ExportModuleCommand = new RelayCommand(OnExportModuleCommand, IsAddControlGroupEnabled);
            RemoveModuleCommand = new RelayCommand(OnRemoveModuleCommand, CanRemoveModuleCommand);
            CopyModuleCommand = new RelayCommand(OnCopyModuleCommand, IsAddControlGroupEnabled);
            PastePropertiesGroupCommand = new RelayCommand(OnPastePropertiesGroupCommand, CanPastePropertiesGroupCommand);
            ModulePropertiesCommand = new RelayCommand(OnModulePropertiesCommand, IsAddControlGroupEnabled);
            // Existing groups start expanded; ModuleTreeItems must be filled before
            // UpdatePropertyValueByKey and the handlers run, because PropertyGroup reads it.
            Module.Groups.ToList().ForEach(x => ModuleTreeItems.Add(new PropertiesGroupTreeViewModel(x, this) { IsExpanded = true }));
            ProjectTreeItemName = Module.Name;

            // Each call overwrites a matching property entry or appends a new one, so reopening a
            // module never duplicates keys.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ModuleName), Module.Name);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Version), Module.Version);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), Module.Description);
            // The flag is stored as bool.ToString(), that is "True" or "False", which
            // OnCheckCommand later compares against.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.AutoImportActualValues), Module.AutoImportActualValues.ToString());

            ModelessDialogService.Register<ModuleTreeViewModel, PropertiesDialogView>();
            this.MessengerInstance.Register<NotificationMessage<ZenneTraModule>>(this, this.NotifyMe, false);

            // Both subscriptions are removed in Detach; a node that is dropped without calling
            // Detach stays referenced by the module and the service.
            UserLevelService.PropertyChanged += OnUserLevelPropertyChanged;
            Module.PropertyChanged += this.OnModulePropertyChanged;
        }
        #endregion Constructors and Destructors

        public override void Detach()
        {
            // Child nodes are detached first, while this node still owns them, and then this
            // node's own handlers are removed and its open dialogs closed.
            ModuleTreeItems.OfType<IDetachable>().ToList().ForEach(x => x.Detach());
            Module.PropertyChanged -= this.OnModulePropertyChanged;
            UserLevelService.PropertyChanged -= OnUserLevelPropertyChanged;

            ModelessDialogService.CloseModelessDialogs(this, DataObject);

            base.Detach();
        }

        #region Public Properties

        /// <summary>
        /// Gets a wrapped module tree data.
        /// </summary>
        public object DataObject => ZenneTraProjectDataStructure;

        /// <summary>
        /// Each read builds a new collection from the group nodes in ModuleTreeItems, so adding to
        /// or removing from the returned collection does not change the tree.
        /// </summary>
        public ObservableCollection<PropertiesGroupTreeViewModel> PropertyGroup
        {
            get
            {
                return new ObservableCollection<PropertiesGroupTreeViewModel>(ModuleTreeItems.OfType<PropertiesGroupTreeViewModel>().ToList());
            }
        }

        #endregion Public Properties

        public void NotifyMe(
            NotificationMessage<ZenneTraModule> notificationMessage)
        {
            // The message is ignored unless both the notification text matches exactly and its
            // content is this node's module. In that case it is re-broadcast as the same
            // "RefreshGroupsWidgets" message that the add, import and paste commands send.
            if (notificationMessage.Notification == "Refresh current module")
            {
                if (notificationMessage.Content == this.Module)
                {

                    this.MessengerInstance.Send(
                        new PropertyChangedMessage<ModuleTreeViewModel>(null, this, "RefreshGroupsWidgets"));
                }

            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether is tree item expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => this.isExpanded;

            // Any assignment, including false, sets the parent module group or module system node
            // to expanded, so a selected module is always visible under an open parent.
            set
            {
                this.isExpanded = value;

                if (ParentViewModel as ModulesGroupTreeViewModel != null)
                {
                    (ParentViewModel as ModulesGroupTreeViewModel).IsExpanded = true;
                }

                if (ParentViewModel as ModuleSystemTreeViewModel != null)
                {
                    (ParentViewModel as ModuleSystemTreeViewModel).IsExpanded = true;
                }

                this.RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Serves as the CanExecute check for most of this node's commands; it returns true only
        /// outside commissioning mode.
        /// </summary>
        public bool IsAddControlGroupEnabled()
        {
            return false == UIControlService.IsCommisioningMode;
        }

        /// <summary>
        /// True only outside commissioning mode and when the clipboard holds a group in the
        /// "ZenneTraPropertiesGroup" format.
        /// </summary>
        public bool IsPasteControlGroupEnabled()
        {
            return false == UIControlService.IsCommisioningMode && this.HavePropertiesGroupInClipboard() != null;
        }

        /// <summary>
        /// Gets the module data of the tree item being displayed.
        /// </summary>
        public ZenneTraModule Module => ZenneTraProjectDataStructure as ZenneTraModule;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Gets a command to add new controls group to module.
        /// </summary>
        public RelayCommand AddControlGroupCommand { get; }

        /// <summary>
        /// Gets a command to add module control group to monitoring pane.
        /// </summary>
        public RelayCommand AddToMonitoringPanelCommand { get; }

        /// <summary>
        /// Gets a command to import controls group from file.
        /// </summary>
        public RelayCommand ImportGroupCommand { get; }

        /// <summary>
        /// Gets a command to export module to file.
        /// </summary>
        public RelayCommand ExportModuleCommand { get; }

        /// <summary>
        /// Gets a command to remove module.
        /// </summary>
        public RelayCommand RemoveModuleCommand { get; }

        /// <summary>
        /// Gets a command to copy module to Clipboard.
        /// </summary>
        public RelayCommand CopyModuleCommand { get; }

        /// <summary>
        /// Gets a command to paste properties group to module.
        /// </summary>
        public RelayCommand PastePropertiesGroupCommand { get; }

        /// <summary>
        /// Gets a command show properties command.
        /// </summary>
        public RelayCommand ModulePropertiesCommand { get; }

        /// <summary>
        /// A new command object is built on every read and bound to OnCurrentCellChanged.
        /// </summary>
        public RelayCommand<object> CurrentCellChanged
        {
            get
            {
                return new RelayCommand<object>(this.OnCurrentCellChanged);
            }
        }


        /// <summary>
        /// A new command object is built on every read and bound to OnCheckCommand.
        /// </summary>
        public RelayCommand<object> CheckCommand
        {
            get
            {
                return new RelayCommand<object>(this.OnCheckCommand);
            }
        }

        public UserRoles UserRole
        {
            get { return this.userRole; }
            set
            {
                this.userRole = value;
                this.RaisePropertyChanged(nameof(this.UserRole));
            }
        }
        #endregion Commands
        /// <summary>
        /// Loads the current module's properties into the dialog source, like
        /// OnModulePropertiesCommand, but calls Show with different arguments.
        /// </summary>
        public void ReloadProperties()
        {
            this.Properties = ProjectService.CurrentModule.Properties;
            ModelessDialogService.Show(this, false);
        }

        #region PrivateMethods

        private void OnUserLevelPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentUserRole")
            {
                // When the role changes, the service reference is replaced by the instance that
                // raised the event.
                this.UserLevelService = (IUserLevelService)sender;
            }
        }

        private void OnModulePropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                ProjectTreeItemName = this.Module.Name;
            }

            // Selecting the module in the model selects this node and expands it, which in turn
            // expands its parent through the IsExpanded setter.
            if (e.PropertyName == "IsSelected")
            {
                this.IsExpanded = this.Module.IsSelected;
                this.IsSelected = this.Module.IsSelected;
            }
        }

        private void OnAddControlGroupCommand()
        {
            // New groups start with Engineer for both accessibility and editability. The group is
            // registered with the project before its tree node is created, so the node wraps a
            // group that is already part of the model.
            ZenneTraPropertiesGroup newGroup = new ZenneTraPropertiesGroup(Resources.ModuleTreeViewModel_OnAddControlGroupCommand_New_control_group)
            {
                Accessibility = UserRoles.Engineer,
                Editability = UserRoles.Engineer,
            };

            ProjectService.AddControlsGroup(this.Module, newGroup);

            PropertiesGroupTreeViewModel newTreeItem = new PropertiesGroupTreeViewModel(newGroup, this) { IsGroupExpanded = true, IsExpanded = true };

            ModuleTreeItems.Add(newTreeItem);

            // Raised by name because the collection reference itself does not change; the message
            // then lets group widgets rebuild.
            this.RaisePropertyChanged("ModuleTreeItems");
            this.MessengerInstance.Send(
                        new PropertyChangedMessage<ModuleTreeViewModel>(null, this, "RefreshGroupsWidgets"));
        }

        private void OnAddToMonitoringPanelCommand()
        {
            // The project is marked changed before a monitoring wrapper for this module is handed
            // to the current system.
            ProjectService.HasChanged = true;
            ProjectService.CurrentSystem.AddMonitoringModule(new ZenneTraMonitoringModule(this.Module));
        }

        private void OnImportGroupCommand()
        {
            // The dialog starts in the Groups folder under the startup path when that folder
            // exists, and in the startup path otherwise.
            string currentDirectory = Application.StartupPath ?? "";
            if (Directory.Exists(currentDirectory + @"\Groups"))
            {
                currentDirectory = currentDirectory + @"\Groups";
            }

            using (OpenFileDialog openDialog = new OpenFileDialog
            {
                InitialDirectory = currentDirectory,
                Filter = Resources.ModuleTreeViewModel_OnImportGroupCommand_Lanbenia_properties_groups___grp
            })
            {
                // Cancelling the dialog changes nothing.
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    ZenneTraPropertiesGroup newPropertiesGroup = ProjectService.OpenPropertiesGroupFromFile(openDialog.FileName);
                    if (newPropertiesGroup == null)
                    {
                        return;
                    }
                    // Gives the imported group new IDs before it joins the module, so importing
                    // the same file twice does not produce two groups with the same IDs.
                    newPropertiesGroup.ChangeAllIDs();
                    ProjectService.AddControlsGroup(this.Module, newPropertiesGroup);

                    PropertiesGroupTreeViewModel newTreeItem = new PropertiesGroupTreeViewModel(newPropertiesGroup, this) { IsGroupExpanded = true, IsExpanded = true };
                    ModuleTreeItems.Add(newTreeItem);
                    // Runs only after AddControlsGroup, so the group is already attached when
                    // GetZenneTraSystem is asked for its system. It checks the group's data entries
                    // against that system's device dictionary.
                    newPropertiesGroup.DataEntriesToODCheck(newPropertiesGroup.GetZenneTraSystem().SystemDevice.DeviceDictionary);

                    this.RaisePropertyChanged("ModuleTreeItems");
                    this.MessengerInstance.Send(
                        new PropertyChangedMessage<ModuleTreeViewModel>(null, this, "RefreshGroupsWidgets"));


                    ProjectService.HasChanged = true;
                }
            }
        }
        private void OnExportModuleCommand()
        {
            // Creates the Modules folder on first export so the save dialog can open in it.
            if (!Directory.Exists(Application.StartupPath + @"\Modules"))
            {
                Directory.CreateDirectory(Application.StartupPath + @"\Modules");
            }

            using (SaveFileDialog saveFileDlg = new SaveFileDialog())
            {
                saveFileDlg.InitialDirectory = Application.StartupPath + @"\Modules";
                saveFileDlg.FileName = string.Format(Resources.ModuleTreeViewModel_OnExportModuleCommand__0__msys, this.ProjectTreeItemName);

                if (saveFileDlg.ShowDialog() == DialogResult.OK)
                {
                    // If the chosen name does not end in the expected extension, the format string
                    // is applied again to the full name. For example, a typed name with another
                    // extension keeps that extension and gets the expected one added after it.
                    if (Path.GetExtension(saveFileDlg.FileName) != Resources.ModuleTreeViewModel_OnExportModuleCommand__msys)
                    {
                        saveFileDlg.FileName = string.Format(Resources.ModuleTreeViewModel_OnExportModuleCommand__0__msys, saveFileDlg.FileName);
                    }

                    ProjectService.SaveModuleToFile(saveFileDlg.FileName, this.Module);
                }
            }
        }

        private void OnRemoveModuleCommand()
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBoxHelper.Show(
                    Resources.ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Are_you_sure_,
                    Resources.ModuleTreeViewModel_OnRemoveModuleCommand_Remove_Module,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                // The node removes itself from whichever of the two parent types holds it, then
                // the module is removed from the project and disposed.
                if (ParentViewModel as ModuleSystemTreeViewModel != null)
                {
                    (ParentViewModel as ModuleSystemTreeViewModel).ModuleTreeItems.Remove(this);
                }

                if (ParentViewModel as ModulesGroupTreeViewModel != null)
                {
                    (ParentViewModel as ModulesGroupTreeViewModel).ModuleTreeItems.Remove(this);
                }

                ProjectService.RemoveModule(this.Module);
                this.Module.Dispose();

                // Detach runs last; it unsubscribes from the disposed module and closes any
                // properties dialog still open for it.
                Detach();
            }
        }

        private bool CanRemoveModuleCommand()
        {
            // -1 marks a module with no system. Removal is allowed either when the module has no
            // system or when its system is Idle; every other state disables the command.
            SystemState systemState = this.Module.GetZenneTraSystem() != null ? this.Module.GetZenneTraSystem().State : (SystemState)(-1);
            return systemState == SystemState.Idle || systemState == (SystemState)(-1);
        }

        /// <summary>
        /// Looks up the first entry whose key matches. For the auto-import key, an existing entry
        /// is updated only if it is a CheckBoxPropertyKeyValuePair, and its type is reset to
        /// checkbox; otherwise the value is written into the entry in place. A missing key is
        /// appended, as a checkbox entry for auto-import and as a plain KeyValuePair for everything
        /// else.
        /// </summary>
        private void UpdatePropertyValueByKey(
            string key,
            string value)
        {
            var propItem = this.Module.Properties.FirstOrDefault(i => i.Key == key);
            if (propItem != null)
            {
                int propIndex = this.Module.Properties.IndexOf(propItem);
                if (key == EnumHelper.GetDescription(PropertiesType.AutoImportActualValues))
                {
                    if (Module.Properties[propIndex] is CheckBoxPropertyKeyValuePair item)
                    {
                        item.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox);
                        item.Value = value;
                    }
                }
                else
                {
                    this.Module.Properties[propIndex].Value = value;
                }
            }
            else
            {
                if (key == EnumHelper.GetDescription(PropertiesType.AutoImportActualValues))
                {
                    this.Module.Properties.Add(new CheckBoxPropertyKeyValuePair { Key = key, Value = value, PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox) });
                }
                else
                {
                    this.Module.Properties.Add(new KeyValuePair { Key = key, Value = value });
                }
            }
        }
        private void OnModulePropertiesCommand()
        {
            // The dialog shows the project's current module, which is not necessarily this node's
            // module.
            this.Properties = ProjectService.CurrentModule.Properties;
            ModelessDialogService.Show(this, true, true, true);
        }
        private void OnCurrentCellChanged(
                        object sender)
        {
            // Any edited KeyValuePair marks the project changed, even when its key matches none of
            // the three cases below. The matching value is written to
            // ProjectService.CurrentModule, and a name change there reaches this node's label
            // through OnModulePropertyChanged when that module is this one.
            if (sender is KeyValuePair item)
            {
                ProjectService.HasChanged = true;
                if (EnumHelper.GetDescription(PropertiesType.ModuleName) == item.Key)
                {
                    ProjectService.CurrentModule.Name = item.Value;
                }

                if (EnumHelper.GetDescription(PropertiesType.Version) == item.Key)
                {
                    ProjectService.CurrentModule.Version = item.Value;
                }

                if (EnumHelper.GetDescription(PropertiesType.Description) == item.Key)
                {
                    ProjectService.CurrentModule.Description = item.Value;
                }
            }
        }

        private void OnCheckCommand(
                                object sender)
        {
            if (sender is KeyValuePair item)
            {
                if (EnumHelper.GetDescription(PropertiesType.AutoImportActualValues) == item.Key)
                {
                    // The comparison ignores case through invariant upper-casing, so "TRUE"
                    // against a true flag counts as unchanged. For example, item value "True"
                    // while the flag is false differs, and the flag becomes true because the value
                    // equals Boolean.TrueString.
                    if (Module.AutoImportActualValues.ToString().ToUpper(CultureInfo.InvariantCulture) != item.Value.ToUpper(CultureInfo.InvariantCulture))
                    {
                        Module.AutoImportActualValues = item.Value == Boolean.TrueString;
                    }
                }
            }
        }

        private void OnCopyModuleCommand()
        {
            var dataFormat = DataFormats.GetFormat("ZenneTraModule");
            // A deep clone is placed on the clipboard, so later edits to the module do not change
            // what gets pasted.
            ZenneTraModule module = (ZenneTraModule)Module.CloneStructure(true);
            System.Windows.DataObject dataObject = new System.Windows.DataObject(dataFormat.Name, module);

            Clipboard.SetDataObject(dataObject);

            // Sets the service's ClipboardChanged flag after the clipboard is written.
            UIControlService.ClipboardChanged = true;
        }

        private void OnPastePropertiesGroupCommand()
        {
            var dataFormat = DataFormats.GetFormat("ZenneTraPropertiesGroup");
            ZenneTraPropertiesGroup grp = HavePropertiesGroupInClipboard();

            if (grp != null)
            {
                // The clipboard group is cloned again, so pasting twice adds two independent
                // groups. The new tree node is left collapsed, unlike added or imported groups.
                grp = (ZenneTraPropertiesGroup)grp.CloneStructure(true);
                Module.AddGroup(grp);
                ModuleTreeItems.Add(new PropertiesGroupTreeViewModel(grp, this));
                // The data-entry check runs on the whole system of the pasted group, after it has
                // been added to the module.
                grp.GetZenneTraSystem().DataEntriesToODCheck(grp.GetZenneTraSystem().SystemDevice.DeviceDictionary);
                ProjectService.HasChanged = true;

                this.MessengerInstance.Send(
                        new PropertyChangedMessage<ModuleTreeViewModel>(null, this, "RefreshGroupsWidgets"));
            }
        }

        private bool CanPastePropertiesGroupCommand()
        {
            return HavePropertiesGroupInClipboard() != null;
        }

        /// <summary>
        /// Returns null when the clipboard has no "ZenneTraPropertiesGroup" data or when that data is
        /// not a ZenneTraPropertiesGroup. Because CanPastePropertiesGroupCommand calls this, the
        /// clipboard is read on every command requery.
        /// </summary>
        private ZenneTraPropertiesGroup HavePropertiesGroupInClipboard()
        {
            DataFormats.Format dataFormat = DataFormats.GetFormat("ZenneTraPropertiesGroup");
            if (Clipboard.ContainsData(dataFormat.Name))
            {
                IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject.GetData(dataFormat.Name) is ZenneTraPropertiesGroup grp)
                {
                    return grp;
                }
            }

            return null;
        }


        #endregion PrivateMethods
    }
}
