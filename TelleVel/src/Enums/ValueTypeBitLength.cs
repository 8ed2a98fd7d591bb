/*
 * Gives the bit width of the fixed-size integer ValueTypes, which is 8, 16 or 32.
 */
using System;

namespace TelleVel.Enums
{
    public static class ValueTypeBitLength
    {
        public static uint ToBitLength(this ValueTypes value)
        {
            switch (value)
            {
                case ValueTypes.I8:
                case ValueTypes.U8:
                    return 8u;
                case ValueTypes.I16:
                case ValueTypes.U16:
                    return 16u;
                case ValueTypes.I32:
                case ValueTypes.U32:
                    return 32u;
                // Bool, VS and any unnamed value have no width here and throw
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), "Value type bit length is out of gange");
            }
        }
    }
}
