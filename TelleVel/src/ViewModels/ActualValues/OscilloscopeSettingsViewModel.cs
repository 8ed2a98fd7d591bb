/*
 * Presents one oscilloscope's settings data entry to a WPF view. Most properties read straight
 * through to the OscilloscopeSettingsDataEntry, and OnDataEntryPropertyChanged turns each model
 * change into the matching view-property and command-state notifications, marking the owning
 * project modified for most of them. Trigger addresses are edited as text, pushed into the model
 * on every change, and resynchronized from the model on focus loss and during validation. Option
 * lists come from enum descriptions and are built lazily into static caches, with stop options
 * cached per realtime flag and start option. Detach must be called to unhook the model event and
 * the interactive handlers installed by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using DeviceObjectDictionary;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop.Utilities;
using lanbenia.pnds.model.data.comm;
using lanbenia.techbase.general;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Widgets;
using TelleVel.Views.Dialogs;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model;

namespace TelleVel.ViewModels.ActualValues
{
    /// <summary>
    /// View model for a single oscilloscope settings entry; the data entry passed to the
    /// constructor becomes StructureModule in the base class and is read back through DataEntry.
    /// </summary>
    public class OscilloscopeSettingsViewModel : ActualBaseViewModel
    {
        #region Static stuff and constructor

        #region Fields

        /// <summary>
        /// Expected Name of the start trigger address text box, compared against the sender's Name
        /// in the keyboard-focus handlers to tell the start box from the stop box.
        /// </summary>
        private static readonly string _startTriggerTextBoxName;
        private static readonly string _stopTriggerTextBoxName;
        /// <summary>
        /// Message returned by ValidateTrigger when an editable trigger has no address text.
        /// </summary>
        private static readonly string _ODEntryRequired;

        /// <summary>
        /// Option lists shared by all instances, filled on first read of the matching static
        /// property and never rebuilt afterwards.
        /// </summary>
        private static IEnumerable<KeyValuePair<object, string>> _triggerConditions;
        private static IEnumerable<KeyValuePair<object, string>> _overlaps;
        private static IEnumerable<KeyValuePair<object, string>> _startOptions;
        /// <summary>
        /// Compatible stop options keyed by realtime flag plus start option value; see
        /// GetCompatibleStopOptions for the key format.
        /// </summary>
        private static Dictionary<string, IEnumerable<KeyValuePair<object, string>>> _compatibleStopOptionsDictionary;

        #endregion

        /// <summary>
        /// Runs once before the first instance is used. It registers this view model type with
        /// PropertiesDialogView in the modeless dialog service, which ShowPropertiesDialog later
        /// relies on.
        /// </summary>
        static OscilloscopeSettingsViewModel()
        {
            _startTriggerTextBoxName = Resources.OscilloscopeSettingsViewModel__startTriggerTextBoxName_startTriggerTextBox;
            _stopTriggerTextBoxName = Resources.OscilloscopeSettingsViewModel__stopTriggerTextBoxName_stopTriggerTextBox;
            _ODEntryRequired = Resources.OscilloscopeSettingsViewModel__ODEntryRequired_OD_entry_required_;

            //We need initialize collections on first construction because in the opposit case there are not enough
            //enums defined yet.
            _triggerConditions = null;
            _overlaps = null;
            _startOptions = null;
            
            _compatibleStopOptionsDictionary = null;
            ViewModelLocator locator = new ViewModelLocator();
            IModelessDialogService dlgService = locator.ModelessDialogService;
            dlgService.Register<OscilloscopeSettingsViewModel, PropertiesDialogView>();
        }

        /// <summary>
        /// The cached address texts must be filled before anything binds to them, because
        /// ValidateTrigger trims them without a null check. The data entry then routes its change
        /// notifications and its two interactive binding callbacks back to this instance until
        /// Detach undoes it.
        /// </summary>
        public OscilloscopeSettingsViewModel(OscilloscopeSettingsDataEntry dataStructure)
                : base(dataStructure)
        {
            _startTriggerAddressText = GetRealStartTriggerAddressText();
            _stopTriggerAddressText = GetRealStopTriggerAddressText();

            dataStructure.PropertyChanged += OnDataEntryPropertyChanged;
            dataStructure.SetInteractiveBindChannelToAnotherHandler(InteractiveBindChannelToAnother);
            dataStructure.SetInteractiveNoOtherUnboundChannelsHandler(InteractiveNoOtherUnboundChannels);

            // These three commands are kept in fields rather than created per get, so
            // RaiseCanExecuteChanged can be called on the same instances the view holds.
            this._chooseStartTriggerAddressCommand = new RelayCommand(ChooseStartTriggerAddress, IsChooseStartTriggerAddressEnabled);
            this._chooseStopTriggerAddressCommand = new RelayCommand(ChooseStopTriggerAddress, IsChooseStopTriggerAddressEnabled);
            this._deleteOscilloscopeChannelsCommand = new RelayCommand(DeleteOscilloscopeChannels, IsDeleteOscilloscopeChannelsEnabled);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Per-instance stop option list; it stays null until StopOptions is first read, and
        /// UpdateStopOptions only refreshes it after that.
        /// </summary>
        private IEnumerable<KeyValuePair<object, string>> _stopOptions = null;
        private bool _settingsVisible = true;

        /// <summary>
        /// Set when the start address box gains keyboard focus, so the lost-focus handler only
        /// resynchronizes a box that was actually focused.
        /// </summary>
        private bool _startTriggerTextBoxFocused = false;
        private string _startTriggerAddressText;
        /// <summary>
        /// Lazily fetched object dictionary entry for the start address, used to append the entry
        /// name to the tooltip; it is reset to null whenever the model's StartTriggerAddress
        /// changes.
        /// </summary>
        private ObjectSubEntryBase _startTriggerAddressEntry = null;
        /// <summary>
        /// Cached result of validating StartTriggerAddress; null means not yet computed, so a
        /// validation that returns null is recomputed on every call.
        /// </summary>
        private string _startTriggerAddressEntryValidation = null;

        private bool _stopTriggerTextBoxFocused = false;
        private string _stopTriggerAddressText;
        private ObjectSubEntryBase _stopTriggerAddressEntry = null;
        private string _stopTriggerAddressEntryValidation = null;
        
        private RelayCommand _chooseStartTriggerAddressCommand;
        private RelayCommand _chooseStopTriggerAddressCommand;

        private RelayCommand _deleteOscilloscopeChannelsCommand;
        /// <summary>
        /// Grid that last raised a selection change; the delete command reads its SelectedItems,
        /// and it stays null until the first selection event arrives.
        /// </summary>
        private DataGrid _dataGrid = null;

        #endregion
        #region Static and instance properties

        /// <summary>
        /// Lazily built list of start option values with their descriptions, shared by every
        /// instance.
        /// </summary>
        public static IEnumerable<KeyValuePair<object, string>> StartOptions
        {
            get
            {
                if (_startOptions == null)
                    _startOptions = EnumHelper.AllValuesAndDescriptions(typeof(OscilloscopeStartOption));
                return _startOptions;
            }
        }

        /// <summary>
        /// Lists the trigger conditions the view can offer. Values whose byte key is 0x00 or 0x01
        /// (named stop and undefined here) are skipped, so the list holds every other condition.
        /// The condition setters also use this list to reject values that are not in it.
        /// </summary>
        public static IEnumerable<KeyValuePair<object, string>> TriggerConditions
        {
            get
            {
                if (_triggerConditions == null)
                {
                    IEnumerable<KeyValuePair<object, string>> triggerConditions = EnumHelper.AllValuesAndDescriptions(typeof(OscilloscopeTriggerCondition));
                    List<KeyValuePair<object, string>> conditions = new List<KeyValuePair<object, string>>();
                    byte stop = (byte)0x00;
                    byte undefined = (byte)0x01;
                    foreach(KeyValuePair<object, string> kvp in triggerConditions)
                    {
                        // Unboxes the enum key as a byte, so this cast only succeeds when the
                        // enum's underlying type is byte.
                        byte b = (byte)kvp.Key;
                        if (b == stop || b == undefined)
                            continue;
                        conditions.Add(kvp);
                    }
                    _triggerConditions = conditions;
                }
                return _triggerConditions;
            }
        }

        public static IEnumerable<KeyValuePair<object, string>> Overlaps
        {
            get
            {
                if (_overlaps == null)
                    _overlaps = EnumHelper.AllValuesAndDescriptions(typeof(OscilloscopeOverlap));
                return _overlaps;
            }
        }

        /// <summary>
        /// Returns the stop options allowed for a realtime flag and start option, caching one
        /// read-only collection per combination. The key is "f" for realtime or "s" otherwise,
        /// followed by the start option's integer value; for example, realtime true with a start
        /// option whose value is 2 gives "f2". Because a repeated call returns the same instance,
        /// UpdateStopOptions can use reference equality to detect a real change.
        /// </summary>
        private static IEnumerable<KeyValuePair<object, string>> GetCompatibleStopOptions(bool realtime, OscilloscopeStartOption startOption)
        {
            IEnumerable<KeyValuePair<object, string>> compatibleOptions = null;

            String key = (realtime ? "f" : "s") + ((int)startOption).ToString();
            if (_compatibleStopOptionsDictionary != null)
            {
                _compatibleStopOptionsDictionary.TryGetValue(key, out compatibleOptions);
            }
            else
            {
                // The dictionary is created on the first call; the lookup is skipped then, since
                // the dictionary is empty anyway.
                _compatibleStopOptionsDictionary = new Dictionary<string, IEnumerable<KeyValuePair<object, string>>>();
            }

            if (compatibleOptions == null)
            {
                ObservableCollection<KeyValuePair<object, string>> coll = new ObservableCollection<KeyValuePair<object, string>>();
                IEnumerable<KeyValuePair<object, string>> availableStopOptions = EnumHelper.AllValuesAndDescriptions(typeof(OscilloscopeStopOption));
                foreach (KeyValuePair<object, string> availableStopOption in availableStopOptions)
                {
                    OscilloscopeStopOption stopOption = (OscilloscopeStopOption)availableStopOption.Key;
                    // Compatibility is decided entirely by the data entry's static rule; every
                    // stop option that passes keeps its enum order.
                    if (OscilloscopeSettingsDataEntry.IsCompatibleStartStopOptions(realtime, startOption, stopOption))
                    {
                        coll.Add(availableStopOption);
                    }
                }
                // The list is wrapped read-only so the shared cached instance cannot be changed
                // through a view binding.
                compatibleOptions = new ReadOnlyObservableCollection<KeyValuePair<object, string>>(coll);
                _compatibleStopOptionsDictionary.Add(key, compatibleOptions);
            }

            return compatibleOptions;
        }

        /// <summary>
        /// Picks the caption for the trigger value field. The motion-test flag wins over the
        /// bitwise flag, giving Step; otherwise the caption is Bit for a bitwise trigger and Value
        /// for a plain one.
        /// </summary>
        private static string GetTriggerValueLabel(bool usingTriggerBitwise, bool motionTestStartTrigger = false)
        {
            if (motionTestStartTrigger)
                return Resources.OscilloscopeSettingsViewModel_GetTriggerValueLabel_Step;
            return usingTriggerBitwise ? Resources.OscilloscopeSettingsViewModel_GetTriggerValueLabel_Bit : Resources.OscilloscopeSettingsViewModel_GetTriggerValueLabel_Value;
        }

        /// <summary>
        /// Parses address text, turning any parse exception into a default-constructed ODAddress,
        /// so callers always receive a non-null address.
        /// </summary>
        private static ODAddress StringToODAddress(string address)
        {
            ODAddress odAddress = null;
            try
            {
                odAddress = ODAddress.FromString(address);
            }
            catch
            {
                odAddress = new ODAddress();
            }
            return odAddress;
        }

        /// <summary>
        /// The first read takes the compatible list for the model's current realtime flag and start
        /// option; later changes to either reach the view only through UpdateStopOptions.
        /// </summary>
        public IEnumerable<KeyValuePair<object, string>> StopOptions
        {
            get
            {
                if (_stopOptions == null)
                {
                    OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                    _stopOptions = GetCompatibleStopOptions(dataEntry.Realtime,dataEntry.StartOption);
                }
                return _stopOptions;
            }
        }
#endregion

        #region Instance properties

        public OscilloscopeSettingsDataEntry DataEntry
        {
            get
            {
                // Uses an as-cast, so this is null if StructureModule holds any other type.
                return StructureModule as OscilloscopeSettingsDataEntry;
            }
        }

        public object DataObject
        {
            get { return DataEntry; }
        }

        #region GUI and tree view properties

        public string Name
        {
            get { return StructureModule.Name; }
        }

        public bool Selected
        {
            get { return DataEntry.IsSelected; }
            set { DataEntry.IsSelected = value; }
        }
        /// <summary>
        /// Editing is allowed only while the oscilloscope is not active, so nearly every Enabled
        /// property below is ANDed with this.
        /// </summary>
        public bool Inactive
        {
            get { return !DataEntry.Active; }
        }

        public bool Active
        {
            get { return DataEntry.Active; }
        }

        /// <summary>
        /// True when the oscilloscope is inactive and at least one of the start and stop triggers
        /// is in use.
        /// </summary>
        public bool AnyTriggerEnabled
        {
            get { return Inactive && (StartTriggerEnabled || StopTriggerEnabled); }
        }

        public bool StartTriggerEnabled
        {
            get { return Inactive && DataEntry.UsingStartTrigger; }
        }

        /// <summary>
        /// A motion-test start option makes the start trigger read-only: its address cannot be
        /// edited or chosen, though the start trigger can still be enabled.
        /// </summary>
        public bool StartTriggerReadOnly
        {
            get { return DataEntry.StartOption == OscilloscopeStartOption.MotionTest; }
        }

        /// <summary>
        /// Gates both the start address picker command and the required-address check in
        /// ValidateTrigger.
        /// </summary>
        public bool StartTriggerEditable
        {
            get { return Inactive && StartTriggerEnabled && !StartTriggerReadOnly; }
        }

        public bool StopTriggerEnabled
        {
            get { return Inactive && DataEntry.UsingStopTrigger; }
        }

        public bool DurationEnabled
        {
            get { return Inactive && DataEntry.UsingDuration; }
        }

        /// <summary>
        /// Duration is shown read-only when the stop option is MotionTest.
        /// </summary>
        public bool DurationReadOnly
        {
            get { return DataEntry.StopOption == OscilloscopeStopOption.MotionTest; }
        }

        /// <summary>
        /// OneShot is the inverse of the model's Repetitive flag, in both directions.
        /// </summary>
        public bool OneShot
        {
            get { return !DataEntry.Repetitive; }
            set { DataEntry.Repetitive = !value; }
        }

        public bool OneShotEnabled
        {
            get { return Inactive && DataEntry.RepetitionAllowed; }
        }

        public bool OverlapEnabled
        {
            get { return Inactive && DataEntry.OverlapAllowed; }
        }

        public string StartTriggerAddressText
        {
            get { return this._startTriggerAddressText; }
            // The model is updated only when Set reports a real change. Unparsable text becomes a
            // default address in the model while the typed text is kept here, so ValidateTrigger
            // and the focus handlers later reconcile the two.
            set
            {
                if(Set(ref this._startTriggerAddressText, value))
                {
                    DataEntry.StartTriggerAddress = StringToODAddress(value);
                }
            }
        }

        public string StopTriggerAddressText
        {
            get { return this._stopTriggerAddressText; }
            set
            {
                if (Set(ref this._stopTriggerAddressText, value))
                {
                    DataEntry.StopTriggerAddress = StringToODAddress(value);
                }
            }
        }

        /// <summary>
        /// Each tooltip read runs ValidateTrigger, which can rewrite the cached address text as a
        /// side effect.
        /// </summary>
        public string StartTriggerAddressToolTip
        {
            get { return GetTriggerToolTip(true); }
        }

        public string StopTriggerAddressToolTip
        {
            get { return GetTriggerToolTip(false); }
        }

        public bool StartTriggerAddressValid
        {
            get { return IsTriggerValid(true); }
        }

        public bool StopTriggerAddressValid
        {
            get { return IsTriggerValid(false); }
        }

        public OscilloscopeTriggerCondition StartTriggerCondition
        {
            get
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                return dataEntry.StartTriggerCondition;
            }
            // Setting the current value again does nothing, and a value missing from
            // TriggerConditions (the byte 0 and 1 conditions) is silently ignored, so the model
            // never receives those values through this setter.
            set
            {
                if(StartTriggerCondition == value)
                {
                    return;
                }
                else if(!TriggerConditions.Any(e => (OscilloscopeTriggerCondition)e.Key == value))
                {
                    return;
                }
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                dataEntry.StartTriggerCondition = value;
            }
        }

        public OscilloscopeTriggerCondition StopTriggerCondition
        {
            get
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                return dataEntry.StopTriggerCondition;
            }
            set
            {
                if (StopTriggerCondition == value)
                {
                    return;
                }
                else if (!TriggerConditions.Any(e => (OscilloscopeTriggerCondition)e.Key == value))
                {
                    return;
                }
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                dataEntry.StopTriggerCondition = value;
            }
        }

        public string StartTriggerValueLabel
        {
            get
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                // The start label also checks for a motion-test start option, so such triggers
                // show Step; the stop label only distinguishes Bit from Value.
                return GetTriggerValueLabel(dataEntry.UsingStartTriggerBitwise, dataEntry.StartOption == OscilloscopeStartOption.MotionTest);
            }
        }

        public string StopTriggerValueLabel
        {
            get { return GetTriggerValueLabel(DataEntry.UsingStopTriggerBitwise); }
        }

        /// <summary>
        /// long.MinValue in the model marks "no value", and the getter shows it as an empty box. An
        /// empty box is also shown whenever the start trigger is not in use.
        /// </summary>
        public string StartTriggerValue
        {
            get
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                if (dataEntry.UsingStartTrigger)
                {
                    long value = dataEntry.StartTriggerValue;
                    if (value != long.MinValue)
                    {
                        return value.ToString();
                    }
                }
                return string.Empty;
            }
            set
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                // The string comparison skips the write when the text already matches the stored
                // number, so a notification echoing the same value back does not cause a second
                // write.
                if (dataEntry.UsingStartTrigger && !EqualityComparer<string>.Default.Equals(dataEntry.StartTriggerValue.ToString(), value))
                {
                    try
                    {
                        //update only it's different, otherwise we will crash because on the second update the property will be 
                        //the one we set before.
                        dataEntry.StartTriggerValue = Convert.ToInt64(value);
                    }
                    catch
                    {
                        // Parse failures are swallowed. Empty text stores the long.MinValue "no
                        // value" marker, while text like "abc" or a number beyond the long range
                        // leaves the model's previous value in place.
                        if (string.IsNullOrEmpty(value))
                        {
                            dataEntry.StartTriggerValue = long.MinValue;
                        }
                    }
                }
            }
        }

        public string StopTriggerValue
        {
            get
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                if (dataEntry.UsingStopTrigger)
                {
                    long value = dataEntry.StopTriggerValue;
                    if (value != long.MinValue)
                    {
                        return value.ToString();
                    }
                }
                return string.Empty;
            }
            set
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                if (dataEntry.UsingStopTrigger && !EqualityComparer<string>.Default.Equals(dataEntry.StopTriggerValue.ToString(), value))
                {
                    try
                    {
                        //update only it's different, otherwise we will crash because on the second update the property will be 
                        //the one we set before.
                        dataEntry.StopTriggerValue = Convert.ToInt64(value);
                    }
                    catch
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            dataEntry.StopTriggerValue = long.MinValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value counts as invalid whenever the model's field validation returns a non-empty
        /// message, and that message also serves as the tooltip.
        /// </summary>
        public bool InvalidStartTriggerValue
        {
            get { return !string.IsNullOrEmpty(InvalidStartTriggerValueToolTip); }
        }

        public bool InvalidStopTriggerValue
        {
            get { return !string.IsNullOrEmpty(InvalidStopTriggerValueToolTip); }
        }

        public string InvalidStartTriggerValueToolTip
        {
            get { return DataEntry.ValidateField("StartTriggerValue"); }
        }

        public string InvalidStopTriggerValueToolTip
        {
            get { return DataEntry.ValidateField("StopTriggerValue"); }
        }

        #endregion

        #region RelayCommands

        /// <summary>
        /// Commands built here are recreated on every get and have no can-execute check, unlike the
        /// three commands kept in fields.
        /// </summary>
        public RelayCommand OscilloscopePropertiesCommand
        {
            get { return new RelayCommand(OscilloscopeProperties); }
        }

        public RelayCommand ChooseStartTriggerAddressCommand
        {
            get { return _chooseStartTriggerAddressCommand; }
        }

        public RelayCommand ChooseStopTriggerAddressCommand
        {
            get { return _chooseStopTriggerAddressCommand; }
        }

        public RelayCommand AddOscilloscopeChannelsCommand
        {
            get { return new RelayCommand(AddOscilloscopeChannels); }
        }

        public RelayCommand DeleteOscilloscopeChannelsCommand
        {
            get { return _deleteOscilloscopeChannelsCommand; }
        }

        #endregion

        #endregion

        #region Instance methods
        /// <summary>
        /// Undoes everything the constructor attached to the data entry before the base class
        /// detaches; without this the entry keeps a reference to this view model and keeps calling
        /// its dialogs.
        /// </summary>
        public override void Detach()
        {
            DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
            DataEntry.SetInteractiveBindChannelToAnotherHandler(null);
            DataEntry.SetInteractiveNoOtherUnboundChannelsHandler(null);
            base.Detach();
        }

        #region Event handling methods

        /// <summary>
        /// Remembers the sending grid so DeleteOscilloscopeChannels can read and clear its
        /// selection, then refreshes the delete command's enabled state.
        /// </summary>
        public void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _dataGrid = sender as DataGrid;
            this._deleteOscilloscopeChannelsCommand?.RaiseCanExecuteChanged();
        }

        public void OnODTextBoxGotKeyboardFocus(TextBox textBox)
        {
            string name = textBox.Name;
            if(name == _startTriggerTextBoxName)
            {
                this._startTriggerTextBoxFocused = true;
            }
            else if (name == _stopTriggerTextBoxName)
            {
                this._stopTriggerTextBoxFocused = true;
            }
        }

        /// <summary>
        /// On leaving an address box that had focus, reconciles the typed text with the model. If
        /// the text parses to the model's current address but is written differently, it is
        /// replaced with the model's canonical form. If it does not parse, the model address is
        /// reset to what StringToODAddress yields for null. Text that parses to a different address
        /// is left as typed.
        /// </summary>
        public void OnODTextBoxLostKeyboardFocus(TextBox textBox)
        {
            string name = textBox.Name;
            if (name == _startTriggerTextBoxName)
            {
                if(this._startTriggerTextBoxFocused)
                {
                    this._startTriggerTextBoxFocused = false;
                    // The start box is only reconciled while it is editable; the stop box below is
                    // gated by StopTriggerEnabled.
                    if(StartTriggerEditable)
                    {
                        string realAddressText = GetRealStartTriggerAddressText();
                        if(realAddressText != this._startTriggerAddressText)
                        {
                            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                            try
                            {
                                ODAddress a = ODAddress.FromString(this._startTriggerAddressText);
                                if (dataEntry.StartTriggerAddress.Equals(a))
                                {
                                    // Set with an explicit property name updates the backing field
                                    // and notifies, without going through the setter that would
                                    // write the model again.
                                    Set(ref this._startTriggerAddressText, GetRealStartTriggerAddressText(), "StartTriggerAddressText");
                                }
                            }
                            catch
                            {
                                dataEntry.StartTriggerAddress = StringToODAddress(null);
                            }
                        }
                    }
                }
            }
            else if(name == _stopTriggerTextBoxName)
            {
                if (this._stopTriggerTextBoxFocused)
                {
                    this._stopTriggerTextBoxFocused  = false;
                    if (StopTriggerEnabled)
                    {
                        string realAddressText = GetRealStopTriggerAddressText();
                        if (realAddressText != this._stopTriggerAddressText)
                        {
                            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                            try
                            {
                                ODAddress a = ODAddress.FromString(this._stopTriggerAddressText);
                                if (dataEntry.StopTriggerAddress.Equals(a))
                                {
                                    Set(ref this._stopTriggerAddressText, GetRealStopTriggerAddressText(), "StopTriggerAddressText");
                                }
                            }
                            catch
                            {
                                dataEntry.StopTriggerAddress = StringToODAddress(null);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Receives edits from the properties dialog grid. Each row is matched by its description
        /// text (the same descriptions ShowPropertiesDialog used as row keys) and copied into Name,
        /// Version or Description; rows with any other key are ignored.
        /// </summary>
        protected override void OnCurrentCellChanged(object sender)
        {
            KeyValuePair kvp = sender as KeyValuePair;
            string description = kvp.Key;
            if (description == EnumHelper.GetDescription(PropertiesType.Name))
            {
                DataEntry.Name = kvp.Value;
            }
            else if (description == EnumHelper.GetDescription(PropertiesType.Version))
            {
                DataEntry.Version = kvp.Value;
            }
            else if (description == EnumHelper.GetDescription(PropertiesType.Description))
            {
                DataEntry.Description = kvp.Value;
            }
        }

        /// <summary>
        /// Maps each model property change to the view properties and commands that depend on it.
        /// Afterwards the grandparent of the structure module, cast to ZenneTraProject, is marked
        /// modified. IsModified returns early so the project's own flag change never triggers this,
        /// and the branches that clear setModified cover runtime or selection state rather than
        /// settings.
        /// </summary>
        private void OnDataEntryPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if(propertyName == "IsModified")
            {
                return;
            }
            bool setModified = true;
            if (propertyName == "Active")
            {
                setModified = false;

                // Active feeds every Enabled and Editable property through Inactive, so all of
                // them are re-raised, together with the two address picker commands.
                this.RaisePropertyChanged("Active");
                this.RaisePropertyChanged("Inactive");
                this.RaisePropertyChanged("AnyTriggerEnabled");

                this.RaisePropertyChanged("StartTriggerEnabled");                 
                this.RaisePropertyChanged("StartTriggerEditable");

                this._chooseStartTriggerAddressCommand.RaiseCanExecuteChanged();

                this.RaisePropertyChanged("StopTriggerEnabled");
                this._chooseStopTriggerAddressCommand.RaiseCanExecuteChanged();

                this.RaisePropertyChanged("DurationEnabled");
                this.RaisePropertyChanged("OneShotEnabled");
                this.RaisePropertyChanged("OverlapEnabled");
            }
            else if (propertyName == "IsSelected")
            {
                //Prevent "Set modified"
                setModified = false;

                this.RaisePropertyChanged("Selected");
                // Selecting this oscilloscope only refreshes the properties dialog if one of this
                // type is already open.
                if (Selected)
                {
                    OscilloscopeViewSelected();
                }
            }
            else if (propertyName == "Realtime")
            {
                UpdateStopOptions();
            }
            else if (propertyName == "StartOption")
            {
                UpdateStopOptions();
                RaiseStartTriggerConditionPropertiesChanged(true, false, false);
                this.RaisePropertyChanged("StartTriggerValueLabel");
            }
            else if (propertyName == "StopOption")
            {
                this.RaisePropertyChanged("DurationReadOnly");
                RaiseStopTriggerConditionPropertiesChanged(true, false, false);
            }
            else if (propertyName == "NumberOfSamples")
            {
                //Prevent "Set modified"
                setModified = false;
            }
            else if (propertyName == "NumberOfSampleBuffers")
            {
                //Prevent "Set modified"
                setModified = false;
            }
            else if (propertyName == "UsingDuration")
            {
                this.RaisePropertyChanged("DurationEnabled");
                this.RaisePropertyChanged("DurationReadOnly");
            }
            else if (propertyName == "UsingBuffersLimit")
            {
                this.RaisePropertyChanged("DurationReadOnly");
            }
            else if (propertyName == "UsingStartTrigger")
            {
                // When a trigger is switched on or off, the cached text is reset to the model
                // address, which is empty while the trigger is not in use.
                Set<string>(ref _startTriggerAddressText, GetRealStartTriggerAddressText(), "StartTriggerAddressText");
                RaiseStartTriggerConditionPropertiesChanged(true, true, true);
                this.RaisePropertyChanged("AnyTriggerEnabled");
            }
            else if (propertyName == "UsingStopTrigger")
            {
                Set<string>(ref _stopTriggerAddressText, GetRealStopTriggerAddressText(), "StopTriggerAddressText");
                RaiseStopTriggerConditionPropertiesChanged(true, true, true);
                this.RaisePropertyChanged("AnyTriggerEnabled");
            }
            else if( propertyName == "RepetitionAllowed")
            {
                this.RaisePropertyChanged("OneShotEnabled");
                this.RaisePropertyChanged("OverlapEnabled");
            }
            else if(propertyName == "OverlapAllowed")
            {
                this.RaisePropertyChanged("OverlapEnabled");
            }
            else if (propertyName == "StartTriggerCondition")
            {
                this.RaisePropertyChanged("StartTriggerCondition");
                this.RaisePropertyChanged("StartTriggerValueLabel");
                RaiseStartTriggerConditionPropertiesChanged(true, false, false);
            }
            else if (propertyName == "StartTriggerAddress")
            {
                // A new address invalidates the cached validation and entry lookup, so the tooltip
                // and valid flag raised next are recomputed.
                ResetStartTriggerAddressEntry();
                RaiseStartTriggerConditionPropertiesChanged(false, false, true);
            }
            else if (propertyName == "StartTriggerValue")
            {
                RaiseStartTriggerConditionPropertiesChanged(false, true, false);
            }
            else if (propertyName == "StopTriggerCondition")
            {
                this.RaisePropertyChanged("StopTriggerCondition");
                this.RaisePropertyChanged("StopTriggerValueLabel");
                RaiseStopTriggerConditionPropertiesChanged(true, false, false);
            }
            else if (propertyName == "StopTriggerAddress")
            {
                ResetStopTriggerAddressEntry();
                RaiseStopTriggerConditionPropertiesChanged(false, false, true);
            }
            else if (propertyName == "StopTriggerValue")
            {
                RaiseStopTriggerConditionPropertiesChanged(false, true, false);
            }
            else if (propertyName == "Repetitive")
            {
                this.RaisePropertyChanged("OverlapEnabled");
                //one shot is not NO, thus we update for easy use:
                this.RaisePropertyChanged("OneShot");
            }
            else if (propertyName == "HaveCollectedData")
            {
                //Prevent "Set modified"
                setModified = false;
            }
            else if (propertyName == "Name")
            {
                this.RaisePropertyChanged("Name");
                WindowCaption = Name;
            }

            // Requires both a parent and a grandparent; a detached entry changes nothing at
            // project level.
            if (setModified && StructureModule.Parent != null &&
                StructureModule.Parent.Parent != null)
                ((StructureModule.Parent.Parent) as ZenneTraProject).IsModified = true;

        }

        #endregion

        #region Trigger address methods

        /// <summary>
        /// Model-side address text: empty when the start trigger is unused or its address is empty,
        /// otherwise the address's own string form. Compared with the cached text, this shows
        /// whether the user's text has drifted from the model.
        /// </summary>
        private string GetRealStartTriggerAddressText()
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            if (dataEntry.UsingStartTrigger)
            {
                ODAddress address = dataEntry.StartTriggerAddress;
                if (!address.Empty)
                    return address.ToString();
            }
            return string.Empty;
        }

        private string GetRealStopTriggerAddressText()
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            if (dataEntry.UsingStopTrigger)
            {
                ODAddress address = dataEntry.StopTriggerAddress;
                if (!address.Empty)
                    return address.ToString();
            }
            return string.Empty;
        }

        private bool IsTriggerValid(bool startTrigger)
        {
            return string.IsNullOrEmpty(ValidateTrigger(startTrigger));
        }

        /// <summary>
        /// Returns an error message or an empty string, and also keeps the cached address text in
        /// step with the model. Trimmed empty text on an editable trigger returns the
        /// required-entry message at once. Otherwise the text is parsed, with failures giving a
        /// default address. If the result differs from the model address, the cached text is
        /// overwritten with the model's form and notified. Finally the model's own address
        /// validation, cached per address, decides the result.
        /// </summary>
        private string ValidateTrigger(bool startTrigger)
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            bool triggerEnabled = startTrigger ? dataEntry.UsingStartTrigger : dataEntry.UsingStopTrigger;
            if (triggerEnabled)
            {
                //avoid aditional property setting
                string currentText = startTrigger ? this._startTriggerAddressText : this._stopTriggerAddressText;
                //Trim
                string realAddressText = currentText.Trim();
                // Empty text on a trigger that cannot be edited falls through, so the comparison
                // below fills the box from the model instead.
                if (realAddressText.Length < 1)
                {//Empty OD Entry is required
                    bool editable = startTrigger ? StartTriggerEditable : StopTriggerEnabled;
                    if (editable)
                        return _ODEntryRequired;
                }
                //real address
                ODAddress a = StringToODAddress(realAddressText);
                //property address
                ODAddress b = startTrigger ? dataEntry.StartTriggerAddress : dataEntry.StopTriggerAddress;
                if (!a.Equals(b))
                {
                    realAddressText = b.ToString();
                    if (startTrigger)
                        Set(ref this._startTriggerAddressText, realAddressText, "StartTriggerAddressText");
                    else
                        Set(ref this._stopTriggerAddressText, realAddressText, "StopTriggerAddressText");
                }
                string validate = startTrigger ? GetStartTriggerAddressEntryValidation() : GetStopTriggerAddressEntryValidation();
                if (!string.IsNullOrEmpty(validate))
                    return validate;
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows the validation error if there is one; otherwise shows the model address text
        /// followed directly by the object dictionary entry's name, with no separator, when the
        /// entry can be found.
        /// </summary>
        private string GetTriggerToolTip(bool startTrigger)
        {
            string error = ValidateTrigger(startTrigger);
            if (!string.IsNullOrEmpty(error))
                return error;


            string realAddressText = startTrigger ? GetRealStartTriggerAddressText() : GetRealStopTriggerAddressText();
            ObjectSubEntryBase entry = startTrigger ? GetStartTriggerAddressEntry() : GetStopTriggerAddressEntry();
            if (entry != null)
            {
                //Already trimmed
                realAddressText += entry.Name;
            }
            return realAddressText;
        }
        #endregion

        /// <summary>
        /// Visibility of the settings panel, toggled by ToggleSettingsCommand; the setter raises a
        /// notification even when the value is unchanged.
        /// </summary>
        public bool SettingsVisible
        {
            get
            {
                return _settingsVisible;
            }
            set
            {
                _settingsVisible = value;
                this.RaisePropertyChanged("SettingsVisible");
            }
        }

        public RelayCommand ToggleSettingsCommand
        {
            get { return new RelayCommand(OnToggleSettings); }
        }
        private void OnToggleSettings()
        {
            SettingsVisible = !this._settingsVisible;
        }
        #region Command action methods

        /// <summary>
        /// Asks for confirmation first; then closes the modeless dialogs tied to this data object
        /// before removing the oscilloscope from its project and disposing it.
        /// </summary>
        private void RemoveOscilloscope()
        {
            IOscilloscope dataStructure = DataEntry;
            String msg = String.Format(Resources.OscilloscopeSettingsViewModel_RemoveOscilloscope_, dataStructure.FullName);
            if (DialogMessageService.ShowQuestion(msg, Resources.msgDelete))
            {
                ModelessDialogService.CloseModelessDialogs(this, this.DataObject);

                dataStructure.ProjectOwner.DeleteOscilloscope(dataStructure);
                dataStructure.Dispose();
            }
        }

        private void OscilloscopeProperties()
        {            
            ShowPropertiesDialog(true);
        }

        /// <summary>
        /// Called on selection; passing false asks the dialog service to reuse the open properties
        /// dialog rather than create one.
        /// </summary>
        private void OscilloscopeViewSelected()
        {
            if (ModelessDialogService.IsActive(GetType()))
                ShowPropertiesDialog(false);
        }

        /// <summary>
        /// The three property rows are added only when the collection is empty, so reopening the
        /// dialog keeps earlier rows and does not add duplicates. Their keys are the descriptions
        /// that OnCurrentCellChanged matches.
        /// </summary>
        private void ShowPropertiesDialog(bool create)
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            ObservableCollection<KeyValuePair> propertyViewCollection = dataEntry.Properties;
            if (!propertyViewCollection.Any())
            {
                propertyViewCollection.Add(new KeyValuePair(EnumHelper.GetDescription(PropertiesType.Name), dataEntry.Name));
                propertyViewCollection.Add(new KeyValuePair(EnumHelper.GetDescription(PropertiesType.Version), dataEntry.Version));
                propertyViewCollection.Add(new KeyValuePair(EnumHelper.GetDescription(PropertiesType.Description), dataEntry.Description));
            }
            this.WindowCaption = dataEntry.Name;
            ModelessDialogService.Show(this, create);
        }

        /// <summary>
        /// Opens the object dictionary picker modally and builds an address from the index and
        /// subindex of the first selected element. It returns null when the dialog is cancelled or
        /// nothing is selected.
        /// </summary>
        private ODAddress ChooseTriggerODEntry()
        {
            DialogService dlgServ = new DialogService();
            dlgServ.Register<SelectObjectDictionaryDataEntryViewModel, SelectObjectDictionaryDataEntry>();
            SelectObjectDictionaryDataEntryViewModel vm = new SelectObjectDictionaryDataEntryViewModel();
            if(dlgServ.ShowDialog(vm) == true && vm.DataEntry?.Count > 0)
            {
                // Uses an as-cast, so a selected item that does not implement
                // IObjectDictionaryElement gives a null element here.
                IObjectDictionaryElement element = vm.DataEntry[0] as IObjectDictionaryElement;
                ODAddress address = new ODAddress(element.Index, element.SubIndex);
                return address;
            }
            return null;
        }

        private void ChooseStartTriggerAddress()
        {
            ODAddress address = ChooseTriggerODEntry();
            if (address!= null && !address.Empty)
            {
                // Goes through the public setter so the model is updated and the view notified,
                // just as if the address had been typed.
                StartTriggerAddressText = address.ToString();
            }
        }

        private void ChooseStopTriggerAddress()
        {
            ODAddress address = ChooseTriggerODEntry();
            if (address != null && !address.Empty)
            {
                StopTriggerAddressText = address.ToString();
            }
        }

        /// <summary>
        /// Every element selected in the picker is passed to the model, which decides how channels
        /// are created. Nothing is added if the dialog is not confirmed.
        /// </summary>
        private void AddOscilloscopeChannels()
        {
            DialogService dlgServ = new DialogService();
            dlgServ.Register<SelectObjectDictionaryDataEntryViewModel, SelectObjectDictionaryDataEntry>();
            SelectObjectDictionaryDataEntryViewModel vm = new SelectObjectDictionaryDataEntryViewModel();
            if (dlgServ.ShowDialog(vm) == true)
            {
                IEnumerable<IObjectDictionaryElement> elements = vm.DataEntry.Cast<IObjectDictionaryElement>();
                DataEntry.AddChannels(elements);
                DeleteOscilloscopeChannelsCommand.RaiseCanExecuteChanged();
            }
        }
        private void DeleteOscilloscopeChannels()
        {
            // The selection is copied into a list first, because clearing the grid selection below
            // would otherwise empty the collection being removed.
            List<OscilloscopeChannelDataEntry> channels = _dataGrid.SelectedItems.Cast<OscilloscopeChannelDataEntry>().ToList();
            string msg = String.Format(Resources.OscilloscopeSettingsViewModel_DeleteOscilloscopeChannels_Are_you_sure_you_want_to_delete_the_selected__0__channel_s__,channels.Count());
            if (DialogMessageService.ShowQuestion(msg, Resources.msgDelete))
            {
                _dataGrid.ClearSelectedItems();
                // Channels are removed from the model before being disposed, then the first
                // remaining row is selected so the delete command stays usable.
                DataEntry.RemoveChannels(channels);
                //free resources
                channels.ForEach(c => c.Dispose());
                if (_dataGrid.Items?.Count > 0)
                    _dataGrid.SelectedIndex = 0;
                this.DeleteOscilloscopeChannelsCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Can execute RelayCommand methods

        private bool IsDeleteOscilloscopeChannelsEnabled()
        {
            // A null grid or selection makes the comparison false, so the command stays disabled
            // until a selection event has supplied the grid.
            return _dataGrid?.SelectedItems?.Count > 0;
        }

        private bool IsChooseStartTriggerAddressEnabled()
        {
            return StartTriggerEditable;
        }

        private bool IsChooseStopTriggerAddressEnabled()
        {
            return StopTriggerEnabled;
        }
        #endregion

        #region Support methods

        private void ResetStartTriggerAddressEntry()
        {
            this._startTriggerAddressEntryValidation = null;
            this._startTriggerAddressEntry = null;
        }

        private void ResetStopTriggerAddressEntry()
        {
            this._stopTriggerAddressEntryValidation = null;
            this._stopTriggerAddressEntry = null;
        }

        /// <summary>
        /// Raises the start-trigger notifications chosen by three flags. A condition change affects
        /// the enabled, read-only and editable states and the picker command. A source change
        /// affects address text, tooltip and valid flag. Any of the three affects the value and its
        /// validation, so the value fields are raised when at least one flag is set.
        /// </summary>
        private void RaiseStartTriggerConditionPropertiesChanged(bool conditionChanged, bool valueChanged, bool sourceChanged)
        {
            if (conditionChanged)
            {
                this.RaisePropertyChanged("StartTriggerEnabled");
                this.RaisePropertyChanged("StartTriggerReadOnly");
                this.RaisePropertyChanged("StartTriggerEditable");
                this._chooseStartTriggerAddressCommand.RaiseCanExecuteChanged();
            }
            if (sourceChanged)
            {
                this.RaisePropertyChanged("StartTriggerAddressText");
                this.RaisePropertyChanged("StartTriggerAddressToolTip");
                this.RaisePropertyChanged("StartTriggerAddressValid");
            }
            if (conditionChanged || sourceChanged || valueChanged)
            {
                this.RaisePropertyChanged("StartTriggerValue");
                this.RaisePropertyChanged("InvalidStartTriggerValue");
                this.RaisePropertyChanged("InvalidStartTriggerValueToolTip");
            }
        }

        /// <summary>
        /// Same grouping as the start variant, minus the read-only and editable properties, which
        /// only the start trigger has.
        /// </summary>
        private void RaiseStopTriggerConditionPropertiesChanged(bool conditionChanged, bool valueChanged, bool sourceChanged)
        {
            if (conditionChanged)
            {
                this.RaisePropertyChanged("StopTriggerEnabled");
                this._chooseStopTriggerAddressCommand.RaiseCanExecuteChanged();
            }
            if (sourceChanged)
            {
                this.RaisePropertyChanged("StopTriggerAddressText");
                this.RaisePropertyChanged("StopTriggerAddressToolTip");
                this.RaisePropertyChanged("StopTriggerAddressValid");
            }
            if (conditionChanged || valueChanged || sourceChanged)
            {
                this.RaisePropertyChanged("StopTriggerValue");
                this.RaisePropertyChanged("InvalidStopTriggerValue");
                this.RaisePropertyChanged("InvalidStopTriggerValueToolTip");
            }
        }

        /// <summary>
        /// Validates StartTriggerAddress once and reuses the message until
        /// ResetStartTriggerAddressEntry clears it after an address change.
        /// </summary>
        private string GetStartTriggerAddressEntryValidation()
        {
            if (this._startTriggerAddressEntryValidation == null)
            {
                this._startTriggerAddressEntryValidation = DataEntry.ValidateField("StartTriggerAddress");
            }
            return this._startTriggerAddressEntryValidation;
        }

        private string GetStopTriggerAddressEntryValidation()
        {
            if (this._stopTriggerAddressEntryValidation == null)
            {
                this._stopTriggerAddressEntryValidation = DataEntry.ValidateField("StopTriggerAddress");
            }
            return this._stopTriggerAddressEntryValidation;
        }

        /// <summary>
        /// Returns null while the start trigger is unused, without clearing the cached entry.
        /// Otherwise the entry is fetched from the model once per address and kept until the
        /// address changes.
        /// </summary>
        private ObjectSubEntryBase GetStartTriggerAddressEntry()
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            if (!dataEntry.UsingStartTrigger)
                return null;
            if(this._startTriggerAddressEntry == null)
            {
                this._startTriggerAddressEntry = dataEntry.GetStartTriggerAddressEntry();
            }
            return this._startTriggerAddressEntry;
        }

        private ObjectSubEntryBase GetStopTriggerAddressEntry()
        {
            OscilloscopeSettingsDataEntry dataEntry = DataEntry;
            if (!dataEntry.UsingStopTrigger)
                return null;
            if (this._stopTriggerAddressEntry == null)
            {
                this._stopTriggerAddressEntry = dataEntry.GetStopTriggerAddressEntry();
            }
            return this._stopTriggerAddressEntry;
        }

        /// <summary>
        /// Handler installed on the data entry; it lets the model ask the user which channel to
        /// bind to through a dialog, returning what the dialog returns.
        /// </summary>
        private IOscilloscopeChannel InteractiveBindChannelToAnother(IOscilloscopeChannel oscilloscopeChannel)
        {
            return BindOscilloscopeChannelDialogViewModel.Execute(oscilloscopeChannel);
        }

        /// <summary>
        /// Handler the data entry calls to tell the user there is no other unbound channel
        /// available for binding.
        /// </summary>
        private void InteractiveNoOtherUnboundChannels()
        {
            DialogMessageService.ShowMessage(Resources.OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_There_are_no_other__unbound_channels_, Resources.OscilloscopeSettingsViewModel_InteractiveNoOtherUnboundChannels_Bind);
        }

        /// <summary>
        /// Refreshes the stop options after Realtime or StartOption changes, but only once the list
        /// has been read. Because the cache returns one instance per combination, a changed
        /// reference means a different combination; for example, Realtime going from false to true
        /// changes the key from "s" to "f", so StopOptions is raised.
        /// </summary>
        private void UpdateStopOptions()
        {
            if (_stopOptions != null)
            {
                OscilloscopeSettingsDataEntry dataEntry = DataEntry;
                IEnumerable<KeyValuePair<object, string>> newStopOptions = GetCompatibleStopOptions(dataEntry.Realtime, dataEntry.StartOption);
                if (!ReferenceEquals(_stopOptions, newStopOptions))
                {
                    this._stopOptions = newStopOptions;
                    this.RaisePropertyChanged("StopOptions");
                }
            }
        }
        #endregion
        #endregion
    }
}
