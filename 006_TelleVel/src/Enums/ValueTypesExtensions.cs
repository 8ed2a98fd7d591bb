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
                    return ObjectEntryDataType.UNSIGNED8;
                case ValueTypes.U16:
                    return ObjectEntryDataType.UNSIGNED16;
                case ValueTypes.U32:
                    return ObjectEntryDataType.UNSIGNED32;
                case ValueTypes.I8:
                    return ObjectEntryDataType.INTEGER8;
                case ValueTypes.I16:
                    return ObjectEntryDataType.INTEGER16;
                case ValueTypes.I32:
                    return ObjectEntryDataType.INTEGER32;
                case ValueTypes.VS:
                    return ObjectEntryDataType.VisibleString;
                default:
                    return ObjectEntryDataType.INTEGER16;
            }
        }
    }
}
