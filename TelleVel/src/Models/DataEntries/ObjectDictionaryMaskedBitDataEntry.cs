/*
 * Adds a bit number and a mask description to an integer object dictionary entry; each setter
 * marks the entry modified and notifies listeners, and Clone copies both fields onto the base
 * clone.
 */
using System;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryMaskedBitDataEntry : ObjectDictionaryDataEntry<int>
    {
        private int bitNumber;
        private string bitMaskDescription;

        public ObjectDictionaryMaskedBitDataEntry() : base() { }

        [XmlElement]
        public int BitNumber
        {
            get => bitNumber;
            set
            {
                bitNumber = value;
                IsModified = true;
                RaisePropertyChanged("BitNumber");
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
        /// When an item is passed in, it is filled and returned instead of a new instance;
        /// base.Clone copies the shared fields first, and the two bit fields follow.
        /// </summary>
        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryMaskedBitDataEntry clone = (ObjectDictionaryMaskedBitDataEntry)item ?? new ObjectDictionaryMaskedBitDataEntry();
            clone = (ObjectDictionaryMaskedBitDataEntry)base.Clone(clone, newID);

            clone.BitNumber = BitNumber;
            clone.BitMaskDescription = BitMaskDescription;

            return clone;
        }
    }
}
