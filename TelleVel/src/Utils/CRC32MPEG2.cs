/*
 * Computes a CRC with polynomial 0x04C11DB7 over byte ranges, fed as 32-bit words. The running
 * value lives in the shared static result, so Reset must come before each new checksum.
 */
using System;

namespace TelleVel.Utils
{
    public static class CRC32MPEG2
    {
        public static UInt32 result = 0xFFFFFFFF;

        private static UInt32 polynom = 0x04C11DB7;

        public static void Reset() => result = 0xFFFFFFFF;

        private static uint Crc32(uint crc, uint Data)
        {
            crc ^= Data;

            for (int i = 0; i < 32; i++)
            {
                if ((crc & 0x80000000) != 0)
                    crc = (crc << 1) ^ polynom;
                else
                    crc <<= 1;
            }

            return crc;
        }

        public static void CalculateChecksum(byte[] bytes, int off, int len)
        {
            var data = new byte[4];
            for (int i = off; i < off + len; i += 4)
            {
                Array.Clear(data, 0, 4);
                // A last chunk under four bytes is zero-padded by the Clear above; e.g. len 6
                // gives one full word, then two bytes and two zeros.
                Array.Copy(bytes, i, data, 0, Math.Min(4, off + len - i));
                result = Crc32(result, BitConverter.ToUInt32(data, 0));
            }
        }
    }
}
