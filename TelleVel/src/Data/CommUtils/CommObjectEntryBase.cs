using DeviceObjectDictionary;
using TelleVel.Models.DataEntries;

namespace TelleVel.Data.CommUtils
{
    /// <summary>
    /// One object of a comm collection: its address and data type, the value last read or to be
    /// written, and the dictionary element that shows it (errors and warnings go there).
    /// </summary>
    public abstract class CommObjectEntryBase
    {
        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        public ObjectEntryDataType DataType { get; set; }

        public IObjectDictionaryElement LinkedOdElement { get; set; }

        /// <summary>
        /// Scheduler time, in milliseconds, of the last successful read.
        /// </summary>
        public long Timestamp { get; set; }

        public abstract int GetValueAsInt();

        public abstract void SetValueFromInt(int value);

        public abstract string GetValueAsString();

        /// <summary>
        /// Numbers are held as int, visible strings as string, octet strings and domains as bytes.
        /// </summary>
        internal static CommObjectEntryBase Create(ushort index, byte subIndex, ObjectEntryDataType dataType)
        {
            CommObjectEntryBase entry = dataType switch
            {
                ObjectEntryDataType.VS => new CommObjectEntry<string>(),
                ObjectEntryDataType.OS or ObjectEntryDataType.DOMAIN => new CommObjectEntry<byte[]>(),
                _ => new CommObjectEntry<int>(),
            };
            entry.Index = index;
            entry.SubIndex = subIndex;
            entry.DataType = dataType;
            return entry;
        }
    }
}
