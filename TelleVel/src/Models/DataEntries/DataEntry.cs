/*
 * Stores one typed value with change tracking and converts it to and from int and string forms in
 * several display formats. Every method here that changes the value goes through the Value setter,
 * so only a write that actually changes the value marks the entry modified and raises
 * PropertyChanged. The int and string converters pick a branch from the runtime type of Value or
 * from typeof(T), then cast this to the matching closed DataEntry type. As a result they serve
 * only the listed primitive types, string and byte[]. Float values are exchanged as their 32-bit
 * pattern, so GetValueAsInt, SetValueFromInt and the REAL32 formats reinterpret bytes instead of
 * rounding.
 */
using DeviceObjectDictionary;
using TelleVel.Models.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using lanbenia.techbase.numeric;

namespace TelleVel.Models.DataEntries {
    [Serializable]
    public class DataEntry<T> : DataEntryBase {
        /// <summary>
        /// Backing field written only by the Value setter; XmlIgnore keeps the serializer on the
        /// public Value property.
        /// </summary>
        [XmlIgnore] private T value;

        [XmlElement]
        public T Value {
            get => value;
            set {
                var comp = Comparer<T>.Default;
                // Comparer<T>.Default is used only when the incoming value implements IComparable.
                // Otherwise, as with a byte[] or a null, the write always counts as a change, so
                // assigning the same array again still marks the entry modified.
                var changed = value is IComparable
                    ? comp.Compare(this.value, value) != 0
                    : true;
                // Unchanged writes are dropped, so neither IsModified nor PropertyChanged fires
                // for them.
                if (changed) {
                    this.value = value;
                    IsModified = true;
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }

        [XmlIgnore]
        public virtual string ValueAsString
        {
            // A null value gives null here, unlike GetValueAsString(ODFormatEnum), which gives an
            // empty string for null OS, VS and DOMAIN values.
            get { return Value?.ToString(); }
            set
            {
                // Text that does not convert to the entry type leaves the current value.
                if (TryConvertValueFromString(value, out T converted)) {
                    Value = converted;
                }
            }
        }

        public override Item Clone(Item item = null, bool newID = true) {
            // A passed item must be a DataEntry<T> or the cast throws InvalidCastException; a null
            // item creates a fresh instance.
            DataEntry<T> newDataEntry = (DataEntry<T>)item ?? new DataEntry<T>();
            newDataEntry = (DataEntry<T>)base.Clone(newDataEntry, newID);
            // Value is copied through its setter after the base fields, so the clone becomes
            // modified when the value differs from what it held; a byte[] value is shared by
            // reference, not duplicated.
            newDataEntry.Value = Value;

            return newDataEntry;
        }

        /// <summary>
        ///     Sets the value of the DataEntry from a given integer.
        /// </summary>
        /// <param name="value">The integer with value.</param>
        public override void SetValueFromInt(int value) {
            // Branches on the runtime type of Value, so Value must be non-null; a null string
            // value makes GetType throw NullReferenceException. Each cast of this succeeds because
            // the matching closed type equals DataEntry<T>.
            switch (Type.GetTypeCode(Value.GetType())) {
                case TypeCode.Byte:
                    (this as DataEntry<byte>).Value = (byte)value;
                    break;
                case TypeCode.UInt16:
                    (this as DataEntry<ushort>).Value = (ushort)value;
                    break;
                case TypeCode.UInt32:
                    (this as DataEntry<uint>).Value = (uint)value;
                    break;
                case TypeCode.SByte:
                    (this as DataEntry<sbyte>).Value = (sbyte)value;
                    break;
                case TypeCode.Int16:
                    (this as DataEntry<short>).Value = (short)value;
                    break;
                case TypeCode.Int32:
                    (this as DataEntry<int>).Value = value;
                    break;
                case TypeCode.Single:
                    (this as DataEntry<float>).Value = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                    break;
                case TypeCode.String:
                    (this as DataEntry<string>).Value = value.ToString();
                    break;
                // Any other type, byte[] included, is rejected here.
                default:
                    throw new ArgumentException(
                        string.Format(
                            Properties.Resources.DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_,
                            Value.GetType()));
            }
        }

        /// <summary>
        ///     Sets the value of the DataEntry from a given string.
        /// </summary>
        /// <param name="value">The string with value.</param>
        public override void SetValueFromString(string value) {
            Value = ConvertValueFromString(value);
        }

        /// <summary>
        /// Gets the value of the DataEntry as a string.
        /// </summary>
        /// <param name="dataFormat">The dataFormat of the string.</param>
        /// <returns>The value as string.</returns>
        public string GetValueAsString(ODFormatEnum dataFormat) {
            // OS and VS entries are shown as their own text whatever the format; a null value
            // gives an empty string.
            if (ValueType == ObjectEntryDataType.OS || ValueType == ObjectEntryDataType.VS) {
                return Value != null ? Value.ToString() : string.Empty;
            }

            if (ValueType == ObjectEntryDataType.DOMAIN) {
                if (Value != null) {
                    try {
                        // DOMAIN values are read as byte[]; if T is another type the as-cast
                        // yields null, the access throws, and the catch returns an empty string.
                        switch (dataFormat) {
                            case ODFormatEnum.HEX:
                            case ODFormatEnum.Hex_Multi_Ascii:
                            case ODFormatEnum.HEX4:
                                return BinaryConvertor.ByteArrayToHexString(
                                    (this as DataEntry<byte[]>).Value);
                            default:
                                return Encoding.ASCII.GetString(
                                    (this as DataEntry<byte[]>).Value);
                        }
                    } catch {
                        return string.Empty;
                    }
                }

                return string.Empty;
            }

            // REAL32 formats treat the int form of the value as a float bit pattern, e.g.
            // 0x3FC00000 gives 1.5f, formatted with the matching resource format under de-DE,
            // which writes a comma as decimal separator.
            if (dataFormat == ODFormatEnum.REAL32 || dataFormat == ODFormatEnum.REAL32Exp) {
                try {
                    int intVal = GetValueAsInt();
                    // A zero, which GetValueAsInt also returns for null or unsupported values, is
                    // printed as a plain 0 without formatting.
                    if (intVal != 0) {
                        var germanCulture = CultureInfo.CreateSpecificCulture("de-DE");
                        byte[] bytes = BitConverter.GetBytes(intVal);
                        var val = BitConverter.ToSingle(bytes, 0);
                        var format = dataFormat == ODFormatEnum.REAL32
                            ? Properties.Resources.DataEntry_GetValueAsString_G9
                            : Properties.Resources.DataEntry_GetValueAsString__0__________E_00;
                        return val.ToString(format, germanCulture);
                    } else {
                        return "0";
                    }
                } catch {
                    // ignored
                }
            } else {
                // GetValueAsInt never throws, so null or unsupported values print as 0 in these
                // formats, and a float entry prints its bit pattern: 1.0f in DEC gives 1065353216.
                try {
                    int numericVal;
                    numericVal = GetValueAsInt();
                    switch (dataFormat) {
                        case ODFormatEnum.DEC:
                            return numericVal.ToString();
                        case ODFormatEnum.DEC2:
                            // DEC2 and DEC4 only pad: 7 gives 07 and 0007, while 12345 stays
                            // 12345.
                            return numericVal.ToString().PadLeft(2, '0');
                        case ODFormatEnum.DEC4:
                            return numericVal.ToString().PadLeft(4, '0');
                        // The full 32-bit int is formatted with the String_Format_X resource,
                        // zero-padded to 8 characters and wrapped by the prepadded_hex_string
                        // resource format.
                        case ODFormatEnum.HEX:
                            return string.Format(Properties.Resources.prepadded_hex_string__0x_0_,
                                numericVal.ToString(Properties.Resources.String_Format_X).PadLeft(8, '0'));
                        case ODFormatEnum.Hex_Multi_Ascii:
                            // Keeps only the low byte, e.g. 0x1234 leaves 0x34, padded to 2
                            // characters.
                            numericVal = numericVal & 0xff;
                            return string.Format(
                                Properties.Resources.prepadded_hex_string__0x_0_,
                                numericVal.ToString(Properties.Resources.String_Format_X).PadLeft(2, '0'));
                        case ODFormatEnum.HEX4:
                            // Keeps the low 16 bits, e.g. 0x12345 leaves 0x2345, padded to 4
                            // characters.
                            numericVal = numericVal & 0xffff;
                            return string.Format(
                                Properties.Resources.prepadded_hex_string__0x_0_,
                                numericVal.ToString(Properties.Resources.String_Format_X).PadLeft(4, '0'));
                    }
                } catch {
                    // ignored
                }
            }

            // Fallback for formats not handled above and for conversions that threw; a null Value
            // throws NullReferenceException here.
            return Value.ToString();
        }

        public void SetValueFromString(string value, ODFormatEnum dataFormat) {
            // Stays 0 only on the REAL32 path, which returns before the base is used.
            int baseFormat = 0;

            switch (dataFormat) {
                case ODFormatEnum.DEC:
                case ODFormatEnum.DEC2:
                case ODFormatEnum.DEC4:
                    baseFormat = 10;
                    break;
                case ODFormatEnum.HEX:
                case ODFormatEnum.Hex_Multi_Ascii:
                case ODFormatEnum.HEX4:
                    baseFormat = 16;
                    break;
                case ODFormatEnum.REAL32Exp:
                case ODFormatEnum.REAL32:
                    // REAL32 text is applied only to int and uint entries; for every other type it
                    // is ignored and the method returns without change.
                    if (Type.GetTypeCode(Value.GetType()) == TypeCode.Int32
                        || Type.GetTypeCode(Value.GetType()) == TypeCode.UInt32) {
                        // German parsing is tried first, then invariant: 1,5 parses as 1.5 under
                        // de-DE, while 1.5 fails there because NumberStyles.Float does not accept
                        // the period, and then parses as 1.5 under the invariant culture.
                        bool valOk = float.TryParse(value, NumberStyles.Float, CultureInfo.CreateSpecificCulture("de-DE"), out float result)
                                     || float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                        if (!valOk) {
                            throw new FormatException();
                        }
                        // The float's bytes are stored as the integer, so 1.5f becomes 0x3FC00000;
                        // GetValueAsString with REAL32 reverses this.
                        byte[] bytes = BitConverter.GetBytes(result);

                        if (Type.GetTypeCode(Value.GetType()) == TypeCode.UInt32) {
                            (this as DataEntry<uint>).Value = BitConverter.ToUInt32(bytes, 0);
                        } else {
                            (this as DataEntry<int>).Value = BitConverter.ToInt32(bytes, 0);
                        }
                    }
                    return;
                default:
                    // Any format outside the three groups throws a plain Exception.
                    throw new Exception();
            }

            // byte[] entries take hex formats as pairs of hex digits and decimal formats as the
            // text's ASCII bytes.
            if (typeof(T) == typeof(byte[])) {
                // Text is read two characters at a time, so 0A1B gives {0x0A, 0x1B}; an odd length
                // makes the last Substring throw ArgumentOutOfRangeException.
                if (baseFormat == 16) {

                    (this as DataEntry<byte[]>).Value =

                        Enumerable.Range(0, value.Length)
                                  .Where(x => x % 2 == 0)
                                  .Select(x => Convert.ToByte(value.Substring(x, 2), 16))
                                  .ToArray();
                } else {
                    (this as DataEntry<byte[]>).Value = Encoding.ASCII.GetBytes(value);
                }
            } else {
                // This switch uses typeof(T), so a null Value is fine here. Convert throws
                // FormatException or OverflowException for text outside the base or range; for
                // example, 200 overflows an sbyte in base 10.
                switch (Type.GetTypeCode(typeof(T))) {
                    case TypeCode.Byte:
                        (this as DataEntry<byte>).Value = Convert.ToByte(value, baseFormat);
                        break;
                    case TypeCode.UInt16:
                        (this as DataEntry<ushort>).Value = Convert.ToUInt16(value, baseFormat);
                        break;
                    case TypeCode.UInt32:
                        (this as DataEntry<uint>).Value = Convert.ToUInt32(value, baseFormat);
                        break;
                    case TypeCode.SByte:
                        (this as DataEntry<sbyte>).Value = Convert.ToSByte(value, baseFormat);
                        break;
                    case TypeCode.Int16:
                        (this as DataEntry<short>).Value = Convert.ToInt16(value, baseFormat);
                        break;
                    case TypeCode.Int32:
                        (this as DataEntry<int>).Value = Convert.ToInt32(value, baseFormat);
                        break;
                    case TypeCode.Single:
                        // The text is parsed as an int and handed to SetValueFromInt, so it is the
                        // float's bit pattern: 3F800000 in a hex format gives 1.0f.
                        SetValueFromInt(Convert.ToInt32(value, baseFormat));
                        break;
                    case TypeCode.String:
                        (this as DataEntry<string>).Value = value;
                        break;
                    default:
                        throw new ArgumentException(
                            string.Format(Properties.Resources.DataEntry_SetValueFromString_The_Data_entries_of_type__0__doesn_t_support_set_from_string_,
                                          Value.GetType()));
                }
            }
        }

        public override int GetValueAsInt() {
            try {
                // A null value throws here and lands in the catch below, so null, unsupported
                // types and any failure all return 0, the same as a stored zero.
                if (Value == null) {
                    throw new ArgumentException(
                        string.Format(
                            Properties.Resources.DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_,
                            ValueType.ToString()));
                }

                switch (Type.GetTypeCode(Value.GetType())) {
                    case TypeCode.Byte:
                        return (this as DataEntry<byte>).Value;
                    case TypeCode.UInt16:
                        return (this as DataEntry<ushort>).Value;
                    case TypeCode.UInt32:
                        // A uint above int.MaxValue keeps its bits in the default unchecked
                        // context: 4294967295 gives -1.
                        return (int)(this as DataEntry<uint>).Value;
                    case TypeCode.SByte:
                        return (this as DataEntry<sbyte>).Value;
                    case TypeCode.Int16:
                        return (this as DataEntry<short>).Value;
                    case TypeCode.Int32:
                        return (this as DataEntry<int>).Value;
                    case TypeCode.Single:
                        // Returns the float's bit pattern, not a rounded number: 1.0f gives
                        // 1065353216.
                        return BitConverter.ToInt32(BitConverter.GetBytes((this as DataEntry<float>).Value), 0);
                    default:
                        throw new ArgumentException(
                            string.Format(
                                Properties.Resources.DataEntry_SetValueFromInt_The_Data_entries_of_type__0__doesn_t_support_integer_values_,
                                Value.GetType()));
                }
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// Convert a string to the corresponding type of the data entry
        /// </summary>
        /// <param name="value">The string value to be converted</param>
        /// <returns>The value after conversion</returns>
        public virtual T ConvertValueFromString(string value) {
            // Convert.ChangeType uses the current culture and throws InvalidCastException for
            // targets a string cannot convert to, byte[] among them.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Converts like ConvertValueFromString, but text that does not convert to the type of the
        /// data entry gives false instead of an exception.
        /// </summary>
        protected bool TryConvertValueFromString(string value, out T result) {
            try {
                result = ConvertValueFromString(value);
                return true;
            } catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) {
                result = default;
                return false;
            }
        }
    }
}
