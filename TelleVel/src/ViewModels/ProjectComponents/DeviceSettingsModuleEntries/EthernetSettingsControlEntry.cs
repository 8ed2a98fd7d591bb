/*
 * Holds Ethernet settings (static-IP flag, IP, subnet mask, gateway) in one
 * EthernetSettingsDataEntry kept in the inherited DataEntry slot. XmlIgnore facade properties read
 * and write straight through that entry. DataEntries is overridden to expose just that one entry.
 * Property changes raised by the entry come back through DataEntryOnPropertyChanged, which
 * re-raises them under the facade names so bindings on this object update. Clone, AddDataEntry and
 * CreateDefaultDataEntries are overridden for this single-entry shape.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using DeviceObjectDictionary;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models;

#endregion

namespace TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries
{
    [Serializable]
    public class EthernetSettingsControlEntry : ComplexModuleEntry
    {
        #region Constructors

        public EthernetSettingsControlEntry()
        {
            Type = ModuleEntryType.ModbusTCPSettings;
            // An entry exists from construction on, so the facade properties have something to
            // read and write before defaults or deserialized data are applied.
            DataEntry = new EthernetSettingsDataEntry();
        }

        #endregion

        #region Public properties

        [XmlIgnore]
        public override List<DataEntryBase> DataEntries
        {
            get
            {
                // A new list is built on every call and holds zero or one item. Adding to or
                // removing from the returned list does not change the stored entry.
                var list = new List<DataEntryBase>();
                if (DataEntry != null)
                {
                    list.Add(DataEntry);
                }

                return list;
            }
        }

        [XmlIgnore]
        public bool StaticIP
        {
            // Data is an "as" cast of DataEntry. The facade properties need DataEntry to be a
            // non-null EthernetSettingsDataEntry.
            get => this.Data.StaticIP;
            set => this.Data.StaticIP = value;
        }

        [XmlIgnore]
        public string IP
        {
            get => this.Data.IP;
            set => this.Data.IP = value;
        }

        [XmlIgnore]
        public string SubnetMask
        {
            get => this.Data.SubnetMask;
            set => this.Data.SubnetMask = value;
        }

        [XmlIgnore]
        public string Gateway
        {
            get => this.Data.Gateway;
            set => this.Data.Gateway = value;
        }

        #endregion

        #region Public methods

        public override Item Clone(Item item = null, bool newID = false)
        {
            // Ensure that null is handled
            var ethernetSettingsModuleEntry = (EthernetSettingsControlEntry)item ?? new EthernetSettingsControlEntry();

            // base.Clone runs first. The four settings are then copied through the facade into
            // whatever Ethernet entry the clone holds at that point.
            ethernetSettingsModuleEntry = (EthernetSettingsControlEntry)base.Clone(ethernetSettingsModuleEntry, newID);

            ethernetSettingsModuleEntry.StaticIP = StaticIP;
            ethernetSettingsModuleEntry.IP = IP;
            ethernetSettingsModuleEntry.SubnetMask = SubnetMask;
            ethernetSettingsModuleEntry.Gateway = Gateway;

            return ethernetSettingsModuleEntry;
        }

        /// <summary>
        /// Only an EthernetSettingsDataEntry is accepted, and it replaces the current entry; any
        /// other entry type is ignored. DeviceDictionary is not used here, and the base
        /// AddDataEntry is not called.
        /// </summary>
        public override void AddDataEntry(DataEntryBase entry, ObjectDictionary DeviceDictionary = null)
        {
            // Cast into usable type
            if (entry is EthernetSettingsDataEntry ethernetSettingsDataEntry)
            {
                // Set class info
                DataEntry = ethernetSettingsDataEntry;
                // The new entry gets this item's OwnerID. The item is then flagged as modified.
                ethernetSettingsDataEntry.SetOwnerID(OwnerID);
                IsModified = true;
            }
        }

        public override void CreateDefaultDataEntries()
        {
            // Only StaticIP is set explicitly. The address fields keep whatever the new entry
            // starts with. No owner ID is assigned here, unlike in AddDataEntry.
            var ethernetSettingsDataEntry = new EthernetSettingsDataEntry();
            ethernetSettingsDataEntry.StaticIP = false;
            DataEntry = ethernetSettingsDataEntry;
        }

        #endregion

        #region Protected properties

        protected EthernetSettingsDataEntry Data => DataEntry as EthernetSettingsDataEntry;

        /// <summary>
        /// The base handler runs first, so value, error and warning handling still happens. The
        /// names then forwarded must match the property names the entry raises, because nameof here
        /// yields this class's own property names.
        /// </summary>
        protected override void DataEntryOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.DataEntryOnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case nameof(StaticIP):
                    RaisePropertyChanged(() => StaticIP);
                    break;
                case nameof(IP):
                    RaisePropertyChanged(() => IP);
                    break;
                case nameof(SubnetMask):
                    RaisePropertyChanged(() => SubnetMask);
                    break;
                case nameof(Gateway):
                    RaisePropertyChanged(() => Gateway);
                    break;
            }
        }

        protected override void CheckForHardwareConnectivityChanged()
        {
            // When GetHardwareConnectivity(false) returns null, a holder is looked up and set only
            // if one is found. Otherwise the base check runs.
            if (GetHardwareConnectivity(false) == null)
            {
                var holder = LookupHardwareConnectivityHolder();
                if (holder != null) SetHardwareConnectivityHolder(holder);
            }
            else
            {
                base.CheckForHardwareConnectivityChanged();
            }
        }
        #endregion
    }
}
