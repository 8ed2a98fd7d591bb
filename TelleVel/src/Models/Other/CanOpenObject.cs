using System.Globalization;
using DeviceObjectDictionary;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// One sub entry of a device's object dictionary as the OD monitor lists it, with the value
    /// last read from the device as text.
    /// </summary>
    public class CanOpenObject : PropertyChangedPublisher
    {
        private string value = string.Empty;

        public CanOpenObject(ObjectSubEntryBase subEntry)
        {
            Index = subEntry.ParentEntry.Index;
            SubIndex = subEntry.SubIndex;
            Name = subEntry.Name;
            DataType = subEntry.DataType;
        }

        public ushort Index { get; }

        public byte SubIndex { get; }

        public string Name { get; }

        public ObjectEntryDataType DataType { get; }

        public string Value
        {
            get => value;
            set => SetProperty(ref this.value, value ?? string.Empty);
        }

        /// <summary>
        /// Shows a number read from the device by its data type: unsigned types without sign.
        /// </summary>
        public void SetValueFromInt(int number)
        {
            long shown = DataType switch
            {
                ObjectEntryDataType.U8 => (byte)number,
                ObjectEntryDataType.U16 => (ushort)number,
                ObjectEntryDataType.U32 => (uint)number,
                _ => number,
            };
            Value = shown.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One line of an OD dump: "1018:01	Vendor-ID	U32	620".
        /// </summary>
        public string ToDumpFormattedString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:X4}:{1:X2}\t{2}\t{3}\t{4}", Index, SubIndex, Name, DataType, Value);
        }
    }
}
