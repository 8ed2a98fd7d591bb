/*
 * Maps the root ObjectDictionary XML element to a list of entries, each read from an ObjectEntry
 * item inside an Object element.
 */
namespace DeviceObjectDictionary.Helpers
{
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    [System.Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "ObjectDictionary")]
    public class ObjectDictionaryHelper
    {
        /// <summary>
        /// Starts empty, so the list is never null when the Object element is absent.
        /// </summary>
        [System.Xml.Serialization.XmlArray("Object")]
        [System.Xml.Serialization.XmlArrayItem("ObjectEntry")]
        public Collection<ObjectEntryHelper> Objects { get; set; } = new Collection<ObjectEntryHelper> { };

    }
}
