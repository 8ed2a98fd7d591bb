using lanbenia.pnds.model.enums;
using DorlaDor.Properties;

namespace DorlaDor
{
    /// <summary>
    /// This static class Contain Extension functions for the usb_ruc_interface.model.ModbusRtuBaudrateType
    /// </summary>
    public static class ModbusRtuBaudrateTypeExtension
    {
        /// <summary>
        /// Return the given Baudrate type as string e.g "500000bps"
        /// </summary>
        public static string GetAsString(this ModbusRtuBaudrate baudrate)
        {
            return ((uint)baudrate).ToString() + Resources.ModbusRtuBaudrateTypeExtension_GetAsString_bps;
        }
    }
}
