using DorlaDor;

namespace TelleVel.Enums
{
    public static class ObjectEntryDataTypeExtensions
    {
        public static ValueTypes ToValueTypes(this ObjectEntryDataType value)
        {
            switch (value)
            {
                case ObjectEntryDataType.UNSIGNED8:
                    return ValueTypes.U8;
                case ObjectEntryDataType.UNSIGNED16:
                    return ValueTypes.U16;
                case ObjectEntryDataType.UNSIGNED32:
                    return ValueTypes.U32;
                case ObjectEntryDataType.INTEGER8:
                    return ValueTypes.I8;
                case ObjectEntryDataType.INTEGER16:
                    return ValueTypes.I16;
                case ObjectEntryDataType.INTEGER32:
                    return ValueTypes.I32;
                case ObjectEntryDataType.VisibleString:
                    return ValueTypes.VS;
                default:
                    return ValueTypes.I16;
            }
        }
    }
}
