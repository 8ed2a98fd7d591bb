/*
 * Lookups on the loaded object dictionary: a sub entry by index and sub index, and the product codes and
 * software versions the dictionary supports, taken from the default values of 0x1018:02 (product code) and
 * 0x100A (manufacturer software version).
 */
using System.Collections.Generic;
using System.Linq;

namespace DeviceObjectDictionary
{
    public partial class ObjectDictionary
    {
        /// <summary>
        /// The sub entry at the given index and sub index, or null if the dictionary has none.
        /// </summary>
        public ObjectSubEntryBase GetObject(ushort index, byte subIndex)
        {
            return objectEntryRegistry[index]?.SubEntries.FirstOrDefault(s => s.SubIndex == subIndex);
        }

        public bool IsObjectExist(ushort index, byte subIndex)
        {
            return GetObject(index, subIndex) != null;
        }

        public List<string> GetSupportedProductCodes()
        {
            return GetObject(0x1018, 0x02)?.DefaultValues?.Values.ToList() ?? new List<string>();
        }

        public List<string> GetSupportedSoftwareVersions()
        {
            return GetObject(0x100A, 0x00)?.DefaultValues?.Values
                .Select(v => string.Format(Properties.Resources.ObjectDictionary_GetSupportedSoftwareVersions__0_, v)).ToList() ?? new List<string>();
        }
    }
}
