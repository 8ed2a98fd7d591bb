/*
 * Keeps a CAN device ID and bus baud rate as typed properties and mirrors them into two data
 * entries: entry 0 holds the ID as a uint and entry 1 holds the baud rate as an int. The class
 * subscribes to its own PropertyChanged, so each property setter writes through to its entry. Init
 * copies the entries back into the properties after deserialization, because the properties
 * themselves are XmlIgnore and are not serialized. Mirroring in either direction is skipped unless
 * DataEntries holds exactly two entries, so the entries must exist before the properties mean
 * anything persistent.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models;
using TelleVel.Properties;
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.service;
using lanbenia.techbase.general;

namespace TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries
{
    [Serializable]
    public class CanSettingsModuleEntry : ComplexModuleEntry, IInitiiable
    {
        #region fields

        private uint deviceID;
        private CanBusBaudrate canBusBaudrate;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CanSettingsModuleEntry"/> class.
        /// </summary>
        public CanSettingsModuleEntry()
        {
            Type = ModuleEntryType.CanSettings;
            // Removing the handler before adding it keeps it attached once. Removing a handler
            // that is not attached does nothing.
            PropertyChanged -= RaisePropertyChanged;
            PropertyChanged += RaisePropertyChanged;
        }

        #region XmlIgnore properties

        /// <summary>
        /// Gets or sets the device ID
        /// </summary>
        [XmlIgnore]
        public uint DeviceID
        {
            get { return deviceID; }
            set
            {
                deviceID = value;
                // The raised name "DeviceID" reaches the private RaisePropertyChanged handler,
                // which copies the value into entry 0.
                RaisePropertyChanged(()=>DeviceID);
            }
        }

        /// <summary>
        /// Gets or sets the can bus baudrate
        /// </summary>
        [XmlIgnore]
        public CanBusBaudrate CanBusBaudrate
        {
            get { return canBusBaudrate; }
            set
            {
                canBusBaudrate = value;
                // The raised name reaches the private handler, which stores the enum's int value
                // in entry 1.
                RaisePropertyChanged(()=>CanBusBaudrate);
            }
        }

        #endregion

        /// <summary>
        /// Creates the default data entries.
        /// </summary>
        public override void CreateDefaultDataEntries()
        {
            // Entry order matters: Init and the private handler read the ID at index 0 and the
            // baud rate at index 1.
            AddDataEntry(new DataEntry<uint> { Name = Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Device_ID, Value = 127, Unit = Unit.Dimensionless });
            AddDataEntry(new DataEntry<int> { Name = Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate, Value = 0, Unit = Unit.Dimensionless});
            // These setters run after the entries are added, so the handler overwrites them. Entry
            // 0 is set to 127 again, and entry 1's placeholder 0 is replaced by the int value of
            // Baud_1000K.
            DeviceID = 127;
            CanBusBaudrate = CanBusBaudrate.Baud_1000K;
        }

        #region Implementation of IInitiiable

        /// <summary>
        /// Called after deserialization to update the properties
        /// </summary>
        public void Init()
        {
            // Restores the properties from deserialized entries. It does nothing unless exactly
            // two entries are present.
            if (DataEntries.Count == 2)
            {
                DeviceID = (DataEntries[0] as DataEntry<uint>).Value;
                // The entry stores the enum as an int, so the cast turns it back into
                // CanBusBaudrate.
                CanBusBaudrate = (CanBusBaudrate)(DataEntries[1] as DataEntry<int>).Value;
            }
        }

        #endregion

        /// <summary>
        /// Clones the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="newID">if set to <c>true</c> [new identifier].</param>
        /// <returns>Item.</returns>
        public override Item Clone(Item item = null, bool newID = false)
        {
            // Ensure that null is handled
            var canSettingsModuleEntry = (CanSettingsModuleEntry)item ?? new CanSettingsModuleEntry();

            // base.Clone runs first. The two properties are then set on the result, which writes
            // them through to the clone's own entries when it has two.
            canSettingsModuleEntry = (CanSettingsModuleEntry)base.Clone(canSettingsModuleEntry, newID);
            canSettingsModuleEntry.DeviceID = DeviceID;
            canSettingsModuleEntry.CanBusBaudrate = CanBusBaudrate;

            return canSettingsModuleEntry;
        }

        /// <summary>
        /// Handles this object's own PropertyChanged and writes the changed typed property into its
        /// entry. Property names other than DeviceID and CanBusBaudrate are ignored.
        /// </summary>
        private void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataEntries.Count==2)
            {
                switch (e.PropertyName)
                {
                    case nameof(DeviceID):
                        (DataEntries[0] as DataEntry<uint>).Value = DeviceID;
                        break;
                    case nameof(CanBusBaudrate):
                        (DataEntries[1] as DataEntry<int>).Value  = (int) CanBusBaudrate;
                        break;
                }
            }
        }
    }
}
