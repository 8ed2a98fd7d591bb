/*
 * Wraps one PDO settings entry for display and editing, exposing its activation, timing, COB-ID,
 * transmission type and mapped objects as bindable properties. Setters write straight through to
 * the data entry, some also marking it modified. Change events from the entry and its COB-ID are
 * translated into this view model's property names, and the caption is refreshed on every entry
 * change. Adding mapped objects opens an object dictionary dialog filtered by PDO direction and
 * caps the list at eight. Detach removes the subscriptions made in the constructor.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.BootloaderCommands;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.Base;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Helpers;
using TelleVel.ViewModels.ProjectComponents;
using BaseErrorWarningReporterViewModel = TelleVel.ViewModels.Base.BaseErrorWarningReporterViewModel;

#endregion

namespace TelleVel.ViewModels.Widgets.PdoMappingViewModels
{
    /// <summary>
    /// Its error and warning flags and tree lists come directly from the data entry.
    /// </summary>
    public class UCPdoTxRxContainerViewModel : BaseErrorWarningReporterViewModel
    {
        #region Property - Dialogs

        private readonly IDialogService dialogService;
        private readonly IDialogMessage dialogMessage;

        #endregion

        #region NonProperty Members

        /// <summary>
        /// A fixed list built once by FillTransmissionTypes; index 1 holds key 255 and serves as
        /// the fallback selection.
        /// </summary>
        private readonly ObservableCollection<KeyValuePair<int, string>> transmissionTypes =
            new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// Holds the choices 8, 16 and 32, exposed as PdoLengthInBytes.
        /// </summary>
        private readonly ObservableCollection<KeyValuePair<int, string>> lengthCollection = new ObservableCollection<KeyValuePair<int, string>>();
        /// <summary>
        /// This locator instance supplies the dialog service, the dialog message and the object
        /// dictionary tree.
        /// </summary>
        private readonly ViewModelLocator viewModelLocator = new ViewModelLocator();

        /// <summary>
        /// Set only from the constructor argument; there is no setter.
        /// </summary>
        private bool isCobEnabled;
        private readonly PdoSettingsDataEntry dataEntry;
        private KeyValuePair<int, string> selectedTransmissionType;
        private PdoMappingModuleEntry moduleEntry;

        #endregion

        #region Constructors

        /// <summary>
        /// isCobEnabled defaults to true; the mapping view model passes false for the first four
        /// PDOs of each direction. The three reporters wrap the entry's inhibit time, event timer
        /// and COB-ID.
        /// </summary>
        public UCPdoTxRxContainerViewModel(
            PdoMappingModuleEntry pdoMappingModuleEntry,
            PdoSettingsDataEntry dataEntry,
            bool isCobEnabled = true)
        {
            dialogService = viewModelLocator.GlobalDialogService;
            dialogMessage = viewModelLocator.GlobalDialogMessage;

            this.dataEntry = dataEntry;
            this.isCobEnabled = isCobEnabled;
            moduleEntry = pdoMappingModuleEntry;

            PdoCobID.PropertyChanged += OnPdoCobIDPropertiesChanged;
            this.dataEntry.PropertyChanged += OnDataEntryPropertiesChanged;
            // Both collections are filled before transmissionTypes[1] is read, which would throw
            // on a list with fewer than two items.
            InitLengthCollection();
            FillTransmissionTypes();
            selectedTransmissionType = transmissionTypes[1];

            InhibitTimeErrorsWarnings = new ErrorWarningReporterViewModel(dataEntry.InhibitTimeErrorsWarnings);

            EventTimerErrorsWarnings = new ErrorWarningReporterViewModel(dataEntry.EventTimerErrorsWarnings);

            PdoCobIdErrorsWarnings = new ErrorWarningReporterViewModel(dataEntry.CobID);
        }
        #endregion


        #region Public Functions
        /// <summary>
        /// Mirrors the constructor: removes both handlers and detaches the three child reporters
        /// before the base class.
        /// </summary>
        public override void Detach()
        {
            PdoCobID.PropertyChanged -= OnPdoCobIDPropertiesChanged;
            dataEntry.PropertyChanged -= OnDataEntryPropertiesChanged;
            InhibitTimeErrorsWarnings.Detach();
            EventTimerErrorsWarnings.Detach();
            PdoCobIdErrorsWarnings.Detach();

            base.Detach();
        }

        #endregion

        #region Properties

        public RelayCommand AddMappingEntryCommand
        {
            get { return new RelayCommand(OnAddMappingEntryCommand); }
        }

        public RelayCommand RemoveMappingEntryCommand
        {
            get { return new RelayCommand(OnRemoveMappingEntryCommand); }
        }

        public bool IsExpanded
        {
            get { return dataEntry.IsExpanded; }
            set { dataEntry.IsExpanded = value; }
        }

        /// <summary>
        /// Setting the current value does nothing. A real change writes the entry, marks it
        /// modified and raises IsActive, which the mapping view model uses to refresh its active
        /// count. OnActivate and OnDeactivate set IsActive to the value just stored, so that nested
        /// set finds no change.
        /// </summary>
        public bool IsActive
        {
            get { return dataEntry.IsActive; }
            set
            {
                if (dataEntry.IsActive != value)
                {
                    dataEntry.IsActive = value;
                    dataEntry.IsModified = true;

                    if (dataEntry.IsActive)
                    {
                        OnActivate();
                    }
                    else
                    {
                        OnDeactivate();
                    }

                    RaisePropertyChanged("IsActive");
                }
            }
        }

        public bool IsTxPdo
        {
            get { return !dataEntry.IsRx; }
        }

        /// <summary>
        /// The string goes to the entry as typed; problems show through InhibitTimeErrorsWarnings,
        /// which wraps the entry's inhibit time reporter.
        /// </summary>
        public string InhibitTime
        {
            get { return dataEntry.InhibitTimeAsString; }
            set { dataEntry.InhibitTimeAsString = value; }
        }

        public ErrorWarningReporterViewModel InhibitTimeErrorsWarnings { get; }

        public string EventTimer
        {
            get { return dataEntry.EventTimerAsString; }
            set { dataEntry.EventTimerAsString = value; }
        }

        public ErrorWarningReporterViewModel EventTimerErrorsWarnings { get; }

        /// <summary>
        /// Follows the IsActive pattern: no change means no write, no modified flag and no
        /// notification.
        /// </summary>
        public byte SyncStartValue
        {
            get { return dataEntry.SyncStartValue; }
            set
            {
                if (dataEntry.SyncStartValue != value)
                {
                    dataEntry.SyncStartValue = value;
                    dataEntry.IsModified = true;

                    RaisePropertyChanged("SyncStartValue");
                }
            }
        }

        public bool IsCobEnabled
        {
            get { return isCobEnabled; }
        }

        public PdoCobID PdoCobID
        {
            get { return dataEntry.CobID; }
        }

        public ErrorWarningReporterViewModel PdoCobIdErrorsWarnings { get; }

        public ObservableCollection<KeyValuePair<int, string>> TransmissionTypes
        {
            get { return transmissionTypes; }
        }

        public ObservableCollection<KeyValuePair<int, string>> PdoLengthInBytes
        {
            get { return lengthCollection; }
        }

        public ObservableCollection<CanAddress> MappedObjects
        {
            get { return dataEntry.MappedObjects; }
        }

        private CanAddress selectedMappedObject;
        public CanAddress SelectedMappedObject
        {
            get { return selectedMappedObject; }
            set
            {
                selectedMappedObject = value;
                RaisePropertyChanged("SelectedMappedObject");
            }
        }

        /// <summary>
        /// Built from the entry name, the CAN ID in hex using a resource format string, the
        /// selected transmission type's text and the mapped object count, with resource strings as
        /// separators.
        /// </summary>
        public string ContainerCaption
        {
            get
            {
                StringBuilder captionBuilder = new StringBuilder();

                captionBuilder.Append(dataEntry.Name);
                captionBuilder.Append(Resources.UCPdoTxRxContainerViewModel_ContainerCaption____0x);
                captionBuilder.Append(PdoCobID.CanID.ToString(Resources.String_Format_X3));
                captionBuilder.Append(Resources.UCPdoTxRxContainerViewModel_ContainerCaption____);
                captionBuilder.Append(SelectedTransmissionType.Value);
                captionBuilder.Append(Resources.UCPdoTxRxContainerViewModel_ContainerCaption____);
                captionBuilder.Append(MappedObjects.Count);

                return captionBuilder.ToString();
            }
        }

        /// <summary>
        /// When dataEntry is set, the selection is looked up from the entry's TransmissionType
        /// byte, so the stored field matters only when dataEntry is null. If the byte matches no
        /// key, for example 245, which the list lacks, First throws. The catch then writes the key
        /// 255 item back through the setter, which stores 255 on the entry, and returns that item.
        /// </summary>
        public KeyValuePair<int, string> SelectedTransmissionType
        {
            get
            {
                try
                {
                    return dataEntry != null
                        ? TransmissionTypes.First(kvp => kvp.Key == dataEntry.TransmissionType)
                        : selectedTransmissionType;
                }
                catch
                {
                    SelectedTransmissionType = TransmissionTypes[1];
                    return TransmissionTypes[1];
                }
            }
            // The key is cast to byte before it is stored; the caption is re-raised because it
            // shows the transmission type text.
            set
            {
                selectedTransmissionType = value;
                dataEntry.TransmissionType = (byte)value.Key;

                RaisePropertyChanged("SelectedTransmissionType");
                RaisePropertyChanged("ContainerCaption");
            }
        }

        public override bool HasErrors { get { return dataEntry.HasErrors; } }
        public override bool HasWarnings { get { return dataEntry.HasWarnings; } }

        #endregion

        #region Functions

        private void InitLengthCollection()
        {
            lengthCollection.Add(new KeyValuePair<int, string>(8, "8"));
            lengthCollection.Add(new KeyValuePair<int, string>(16, "16"));
            lengthCollection.Add(new KeyValuePair<int, string>(32, "32"));
        }

        /// <summary>
        /// Accepts groups with index 0x0001 to 0x001F whether private or not. Any other group must
        /// not be private and must lie above 0x0099 and below 0x4999, or at 0x6000 or above. For
        /// example, 0x2000 passes when not private, and 0x5000 never passes.
        /// </summary>
        private bool SelectOdDialogEntryFilter(OdGroup dd)
        {
            return (dd.Index >= 0x0001 && dd.Index <= 0x001F) || (!dd.IsPrivate && ((dd.Index > 0x0099 && dd.Index < 0x4999) || dd.Index >= 0x6000));
        }

        /// <summary>
        /// Keeps elements whose PdoMapping fits this PDO's direction: Rx or RxTx for a receive PDO,
        /// and Tx or RxTx for a transmit PDO.
        /// </summary>
        private bool SelectOdDialogSubEntryFilter(OdElement dd)
        {
            if (dataEntry.IsRx)
            {
                return dd.PdoMapping == lanbenia.pnds.model.enums.ObjectPdoMapping.RxTx || dd.PdoMapping == lanbenia.pnds.model.enums.ObjectPdoMapping.Rx;
            }

            return dd.PdoMapping == lanbenia.pnds.model.enums.ObjectPdoMapping.Tx || dd.PdoMapping == lanbenia.pnds.model.enums.ObjectPdoMapping.RxTx;
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Registers the dialog view, sets filters on the object dictionary tree and shows the
        /// dialog. Receive PDOs filter both groups and elements, while transmit PDOs filter only
        /// elements.
        /// </summary>
        private void OnAddMappingEntryCommand()
        {
            dialogService.Register<SelectObjectDictionaryDataEntryViewModel, Views.Dialogs.SelectObjectDictionaryDataEntry>();
            var vm = new SelectObjectDictionaryDataEntryViewModel();

            var tree = viewModelLocator.ObjectDictionaryListView;
            if (dataEntry.IsRx)
            {
                tree.DefineEntryFilters(SelectOdDialogSubEntryFilter, SelectOdDialogEntryFilter);
            }
            else
            {
                tree.DefineEntryFilters(SelectOdDialogSubEntryFilter, null);
            }

            var retVal = dialogService.ShowDialog<SelectObjectDictionaryDataEntryViewModel>(vm);
            // Filters are cleared as soon as the dialog returns, whatever the result.
            tree.DefineEntryFilters(null, null);

            // Only a true dialog result adds anything; false or null leaves the list unchanged.
            if (retVal.HasValue && retVal.Value)
            {
                if (vm.DataEntry != null)
                {
                    foreach (DataEntryBase entry in vm.DataEntry)
                    {
                        // Selected entries that are not object dictionary elements are skipped.
                        var objectDictionaryElement = entry as IObjectDictionaryElement;
                        if (objectDictionaryElement != null)
                        {
                            // Allows at most eight mapped objects. With six already mapped and
                            // four selected, two are added; then the message is shown and the loop
                            // stops.
                            if (dataEntry.MappedObjects.Count < 8)
                            {
                                // ObjectLength is the bit length looked up in the connected
                                // device's dictionary, cast to byte, so a system with a device
                                // must be present here.
                                CanAddress mappedObject = new CanAddress
                                                          {
                                                              Index = objectDictionaryElement.Index,
                                                              SubIndex = objectDictionaryElement.SubIndex,
                                                              ObjectLength = (byte)moduleEntry.GetZenneTraSystem().SystemDevice.DeviceDictionary.GetObject(
                                                                  objectDictionaryElement.Index,
                                                                  objectDictionaryElement.SubIndex).BitLength,
                                                              Description = objectDictionaryElement.Name,
                                                          };

                                dataEntry.MappedObjects.Add(mappedObject);
                            }
                            else
                            {
                                dialogMessage.ShowMessage(Resources.UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_The_objects_count_exceeds_the_maximum_allowed_8_,
                                    Resources.UCPdoTxRxContainerViewModel_OnAddMappingEntryCommand_Add_item_to_list_);
                                break;
                            }
                        }
                    }

                    // Set whenever the dialog returned a non-null selection.
                    moduleEntry.IsModified = true;
                }
            }
        }

        /// <summary>
        /// Does nothing without a selected mapped object.
        /// </summary>
        private void OnRemoveMappingEntryCommand()
        {
            if (SelectedMappedObject != null)
            {
                dataEntry.MappedObjects.Remove(SelectedMappedObject);
                moduleEntry.IsModified = true;
            }
        }

        private void OnActivate()
        {
            IsActive = true;
        }

        private void OnDeactivate()
        {
            IsActive = false;
        }

        /// <summary>
        /// Any COB-ID change re-raises PdoCobID; a Value change also refreshes the caption, which
        /// shows the CAN ID.
        /// </summary>
        private void OnPdoCobIDPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("PdoCobID");

            if (e.PropertyName == "Value")
            {
                RaisePropertyChanged("ContainerCaption");
                // Bit 31 of the word is the Active state (a read sets it).
                RaisePropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Translates entry property names into this view model's names; InhibitTimeAsString
        /// becomes InhibitTime, and the error and warning flags also refresh their tooltip
        /// messages. The caption is raised after every entry notification, matched or not.
        /// </summary>
        private void OnDataEntryPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TransmissionType")
            {
                RaisePropertyChanged("SelectedTransmissionType");
            }
            else if (e.PropertyName == "InhibitTimeAsString")
            {
                RaisePropertyChanged("InhibitTime");
            }
            else if (e.PropertyName == "EventTimer")
            {
                RaisePropertyChanged("EventTimer");
            }
            else if (e.PropertyName == "HasErrors")
            {
                RaisePropertyChanged("HasErrors");
                RaisePropertyChanged("ErrorToolTipMessage");
            }
            else if (e.PropertyName == "HasWarnings")
            {
                RaisePropertyChanged("HasWarnings");
                RaisePropertyChanged("WarningToolTipMessage");
            }
            else if (e.PropertyName == "IsExpanded")
            {
                RaisePropertyChanged("IsExpanded");
            }
            else if (e.PropertyName == "IsActive")
            {
                RaisePropertyChanged("IsActive");
            }

            RaisePropertyChanged("ContainerCaption");
        }

        /// <summary>
        /// The order fixes the indexes: key 0 at index 0, key 255 at index 1, key 254 at index 2,
        /// then keys 1 to 240, then 252 and 253, for 245 items in all.
        /// </summary>
        private void FillTransmissionTypes()
        {
            transmissionTypes.Add(new KeyValuePair<int, string>(00, Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes___0_Sync___data_changed__acyc__synch_));
            transmissionTypes.Add(new KeyValuePair<int, string>(255, Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes__255_Data_changed__asynchron_));
            transmissionTypes.Add(new KeyValuePair<int, string>(254, Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes__254_Timer_interval));

            for (int i = 1; i <= 240; i++)
            {
                transmissionTypes.Add(new KeyValuePair<int, string>(i, String.Format(Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes__0_3__Sync_msg__cyclic_synchron_, i)));
            }

            transmissionTypes.Add(new KeyValuePair<int, string>(252, Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes__252_Synchronous_RTR_only));
            transmissionTypes.Add(new KeyValuePair<int, string>(253, Resources.UCPdoTxRxContainerViewModel_FillTransmissionTypes__253_Asynchronous_RTR_only));
        }


        /// <summary>
        /// Errors and warnings are read from the entry on every call, unlike the mapping group
        /// reporter, which takes a snapshot.
        /// </summary>
        protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => dataEntry.CollectTreeErrors();
        protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => dataEntry.CollectTreeWarnings();
        #endregion
    }
}
