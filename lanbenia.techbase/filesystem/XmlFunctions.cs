using System.IO;
using System.Xml.Serialization;

namespace lanbenia.techbase.filesystem
{
    public static class XmlFunctions
    {
        /// <summary>
        /// Deserializes an object of type T from XML text.
        /// </summary>
        public static T LoadString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
