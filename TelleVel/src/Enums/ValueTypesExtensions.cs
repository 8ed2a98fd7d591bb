/*
 * Maps ValueTypes back to the DorlaDor ObjectEntryDataType of the same name, the reverse of
 * ToValueTypes.
 */
using DorlaDor;

namespace TelleVel.Enums
{
    public static class ValueTypesExtensions
    {
        public static ObjectEntryDataType ToObjectEntryDataType(this ValueTypes value)
        {
            switch (value)
            {
                case ValueTypes.U8:
                    return ObjectEntryDataType.U8;
                case ValueTypes.U16:
                    return ObjectEntryDataType.U16;
                case ValueTypes.U32:
                    return ObjectEntryDataType.U32;
                case ValueTypes.I8:
                    return ObjectEntryDataType.I8;
                case ValueTypes.I16:
                    return ObjectEntryDataType.I16;
                case ValueTypes.I32:
                    return ObjectEntryDataType.I32;
                case ValueTypes.VS:
                    return ObjectEntryDataType.VS;
                // Bool has no case above and falls through to I16, so a Bool round-trips through
                // ToValueTypes as I16, not Bool.
                default:
                    return ObjectEntryDataType.I16;
            }
        }
    }
}
