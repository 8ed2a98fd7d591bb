/*
 * Holds one dictionary object's metadata and a read-only view of its typed sub entries; everything
 * is fixed at construction except IsPrivate.
 */
using System;
using System.Collections.ObjectModel;

namespace DeviceObjectDictionary
{
    /// <summary>
    /// Represents an object within the object dictionary. Objects can have zero or more subentries.
    /// </summary>
    public class ObjectEntry
    {
        /// <summary>
        /// Only ObjectDictionary's constructor creates entries. It passes NanoLib's data type,
        /// object code and saveable flag as enum ToString text, together with a sub entry list that
        /// it keeps filling after this call.
        /// </summary>
        internal ObjectEntry(
            ObjectDictionary parent,
            ushort index,
            string name,
            bool isPrivate,
            string dataType,
            byte maxSubIndex,
            string objectCode,
            string saveable,
            ReadOnlyObservableCollection<ObjectSubEntryBase> subEntries)
        {
            this.ParentDictionary = parent;
            this.Index = index;
            this.Name = name;
            this.IsPrivate = isPrivate;
            this.DataType = dataType;
            this.MaxSubIndex = maxSubIndex;
            this.ObjectCode = objectCode;
            this.Saveable = saveable;
            this.SubEntries = subEntries;
        }

        public ObjectDictionary ParentDictionary { get; }

        public ushort Index { get; }

        public string Name { get; }

        public bool IsPrivate { get; set; }

        public string DataType { get; }

        /// <summary>
        /// This is the highest sub index NanoLib reports. SubEntries holds only the sub entries
        /// whose type was handled, so it may contain fewer than MaxSubIndex + 1 items.
        /// </summary>
        public byte MaxSubIndex { get; }

        public string ObjectCode { get; }

        public string Saveable { get; }

        public ReadOnlyObservableCollection<ObjectSubEntryBase> SubEntries { get; }
    }
}
