/*
 * Adds a bit shift, a bit mask and a mask description to an integer object dictionary entry. Each
 * setter marks the entry modified and notifies listeners. None of the three changes Value inside
 * this class, and Clone carries all three onto the base clone.
 */
using System;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryMaskedDataEntry : ObjectDictionaryDataEntry<int>
    {
        int bitShift;
        private int bitMask;
        private string bitMaskDescription;

        public ObjectDictionaryMaskedDataEntry() : base() { }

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
        public int BitMask
        {
            get => bitMask;
            set
            {
                bitMask = value;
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
        /// <summary>
        /// Reuses the passed item if there is one, lets base.Clone fill the shared fields and ID,
        /// then copies mask, shift and description.
        /// </summary>
        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryMaskedDataEntry clone = (ObjectDictionaryMaskedDataEntry)item ?? new ObjectDictionaryMaskedDataEntry();
            clone = (ObjectDictionaryMaskedDataEntry)base.Clone(clone, newID);
            clone.BitMask = BitMask;
            clone.BitShift = BitShift;
            clone.BitMaskDescription = BitMaskDescription;
            return clone;
        }
    }
}
