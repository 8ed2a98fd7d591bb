namespace DeviceObjectDictionary.Helpers
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines the <see cref="ObjectEntryHelper" />
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "ObjectEntry")]
    public class ObjectEntryHelper
    {
        /// <summary>
        /// Gets or sets the Index
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public UInt16 Index { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "Index")]
        public String IndexAsString
        {
            get { return "0x" + Index.ToString("X4", CultureInfo.InvariantCulture); }
            set
            {
                if (value.StartsWith("0x", StringComparison.InvariantCulture))
                {
                    this.Index = Convert.ToUInt16(value, 16);
                }
                else
                {
                    this.Index = Convert.ToUInt16(value, 10);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public String Name { get; set; }

        public Boolean IsPrivate { get; set; }

        /// <summary>
        /// Gets or sets the DataType
        /// </summary>
        public String DataType { get; set; }

        /// <summary>
        /// Gets or sets the MaxSubIndex
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte MaxSubIndex { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "MaxSubIndex")]
        public String MaxSubIndexAsString
        {
            get { return MaxSubIndex.ToString(CultureInfo.InvariantCulture); }
            set
            {
                if (value.StartsWith("0x", StringComparison.InvariantCulture))
                {
                    this.MaxSubIndex = Convert.ToByte(value, 16);
                }
                else
                {
                    this.MaxSubIndex = Convert.ToByte(value, 10);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ObjectCode
        /// </summary>
        public String ObjectCode { get; set; }

        /// <summary>
        /// Gets or sets the Saveable
        /// </summary>
        public String Saveable { get; set; }

        /// <summary>
        /// Gets or sets the Sub
        /// </summary>
        [System.Xml.Serialization.XmlArray("Sub")]
        [System.Xml.Serialization.XmlArrayItem("SubEntry")]
        public Collection<ObjectSubEntryHelper> Sub { get; set; } = new Collection<ObjectSubEntryHelper> { };

    }

    /// <summary>
    /// Defines the <see cref="ObjectSubEntryHelper" />
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "SubEntry")]
    public class ObjectSubEntryHelper
    {
        private ObjectEntryDataType dataType;

        private Enums.ObjectAccess access;

        private Enums.ObjectPdoMapping pdoMapping;

        private Boolean accessAssigned;

        private Boolean pdoMappingAssigned;

        [System.Xml.Serialization.XmlIgnore]
        public Byte SubIndex { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "SubIndex")]
        public String SubIndexAsString
        {
            get
            {
                return SubIndex.ToString("X", CultureInfo.InvariantCulture);
            }
            set
            {
                this.SubIndex = Convert.ToByte(value, 16);
            }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the DataType
        /// </summary>
        public ObjectEntryDataType DataType
        {
            get { return this.dataType; }
            set
            {
                if (this.dataType != value)
                {
                    this.dataType = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public String DataTypeAsString
        {
            get { return DataType.ToString(); }
        }

        /// <summary>
        /// Gets or sets the Access as a string
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Access")]
        public String AccessAsString { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Enums.ObjectAccess Access
        {
            get
            {
                if (this.accessAssigned)
                {
                    return this.access;
                }

                switch (AccessAsString.ToUpper().Replace(" ", String.Empty))
                {
                    case "READONLY":
                        return Enums.ObjectAccess.ReadOnly;

                    case "WRITEONLY":
                        return Enums.ObjectAccess.WriteOnly;

                    default:
                        return Enums.ObjectAccess.ReadWrite;
                }
            }

            set
            {
                this.access = value;
                this.accessAssigned = true;
            }
        }

        /// <summary>
        /// Gets or sets the PdoMapping as a string.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "PdoMapping")]
        public String PdoMappingAsString { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Enums.ObjectPdoMapping PdoMapping
        {
            get
            {
                if (this.pdoMappingAssigned)
                {
                    return this.pdoMapping;
                }

                if (this.PdoMappingAsString == "RX")
                {
                    return Enums.ObjectPdoMapping.Rx;
                }
                else if (this.PdoMappingAsString == "TX")
                {
                    return Enums.ObjectPdoMapping.Tx;
                }

                return Enums.ObjectPdoMapping.No;
            }

            set
            {
                this.pdoMapping = value;
                this.pdoMappingAssigned = true;
            }
        }

        /// <summary>
        /// Gets or sets the BitLength
        /// </summary>
        public Byte BitLength { get; set; }

        /// <summary>
        /// Gets or sets the decimal value
        /// </summary>
        public String ValueDec { get; set; }

        /// <summary>
        /// Gets or sets the binary value
        /// </summary>
        public String ValueBin { get; set; }
        /// <summary>
        /// Gets or sets the hexadecimal value
        /// </summary>
        public String ValueHex { get; set; }


        public Nlc.StringStringMap DefaultValues { get; set; }

        public String DefaultValue(int index)
        {
            return DefaultValues.Keys.ToList<String>()[index] + " [value: " + DefaultValues.Values.ToList<String>()[index] + "]";
        }
    }
}

namespace DeviceObjectDictionary.Enums
{
    /// <summary>
    /// Defines the <see cref="ObjectAccess" />
    /// </summary>
    public enum ObjectAccess
    {
        /// <summary>
        /// Defines the NoAccess
        /// </summary>
        NoAccess = 0x00,

        /// <summary>
        /// Defines the ReadOnly
        /// </summary>
        ReadOnly = 0x01,

        /// <summary>
        /// Defines the WriteOnly
        /// </summary>
        WriteOnly = 0x02,

        /// <summary>
        /// Defines the ReadWrite
        /// </summary>
        ReadWrite = 0x03
    }


    /// <summary>
    /// Defines the <see cref="ObjectPdoMapping" />
    /// </summary>
    public enum ObjectPdoMapping
    {
        /// <summary>
        /// Defines the No
        /// </summary>
        No = 0x00,

        /// <summary>
        /// Defines the Rx
        /// </summary>
        Rx = 0x01,

        /// <summary>
        /// Defines the Tx
        /// </summary>
        Tx = 0x02,

        /// <summary>
        /// Defines the RxTx
        /// </summary>
        RxTx = 0x03
    }
}
