/*
 * The top-level project model: a system with its Guid, name, connection status text, Info pairs
 * written as repeated Info elements, and its list of device modules.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelleVel.Models
{
    public class ProjectSystem
    {
        public Guid Guid
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }
        public string ConnectionStatus
        {
            get; set;
        }

        [XmlElement("Info")]
        public List<Info<string, string>> Info { get; set; }

        public List<DeviceModule> Modules
        {
            get; set;
        }

        /// <summary>
        /// This constructor leaves Info and Modules null until they are assigned or loaded from
        /// XML.
        /// </summary>
        public ProjectSystem()
        {
        }
    }
}
