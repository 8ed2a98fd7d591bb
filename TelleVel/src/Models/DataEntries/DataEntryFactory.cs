/*
 * Builds object dictionary entries and grouped collections whose stored value type matches a
 * device data type, and converts existing entries to another data type. Each CreateDataEntry
 * overload first picks a concrete entry class. It either keeps the source's special kind (masked
 * list, list, bit, color range) or chooses ObjectDictionaryDataEntry<T> from the requested data
 * type, then copies the shared item metadata from the source onto the new entry. The overloads
 * differ in where the name, index and sub-index come from, and in whether and how the value is
 * carried over. Null is returned whenever no concrete class fits the data type, so every caller
 * has to check the result.
 */
using DeviceObjectDictionary;
using TelleVel.ViewModels.Dialogs;

namespace TelleVel.Models.DataEntries
{
    /// <summary>
    /// Holds no state of its own; every method builds and returns new objects.
    /// </summary>
    public static class DataEntryFactory
    {
        /// <summary>
        /// Maps a data type to a grouped collection whose generic argument is the CLR type that
        /// stores it, and several protocol types share a width (DOMAIN and
        /// PDO_COMMUNICATION_PARAMETER use ushort like U16). String and byte-array collections
        /// start with empty values in all three value slots rather than null, while numeric ones
        /// keep the default zero. Any data type not listed falls to the discard arm and yields
        /// null.
        /// </summary>
        public static IObjectDictionaryElement GroupedODCollectionFactory(ObjectEntryDataType dataType) => dataType switch
        {
            ObjectEntryDataType.U8 => new ObjectDictionaryListViewModel.GroupedODCollection<byte>(),
            ObjectEntryDataType.U16 or ObjectEntryDataType.DOMAIN or ObjectEntryDataType.PDO_COMMUNICATION_PARAMETER => new ObjectDictionaryListViewModel.GroupedODCollection<ushort>(),
            ObjectEntryDataType.U32 or ObjectEntryDataType.TIME_OF_DAY or ObjectEntryDataType.TIME_DIFFERENCE => new ObjectDictionaryListViewModel.GroupedODCollection<uint>(),
            ObjectEntryDataType.I8 => new ObjectDictionaryListViewModel.GroupedODCollection<sbyte>(),
            ObjectEntryDataType.I16 or ObjectEntryDataType.NX_SDO_COMMUNICATION_PARAMETER => new ObjectDictionaryListViewModel.GroupedODCollection<short>(),
            ObjectEntryDataType.I32 or ObjectEntryDataType.NX_PDO_COMMUNICATION_PARAMETER => new ObjectDictionaryListViewModel.GroupedODCollection<int>(),
            ObjectEntryDataType.VS => new ObjectDictionaryListViewModel.GroupedODCollection<string>()
            {
                Value = string.Empty,
                LastReadValue = string.Empty,
                TemplateValue = string.Empty
            },
            ObjectEntryDataType.OS or ObjectEntryDataType.ARRAY => new ObjectDictionaryListViewModel.GroupedODCollection<byte[]>()
            {
                Value = new byte[] { },
                LastReadValue = new byte[] { },
                TemplateValue = new byte[] { }
            },
            _ => null
        };
        /// <summary>
        /// Converts an entry into one for the given sub-entry description. The new entry takes its
        /// name, its index (through ParentEntry) and its sub-index from outputDataType, and the
        /// remaining item metadata from source. No value is carried over, so a plain entry starts
        /// with empty or zero values. outputDataType and its ParentEntry must be non-null, and
        /// source must be an Item or the casts below throw InvalidCastException.
        /// </summary>
        public static IObjectDictionaryElement CreateDataEntry(IObjectDictionaryElement source, ObjectSubEntryBase outputDataType)
        {
            IObjectDictionaryElement ret = null;
            // Special entry kinds keep their own class and their list, mask or label settings
            // whatever outputDataType says; only the value type set below changes. The masked-list
            // test comes before the plain list test, so a source that matches both is rebuilt as a
            // masked list.
            if (source is ObjectDictionaryMaskedListDataEntry mln)
            {
                ret = new ObjectDictionaryMaskedListDataEntry()
                {
                    ListItems = mln.ListItems,
                    BitMask = mln.BitMask,
                    BitShift = mln.BitShift,
                    BitMaskDescription = mln.BitMaskDescription,
                    ValueToSet = mln.ValueToSet
                };
            }
            else if (source is ObjectDictionaryListDataEntry ln)
            {
                ret = new ObjectDictionaryListDataEntry()
                {
                    ListItems = ln.ListItems,
                    SelectedValueItem = ln.SelectedValueItem
                };
            }
            else if (source is ObjectDictionaryBitDataEntry bln)
            {
                ret = new ObjectDictionaryBitDataEntry()
                {
                    BitIndex = bln.BitIndex,
                    BitDescription = bln.BitDescription,
                    TrueBitLabel = bln.TrueBitLabel,
                    FalseBitLabel = bln.FalseBitLabel,
                    LastReadBitValue = bln.LastReadBitValue
                };
            }
            else if (source is ObjectDictionaryColorRangeDataEntry crln)
            {
                ret = new ObjectDictionaryColorRangeDataEntry()
                {
                    ListItems = crln.ListItems,
                    DefaultColor = crln.DefaultColor,
                    DefaultText = crln.DefaultText
                };
            }
            else
            {
                // Plain entries get a typed entry chosen by the sub-entry's data type, and U32,
                // TIME_OF_DAY and TIME_DIFFERENCE all store as uint. A data type with no case
                // leaves ret null.
                switch (outputDataType.DataType)
                {
                    case ObjectEntryDataType.VS:
                        ret = new ObjectDictionaryDataEntry<string>
                        {
                            Value = string.Empty,
                            LastReadValue = string.Empty,
                            TemplateValue = string.Empty
                        };
                        break;
                    case ObjectEntryDataType.OS:
                    case ObjectEntryDataType.ARRAY:
                        ret = new ObjectDictionaryDataEntry<byte[]>
                        {
                            Value = new byte[] { },
                            LastReadValue = new byte[] { },
                            TemplateValue = new byte[] { }
                        };
                        break;
                    case ObjectEntryDataType.U8:
                        ret = new ObjectDictionaryDataEntry<byte>();
                        break;
                    case ObjectEntryDataType.DOMAIN:
                    case ObjectEntryDataType.U16:
                    case ObjectEntryDataType.PDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<ushort>();
                        break;
                    case ObjectEntryDataType.TIME_OF_DAY:
                    case ObjectEntryDataType.TIME_DIFFERENCE:
                        ret = new ObjectDictionaryDataEntry<uint>();
                        break;
                    case ObjectEntryDataType.I8:
                        ret = new ObjectDictionaryDataEntry<sbyte>();
                        break;
                    case ObjectEntryDataType.I16:
                    case ObjectEntryDataType.NX_SDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<short>();
                        break;
                    case ObjectEntryDataType.I32:
                    case ObjectEntryDataType.NX_PDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<int>();
                        break;
                    case ObjectEntryDataType.U32:
                        ret = new ObjectDictionaryDataEntry<uint>();
                        break;
                }
            }
            // Returning here keeps the metadata copy below from running on a null entry when no
            // class fitted.
            if (ret == null) return null;
            // ValueType is set even for the special kinds, so a list entry built for U16 reports
            // U16 although its class stays the list class.
            ret.ValueType = outputDataType.DataType;
            // The ID is copied, not regenerated, so the source and the result share one ID.
            ret.SetID(source.ID);
            ((Item)ret).OwnerID = ((Item)source).OwnerID;
            ((Item)ret).Name = outputDataType.Name;
            ((Item)ret).PositionNo = ((Item)source).PositionNo;
            ((Item)ret).IsVisible = ((Item)source).IsVisible;
            ((Item)ret).IsEditable = ((Item)source).IsEditable;
            ((Item)ret).Accessibility = ((Item)source).Accessibility;
            ((Item)ret).Editability = ((Item)source).Editability;
            ((Item)ret).ObjectVersion = ((Item)source).ObjectVersion;
            ((DataEntryBase)ret).Access = source.Access;
            ret.IsSafeValue = source.IsSafeValue;
            // Index and sub-index come from the target description, not from source, so the entry
            // sits at the sub-entry's address. For example, a ParentEntry.Index of 0x2000 with
            // SubIndex 2 gives Index 0x2000 and SubIndex 2.
            ret.Index = outputDataType.ParentEntry.Index;
            ret.SubIndex = outputDataType.SubIndex;
            return ret;
        }
        /// <summary>
        /// Converts an entry to another data type while keeping its own name, index and sub-index,
        /// and tries to carry its value over as text. The class choice matches the other overload,
        /// except that the color-range test comes before the list test here. That order only
        /// matters for a source that matches both tests.
        /// </summary>
        public static IObjectDictionaryElement CreateDataEntry(IObjectDictionaryElement source, ObjectEntryDataType outputDataType)
        {
            IObjectDictionaryElement ret = null;
            if (source is ObjectDictionaryMaskedListDataEntry mln)
            {
                ret = new ObjectDictionaryMaskedListDataEntry()
                {
                    ListItems = mln.ListItems,
                    BitMask = mln.BitMask,
                    BitShift = mln.BitShift,
                    BitMaskDescription = mln.BitMaskDescription,
                    ValueToSet = mln.ValueToSet
                };
            }
            else if (source is ObjectDictionaryColorRangeDataEntry crln)
            {
                ret = new ObjectDictionaryColorRangeDataEntry()
                {
                    ListItems = crln.ListItems,
                    DefaultText = crln.DefaultText,
                    DefaultColor = crln.DefaultColor
                };
            }
            else if (source is ObjectDictionaryListDataEntry ln)
            {
                ret = new ObjectDictionaryListDataEntry()
                {
                    ListItems = ln.ListItems,
                    SelectedValueItem = ln.SelectedValueItem
                };
            }
            else if (source is ObjectDictionaryBitDataEntry bln)
            {
                ret = new ObjectDictionaryBitDataEntry()
                {
                    BitIndex = bln.BitIndex,
                    BitDescription = bln.BitDescription,
                    TrueBitLabel = bln.TrueBitLabel,
                    FalseBitLabel = bln.FalseBitLabel,
                    LastReadBitValue = bln.LastReadBitValue
                };
            }
            else
            {
                switch (outputDataType)
                {
                    case ObjectEntryDataType.VS:
                        ret = new ObjectDictionaryDataEntry<string>
                        {
                            Value = string.Empty,
                            LastReadValue = string.Empty,
                            TemplateValue = string.Empty
                        };
                        break;
                    case ObjectEntryDataType.OS:
                    case ObjectEntryDataType.ARRAY:
                        ret = new ObjectDictionaryDataEntry<byte[]>
                        {
                            Value = new byte[] { },
                            LastReadValue = new byte[] { },
                            TemplateValue = new byte[] { }
                        };
                        break;
                    case ObjectEntryDataType.U8:
                        ret = new ObjectDictionaryDataEntry<byte>();
                        break;
                    case ObjectEntryDataType.DOMAIN:
                    case ObjectEntryDataType.U16:
                    case ObjectEntryDataType.PDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<ushort>();
                        break;
                    case ObjectEntryDataType.TIME_OF_DAY:
                    case ObjectEntryDataType.TIME_DIFFERENCE:
                        ret = new ObjectDictionaryDataEntry<uint>();
                        break;
                    case ObjectEntryDataType.I8:
                        ret = new ObjectDictionaryDataEntry<sbyte>();
                        break;
                    case ObjectEntryDataType.I16:
                    case ObjectEntryDataType.NX_SDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<short>();
                        break;
                    case ObjectEntryDataType.I32:
                    case ObjectEntryDataType.NX_PDO_COMMUNICATION_PARAMETER:
                        ret = new ObjectDictionaryDataEntry<int>();
                        break;
                    case ObjectEntryDataType.U32:
                        ret = new ObjectDictionaryDataEntry<uint>();
                        break;
                }
            }
            // Without this early return the metadata copy below would run on a null entry.
            if (ret == null) return null;
            ret.ValueType = outputDataType;
            ret.SetID(source.ID);
            ((Item)ret).OwnerID = ((Item)source).OwnerID;
            ((Item)ret).Name = source.Name;
            ((Item)ret).PositionNo = ((Item)source).PositionNo;
            ((Item)ret).IsVisible = ((Item)source).IsVisible;
            ((Item)ret).IsEditable = ((Item)source).IsEditable;
            ((Item)ret).Accessibility = ((Item)source).Accessibility;
            ((Item)ret).Editability = ((Item)source).Editability;
            ((Item)ret).ObjectVersion = ((Item)source).ObjectVersion;
            ((DataEntryBase)ret).Access = source.Access;
            ret.IsSafeValue = source.IsSafeValue;
            ret.Index = source.Index;
            ret.SubIndex = source.SubIndex;
            // The value moves through its string form, so any pair of value types converts without
            // a cast for each pair. If reading or parsing throws, the exception is dropped and the
            // entry keeps its initial empty or zero value.
            try
            {
                ret.SetValueFromString(source.GetValueAsString());
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Converts an int entry to another data type by casting its value and template value
        /// directly, without going through strings. It always builds an
        /// ObjectDictionaryDataEntry&lt;T&gt;, and unlike the other overloads it also copies Unit
        /// and DataEntryType. LastReadValue is set only for string and byte-array targets; numeric
        /// targets leave it at zero.
        /// </summary>
        public static IObjectDictionaryElement CreateDataEntry(ObjectDictionaryDataEntry<int> source, ObjectEntryDataType outputDataType)
        {

            IObjectDictionaryElement ret = null;            
            switch (outputDataType)
            {
                // In the default unchecked context a narrowing cast keeps only the low bits, and
                // no range check is made. For example, 300 becomes 44 as a byte (300 - 256), and
                // -1 becomes 255.
                case ObjectEntryDataType.U8:
                    ret = new ObjectDictionaryDataEntry<byte>
                    {
                        TemplateValue = (byte)source.TemplateValue,
                        Value = (byte)source.Value
                    };
                    break;
                case ObjectEntryDataType.DOMAIN:
                case ObjectEntryDataType.U16:
                case ObjectEntryDataType.PDO_COMMUNICATION_PARAMETER:
                    ret = new ObjectDictionaryDataEntry<ushort>
                    {
                        TemplateValue = (ushort)source.TemplateValue,
                        Value = (ushort)source.Value
                    };
                    break;
                // Negative values wrap when cast to uint, so -1 becomes 4294967295.
                case ObjectEntryDataType.U32:
                case ObjectEntryDataType.TIME_OF_DAY:
                case ObjectEntryDataType.TIME_DIFFERENCE:
                    ret = new ObjectDictionaryDataEntry<uint>
                    {
                        TemplateValue = (uint)source.TemplateValue,
                        Value = (uint)source.Value
                    };
                    break;
                case ObjectEntryDataType.I8:
                    ret = new ObjectDictionaryDataEntry<sbyte>
                    {
                        TemplateValue = (sbyte)source.TemplateValue,
                        Value = (sbyte)source.Value
                    };
                    break;
                case ObjectEntryDataType.I16:
                case ObjectEntryDataType.NX_SDO_COMMUNICATION_PARAMETER :
                    ret = new ObjectDictionaryDataEntry<short>
                    {
                        TemplateValue = (short)source.TemplateValue,
                        Value = (short)source.Value
                    };
                    break;
                // The target type equals the source type, so both values copy unchanged.
                case ObjectEntryDataType.I32:
                case ObjectEntryDataType.NX_PDO_COMMUNICATION_PARAMETER:
                    ret = new ObjectDictionaryDataEntry<int>
                    {
                        TemplateValue = source.TemplateValue,
                        Value = source.Value
                    };
                    break;
                // Numbers become their decimal text, so 42 gives "42" and -5 gives "-5".
                case ObjectEntryDataType.VS:
                    ret = new ObjectDictionaryDataEntry<string>
                    {
                        TemplateValue = source.TemplateValue.ToString(),
                        Value = source.Value.ToString(),
                        LastReadValue = string.Empty
                    };
                    break;
                // BitConverter yields four bytes in the machine's byte order; on a little-endian
                // machine 258 gives {2, 1, 0, 0}.
                case ObjectEntryDataType.OS:
                case ObjectEntryDataType.ARRAY:
                    ret = new ObjectDictionaryDataEntry<byte[]>()
                    {
                        TemplateValue = System.BitConverter.GetBytes(source.TemplateValue), 
                        Value = System.BitConverter.GetBytes(source.Value),
                        LastReadValue = new byte[] { }
                    };
                    break;
            }
            // Any data type without a case ends here with null, before any metadata is copied.
            if (ret == null) return null;            
            ret.SetID(source.ID);
            ((Item)ret).OwnerID = source.OwnerID;
            ((Item)ret).Name = source.Name;
            ((Item)ret).PositionNo = source.PositionNo;
            ((Item)ret).IsVisible = source.IsVisible;
            ((Item)ret).IsEditable = source.IsEditable;
            ((Item)ret).Accessibility = source.Accessibility;
            ((Item)ret).Editability = source.Editability;
            ((Item)ret).ObjectVersion = source.ObjectVersion;
            ((DataEntryBase)ret).Unit = source.Unit;
            ((DataEntryBase)ret).Access = source.Access;
            ((DataEntryBase)ret).ValueType = outputDataType;
            ((DataEntryBase)ret).DataEntryType = source.DataEntryType;
            ret.IsSafeValue = source.IsSafeValue;
            ret.Index = source.Index;
            ret.SubIndex = source.SubIndex;
            return ret; 
        }

        /// <summary>
        /// Checks for a "0x" prefix followed only by hex digits. With IgnoreCase a "0X" prefix
        /// matches too, and "0x" alone matches because the digit run may be empty. A null text
        /// makes Regex.IsMatch throw ArgumentNullException, and the regex is built anew on each
        /// call.
        /// </summary>
        public static bool IsStringHex(string text)
        {
            var rx = new System.Text.RegularExpressions.Regex("^0x[0-9A-Fa-f]*$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return rx.IsMatch(text);
        }
    }
}
