using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace lanbenia.pnds.model.files.od
{
    /// <summary>
    /// An object dictionary XML file as written: objects and their sub entries, every field kept as its raw text.
    /// Root ObjectDictionary, objects in Object/ObjectEntry, sub entries in Sub/SubEntry.
    /// </summary>
    [XmlRoot("ObjectDictionary")]
    public class ObjectDictionaryFile
    {
        [XmlArray("Object")]
        [XmlArrayItem("ObjectEntry")]
        public List<RawObjectEntry> Objects { get; set; } = new List<RawObjectEntry>();

        /// <summary>
        /// The sub entry at the given index and sub index (hex texts such as "0x2000" and "0x0A"), or null.
        /// </summary>
        public RawSubEntry GetRawSubEntry(string index, string subIndex)
        {
            ushort i = (ushort)ParseNumber(index);
            byte s = Convert.ToByte(subIndex, 16);
            return Objects.FirstOrDefault(o => ParseNumber(o.Index) == i)?.Sub.FirstOrDefault(e => Convert.ToByte(e.SubIndex, 16) == s);
        }

        /// <summary>
        /// Reads a number written in decimal or, with a 0x prefix, in hex.
        /// </summary>
        public static long ParseNumber(string text)
        {
            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt64(text.Substring(2), 16) : long.Parse(text);
        }
    }

    public class RawObjectEntry
    {
        public string Index { get; set; }
        public string Name { get; set; }
        public bool IsPrivate { get; set; }
        public string DataType { get; set; }
        public string MaxSubIndex { get; set; }
        public string ObjectCode { get; set; }
        public string Saveable { get; set; }

        [XmlArray("Sub")]
        [XmlArrayItem("SubEntry")]
        public List<RawSubEntry> Sub { get; set; } = new List<RawSubEntry>();
    }

    public class RawSubEntry
    {
        public string SubIndex { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Access { get; set; }
        public string PdoMapping { get; set; }
        public string BitLength { get; set; }
        public string ValueDec { get; set; }
        public string ValueHex { get; set; }

        [XmlArray("DefaultValues")]
        [XmlArrayItem("DefaultValue")]
        public List<RawDefaultValue> DefaultValues { get; set; } = new List<RawDefaultValue>();
    }

    /// <summary>
    /// A named default value, e.g. &lt;DefaultValue Name="Profile position"&gt;1&lt;/DefaultValue&gt;.
    /// </summary>
    public class RawDefaultValue
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
