/*
 * Binds a sub entry to the CLR type T that ObjectDictionary picks from the data type; all metadata
 * is passed on to ObjectSubEntryBase, which holds it.
 */
using lanbenia.pnds.model.enums;
using System.Xml.Serialization;

namespace DeviceObjectDictionary
{
    public class ObjectSubEntry<T> : ObjectSubEntryBase
    {
        internal ObjectSubEntry(
            ObjectEntry parent,
            T value,
            string name,
            byte subIndex,
            ObjectEntryDataType dataType,
            uint bitLength,
            ObjectAccess access,
            ObjectPdoMapping pdoMapping) : base(parent, name, subIndex, dataType, bitLength, access, pdoMapping)
        {
        }
    }
}
