/*
 * An object-dictionary entry at Index/SubIndex that holds a 32-bit BinaryValue. It takes in bits
 * from bit-container entries and can be read or written as an int. XmlSerializer writes Index,
 * SubIndex, BinaryValue and MaskValue. IsSafeValue and IsExistsInObjectDictionary are runtime
 * flags that are left out of the XML.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TelleVel.Utils;
using TelleVel.Converters;
using TelleVel.Models.DataEntries.Interfaces;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class BitListDataEntry : DataEntryBase, IObjectDictionaryElement
    {
        [XmlElement] 
        public ushort Index { get; set; }
        
        [XmlElement] 
        public byte SubIndex { get; set; }
        
        [XmlElement] 
        public uint BinaryValue { get; private set; }
        
        [XmlElement] 
        public uint MaskValue { get; private set; }

        [XmlIgnore]
        public bool IsSafeValue { get; set; }
        
        [XmlIgnore]
        public bool IsExistsInObjectDictionary { get; set; }

        public void ApplyValueFromBitContainer(IBitContainerDataEntry source)
        {
            // Passes the current value, the source's masked value and its bit mask to
            // BinaryConvertor, then stores what it returns as the new BinaryValue.
            BinaryValue = BinaryConvertor.ModifyValueWithBitMask(BinaryValue, source.GetMaskedValue, source.GetBitMask, 0);
        }

        public override int GetValueAsInt()
        {
            // In an unchecked context this reinterprets the bits, so 0xFFFFFFFF reads as -1.
            // SetValueFromInt turns -1 back into 0xFFFFFFFF.
            return (int)BinaryValue;
        }

        public override void SetValueFromInt(int value)
        {
            BinaryValue = (uint)value;
        }

        public override Item Clone(Item item = null, bool newID = true)
        {
            // The item passed in must be a BitListDataEntry or null. Any other type makes this
            // cast throw InvalidCastException.
            BitListDataEntry tempItem = (BitListDataEntry)item;
            if (tempItem == null) tempItem = new BitListDataEntry();
            // The base class copies its own fields, and newID is passed through to it, before this
            // class copies its own.
            tempItem = (BitListDataEntry)base.Clone(tempItem, newID);
            tempItem.Index = Index;
            tempItem.SubIndex = SubIndex;
            tempItem.IsSafeValue = IsSafeValue;
            tempItem.IsExistsInObjectDictionary = IsExistsInObjectDictionary;
            tempItem.BinaryValue = BinaryValue;

            return tempItem;
        }
    }
}
