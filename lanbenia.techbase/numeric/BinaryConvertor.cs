using System;
using System.Text;

namespace lanbenia.techbase.numeric
{
    /// <summary>
    /// Bit, byte order and hex text helpers for raw device values.
    /// </summary>
    public static class BinaryConvertor
    {
        /// <summary>
        /// Writes the bytes as upper-case hex pairs without separators ({0x0A, 0xFF} gives "0AFF").
        /// </summary>
        public static string ByteArrayToHexString(byte[] data)
        {
            if (data == null)
                return string.Empty;

            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                builder.Append(b.ToString("X2"));
            return builder.ToString();
        }

        /// <summary>
        /// Swaps the two bytes of the value (0x1234 gives 0x3412).
        /// </summary>
        public static ushort ChangeEndian(ushort value)
        {
            return (ushort)((value << 8) | (value >> 8));
        }

        /// <summary>
        /// Reads two bytes at the offset; big endian when <paramref name="bigEndian"/> is set, little endian otherwise.
        /// </summary>
        public static ushort ToUInt16(byte[] data, int offset, bool bigEndian)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (offset < 0 || offset + 2 > data.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));

            return bigEndian
                ? (ushort)((data[offset] << 8) | data[offset + 1])
                : (ushort)((data[offset + 1] << 8) | data[offset]);
        }

        /// <summary>
        /// True when the bit at the position (0 = least significant) is set.
        /// </summary>
        public static bool GetBit(uint value, int bit)
        {
            return ((value >> bit) & 1u) != 0;
        }

        /// <summary>
        /// Returns the value with the bit at the position set.
        /// </summary>
        public static ushort SetBit(ushort value, int bit)
        {
            return (ushort)(value | (1 << bit));
        }

        /// <summary>
        /// Returns the value with the bit at the position cleared.
        /// </summary>
        public static ushort ClearBit(ushort value, int bit)
        {
            return (ushort)(value & ~(1 << bit));
        }

        /// <summary>
        /// Replaces the bits of <paramref name="targetValue"/> selected by <paramref name="bitMask"/> shifted left by
        /// <paramref name="bitShift"/> with the same bits of <paramref name="valueToApply"/> shifted left by
        /// <paramref name="bitShift"/>; the other bits of the target stay.
        /// </summary>
        public static uint ModifyValueWithBitMask(uint targetValue, int valueToApply, uint bitMask, int bitShift = 0)
        {
            uint mask = bitMask << bitShift;
            return (targetValue & ~mask) | (((uint)valueToApply << bitShift) & mask);
        }
    }
}
