/*
 * Maps a bus type to the descriptor key that holds a device's bus address on that bus, such as a
 * CANopen node ID, a Modbus RTU address, a USB hub port, an EtherCAT slave or an IP address. The
 * nested Secondary class gives a second key, the MAC address, for the IP-based buses only. Bus
 * types with no key return a localized resource string instead of throwing, so callers get a
 * string back in every case.
 */
using TelleVel.Properties;

using DorlaDor;

namespace TelleVel.Data
{
    public static class DeviceDescriptorBusIdKeys
    {
        public const string CanOpenNodeId = "NodeID";
        public const string ModbusRtuAddress = "ModbusRtuAddress";
        public const string UsbHubPort = "UsbHubPort";
        public const string EtherCATSlave = "Slave";
        public const string IpAddress = "IpAddress";

        public static string GetKey(
            BusType busType)
        {
            switch (busType)
            {
                case BusType.CAN_BUS:
                    return CanOpenNodeId;

                case BusType.MODBUS_RTU:
                    return ModbusRtuAddress;

                case BusType.USB:
                    return UsbHubPort;

                // All three IP-based buses share one primary key, so an IP address alone does not
                // tell which of them a device uses.
                case BusType.MODBUS_TCP:
                case BusType.RESTFUL:
                case BusType.PROFINET:
                    return IpAddress;

                case BusType.ETHERCAT:
                    return EtherCATSlave;
                default:
                    // Unmatched bus types fall through to the resource string rather than an
                    // exception, so a caller must compare against it to detect that no key exists.
                    return Resources.DeviceDescriptorBusIdKeys_GetKey_INVALID;
            }
        }

        public static class Secondary
        {
            public const string MacAddress = "MacAddress";

            public static string GetKey(
                BusType busType)
            {
                switch (busType)
                {
                    case BusType.MODBUS_TCP:
                    case BusType.RESTFUL:
                    case BusType.PROFINET:
                        // These are the same three buses that map to IpAddress, so each
                        // IP-addressed device can also be keyed by MAC.
                        return MacAddress;
                    default:
                        return Resources.DeviceDescriptorBusIdKeys_GetKey_INVALID;
                }
            }
        }
    }
}
