/*
 * Extends a typed data entry with an object-dictionary address (Index and SubIndex) and a second
 * value, LastReadValue, kept beside the editable Value. LastReadValue is filled through
 * SetLastReadValueFromInt or SetLastReadValueFromString. GetParameter and LastReadToValue copy it
 * into Value, and that copy is what marks the entry modified. LastReadValue is neither serialized
 * nor cloned, and it is reset to default when HardwareConnectivityChanged reports true.
 * DataEntryToOdCheck takes Access from the matching object of a given ObjectDictionary.
 */
using DeviceObjectDictionary;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using System;
using System.Text;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries {
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read these derived types where this type is
    /// declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ObjectDictionaryBitDataEntry))]
    [XmlInclude(typeof(ObjectDictionaryListDataEntry))]
    [XmlInclude(typeof(ObjectDictionaryColorRangeDataEntry))]
    [XmlInclude(typeof(OscilloscopeChannelDataEntry))]
    public class ObjectDictionaryDataEntry<T> : DataEntry<T>, IObjectDictionaryElement {
        private ushort index;

        private byte subIndex;

        private bool isSafeValue;

        /// <summary>
        /// Not serialized, so after loading it holds default(T) until set again.
        /// </summary>
        [XmlIgnore] private T lastReadValue;

        [XmlElement] public bool IsSafeValue {
            get => isSafeValue;
            set {
                // Raises PropertyChanged on every assignment, even an unchanged one, and does not
                // mark the entry modified.
                isSafeValue = value;
                RaisePropertyChanged(nameof(IsSafeValue));
            }
        }

        [XmlElement]
        public ushort Index {
            get => index;
            set => Set(ref index, value, nameof(Index));
        }

        [XmlElement]
        public byte SubIndex {
            get => subIndex;
            set => Set(ref subIndex, value, nameof(SubIndex));
        }

        [XmlIgnore]
        public string ParentDataEntryName { get; set; }

        [XmlIgnore]
        public T LastReadValue {
            get => lastReadValue;
            set {
                // LastReadValueAsString is refreshed only when SetProperty returns true; this
                // setter does not touch IsModified.
                if (SetProperty(ref lastReadValue, value, SetPropertyFlag.RaisePropertyChanged, nameof(LastReadValue))) {
                    RaisePropertyChanged(nameof(LastReadValueAsString));
                }
            }
        }

        /// <summary>
        /// Reads the field directly and gives an empty string for null.
        /// </summary>
        [XmlIgnore] public string LastReadValueAsString => lastReadValue?.ToString() ?? string.Empty;

        [XmlElement] public T TemplateValue { get; set; }

        /// <summary>
        /// Index formatted with the String_Format_X resource, zero-padded to 4 characters and
        /// wrapped by the prepadded_hex_string resource format; SubindexAsHex pads to 2.
        /// </summary>
        [XmlIgnore]
        public string IndexAsHex => string.Format(
            Resources.prepadded_hex_string__0x_0_,
            Index.ToString(Resources.String_Format_X).PadLeft(4, '0'));

        [XmlIgnore]
        public string SubindexAsHex => string.Format(
            Resources.prepadded_hex_string__0x_0_,
            SubIndex.ToString(Resources.String_Format_X).PadLeft(2, '0'));

        /// <summary>
        ///     Sets last read value from an integer by converting the input integer
        /// </summary>
        /// <param name="value">The integer</param>
        public void SetLastReadValueFromInt(int value) {
            try {
                // Picks the branch from the runtime type of Value, not of LastReadValue. A null
                // Value therefore throws, and like every other failure here that is swallowed and
                // leaves LastReadValue unchanged.
                switch (Type.GetTypeCode(Value.GetType())) {
                    case TypeCode.Byte:
                        (this as ObjectDictionaryDataEntry<byte>).LastReadValue = (byte)value;
                        break;
                    case TypeCode.UInt16:
                        (this as ObjectDictionaryDataEntry<ushort>).LastReadValue = (ushort)value;
                        break;
                    case TypeCode.UInt32:
                        (this as ObjectDictionaryDataEntry<uint>).LastReadValue = (uint)value;
                        break;
                    case TypeCode.SByte:
                        (this as ObjectDictionaryDataEntry<sbyte>).LastReadValue = (sbyte)value;
                        break;
                    case TypeCode.Int16:
                        (this as ObjectDictionaryDataEntry<short>).LastReadValue = (short)value;
                        break;
                    case TypeCode.Int32:
                        (this as ObjectDictionaryDataEntry<int>).LastReadValue = value;
                        break;
                    case TypeCode.String:
                        (this as ObjectDictionaryDataEntry<string>).LastReadValue = value.ToString();
                        break;
                    case TypeCode.Single:
                        (this as ObjectDictionaryDataEntry<float>).LastReadValue =
                            BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                        break;
                    default:
                        throw new ArgumentException(
                            string.Format(
                                Properties.Resources.DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_,
                                Value.GetType()));
                }
            } catch {
                // ignored
            }
        }

        public void SetLastReadValueFromString(string value) {
            // A read text that does not convert to the entry type leaves the last read value.
            if (TryConvertValueFromString(value, out T converted)) {
                LastReadValue = converted;
            }
        }

        public virtual void GetParameter() {
            // Copies through the Value setter, so the entry becomes modified and raises
            // PropertyChanged only if the read value differs; LastReadToValue does the same but
            // cannot be overridden.
            Value = LastReadValue;
        }

        public override Item Clone(Item item = null, bool newID = true) {
            // A passed item must be an ObjectDictionaryDataEntry<T>; subclasses pass their own
            // instance so the whole base Clone chain fills one object.
            ObjectDictionaryDataEntry<T> newDataEntry = (ObjectDictionaryDataEntry<T>)item ?? new ObjectDictionaryDataEntry<T>();
            newDataEntry = (ObjectDictionaryDataEntry<T>)base.Clone(newDataEntry, newID);
            newDataEntry.IsSafeValue = IsSafeValue;
            newDataEntry.Index = Index;
            newDataEntry.SubIndex = SubIndex;
            newDataEntry.ValueType = ValueType;
            newDataEntry.ParentDataEntryName = ParentDataEntryName;
            // LastReadValue is not copied.
            newDataEntry.TemplateValue = TemplateValue;

            return newDataEntry;
        }

        /// <summary>
        /// Gets the corresponding IObjectDictionaryElement to which the current object can be cast to;
        /// </summary>
        /// <returns>The corresponding IObjectDictionaryElement</returns>
        public virtual IObjectDictionaryElement ToObjectDictionaryDataEntry() => this;

        public override string ToString() => string.Format(Resources.ObjectDictionaryDataEntry_ToString_, IndexAsHex, SubindexAsHex, Value);

        /// <summary>
        /// Replace the value of the object dictionary with the last read value from the device
        /// </summary>
        public void LastReadToValue()
        {
            Value = LastReadValue;
        }

        public int GetLastReadValueAsInt()
        {

            try
            {
                // Unlike GetValueAsInt, a float goes through Convert and is rounded to the nearest
                // integer with ties to even, so 2.5f gives 2; null and out-of-range values give 0
                // through the catch.
                return ToInt(LastReadValue);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// An unsigned value above the signed range keeps its bits, as GetValueAsInt does.
        /// </summary>
        private static int ToInt(T value) =>
            value is uint unsigned ? unchecked((int)unsigned) : (int)Convert.ChangeType(value, typeof(int));

        public int GetTemplateValueAsInt() {

            try {
                return ToInt(TemplateValue);
            } catch {
                return 0;
            }
        }

        public string GetValueAsString()
        {
            try
            {
                // A null Value throws NullReferenceException here and gives an empty string.
                return Value.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public void DataEntryToOdCheck(ObjectDictionary objectDictionary) {

            ObjectAccess parentaccess = 0;
            //Check if the object exists in parent view
            if (objectDictionary.IsObjectExist(Index, SubIndex)) {
                var parentObject = objectDictionary.GetObject(Index, SubIndex);

                //Get the access value of the parent view
                parentaccess = parentObject.Access;
            }

            //Update the current object's values, when it doesnt exist, this value will be 0 or None
            Access = parentaccess;
        }

        protected override void HardwareConnectivityChanged(bool connectivity) {
            base.HardwareConnectivityChanged(connectivity);

            // Only connectivity true clears the read value. The field is written directly, so
            // SetProperty and IsModified are not involved, and both notifications are raised by
            // hand.
            if (connectivity) {
                lastReadValue = default(T);
                RaisePropertyChanged(nameof(LastReadValue));
                RaisePropertyChanged(nameof(LastReadValueAsString));
            }
        }

    }
}
