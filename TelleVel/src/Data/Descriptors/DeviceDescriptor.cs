using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TelleVel.Models.Helpers;

namespace TelleVel.Data.Descriptors
{
    /// <summary>
    /// Named settings that describe how to reach a device or a bus: the project keeps its bus type,
    /// adapter and baud rate here, a system its bus address (keys in DeviceDescriptorBusIdKeys).
    /// Saved with the project.
    /// </summary>
    [Serializable]
    public class DeviceDescriptor
    {
        public DeviceDescriptor()
        {
        }

        public DeviceDescriptor(DeviceDescriptor other)
        {
            Properties = other.Properties.Select(p => new KeyValuePair(p.Key, p.Value)).ToList();
        }

        [XmlArray]
        public List<KeyValuePair> Properties { get; set; } = new List<KeyValuePair>();

        /// <summary>
        /// The value under the key, or null when there is none. Setting adds or replaces it.
        /// </summary>
        public string this[string key]
        {
            get => Properties.FirstOrDefault(p => p.Key == key)?.Value;
            set
            {
                KeyValuePair property = Properties.FirstOrDefault(p => p.Key == key);
                if (property == null)
                {
                    Properties.Add(new KeyValuePair(key, value));
                }
                else
                {
                    property.Value = value;
                }
            }
        }
    }
}
