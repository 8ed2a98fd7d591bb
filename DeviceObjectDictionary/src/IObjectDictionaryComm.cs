/*
 * Receives the accessor that ObjectDictionary's constructor creates once all objects are loaded.
 */
namespace DeviceObjectDictionary
{
    public interface IObjectDictionaryComm
    {
        void SetObjectDictionaryAccessor(ObjectDictionaryAccessor accessor);
    }
}
