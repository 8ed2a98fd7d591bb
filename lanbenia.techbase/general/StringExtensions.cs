using System;

namespace lanbenia.techbase.general
{
    /// <summary>
    /// Helpers on display-format texts.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when the display format names a hexadecimal format (HEX, HEX2, HEX4, HEX8, HEXDP16U, ...).
        /// </summary>
        public static bool IsHexNumber(this string format)
        {
            return format != null && format.StartsWith("HEX", StringComparison.OrdinalIgnoreCase);
        }
    }
}
