/*
 * Declares the metadata every data entry carries: unit, access, entry type and value type. It also
 * declares the int and string conversions that DataEntry<T> implements by type switches.
 * Modification bubbles up: setting IsModified to true also marks the Owner item, so editing an
 * entry marks its container.
 */
using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using TelleVel.Models.Interfaces;
using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries {
    [Serializable]
    public abstract class DataEntryBase : Item {
        private ObjectAccess _access;

        private Unit _unit;

        [XmlElement]
        public Unit Unit
        {
            get => _unit;
            set => Set(ref _unit, value, nameof(Unit));
        }

        [XmlElement]
        public ObjectAccess Access
        {
            get => _access;
            set => SetProperty(ref _access, value, SetPropertyFlag.RaisePropertyChanged, nameof(Access));
        }

        [XmlElement]
        public DataEntryType DataEntryType { get; set; }

        [XmlElement]
        public ObjectEntryDataType ValueType { get; set; }

        [XmlIgnore]
        public override bool IsModified 
        { 
            get => isModified; 
            set 
            { 
                // Only true is passed on to the Owner, so clearing the flag here leaves the Owner
                // modified; assigning the current value again does nothing.
                if (isModified != value) {
                    isModified = value;
                    if (isModified && Owner != null) {
                        Owner.IsModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Neither serialized nor cloned, so a clone or a deserialized entry has no Owner until one
        /// is assigned.
        /// </summary>
        [XmlIgnore]
        public Item Owner { get; set; }

        [XmlIgnore]
        public virtual string UnitAsString => Unit.GetDescription();

        public override Item Clone(Item item = null, bool newID = true) {
            // Derived Clone methods create their own instance first and pass it down, so the item
            // here is already of the derived type; Owner is not copied.
            var newDataEntry = (DataEntryBase)base.Clone(item, newID);
            newDataEntry.Name = Name;
            newDataEntry.Unit = Unit;
            newDataEntry.Access = Access;
            newDataEntry.ValueType = ValueType;
            newDataEntry.DataEntryType = DataEntryType;

            return newDataEntry;
        }

        /// <summary>
        ///     Sets value from integer.
        /// </summary>
        /// <param name="value">The value.</param>
        public abstract void SetValueFromInt(int value);

        /// <summary>
        /// Sets value from string.
        /// </summary>
        /// <param name="value">The value.</param>
        public abstract void SetValueFromString(string value);

        /// <summary>
        ///     Gets value as int.
        /// </summary>
        /// <returns>The value as int.</returns>
        public abstract int GetValueAsInt();

    }
}
