/*
 * Maps each BusType to a display string from the Resources class and maps such a string back to
 * its BusType. FromString does not keep its own table. It calls AsString for each known member and
 * compares with ordinal string equality. So a name converts back only if it matches the current
 * resource text exactly, and any other input, including null, yields UNKNOWN.
 */
using DorlaDor.Properties;

namespace DorlaDor
{
    public static class BusTypeTypeExtension
    {
        public static string AsString(this BusType busType)
        {
            switch (busType)
            {
                case BusType.CAN_BUS:
                    return Resources.BusTypeTypeExtension_AsString_CAN_Bus;
                case BusType.MODBUS_RTU:
                    return Resources.BusTypeTypeExtension_AsString_Modbus_RTU;
                case BusType.MODBUS_TCP:
                    return Resources.BusTypeTypeExtension_AsString_Modbus_TCP;
                case BusType.USB:
                    return Resources.BusTypeTypeExtension_AsString_USB;
                case BusType.RESTFUL:
                    return Resources.BusTypeTypeExtension_AsString_Ethernet__REST_;
                case BusType.PROFINET:
                    return Resources.BusTypeTypeExtension_AsString_Profinet;
                case BusType.ETHERCAT:
                    return Resources.BusTypeTypeExtension_AsString_EtherCAT;
                // Any value without its own case, including UNKNOWN, falls through to the unknown
                // label.
                default:
                    return Resources.BusTypeTypeExtension_AsString_Unknown;
            }
        }

        /// <summary>
        /// The first matching member wins, so the order of the checks matters only if two resource
        /// strings were equal.
        /// </summary>
        public static BusType FromString(string busTypeStr)
        {
            if (busTypeStr == BusType.CAN_BUS.AsString())
                return BusType.CAN_BUS;
            if (busTypeStr == BusType.MODBUS_RTU.AsString())
                return BusType.MODBUS_RTU;
            if (busTypeStr == BusType.MODBUS_TCP.AsString())
                return BusType.MODBUS_TCP;
            if (busTypeStr == BusType.USB.AsString())
                return BusType.USB;
            if (busTypeStr == BusType.RESTFUL.AsString())
                return BusType.RESTFUL;
            if (busTypeStr == BusType.PROFINET.AsString())
                return BusType.PROFINET;
            if (busTypeStr == BusType.ETHERCAT.AsString())
                return BusType.ETHERCAT;

            // The unknown label itself matches no check, so it also maps back to UNKNOWN, keeping
            // the round trip consistent.
            return BusType.UNKNOWN;
        }
    }
}
