/*
 * Wraps the dictionary's immutable, index-addressed object registry so the communication layer can
 * receive it through IObjectDictionaryComm.
 */
using System.Collections.Immutable;
using System.Linq;

namespace DeviceObjectDictionary
{
    public class ObjectDictionaryAccessor
    {
        private readonly ImmutableArray<ObjectEntry> objectEntryRegistry;

        public ObjectDictionaryAccessor(ImmutableArray<ObjectEntry> objectEntryRegistry)
        {
            this.objectEntryRegistry = objectEntryRegistry;
        }

        /// <summary>
        /// The sub entry at the given index and sub index, or null if the dictionary has none.
        /// </summary>
        public ObjectSubEntryBase GetObject(ushort index, byte subIndex)
        {
            return objectEntryRegistry[index]?.SubEntries.FirstOrDefault(s => s.SubIndex == subIndex);
        }
    }
}
