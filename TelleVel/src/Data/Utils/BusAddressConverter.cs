using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace TelleVel.Data.Utils
{
    public static class BusAddressConverter
    {
        /// <summary>
        /// "192.168.0.2" gives 0xC0A80002. Anything but four dotted decimal bytes throws FormatException.
        /// </summary>
        public static uint IpStringToUint(string ipAddress)
        {
            string[] parts = (ipAddress ?? string.Empty).Split('.');
            if (parts.Length != 4 || !IPAddress.TryParse(ipAddress, out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new FormatException(ipAddress);
            }
            return address.GetAddressBytes().Aggregate(0u, (value, b) => (value << 8) | b);
        }

        /// <summary>
        /// Six bytes give "01-02-03-04-05-06", the form PhysicalAddress.Parse reads back.
        /// </summary>
        public static string MacAddressToString(byte[] macAddress)
        {
            return BitConverter.ToString(macAddress);
        }
    }
}
