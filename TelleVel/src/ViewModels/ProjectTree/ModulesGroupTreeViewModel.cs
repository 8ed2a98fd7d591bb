/*
 * Presents a ZenneTraModulesGroup as a project-tree node and runs its context commands: add,
 * import, export, copy, paste, remove, and a properties dialog. The constructor builds a
 * ModuleTreeViewModel child for each module that is not a ZenneTraMonitoringModule. It writes the
 * group's name, version and description into its Properties key/value list under enum-description
 * keys, and OnCurrentCellChanged matches edits against those same keys. It also subscribes to
 * UIControlService and to the group's PropertyChanged; Detach removes both handlers, detaches the
 * children and closes this node's modeless dialogs. Commands that change modules update both the
 * model (ModGroup.AddModule) and ModuleTreeItems, so the two stay in step.
 */
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Properties;
using lanbenia.techbase.general;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using lanbenia.wpfbase.dialogs;
using TelleVel.ViewModels.ProjectTree.Interfaces;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.Views.Dialogs;
using Serilog;
using GalaSoft.MvvmLight;
using BindingFlags = System.Reflection.BindingFlags;
using IDataObject = System.Windows.IDataObject;
using Application = System.Windows.Forms.Application;
using DataFormats = System.Windows.Forms.DataFormats;

namespace TelleVel.ViewModels.ProjectTree
{
    /// <summary>
    /// Class representing modules group tree view model
    /// </summary>
    public class ModulesGroupTreeViewModel : ProjectTreeItemBaseViewModel
    {
        /// <summary>
        /// Indicates if tree view node is expanded
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// Represents list of modules in module group
        /// </summary>
        private ObservableCollection<ViewModelBase> modules = new ObservableCollection<ViewModelBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModulesGroupTreeViewModel"/> class.
        /// </summary>
        /// <param name="modulesGroup">The modules group.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        public ModulesGroupTreeViewModel(ZenneTraModulesGroup modulesGroup, ModuleSystemTreeViewModel parentViewModel) : base(
            modulesGroup, parentViewModel)
        {
            // Monitoring modules are left out of the tree. The import path creates such modules
            // through AddMonitoringModule, so they never get a node here.
            ModGroup.Modules.Where(x => !(x is ZenneTraMonitoringModule)).ToList().ForEach(x => ModuleTreeItems.Add(new ModuleTreeViewModel(x, this)));
            ProjectTreeItemName = ModGroup.Name;
            // Each key is the description text of a PropertiesType value. An existing entry is
            // updated in place; otherwise a new entry is appended.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ModuleGroupName), ModGroup.Name);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Version), ModGroup.Version);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), ModGroup.Description);
            // Maps this view model type to PropertiesDialogView, which ModelessDialogService uses
            // when showing the properties dialog.
            ModelessDialogService.Register<ModulesGroupTreeViewModel, PropertiesDialogView>();
            // Re-raises the enable-state notifications whenever any UIControlService property
            // changes. The handler is removed in Detach.
            UIControlService.PropertyChanged += SetEnableDisableControlsState;
            // Keeps the tree label and expansion in sync with the model. The handler is
            // unsubscribed in Detach through ModGroup, which is the same object.
            modulesGroup.PropertyChanged += OnModuleGroupPropertyChanged;
        }

        /// <summary>
        /// Detaches this instance.
        /// </summary>
        public override void Detach()
        {
            // Children are detached first so that their own handlers are released before this
            // node's.
            ModuleTreeItems.OfType<IDetachable>().ToList().ForEach(x => x.Detach());
            ModGroup.PropertyChanged -= OnModuleGroupPropertyChanged;

            UIControlService.PropertyChanged -= SetEnableDisableControlsState;

            //Remove from ModelessDialogService
            ModelessDialogService.CloseModelessDialogs(this, DataObject);
            
            // Base detach runs last, after the handlers that use the base's services have been
            // removed.
            base.Detach();
        }

        /// <summary>
        /// Gets the data object.
        /// </summary>
        public object DataObject
        {
            // Returns the underlying project structure. Detach passes it to CloseModelessDialogs.
            get => ZenneTraProjectDataStructure;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Notifies only on a real change. Any change, collapse included, sets the parent
                // ModuleSystemTreeViewModel to expanded.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    if (ParentViewModel is ModuleSystemTreeViewModel parent)
                        parent.IsExpanded = true;
                    this.RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can add module.
        /// </summary>
        public bool IsAddModuleEnabled()
        {
            // Reused as the CanExecute check of most commands. All of them are disabled while
            // commissioning mode is on.
            return !UIControlService.IsCommisioningMode;
        }

        /// <summary>
        /// Determines whether this instance can paste module.
        /// </summary>
        public bool IsPasteModuleEnabled()
        {
            // Reads the clipboard on every call.
            return !UIControlService.IsCommisioningMode && HaveModuleInClipboard() != null;
        }

        /// <summary>
        /// Gets the module group.
        /// </summary>
        public ZenneTraModulesGroup ModGroup => ZenneTraProjectDataStructure as ZenneTraModulesGroup;

        #region Commands

        /// <summary>
        /// Gets the add module to group command.
        /// </summary>
        public RelayCommand AddModuleToGroupCommand
        {
            // Each get builds a new RelayCommand, so every binding gets its own instance.
            get { return new RelayCommand(OnAddModuleToGroupCommand, IsAddModuleEnabled); }
        }

        /// <summary>
        /// Gets the import module command.
        /// </summary>
        public RelayCommand ImportModuleCommand
        {
            get { return new RelayCommand(OnImportModuleCommand, IsAddModuleEnabled); }
        }

        /// <summary>
        /// Gets the export modules group command.
        /// </summary>
        public RelayCommand ExportModulesGroupCommand
        {
            // Export shares the commissioning-mode gate with add.
            get { return new RelayCommand(OnExportModulesGruopCommand, IsAddModuleEnabled); }
        }

        /// <summary>
        /// Gets the copy module group command.
        /// </summary>
        public RelayCommand CopyModuleGroupCommand
        {
            get { return new RelayCommand(OnCopyModuleGroupCommand, IsAddModuleEnabled); }
        }

        /// <summary>
        /// Gets the paste module command.
        /// </summary>
        public RelayCommand PasteModuleCommand
        {
            // Paste requires both non-commissioning mode and a ZenneTraModule on the clipboard.
            get { return new RelayCommand(OnPasteModuleCommand, CanPasteModuleCommand); }
        }

        /// <summary>
        /// Gets the remove module command.
        /// </summary>
        public RelayCommand RemoveModulesGroupCommand
        {
            // Remove also depends on the connection state of the owning system.
            get { return new RelayCommand(OnRemoveModulesGroupCommand, CanRemoveModulesGroupCommand); }
        }

        /// <summary>
        /// Gets the module group properties command.
        /// </summary>
        public RelayCommand ModuleGroupPropertiesCommand
        {
            get { return new RelayCommand(OnModuleGroupPropertiesCommand, IsAddModuleEnabled); }
        }

        /// <summary>
        /// Gets the current cell changed.
        /// </summary>
        public RelayCommand<object> CurrentCellChanged
        {
            // Receives the edited properties-grid item and has no CanExecute.
            get { return new RelayCommand<object>(OnCurrentCellChanged); }
        }
        #endregion

        /// <summary>
        /// Reloads the properties.
        /// </summary>
        public void ReloadProperties()
        {
            // The properties come from ProjectService.CurrentModuleGroup, not from ModGroup. The
            // two match only when this group is the current one.
            Properties = ProjectService.CurrentModuleGroup.Properties;

            ModelessDialogService.Show(this, false);
        }

        /// <summary>
        /// Sets the state of the enable disable controls.
        /// </summary>
        public void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Raises notifications under the names of the two enable checks, so that bindings
            // re-evaluate them.
            this.RaisePropertyChanged("IsAddModuleEnabled");
            this.RaisePropertyChanged("IsPasteModuleEnabled");   
        }

        /// <summary>
        /// Opens the and select first child. Usied from ModuleSystemTreeViewModel
        /// </summary>
        public void OpenAndSelectFirstChild()
        {
            // Expands the first child only. Nothing happens when the list is empty or the first
            // item is not a ModuleTreeViewModel.
            var firstChild = ModuleTreeItems.FirstOrDefault() as ModuleTreeViewModel;
            if (firstChild != null) firstChild.IsExpanded = true;
        }

        /// <summary>
        /// Called when [export modules gruop command].
        /// </summary>
        private void OnExportModulesGruopCommand()
        {
            // Makes sure a ModulesGroups folder exists under the startup path, so that it can
            // serve as the dialog's initial directory.
            if (!Directory.Exists(Application.StartupPath + "\\ModulesGroups"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\ModulesGroups");
            }

            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.InitialDirectory = Application.StartupPath + "\\ModulesGroups";
                //mg = modules group
                saveFileDialog.FileName = string.Format(Resources.ModulesGroupTreeViewModel_OnExportModulesGruopCommand__0__mg, ModGroup.Name);

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // If the chosen name lacks the expected extension resource, it is run through
                    // the same format resource used for the default name before saving.
                    if (!Path.GetExtension(saveFileDialog.FileName).Equals(Resources.ModulesGroupTreeViewModel_OnExportModulesGruopCommand__mg))
                    {
                        saveFileDialog.FileName = string.Format(Resources.ModulesGroupTreeViewModel_OnExportModulesGruopCommand__0__mg, saveFileDialog.FileName);
                    }
                    // Saving happens only after the dialog returns OK. Cancel writes nothing.
                    ProjectService.SaveModulesGroupToFile(saveFileDialog.FileName, ModGroup);
                }
            }
        }

        /// <summary>
        /// Called when [add module to group command].
        /// </summary>
        private void OnAddModuleToGroupCommand()
        {
            // A new module starts editable, with Engineer as both its accessibility and its
            // editability role.
            var module = new ZenneTraModule
            {
                Name = Resources.ModulesGroupTreeViewModel_OnAddModuleToGroupCommand_New_Module,
                Accessibility = UserRoles.Engineer,
                Editability = UserRoles.Engineer,
                IsEditable = true,
            };
            var moduleTreeItem = new ModuleTreeViewModel(module, this)
            {
                IsExpanded = true,
                IsSelected = true,
            };
            // The module is added to the model before AddControlGroupCommand runs, and the tree
            // item is appended last.
            ModGroup.AddModule(module);
            moduleTreeItem.AddControlGroupCommand.Execute(this);
            ModuleTreeItems.Add(moduleTreeItem);
        }

        /// <summary>
        /// Called when [remove modules group command].
        /// </summary>
        private void OnRemoveModulesGroupCommand()
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBoxHelper.Show(Resources.ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Are_you_sure_, Resources.ModulesGroupTreeViewModel_OnRemoveModulesGroupCommand_Remove_Module_Group, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The group is removed from the project and then disposed.
                ProjectService.RemoveModulesGroup(ModGroup);
                ModGroup.Dispose();
                // The node leaves the parent's list and detaches only when the parent is a
                // ModuleSystemTreeViewModel. Otherwise it stays subscribed.
                if (ParentViewModel is ModuleSystemTreeViewModel parent)
                {
                    parent.ModuleTreeItems.Remove(this);
                    //Detach from event listeners
                    Detach();
                }
            }
        }

        /// <summary>
        /// Called when [can remove modules group command].
        /// </summary>
        private bool CanRemoveModulesGroupCommand()
        {
            // With no owning system the check returns true at once, skipping the
            // commissioning-mode gate.
            var system = ModGroup.GetZenneTraSystem();
            if (system == null)
                return true;

            var systemState = system.State;
            // Otherwise removal needs non-commissioning mode and a system state of Disconnected or
            // Idle. Any other state, such as a running connection, blocks it.
            return IsAddModuleEnabled() && (systemState == SystemState.Disconnected || systemState == SystemState.Idle);
        }

        /// <summary>
        /// Updates the property value by key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        private void UpdatePropertyValueByKey(string key, string value)
        {
            // KeyValuePair here is the project's own reference type with a settable Value, so null
            // means the key was not found. Only the first match is updated.
            KeyValuePair foundItem = ModGroup.Properties.FirstOrDefault(i => i.Key == key);
            //Item is found
            if (foundItem != null)
            {
                var index = ModGroup.Properties.IndexOf(foundItem);
                ModGroup.Properties[index].Value = value;
            }
            else
            {
                ModGroup.Properties.Add(new KeyValuePair { Key = key, Value = value });
            }

        }
        #region Properties tab
        /// <summary>
        /// Called when [module group properties command].
        /// </summary>
        private void OnModuleGroupPropertiesCommand()
        {
            // Same property source as ReloadProperties, but the dialog is shown with all three
            // flags set.
            Properties = ProjectService.CurrentModuleGroup.Properties;
            ModelessDialogService.Show(this, true, true, true);
        }

        /// <summary>
        /// Called when [current cell changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnCurrentCellChanged(object sender)
        {
            // Items that are not KeyValuePair are ignored.
            var p = sender as KeyValuePair;
            if (p != null)
            {
                //Not necessery but used in bool to string converter
                ProjectService.HasChanged = true;

                // Keys are compared with the same enum descriptions used when the list was filled.
                // Edits go to ProjectService.CurrentModuleGroup, not directly to ModGroup.
                if (EnumHelper.GetDescription(PropertiesType.ModuleGroupName) == p.Key)
                {
                    ProjectService.CurrentModuleGroup.Name = p.Value;
                }
                if (EnumHelper.GetDescription(PropertiesType.Version) == p.Key)
                {
                    ProjectService.CurrentModuleGroup.Version = p.Value;
                }
                if (EnumHelper.GetDescription(PropertiesType.Description) == p.Key)
                {
                    ProjectService.CurrentModuleGroup.Description = p.Value;
                }
            }
                      
        }

        #endregion Properties tab

        #region Copy/paste approach
        /// <summary>
        /// Called when [copy module command].
        /// </summary>
        private void OnCopyModuleGroupCommand()
        {
            // The clipboard format is registered under the type name ZenneTraModulesGroup.
            // HaveModuleInClipboard looks for the ZenneTraModule format instead.
            var modulesGroupsFormat = DataFormats.GetFormat(typeof(ZenneTraModulesGroup).Name);
            // A clone goes onto the clipboard, so later edits to ModGroup do not change what was
            // copied.
            ZenneTraModulesGroup cloneModlesGroup = (ZenneTraModulesGroup) ModGroup.CloneStructure(true);
            System.Windows.DataObject data = new System.Windows.DataObject(modulesGroupsFormat.Name, cloneModlesGroup);

            System.Windows.Clipboard.SetDataObject(data);
            // Signals other listeners that the clipboard content has changed.
            UIControlService.ClipboardChanged = true;
        }

        private void OnPasteModuleCommand()
        {
            ZenneTraModule module = HaveModuleInClipboard();
            // The clipboard object is cloned again, so each paste adds its own instance. A null
            // clipboard result stays null through the ?. operator.
            module = (ZenneTraModule) module?.CloneStructure(true);

            if (module != null)
            {
                ModGroup.AddModule(module);
                ModuleTreeItems.Add(new ModuleTreeViewModel(module, this));
                // Runs after AddModule, and reaches the system's device dictionary through the
                // module itself.
                module.GetZenneTraSystem().DataEntriesToODCheck(module.GetZenneTraSystem().SystemDevice.DeviceDictionary);
                ProjectService.HasChanged = true;
            }
        }

        /// <summary>
        /// Same test as IsPasteModuleEnabled, expressed through IsAddModuleEnabled.
        /// </summary>
        private bool CanPasteModuleCommand()
        {
            return IsAddModuleEnabled() && HaveModuleInClipboard() != null;
        }

        /// <summary>
        /// Returns null when the ZenneTraModule format is absent or its data is not a
        /// ZenneTraModule.
        /// </summary>
        private ZenneTraModule HaveModuleInClipboard()
        {
            //Check if there is data in clipboard
            var moduleTreeFormat = DataFormats.GetFormat(typeof (ZenneTraModule).Name);
            if (System.Windows.Clipboard.ContainsData(moduleTreeFormat.Name))
            {
                IDataObject data = System.Windows.Clipboard.GetDataObject();
                ZenneTraModule copiedModule = data.GetData(moduleTreeFormat.Name) as ZenneTraModule;
                if (copiedModule != null)
                {
                    return copiedModule;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Called when [import module command].
        /// </summary>
        private void OnImportModuleCommand()
        {
            // StartupPath is used as the starting folder, or an empty string if it is null. The
            // Modules subfolder is chosen only if it already exists.
            var directoryPath =  Application.StartupPath ?? "";
            if (Directory.Exists(directoryPath + "\\Modules"))
            {
                directoryPath = directoryPath + "\\Modules";
            }

            OpenFileDialog fd = new OpenFileDialog
            {
                InitialDirectory = directoryPath,
                Filter = Resources.ModulesGroupTreeViewModel_OnImportModuleCommand_Lanbenia_modules___msys,
            };

            // fd is created outside the using block but is disposed by it.
            using (OpenFileDialog openFileDialog = fd)
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // A file that does not yield a ZenneTraModule ends the import without any
                    // message.
                    ZenneTraModule module = ProjectService.OpenModuleFromFile(openFileDialog.FileName) as ZenneTraModule;
                    if (module == null)
                    {
                        return;
                    }
                    // IDs are regenerated before the module joins the group, so importing the same
                    // file twice gives different IDs.
                    module.ChangeAllIDs();
                    ModGroup.AddModule(module);
                    ModuleTreeViewModel moduleTreeViewModel = new ModuleTreeViewModel(module, this) {IsExpanded = true, IsSelected = true};
                    ModuleTreeItems.Add(moduleTreeViewModel);
                    module.DataEntriesToODCheck(module.GetZenneTraSystem().SystemDevice.DeviceDictionary);
                    // Notifies bindings on ModGroup, because the group's module list has changed.
                    this.RaisePropertyChanged("ModGroup");
                    ProjectService.HasChanged = true;
                    // When the module asks for it, a monitoring module wrapping it is added to the
                    // current system. The constructor keeps such modules out of the tree.
                    if (module.AutoImportActualValues)
                    {
                        ProjectService.CurrentSystem.AddMonitoringModule(new ZenneTraMonitoringModule(module));
                    }
                }
            }
        }
        /// <summary>
        /// A model-side rename updates the tree label. The model's IsSelected drives IsExpanded, so
        /// selecting the group expands it and deselecting collapses it.
        /// </summary>
        private void OnModuleGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModGroup.Name))
            {
                ProjectTreeItemName = ModGroup.Name;
            }

            if (e.PropertyName == nameof(ModGroup.IsSelected))
            {
                IsExpanded = ModGroup.IsSelected;
            }
        }
    }
}
