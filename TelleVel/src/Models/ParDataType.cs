/*
 * Returns the bit width for an integer type name and ignores case through ToUpper. Any other name
 * throws InvalidOperationException, and a null name throws NullReferenceException.
 */
using System;

namespace TelleVel.Models
{
    public static class ParDataType
    {
        public static uint Length(string dataType)
        {
            switch (dataType.ToUpper())
            {
                case "I8": // Integer8
                case "U8": // Unsinged8
                    return 8u;

                case "I16": // Integer16
                case "U16": // Unsigned16
                    return 16u;

                case "I32": // Integer32
                case "U32": // Unsigned32
                    return 32u;

                default:
                    throw new InvalidOperationException("not regular type");
            }
        }
    }
}
