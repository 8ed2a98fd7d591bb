/*
 * Adds an upper bound of the value's type to an object dictionary entry; XML serialization leaves
 * the bound out.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryMaxDataEntry<T> : ObjectDictionaryDataEntry<T>, IMax<T>
    {
        [XmlIgnore]
        public T Max { get; set; }

    }
}
