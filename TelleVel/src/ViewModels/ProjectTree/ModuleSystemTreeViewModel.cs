/*
 * Presents one system of the project as a tree node. Its children are the system's module groups and
 * the modules that sit directly in the system, in model order. The system's name, version and
 * description are mirrored into its property list for the properties dialog, and edits there are
 * written back. Commands add, import and paste module groups and modules, and export, copy and
 * remove the system itself; each changes the model through ProjectService (or the system) and the
 * child collection together.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.techbase.general;
using TelleVel.Enums;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.ProjectTree.Interfaces;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.Views.Dialogs;
using Application = System.Windows.Forms.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.Forms.DataFormats;

namespace TelleVel.ViewModels.ProjectTree
{
    /// <summary>
    /// The tree node for one system, placed under ProjectsTreeViewModel and holding group and
    /// module nodes; it subscribes to the UI control service and to the model, and Detach must run
    /// when the node goes, to undo those subscriptions.
    /// </summary>
    public class ModuleSystemTreeViewModel : ProjectTreeItemBaseViewModel
    {
        // Texts with no resource key yet.
        private const string NewModulesGroupName = "New Module Group";
        /// <summary>
        /// Uses the OpenFileDialog filter form "label|pattern", so only files ending in .mg are
        /// listed.
        /// </summary>
        private const string ModulesGroupsFilter = "Lanbenia modules groups|*.mg";

        /// <summary>
        /// Set both by the view and by the model's IsSelected (see OnSystemPropertyChanged).
        /// </summary>
        private bool isExpanded;

        public ModuleSystemTreeViewModel(ZenneTraSystem system, ProjectsTreeViewModel parentViewModel)
            : base(system, parentViewModel)
        {
            // Groups and the modules placed straight into the system become children in model
            // order; monitoring modules are shown in the monitoring panel, not in the tree.
            foreach (var child in ModuleSystem.Siblings.Where(s => s.Parent == ModuleSystem).ToList())
            {
                if (child is ZenneTraModulesGroup group)
                {
                    ModuleTreeItems.Add(new ModulesGroupTreeViewModel(group, this));
                }
                else if (child is ZenneTraModule module && !(module is ZenneTraMonitoringModule))
                {
                    ModuleTreeItems.Add(new ModuleTreeViewModel(module, this));
                }
            }

            // The property rows are keyed by the description of each PropertiesType value;
            // OnCurrentCellChanged matches edits against the same keys.
            ProjectTreeItemName = ModuleSystem.Name;
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.SystemName), ModuleSystem.Name);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Version), ModuleSystem.Version);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), ModuleSystem.Description);

            // Registers the properties dialog view for this view model type, so the later calls to
            // ModelessDialogService.Show for this node open a PropertiesDialogView.
            ModelessDialogService.Register<ModuleSystemTreeViewModel, PropertiesDialogView>();
            // Each of these handlers is removed in Detach; without that, the service and the model
            // would keep raising events on a node that has already been removed.
            UIControlService.PropertyChanged += SetEnableDisableControlsState;
            ModuleSystem.PropertyChanged += OnSystemPropertyChanged;
        }

        /// <summary>
        /// Children are detached first, then this node's handlers are removed, its dialogs are
        /// closed and the base is detached last.
        /// </summary>
        public override void Detach()
        {
            ModuleTreeItems.OfType<IDetachable>().ToList().ForEach(x => x.Detach());
            ModuleSystem.PropertyChanged -= OnSystemPropertyChanged;
            UIControlService.PropertyChanged -= SetEnableDisableControlsState;
            // Closes any modeless dialog that was opened for this view model and its model object.
            ModelessDialogService.CloseModelessDialogs(this, DataObject);
            base.Detach();
        }

        #region Properties

        public object DataObject => ZenneTraProjectDataStructure;

        /// <summary>
        /// Null if the structure is not a ZenneTraSystem; the constructor only accepts a
        /// ZenneTraSystem, so here it is always set.
        /// </summary>
        public ZenneTraSystem ModuleSystem => ZenneTraProjectDataStructure as ZenneTraSystem;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Serves as the CanExecute of the context menu commands, so all of them are disabled in
        /// commissioning mode.
        /// </summary>
        public bool IsSystemContextMenuEnabled() => !UIControlService.IsCommisioningMode;

        #endregion

        #region Commands

        public RelayCommand AddModulesGroupCommand => new(OnAddModulesGroupCommand, IsSystemContextMenuEnabled);

        public RelayCommand AddModuleCommand => new(OnAddModuleCommand, IsSystemContextMenuEnabled);

        public RelayCommand ImportModulesGroupCommand => new(OnImportModulesGroupCommand, IsSystemContextMenuEnabled);

        public RelayCommand ImportModuleCommand => new(OnImportModuleCommand, IsSystemContextMenuEnabled);

        public RelayCommand ExportSystemCommand => new(OnExportSystemCommand, IsSystemContextMenuEnabled);

        public RelayCommand CopySystemCommand => new(OnCopySystemCommand, IsSystemContextMenuEnabled);

        /// <summary>
        /// Paste also requires a module group or a module on the clipboard, and that is checked
        /// each time CanExecute is asked.
        /// </summary>
        public RelayCommand PasteCommand => new(OnPasteCommand, CanPasteCommand);

        /// <summary>
        /// Remove also requires the system to be Disconnected or Idle (see CanRemoveSystemCommand).
        /// </summary>
        public RelayCommand RemoveSystemCommand => new(OnRemoveSystemCommand, CanRemoveSystemCommand);

        public RelayCommand SystemPropertiesCommand => new(OnSystemPropertiesCommand, IsSystemContextMenuEnabled);

        /// <summary>
        /// Receives the edited row from the properties dialog grid as a KeyValuePair.
        /// </summary>
        public RelayCommand<object> CurrentCellChanged => new(OnCurrentCellChanged);

        #endregion

        /// <summary>
        /// Points the dialog source at the system's properties and refreshes an open dialog.
        /// </summary>
        public void ReloadProperties()
        {
            Properties = ModuleSystem.Properties;
            ModelessDialogService.Show(this, false);
        }

        /// <summary>
        /// Expands the first group or module and lets a group open its own first module.
        /// </summary>
        public void OpenAndSelectFirstChild()
        {
            // With no children, FirstOrDefault gives null, neither branch matches and nothing
            // happens.
            var firstChild = ModuleTreeItems.FirstOrDefault();
            if (firstChild is ModulesGroupTreeViewModel group)
            {
                group.IsExpanded = true;
                group.OpenAndSelectFirstChild();
            }
            else if (firstChild is ModuleTreeViewModel module)
            {
                module.IsExpanded = true;
            }
        }

        public void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Raised on any property change of the UI control service, so bindings on the context
            // menu state query it again.
            RaisePropertyChanged(nameof(IsSystemContextMenuEnabled));
        }

        #region OnCommand

        private void OnAddModulesGroupCommand()
        {
            var group = new ZenneTraModulesGroup
            {
                Name = NewModulesGroupName,
                Accessibility = UserRoles.Engineer,
                Editability = UserRoles.Engineer,
                IsEditable = true,
            };
            // The model is changed first, then the tree node is added and expanded, and finally
            // the project is marked as changed.
            ProjectService.AddModulesGroup(ModuleSystem, group);
            ModuleTreeItems.Add(new ModulesGroupTreeViewModel(group, this) { IsExpanded = true, IsSelected = true });
            ProjectService.HasChanged = true;
        }

        private void OnAddModuleCommand()
        {
            var module = new ZenneTraModule
            {
                Name = Resources.ModulesGroupTreeViewModel_OnAddModuleToGroupCommand_New_Module,
                Accessibility = UserRoles.Engineer,
                Editability = UserRoles.Engineer,
                IsEditable = true,
            };
            ProjectService.AddModules(ModuleSystem, module);
            var moduleTreeItem = new ModuleTreeViewModel(module, this) { IsExpanded = true, IsSelected = true };
            // The new module's AddControlGroupCommand is run at once, before the node joins the
            // tree.
            moduleTreeItem.AddControlGroupCommand.Execute(this);
            ModuleTreeItems.Add(moduleTreeItem);
            ProjectService.HasChanged = true;
        }

        private void OnImportModulesGroupCommand()
        {
            var fileName = OpenFile("ModulesGroups", ModulesGroupsFilter);
            // A cancelled dialog gives null, and the method stops without changing anything.
            if (fileName == null) return;

            var group = ProjectService.OpenModulesGroupFromFile(fileName);
            // If the service returns no group, the system and the tree are left untouched.
            if (group == null) return;
            group.ChangeAllIDs();
            ProjectService.AddModulesGroup(ModuleSystem, group);
            ModuleTreeItems.Add(new ModulesGroupTreeViewModel(group, this) { IsExpanded = true });
            // The check runs only on the imported group and only after it has been added, against
            // the device dictionary of this system's device.
            group.DataEntriesToODCheck(ModuleSystem.SystemDevice.DeviceDictionary);
            ProjectService.HasChanged = true;
        }

        private void OnImportModuleCommand()
        {
            var fileName = OpenFile("Modules", Resources.ModulesGroupTreeViewModel_OnImportModuleCommand_Lanbenia_modules___msys);
            if (fileName == null) return;

            var module = ProjectService.OpenModuleFromFile(fileName);
            if (module == null) return;
            module.ChangeAllIDs();
            ProjectService.AddModules(ModuleSystem, module);
            ModuleTreeItems.Add(new ModuleTreeViewModel(module, this) { IsExpanded = true, IsSelected = true });
            module.DataEntriesToODCheck(ModuleSystem.SystemDevice.DeviceDictionary);
            ProjectService.HasChanged = true;
            // A module flagged AutoImportActualValues also gets a monitoring module built from it;
            // the constructor keeps such monitoring modules out of the tree.
            if (module.AutoImportActualValues)
            {
                ModuleSystem.AddMonitoringModule(new ZenneTraMonitoringModule(module));
            }
        }

        private void OnExportSystemCommand()
        {
            // The Systems folder under the startup path is created if it is missing, so the save
            // dialog always opens there.
            var directory = Application.StartupPath + @"\Systems";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = directory,
                FileName = ModuleSystem.Name,
                Filter = Resources.ProjectsTreeViewModel_OnImportSystemCommand_Lanbenia_projects___nsys
            })
            {
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The service saves its current system, so this one is made current first.
                    ProjectService.CurrentSystem = ModuleSystem;
                    ProjectService.SaveSystemToFile(saveFileDialog.FileName);
                }
            }
        }

        private void OnCopySystemCommand()
        {
            // The format name is the type name, the same key that FromClipboard<T> builds from
            // typeof(T).Name, so this data is found by a reader asking for ZenneTraSystem.
            var dataFormat = DataFormats.GetFormat(nameof(ZenneTraSystem));
            var system = (ZenneTraSystem)ModuleSystem.CloneStructure(true);
            Clipboard.SetDataObject(new System.Windows.DataObject(dataFormat.Name, system));
            // Raises a change on the UI control service, so nodes listening to it re-check their
            // paste commands.
            UIControlService.ClipboardChanged = true;
        }

        /// <summary>
        /// Pastes a copied module group or module into this system, as a fresh clone.
        /// </summary>
        private void OnPasteCommand()
        {
            // A group on the clipboard takes precedence over a module. Each paste adds a new
            // clone, so pasting the same clipboard twice adds two separate objects.
            if (FromClipboard<ZenneTraModulesGroup>()?.CloneStructure(true) is ZenneTraModulesGroup group)
            {
                ProjectService.AddModulesGroup(ModuleSystem, group);
                ModuleTreeItems.Add(new ModulesGroupTreeViewModel(group, this));
            }
            else if (FromClipboard<ZenneTraModule>()?.CloneStructure(true) is ZenneTraModule module)
            {
                ProjectService.AddModules(ModuleSystem, module);
                ModuleTreeItems.Add(new ModuleTreeViewModel(module, this));
            }
            else
            {
                // When nothing matches, no check runs and HasChanged stays as it was.
                return;
            }

            // The whole system is checked against its device dictionary, not only the pasted item.
            ModuleSystem.DataEntriesToODCheck(ModuleSystem.SystemDevice.DeviceDictionary);
            ProjectService.HasChanged = true;
        }

        private bool CanPasteCommand()
        {
            return IsSystemContextMenuEnabled() && (FromClipboard<ZenneTraModulesGroup>() != null || FromClipboard<ZenneTraModule>() != null);
        }

        private void OnRemoveSystemCommand()
        {
            // Nothing happens unless the user answers yes to the question.
            if (DialogMessage.ShowQuestion(Resources.msgAreYouSure, Resources.msgDelete))
            {
                ProjectService.RemoveSystem(ModuleSystem);
                (ParentViewModel as ProjectsTreeViewModel)?.ModuleTreeItems.Remove(this);
                ProjectService.HasChanged = true;
                // Detach runs last, after the model and the parent's collection have dropped this
                // node.
                Detach();
            }
        }

        private bool CanRemoveSystemCommand()
        {
            var state = ModuleSystem.State;
            // For example, a system in the FirmwareUpdate state cannot be removed until it returns
            // to Idle.
            return IsSystemContextMenuEnabled() && (state == SystemState.Disconnected || state == SystemState.Idle);
        }

        private void OnSystemPropertiesCommand()
        {
            Properties = ModuleSystem.Properties;
            // The dialog source is set to the model's own property list before the dialog opens,
            // so edits in the grid act on those rows.
            ModelessDialogService.Show(this, true, true, true);
        }

        private void OnCurrentCellChanged(object sender)
        {
            // Any KeyValuePair row marks the project as changed, even one whose key matches none
            // of the three keys below.
            if (sender is KeyValuePair item)
            {
                ProjectService.HasChanged = true;
                if (EnumHelper.GetDescription(PropertiesType.SystemName) == item.Key)
                {
                    ModuleSystem.Name = item.Value;
                }

                if (EnumHelper.GetDescription(PropertiesType.Version) == item.Key)
                {
                    ModuleSystem.Version = item.Value;
                }

                if (EnumHelper.GetDescription(PropertiesType.Description) == item.Key)
                {
                    ModuleSystem.Description = item.Value;
                }
            }
        }

        #endregion

        private void UpdatePropertyValueByKey(string key, string value)
        {
            // Uses the first row with the key and adds a row if none exists; on a fresh system the
            // constructor adds the three rows, and later calls only overwrite their values.
            var foundItem = ModuleSystem.Properties.FirstOrDefault(i => i.Key == key);
            if (foundItem != null)
            {
                foundItem.Value = value;
            }
            else
            {
                ModuleSystem.Properties.Add(new KeyValuePair { Key = key, Value = value });
            }
        }

        private void OnSystemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A rename in the model updates the tree label, and selecting the system in the model
            // expands the node while deselecting it collapses the node.
            if (e.PropertyName == nameof(ModuleSystem.Name))
            {
                ProjectTreeItemName = ModuleSystem.Name;
            }

            if (e.PropertyName == nameof(ModuleSystem.IsSelected))
            {
                IsExpanded = ModuleSystem.IsSelected;
            }
        }

        private static string OpenFile(string folder, string filter)
        {
            // Starts in the named subfolder of the startup path only if that folder exists, and
            // otherwise in the startup path itself.
            var directory = Application.StartupPath ?? "";
            if (Directory.Exists(directory + @"\" + folder))
            {
                directory += @"\" + folder;
            }

            using (var openFileDialog = new OpenFileDialog { InitialDirectory = directory, Filter = filter })
            {
                // Returns null when the dialog is cancelled, which the import commands treat as
                // "do nothing".
                return openFileDialog.ShowDialog() == DialogResult.OK ? openFileDialog.FileName : null;
            }
        }

        private static T FromClipboard<T>() where T : class
        {
            var dataFormat = DataFormats.GetFormat(typeof(T).Name);
            // Returns null if the clipboard has no data in this format or if the data is not a T.
            return Clipboard.ContainsData(dataFormat.Name) ? Clipboard.GetDataObject()?.GetData(dataFormat.Name) as T : null;
        }
    }
}
