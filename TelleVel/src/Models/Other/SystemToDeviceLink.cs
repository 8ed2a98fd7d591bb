using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Properties;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// A device found by the bus scan and the project system it is linked to. The bus settings tab
    /// lists "None" followed by the project's systems; <see cref="SystemIndex"/> is the chosen line
    /// (0 = none), and its change is handled there by <see cref="LinkSystemToDevice"/>.
    /// </summary>
    public class SystemToDeviceLink : INotifyPropertyChanged
    {
        private int systemIndex;

        private SystemConnectionState connectionState;

        /// <summary>
        /// Starts linked to the system whose device already has the scanned bus id.
        /// </summary>
        public SystemToDeviceLink(IDeviceBusId device, IList<ZenneTraSystem> availableSystems)
        {
            Device = device;
            AvailableSystems = availableSystems;
            LinkedSystem = availableSystems.FirstOrDefault(s => s.SystemDevice != null && s.SystemDevice.Id.Equals(device));
            systemIndex = LinkedSystem == null ? 0 : availableSystems.IndexOf(LinkedSystem) + 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDeviceBusId Device { get; }

        public IList<ZenneTraSystem> AvailableSystems { get; }

        /// <summary>
        /// The lines to choose from: "None", then the system names.
        /// </summary>
        public IList<string> SystemNames => new[] { Resources.ProjectService_SystemToDeviceLinks_None }.Concat(AvailableSystems.Select(s => s.Name)).ToList();

        public ZenneTraSystem LinkedSystem { get; private set; }

        public string SystemName => LinkedSystem?.Name ?? Resources.ProjectService_SystemToDeviceLinks_None;

        public int SystemIndex
        {
            get => systemIndex;
            set
            {
                if (systemIndex != value)
                {
                    systemIndex = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public SystemConnectionState ConnectionState
        {
            get => connectionState;
            set
            {
                connectionState = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gives the system the bus id of the link's device (none when system is null), so the
        /// system connects to that device.
        /// </summary>
        public void LinkSystemToDevice(ZenneTraSystem system, SystemToDeviceLink link)
        {
            system?.SystemDevice?.Id.Assign(link.Device);
            link.LinkedSystem = system;
            link.SystemIndex = system == null ? 0 : link.AvailableSystems.IndexOf(system) + 1;
            if (system?.SystemDevice != null)
            {
                link.ConnectionState = system.SystemDevice.SystemConnectionState;
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
