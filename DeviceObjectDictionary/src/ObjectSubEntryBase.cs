/*
 * Holds the read-only metadata of one sub entry: its parent object, name, sub index, data type,
 * bit length, SDO access and PDO mapping. It also holds settable default values and lets
 * subclasses raise property change notifications.
 */
using Nlc;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.files;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.AccessControl;
using System.Xml.Serialization;

namespace DeviceObjectDictionary
{
    public abstract class ObjectSubEntryBase : INotifyPropertyChanged
    {
        internal ObjectSubEntryBase(
            ObjectEntry parent,
            string name,
            byte subIndex,
            ObjectEntryDataType dataType,
            uint bitLength,
            ObjectAccess access,
            ObjectPdoMapping pdoMapping)
        {
            this.ParentEntry = parent;
            this.Name = name;
            this.SubIndex = subIndex;
            this.DataType = dataType;
            this.BitLength = bitLength;
            this.Access = access;
            this.PdoMapping = pdoMapping;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ObjectEntry ParentEntry { get; }

        public string Name { get; }

        public byte SubIndex { get; }

        public ObjectEntryDataType DataType { get; }

        public uint BitLength { get; }

        public ObjectAccess Access { get; }

        public ObjectPdoMapping PdoMapping { get; }

        /// <summary>
        /// Null until ObjectDictionary's constructor assigns NanoLib's default values right after
        /// creating the sub entry. Setting it raises no PropertyChanged.
        /// </summary>
        public StringStringMap? DefaultValues { get; set; }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument. Nothing is raised while no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
