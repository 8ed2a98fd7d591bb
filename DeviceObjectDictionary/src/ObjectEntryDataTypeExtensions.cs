/*
 * Derives the bit width, all-ones mask and hex maximum text of an ObjectEntryDataType. BitMask
 * builds on BitLength, and MaxValueAsHexString builds on BitMask.
 */
using DeviceObjectDictionary.Properties;

namespace DeviceObjectDictionary
{
    /// <summary>
    /// Various extensions for easy access to important object dictionary enum metadata.
    /// </summary>
    public static class ObjectEntryDataTypeExtensions
    {
        /// <summary>
        /// Types without a fixed width, such as VS, OS, DOMAIN, Invalid and UNKNOWN, give 0.
        /// </summary>
        static public byte BitLength(this ObjectEntryDataType value)
        {
            return value switch
            {
                ObjectEntryDataType.Bool => 1,
                ObjectEntryDataType.U8 => 8,
                ObjectEntryDataType.U16 => 16,
                ObjectEntryDataType.U32 => 32,
                ObjectEntryDataType.I8 => 8,
                ObjectEntryDataType.I16 => 16,
                ObjectEntryDataType.I32 => 32,
                ObjectEntryDataType.REAL32 => 32,
                ObjectEntryDataType.N2 => 16,
                ObjectEntryDataType.N4 => 32,
                ObjectEntryDataType.V2 => 16,
                ObjectEntryDataType.X2 => 16,
                ObjectEntryDataType.X4 => 32,
                _ => 0
            };
        }

        static public uint BitMask(this ObjectEntryDataType value)
        {
            // Shifts a 64-bit one so that a width of 32 works: (1UL << 32) - 1 is 0xFFFFFFFF. An
            // int shift by 32 would shift by 0. A width of 0 yields 0, and the method then returns
            // 0x0000_0020 instead.
            var result = (1UL << value.BitLength()) - 1;

            if (result == 0)
            {
                return 0x0000_0020;
            }

            return (uint)result;
        }

        static public string MaxValueAsHexString(this ObjectEntryDataType value)
        {
            // For U16 the mask is 0xFFFF, so the raw text is "FFFF" before the resource format
            // wraps it.
            var maxValueHexRaw = value.BitMask().ToString("X");

            return string.Format(Resources.ObjectEntryDataTypeExtensions_MaxValueAsHexString__0x_0_, maxValueHexRaw);
        }
    }
}
