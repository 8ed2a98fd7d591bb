/*
 * Presents one actual-values group as an observable list of ActualControlsViewModel, one per
 * module entry of the group model, and turns user commands into model changes or messenger
 * notifications. The list is rebuilt from the model whenever the group reports a change of
 * ActualValuesModuleEntries. Its CollectionChanged handler pushes changes the other way: added
 * items are relocated under this group in the project, and moves are copied into the model's order
 * and position numbers. Entries are added through the actual-values wizard or pasted from the
 * clipboard format that ActualControlsViewModel writes, while removing or copying the whole group
 * is left to receivers of the messages sent. Detach unhooks and detaches every child and closes
 * this group's modeless dialogs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using TelleVel.Views.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TelleVel.ViewModels
{
    public class ActualGroupsViewModel : ActualBaseViewModel
    {
        /// <summary>
        /// A separate locator instance per group, used here to obtain the wizard view model.
        /// </summary>
        private ViewModelLocator viewModelLocator = new ViewModelLocator();
        public ObservableCollection<ActualControlsViewModel> Controls
        {
            get;
        } = new ObservableCollection<ActualControlsViewModel>();

        /// <summary>
        /// CollectionChanged is hooked before ReloadControls, so each child added by the initial
        /// load also has its entry relocated under this group in the project.
        /// </summary>
        public ActualGroupsViewModel(ZenneTraActualValuesGroup group) : base(group)
        {
            this.Controls.CollectionChanged += this.ActualValuesControlsCollectionchanges;
            this.Group.PropertyChanged += this.GroupPropertyChanged;

            // Maps this view model type to the properties dialog view that
            // ModelessDialogService.Show opens for it.
            this.ModelessDialogService.Register<ActualGroupsViewModel, PropertiesDialogView>();
            this.ReloadControls();
            this.RefreshProjectProperties();
        }

        /// <summary>
        /// The collection handler is removed first so the clear does not reach the model. Each
        /// child is detached before the list is emptied, so its subscriptions are released.
        /// Modeless dialogs are closed using this instance and DataObject.
        /// </summary>
        public override void Detach()
        {
            this.Controls.CollectionChanged -= this.ActualValuesControlsCollectionchanges;
            this.Controls.ToList().ForEach(x => x.Detach());
            this.Controls.Clear();
            this.Group.PropertyChanged -= this.GroupPropertyChanged;
            this.ModelessDialogService.CloseModelessDialogs(this, this.DataObject);

            base.Detach();
        }


        #region allgemeines Interface
        /// <summary>
        /// The underlying structure module, passed when closing this group's modeless dialogs.
        /// </summary>
        public object DataObject
        {
            get => this.StructureModule;
        }

        public RelayCommand AddActualValuesParameterCommand
        {
            get
            {
                return new RelayCommand(this.OnAddActualValuesParameter, this.IsEnabledDragAndDropMethod);
            }
        }
        /// <summary>
        /// CanExecute reads the clipboard every time WPF queries it.
        /// </summary>
        public RelayCommand PasteActualValuesParameterCommand { get { return new RelayCommand(this.OnPasteActualValuesParameter, () => this.CanPasteActualValuesParameter); } }
        public RelayCommand<ActualGroupsViewModel> ActualValueGroupClickCommand { get { return new RelayCommand<ActualGroupsViewModel>(this.OnActualValueGroupClickCommand); } }
        public RelayCommand RemoveActualValuesGroupCommand { get { return new RelayCommand(this.OnRemoveActualValuesGroupCommand, this.IsEnabledDragAndDropMethod); } }
        public RelayCommand CopyActualValuesGroupCommand { get { return new RelayCommand(this.OnCopyActualValuesGroupCommand, this.IsEnabledDragAndDropMethod); } }
        public RelayCommand PropertiesActualValuesGroupsCommand { get { return new RelayCommand(this.OnPropertiesActualValuesGroups, this.IsEnabledDragAndDropMethod); } }

        public string Name { get => this.Group.Name; }
        public ZenneTraActualValuesGroup Group => (ZenneTraActualValuesGroup)this.StructureModule;

        /// <summary>
        /// Only a change of the entry list triggers a rebuild; other group property changes are
        /// ignored.
        /// </summary>
        private void GroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.Group.ActualValuesModuleEntries))
            {
                this.ReloadControls();
            }
        }
        #endregion allgemeines Interface

        #region Controls
        /// <summary>
        /// Discards all children, detaching each one first, then creates one child per model entry
        /// in the model's order. The explicit cast throws InvalidCastException for an entry of
        /// another type. Each Add raises CollectionChanged, which relocates that entry under this
        /// group.
        /// </summary>
        private void ReloadControls()
        {
            this.Controls.ToList().ForEach(x => x.Detach());
            this.Controls.Clear();
            this.Group.ActualValuesModuleEntries.ToList().ForEach(x => this.Controls.Add(new ActualControlsViewModel((ZenneTraActualValueModuleEntry)x, this)));
        }

        private void ActualValuesControlsCollectionchanges(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ActualControlsViewModel item in e.NewItems)
                {
                    // NewItems is set for Add, Replace and Move, so moved items are relocated as
                    // well.
                    this.ProjectService.Project.RelocateNode(item.ModuleEntry, this.Group);
                }
            }

            // On a move the model is reordered the same way and position numbers are reassigned
            // from 0 in ModuleEntries order. Example: with entries A, B, C, moving index 2 to 0
            // calls MoveItem(2, 0), and the order C, A, B then gets PositionNo 0, 1 and 2.
            if ((e.Action == NotifyCollectionChangedAction.Move) && (e.NewItems != null))
            {
                int itemsCount = 0;
                this.Group.MoveItem(e.OldStartingIndex, e.NewStartingIndex);
                this.Group.ModuleEntries.ToList().ForEach(x => x.PositionNo = 0);
                this.Group.ModuleEntries.ToList().ForEach(x => x.PositionNo = itemsCount++);
            }
        }
        #endregion

        #region CMD Execute
        private void OnAddActualValuesParameter()
        {
            // The wizard view is registered on each call, just before it is shown.
            this.DialogService.Register<ActualValuesWizardViewModel, ActualValuesWizard>();

            ActualValuesWizardViewModel dialogViewModelData = this.viewModelLocator.ActualValuesWizardViewModel;
            // The wizard is opened on page 1.
            dialogViewModelData.ActivePage = 1;

            Nullable<bool> dialogResult = this.DialogService.ShowDialog(dialogViewModelData);
            // Only an explicit true result adds entries; false or null (cancelled) leaves the
            // group unchanged.
            if ((dialogResult.HasValue) && (dialogResult.Value))
            {
                var dataEntries = dialogViewModelData.DataEntryCollection;
                var controlType = dialogViewModelData.SelectedControlType;

                // One module entry is created per selected data entry. All of them share the
                // chosen control type, Index 100, Subindex 0 and Mechanic accessibility.
                foreach (var item in dataEntries)
                {
                    var actualValueModuleEntry = new ZenneTraActualValueModuleEntry
                    {
                        Name = TelleVel.Properties.Resources.ActualGroupsViewModel_OnAddActualValuesParameter_Module_Entry__1,
                        Index = 100,
                        Subindex = 0,
                        ControlType = controlType,
                        Accessibility = UserRoles.Mechanic
                    };

                    // The data entry is created from the element and its value type, then attached
                    // against the current system's device dictionary.
                    var newDataEntry = DataEntryFactory.CreateDataEntry(item as IObjectDictionaryElement, (item as IObjectDictionaryElement).ValueType);
                    actualValueModuleEntry.AddDataEntry(newDataEntry as DataEntryBase, this.ProjectService.CurrentSystem.SystemDevice.DeviceDictionary);
                    // Controls are not added here; they appear when the group reports its entry
                    // list changed and ReloadControls runs.
                    this.Group.AddActualValueModuleEntry(actualValueModuleEntry);
                }

                this.RaisePropertyChanged(nameof(this.Controls));
                // Tells other listeners that the actual-values list has to be refreshed.
                this.MessengerInstance.Send(new NotificationMessage("RefreshActualValuesListMessage"));
            }
        }

        /// <summary>
        /// Reads the entry that OnCopyActualValueParameter placed on the clipboard under the same
        /// format name.
        /// </summary>
        private void OnPasteActualValuesParameter()
        {
            DataFormats.Format format = DataFormats.GetFormat("ActualValuesControl");

            try
            {
                if (System.Windows.Forms.Clipboard.ContainsData(format.Name))
                {
                    IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();

                    // A null data object, missing data or data of another type ends the paste
                    // without changes.
                    var actualValueModuleEntry = data?.GetData(format.Name) as ZenneTraActualValueModuleEntry;
                    if (actualValueModuleEntry == null)
                    {
                        return;
                    }

                    // The clipboard object is cloned again, so pasting it several times yields
                    // independent entries.
                    var newEntry = ((ZenneTraActualValueModuleEntry)actualValueModuleEntry.Clone(null, true)).WithDataEntry(actualValueModuleEntry.DataEntry, true);

                    if (newEntry != null)
                    {
                        this.Group.AddActualValueModuleEntry((ZenneTraActualValueModuleEntry)newEntry);
                        // After adding, every data entry of the group is checked again against the
                        // system's device dictionary.
                        this.Group.DataEntriesToODCheck(this.Group.GetZenneTraSystem().SystemDevice.DeviceDictionary);
                        this.RaisePropertyChanged(nameof(this.Controls));
                        this.MessengerInstance.Send(new NotificationMessage("RefreshActualValuesListMessage"));
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException ex)
            {
                // Only ExternalException from clipboard access is caught; it is logged and the
                // paste is dropped, while any other exception propagates.
                Serilog.Log.Error(ex, "Error acessing clipboard");
            }
        }

        private void OnPropertiesActualValuesGroups()
        {
            // Opens the group's modeless properties dialog registered in the constructor.
            this.ModelessDialogService.Show(this, true, true, true);
        }

        private void OnActualValueGroupClickCommand(ActualGroupsViewModel group)
        {
            // Opens the same dialog without moving focus into it.
            this.ModelessDialogService.Show(this, setFocusedElementOnDialogOpen: false);
        }

        /// <summary>
        /// After confirmation, removal is left to the receiver of "RemoveActualValuesGroupMessage",
        /// which gets this view model.
        /// </summary>
        private void OnRemoveActualValuesGroupCommand()
        {
            if (this.DialogMessageService.ShowQuestion(TelleVel.Properties.Resources.msgAreYouSure, TelleVel.Properties.Resources.msgDelete))
            {
                this.MessengerInstance.Send(new NotificationMessage<ActualGroupsViewModel>(this, "RemoveActualValuesGroupMessage"));
            }
        }

        private void OnCopyActualValuesGroupCommand()
        {
            // Copying is delegated the same way, with no confirmation step.
            this.MessengerInstance.Send(new NotificationMessage<ActualGroupsViewModel>(this, "CopyActualValuesGroupMessage"));
        }


        /// <summary>
        /// True only when the clipboard holds a ZenneTraActualValueModuleEntry under the format and
        /// drag-and-drop is enabled. Any exception while reading the clipboard is logged and yields
        /// false.
        /// </summary>
        public bool CanPasteActualValuesParameter
        {
            get
            {
                try
                {
                    DataFormats.Format format = DataFormats.GetFormat("ActualValuesControl");

                    if (System.Windows.Forms.Clipboard.ContainsData(format.Name))
                    {
                        IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
                        object actualValueModuleEntry = data.GetData(format.Name);

                        if (actualValueModuleEntry is ZenneTraActualValueModuleEntry)
                        {
                            return this.IsEnabledDragAndDrop;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "Error acessing clipboard");
                }

                return false;
            }
        }


        #endregion
    }
}
