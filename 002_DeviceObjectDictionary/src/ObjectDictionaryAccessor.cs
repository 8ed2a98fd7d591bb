/*
 * Wraps the dictionary's immutable, index-addressed object registry so the communication layer can
 * receive it through IObjectDictionaryComm.
 */
using System.Collections.Immutable;

namespace DeviceObjectDictionary
{
    public class ObjectDictionaryAccessor
    {
        private readonly ImmutableArray<ObjectEntry> objectEntryRegistry;

        public ObjectDictionaryAccessor(ImmutableArray<ObjectEntry> objectEntryRegistry)
        {
            this.objectEntryRegistry = objectEntryRegistry;
        }
    }
}
