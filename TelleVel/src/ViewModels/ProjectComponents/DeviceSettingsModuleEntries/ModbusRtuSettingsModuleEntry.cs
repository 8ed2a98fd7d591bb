/*
 * Holds a device's Modbus RTU settings (device ID, baud rate and parity) both as typed properties
 * and as three data entries, and keeps the two in step. CreateDefaultDataEntries builds the
 * entries in the fixed order device ID, baud rate, parity. The PropertyChanged handler copies each
 * property change into its entry. DeviceID is not written to XML, so Init copies it back out of
 * the first entry after loading. Everything that touches the entries first checks that there are
 * exactly three, so an entry list of any other size leaves properties and entries unlinked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Properties;
using DorlaDor;

namespace TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries
{
    /// <summary>
    /// Modbus RTU settings module entry
    /// </summary>
    [Serializable]
    public class ModbusRtuSettingsModuleEntry : ComplexModuleEntry, IInitiiable
    {
        #region Static Fields
        
        /// <summary>
        /// Built on the first read of Baudrates or Parities and then shared by every instance; each
        /// pair holds the boxed enum value and its display text.
        /// </summary>
        private static List<KeyValuePair<object, string>> baudrates;
        private static List<KeyValuePair<object, string>> parities;

        #endregion // Static Fields

        #region Private Data Members

        private uint deviceID;
        private ModbusRtuBaudrate modbusRtuBaudrate = BusAdapterModbusRtu.defaultBaudrate;
        private ModbusRtuParity parity = BusAdapterModbusRtu.defaultParity;

        #endregion // Private Data Members

        #region Constructor

        /// <inheritdoc />
        public ModbusRtuSettingsModuleEntry()
        {
            // The entry subscribes to its own PropertyChanged so every property change is mirrored
            // into the matching data entry; the removal just before the subscription leaves at
            // most one subscription.
            Type = ModuleEntryType.ModbusRTUSettings;
            PropertyChanged -= RaisePropertyChanged;
            PropertyChanged += RaisePropertyChanged;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Available baudrates for Modbus
        /// </summary>
        public static IEnumerable<KeyValuePair<object, string>> Baudrates
        {
            get
            {
                if (baudrates == null)
                {
                    baudrates = new List<KeyValuePair<object, string>>();
                    var values = Enum.GetValues(typeof(ModbusRtuBaudrate));
                    foreach (var value in values)
                    {
                        var val = value;
                        // The display text is the numeric value rather than the member name, e.g.
                        // a member whose underlying value is 9600 is shown as "9600".
                        var baudrate = Convert.ToUInt32(value);
                        var name = baudrate.ToString();
                        baudrates.Add(new KeyValuePair<object, string>(val, name));
                    }
                }
                return baudrates;
            }
        }
        /// <summary>
        /// Available parities for Modbus
        /// </summary>
        public static IEnumerable<KeyValuePair<object, string>> Parities
        {
            get
            {
                if (parities == null)
                {
                    parities = new List<KeyValuePair<object, string>>();
                    var values = Enum.GetValues(typeof(ModbusRtuParity));
                    foreach (var value in values)
                    {
                        var val = value;
                        // Unlike baud rates, parities are shown by their enum member name.
                        var name = val.ToString();
                        parities.Add(new KeyValuePair<object, string>(val, name));
                    }
                }
                return parities;
            }
        }

        /// <summary>
        /// Modbus Device ID
        /// </summary>
        [XmlIgnore]
        public uint DeviceID
        {
            get => deviceID;
            set
            {
                deviceID = value;
                RaisePropertyChanged(nameof(DeviceID));
            }
        }
        /// <summary>
        /// Modbus baudrate
        /// </summary>
        [XmlElement]
        public ModbusRtuBaudrate ModbusRtuBaudrate
        {
            get => modbusRtuBaudrate;
            set
            {
                // Only a real change raises PropertyChanged, so assigning the same baud rate again
                // does not rewrite the data entry.
                if(modbusRtuBaudrate != value)
                {
                    modbusRtuBaudrate = value;
                    RaisePropertyChanged(nameof(ModbusRtuBaudrate));
                }
            }
        }
        /// <summary>
        /// Modbus parity
        /// </summary>
        [XmlElement]
        public ModbusRtuParity Parity
        {
            get => parity;
            set
            {
                if (parity != value)
                {
                    parity = value;
                    RaisePropertyChanged(nameof(Parity));
                }
            }
        }
        #endregion // Properties

        #region Methods

        /// <inheritdoc />
        public override void CreateDefaultDataEntries()
        {
            // Order matters: Init and the PropertyChanged handler address the device ID, baud rate
            // and parity entries by the positions 0, 1 and 2.
            AddDataEntry(new DataEntry<uint>()
            {
                Name = Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Device_ID,
                Value = 127,
                Unit = Unit.Dimensionless
            });
            AddDataEntry(new DataEntry<int>
            {
                Name = Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate,
                Value = (int) BusAdapterModbusRtu.defaultBaudrate,
                Unit = Unit.Dimensionless
            });
            AddDataEntry(new DataEntry<int>
            {
                Name = Resources.ModbusRtuSettingsModuleEntry_CreateDefaultDataEntries_Parity,
                Value = (int) BusAdapterModbusRtu.defaultParity,
                Unit = Unit.Dimensionless
            });

            // Set after the entries exist so the handler finds three entries. Baud rate and parity
            // need no such step because their fields already start at the same defaults as entries
            // 1 and 2.
            DeviceID = 127;
        }

        /// <inheritdoc />
        public void Init()
        {
            if (DataEntries.Count == 3)
            {
                // DeviceID is marked XmlIgnore, so after loading it is restored from the first
                // data entry; the cast assumes that entry is a DataEntry<uint>.
                DeviceID = (DataEntries[0] as DataEntry<uint>).Value;
            }            
        }

        /// <inheritdoc />
        public override Item Clone(Item item = null, bool newID = false)
        {
            // A supplied item must be a ModbusRtuSettingsModuleEntry, otherwise the cast throws
            // InvalidCastException; with no item a fresh entry is created. The base clone runs
            // first, then the three settings are copied, and the clone's own handler also updates
            // its data entries when it has three.
            var complex = (ModbusRtuSettingsModuleEntry)item ?? new ModbusRtuSettingsModuleEntry();
            complex = (ModbusRtuSettingsModuleEntry)base.Clone(complex, newID);
            complex.DeviceID = DeviceID;
            complex.ModbusRtuBaudrate = ModbusRtuBaudrate;
            complex.Parity = Parity;
            return complex;
        }

        private void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With fewer or more than three entries, e.g. before CreateDefaultDataEntries has run,
            // changes stay on the properties only.
            if (DataEntries.Count == 3)
            {
                switch(e.PropertyName)
                {
                    case nameof(DeviceID):
                        (DataEntries[0] as DataEntry<uint>).Value = DeviceID;
                        break;
                    case nameof(ModbusRtuBaudrate):
                        (DataEntries[1] as DataEntry<int>).Value = (int)ModbusRtuBaudrate;
                        break;
                    case nameof(Parity):
                        (DataEntries[2] as DataEntry<int>).Value = (int) Parity;
                        break;
                }

            }
        }
        #endregion // Methods
    }
}
