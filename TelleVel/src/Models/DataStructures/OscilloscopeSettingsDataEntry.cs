using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Media;
using System.Xml.Serialization;
using DeviceObjectDictionary;
using TelleVel.Data;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Properties;
using lanbenia.pnds.model.data.comm;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.module.oscilloscope.model;
using lanbenia.techbase.general;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using Nlc;
using Point = DorlaDor.Constants.SamplerConstants;

namespace TelleVel.Models.DataStructures;

/// <summary>
/// This is the data entry containing the settings of the system's oscilloscope and its channels.
/// </summary>
[Serializable]
public class OscilloscopeSettingsDataEntry : ZenneTraProjectDataStructure, IOscilloscope
{
    #region Non-serialized fields

    [NonSerialized] private bool _buildingStructure = false;

    [NonSerialized] private IOscilloscopeService _oscilloscopeService = null;

    [NonSerialized] private IOscilloscope.InteractiveBindChannelToAnother _interactiveBindChannelToAnotherHandler = null;
    [NonSerialized] private IOscilloscope.InteractiveNoOtherUnboundChannels _interactiveNoOtherUnboundChannelsHandler = null;

    [NonSerialized] private ReadOnlyObservableCollection<KeyValuePair<object, string>> _otherSystemNamesAndCurrent = null;

    #endregion Non-serialized fields

    #region Serialized fields

    private ushort _interval = 50;
    private bool _realtime = false;
    private OscilloscopeStartOption _startOption = OscilloscopeStartOption.Immediate;
    private OscilloscopeTriggerCondition _startTriggerCondition = OscilloscopeTriggerCondition.Immediate;
    private ODAddress _startTriggerAddress = new ODAddress();
    private long _startTriggerValue = 0;
    private OscilloscopeStopOption _stopOption = OscilloscopeStopOption.Duration;
    private OscilloscopeTriggerCondition _stopTriggerCondition = OscilloscopeTriggerCondition.Never;
    private ODAddress _stopTriggerAddress = new ODAddress();
    private long _stopTriggerValue = 0;
    private uint _duration = 60000;
    private bool _repetitive = true;
    private OscilloscopeOverlap _overlap = OscilloscopeOverlap.Copy;
    private byte _numberOfViews = 0;

    #endregion Serialized fields

    #region Non-serialized fields

    [NonSerialized] private bool _haveCollectedData = false;

    [NonSerialized] private bool _clearingCollectedData = false;

    [NonSerialized] private ObservableCollection<OscilloscopeChannelDataEntry> _channelDataEntries = null;

    [NonSerialized] private ReadOnlyObservableCollection<OscilloscopeChannelDataEntry> _channelDataEntriesReadOnly = null;

    #endregion Non-serialized fields

    #region Constructors

    /// <summary> Initializes a new instance of the <see cref="OscilloscopeSettingsDataEntry" /> class.</summary>
    public OscilloscopeSettingsDataEntry()
    {

    }

    #endregion Constructors

    #region Public static fields

    public const sbyte MaximumNumberOfViews = 3;

    public static readonly string OscilloscopeFileExt = Resources.OscilloscopeSettingsDataEntry_OscilloscopeFileExt_osc;
    public static readonly string OscilloscopesSubDirectory = Resources.OscilloscopeSettingsDataEntry_OscilloscopesSubDirectory_Oscilloscopes;
    public static readonly string OscilloscopesFileType = Resources.OscilloscopeSettingsDataEntry_OscilloscopesFileType_Oscilloscope_files;

    public static readonly string HowToFixSamplesOverrunIssue = Resources.OscilloscopeSettingsDataEntry_HowToFixSamplesOverrunIssue_To_correct_this_issue__reduce_the_number_of_channels_or_duration_or_increase_the_measurement_interval_;

    #endregion Public static fields

    #region Private static methods

    private static bool IsBitwiseTriggerCondition(OscilloscopeTriggerCondition condition)
    {
        switch (condition)
        {
            case OscilloscopeTriggerCondition.BitRaising:
            case OscilloscopeTriggerCondition.BitFalling:
            case OscilloscopeTriggerCondition.BitSet:
            case OscilloscopeTriggerCondition.BitClear:
            case OscilloscopeTriggerCondition.BitToggle:
                return true;

            default:
                return false;
        }
    }

    #endregion Private static methods

    #region Public static methods

    /// <summary>
    /// Checks the incompatible start and stop options in the oscilloscope.
    /// </summary>
    /// <param name="realtime">if the oscilloscope is realtime.</param>
    /// <param name="startOption">The selected start option.</param>
    /// <param name="stopOption">The selected stop option.</param>
    /// <returns></returns>
    public static bool IsCompatibleStartStopOptions(bool realtime, OscilloscopeStartOption startOption, OscilloscopeStopOption stopOption)
    {
        switch (startOption)
        {
            case OscilloscopeStartOption.Immediate:
            case OscilloscopeStartOption.StartTrigger:
                switch (stopOption)
                {
                    case OscilloscopeStopOption.EnableStopTrigger:
                        return true;

                    case OscilloscopeStopOption.BuffersLimit:
                        return realtime;

                    case OscilloscopeStopOption.Duration:
                    case OscilloscopeStopOption.Manual:
                        return !realtime;

                    default:
                        return false;
                }

            case OscilloscopeStartOption.MotionTest:
                return stopOption == (realtime ? OscilloscopeStopOption.BuffersLimit : OscilloscopeStopOption.Duration);
        }

        return false;
    }

    #endregion Public static methods

    #region IOscilloscope implementation

    /// <summary>
    /// Gets a value indicating whether the oscilloscope is the active one.
    /// </summary>
    /// <value> <b>true</b> if the oscilloscope is the active one; otherwise, <b>false</b>.</value>
    [XmlIgnore]
    public bool Active
    {
        get
        {
            if (_oscilloscopeService == null) return false;
            return _oscilloscopeService.ActiveOscilloscope == this;
        }
        set
        {
            if (Active == value) return;
            if (value)
            {
                if (_oscilloscopeService == null)
                {
                    var viewModelLocator = new TelleVel.ViewModels.ViewModelLocator();
                    _oscilloscopeService = viewModelLocator.OscilloscopeService;
                }

                _oscilloscopeService.PropertyChanged += OnOscilloscopeServicePropertyChanged;

                _oscilloscopeService.ActivateOscilloscope(this);
            }
            else
            {
                _oscilloscopeService.PropertyChanged -= OnOscilloscopeServicePropertyChanged;

                _oscilloscopeService.DeactivateOscilloscope();
            }

            RaisePropertyChanged("Active");
        }
    }

    /// <summary>
    /// Gets the project owner of the oscilloscope.
    /// </summary>
    /// <returns>The project owner</returns>
    [XmlIgnore]
    public IZenneTraProject ProjectOwner => SystemOwner?.ProjectOwner;

    /// <summary>
    /// Gets the system owner of the oscilloscope.
    /// </summary>
    /// <returns>The system owner.</returns>
    [XmlIgnore]
    public IZenneTraSystem SystemOwner => Parent as IZenneTraSystem;

    /// <summary>
    /// Gets the current number of samples for all channels here oscilloscope.
    /// </summary>
    /// <returns>The number of samples.</returns>
    [XmlIgnore]
    public uint NumberOfSamples
    {
        get
        {
            uint samplesPerChannelNumber = GetNumberOfSamplesPerChannel();
            if (samplesPerChannelNumber == 0) return 0;

            uint numberOfChannels = GetChannelsCount(true);
            uint samplesTotalNumber = numberOfChannels * samplesPerChannelNumber;

            return samplesTotalNumber;
        }
    }

    /// <summary>
    /// Gets the number of sample buffers required to be transferred.
    /// </summary>
    /// <returns>The number of sample buffers.</returns>
    [XmlIgnore]
    public uint NumberOfSampleBuffers
    {
        get
        {
            uint samplesPerChannelNumber = GetNumberOfSamplesPerChannel();
            if (samplesPerChannelNumber != 0)
            {
                uint numberOfChannels = GetChannelsCount(true);
                if (numberOfChannels != 0)
                {
                    uint buffersNumber = (samplesPerChannelNumber +
                        Point.SingleChannelDataBufferSize - 1) / Point.SingleChannelDataBufferSize;

                    uint total = buffersNumber * numberOfChannels;

                    return total;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Gets the number of views of the oscilloscope.
    /// </summary>
    /// <returns>The number of views (greater or equal to 1); 0 if no channels are defined or enabled.</returns>
    [XmlIgnore]
    public byte NumberOfViews => _numberOfViews;

    /// <summary>
    /// Gets the full name of the oscilloscope, prefixed by the name of its system.
    /// </summary>
    /// <returns>The full name.</returns>
    [XmlIgnore]
    public string FullName => string.Format(Resources.OscilloscopeSettingsDataEntry_FullName__0_____1_, SystemOwner?.Name, Name);

    #endregion IOscilloscope implementation

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the acquisition is triggered infinite times.
    /// </summary>
    /// <value> <b>true</b> if repetitive; otherwise, <b>false</b>.</value>
    [XmlElement]
    public bool Repetitive
    {
        get => _repetitive;
        set
        {
            if (Set(ref _repetitive, value))
            {
                // update the overlap allowed
                RaisePropertyChanged("OverlapAllowed");

                // Reset overlap option to copy if repetitive is switch to false
                if (!value) Set(ref _overlap, OscilloscopeOverlap.Copy, "Overlap");
            }
        }
    }

    /// <summary>
    /// Gets or sets the acquisition time duration in ms.
    /// </summary>
    /// <value> The duration.</value>
    [XmlElement]
    public uint Duration
    {
        get => _duration;
        set
        {
            if (UsingDuration)
            {
                if (Set(ref _duration, value))
                {
                    // update NumberOfSamples property
                    if (_realtime) RaiseSamplesNumberChanged();
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the acquisition time 'dX' in ms.
    /// </summary>
    /// <value> The interval between the current sample and the last.</value>
    [XmlElement]
    public ushort Interval
    {
        get => _interval;
        set
        {
            if (Set(ref _interval, value))
            {
                if (_realtime)
                {
                    // update duration for stop option BuffersLimit, stop option Duration is updated in Realtime property

                    UpdateAutoDuration();

                    // update NumberOfSamples property
                    RaiseSamplesNumberChanged();
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the oscilloscope is realtime.
    /// </summary>
    /// <value> <b>true</b> if realtime; otherwise, <b>false</b>.</value>
    [XmlElement]
    public bool Realtime
    {
        get => _realtime;
        set
        {
            if (Set(ref _realtime, value))
            {
                // update the stop option according to the new realtime property
                SelectCompatibleStopOption();

                // disable channels that belong to another systems if
                // the new selected realtime remove the using of any other system
                if (value)
                {
                    IZenneTraSystem systemOwner = SystemOwner;
                    if (systemOwner != null)
                    {
                        if (_channelDataEntries != null)
                        {
                            var systemId = systemOwner.ID;

                            foreach (OscilloscopeChannelDataEntry channel in _channelDataEntries)
                            {
                                Guid realSystemID = channel.RealSystemID;
                                if (realSystemID != systemId && realSystemID != Guid.Empty) channel.Enabled = false;
                            }
                        }
                    }
                }

                if (UsingDuration)
                {
                    if (value)
                        // auto update duration property with the adequate value
                        UpdateAutoDuration();
                    else
                    {
                        // validate the best choice for duration because the new automatic
                        // value can be not validated or set an undefined value
                        SetDefaultDuration();
                    }
                }

                // update NumberOfSamples and NumberOfBuffers properties
                RaiseSamplesNumberChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets an option which indicates how the start is triggered.
    /// </summary>
    /// <value> The start option.</value>
    [XmlElement]
    public OscilloscopeStartOption StartOption
    {
        get => _startOption;
        set
        {
            if (Set(ref _startOption, value))
            {
                // update the start trigger condition, the start trigger address or the start trigger value
                switch (value)
                {
                    case OscilloscopeStartOption.Immediate:
                        StartTriggerCondition = OscilloscopeTriggerCondition.Immediate;
                        break;

                    case OscilloscopeStartOption.StartTrigger:
                        if (_startTriggerCondition == OscilloscopeTriggerCondition.Never ||
                            _startTriggerCondition == OscilloscopeTriggerCondition.Immediate)
                        {
                            StartTriggerCondition = OscilloscopeTriggerCondition.ValueNotEquals;
                            StartTriggerValue = 0;
                        }
                        break;

                    case OscilloscopeStartOption.MotionTest:
                        StartTriggerCondition = OscilloscopeTriggerCondition.BitRaising;
                        StartTriggerAddress = OscilloscopeConstants.MotionTestActiveStepODEntry;
                        long stepStartTriggerValue = StartTriggerValue;
                        if (stepStartTriggerValue < 1 || stepStartTriggerValue > 32)
                            StartTriggerValue = 1;
                        break;
                }

                // update the stop option according to the new start option property
                SelectCompatibleStopOption();
            }
        }
    }

    /// <summary>
    /// Gets or sets an option which indicate the condition of the start trigger to apply.
    /// </summary>
    /// <value> The start trigger condition.</value>
    [XmlElement]
    public OscilloscopeTriggerCondition StartTriggerCondition
    {
        get => _startTriggerCondition;
        set
        {
            bool oldUsingStartTrigger = UsingStartTrigger;
            bool oldUsingStartTriggerBitwise = UsingStartTriggerBitwise;

            if (Set(ref _startTriggerCondition, value))
            {
                bool usingStartTrigger = UsingStartTrigger;

                // update the start trigger value to 0 or empty the start trigger address
                if (!usingStartTrigger)
                {
                    StartTriggerAddress = new ODAddress();
                    StartTriggerValue = 0;
                }

                if (usingStartTrigger != oldUsingStartTrigger)
                {
                    RaisePropertyChanged("UsingStartTrigger");
                }

                if (UsingStartTriggerBitwise != oldUsingStartTriggerBitwise)
                {
                    RaisePropertyChanged("UsingStartTriggerBitwise");
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets a value of the start trigger address.
    /// </summary>
    /// <value> The start trigger address.</value>
    [XmlElement]
    public ODAddress StartTriggerAddress
    {
        get => _startTriggerAddress;
        set => Set(ref _startTriggerAddress, value);
    }

    /// <summary>
    /// Gets or sets the value of the start trigger.
    /// </summary>
    /// <value> The start trigger value.</value>
    [XmlElement]
    public long StartTriggerValue
    {
        get => _startTriggerValue;
        set => Set(ref _startTriggerValue, value);
    }

    /// <summary>
    /// Gets or sets an option which indicates how the stop is performed.
    /// </summary>
    /// <value> The stop option.</value>
    [XmlElement]
    public OscilloscopeStopOption StopOption
    {
        get => _stopOption;
        set
        {
            bool oldUsingDuration = UsingDuration;
            bool oldUsingBuffersLimit = UsingBuffersLimit;
            bool oldRepetitionAllowed = RepetitionAllowed;

            if (Set(ref _stopOption, value))
            {
                // update the stop trigger condition, the stop trigger address or the stop trigger value
                if (value != OscilloscopeStopOption.EnableStopTrigger)
                    StopTriggerCondition = OscilloscopeTriggerCondition.Never;
                else
                {
                    if (_stopTriggerCondition == OscilloscopeTriggerCondition.Never ||
                        _stopTriggerCondition == OscilloscopeTriggerCondition.Immediate)
                    {
                        StopTriggerCondition = OscilloscopeTriggerCondition.ValueNotEquals;
                        StopTriggerValue = 0;
                    }
                }

                // update the acquisition time duration in ms

                if (UsingDuration)
                {
                    // automatically adjust duration according to realtime property and stop option
                    if (_realtime) UpdateAutoDuration();
                    else SetDefaultDuration();
                }
                else
                {
                    // reset the acquisition time duration in ms
                    Set(ref _duration, 0u, "Duration");
                }

                // if change from Manual stop option to any other option
                // reset the repetitive property from LoopMode
                if (RepetitionAllowed)
                {
                    if (!_repetitive) Repetitive = true;
                }
                else if (_repetitive) Repetitive = false;

                if (UsingDuration != oldUsingDuration)
                {
                    RaisePropertyChanged("UsingDuration");
                }

                if (oldUsingBuffersLimit != UsingBuffersLimit)
                {
                    RaisePropertyChanged("UsingBuffersLimit");
                }

                if (RepetitionAllowed != oldRepetitionAllowed)
                {
                    RaisePropertyChanged("RepetitionAllowed");
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets an option which indicate the condition of the stop trigger to apply.
    /// </summary>
    /// <value> The stop trigger condition.</value>
    [XmlElement]
    public OscilloscopeTriggerCondition StopTriggerCondition
    {
        get => _stopTriggerCondition;
        set
        {
            bool oldUsingStopTrigger = UsingStopTrigger;
            bool oldUsingStopTriggerBitwise = UsingStopTriggerBitwise;

            if (Set(ref _stopTriggerCondition, value))
            {
                bool usingStopTrigger = UsingStopTrigger;

                // update the stop trigger value to 0 and empty the stop trigger address
                if (!usingStopTrigger)
                {
                    StopTriggerAddress = new ODAddress();
                    StopTriggerValue = 0;
                }

                if (usingStopTrigger != oldUsingStopTrigger)
                {
                    RaisePropertyChanged("UsingStopTrigger");
                }

                if (UsingStopTriggerBitwise != oldUsingStopTriggerBitwise)
                {
                    RaisePropertyChanged("UsingStopTriggerBitwise");
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets a value of the stop trigger address.
    /// </summary>
    /// <value> The stop trigger address.</value>
    [XmlElement]
    public ODAddress StopTriggerAddress
    {
        get => _stopTriggerAddress;
        set => Set(ref _stopTriggerAddress, value);
    }

    /// <summary>
    /// Gets or sets the value of the stop trigger.
    /// </summary>
    /// <value> The stop trigger value.</value>
    [XmlElement]
    public long StopTriggerValue
    {
        get => _stopTriggerValue;
        set => Set(ref _stopTriggerValue, value);
    }

    /// <summary>
    /// Gets or sets an option what to if a new trigger occurs before the previous one is completed.
    /// </summary>
    /// <value> The overlap mode.</value>
    [XmlElement]
    public OscilloscopeOverlap Overlap
    {
        get => _overlap;
        set => Set(ref _overlap, OverlapAllowed ? value : OscilloscopeOverlap.Copy);
    }

    /// <summary>
    /// Gets readonly access to the collection of channels oscilloscope.
    /// </summary>
    /// <returns>The channels of oscilloscope.</returns>
    [XmlIgnore]
    public ReadOnlyObservableCollection<OscilloscopeChannelDataEntry> ChannelDataEntries
    {
        get
        {
            if (_channelDataEntriesReadOnly == null &&
                !_buildingStructure &&
                !Disposed)
            {
                _channelDataEntriesReadOnly = new ReadOnlyObservableCollection<OscilloscopeChannelDataEntry>(GetChannelDataEntries());
            }
            return _channelDataEntriesReadOnly;
        }
    }

    /// <summary>
    /// Gets a value indicating whether oscilloscope is using duration.
    /// </summary>
    /// <value> <b>true</b> if using duration; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingDuration => _stopOption == OscilloscopeStopOption.Duration || _stopOption == OscilloscopeStopOption.BuffersLimit;

    /// <summary>
    /// Gets a value indicating whether oscilloscope is using buffers limit.
    /// </summary>
    /// <value> <b>true</b> if using buffers limit; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingBuffersLimit => _stopOption == OscilloscopeStopOption.BuffersLimit;

    /// <summary>
    /// Gets a value indicating whether the oscilloscope is using the start trigger.
    /// </summary>
    /// <value> <b>true</b> if the oscilloscope is using the start trigger; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingStartTrigger => _startTriggerCondition != OscilloscopeTriggerCondition.Never && _startTriggerCondition != OscilloscopeTriggerCondition.Immediate;

    /// <summary>
    /// Gets a value indicating whether the oscilloscope is using the bitwise start trigger.
    /// </summary>
    /// <value> <b>true</b> if the oscilloscope is using the bitwise start trigger; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingStartTriggerBitwise => IsBitwiseTriggerCondition(_startTriggerCondition);

    /// <summary>
    /// Gets a value indicating whether the oscilloscope is using the stop trigger.
    /// </summary>
    /// <value> <b>true</b> if the oscilloscope is using the stop trigger; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingStopTrigger => _stopTriggerCondition != OscilloscopeTriggerCondition.Never;

    /// <summary>
    /// Gets a value indicating whether the oscilloscope is using the bitwise stop trigger.
    /// </summary>
    /// <value> <b>true</b> if the if the oscilloscope is using the bitwise stop trigger; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool UsingStopTriggerBitwise => IsBitwiseTriggerCondition(_stopTriggerCondition);

    /// <summary>
    /// Gets a value indicating whether the acquisition can be triggered multiple times.
    /// </summary>
    /// <value> <b>true</b> if repetition is allowed; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool RepetitionAllowed => _stopOption != OscilloscopeStopOption.Manual;

    /// <summary>
    /// Gets a value indicating whether the overlap is allowed.
    /// </summary>
    /// <value> <b>true</b> if overlap is allowed; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool OverlapAllowed => _repetitive;

    /// <summary>
    /// Gets a value indicating whether the channels have collected data.
    /// </summary>
    /// <value> <b>true</b> if a channel have collected data; otherwise, <b>false</b>.</value>
    [XmlIgnore] public bool HaveCollectedData => _haveCollectedData;

    /// <summary>
    /// Gets all channels
    /// </summary>
    /// <value> all channels</value>
    [XmlIgnore] public IEnumerable<IOscilloscopeChannel> AllChannels => ChannelDataEntries;

    /// <summary>
    /// Gets only enabled channels
    /// </summary>
    /// <value> enabled channels</value>
    [XmlIgnore] public IEnumerable<IOscilloscopeChannel> EnabledChannels => AllChannels?.Where(c => c.Enabled);

    #endregion Properties

    #region Public methods

    /// <summary>
    /// Gets the system names and the current list value.
    /// </summary>
    public ReadOnlyObservableCollection<KeyValuePair<object, string>> GetOtherSystemNamesAndCurrent()
    {
        if (_otherSystemNamesAndCurrent == null &&
            !_buildingStructure &&
            !Disposed)
        {
            // get the system owner
            IZenneTraSystem systemOwner = SystemOwner;
            if (systemOwner != null)
            {
                // get the systems available.
                _otherSystemNamesAndCurrent = systemOwner.OtherSystemNamesAndCurrent;
            }
        }
        return _otherSystemNamesAndCurrent;
    }

    /// <summary>
    /// Clones this oscilloscope settings data entry.
    /// </summary>
    /// <param name="item">The new cloned item, null to create a new one.</param>
    /// <param name="newID">The value indicating whether the new cloned item must have a new identifier.</param>
    /// <returns>The given <paramref name="item"></paramref> with properties value set for this object.</returns>
    public override Item Clone(Item item = null, bool newID = false)
    {
        var oscilloscopeSettings = (OscilloscopeSettingsDataEntry)item ?? new OscilloscopeSettingsDataEntry();

        oscilloscopeSettings = (OscilloscopeSettingsDataEntry)base.Clone(oscilloscopeSettings, newID);

        oscilloscopeSettings._interval = _interval;
        oscilloscopeSettings._realtime = _realtime;
        oscilloscopeSettings._startOption = _startOption;
        oscilloscopeSettings._startTriggerCondition = _startTriggerCondition;
        oscilloscopeSettings._startTriggerAddress = _startTriggerAddress;
        oscilloscopeSettings._startTriggerValue = _startTriggerValue;
        oscilloscopeSettings._stopOption = _stopOption;
        oscilloscopeSettings._stopTriggerCondition = _stopTriggerCondition;
        oscilloscopeSettings._stopTriggerAddress = _stopTriggerAddress;
        oscilloscopeSettings._stopTriggerValue = _stopTriggerValue;
        oscilloscopeSettings._duration = _duration;
        oscilloscopeSettings._repetitive = _repetitive;
        oscilloscopeSettings._overlap = _overlap;
        oscilloscopeSettings.IsSelected = IsSelected;

        return oscilloscopeSettings;
    }

    /// <summary>
    /// Validates a data field.
    /// </summary>
    /// <param name="fieldName">The field name to validate.</param>
    /// <returns>The validation result; empty if validation succeeded, a detailed error otherwise.</returns>
    public string ValidateField(string fieldName)
    {
        if (fieldName == "Interval")
        {
            if (_interval < 1 || _interval > 65535) return Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_interval_;
        }
        else if (fieldName == "StartOption")
        {
            return ValidateEnumField(_startOption, Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_option_);
        }
        else if (fieldName == "StartTriggerCondition")
        {
            return UsingStartTrigger ? ValidateEnumField(_startTriggerCondition, Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_condition_) : string.Empty;
        }
        else if (fieldName == "StartTriggerAddress")
        {
            if (UsingStartTrigger)
            {
                if (_startTriggerAddress.Empty) return Resources.OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_start_trigger_;
                // get the object dictionary entry corresponding to the start trigger address
                ObjectSubEntryBase entry = GetStartTriggerAddressEntry();

                if (entry == null) return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Object_Dictionary_entry__0__not_found_, _startTriggerAddress);

                string error = OscilloscopeChannelDataEntry.ValidateSamplerODAddress(_startTriggerAddress.ToString(), entry.DataType, entry.Access);
                if (!string.IsNullOrEmpty(error)) return error;
            }
        }
        else if (fieldName == "StartTriggerValue")
        {
            if (UsingStartTrigger)
            {
                if (_startOption == OscilloscopeStartOption.MotionTest)
                {
                    string error;
                    if (_startTriggerValue < 1) error = Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid;
                    else if (_startTriggerValue > 32) error = Resources.OscilloscopeSettingsDataEntry_ValidateField_Unsupported;
                    else return string.Empty;

                    return error + Resources.OscilloscopeSettingsDataEntry_ValidateField__step_number_;
                }

                ObjectSubEntryBase entry = GetStartTriggerAddressEntry();
                if (entry == null) return ValidateField("StartTriggerAddress");
                bool startTriggerBitwise = UsingStartTriggerBitwise;
                Tuple<long, long> range = OscilloscopeChannelDataEntry.GetODAddressRange(entry.DataType, startTriggerBitwise);
                if (_startTriggerValue < range.Item1 || _startTriggerValue > range.Item2)
                {
                   if (startTriggerBitwise)
                        return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_start_trigger_bit__Please_enter_a_bit_number_between__0__and__1__, range.Item1, range.Item2);
                    return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_start_trigger__Please_enter_a_number_between__0__and__1__, range.Item1, range.Item2);
                }
            }
        }
        else if (fieldName == "StopOption")
        {
            string error = ValidateEnumField(_stopOption, Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_option_);
            if (!string.IsNullOrEmpty(error)) return error;

            if (!IsCompatibleStartStopOptions(_realtime, _startOption, _stopOption))
                return Resources.OscilloscopeSettingsDataEntry_ValidateField_Incompatible_stop_option_;
        }
        else if (fieldName == "StopTriggerCondition")
        {
            return UsingStopTrigger ? ValidateEnumField(_stopTriggerCondition, Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_condition_) : string.Empty;
        }
        else if (fieldName == "StopTriggerAddress")
        {
            if (UsingStopTrigger)
            {
                if (_stopTriggerAddress.Empty) return Resources.OscilloscopeSettingsDataEntry_ValidateField_No_OD_entry_choosen_for_the_stop_trigger_;
                // get the object dictionary entry corresponding to the stop trigger address
                ObjectSubEntryBase entry = GetStopTriggerAddressEntry();

                if (entry == null) return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Object_Dictionary_entry__0__not_found_, _stopTriggerAddress);

                string error = OscilloscopeChannelDataEntry.ValidateSamplerODAddress(_stopTriggerAddress.ToString(), entry.DataType, entry.Access);
                if (!string.IsNullOrEmpty(error)) return error;
            }
        }
        else if (fieldName == "StopTriggerValue")
        {
            if (UsingStopTrigger)
            {
                // get the object dictionary entry corresponding to the stop trigger address
                ObjectSubEntryBase entry = GetStopTriggerAddressEntry();
                if (entry == null) return ValidateField("StopTriggerAddress");
                bool stopTriggerBitwise = UsingStopTriggerBitwise;
                Tuple<long, long> range = OscilloscopeChannelDataEntry.GetODAddressRange(entry.DataType, stopTriggerBitwise);
                if (_stopTriggerValue < range.Item1 || _stopTriggerValue > range.Item2)
                {
                    if (stopTriggerBitwise)
                        return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_stop_trigger_bit__Please_enter_a_bit_number_between__0__and__1__, range.Item1, range.Item2);
                    return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_stop_trigger__Please_enter_a_number_between__0__and__1__, range.Item1, range.Item2);
                }
            }
        }
        else if (fieldName == "Duration")
        {
            if (UsingDuration)
            {
                // validate the acquisition time duration in ms
                if (_duration > 86400000 || _duration < 1) return Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_duration_;
            }
        }
        else if (fieldName == "NumberOfSamples")
        {
            if (_realtime)
            {
                uint totalSamples = NumberOfSamples;

                // validate there is no overrun when extracting the number of samples
                if (totalSamples > Point.TotalChannelsDataBuffersSize)
                    return string.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_, totalSamples, Point.TotalChannelsDataBuffersSize, HowToFixSamplesOverrunIssue);
            }
        }
        else if (fieldName == "NumberOfSampleBuffers")
        {
            if (_realtime)
            {
                uint requiredBuffersNumber = NumberOfSampleBuffers;

                // validate there is no overrun in number of buffer to transfer
                if (requiredBuffersNumber > Point.TotalNumberOfChannelDataBuffers)
                    return string.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_The_number_of_buffers_required___0___is_greater_than_the_number_available___1___,
                    requiredBuffersNumber, Point.TotalNumberOfChannelDataBuffers);
            }
        }
        else if (fieldName == "Repetitive")
        {
            if (Repetitive && !RepetitionAllowed)
                return Resources.OscilloscopeSettingsDataEntry_ValidateField_Repetitions_are_not_allowed_in_endless_mode_;
        }
        else if (fieldName == "Overlap")
        {
            return ValidateEnumField(_overlap, Resources.OscilloscopeSettingsDataEntry_ValidateField_Invalid_value_for_overlap_);
        }
        else if (fieldName == "ChannelDataEntries")
        {
            // selected channels number
            uint enabledChannelCount = 0;

            // Get all channels and validate them
            ReadOnlyObservableCollection<OscilloscopeChannelDataEntry> channels = ChannelDataEntries;

            var oscilloscopeSystem = this.SystemOwner.ID;

            var systemUsedAddressesMap = new Dictionary<IZenneTraSystem, uint>();

            foreach (OscilloscopeChannelDataEntry channel in channels)
            {
                if (!channel.Enabled) continue;

                // Validate the cuurent channel
                string channelError = channel.Validate();
                if (!String.IsNullOrEmpty(channelError)) return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField___0____1____2_, channel.RowNumber, channel.ChannelName, channelError);

                // Get the system of the channel trying to be enabled
                IZenneTraSystem channelSystem = channel.GetSystem();

                // If realtime it can just be from the same device
                if (_realtime && !oscilloscopeSystem.Equals(channelSystem.ID))
                    return Resources.OscilloscopeSettingsDataEntry_ValidateField_Real_time_oscilloscope_is_not_supported_for_systems_other_than_the_current_one_;

                // Check the number of trackable addresses for the current channel's system
                uint systemUsedAddresses = 0;

                // The counter already exists for the current system
                if (systemUsedAddressesMap.TryGetValue(channelSystem, out systemUsedAddresses))
                {
                    systemUsedAddresses += 1;

                    // Make sure that the number of used addresses doesn't exceed the trackable addresses limit
                    if (systemUsedAddresses > SamplerConfiguration.MAX_TRACKED_ADDRESSES)
                        return String.Format(Resources.OscilloscopeSettingsDataEntry_ValidateField_The_number_of_selected_channels_for_the_system___0___is_greater_than_the_number_of_maximum_trackable_addresses___1___,
                            channelSystem.Name, SamplerConfiguration.MAX_TRACKED_ADDRESSES);

                    systemUsedAddressesMap[channelSystem] = systemUsedAddresses;
                }
                else
                {
                    // This is the first channel of this system atempting to be enabled
                    if (_realtime)
                    {
                        // If realtime, just check if the device already exists and if it supports the realtime sampler
                        var systemDevice = channel.GetDevice();

                        if (systemDevice != null && systemDevice.ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                        {
                            // Realtime sampling started and not supported, the oscilloscope can't validate and must be disabled
                            if (!systemDevice.FirmwareSamplerSupported)
                                return String.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_does_not_support_real_time_oscilloscope_, channelSystem.Name);
                        }
                    }

                    // Add the new system to the map
                    systemUsedAddressesMap.Add(channelSystem, 1);
                }

                enabledChannelCount += 1;
            }

            // validate there is at least one channel selected
            if (enabledChannelCount == 0) return Resources.OscilloscopeSettingsDataEntry_ValidateField_No_channels_selected_;
        }
        return string.Empty;
    }

    /// <summary>
    /// Validates the.
    /// </summary>
    /// <returns>The validation result; empty if validation succeeded, a detailed error otherwise.</returns>
    public string Validate()
    {
        string result;

        // Get the type of this object
        Type type = GetType();

        // Get all properties marked as Serialize from this object.
        var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        foreach (PropertyInfo property in properties)
        {
            string name = property.Name;

            // get the property infos
            PropertyInfo propertyInfo = type.GetProperty(name);

            // Check with this property is serializable
            object[] attributes = propertyInfo.GetCustomAttributes(typeof(XmlElementAttribute), false);

            if (attributes.Any())
            {
                result = ValidateField(name);
                if (!string.IsNullOrEmpty(result)) return result;
            }
        }

        // add channel validation
        result = ValidateField("ChannelDataEntries");
        if (!string.IsNullOrEmpty(result)) return result;

        if (_realtime)
        {
            result = ValidateField("NumberOfSamples");
            if (!string.IsNullOrEmpty(result)) return result;

            result = ValidateField("NumberOfSampleBuffers");
        }
        return result;
    }

    /// <summary>
    /// Adds the channels to oscilloscope.
    /// </summary>
    /// <param name="objectDictionaryElements">The parent object dictionary elements containings the channel to add.</param>
    public void AddChannels(IEnumerable<IObjectDictionaryElement> objectDictionaryElements)
    {
        // add the new channels at the end
        if (_channelDataEntries == null)
        {
            // get all previous channels to create the list
            ReadOnlyObservableCollection<OscilloscopeChannelDataEntry> allChannels = ChannelDataEntries;
        }

        uint rowNumber = (uint)_channelDataEntries.Count();

        // get the list of supported oscilloscope channel colors
        List<Color> oscilloscopeColors = Helpers.OscilloscopeColorHelper.OscilloscopeColors;
        int oscilloscopeColorCount = oscilloscopeColors.Count;

        // the next index when the color needs to be assigned
        int colorIndexValue = -1;

        // get the current system id
        Guid currentSystemID = SystemOwner.ID;

        foreach (IObjectDictionaryElement element in objectDictionaryElements)
        {
            var channel = element as OscilloscopeChannelDataEntry;

            // Get the real system ID if the channel has been set using another System ID
            Guid systemID = channel != null ? channel.SystemID : currentSystemID;

            // Create the new channel
            var newChannel = new OscilloscopeChannelDataEntry(element);

            if (channel != null)
            {
                // if it's a non-system channel, keep it's color
                newChannel.Color = channel.Color;
            }
            else
            {
                // if not a non-system channel, set a color
                if (++colorIndexValue == oscilloscopeColorCount) colorIndexValue = 0;
                newChannel.Color = oscilloscopeColors[colorIndexValue];
            }

            // Set the real system if, otherwise it's the system owner, so keep system id empty
            newChannel.SystemID = systemID != currentSystemID ? systemID : Guid.Empty;

            // set the parent-child relationship
            AddTreeNode(newChannel);

            // update the oscilloscope visible index
            newChannel.RowNumber = ++rowNumber;

            // Add channel to the collection
            _channelDataEntries.Add(newChannel);
        }

        // notify for changes
        RaisePropertyChanged("EnabledChannels");
    }

    /// <summary>
    /// Removes channels of oscilloscope.
    /// </summary>
    /// <param name="oscilloscopeChannels">List of channels to remove.</param>
    public void RemoveChannels(IEnumerable<IOscilloscopeChannel> oscilloscopeChannels)
    {
        var removeChannelsCount = 0u;

        foreach (IOscilloscopeChannel channel in oscilloscopeChannels)
        {
            var oscilloscopeChannel = channel as OscilloscopeChannelDataEntry;

            // Remove node from tree
            RemoveTreeNode(oscilloscopeChannel);

            // Remove channel from list
            if (_channelDataEntries != null)
                if (_channelDataEntries.Remove(oscilloscopeChannel))
                {
                    removeChannelsCount++;

                    // remove all references to this channel
                    Guid removedChannelID = channel.ID;

                    IEnumerable<OscilloscopeChannelDataEntry> remainingChannels = _channelDataEntries.Where(c => c.BindedToChannelID == removedChannelID);

                    // remove all references to this channel
                    remainingChannels.ToList().ForEach(c => c.BindedToChannelID = Guid.Empty);
                }
        }

        // update the modified properties
        if (removeChannelsCount != 0)
        {
            // adjusting index of channels
            if (_channelDataEntries != null)
            {
                uint rowNumber = 0;

                for (int index = 0, count = _channelDataEntries.Count; index < count; index++)
                {
                    var oscilloscopeChannel = _channelDataEntries[index];
                    oscilloscopeChannel.RowNumber = ++rowNumber;
                }
            }

            // the oscilloscope has changed
            IsModified = true;

            // notify for channels list
            RaisePropertyChanged("EnabledChannels");
        }
    }

    /// <summary>
    /// Post a task to bind a channel to another to the current thread of the synchronization context.
    /// </summary>
    /// <param name="oscilloscopeChannel">the channel which can bind to another</param>
    public void PostBindChannelToAnother(IOscilloscopeChannel oscilloscopeChannel)
    {
        if (!IsBindChannelToAnotherAvailable(oscilloscopeChannel, true)) return;

        // create the task to run
        SendOrPostCallback method = o => BindChannelToAnother(oscilloscopeChannel);

        // post the task to run by the ui thread
        SynchronizationContext.Current.Post(method, null);
    }

    /// <summary>
    /// Sets the handler of the event to bind a channel with another.
    /// </summary>
    public void SetInteractiveBindChannelToAnotherHandler(IOscilloscope.InteractiveBindChannelToAnother handler)
    {
        _interactiveBindChannelToAnotherHandler = handler;
    }

    /// <summary>
    /// Sets the handler of the event when no other channels can be bound to.
    /// </summary>
    public void SetInteractiveNoOtherUnboundChannelsHandler(IOscilloscope.InteractiveNoOtherUnboundChannels handler)
    {
        _interactiveNoOtherUnboundChannelsHandler = handler;
    }

    /// <summary>
    /// Clears the data collected from the oscilloscope.
    /// </summary>
    public void ClearCollectedData()
    {
        _clearingCollectedData = true;
        try
        {
            if (_haveCollectedData)
            {
                if (_channelDataEntries != null)
                {
                    // reset set have collected data for all channel
                    _channelDataEntries.ToList().ForEach(c => c.ClearCollectedData());
                }

                // reset the flag to notify this oscilloscope have not any channel with collected data
                _haveCollectedData = false;

                RaisePropertyChanged("HaveCollectedData");
            }
        }
        finally
        {
            _clearingCollectedData = false;
        }
    }

    /// <summary>
    /// Gets the object dictionary of the system owner.
    /// </summary>
    /// <returns>The object dictionary entry if it is possible, null otherwise.</returns>
    public ObjectDictionary GetSystemOwnerObjectDictionary()
    {
        IZenneTraSystem systemOwner = SystemOwner;
        if (systemOwner != null)
        {
            ISystemDevice systemDevice = systemOwner.SystemDevice;
            if (systemDevice != null)
            {
                ObjectDictionary deviceObjectDictionary = systemDevice.DeviceDictionary;
                return deviceObjectDictionary;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the object dictionary entry corresponding to the start trigger address.
    /// </summary>
    /// <returns>The object dictionary entry if it is possible, null otherwise.</returns>
    public ObjectSubEntryBase GetStartTriggerAddressEntry()
    {
        return UsingStartTrigger && !_startTriggerAddress.Empty ? GetTriggerAddressEntry(_startTriggerAddress) : null;
    }

    /// <summary>
    /// Gets the object dictionary entry corresponding to the stop trigger address.
    /// </summary>
    /// <returns>The object dictionary entry if it is possible, null otherwise.</returns>
    public ObjectSubEntryBase GetStopTriggerAddressEntry()
    {
        return UsingStopTrigger && !_stopTriggerAddress.Empty ? GetTriggerAddressEntry(_stopTriggerAddress) : null;
    }

    /// <summary>
    /// Ensures all channels have a color among oscilloscope colors.
    /// </summary>
    public void FixupChannelsColors()
    {
        ObservableCollection<OscilloscopeChannelDataEntry> channels = GetChannelDataEntries();
        if (channels.Count < 1) return;

        // gather all channel colors
        var colors = new List<Color>();
        foreach (OscilloscopeChannelDataEntry channel in channels)
        {
            colors.Add(channel.Color);
        }

        // and ensure this list of colors is using oscilloscope colors
        Dictionary<Color, Color> colorsMap = Helpers.OscilloscopeColorHelper.MapColorsToOscilloscopeColor(colors);

        // reinit all channel colors
        foreach (OscilloscopeChannelDataEntry channel in channels)
        {
            channel.Color = colorsMap[channel.Color];
        }
    }

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// Disposes this object.
    /// </summary>
    /// <param name="disposing"></param>
    internal override bool Dispose(bool disposing)
    {
        if (Disposed)
            return false;

        if (disposing)
        {
            if (_channelDataEntries != null)
            {
                _channelDataEntries.CollectionChanged -= ChannelDataEntriesCollectionChanged;
                _channelDataEntries = null;
            }
        }

        return base.Dispose(disposing);
    }

    /// <summary>
    /// Perform operations after this object has changed its parents.
    /// </summary>
    protected override void HandleParentsChanged()
    {
        _otherSystemNamesAndCurrent = null;

        base.HandleParentsChanged();
    }

    /// <summary>
    /// Begins the building of the structure owned by this oscilloscope.
    /// </summary>
    /// <param name="items">List of new items created and added to the tree</param>
    /// <param name="relations">List of relations created and added to the tree</param>
    protected override void BeginBuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
    {
        BuildingStructure(true, items, relations);
    }

    /// <summary>
    /// Ends the building refreshing the starter method of this structure.
    /// </summary>
    protected override void EndBuildStructure()
    {
        BuildingStructure(false);
    }

    #endregion Protected methods

    #region Private methods

    /// <summary>
    /// Changes the building structure state.
    /// </summary>
    /// <param name="start">Value indicating whether the structure building starts or ends; <b>true</b> starting, <b>false</b> otherwise.</param>
    /// <param name="zenneTraProjectItems"></param>
    /// <param name="relations"></param>
    private void BuildingStructure(bool start, List<INode<Item>> zenneTraProjectItems = null, List<ParentChildRelationshipEntity> relations = null)
    {
        if (_buildingStructure == start || Disposed)
        {
            throw new InvalidOperationException();
        }

        // Determine if it was already loaded before
        bool loaded = _channelDataEntries != null;
        if (!loaded && start)
        {
            // Load was not performed, we need to check whether the oscilloscope was loaded
            // by verifying whether it has a collection of channels attached to it in the tree.
            var channelDataEntry = GetAllNodes().OfType<OscilloscopeChannelDataEntry>()
                .Where(c => c.Parent == this);
            loaded = channelDataEntry.Any();
        }

        if (loaded)
        {
            throw new InvalidOperationException(Resources.OscilloscopeSettingsDataEntry_BuildingStructure_The_structure_of_the_oscilloscope_is_now_built_);
        }

        if (start)
        {
            _buildingStructure = true;
            base.BeginBuildStructure(zenneTraProjectItems, relations);
        }
        else
        {
            // build channels
            base.EndBuildStructure();

            _buildingStructure = false;

            // force to create on demands all channels
            GetChannelDataEntries();
        }
    }

    /// <summary>
    /// Binds the channel to another.
    /// </summary>
    /// <param name="oscilloscopeChannel">the channel which can bind to another</param>
    private void BindChannelToAnother(IOscilloscopeChannel oscilloscopeChannel)
    {
        if (!IsBindChannelToAnotherAvailable(oscilloscopeChannel, false)) return;

        // call the event handler
        IOscilloscopeChannel boundChannel = _interactiveBindChannelToAnotherHandler(oscilloscopeChannel);

        // verify if a change is needed
        if (boundChannel == null) return;

        // set the binded channel to the first channel
        (oscilloscopeChannel as OscilloscopeChannelDataEntry).BindedToChannelID = boundChannel.ID;
    }

    private bool IsBindChannelToAnotherAvailable(IOscilloscopeChannel oscilloscopeChannel, bool interactive)
    {
        if (_interactiveBindChannelToAnotherHandler != null)
        {
            // get a channels collection snapshot
            IEnumerable<IOscilloscopeChannel> channels = AllChannels;

            // bind to another is possible only if two unlinked channels at least are available
            if (channels.Any(c => !c.ID.Equals(oscilloscopeChannel.ID) && c.BindedToChannelID == Guid.Empty))
                return true;

            if (interactive && _interactiveNoOtherUnboundChannelsHandler != null)
                _interactiveNoOtherUnboundChannelsHandler();
        }

        return false;
    }

    /// <summary>
    /// Optimized version to retrieve the current number of views.
    /// </summary>
    /// <returns>The number of views (greater or equal to 1); 0 if no channels are defined or enabled.</returns>
    private byte GetNumberOfViews()
    {
        byte numberOfViews = 0;

        if (_channelDataEntries != null)
        {
            foreach (OscilloscopeChannelDataEntry channel in _channelDataEntries)
            {
                byte numberOfViewsForThis = (byte)(channel.ViewIndex + (sbyte)1);
                if (numberOfViewsForThis <= numberOfViews) continue;

                numberOfViews = numberOfViewsForThis;

                // no need to loop after view 3
                if (numberOfViewsForThis == OscilloscopeSettingsDataEntry.MaximumNumberOfViews) break;
            }
        }

        return numberOfViews;
    }

    /// <summary>
    /// Updates the number of channels of view based on the current channels collection.
    /// </summary>
    private void UpdateNumberOfViews(sbyte knownMaximumChannelViewIndex = -1)
    {
        byte numberOfViews = knownMaximumChannelViewIndex >= 0 ? (byte)(knownMaximumChannelViewIndex + 1) : GetNumberOfViews();
        SetProperty(ref _numberOfViews, numberOfViews, SetPropertyFlag.RaisePropertyChanged, "NumberOfViews");
    }

    /// <summary>
    /// Gets the channels owned by this oscilloscope settings.
    /// </summary>
    /// <param name="enabledOnly">Values indicating whether the list of channels must only contain enabled channels.</param>
    /// <returns>List of oscilloscope channels.</returns>
    private IEnumerable<IOscilloscopeChannel> GetChannels(bool enabledOnly = false)
    {
        // get all channels
        IEnumerable<IOscilloscopeChannel> channels = siblings.OfType<IOscilloscopeChannel>().Where(c => c.Oscilloscope == this);

        // select only enabled channels
        if (enabledOnly) channels = channels.Where(c => c.Enabled);

        return channels;
    }

    /// <summary>
    /// Gets the number of channels owned by this oscilloscope settings.
    /// </summary>
    /// <param name="enabledOnly">Values indicating whether the list of channels must only contain enabled channels.</param>
    /// <returns>number of channels.</returns>
    private uint GetChannelsCount(bool enabledOnly = false)
    {
        IEnumerable<IOscilloscopeChannel> channels = GetChannels(enabledOnly);
        uint channelsCount = (uint)channels.Count();

        return channelsCount;
    }

    /// <summary>
    /// Gets the number of samples extracted per channel.
    /// </summary>
    /// <returns>The number of samples.</returns>
    /// <remarks>Division by 0 is treated.</remarks>
    private uint GetNumberOfSamplesPerChannel()
    {
        if (_realtime && _interval != 0 && _duration != 0)
        {
            uint count = (1 + (_duration / _interval));
            return count;
        }
        return 0;
    }

    /// <summary>
    /// Gets all channel data entries contained by this oscilloscope settings.
    /// </summary>
    /// <returns>The collection of channel data entries.</returns>
    private ObservableCollection<OscilloscopeChannelDataEntry> GetChannelDataEntries()
    {
        if (_channelDataEntries == null &&
            !_buildingStructure &&
            !Disposed)
        {
            var listChanged = false;
            sbyte maximumViewIndex = -1;

            // Create new collection and fill with actual channels from the _siblings list
            _channelDataEntries = new ObservableCollection<OscilloscopeChannelDataEntry>();

            List<OscilloscopeChannelDataEntry> allActualChannels = GetChannels().Cast<OscilloscopeChannelDataEntry>().ToList();

            // row number of each channel
            uint rowNumber = 0;

            _channelDataEntries.CollectionChanged += ChannelDataEntriesCollectionChanged;

            foreach (OscilloscopeChannelDataEntry channel in allActualChannels)
            {
                channel.RowNumber = ++rowNumber;
                _channelDataEntries.Add(channel);

                if (!channel.Enabled) continue;

                // When at least one channel is enabled, the collection channged event rasied
                listChanged = true;
                maximumViewIndex = Math.Max(maximumViewIndex, channel.ViewIndex);
            }

            // Determine actual number of views
            UpdateNumberOfViews(maximumViewIndex);

            allActualChannels.ForEach(c => c.PropertyChanged += ChannelDataEntryPropertyChanged);
            _channelDataEntries.CollectionChanged += ChannelDataEntriesCollectionChanged;

            if (listChanged)
            {
                RaisePropertyChanged("EnabledChannels");
            }
        }
        return _channelDataEntries;
    }

    #region Event handlers

    private void ChannelDataEntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var clearCollectedData = false;
        var listChanged = false;
        var maximumViewIndex = (sbyte)(_numberOfViews - 1);

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                IList newItems = e.NewItems;
                foreach (object newItem in newItems)
                {
                    var channel = newItem as IOscilloscopeChannel;
                    channel.PropertyChanged += ChannelDataEntryPropertyChanged;

                    // check if there it new enables channels
                    if (channel.Enabled)
                    {
                        listChanged = true;
                        maximumViewIndex = Math.Max(maximumViewIndex, channel.ViewIndex);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                IList oldItems = e.OldItems;
                foreach (object oldItem in oldItems)
                {
                    var channel = oldItem as IOscilloscopeChannel;
                    clearCollectedData = channel.HaveCollectedData;
                    channel.PropertyChanged -= ChannelDataEntryPropertyChanged;

                    // check if there are old enabled channels
                    if (!listChanged && channel.Enabled) listChanged = true;

                }
                maximumViewIndex = -2;
                break;
        }

        if (listChanged)
        {
            RaisePropertyChanged("EnabledChannels");
            if (_realtime)
            {
                UpdateAutoDuration(); // duration based on Interval, and number of channels
                RaiseSamplesNumberChanged();
            }
        }

        // check for number of views
        if (maximumViewIndex != (_numberOfViews - 1))
        {
            UpdateNumberOfViews(maximumViewIndex);
        }

        if (clearCollectedData)
        {
            UpdateHaveCollectedData();
        }
    }

    private void ChannelDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        string pName = e.PropertyName;

        if(pName == "Enabled")
        {
            // Channel enabled changed
            RaisePropertyChanged("EnabledChannels");

            if (_realtime)
            {
                // update automatically the duration if we are stopping using default duration and interval
                UpdateAutoDuration();

                // update NumberOfSamples property
                RaiseSamplesNumberChanged();
            }

            UpdateNumberOfViews();
        }
        else if(pName == "ViewIndex")
        {

            sbyte maximumViewIndex = (sender as IOscilloscopeChannel).ViewIndex;
            sbyte knownMaximumViewIndex = ((byte)(maximumViewIndex + 1) > _numberOfViews) ? maximumViewIndex : (sbyte)-1;
            UpdateNumberOfViews(knownMaximumViewIndex);
        }
        else if (pName == "HaveCollectedData")
            {
                // called when the OscilloscopeChannelData.HaveCollectedData property changed
                if (_clearingCollectedData) return;

                var channel = sender as IOscilloscopeChannel;
                bool channelHaveCollectedData = channel.HaveCollectedData;
                if (channelHaveCollectedData == _haveCollectedData)
                {
                    // no changement for the oscilloscope because the current channel does not change anything
                    return;
                }

                if (channelHaveCollectedData && !_haveCollectedData)
                {
                    // the oscilloscope has now one channel collected
                    _haveCollectedData = true;

                    // notify this oscilloscope have change the HaveCollectedData property
                    RaisePropertyChanged("HaveCollectedData");
                    return;
                }

                // check if now no more channel has collected data
                UpdateHaveCollectedData();
            }
        }

    private void OnOscilloscopeServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveOscilloscope")
        {
            if (!Active)
            {
                // notify this oscilloscope have become inactive
                // because this is not the Active oscilloscope
                _oscilloscopeService.PropertyChanged -= OnOscilloscopeServicePropertyChanged;
                RaisePropertyChanged("Active");
            }
        }
    }

    #endregion Event handlers

    /// <summary>
    /// Updates the property HasCollectedData according to the channels hard state.
    /// </summary>
    private void UpdateHaveCollectedData()
    {
        // find a channel having collected data
        OscilloscopeChannelDataEntry channel = _channelDataEntries?.FirstOrDefault(c => c.HaveCollectedData);

        bool haveCollectedData = (channel != null);

        // update the field and notify this oscilloscope have change the HaveCollectedData property
        SetPropertyFlag setPropertyFlag = _clearingCollectedData ? SetPropertyFlag.DontRaisePropertyChanged : SetPropertyFlag.RaisePropertyChanged;

        SetProperty(ref _haveCollectedData, haveCollectedData, setPropertyFlag, "HaveCollectedData");
    }

    /// <summary>
    /// Get the object dictionary entry corresponding to the trigger address.
    /// </summary>
    /// <param name="triggerAddress">the trigger address.</param>
    /// <returns>The object dictionary entry if it is possible, null otherwise.</returns>
    private ObjectSubEntryBase GetTriggerAddressEntry(ODAddress triggerAddress)
    {
        if (!triggerAddress.Empty)
        {
            ObjectDictionary sourceDictionary = GetSystemOwnerObjectDictionary();
            if (sourceDictionary != null)
            {
                ushort index = triggerAddress.Index;
                byte subIndex = triggerAddress.SubIndex;

                if (sourceDictionary.IsObjectExist(index, subIndex))
                {
                    ObjectSubEntryBase entry = sourceDictionary.GetObject(index, subIndex);
                    return entry;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Selects the compatible stop option according to the current start option and the realtime state.
    /// </summary>
    private void SelectCompatibleStopOption()
    {
        if (!IsCompatibleStartStopOptions(_realtime, _startOption, _stopOption))
        {
            // update the stop option
            bool usingBuffersLimit = UsingBuffersLimit;
            bool usingDuration = UsingDuration;

            OscilloscopeStopOption newStopOption = _realtime ? OscilloscopeStopOption.BuffersLimit : OscilloscopeStopOption.Duration;

            StopOption = newStopOption;

            if (UsingDuration != usingDuration)
            {
                RaisePropertyChanged("UsingDuration");
            }

            if (usingBuffersLimit != UsingBuffersLimit)
            {
                RaisePropertyChanged("UsingBuffersLimit");
            }

            // update the repetitive state
            if (_repetitive && !RepetitionAllowed) Repetitive = false;
        }
    }

    /// <summary>
    /// Sets the acquisition time duration in ms with default value.
    /// </summary>
    private void SetDefaultDuration()
    {
        // duration must be defined, give it the default value
        if (_stopOption == OscilloscopeStopOption.Duration && _duration == 0)
        {
            Duration = 60000; // ms
        }
    }

    /// <summary>
    /// To acquisition time duration in ms without upper limit as the default for stop option BuffersLimit.
    /// </summary>
    /// <remarks>Normally base upon interval, duration is calculated according to the maximum allow buffer size.</remarks>
    private void UpdateAutoDuration()
    {
        if (_realtime && _stopOption == OscilloscopeStopOption.BuffersLimit && _channelDataEntriesReadOnly != null)
        {
            uint duration = 0; // ms

            if (_interval != 0)
            {
                // get the current system
                IZenneTraSystem systemOwner = SystemOwner;
                if (systemOwner != null)
                {
                    // get the number of enabled channels
                    var enableChannels = EnabledChannels.ToList();
                    uint count = (uint)enableChannels.Count;

                    // validate we have at least one channel and not more than the maximum of tracking addresses
                    if (count > 0 && count <= SamplerConfiguration.MAX_TRACKED_ADDRESSES)
                    {
                        // validate channels of the current system
                        bool systemChannelsValidated = true;
                        foreach (IOscilloscopeChannel enabledChannel in enableChannels)
                        {
                            if (enabledChannel.ChannelSystem != systemOwner ||
                                !String.IsNullOrEmpty(enabledChannel.Validate()))
                            {
                                systemChannelsValidated = false;
                                break;
                            }
                        }

                        if (systemChannelsValidated)
                        {
                            //
                            // validation of channels of the current device succeeded so
                            // determine the number of buffer will be required for one channel to get
                            // a number of channels too upper that we can allocated it without an
                            // alocation suffle process and lower than the maximum buffers per channel
                            //
                            uint numberOfChannelsMaximumBuffers = count <= Point.TotalNumberOfChannelDataBuffers / 2 ? Point.TotalChannelsDataBuffersSize / count : Point.SingleChannelDataBufferSize;

                            //
                            // determine the maximum number of samples allow for the oscilloscope
                            //
                            uint maximumNumberOfMeasures = (numberOfChannelsMaximumBuffers - 1);

                            //
                            // determine the maximum duration allow for one channel
                            //
                            duration = maximumNumberOfMeasures * _interval;
                        }
                    }
                }
            }

            // update duration with calculated one
            Duration = duration;
        }
    }

    /// <summary>
    /// Refreshes the number of samples and buffers properties.
    /// </summary>
    private void RaiseSamplesNumberChanged()
    {
        RaisePropertyChanged("NumberOfSamples");
        RaisePropertyChanged("NumberOfSampleBuffers");
    }

    /// <summary>
    /// Validates whether the given enum typed property has a valid value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fieldValue"></param>
    /// <param name="validationError"></param>
    /// <returns></returns>
    private string ValidateEnumField<T>(T fieldValue, string validationError) where T : System.Enum
    {
        IEnumerable<KeyValuePair<object, string>> optionsList = EnumHelper.AllValuesAndDescriptions(fieldValue.GetType());
        try
        {
            optionsList.First(od => od.Key.Equals(fieldValue));
        }
        catch
        {
            return validationError;
        }

        return string.Empty;
    }

    #endregion Private methods
}
