/*
 * Splits a console line into a command word, an object index, a sub index and, for writes, a
 * value, then reads or writes that object on the device and wraps the result in a ConsoleResponse.
 * Malformed input gives a WARNING carrying the usage text, any exception from the device gives an
 * ERROR prefixed with the object address, and success gives DEFAULT.
 */
using System;
using System.Globalization;
using DeviceObjectDictionary;
using lanbenia.pnds.model.console;
using lanbenia.pnds.model.enums.console;

namespace TelleVel.Data.Utils
{
    /// <summary>
    /// Runs one line of the CANopen console on a device:
    /// "r index subindex" reads an object, "w index subindex value" writes a number.
    /// Numbers are decimal or hexadecimal with 0x; the sub index may be left out for 0.
    /// </summary>
    public static class CanConsoleCommand
    {
        public const string Usage = "Commands: r <index> [<subindex>], w <index> <subindex> <value>";

        public static ConsoleResponse Execute(ISystemDevice device, string command)
        {
            string[] words = (command ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A read takes two or three words, so "r 0x1000" reads sub index 0; a write needs
            // exactly four.
            bool read = words.Length is 2 or 3 && (words[0] == "r" || words[0] == "read");
            bool write = words.Length == 4 && (words[0] == "w" || words[0] == "write");
            // Short-circuiting means words[1] is only read once read or write has proved there are
            // at least two words.
            if (!(read || write)
                || !TryParse(words[1], 0, ushort.MaxValue, out long index)
                || !TryParse(words.Length > 2 ? words[2] : "0", 0, byte.MaxValue, out long subIndex))
            {
                return Reply(ConsoleResponseType.WARNING, Usage);
            }
            // For example, index 4096 with sub index 1 gives "0x1000:01".
            string address = string.Format(CultureInfo.InvariantCulture, "0x{0:X4}:{1:X2}", index, subIndex);
            try
            {
                if (write)
                {
                    // Negative numbers and unsigned 32-bit ones both fit the written 32 bits.
                    if (!TryParse(words[3], int.MinValue, uint.MaxValue, out long value))
                    {
                        return Reply(ConsoleResponseType.WARNING, Usage);
                    }
                    // The unchecked cast keeps the 32 bits, so 4294967295 is sent as -1.
                    device.WriteObjectEx((ushort)index, (byte)subIndex, unchecked((int)value));
                    return Reply(ConsoleResponseType.DEFAULT, address + " written");
                }
                // A null dictionary makes this comparison false, so the object is read as a
                // number; only VS entries are read as text.
                if (device.DeviceDictionary?.GetObjectDataType((ushort)index, (byte)subIndex) == ObjectEntryDataType.VS)
                {
                    return Reply(ConsoleResponseType.DEFAULT, address + " = " + device.ReadString((ushort)index, (byte)subIndex));
                }
                int number = device.ReadObject((ushort)index, (byte)subIndex);
                // For example, 255 is shown as "0x1000:01 = 255 (0xFF)".
                return Reply(ConsoleResponseType.DEFAULT, string.Format(CultureInfo.InvariantCulture, "{0} = {1} (0x{1:X})", address, number));
            }
            catch (Exception ex)
            {
                return Reply(ConsoleResponseType.ERROR, address + ": " + ex.Message);
            }
        }

        private static bool TryParse(string text, long min, long max, out long value)
        {
            // The hex form takes no sign, and the decimal form takes a leading sign but no "0x".
            bool parsed = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
                : long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            // The range is checked after parsing, so index 0x10000 fails because it exceeds
            // ushort.MaxValue.
            return parsed && value >= min && value <= max;
        }

        private static ConsoleResponse Reply(ConsoleResponseType type, string text) => new ConsoleResponse { Type = type, Text = text };
    }
}
