using System;
using System.ComponentModel;
using DorlaDor;
using TelleVel.Common;
using TelleVel.Data.Descriptors;
using TelleVel.Data.Utils;
using lanbenia.pnds.model.enums;

namespace TelleVel.Data {
	/// <summary>
	/// Provides encapsulated and high-level Services related to a bus and its communication
	/// </summary>
	public interface ICommService : INotifyPropertyChanged, IBusTypeProvider, IEmergencyStoppable {
		/// <summary>
		/// Called when the adapter disconnects
		/// </summary>
		event Action AdapterDisconnected;

		/// <summary>
		/// Called when the connectionState of the device was updated
		/// </summary>
		event SystemDeviceConnectionStateUpdatedHandler SystemDeviceConnectionStateUpdated;

		/// <summary>
		/// Called when the IsConnected property was updated.
		/// </summary>
		event SystemDeviceIsConnectedAnyUpdatedHandler SystemDeviceIsConnectedAnyUpdated;

		/// <summary>
		/// Called each time the scanProgress is changed while scanning
		/// </summary>
		event ProgressChangedEventHandler ScanBusProgressUpdated;

		/// <summary>
		/// Called each time the Scanning process is started.
		/// </summary>
		event Action ScanStarted;

		/// <summary>
		/// Called each time the Scanning process is asynchronously finished.
		/// </summary>
		event Action ScanFinished;

		/// <summary>
		/// Gets or sets the currently selected bus type. This is the active bustype (for example CAN or EtherCAT - no dynamic protocols change this).
		/// </summary>
		/// <remarks>
		/// This controls which adapters are available. These adapters are a collection in <see cref="Adapters"/>, the active one is <see cref="Adapter"/>
		/// </remarks>
		BusType SelectedBusType { get; set; }

		/// <summary>
		/// Gets or sets the active bus Baudrate
		/// </summary>
		CanBusBaudrate CanBusBaudrate { get; set; }

		/// <summary>
		/// Gets or sets the active <see cref="ModbusRtuBaudrate"/>.
		/// </summary>
		ModbusRtuBaudrate ModbusRtuBaudrate { get; set; }

		/// <summary>
		/// Gets or sets the active <see cref="ModbusRtuParity"/>.
		/// </summary>
		ModbusRtuParity ModbusRtuParity { get; set; }

		/// <summary>
		/// Gets the list of available adapters.
		/// </summary>
		ReadOnlyObservableCollectionWithEvents<IBusAdapter> Adapters { get; }

		/// <summary>
		/// Gets the active adapter
		/// </summary>
		IBusAdapter Adapter { get; }

		/// <summary>
		/// Gets the devices that are currently stored in the model as mapped observable collection of <see cref="ISystemDevice"/>. These devices are not necessarily online.
		/// </summary>
		ReadOnlyObservableCollectionWithEvents<ISystemDevice> SystemDevices { get; }

		/// <summary>
		/// Gets the devices that were last <see cref="ScanBusDevicesStart"/>ed
		/// </summary>
		ReadOnlyObservableCollectionWithEvents<IDeviceBusId> ScannedDevices { get; }

		/// <summary>
		/// Gets whether the adapter is connected or not.
		/// </summary>
		bool IsAdapterConnected { get; }

		/// <summary>
		/// Gets whether a device scan is currently running or not.
		/// </summary>
		bool Scanning { get; }

		/// <summary>
		/// Checks which adapters are connected and updates available addapters to that.
		/// </summary>
		void ScanAdapters();

		/// <summary>
		/// Select the indicated adapter as active adapter.
		/// </summary>
		/// <param name="busAdapter">The adapter we want to use.</param>
		void SelectAdapter(IBusAdapter busAdapter);

		/// <summary>
		/// Attempts to connect to the <see cref="Adapter"/> as configured via <see cref="SelectAdapter"/>
		/// </summary>
		/// <returns>Returns whether the adapter was successfully connected or not.</returns>
		bool ConnectSelectedAdapter();

		/// <summary>
		/// Attempts to connect to the supplied adapter and makes it the <see cref="Adapter"/>
		/// </summary>
		/// <returns>Returns whether the adapter was successfully connected or not.</returns>
		bool ConnectAdapter(IBusAdapter busAdapter);

		/// <summary>
		/// Disconnects any currently connected bus adapter
		/// </summary>
		void DisconnectAdapter();

		/// <summary>
		/// Set the state of all production boards
		/// </summary>
		/// <param name="busState">New state (BOOT, PREOP, OP)</param>
		void SetBusDevicesState(string busState);

		/// <summary>
		/// Starts scanning for devices on the bus.
		/// </summary>
		void ScanBusDevicesStart();

		/// <summary>
		/// Stops scannign for devices on the bus.
		/// </summary>
		void ScanBusDevicesStop();

		/// <summary>
		/// Constructs a new mapped <see cref="ISystemDevice"/> and returns it.
		/// </summary>
		ISystemDevice NewSystemDevice(DeviceDescriptor deviceDescriptor, string odXML = null);

		/// <summary>
		/// Attempts to remove a device.
		/// </summary>
		bool DeleteSystemDevice(ISystemDevice systemDevice);

		/// <summary>
		/// Removes all devices.
		/// </summary>
		void ClearSystemDevices();
	}

	/// <summary>
	/// Provides Id for a device on the bus without having necessarily having mapped it.
	/// </summary>
	public interface IDeviceBusId : IEquatable<IDeviceBusId> {
		/// <summary>
		/// Gets an ID identifying the device on a bus. This might be a key in the topology or a bus address. Depends on the bustype.
		/// </summary>
		string BusId { get; }

		/// <summary>
		/// Gets a brief description of the device.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the type of the bus this device is attached to.
		/// </summary>
		BusType BusType { get; }

		/// <summary>
		/// Gets a second level Id located on the bus, this might be an in-SDO address or an IP-address
		/// </summary>
		string SecondaryBusId { get; }
	}
}
