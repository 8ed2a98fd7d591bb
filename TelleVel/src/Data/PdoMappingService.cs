/*
 * Writes and reads the eight receive and eight transmit PDO configurations of a CANopen device
 * through its object dictionary, using the standard communication parameter objects at 0x1400
 * (receive) and 0x1800 (transmit) and their mapping objects 0x200 higher. Before writing, every
 * PDO is first marked invalid, and then only active entries are rewritten. Within each PDO the
 * mapping is written before the COB-ID, so a PDO only becomes valid once its final mapping is in
 * place. Reading fills the module entry's existing Rx and Tx data entries in place.
 */
using System;
using System.Linq;

using TelleVel.BootloaderCommands;
using TelleVel.Models.Other;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.Data
{
    public class PdoMappingService : IPdoMappingService
    {
        public void WritePdoSettings(
            PdoMappingModuleEntry pdoMappingModuleEntry)
        {
            // The connection is checked before validation, so an unconnected device raises the
            // general exception even when the settings are also invalid.
            if (pdoMappingModuleEntry.IsSystemDeviceConnectedAny())
            {
                if (pdoMappingModuleEntry.Validate())
                {
                    // Clearing first leaves every PDO that is inactive or null in the entry
                    // disabled on the device, because the loop below rewrites only active ones.
                    ClearPdoSettings(pdoMappingModuleEntry.GetZenneTraSystem().SystemDevice);

                    for (ushort i = 0; i < 8; i++)
                    {
                        if (pdoMappingModuleEntry.RxPdos[i] != null && pdoMappingModuleEntry.RxPdos[i].IsActive)
                            WritePdoCommunicationParameters(pdoMappingModuleEntry.GetZenneTraSystem().SystemDevice, pdoMappingModuleEntry.RxPdos[i], i);
                        if (pdoMappingModuleEntry.TxPdos[i] != null && pdoMappingModuleEntry.TxPdos[i].IsActive)
                            WritePdoCommunicationParameters(pdoMappingModuleEntry.GetZenneTraSystem().SystemDevice, pdoMappingModuleEntry.TxPdos[i], i);
                    }
                }
                else
                {
                    throw new ArgumentException(Properties.Resources.PdoMappingService_WritePdoSettings_PDO_settings_is_not_valid_);
                }
            }
            else
            {
                throw new Exception(Properties.Resources.PdoMappingService_WritePdoSettings_);
            }
        }

        public void ReadPdoSettings(
            PdoMappingModuleEntry moduleEntry)
        {
            if (moduleEntry.IsSystemDeviceConnectedAny())
            {
                // All eight slots of both RxPdos and TxPdos are passed on and dereferenced without
                // a null check, so every slot must hold an entry.
                for (ushort i = 0; i < 8; i++)
                {
                    ReadPdoCommunicationParameters(moduleEntry.GetZenneTraSystem().SystemDevice, moduleEntry.RxPdos[i], i);
                    ReadPdoCommunicationParameters(moduleEntry.GetZenneTraSystem().SystemDevice, moduleEntry.TxPdos[i], i);
                }
            }
            else
            {
                throw new Exception(Properties.Resources.PdoMappingService_WritePdoSettings_);
            }
        }

        /// <summary>
        /// Sets bit 31 of subindex 1, the COB-ID, on all sixteen communication objects; in CANopen
        /// that bit marks a PDO as invalid, and the rest of the COB-ID is kept.
        /// </summary>
        private void ClearPdoSettings(
            ISystemDevice systemDevice)
        {

            for (ushort i = 0; i < 8; i++)
            {
                var rxCommParamsIndex = (ushort)(0x1400 + i);
                var temp = systemDevice.ReadObject(rxCommParamsIndex, 1);
                systemDevice.WriteObjectEx(rxCommParamsIndex, 1, (int.MinValue | temp));
            }

            for (ushort i = 0; i < 8; i++)
            {
                var txCommParamsIndex = (ushort)(0x1800 + i);
                var temp = systemDevice.ReadObject(txCommParamsIndex, 1);
                systemDevice.WriteObjectEx(txCommParamsIndex, 1, (int.MinValue | temp));
            }
        }


        private void WritePdoCommunicationParameters(
            ISystemDevice systemDevice,
            PdoSettingsDataEntry dataEntry,
            ushort pdoIndex)
        {
            // For example, transmit PDO 2 gives 0x1400 + 2 + 0x400 = 0x1802, and its mapping
            // object is then 0x1A02.
            var index = (ushort)(0x1400 + pdoIndex + (dataEntry.IsRx ? 0 : 0x400));
            //Remapping needs to happen first. Otherwise when the subindex 1 is written with the CAN address
            //of the PDO that we are going to remap, the transmission of this PDO starts AFTER it has been written and causes a bus off
            ReMapPdo(systemDevice, dataEntry, index);

            // Masking with 0x7FFFFFFF drops the invalid bit that ClearPdoSettings set, leaving the
            // COB-ID the device currently holds.
            var subindexValue = (uint)(systemDevice.ReadObject(index, 1) & 0x7FFFFFFF);

            systemDevice.WriteObjectEx(index, 2, dataEntry.TransmissionType);

            if (dataEntry.IsRx == false) //Incoming PDO has no function for these parameters
            {
                systemDevice.WriteObjectEx(index, 3, dataEntry.InhibitTime);
                systemDevice.WriteObjectEx(index, 5, dataEntry.EventTimer);
                systemDevice.WriteObjectEx(index, 6, dataEntry.SyncStartValue);
            }

            //This needs to be the last write because, when the CanOpen address is written the sync counter will be reset so anything written
            //form now, till the next sync will be invalid !!
            if (dataEntry.CobID.IsFixedCobId)
                subindexValue = dataEntry.IsActive ? subindexValue : subindexValue | 0x80000000;
            else
                subindexValue = dataEntry.IsActive ? dataEntry.CobID.Value : dataEntry.CobID.Value | 0x80000000;

            systemDevice.WriteObjectEx(index, 1, (int)subindexValue);
        }

        private void ReMapPdo(
            ISystemDevice systemDevice,
            PdoSettingsDataEntry dataEntry,
            ushort index)
        {
            // Adds 0x200 to move from the communication object to the matching mapping object, for
            // example from 0x1400 to 0x1600 or from 0x1802 to 0x1A02.
            var remapIndex = (ushort)(index + 0x200);

            // Setting the entry count to 0 first disables the mapping while its subindices are
            // rewritten.
            systemDevice.WriteObjectEx(remapIndex, 0, 0);
            // With three mapped objects, subindices 1 to 3 receive mapping parameters, 4 to 8 are
            // zeroed, and subindex 0 is then set to 3.
            for (byte i = 0; i < 8; i++)
            {
                if (i < dataEntry.MappedObjects.Count)
                {
                    systemDevice.WriteObjectEx(remapIndex, (byte)(i + 1), dataEntry.MappedObjects[i].ToPdoMappingParameter());
                }
                else
                {
                    systemDevice.WriteObjectEx(remapIndex, (byte)(i + 1), 0);
                }
            }

            systemDevice.WriteObjectEx(remapIndex, 0, dataEntry.MappedObjects.Count);
        }

        private void ReadPdoCommunicationParameters(
            ISystemDevice systemDevice,
            PdoSettingsDataEntry dataEntry,
            int pdoIndex)
        {
            var index = (ushort)(0x1400 + pdoIndex + (dataEntry.IsRx ? 0 : 0x400));
            var remapIndex = (ushort)(index + 0x200);

            // The raw value is stored, so an invalid PDO keeps bit 31 set in CobID.Value.
            dataEntry.CobID.Value = (uint)systemDevice.ReadObject(index, 1);
            dataEntry.TransmissionType = (byte)systemDevice.ReadObject(index, 2);

            if (dataEntry.IsRx == false)
            {
                dataEntry.InhibitTime = (ushort)systemDevice.ReadObject(index, 3);
                dataEntry.EventTimer = (ushort)systemDevice.ReadObject(index, 5);
            }

            dataEntry.MappedObjects.Clear();
            var count = systemDevice.ReadObject(remapIndex, 0);
            // Subindex 0 of the mapping object gives the number of mapped entries; each entry is
            // decoded into a CanAddress and named from the device dictionary.
            for (byte i = 1; i <= count; i++)
            {
                var value = new CanAddress(systemDevice.ReadObject(remapIndex, i));
                value.Description = systemDevice.DeviceDictionary.GetObject(value.Index, value.SubIndex).Name;
                dataEntry.MappedObjects.Add(value);
            }
        }
    }
}
