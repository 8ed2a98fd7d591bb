/*
 * Turns a CanBusBaudrate value into its localized display text from the project resources, with
 * one resource string for each listed rate.
 */
using lanbenia.pnds.model.enums;
using DorlaDor.Properties;

namespace DorlaDor
{
    /// <summary>
    /// This static class Contain Extension functions for the usb_ruc_interface.model.CanBusBaudrateType
    /// </summary>
    public static class CanBusBaudrateTypeExtension
    {
        /// <summary>
        /// Return the given Baudrate type as string e.g "1000Kbps"
        /// </summary>
        public static string GetAsString(this lanbenia.pnds.model.enums.CanBusBaudrate baudrate)
        {
            switch (baudrate)
            {
                case CanBusBaudrate.Baud_1000K: return Resources.CanBusBaudrateTypeExtension_GetAsString__1Mbps;
                case CanBusBaudrate.Baud_500K: return Resources.CanBusBaudrateTypeExtension_GetAsString__500Kbps;
                case CanBusBaudrate.Baud_250K: return Resources.CanBusBaudrateTypeExtension_GetAsString__250Kbps;
                case CanBusBaudrate.Baud_125K: return Resources.CanBusBaudrateTypeExtension_GetAsString__125Kbps;
                case CanBusBaudrate.Baud_50K: return Resources.CanBusBaudrateTypeExtension_GetAsString__50Kbps;
                case CanBusBaudrate.Baud_20K: return Resources.CanBusBaudrateTypeExtension_GetAsString__20Kbps;
                case CanBusBaudrate.Baud_10K: return Resources.CanBusBaudrateTypeExtension_GetAsString__10Kbps;
                // Any value not listed above, including a number cast to the enum without a
                // matching name, yields an empty string instead of an exception.
                default: return string.Empty;
            }
        }
    }
}
