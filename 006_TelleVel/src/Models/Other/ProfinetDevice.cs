using System;
using System.Linq;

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
            MacAddress = string.Join("-", BitConverter.GetBytes(nlcProfinetDevice.macAddress).Take(6).Reverse().Select(b => b.ToString("X2")));
            DeviceName = nlcProfinetDevice.deviceName;
            DeviceVendor = nlcProfinetDevice.deviceVendor;
            IpAddress = IpToString(nlcProfinetDevice.ipAddress);
            NetworkMask = IpToString(nlcProfinetDevice.netMask);
            Gateway = IpToString(nlcProfinetDevice.defaultGateway);
        }

        public Nlc.ProfinetDevice NlcProfinetDevice { get; }

        public string MacAddress { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVendor { get; set; }

        public string IpAddress { get; set; }

        public string NetworkMask { get; set; }

        public string Gateway { get; set; }

        /// <summary>
        /// 0xC0A80002 gives "192.168.0.2" (the reverse of BusAddressConverter.IpStringToUint).
        /// </summary>
        private static string IpToString(uint address)
        {
            return $"{address >> 24}.{(address >> 16) & 0xFF}.{(address >> 8) & 0xFF}.{address & 0xFF}";
        }
    }
}
