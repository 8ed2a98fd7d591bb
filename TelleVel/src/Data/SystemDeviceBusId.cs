using System.Globalization;
using System.Net.NetworkInformation;
using DorlaDor;
using TelleVel.Data.Descriptors;
using TelleVel.Data.Utils;
using TelleVel.Properties;

namespace TelleVel.Data
{
    /// <summary>
    /// The bus address of a system's device, kept in the system's descriptor under the key of the
    /// bus type currently selected, so each bus type remembers its own address.
    /// </summary>
    public class SystemDeviceBusId : ISystemDeviceBusId
    {
        private const string DescriptionKey = "Description";

        private readonly IBusTypeProvider busTypeProvider;

        private readonly DeviceDescriptor descriptor;

        /// <param name="busTypeProvider">Tells the bus type in use.</param>
        /// <param name="descriptor">The system's saved settings, which hold the addresses.</param>
        /// <param name="systemDevice">The device that the id belongs to.</param>
        public SystemDeviceBusId(IBusTypeProvider busTypeProvider, DeviceDescriptor descriptor, ISystemDevice systemDevice)
        {
            this.busTypeProvider = busTypeProvider;
            this.descriptor = descriptor;
        }

        public BusType BusType => busTypeProvider.SelectedBusType;

        public string BusId
        {
            get => descriptor[DeviceDescriptorBusIdKeys.GetKey(BusType)] ?? Resources.SystemDeviceBusId_BusId_not_specified;
            set => descriptor[DeviceDescriptorBusIdKeys.GetKey(BusType)] = value;
        }

        public string SecondaryBusId
        {
            get => descriptor[DeviceDescriptorBusIdKeys.Secondary.GetKey(BusType)] ?? string.Empty;
            set => descriptor[DeviceDescriptorBusIdKeys.Secondary.GetKey(BusType)] = value;
        }

        public string Description
        {
            get => descriptor[DescriptionKey] ?? string.Empty;
            set => descriptor[DescriptionKey] = value;
        }

        public bool IsValid => GetAsUInt(out _);

        public bool IsValidSecondaryBusId
        {
            get
            {
                if (SecondaryBusId.Length == 0)
                {
                    return true;
                }
                try
                {
                    // A MAC address: six bytes, as the EtherCAT extra id.
                    return PhysicalAddress.Parse(SecondaryBusId).GetAddressBytes().Length == 6;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The bus address as a number: decimal, hexadecimal with 0x, or a dotted IP address.
        /// </summary>
        public bool GetAsUInt(out uint value)
        {
            string busId = BusId.Trim();
            if (uint.TryParse(busId, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            if (busId.StartsWith("0x") && uint.TryParse(busId.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }
            try
            {
                value = BusAddressConverter.IpStringToUint(busId);
                return true;
            }
            catch
            {
                value = 0;
                return false;
            }
        }

        public void Assign(IDeviceBusId newId)
        {
            BusId = newId.BusId;
            SecondaryBusId = newId.SecondaryBusId;
            Description = newId.Description;
        }

        public bool Equals(IDeviceBusId other)
        {
            return other != null && other.BusType == BusType && other.BusId == BusId && other.SecondaryBusId == SecondaryBusId;
        }

        public override string ToString() => string.IsNullOrEmpty(SecondaryBusId) ? BusId : BusId + " (" + SecondaryBusId + ")";
    }
}
