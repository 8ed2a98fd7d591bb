/*
 * Holds an Ethernet configuration as an XML-serialisable data entry: a static-IP flag plus the
 * address, subnet mask and gateway as dotted strings. It also converts IPv4 text to and from a
 * 32-bit number with the first octet in the high byte. Setters store text without checking it; the
 * IsValid methods parse the stored strings later, and the int accessors expose only the IP
 * address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable()]
    public class EthernetSettingsDataEntry : DataEntryBase
    {
        /// <summary>
        /// Backing fields; the validators and GetValueAsInt read them directly rather than through
        /// the properties.
        /// </summary>
        private bool _staticIp;
        private string _ip;
        private string _subnetMask;
        private string _gateway;
        public EthernetSettingsDataEntry() : base()
        {
        }

        public static bool ConvertIpv4ToUint(out uint ipv4, string ipString)
        {
            if (!IPAddress.TryParse(ipString, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork)
            {
                ipv4 = 0;
                return false;
            }
            var address = ip.GetAddressBytes();
            ipv4 = ((uint)address[0] << 24) + ((uint)address[1] << 16) + ((uint)address[2] << 8) + address[3];
            return true;
        }

        public static string CastUintToIpIpv4(uint ipv4) => $"{(ipv4 >> 24) & 0xFF}.{(ipv4 >> 16) & 0xFF}.{(ipv4 >> 8) & 0xFF}.{ipv4 & 0xFF}";

        [XmlElement]
        public bool StaticIP { get => _staticIp; set => SetProperty(ref _staticIp, value); }

        [XmlElement]
        public string IP { get => _ip; set => SetProperty(ref _ip, value); }

        [XmlElement]
        public string SubnetMask { get => _subnetMask; set => SetProperty(ref _subnetMask, value); }

        [XmlElement]
        public string Gateway { get => _gateway; set => SetProperty(ref _gateway, value); }

        public bool IsValidIP()
        {
            return  ConvertIpv4ToUint(out var _, _ip);
        }

        public bool IsValidSubnetMask()
        {
            return ConvertIpv4ToUint(out var _, _subnetMask);
        }

        public bool IsValidGateway()
        {
            return ConvertIpv4ToUint(out var _, _gateway);
        }

        /// <summary>
        /// All three addresses must parse as IPv4; StaticIP is not checked.
        /// </summary>
        public bool IsValid()
        {
            if (!IsValidIP()) return false;
            if (!IsValidSubnetMask()) return false;
            if (!IsValidGateway()) return false;
            return true;
        }

        /// <summary>The address of the device, as the uint of its IPv4 bytes.</summary>
        public override int GetValueAsInt()
        {
            return ConvertIpv4ToUint(out var ipv4, _ip) ? (int)ipv4 : 0;
        }

        public override void SetValueFromInt(int value)
        {
            // Casting back to uint restores the bits, so a negative int from GetValueAsInt
            // round-trips to the same address.
            IP = CastUintToIpIpv4((uint)value);
        }

        public override void SetValueFromString(string value)
        {
            // No parsing happens here; IsValidIP reports a bad string later.
            IP = value;
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            // A passed item must be an EthernetSettingsDataEntry or the cast throws; the base
            // Clone runs before the four settings are copied.
            var ethernetSettings = (EthernetSettingsDataEntry)item ?? new EthernetSettingsDataEntry();
            ethernetSettings = (EthernetSettingsDataEntry)base.Clone(ethernetSettings, newID);
            ethernetSettings.StaticIP = StaticIP;
            ethernetSettings.IP = IP;
            ethernetSettings.SubnetMask = SubnetMask;
            ethernetSettings.Gateway = Gateway;
            return ethernetSettings;
        }
    }
}
