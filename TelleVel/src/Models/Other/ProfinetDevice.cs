using System;
using System.Linq;
using TelleVel.Data.Utils;
using TelleVel.Models.DataEntries;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// A Profinet device found on the bus, with its addresses as text for the bus settings tab,
    /// and the library's record that blink, reset and setup are sent with.
    /// </summary>
    public class ProfinetDevice
    {
        public ProfinetDevice()
        {
        }

        public ProfinetDevice(Nlc.ProfinetDevice nlcProfinetDevice)
        {
            NlcProfinetDevice = nlcProfinetDevice;
            MacAddress = BusAddressConverter.MacAddressToString(BitConverter.GetBytes(nlcProfinetDevice.macAddress).Take(6).Reverse().ToArray());
            DeviceName = nlcProfinetDevice.deviceName;
            DeviceVendor = nlcProfinetDevice.deviceVendor;
            IpAddress = EthernetSettingsDataEntry.CastUintToIpIpv4(nlcProfinetDevice.ipAddress);
            NetworkMask = EthernetSettingsDataEntry.CastUintToIpIpv4(nlcProfinetDevice.netMask);
            Gateway = EthernetSettingsDataEntry.CastUintToIpIpv4(nlcProfinetDevice.defaultGateway);
        }

        public Nlc.ProfinetDevice NlcProfinetDevice { get; }

        public string MacAddress { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVendor { get; set; }

        public string IpAddress { get; set; }

        public string NetworkMask { get; set; }

        public string Gateway { get; set; }
    }
}
