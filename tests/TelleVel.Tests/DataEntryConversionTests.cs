/*
 * Tests how data entries parse text and show their value by format: hex and padded decimal forms,
 * float bits kept in integer entries, list entries matched by key, and integer conversion by entry
 * type.
 */
using System.Collections.ObjectModel;
using DeviceObjectDictionary;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using Xunit;

namespace TelleVel.Tests
{
    public class DataEntryConversionTests
    {
        [Fact]
        public void ValueIsReadAndShownInTheFormatOfTheEntry()
        {
            var entry = new DataEntry<ushort> { ValueType = ObjectEntryDataType.U16 };

            entry.SetValueFromString("1A2B", ODFormatEnum.HEX);
            Assert.Equal(0x1A2B, entry.Value);
            // HEX pads to eight hex digits and HEX4 to four, so 0x1A2B shows as "0x00001A2B" and
            // as "0x1A2B".
            Assert.Equal("0x00001A2B", entry.GetValueAsString(ODFormatEnum.HEX));
            Assert.Equal("0x1A2B", entry.GetValueAsString(ODFormatEnum.HEX4));

            entry.SetValueFromString("7", ODFormatEnum.DEC);
            Assert.Equal("0007", entry.GetValueAsString(ODFormatEnum.DEC4));

            var name = new DataEntry<string> { ValueType = ObjectEntryDataType.VS, Value = "Drive" };
            // A text entry shows its text as it is, even when a hex format is asked for.
            Assert.Equal("Drive", name.GetValueAsString(ODFormatEnum.HEX));
        }

        [Fact]
        public void Real32FormatsStoreTheFloatBitsInAnIntegerEntry()
        {
            var entry = new DataEntry<int> { ValueType = ObjectEntryDataType.I32 };

            entry.SetValueFromString("1.5", ODFormatEnum.REAL32);

            // 0x3FC00000 is the IEEE 754 single-precision bit pattern of 1.5, and the value is
            // shown back with a comma as decimal separator.
            Assert.Equal(0x3FC00000, entry.GetValueAsInt());
            Assert.Equal("1,5", entry.GetValueAsString(ODFormatEnum.REAL32));

            // The shown form is read back as the same number; text that is no number is refused.
            entry.SetValueFromString("-2,5", ODFormatEnum.REAL32);
            // -2.5 gives the pattern 0xC0200000, negative as an int because of its sign bit, and
            // the failed parse of "abc" leaves it unchanged.
            Assert.Equal(unchecked((int)0xC0200000), entry.GetValueAsInt());
            Assert.Throws<System.FormatException>(() => entry.SetValueFromString("abc", ODFormatEnum.REAL32));
            Assert.Equal(unchecked((int)0xC0200000), entry.GetValueAsInt());
        }

        [Fact]
        public void AListEntrySelectsTheItemOfItsListWithTheSelectedKeyWhenReloadedOrCloned()
        {
            // A loaded project gives the entry its selected item as an object of its own.
            var entry = new ObjectDictionaryListDataEntry
            {
                ListItems = new ObservableCollection<KeyValuePair> { new KeyValuePair("1", "On"), new KeyValuePair("2", "Off") },
                SelectedValueItem = new KeyValuePair("2", "Off")
            };
            var clone = (ObjectDictionaryListDataEntry)entry.Clone();

            // The entry and its clone each hold their list's own item with key "2", not the
            // separate object the entry was given.
            Assert.Same(entry.ListItems[1], entry.SelectedValueItem);
            Assert.Same(clone.ListItems[1], clone.SelectedValueItem);
        }

        [Fact]
        public void IntegerValuesAreSetByTheTypeOfTheEntry()
        {
            var signed = new DataEntry<sbyte>();
            signed.SetValueFromInt(-5);
            Assert.Equal(-5, signed.GetValueAsInt());

            var text = new DataEntry<string> { Value = "abc" };
            // A text entry yields 0 when read as an integer.
            Assert.Equal(0, text.GetValueAsInt());

            // Text out of the entry's range leaves its value; unsigned values above the signed
            // range keep their bits.
            var copy = new DataEntry<int> { Value = -1 };
            copy.ValueAsString = "4294967295";
            Assert.Equal(-1, copy.Value);
            var unsigned = new ObjectDictionaryDataEntry<uint> { LastReadValue = 0x80000000u };
            // A uint last-read value with bit 31 set comes back as the int with the same bits,
            // which is int.MinValue.
            Assert.Equal(unchecked((int)0x80000000), unsigned.GetLastReadValueAsInt());
        }
    }
}
