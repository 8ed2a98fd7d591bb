/*
 * Finds field-bus adapters, remembers one chosen adapter per bus type, connects the chosen one and
 * owns the drive objects that talk through it. Choosing a bus type narrows the scanned adapters to
 * that type. A successful adapter connect starts a one-second UI timer that retries drives that
 * are not connected and checks drives held in the bootloader. A bus scan runs on its own thread
 * and posts its progress and results to the UI dispatcher, which owns the observable collections.
 * An I/O error from a drive or from the scan counts as loss of the adapter: everything is
 * disconnected on the UI thread and the adapter list is rebuilt.
 */
using Nlc;
using DorlaDor;
using TelleVel.Common;
using TelleVel.Data.Descriptors;
using TelleVel.Data.Utils;
using lanbenia.pnds.model.enums;
using lanbenia.techbase.threading;
using TelleVel.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace TelleVel.Data
{
	public partial class CommService : ICommService, INotifyPropertyChanged, IBusTypeProvider, IEmergencyStoppable, IDisposable
	{
		/// <summary>
		/// Holds only the scanned adapters of the current bus type. FilterOutAdapters rebuilds it,
		/// and Adapters exposes it read-only.
		/// </summary>
		private readonly ObservableCollection<IBusAdapter> filteredAdapters;

		/// <summary>
		/// Keeps one chosen adapter per bus type, so switching to another bus type and back
		/// restores the earlier choice. FilterOutAdapters moves these entries to freshly scanned
		/// instances with the same name and drops entries whose adapter is gone.
		/// </summary>
		private readonly Dictionary<BusType, IBusAdapter> selectedAdapters;

		/// <summary>
		/// Every entry is a SystemDevice created by NewSystemDevice, with this service's handlers
		/// attached. DeleteSystemDevice detaches them.
		/// </summary>
		private readonly ObservableCollection<ISystemDevice> systemDevices;

		/// <summary>
		/// Runs at ApplicationIdle priority, so reconnect passes happen only when the dispatcher
		/// has no higher-priority work.
		/// </summary>
		private readonly DispatcherTimer reconnectTimer;

		private BusType selectedBusType = BusType.CAN_BUS;

		/// <summary>
		/// One counter advanced once per pass, not once per drive. It starts at 4, so the first
		/// pass reaches 5 and every unconnected drive is tried at once.
		/// </summary>
		private uint reconnectTimeTicks = 4;

		/// <summary>
		/// Result of the last adapter scan over all bus types; filtering always starts from this
		/// list.
		/// </summary>
		private Collection<IBusAdapter> allScannedAdapters;

		private bool isAdapterConnected;

		/// <summary>
		/// Set only when a drive reports an I/O error. DisconnectAdapter therefore raises
		/// AdapterDisconnected for a lost adapter and not for a disconnect the user asked for.
		/// </summary>
		private bool adapterDisconnection;

		private readonly object _lock = new object();

		private bool disposed;

		private readonly ComProvider comProvider = new ComProvider(Settings.Default.NanoLibLogLevel);

		private readonly ObservableCollection<IDeviceBusId> scannedBusIds;

		/// <summary>
		/// Non-null while a bus scan runs. Scanning reports this, and only StopScanningThread
		/// clears it, after joining the thread.
		/// </summary>
		private Thread scanningThread;

		/// <summary>
		/// Read by ScanEventHandler on every callback. Setting it makes the callback return an
		/// abort result, which ends the scan early.
		/// </summary>
		private bool abortScanning;

		public event PropertyChangedEventHandler PropertyChanged;

		public event Action AdapterDisconnected;

		public event ProgressChangedEventHandler ScanBusProgressUpdated;

		public event Action ScanStarted;

		public event Action ScanFinished;

		public event SystemDeviceConnectionStateUpdatedHandler SystemDeviceConnectionStateUpdated;

		public event SystemDeviceIsConnectedAnyUpdatedHandler SystemDeviceIsConnectedAnyUpdated;

		public IComProvider ComProvider => comProvider;

		public ReadOnlyObservableCollectionWithEvents<IDeviceBusId> ScannedDevices { get; }

		public bool Scanning => scanningThread != null;

		public ReadOnlyObservableCollectionWithEvents<IBusAdapter> Adapters { get; }

		public BusType SelectedBusType
		{
			get
			{
				return selectedBusType;
			}
			set
			{
				// While an adapter is connected, the bus type is locked and the assignment is
				// silently ignored.
				if (IsAdapterConnected)
				{
					return;
				}
				selectedBusType = value;
				// The filtered collection must change on the UI thread. From any other thread the
				// call is marshalled synchronously, so the list is rebuilt before Adapter is set.
				if (Application.Current.Dispatcher.CheckAccess())
				{
					FilterOutAdapters();
				}
				else
				{
					Application.Current.Dispatcher.Invoke(FilterOutAdapters);
				}
				// Restores the adapter last chosen for this bus type, or null if FilterOutAdapters
				// found none.
				selectedAdapters.TryGetValue(value, out var selectedAdapter);
				Adapter = selectedAdapter;
				NotifyPropertyChanged("SelectedBusType");
			}
		}

		public CanBusBaudrate CanBusBaudrate { get; set; }

		public ModbusRtuBaudrate ModbusRtuBaudrate { get; set; }

		public ModbusRtuParity ModbusRtuParity { get; set; }

		public IBusAdapter Adapter
		{
			get
			{
				// Adapter is only the remembered entry for the current bus type, so changing
				// SelectedBusType also changes Adapter.
				selectedAdapters.TryGetValue(SelectedBusType, out var value);
				return value;
			}
			private set
			{
				if (value != null)
				{
					// Remove followed by Add replaces any earlier choice for the adapter's own
					// type, which need not be the current bus type.
					selectedAdapters.Remove(value.AdapterType);
					selectedAdapters.Add(value.AdapterType, value);
				}
				else
				{
					// A null value clears the choice for the current bus type only.
					selectedAdapters.Remove(SelectedBusType);
				}
				NotifyPropertyChanged("Adapter");
			}
		}

		public bool IsAdapterConnected
		{
			get
			{
				return isAdapterConnected;
			}
			private set
			{
				isAdapterConnected = value;
				NotifyPropertyChanged("IsAdapterConnected");
			}
		}

		public ReadOnlyObservableCollectionWithEvents<ISystemDevice> SystemDevices { get; }

		public CommService()
		{
			selectedAdapters = new Dictionary<BusType, IBusAdapter>();
			filteredAdapters = new ObservableCollection<IBusAdapter>();
			Adapters = new ReadOnlyObservableCollectionWithEvents<IBusAdapter>(filteredAdapters);
			scannedBusIds = new ObservableCollection<IDeviceBusId>();
			ScannedDevices = new ReadOnlyObservableCollectionWithEvents<IDeviceBusId>(scannedBusIds);
			systemDevices = new ObservableCollection<ISystemDevice>();
			SystemDevices = new ReadOnlyObservableCollectionWithEvents<ISystemDevice>(systemDevices);
			reconnectTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
			// Removing the handler before adding it keeps it attached exactly once.
			reconnectTimer.Tick -= DeviceReconnectEventHandler;
			reconnectTimer.Tick += DeviceReconnectEventHandler;
			reconnectTimer.Interval = new TimeSpan(0, 0, 1);

			// Both calls use Application.Current.Dispatcher, so the service can only be built
			// while a WPF Application exists.
			ScanAllAdapters();
			SelectedBusType = BusType.CAN_BUS;
		}

		public bool ConnectSelectedAdapter()
		{
			if (!IsAdapterConnected && Adapter != null)
			{
				// Baud rate and parity are copied from this service's properties onto the adapter
				// just before connecting. Other bus types get no settings here.
				switch (selectedBusType)
				{
				case BusType.CAN_BUS:
					(Adapter as BusAdapterCanOpen).Baudrate = CanBusBaudrate;
					break;
				case BusType.MODBUS_RTU:
					(Adapter as BusAdapterModbusRtu).Baudrate = ModbusRtuBaudrate;
					(Adapter as BusAdapterModbusRtu).Parity = ModbusRtuParity;
					break;
				}
				IsAdapterConnected = Adapter.Connect();
				if (IsAdapterConnected)
				{
					// Passing this as the sender gets past the handler's timer check before the
					// timer runs, so drives are tried at once and not only after the first
					// one-second tick.
					DeviceReconnectEventHandler(this, null);
					reconnectTimer.Start();
				}
			}
			return IsAdapterConnected;
		}

		public bool ConnectAdapter(IBusAdapter busAdapter)
		{
			SelectAdapter(busAdapter);
			return ConnectSelectedAdapter();
		}

		public void DisconnectAdapter()
		{
			lock (_lock)
			{
				// Throws unless called on the application's UI thread, because it stops the
				// DispatcherTimer and changes collections that the UI thread owns.
				Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
				if (dispatcher == null || dispatcher.Thread != Application.Current.Dispatcher.Thread)
				{
					throw new InvalidOperationException(Resources.CommService_DisconnectAdapter_Not_called_from_UI_thread_);
				}
				// Repeats until every drive reports Disconnected. Each round stops the timer so no
				// reconnect can start, stops any scan, disconnects every drive synchronously, then
				// checks again after 10 ms.
				while (true)
				{
					reconnectTimer.Stop();
					ScanBusDevicesStop();
					systemDevices.ToList().ForEach(delegate(ISystemDevice x)
					{
						(x as SystemDevice).DisconnectPrivate(sync: true);
					});
					if (!systemDevices.Any((ISystemDevice d) => d.SystemConnectionState != SystemConnectionState.Disconnected))
					{
						break;
					}
					Thread.Sleep(10);
				}
				// The adapter is closed only after all drives are down. The scanned ids are
				// cleared because they came from that connection.
				if (IsAdapterConnected)
				{
					IsAdapterConnected = false;
					Adapter.Disconnect();
					scannedBusIds.Clear();
				}
				if (adapterDisconnection)
				{
					this.AdapterDisconnected?.Invoke();
				}
				// Cleared so a later disconnect that the user asked for does not raise the event.
				adapterDisconnection = false;
			}
		}

		public void ScanAdapters()
		{
			ScanAllAdapters();
		}

		public void SelectAdapter(IBusAdapter busAdapter)
		{
			if (!IsAdapterConnected)
			{
				// Null is accepted and clears the selection. An adapter missing from the filtered
				// list also clears the selection and then throws. While connected, the call does
				// nothing.
				if (filteredAdapters.Contains(busAdapter) || busAdapter == null)
				{
					Adapter = busAdapter;
					return;
				}
				Adapter = null;
				throw new InvalidOperationException(Resources.CommService_SelectAdapter_Adapter_not_found_);
			}
		}

		public void SetBusDevicesState(string busState)
		{
			Adapter.SetBusDevicesState(busState);
		}

		public ISystemDevice NewSystemDevice(DeviceDescriptor deviceDescriptor, string odXML = null)
		{
			// The device is listed right away, before it connects. The handlers attached here are
			// removed again in DeleteSystemDevice.
			SystemDevice systemDevice = new SystemDevice(this, deviceDescriptor, odXML);
			systemDevice.CommException += OnDeviceCommException;
			systemDevice.PropertyChanged += OnDevicePropertyChanged;
			systemDevices.Add(systemDevice);
			return systemDevice;
		}

		public bool DeleteSystemDevice(ISystemDevice systemDevice)
		{
			(systemDevice as SystemDevice).CommException -= OnDeviceCommException;
			(systemDevice as SystemDevice).PropertyChanged -= OnDevicePropertyChanged;
			(systemDevice as SystemDevice).Dispose();
			return systemDevices.Remove(systemDevice);
		}

		public void ClearSystemDevices()
		{
			// ToList takes a copy first, because DeleteSystemDevice removes items from
			// systemDevices during the loop.
			systemDevices.ToList().ForEach(delegate(ISystemDevice x)
			{
				DeleteSystemDevice(x as SystemDevice);
			});
		}

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void OnDeviceCommException(ISystemDevice systemDevice, Exception exception)
		{
			// Only an I/O error counts as loss of the adapter. Other errors are left to the
			// device's own handling.
			if (exception is DorlaDorException && ((DorlaDorException)exception).ErrorCode == Nlc.NlcErrorCode.NlcErrorIOError)
			{
				Log.Logger.Information(Resources.CommService_OnDeviceCommException_Adapter_not_available);
				adapterDisconnection = true;
				// The work is posted to the UI thread because DisconnectAdapter throws on any
				// other thread, and this handler is raised from a device's communication thread.
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					DisconnectAdapter();
					ScanAdapters();
				});
			}
		}

		private void DeviceReconnectEventHandler(object sender, EventArgs e)
		{
			// Ticks that arrive after the timer was stopped are ignored. The direct call from
			// ConnectSelectedAdapter passes this and is never ignored.
			if (sender != this && !reconnectTimer.IsEnabled)
			{
				return;
			}
			bool retryDue = ++reconnectTimeTicks >= 5;
			if (retryDue)
			{
				reconnectTimeTicks = 0u;
			}
			foreach (ISystemDevice systemDevice in systemDevices)
			{
				SystemDevice sysDev = systemDevice as SystemDevice;
				// The counter advances once per pass; on every fifth pass each unconnected drive
				// is tried.
				if (sysDev.SystemConnectionState != SystemConnectionState.ConnectedToFirmware && sysDev.SystemConnectionState != SystemConnectionState.ConnectedToBootloader)
				{
					if (!retryDue)
					{
						continue;
					}
					if (!sysDev.AutoConnect)
					{
						continue;
					}
					bool idInUse = false;
					// Another entry that is already connected with an equal bus id blocks this
					// one. The entry cannot match itself, because it is not connected.
					foreach (ISystemDevice otherDevice in systemDevices)
					{
						if (otherDevice.IsConnectedAny && otherDevice.Id.Equals(systemDevice.Id))
						{
							idInUse = true;
							break;
						}
					}
					// A duplicate id or an invalid id turns AutoConnect off, so the drive is not
					// tried again until Connect is called.
					if (!idInUse && sysDev.Id.IsValid)
					{
						sysDev.ConnectPrivate(sync: false);
					}
					else
					{
						sysDev.AutoConnect = false;
					}
				}
				else
				{
					if (sysDev.SystemConnectionState != SystemConnectionState.ConnectedToBootloader)
					{
						continue;
					}
					// The bootloader check talks to the drive, so it runs on a pool thread. A
					// drive that is no longer in the bootloader is disconnected with AutoConnect
					// left set, so later ticks may reconnect it.
					Task.Run(delegate
					{
						DeviceConnectionStateInfo deviceConnectionStateInfo = sysDev.CheckDeviceConnectionState();
						if (deviceConnectionStateInfo != DeviceConnectionStateInfo.DeviceConnectedToBootloader)
						{
							sysDev.DisconnectPrivate(sync: false);
						}
					});
				}
			}
		}

		public void ScanBusDevicesStart()
		{
			// Allows at most one scan at a time, and only with a connected adapter.
			if (IsAdapterConnected && scanningThread == null)
			{
				abortScanning = false;
				scanningThread = SafeCallThread.Create(ScanningThread);
				SafeCallThread.Run(scanningThread);
				NotifyPropertyChanged("Scanning");
			}
		}

		public void ScanBusDevicesStop()
		{
			if (scanningThread != null)
			{
				// Besides requesting the abort, this blocks until the scan thread has ended.
				abortScanning = true;
				StopScanningThread();
			}
		}

		private ResultVoid ScanEventHandler(object sender, BusScanInfo info, DeviceIdVector devicesFound, int data)
		{
			switch (info)
			{
			case BusScanInfo.BUS_SCAN_INFO_START:
				// The callback runs on the scan thread. Collection changes and progress are posted
				// to the dispatcher, but ScanStarted is raised on the scan thread itself.
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					scannedBusIds.Clear();
				});
				this.ScanStarted?.Invoke();
				break;
			case BusScanInfo.BUS_SCAN_INFO_PROGRESS:
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					this.ScanBusProgressUpdated?.Invoke(this, new ProgressChangedEventArgs(data, null));
				});
				break;
			case BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED:
			{
				// The found devices are converted into new objects here on the scan thread, so the
				// posted delegate reads only this copy.
				Collection<ScannedDeviceBusId> devicesFoundCopy = new Collection<ScannedDeviceBusId>();
				for (int i = 0; i < devicesFound.Count; i++)
				{
					byte[] array = devicesFound[i].getExtraId().ToArray();
					// For the EtherCAT bus types, an extra id of exactly six bytes becomes the
					// secondary id as a MAC string. Every other case gets an empty secondary id.
					ScannedDeviceBusId item = ((((Adapter.AdapterType == BusType.ETHERCAT) && array.Length == 6) ? new ScannedDeviceBusId(devicesFound[i].getDeviceId(), BusAddressConverter.MacAddressToString(array), Adapter.AdapterType, devicesFound[i].getDescription()) : new ScannedDeviceBusId(devicesFound[i].getDeviceId(), string.Empty, Adapter.AdapterType, devicesFound[i].getDescription())));
					devicesFoundCopy.Add(item);
				}
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					UpdateScannedDevices(devicesFoundCopy);
				});
				break;
			}
			case BusScanInfo.BUS_SCAN_INFO_END:
				break;
			}
			// Returning an error result is how the scan is told to stop.
			if (!abortScanning)
			{
				return new ResultVoid();
			}
			return new ResultVoid(Resources.CommService_ScanEventHandler_Abort);
		}

		private void UpdateScannedDevices(Collection<ScannedDeviceBusId> devicesFound)
		{
			// Appends only entries beyond the current count and treats earlier ones as unchanged.
			// Example: with 3 shown and 5 found, items 3 and 4 are added. Partial and final
			// reports both pass through here without duplicating.
			for (int i = scannedBusIds.Count; i < devicesFound.Count; i++)
			{
				scannedBusIds.Add(devicesFound[i]);
			}
		}

		private void StopScanningThread()
		{
			if (scanningThread != null)
			{
				abortScanning = true;
				// When called from the delegate that ScanningThread posts, the thread has nothing
				// left to do after posting, so Join returns.
				scanningThread.Join();
				scanningThread = null;
				NotifyPropertyChanged("Scanning");
			}
		}

		private void ScanningThread()
		{
			DeviceIdVector deviceIdVector = null;
			bool ioError = false;
			try
			{
				// Blocks until the scan ends or the callback aborts it. Only an I/O error is
				// remembered. Other DorlaDorExceptions leave a null result, and other exception
				// types are not caught.
				deviceIdVector = Adapter.ScanBus(ScanEventHandler);
			}
			catch (DorlaDorException ex)
			{
				if (ex.ErrorCode == Nlc.NlcErrorCode.NlcErrorIOError)
				{
					ioError = true;
				}
			}
			Collection<ScannedDeviceBusId> devicesFoundCopy = new Collection<ScannedDeviceBusId>();
			if (deviceIdVector != null)
			{
				for (int i = 0; i < deviceIdVector.Count; i++)
				{
					byte[] array = deviceIdVector[i].getExtraId().ToArray();
					ScannedDeviceBusId item = ((((Adapter.AdapterType == BusType.ETHERCAT) && array.Length == 6) ? new ScannedDeviceBusId(deviceIdVector[i].getDeviceId(), BusAddressConverter.MacAddressToString(array), Adapter.AdapterType, deviceIdVector[i].getDescription()) : new ScannedDeviceBusId(deviceIdVector[i].getDeviceId(), string.Empty, Adapter.AdapterType, deviceIdVector[i].getDescription())));
					devicesFoundCopy.Add(item);
				}
			}
			// Posting, not invoking, keeps this thread from waiting on the UI thread, which may
			// itself be blocked in Join. On the UI thread the final list, the thread cleanup,
			// ScanFinished and, after an I/O error, the disconnect and rescan run in that order.
			Application.Current.Dispatcher.BeginInvoke((Action)delegate
			{
				UpdateScannedDevices(devicesFoundCopy);
				StopScanningThread();
				this.ScanFinished?.Invoke();
				if (ioError)
				{
					DisconnectAdapter();
					ScanAdapters();
				}
			});
		}

		private void ScanAllAdapters()
		{
			// Scans every bus type. The result can hold adapters of types other than the selected
			// one.
			allScannedAdapters = comProvider.ScanForAdapters();
			if (Application.Current.Dispatcher.CheckAccess())
			{
				FilterOutAdapters();
			}
			else
			{
				Application.Current.Dispatcher.Invoke(FilterOutAdapters);
			}
			// Raised because filtering may have replaced or dropped the chosen adapter.
			NotifyPropertyChanged("Adapter");
		}

		private void FilterOutAdapters()
		{
			filteredAdapters.Clear();
			foreach (IBusAdapter allScannedAdapter in allScannedAdapters)
			{
				// A rescanned adapter with the same name replaces the old instance, so the choice
				// keeps pointing at a current object.
				if (selectedAdapters.TryGetValue(allScannedAdapter.AdapterType, out var value) && value.Name == allScannedAdapter.Name)
				{
					selectedAdapters.Remove(allScannedAdapter.AdapterType);
					selectedAdapters.Add(allScannedAdapter.AdapterType, allScannedAdapter);
				}
				if (SelectedBusType == allScannedAdapter.AdapterType)
				{
					filteredAdapters.Add(allScannedAdapter);
				}
			}
			// The stale keys are collected first, because the dictionary cannot change while its
			// keys are being enumerated.
			List<BusType> list = new List<BusType>();
			foreach (BusType key in selectedAdapters.Keys)
			{
				selectedAdapters.TryGetValue(key, out var selectedAdapter);
				if (!allScannedAdapters.Contains(selectedAdapter))
				{
					list.Add(key);
				}
			}
			foreach (BusType item in list)
			{
				selectedAdapters.Remove(item);
			}
			// Every bus type that still has no choice gets the first scanned adapter of that type.
			foreach (IBusAdapter scannedAdapter in allScannedAdapters)
			{
				if (!selectedAdapters.ContainsKey(scannedAdapter.AdapterType))
				{
					selectedAdapters.Add(scannedAdapter.AdapterType, scannedAdapter);
				}
			}
		}

		private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Re-raised with the device's current value, so listeners need not cast the sender.
			if (e.PropertyName == "SystemConnectionState")
			{
				this.SystemDeviceConnectionStateUpdated?.Invoke(sender, (sender as SystemDevice).SystemConnectionState);
			}
			else if (e.PropertyName == "IsConnectedAny")
			{
				this.SystemDeviceIsConnectedAnyUpdated?.Invoke(sender, (sender as SystemDevice).IsConnectedAny);
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			disposed = true;
		}

		public void EmergencyStopActivated()
		{
			// Stops any bus scan first, then passes the stop to every device; each device queues
			// its own write.
			ScanBusDevicesStop();
			foreach (ISystemDevice systemDevice in SystemDevices)
			{
				systemDevice.EmergencyStopActivated();
			}
		}
	}
}
