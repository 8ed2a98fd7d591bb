/*
 * Models one bit of an integer object dictionary value that is addressed by index and subindex.
 * BitIndex picks the bit, and GetParameter extracts that bit from the last read value into Value.
 * The mask members let callers test two bit entries for a clash or build the bit's contribution to
 * a word. The labels and description are editable text seeded from resources, and Clone copies the
 * bit settings onto the base clone.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using TelleVel.Tree.Interfaces;
using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryBitDataEntry : ObjectDictionaryDataEntry<int>, IBitContainerDataEntry
    {
        #region fields 
        private int bitIndex;
        private string bitDescription = Resources.ObjectDictionaryBitDataEntry_bitDescription_Bit_description;
        private string trueBitLabel = Resources.ObjectDictionaryBitDataEntry_trueBitLabel_TRUE;
        private string falseBitLabel = Resources.ObjectDictionaryBitDataEntry_falseBitLabel_FALSE;
        private string lastReadBitValue;        

        #endregion

        public ObjectDictionaryBitDataEntry() : base() { }

        [XmlElement]
        public int BitIndex
        {
            get => bitIndex;
            set
            {
                bitIndex = value;
                IsModified = true;
                RaisePropertyChanged("BitIndex");
                // The shown bit value depends on which bit is selected, so listeners of
                // LastReadBitValue are notified as well.
                RaisePropertyChanged("LastReadBitValue");
            }
        }

        [XmlElement]
        public string BitDescription
        {
            get => bitDescription;

            set
            {
                Set(ref bitDescription, value);
            }
        }

        [XmlElement]
        public string TrueBitLabel
        {
            get => trueBitLabel;
            set
            {
                Set(ref trueBitLabel, value);
            }
        }

        [XmlElement]
        public string FalseBitLabel
        {
            get => falseBitLabel;
            set
            {
                Set(ref falseBitLabel, value);
            }
        }
        [XmlElement]
        public string LastReadBitValue
        {
            get => lastReadBitValue;
            set
            {
                SetProperty(ref lastReadBitValue, value);
            }
        }

        /// <summary>
        /// BitIndex 3 gives 1 &lt;&lt; 3 = 0x8.
        /// </summary>
        public uint GetBitMask => (uint)(1<< BitIndex);

        public bool IsOverlap(IBitContainerDataEntry dataEntry)
        {
            // Two bit entries clash only when they address the same index and subindex and their
            // masks share at least one bit.
            return dataEntry.Index == Index && dataEntry.SubIndex == SubIndex &&
                ((GetBitMask & dataEntry.GetBitMask) != 0);
        }

        /// <summary>
        /// Any nonzero Value sets the bit: with BitIndex 3 and Value 1 this yields 8, and with
        /// Value 0 it yields 0.
        /// </summary>
        public int GetMaskedValue => Value != 0 ? (int)GetBitMask : 0;        

        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryBitDataEntry clone = (ObjectDictionaryBitDataEntry)item ?? new ObjectDictionaryBitDataEntry();
            clone = (ObjectDictionaryBitDataEntry)base.Clone(clone, newID);

            clone.BitIndex = BitIndex;
            clone.BitDescription = BitDescription;
            clone.TrueBitLabel = TrueBitLabel;
            clone.FalseBitLabel = FalseBitLabel;        

            return clone;
        }

        public override string ToString()
        {
            return String.Format(Resources.ObjectDictionaryBitDataEntry_ToString_, IndexAsHex, SubindexAsHex, BitIndex, Value);
        }

        public override void GetParameter()
        {            
             // Shifts the chosen bit down to position 0 and keeps only it, so LastReadValue 0b1010
             // with BitIndex 1 gives Value 1.
             Value = (LastReadValue >> BitIndex) & 0x01;
        }
    }
}
