/*
 * Supplies the object dictionary data types the application supports, as a list of their enum
 * names.
 */
using System.Collections.Generic;

using DeviceObjectDictionary;

namespace TelleVel.Data
{
    //Static data source for enums frequently used throughout the application,
    public static class ZenneTraGeneral
    {
        /// <summary>
        /// Builds a new list on every call, so callers may change it freely; the order is fixed by
        /// the Add calls, and each string is the enum member's own name with its declared casing,
        /// such as REAL32 and Real64.
        /// </summary>
        public static List<string> GetSupportedOdTypesStringList()
        {
            var result = new List<string>();

            result.Add(ObjectEntryDataType.Bool.ToString());
            result.Add(ObjectEntryDataType.I8.ToString());
            result.Add(ObjectEntryDataType.I16.ToString());
            result.Add(ObjectEntryDataType.I32.ToString());
            result.Add(ObjectEntryDataType.U8.ToString());
            result.Add(ObjectEntryDataType.U16.ToString());
            result.Add(ObjectEntryDataType.U32.ToString());
            result.Add(ObjectEntryDataType.REAL32.ToString());
            result.Add(ObjectEntryDataType.Real64.ToString());
            result.Add(ObjectEntryDataType.VS.ToString());
            result.Add(ObjectEntryDataType.Int24.ToString());
            result.Add(ObjectEntryDataType.Int40.ToString());
            result.Add(ObjectEntryDataType.Int48.ToString());
            result.Add(ObjectEntryDataType.UInt24.ToString());
            result.Add(ObjectEntryDataType.UInt40.ToString());

            return result;
        }
    }
}
