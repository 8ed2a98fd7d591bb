/*
 * Maps each DorlaDor ObjectEntryDataType member to the ValueTypes member of the same name.
 */
using DorlaDor;

namespace TelleVel.Enums
{
    public static class ObjectEntryDataTypeExtensions
    {
        public static ValueTypes ToValueTypes(this ObjectEntryDataType value)
        {
            switch (value)
            {
                case ObjectEntryDataType.U8:
                    return ValueTypes.U8;
                case ObjectEntryDataType.U16:
                    return ValueTypes.U16;
                case ObjectEntryDataType.U32:
                    return ValueTypes.U32;
                case ObjectEntryDataType.I8:
                    return ValueTypes.I8;
                case ObjectEntryDataType.I16:
                    return ValueTypes.I16;
                case ObjectEntryDataType.I32:
                    return ValueTypes.I32;
                case ObjectEntryDataType.VS:
                    return ValueTypes.VS;
                // Any member not listed above becomes I16 rather than throwing, so a caller cannot
                // tell it apart from a real I16.
                default:
                    return ValueTypes.I16;
            }
        }
    }
}
