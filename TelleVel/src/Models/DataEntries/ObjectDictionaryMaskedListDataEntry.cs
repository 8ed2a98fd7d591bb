/*
 * Models a bit field inside an object dictionary value as a list entry: BitMask holds the
 * unshifted field width, BitShift its position and ValueToSet the chosen field value as text.
 * GetParameter reads the base value and extracts the field into ValueToSet. GetMaskedValue turns
 * ValueToSet back into bits placed under the shifted mask. GetBitMask and IsOverlap let callers
 * detect two entries that claim the same bits of one index and subindex.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using lanbenia.techbase.numeric;
using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryMaskedListDataEntry : ObjectDictionaryListDataEntry, IBitContainerDataEntry
    {
        private uint _bitMask;
        private string bitMaskDescription;
        int bitShift;
        string valueToSet;

        public ObjectDictionaryMaskedListDataEntry() : base() { }

        /// <summary>
        /// Mostra la maschera di bit non shiftata
        /// </summary>
        [XmlIgnore]
        public uint BitMask
        {
            get => _bitMask;
            set
            {
                _bitMask = value;
                IsModified = true;
                RaisePropertyChanged("BitMask");
            }
        }

        [XmlElement]
        public string BitMaskDescription
        {
            get => bitMaskDescription;
            set
            {
                bitMaskDescription = value;
                IsModified = true;
                RaisePropertyChanged("BitMaskDescription");
            }
        }

        [XmlElement]
        public int BitShift
        {
            get => bitShift;
            set
            {
                bitShift = value;
                IsModified = true;
                RaisePropertyChanged("BitShift");
            }
        }

        [XmlElement]
        public string ValueToSet
        {
            get => valueToSet;
            set
            {
                valueToSet = value;
                IsModified = true;
                RaisePropertyChanged("ValueToSet");
            }
        }

        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryMaskedListDataEntry clone = (ObjectDictionaryMaskedListDataEntry)item ?? new ObjectDictionaryMaskedListDataEntry();
            clone = (ObjectDictionaryMaskedListDataEntry)base.Clone(clone, newID);

            clone.BitMask = BitMask;
            clone.BitMaskDescription = BitMaskDescription;
            clone.BitShift = BitShift;
            clone.ValueToSet = ValueToSet;

            return clone;
        }

        /// <summary>
        /// BitMask 0x3 with BitShift 4 gives 0x30.
        /// </summary>
        public uint GetBitMask => BitMask << BitShift;

        public bool IsOverlap(IBitContainerDataEntry dataEntry)
        {
            // Entries at the same index and subindex clash when their shifted masks share a bit,
            // and two entries whose masks are both 0 also count as clashing.
            return dataEntry.Index == Index && dataEntry.SubIndex == SubIndex &&
                ((GetBitMask & dataEntry.GetBitMask) != 0 || (GetBitMask == 0 && dataEntry.GetBitMask == 0));
        }

        public int GetMaskedValue
        {
            get
            {
                try
                {
                    uint mask;

                    // Text containing the hex prefix resource is parsed as base 16 and anything
                    // else as decimal; ModifyValueWithBitMask starts from 0 with the mask and
                    // shift.
                    if (ValueToSet.Contains(Properties.Resources.hex_string_prefix__0x))
                        mask = BinaryConvertor.ModifyValueWithBitMask(0, Convert.ToInt32(ValueToSet, 16), BitMask, BitShift);
                    else
                        mask = BinaryConvertor.ModifyValueWithBitMask(0, Convert.ToInt32(ValueToSet), BitMask, BitShift);

                    return (int)mask;

                }
                catch
                {
                    // Any failure inside the try, including a null ValueToSet, unparsable text or
                    // overflow, is replaced by this ArgumentException naming the entry and the
                    // text.
                    throw new ArgumentException(String.Format(Properties.Resources.ObjectDictionaryMaskedListDataEntry_GetMaskedValue_Trying_to_set_an_invalid_value_in__0____1_, Name, ValueToSet));
                }
            }
        }

        public override string ToString()
        {
            return String.Format(Resources.ObjectDictionaryMaskedListDataEntry_ToString_, IndexAsHex, SubindexAsHex, BitShift, BitMask);
        }

        public override void GetParameter()
        {
            base.GetParameter();
            // Shift binds tighter than &, so this is (Value >> BitShift) & BitMask: Value 0x35,
            // shift 4 and mask 0x3 give 3, stored as the decimal text "3" that GetMaskedValue
            // parses back.
            var maskedValue = Value >> BitShift & (int)BitMask;
            ValueToSet = maskedValue.ToString();

        }
    }
}
