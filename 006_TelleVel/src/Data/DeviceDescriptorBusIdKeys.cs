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
                case BusType.CANopen:
                    return CanOpenNodeId;

                case BusType.Modbus:
                    return ModbusRtuAddress;

                case BusType.USB:
                    return UsbHubPort;

                case BusType.TCP:
                case BusType.SocketCAN:
                case BusType.CanEth:
                    return IpAddress;

                case BusType.EtherCAT:
                    return EtherCATSlave;
                default:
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
                    case BusType.TCP:
                    case BusType.SocketCAN:
                    case BusType.CanEth:
                        return MacAddress;
                    default:
                        return Resources.DeviceDescriptorBusIdKeys_GetKey_INVALID;
                }
            }
        }
    }
}
