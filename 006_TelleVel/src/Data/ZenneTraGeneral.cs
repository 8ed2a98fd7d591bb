using System.Collections.Generic;

using DeviceObjectDictionary;

namespace TelleVel.Data
{
    //Static data source for enums frequently used throughout the application,
    public static class ZenneTraGeneral
    {
        public static List<string> GetSupportedOdTypesStringList()
        {
            var result = new List<string>();

            result.Add(ObjectEntryDataType.Boolean.ToString());
            result.Add(ObjectEntryDataType.Int8.ToString());
            result.Add(ObjectEntryDataType.Int16.ToString());
            result.Add(ObjectEntryDataType.Int32.ToString());
            result.Add(ObjectEntryDataType.UInt8.ToString());
            result.Add(ObjectEntryDataType.UInt16.ToString());
            result.Add(ObjectEntryDataType.UInt32.ToString());
            result.Add(ObjectEntryDataType.Real32.ToString());
            result.Add(ObjectEntryDataType.Real64.ToString());
            result.Add(ObjectEntryDataType.VisibleString.ToString());
            result.Add(ObjectEntryDataType.Int24.ToString());
            result.Add(ObjectEntryDataType.Int40.ToString());
            result.Add(ObjectEntryDataType.Int48.ToString());
            result.Add(ObjectEntryDataType.UInt24.ToString());
            result.Add(ObjectEntryDataType.UInt40.ToString());

            return result;
        }
    }
}
