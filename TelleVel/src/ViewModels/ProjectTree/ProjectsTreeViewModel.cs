/*
 * Presents a project as the root node of the tree. It wraps each system of the project in a child
 * node and mirrors the project's name, creation date, version, description, user role and
 * mechanics write protection into the shared Properties list that the modeless properties dialog
 * shows. Edits made in that dialog are written back to the project. Commands add, import and paste
 * systems, registering each system with ProjectService before a child node is created for it, and
 * connect through ProjectCommService. Change events from the project and from the ProjectService,
 * ProjectCommService and UIControlService services are subscribed in the constructor, released in
 * Detach, and turned into property notifications for the bound view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.Messages;
using TelleVel.ViewModels.ProjectTree.Interfaces;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.Views.Dialogs;
using Application = System.Windows.Forms.Application;

namespace TelleVel.ViewModels.ProjectTree
{
    public class ProjectsTreeViewModel : ProjectTreeItemBaseViewModel
    {
        #region variables

        /// <summary>
        /// Backing field for IsExpanded. Besides the view, OnProjectPropertyChanged sets it to
        /// follow the project's IsSelected flag.
        /// </summary>
        private bool isExpanded;

        #endregion

        public ProjectsTreeViewModel( ZenneTraProject project )
            : base( project )
        {
            // Runs after the base constructor has set up the services and the collection handler,
            // so each system gets a child node in project order. The base handler only acts for
            // properties group nodes, so these additions leave the model untouched.
            Project.Systems.ToList().ForEach(x => ModuleTreeItems.Add(new ModuleSystemTreeViewModel(x, this)));
            ProjectTreeItemName = Project.Name;

            // Each call finds or creates the Properties entry for one key and gives it the
            // matching entry type. The keys are the descriptions of PropertiesType values, the
            // same keys that OnCurrentCellChanged and OnCheckCommand match on.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Name), Project.Name);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.CreationDate),
                Project.CreationDate.ToString());
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Version), Project.Version);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), Project.Description);
            // The user role has no project field of its own. Its value is read from any existing
            // entry whose key matches ignoring case, or is null when there is none;
            // UpdatePropertyValueByKey turns null into the basic user role for a new entry.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ProjectUserLevel), Project.Properties
                .FirstOrDefault(p => p.Key.Equals(EnumHelper.GetDescription(PropertiesType.ProjectUserLevel),
                    StringComparison.OrdinalIgnoreCase))?.Value);
            // bool.ToString gives "True" or "False", the text that OnCheckCommand later converts
            // back with Convert.ToBoolean.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.IsMechWriteProtected),
                Project.IsMechanicsWriteProtectionActive.ToString());

            // Registers the properties dialog view for this view model type so that
            // OnProjectPropertiesCommand can show it.
            ModelessDialogService.Register<ProjectsTreeViewModel, PropertiesDialogView>();
            Project.PropertyChanged += OnProjectPropertyChanged;
            // Any UIControlService property change refreshes the enable state of the context menu
            // and paste entries. Detach removes this handler.
            UIControlService.PropertyChanged += SetEnableDisableControlsState;
        }


        /// <summary>
        /// Children are detached first because base.Detach sets the item collection to null. Then
        /// the handlers added in the constructor are removed, and any modeless dialogs open for
        /// this node or its project are closed.
        /// </summary>
        public override void Detach()
        {
            ModuleTreeItems.OfType<IDetachable>().ToList().ForEach(x => x.Detach());
            Project.PropertyChanged -= OnProjectPropertyChanged;
            UIControlService.PropertyChanged -= SetEnableDisableControlsState;
            ModelessDialogService.CloseModelessDialogs(this, DataObject);
            base.Detach();
        }

        #region Properties

        /// <summary>
        /// The project model itself, passed as the second key when Detach closes the modeless
        /// dialogs.
        /// </summary>
        public object DataObject => ZenneTraProjectDataStructure;

        public override string ProjectTreeItemName
        {
            get
            {
                // While ProjectService reports unsaved changes, the stored name is passed through
                // the resource format pattern unless it already ends with '*'. Only the returned
                // text differs: the stored name and WindowCaption stay unchanged.
                if (ProjectService.HasChanged && base.ProjectTreeItemName.Last() != '*')
                    return String.Format(Resources.ProjectsTreeViewModel_ProjectTreeItemName__0___, base.ProjectTreeItemName);
                return base.ProjectTreeItemName;
            }
            set
            {
                base.ProjectTreeItemName = value;
            }
        }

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
        /// Both values are read live from ProjectCommService. ProjectCommServicePropertyChanged
        /// raises their notifications when the service's matching properties change.
        /// </summary>
        public bool IsConnectButtonEnabled => ProjectCommService.CanConnect;
        public bool IsAdapterConnected => ProjectCommService.IsConnected;
        /// <summary>
        /// Each get creates a new command. Add, import and properties use
        /// IsProjectContextMenuEnabled as their CanExecute, so they are disabled in commissioning
        /// mode. Paste can execute only while the clipboard holds a system.
        /// </summary>
        public RelayCommand AddSystemCommand => new RelayCommand(OnAddSystemCommand, IsProjectContextMenuEnabled);
        public RelayCommand ConnectCommand => new RelayCommand(OnConnectCommand);
        public RelayCommand<object> CheckCommand => new RelayCommand<object>(OnCheckCommand);
        public RelayCommand ImportSystemCommand => new RelayCommand(OnImportSystemCommand, IsProjectContextMenuEnabled);
        public RelayCommand ProjectPropertiesCommand => new RelayCommand(OnProjectPropertiesCommand, IsProjectContextMenuEnabled);
        public RelayCommand<object> CurrentCellChanged => new RelayCommand<object>(OnCurrentCellChanged);
        public RelayCommand PasteSystemCommand => new RelayCommand(OnPasteSystemCommand, CanPasteSystemCommand);
        public bool IsProjectContextMenuEnabled() => !UIControlService.IsCommisioningMode;
        public bool IsPasteSystemEnabled() => HaveSystemInClipboard() != null;

        #endregion

        /// <summary>
        /// Returns the project passed to the constructor, which the base class stores as its data
        /// structure.
        /// </summary>
        ZenneTraProject Project => ZenneTraProjectDataStructure as ZenneTraProject;

        /// <summary>
        /// Assigning the same list again still raises a change notification, so bound views re-read
        /// the project's properties.
        /// </summary>
        public void ReloadProperties()
        {
            Properties = Project.Properties;
        }

        /// <summary>
        /// Raises notifications under the names of the two enable methods, so bindings that use
        /// those names re-evaluate.
        /// </summary>
        public void SetEnableDisableControlsState( object sender, PropertyChangedEventArgs e )
        {
            RaisePropertyChanged(nameof(IsProjectContextMenuEnabled));
            RaisePropertyChanged(nameof(IsPasteSystemEnabled));
        }

        /// <summary>
        /// Does nothing when there are no children or when the first child is not a system node.
        /// Otherwise it expands that system and lets it open and select its own first child.
        /// </summary>
        public void OpenAndSelectFirstChild()
        {
            var module = ModuleTreeItems.FirstOrDefault() as ModuleSystemTreeViewModel;
            if (module != null)
            {
                module.IsExpanded = true;
                module.OpenAndSelectFirstChild();
            }
        }

        /// <summary>
        /// Keeps the base handling, then turns the service's IsConnected and CanConnect changes
        /// into notifications for the properties the view binds to.
        /// </summary>
        protected override void ProjectCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ProjectCommServicePropertyChanged(sender, e);
            if (e.PropertyName == nameof(ProjectCommService.IsConnected))
                RaisePropertyChanged(nameof(IsAdapterConnected));
            if (e.PropertyName == nameof(ProjectCommService.CanConnect))
                RaisePropertyChanged(nameof(IsConnectButtonEnabled));
        }

        /// <summary>
        /// Re-raising the name makes bindings call the getter again, which adds or drops the
        /// unsaved-changes form of the name.
        /// </summary>
        protected override void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProjectService.HasChanged))
                RaisePropertyChanged(nameof(ProjectTreeItemName));
        }

        #region OnCommand

        /// <summary>
        /// The new system starts editable, with expert-user access and edit rights. It is added to
        /// ProjectService before its node exists, and the node is created expanded and selected so
        /// the user lands on it.
        /// </summary>
        private void OnAddSystemCommand()
        {
            var system = new ZenneTraSystem
            {
                Name = Resources.ProjectsTreeViewModel_OnAddSystemCommand_New_System,
                Accessibility = UserRoles.Expert,
                Editability = UserRoles.Expert,
                IsEditable = true
            };
            ProjectService.AddSystem(system);
            var system2 = new ModuleSystemTreeViewModel(system, this)
            {
                IsExpanded = true,
                IsSelected = true
            };
            ModuleTreeItems.Add(system2);
        }

        /// <summary>
        /// Clears shown errors first when the current system is already connected. Only
        /// InvalidOperationException and CommunicationException from opening the connection are
        /// caught and shown in a message box; other exceptions propagate. IsAdapterConnected is
        /// raised only after a successful open.
        /// </summary>
        private void OnConnectCommand()
        {
            if (ProjectService.IsCurrentSystemConnected)
                WeakReferenceMessenger.Default.Send(new ErrorMessage { Clear = true });

            try
            {
                ProjectCommService.OpenConnection();
                RaisePropertyChanged(nameof(IsAdapterConnected));
            }
            catch (InvalidOperationException exception)
            {
                MessageBoxHelper.Show(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                MessageBoxHelper.Show(exception.Message);
            }
        }

        /// <summary>
        /// Starts the file dialog in the application's startup folder, or in its Systems subfolder
        /// when that folder exists.
        /// </summary>
        private void OnImportSystemCommand()
        {
            string systemDirectory = Application.StartupPath ?? "";
            if (Directory.Exists(systemDirectory + @"\Systems"))
            {
                systemDirectory += @"\Systems";
            }
            using (var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = systemDirectory,
                Filter = Resources.ProjectsTreeViewModel_OnImportSystemCommand_Lanbenia_projects___nsys
            })
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The node is built from ProjectService.CurrentSystem, taken as the system
                    // just opened from the file. That system is then checked against its device
                    // dictionary, and the project is marked as changed. A file of another kind
                    // leaves the current system as it was and adds no node.
                    var currentSystem = ProjectService.CurrentSystem;
                    ProjectService.OpenSystemFromFile(openFileDialog.FileName);
                    if (ProjectService.CurrentSystem == currentSystem)
                    {
                        return;
                    }
                    ModuleTreeItems.Add(new ModuleSystemTreeViewModel(ProjectService.CurrentSystem, this));
                    ProjectService.CurrentSystem.DataEntriesToODCheck(ProjectService.CurrentSystem.SystemDevice.DeviceDictionary);
                    ProjectService.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Finds the entry with exactly this key and updates it in place, or creates one when it is
        /// missing. User role, creation date and mechanics write protection get typed entries so
        /// the dialog can show a combo box, a date field or a check box. Any other key gets a plain
        /// KeyValuePair holding the value.
        /// </summary>
        private void UpdatePropertyValueByKey(string key, string value)
        {
            var property = Project.Properties.FirstOrDefault(i => i.Key == key);
            if (property != null)
            {
                int index = Project.Properties.IndexOf(property);
                // An existing user role entry that is a ComboBoxPropertyKeyValuePair has its options
                // reset to the names of the UserRoles enum, and it is enabled before its value is
                // set. Any other user role entry only gets its value, in the last branch.
                if (key == EnumHelper.GetDescription(PropertiesType.ProjectUserLevel) && Project.Properties[index] is ComboBoxPropertyKeyValuePair)
                {
                    (Project.Properties[index] as ComboBoxPropertyKeyValuePair).PropertyType = EnumHelper
                        .GetDescription(PropertyTypeEnum.ComboBox);
                    (Project.Properties[index] as ComboBoxPropertyKeyValuePair).PropertyValue = Enum
                        .GetNames(typeof( UserRoles )).ToList();
                    (Project.Properties[index] as ComboBoxPropertyKeyValuePair).IsControlEnabled = true;
                    (Project.Properties[index] as ComboBoxPropertyKeyValuePair).Value = value;
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.CreationDate))
                {
                    // A typed date entry keeps its place in the list. Its value is parsed with the
                    // current culture and written back through the date format from the resources.
                    if (Project.Properties[index] is DateTimePropertyKeyValuePair dateTimePropertyKeyValuePair)
                    {
                        dateTimePropertyKeyValuePair.PropertyType = EnumHelper
                            .GetDescription(PropertyTypeEnum.DatePicker);
                        dateTimePropertyKeyValuePair.Value =
                            DateTime.Parse(value, CultureInfo.CurrentCulture).ToString(Resources.ProjectsTreeViewModel_UpdatePropertyValueByKey_yyyy_MM_dd);
                    }
                    else
                    {
                        // An untyped date entry is replaced, so it moves to the end of the list.
                        // The new value keeps only the text before the first space, so a date
                        // followed by a time keeps just its date part.
                        Project.Properties.Remove(Project.Properties[index]);
                        var parts = value.Split(' ');
                        Project.Properties.Add(new DateTimePropertyKeyValuePair()
                        {
                            Key = key,
                            Value = parts?[0] ?? DateTime.Now.ToString(),
                            PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.DatePicker)
                        });
                    }
                }
                else if (key==EnumHelper.GetDescription(PropertiesType.IsMechWriteProtected))
                {
                    // An existing write-protection entry is updated only when it already is a
                    // check box entry; any other entry type is left as it is.
                    if (Project.Properties[index] is CheckBoxPropertyKeyValuePair checkBoxPropertyKeyValuePair)
                    {
                        checkBoxPropertyKeyValuePair.Value = value;
                    }
                }
                else
                {
                    Project.Properties[index].Value = value;
                }
            }
            else
            {
                // A missing user role entry gets the description of Mechanic when no value is
                // known.
                if (key == EnumHelper.GetDescription(PropertiesType.ProjectUserLevel))
                {
                    Project.Properties.Add(new ComboBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value == null
                            ? EnumHelper.GetDescription(UserRoles.Mechanic)
                            : value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
                        PropertyValue = Enum.GetNames(typeof(UserRoles)).ToList(),
                        IsControlEnabled = true,
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.CreationDate))
                {
                    // A missing creation date entry is filled with the current time, not with the
                    // passed value.
                    Project.Properties.Add(new DateTimePropertyKeyValuePair()
                    {
                        Key = key,
                        Value = DateTime.Now.ToString(),
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.DatePicker)
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.IsMechWriteProtected))
                {
                    Project.Properties.Add(new CheckBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox)
                    });
                }
                else
                {
                    Project.Properties.Add(new KeyValuePair() { Key = key, Value = value });
                }
                
            }
        }

        /// <summary>
        /// Properties is pointed at the project's list before the dialog opens, because the dialog
        /// registered in the constructor is shown for this view model.
        /// </summary>
        private void OnProjectPropertiesCommand()
        {
            Properties = Project.Properties;
            ModelessDialogService.Show(this, setLocation:true, noDecorationBorder:true, changeActiveState:true );
        }

        /// <summary>
        /// Receives the current property entry when a cell changes and writes its value to the
        /// matching project field. The creation date is parsed with the invariant culture; text
        /// that does not parse shows the error and leaves the date unchanged. Any KeyValuePair
        /// marks the project as changed, even when its key matches none of the fields.
        /// </summary>
        private void OnCurrentCellChanged( object sender )
        {
            var propertyKeyValuePair = sender as KeyValuePair;
            if (propertyKeyValuePair != null)
            {
                if (EnumHelper.GetDescription(PropertiesType.Name) == propertyKeyValuePair.Key)
                    Project.Name = propertyKeyValuePair.Value;
                if (EnumHelper.GetDescription(PropertiesType.CreationDate) == propertyKeyValuePair.Key)
                {
                    try
                    {
                        Project.CreationDate = DateTime.Parse(propertyKeyValuePair.Value, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException exception)
                    {
                        MessageBoxHelper.Show(exception.Message);
                    }

                }
                if (EnumHelper.GetDescription(PropertiesType.Version) == propertyKeyValuePair.Key)
                    Project.Version = propertyKeyValuePair.Value;
                if (EnumHelper.GetDescription(PropertiesType.Description) == propertyKeyValuePair.Key)
                    Project.Description = propertyKeyValuePair.Value;

                ProjectService.HasChanged = true;
            }
        }

        /// <summary>
        /// Keeps the node in step with the project. A name change updates the tree name, and
        /// selecting the project expands its node while deselecting it collapses it.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Project.Name))
                ProjectTreeItemName = Project.Name;
            if ( e.PropertyName == nameof(Project.IsSelected ) )
                IsExpanded = Project.IsSelected;

        }

        /// <summary>
        /// Adds a copy of the clipboard system rather than the clipboard object itself. The copy
        /// gets a fresh DeviceDescriptor, is registered with ProjectService, gets a node, and is
        /// checked against its device dictionary. Nothing happens when the clipboard holds no
        /// system.
        /// </summary>
        private void OnPasteSystemCommand()
        {
            var system = HaveSystemInClipboard();
            system = (ZenneTraSystem)system?.CloneStructure(true);
            if (system != null)
            {
                system.DeviceDecriptor = new Data.Descriptors.DeviceDescriptor();
                ProjectService.AddSystem(system);
                ModuleTreeItems.Add(new ModuleSystemTreeViewModel(system, this));
                system.DataEntriesToODCheck(system.SystemDevice.DeviceDictionary);
            }
        }
        private bool CanPasteSystemCommand()
        {
            return HaveSystemInClipboard() != null;
        }

        /// <summary>
        /// Returns the clipboard content stored under the custom "ZenneTraSystem" format, or null when
        /// that format is absent or its data is not a ZenneTraSystem.
        /// </summary>
        private ZenneTraSystem HaveSystemInClipboard()
        {
            DataFormat dataFormat = System.Windows.DataFormats.GetDataFormat("ZenneTraSystem");
            if (System.Windows.Clipboard.ContainsData(dataFormat.Name))
            {
                System.Windows.IDataObject iDataObject = System.Windows.Clipboard.GetDataObject();
                if (iDataObject.GetData(dataFormat.Name) is ZenneTraSystem system)
                {
                    return system;
                }
            }

            return null;
        }
        /// <summary>
        /// Only the mechanics write-protection entry is handled. Convert.ToBoolean accepts "True"
        /// or "False" in any letter case and treats null as false, so the value written by the
        /// constructor converts back unchanged.
        /// </summary>
        private void OnCheckCommand(object sender)
        {
            var propertyKeyValuePair = sender as KeyValuePair;
            if (propertyKeyValuePair != null)
            {
                if (EnumHelper.GetDescription(PropertiesType.IsMechWriteProtected) == propertyKeyValuePair.Key)
                    Project.IsMechanicsWriteProtectionActive = Convert.ToBoolean(propertyKeyValuePair.Value);
            }
        }


        #endregion
    }
}
