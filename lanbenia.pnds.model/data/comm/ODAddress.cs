/*
 * Holds an object dictionary address as a 16-bit index and an 8-bit sub-index, with a flag for no
 * address, and converts it to and from text such as "0x2500:20". FromString reads both halves as
 * hex, with or without a 0x prefix, so it reads back what ToString writes.
 */
using System;
using System.Globalization;

namespace lanbenia.pnds.model.data.comm
{
    /// <summary>
    /// Address of an object dictionary entry: index and sub-index.
    /// </summary>
    [Serializable]
    public class ODAddress
    {
        public ODAddress()
        {
            // Only this constructor sets Empty, so an address built from numbers is never empty,
            // even 0x0000:00.
            Empty = true;
        }

        public ODAddress(ushort index, byte subIndex)
        {
            Index = index;
            SubIndex = subIndex;
        }

        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        /// <summary>
        /// True when no entry is chosen.
        /// </summary>
        public bool Empty { get; set; }

        /// <summary>
        /// Parses the text written by <see cref="ToString"/> ("0x2500:20", hexadecimal).
        /// </summary>
        public static ODAddress FromString(string text)
        {
            string[] parts = text.Split(':');
            // Text without exactly one colon, such as "2500" or "0x2500:20:1", throws here.
            if (parts.Length != 2)
                throw new FormatException(text);
            // A half beyond its type's range throws OverflowException; for example, sub-index
            // "100" is 256.
            return new ODAddress(ushort.Parse(TrimHex(parts[0]), NumberStyles.HexNumber), byte.Parse(TrimHex(parts[1]), NumberStyles.HexNumber));
        }

        private static string TrimHex(string text)
        {
            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
        }

        public override string ToString() => $"0x{Index:X4}:{SubIndex:X2}";

        /// <summary>
        /// Empty counts in equality, so an empty address and new ODAddress(0, 0) differ.
        /// </summary>
        public override bool Equals(object obj) => obj is ODAddress other && other.Empty == Empty && other.Index == Index && other.SubIndex == SubIndex;

        /// <summary>
        /// Example: 0x2500:20 gives (0x2500 &lt;&lt; 8) | 0x20 = 0x250020, which is distinct for
        /// every index and sub-index pair; all empty addresses share -1.
        /// </summary>
        public override int GetHashCode() => Empty ? -1 : (Index << 8) | SubIndex;
    }
}
