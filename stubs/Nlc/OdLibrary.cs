// Stand-in for the native device library's object-dictionary library: parses an OD XML file (the shape of
// lanbenia.pnds.model.files.od.ObjectDictionaryFile) into objects and sub entries with types, access and defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.files.od;

namespace Nlc
{
    /// <summary>
    /// addObjectDictionary decodes the bytes as UTF-8 XML into an ObjectDictionaryFile and wraps it
    /// in an ObjectDictionaryNlc. The listed exception types become an NlcErrorInvalidArguments
    /// result instead of being thrown. That includes the ArgumentException that ToDictionary raises
    /// for duplicate indexes. Each entry and sub entry keeps its raw XML record and converts index,
    /// type, access and PDO text on every getter call. An unknown type name gives 0, unknown access
    /// gives ReadWrite, and unknown PDO text gives No.
    /// </summary>
    public class ObjectDictionaryLibrary : IDisposable
    {
        public ResultObjectDictionaryNlc addObjectDictionary(ByteVector data)
        {
            try
            {
                return new ResultObjectDictionaryNlc(ResultState.Ok(new ObjectDictionaryNlc(Parse(data.ToArray()))));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return new ResultObjectDictionaryNlc(ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, ex.Message));
            }
        }

        internal static ObjectDictionaryFile Parse(byte[] xml)
        {
            using (var reader = new StringReader(Encoding.UTF8.GetString(xml)))
                return (ObjectDictionaryFile)new XmlSerializer(typeof(ObjectDictionaryFile)).Deserialize(reader);
        }

        /// <summary>Data type names of the file (those of DeviceObjectDictionary.ObjectEntryDataType).</summary>
        internal static ObjectEntryDataType ParseType(string name)
        {
            switch (name?.Trim())
            {
                case "Bool": return ObjectEntryDataType.DATA_TYPE_BOOLEAN;
                case "I8": return ObjectEntryDataType.DATA_TYPE_INTEGER8;
                case "I16": return ObjectEntryDataType.DATA_TYPE_INTEGER16;
                case "I32": return ObjectEntryDataType.DATA_TYPE_INTEGER32;
                case "U8": return ObjectEntryDataType.DATA_TYPE_UNSIGNED8;
                case "U16": return ObjectEntryDataType.DATA_TYPE_UNSIGNED16;
                case "U32": return ObjectEntryDataType.DATA_TYPE_UNSIGNED32;
                case "REAL32": return ObjectEntryDataType.DATA_TYPE_REAL32;
                case "VS": return ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING;
                case "OS": return ObjectEntryDataType.DATA_TYPE_OCTET_STRING;
                case "DOMAIN": return ObjectEntryDataType.DATA_TYPE_DOMAIN;
                case "N2": return ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_2;
                case "N4": return ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_4;
                case "V2": return ObjectEntryDataType.DATA_TYPE_NTCVERSION_UNSIGNED_2;
                case "X2": return ObjectEntryDataType.DATA_TYPE_NTCPOSITION_2;
                case "X4": return ObjectEntryDataType.DATA_TYPE_NTCPOSITION_4;
                default: return 0;
            }
        }

        internal static ObjectAccess ParseAccess(string text)
        {
            switch ((text ?? string.Empty).ToUpperInvariant().Replace(" ", string.Empty))
            {
                case "READONLY": case "CONST": return ObjectAccess.ReadOnly;
                case "WRITEONLY": return ObjectAccess.WriteOnly;
                case "NOACCESS": return ObjectAccess.NoAccess;
                default: return ObjectAccess.ReadWrite;
            }
        }

        internal static ObjectPdoMapping ParsePdo(string text)
        {
            switch ((text ?? string.Empty).ToUpperInvariant())
            {
                case "RX": return ObjectPdoMapping.Rx;
                case "TX": return ObjectPdoMapping.Tx;
                case "RXTX": return ObjectPdoMapping.RxTx;
                default: return ObjectPdoMapping.No;
            }
        }

        public void Dispose() { }
    }

    public class ObjectDictionaryNlc
    {
        private static readonly ResultState missing = ResultState.Fail(NlcErrorCode.NlcErrorODError, "Object does not exist", 0x06020000);
        private readonly Dictionary<ushort, ObjectEntryNlc> entries;

        internal ObjectDictionaryNlc(ObjectDictionaryFile file)
        {
            entries = file.Objects.Select(o => new ObjectEntryNlc(o)).ToDictionary(e => e.getIndex());
        }

        public ResultObjectEntryNlc getObjectEntry(ushort index) =>
            new ResultObjectEntryNlc(entries.TryGetValue(index, out var e) ? ResultState.Ok(e) : missing);
    }

    public class ObjectEntryNlc
    {
        private readonly RawObjectEntry raw;
        private readonly Dictionary<byte, ObjectSubEntryNlc> subs;

        internal ObjectEntryNlc(RawObjectEntry raw)
        {
            this.raw = raw;
            subs = raw.Sub.Select(s => new ObjectSubEntryNlc(s)).ToDictionary(s => s.getSubIndex());
        }

        public ushort getIndex() => (ushort)ObjectDictionaryFile.ParseNumber(raw.Index);
        public string getName() => raw.Name;
        public bool getPrivate() => raw.IsPrivate;
        public ObjectEntryDataType getDataType() => ObjectDictionaryLibrary.ParseType(raw.DataType);
        public byte getMaxSubIndex() => (byte)ObjectDictionaryFile.ParseNumber(raw.MaxSubIndex ?? "0");
        public string getObjectCode() => raw.ObjectCode;
        public string getObjectSaveable() => raw.Saveable;

        /// <summary>A sub index the object does not define gives an entry without data type.</summary>
        public ObjectSubEntryNlc getSubEntry(byte subIndex) =>
            subs.TryGetValue(subIndex, out var s) ? s : new ObjectSubEntryNlc(new RawSubEntry { SubIndex = subIndex.ToString("X") });
    }

    public class ObjectSubEntryNlc
    {
        private readonly RawSubEntry raw;

        internal ObjectSubEntryNlc(RawSubEntry raw) { this.raw = raw; }

        public string getName() => raw.Name;
        public byte getSubIndex() => Convert.ToByte(raw.SubIndex, 16);
        public ObjectEntryDataType getDataType() => ObjectDictionaryLibrary.ParseType(raw.DataType);
        public uint getBitLength() => string.IsNullOrEmpty(raw.BitLength) ? 0 : (uint)ObjectDictionaryFile.ParseNumber(raw.BitLength);
        public ObjectAccess getSdoAccess() => ObjectDictionaryLibrary.ParseAccess(raw.Access);
        public ObjectPdoMapping getPdoAccess() => ObjectDictionaryLibrary.ParsePdo(raw.PdoMapping);

        public StringStringMap getDefaultValues()
        {
            var map = new StringStringMap();
            foreach (var d in raw.DefaultValues) map[d.Name] = d.Value;
            return map;
        }
    }
}
