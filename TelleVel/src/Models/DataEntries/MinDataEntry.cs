/*
 * Adds a lower bound of the value's type to a generic data entry; XML serialization leaves the
 * bound out.
 */
using System;
using System.Windows;
using TelleVel.Models.Interfaces;
using System.Xml.Serialization;
using TelleVel.Tree.Interfaces;
using TelleVel.Models.DataEntries.Interfaces;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class MinDataEntry<T> : DataEntry<T>, IMin<T>
    {
        [XmlIgnore]
        public T Min { get; set; }
    }
}
