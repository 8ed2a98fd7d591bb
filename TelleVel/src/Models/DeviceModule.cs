/*
 * Describes one device module: its Guid, name and file name, Info pairs written as repeated Info
 * elements, and its Parameters list, which ListOfIEntry serializes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelleVel.Models
{
    public class DeviceModule
    {
        public Guid Guid
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string FileName
        {
            get; set;
        }

        [XmlElement("Info")]
        public List<Info<string, string>> Info { get; set; }

        public ListOfIEntry Parameters
        {
            get; set;
        }
    }
}
