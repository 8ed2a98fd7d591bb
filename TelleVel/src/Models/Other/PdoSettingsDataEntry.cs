using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// One receive or transmit PDO of a PDO mapping: whether it is used, its COB-ID, transmission
    /// type, inhibit time and event timer (transmit only), sync start value and the mapped objects.
    /// </summary>
    [Serializable]
    public class PdoSettingsDataEntry : DataEntryBase
    {
        /// <summary>
        /// A PDO carries at most eight objects in its eight data bytes.
        /// </summary>
        public const int MaxMappedObjects = 8;

        public const int MaxMappedBits = 64;

        private bool isActive;

        private PdoCobID cobID;

        private byte transmissionType;

        private ushort inhibitTime;

        private ushort eventTimer;

        private byte syncStartValue;

        [XmlElement]
        public bool IsRx { get; set; }

        /// <summary>
        /// The PDO is in use while bit 31 (not valid) of its COB-ID word is clear, so a read word
        /// shows the state and the word written is the one the page shows.
        /// </summary>
        [XmlElement]
        public bool IsActive
        {
            get => CobID == null ? isActive : (CobID.Value & 0x80000000) == 0;
            set
            {
                isActive = value;
                if (CobID != null)
                {
                    CobID.Value = value ? CobID.Value & 0x7FFFFFFF : CobID.Value | 0x80000000;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A COB-ID set after IsActive (as in a loaded project) takes the state.
        /// </summary>
        [XmlElement]
        public PdoCobID CobID
        {
            get => cobID;
            set
            {
                cobID = value;
                IsActive = isActive;
            }
        }

        [XmlElement]
        public byte TransmissionType
        {
            get => transmissionType;
            set => SetProperty(ref transmissionType, value);
        }

        /// <summary>
        /// Minimum time between two transmissions, in units of 100 µs.
        /// </summary>
        [XmlElement]
        public ushort InhibitTime
        {
            get => inhibitTime;
            set => SetProperty(ref inhibitTime, value);
        }

        /// <summary>
        /// Time in ms after which the PDO is sent even without a change.
        /// </summary>
        [XmlElement]
        public ushort EventTimer
        {
            get => eventTimer;
            set => SetProperty(ref eventTimer, value);
        }

        [XmlElement]
        public byte SyncStartValue
        {
            get => syncStartValue;
            set => SetProperty(ref syncStartValue, value);
        }

        [XmlArray]
        public ObservableCollection<CanAddress> MappedObjects { get; set; } = new ObservableCollection<CanAddress>();

        [XmlIgnore]
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Holds the input error of the inhibit time text.
        /// </summary>
        [XmlIgnore]
        public Item InhibitTimeErrorsWarnings { get; } = new InputErrorReporter();

        [XmlIgnore]
        public Item EventTimerErrorsWarnings { get; } = new InputErrorReporter();

        /// <summary>
        /// The inhibit time as text. A text that is no number from 0 to 65535 is kept out and marked
        /// as an input error.
        /// </summary>
        [XmlIgnore]
        public string InhibitTimeAsString
        {
            get => InhibitTime.ToString(CultureInfo.InvariantCulture);
            set
            {
                if (TryParse(value, InhibitTimeErrorsWarnings, out ushort parsed))
                {
                    InhibitTime = parsed;
                    IsModified = true;
                }
            }
        }

        [XmlIgnore]
        public string EventTimerAsString
        {
            get => EventTimer.ToString(CultureInfo.InvariantCulture);
            set
            {
                if (TryParse(value, EventTimerErrorsWarnings, out ushort parsed))
                {
                    EventTimer = parsed;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Checks the settings the device would refuse and marks each fault as an error of this entry.
        /// Types 241 to 251 are reserved in CANopen.
        /// </summary>
        public bool Validate()
        {
            bool cobIdValid = CobID == null || CobID.Validate(IsActive);
            Mark(ZenneTraErrorType.PdoInvalidTransmissionType, TransmissionType > 240 && TransmissionType < 252);
            Mark(ZenneTraErrorType.PdoMappedObjectCountExceedsMaximum, MappedObjects.Count > MaxMappedObjects);
            Mark(ZenneTraErrorType.PdoMappedObjectsSizeExceedsMaximum, MappedObjects.Sum(o => o.ObjectLength) > MaxMappedBits);
            Mark(ZenneTraErrorType.PdoMappedObjectCountZero, IsActive && MappedObjects.Count == 0);
            return cobIdValid && !HasLocalErrors && !InhibitTimeErrorsWarnings.HasLocalErrors && !EventTimerErrorsWarnings.HasLocalErrors;
        }

        public override int GetValueAsInt() => CobID != null ? (int)CobID.Value : 0;

        public override void SetValueFromInt(int value)
        {
            CobID.Value = (uint)value;
        }

        public override void SetValueFromString(string value)
        {
            CobID.Value = uint.Parse(value, CultureInfo.InvariantCulture);
        }

        public override Item Clone(Item item = null, bool newID = true)
        {
            var clone = (PdoSettingsDataEntry)base.Clone(item ?? new PdoSettingsDataEntry(), newID);
            clone.IsRx = IsRx;
            clone.IsActive = IsActive;
            clone.CobID = (PdoCobID)CobID?.Clone(null, newID);
            clone.TransmissionType = TransmissionType;
            clone.InhibitTime = InhibitTime;
            clone.EventTimer = EventTimer;
            clone.SyncStartValue = SyncStartValue;
            clone.MappedObjects = new ObservableCollection<CanAddress>(MappedObjects.Select(o => new CanAddress(o.ToPdoMappingParameter()) { Description = o.Description }));
            return clone;
        }

        private void Mark(ZenneTraErrorType error, bool isSet)
        {
            if (isSet)
            {
                SetError(error);
            }
            else
            {
                ClearError(error);
            }
        }

        /// <summary>
        /// Carries the errors of one text field.
        /// </summary>
        private class InputErrorReporter : Item
        {
        }

        private static bool TryParse(string text, Item reporter, out ushort value)
        {
            if (ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                reporter.ClearError(ZenneTraErrorType.InputValueError);
                return true;
            }
            reporter.SetError(ZenneTraErrorType.InputValueError);
            return false;
        }
    }
}
