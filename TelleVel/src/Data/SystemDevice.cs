/*
 * Represents one drive on the connected adapter and carries all traffic with it. Connect and
 * disconnect run on short-lived threads, with state kept in SystemConnectionState (Disconnected,
 * Connecting, ConnectedToFirmware or ConnectedToBootloader, Disconnecting), and changes are
 * announced on the UI dispatcher. While the drive runs firmware, a scheduler thread queues
 * registered object collections when their interval comes due. An executor thread works the
 * queues: writes first, then high-priority reads, then normal reads, with a semaphore counting
 * pending jobs. Single objects can also be read or written directly under an adapter lock.
 * Communication errors become warnings and errors on linked dictionary elements, and an I/O error
 * or three timeouts in a row disconnect the drive.
 */
using Nlc;
using DorlaDor;
using TelleVel.Common;
using DeviceObjectDictionary;
using TelleVel.Data.CommUtils;
using TelleVel.Data.Descriptors;
using TelleVel.Data.Utils;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using lanbenia.techbase.threading;
using TelleVel.Properties;
using TelleVel.ViewModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using System.Text;
using CommonServiceLocator;
using CommunityToolkit.Mvvm.Messaging;
using TelleVel.Models.Other;
using TelleVel.ViewModels.Messages;
using ObjectEntryDataType = DeviceObjectDictionary.ObjectEntryDataType;

namespace TelleVel.Data
{
	public partial class CommService
	{
		/// <summary>
		/// Private and nested, so only CommService creates it. It keeps a reference back to the
		/// service to get the adapter and to stop bus scans.
		/// </summary>
		private class SystemDevice : ISystemDevice, IEmergencyStoppable, IObjectDictionaryComm, INotifyPropertyChanged, IDisposable
		{
			/// <summary>
			/// Shared signature of ReadObjectCollection and WriteObjectCollection, so one dequeue
			/// helper can run either operation on any queue.
			/// </summary>
			private delegate void CommunicationOperation(CommObjectEntryCollection collection);

			/// <summary>
			/// Longest scheduler wait, in milliseconds of schedulerStopwatch. The scheduler wakes
			/// at least this often even when nothing is due.
			/// </summary>
			private const long MaxSchedulerInterval = 1000L;

			/// <summary>
			/// Step size for normal-priority intervals, which are rounded up to a whole multiple of
			/// this value.
			/// </summary>
			private const long MinSchedulerInterval = 50L;

			/// <summary>
			/// Interval used for the common status objects registered after a successful connect.
			/// </summary>
			private const int CacheExpiryTime = 200;

			/// <summary>
			/// Position of each common object inside commonCommObjects, set by
			/// CommonObjectsCollectionUpdate. nanoJObjIndex is -1 when the dictionary lacks 0x2301.
			/// </summary>
			private int actualErrorCodeObjIndex;

			private int nanoJObjIndex;

			private int statusWordObjIndex;

			private ushort actualErrorCode;

			private int nanoJStatus;

			private ushort statusWord;

			/// <summary>
			/// The last state read from the adapter. Its property setter also starts or stops the
			/// worker threads.
			/// </summary>
			private DeviceConnectionStateInfo latestConnectionStateInfo;

			private SystemConnectionState systemConnectionState;

			/// <summary>
			/// The owning service. It supplies the adapter at connect time and stops bus scans on
			/// Connect.
			/// </summary>
			private readonly CommService deviceController;

			/// <summary>
			/// Holds the objects 0x603F, 0x2301 when present, and 0x6041, read every
			/// CacheExpiryTime while connected to firmware. Each completed read updates
			/// ActualErrorCode, NanoJStatus and StatusWord.
			/// </summary>
			private readonly CommObjectEntryCollection commonCommObjects;

			private readonly CommunicationOperation readingDelegate;

			private readonly CommunicationOperation writingDelegate;

			/// <summary>
			/// Changed under _lock. Both worker threads poll it to learn when to begin and when to
			/// leave their loops.
			/// </summary>
			private SystemCommunicationState communicationState;

			private Thread readSchedulerThread;

			private Thread communicationThread;

			private ObjectDictionaryAccessor dictionaryAccessor;

			private IBusAdapter adapter;

			private DeviceHandle deviceHandle;

			private ViewModelLocator locator;

			/// <summary>
			/// Counts consecutive timeouts. Any successful read or write sets it back to 0.
			/// </summary>
			private int timeoutErrorCounter;

			/// <summary>
			/// Cached probe result: -1 means unknown, 0 means no, 1 means yes. It goes back to -1
			/// whenever the connection state leaves firmware.
			/// </summary>
			private sbyte firmwareSamplerSupported = -1;

			private INanolibTranslationService nanolibTranslationService = ServiceLocator.Current.GetInstance<INanolibTranslationService>();

			/// <summary>
			/// Guards connection state changes, worker thread start and stop, and acceptance of
			/// queued jobs.
			/// </summary>
			private readonly object _lock = new object();

			/// <summary>
			/// Serializes direct object reads and writes through the adapter, both from callers and
			/// from the executor's collection reads.
			/// </summary>
			private readonly object _adaptorLock = new object();

			private readonly TimeSpan refreshInterval = TimeSpan.FromMilliseconds(200.0);

			private readonly TimeSpan refreshIntervalStrings = TimeSpan.FromMilliseconds(2000.0);

			/// <summary>
			/// Guards scheduledCommObjectEntries against the scheduler loop, and guards queue
			/// removal and reset.
			/// </summary>
			private readonly object schedulerLock = new object();

			/// <summary>
			/// Normal reads: served last, and only when no write and no high-priority read is
			/// pending.
			/// </summary>
			private readonly CommQueue readQueue = new CommQueue();

			/// <summary>
			/// Served after writes and before normal reads; a normal read collection also serves
			/// one of these between its objects.
			/// </summary>
			private readonly CommQueue highPriorityReadQueue = new CommQueue();

			/// <summary>
			/// Always served first, and also between the objects of a read collection.
			/// </summary>
			private readonly CommQueue writeQueue = new CommQueue();

			/// <summary>
			/// Time base for scheduling and for entry timestamps. It restarts when the scheduler
			/// starts and is reset when communication stops.
			/// </summary>
			private readonly Stopwatch schedulerStopwatch = new Stopwatch();

			/// <summary>
			/// Holds one permit per enqueued collection, and the executor takes one per loop.
			/// Stopping adds an extra permit to wake the executor and then drains what is left.
			/// </summary>
			private readonly SemaphoreSlim communicationJobs = new SemaphoreSlim(0);

			/// <summary>
			/// Collections read over and over at their own intervals until removed or until the
			/// device is disposed.
			/// </summary>
			private readonly Collection<CommObjectEntryCollection> scheduledCommObjectEntries = new Collection<CommObjectEntryCollection>();

			/// <summary>
			/// An auto-reset event set when a collection is added or communication stops, so the
			/// scheduler does not sleep out its full wait.
			/// </summary>
			private readonly EventWaitHandle schedulerWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

			private object readWriteSync = new object();

			public event SystemDeviceCommException CommException;

			public event PropertyChangedEventHandler PropertyChanged;

			public SystemDevice(CommService deviceController, DeviceDescriptor deviceDescriptor, string odXML = null)
			{
				// The locator supplies the project's default object dictionary bytes when no XML
				// is given.
				locator = new ViewModelLocator();
				this.deviceController = deviceController;
				Id = new SystemDeviceBusId(deviceController, deviceDescriptor, this);
				commonCommObjects = new CommObjectEntryCollection(Resources.SystemDevice_SystemDevice_Common_Objects);
				commonCommObjects.OnOperationCompleted += CommonCommObjectsOnOperationCompleted;
				// The dictionary must exist before the common object collection is built, because
				// that collection looks its objects up in it.
				SetObjectDictionary(odXML, !string.IsNullOrEmpty(odXML));
				readingDelegate = ReadObjectCollection;
				writingDelegate = WriteObjectCollection;
				CommonObjectsCollectionUpdate();
			}

			public ISystemDeviceBusId Id { get; private set; }

			/// <summary>
			/// The sampler is fetched from the adapter on every access, and is null while no
			/// adapter is held.
			/// </summary>
			public IDeviceSampler Sampler => adapter != null ? adapter.GetDeviceSampler(deviceHandle) : null;

			public ObjectDictionary DeviceDictionary { get; private set; }

			public byte[] Uid { get; private set; } = Array.Empty<byte>();

			public uint BootloaderVersion { get; private set; }

			public bool AutoConnect { get; set; } = true;

			public string DeviceName
			{
				get
				{
					if (Id != null)
					{
						return Id.Description;
					}
					return string.Empty;
				}
			}

			public uint ProductCode { get; private set; }

			public string HardwareVersion { get; private set; }

			public string FirmwareBuildId { get; private set; }

			public string BootloaderBuildId { get; private set; }

			public uint? HardwareGroup { get; private set; }

			public string SerialNumber { get; private set; }

			public int SupportedModes { get; private set; }

			public bool FirmwareSamplerSupported
			{
				get
				{
					if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
					{
						return false;
					}
					// Object 0x5031 is probed only once per firmware connection: a read that
					// succeeds means supported, and any exception means not supported.
					if (firmwareSamplerSupported < 0)
					{
						try
						{
							ReadObject(0x5031, 0);
							firmwareSamplerSupported = 1;
						}
						catch
						{
							firmwareSamplerSupported = 0;
						}
					}
					return firmwareSamplerSupported > 0;
				}
			}

			public ushort ActualErrorCode
			{
				get
				{
					return actualErrorCode;
				}
				private set
				{
					// Raises a change only when the value really differs, so the 200 ms polling
					// does not flood listeners.
					if (value != actualErrorCode)
					{
						actualErrorCode = value;
						NotifyPropertyChanged("ActualErrorCode");
					}
				}
			}

			public ushort StatusWord
			{
				get
				{
					return statusWord;
				}
				private set
				{
					if (value != statusWord)
					{
						statusWord = value;
						NotifyPropertyChanged("StatusWord");
					}
				}
			}

			public int NanoJStatus
			{
				get
				{
					return nanoJStatus;
				}
				private set
				{
					if (value != nanoJStatus)
					{
						nanoJStatus = value;
						NotifyPropertyChanged("NanoJStatus");
					}
				}
			}

			/// <summary>
			/// Runs on the UI thread after every connect and disconnect. A NanoJStatus of -1 means
			/// no value has been read yet.
			/// </summary>
			void ResetAttribyteProperties()
			{
				ActualErrorCode = 0;
				NanoJStatus = -1;
				StatusWord = 0;
			}

			/// <summary>
			/// True for both connected states. CommService uses it to stop a second entry with the
			/// same bus id from connecting.
			/// </summary>
			public bool IsConnectedAny => SystemConnectionState == SystemConnectionState.ConnectedToFirmware || SystemConnectionState == SystemConnectionState.ConnectedToBootloader;

			public DeviceConnectionStateInfo ConnectionState
			{
				get
				{
					return latestConnectionStateInfo;
				}
				private set
				{
					latestConnectionStateInfo = value;
					// Entering firmware starts the worker threads. Any other state stops them and
					// forgets the sampler probe, so a firmware or bootloader update that changes
					// state also switches the threads.
					if (latestConnectionStateInfo == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
					{
						StartCommunicationThreads();
						return;
					}
					firmwareSamplerSupported = -1;
					StopCommunicationThreads();
				}
			}

			public SystemConnectionState SystemConnectionState
			{
				get
				{
					return systemConnectionState;
				}
				private set
				{
					// The value is stored at once on the calling thread, but the notification is
					// posted, so listeners always run on the UI thread.
					systemConnectionState = value;
					Application.Current.Dispatcher.BeginInvoke((Action)delegate
					{
						NotifyPropertyChanged("SystemConnectionState");
					});
				}
			}

			public void Connect()
			{
				// Calling Connect while a connect is running turns AutoConnect off instead of on.
				// Otherwise any bus scan is stopped first. ConnectPrivate does nothing unless the
				// device is Disconnected.
				if (SystemConnectionState == SystemConnectionState.Connecting)
				{
					AutoConnect = false;
				}
				else
				{
					deviceController.ScanBusDevicesStop();
					AutoConnect = true;
				}
				ConnectPrivate(sync: false);
			}

			/// <summary>
			/// Works like Connect but waits for the connect thread to finish, and does not stop a
			/// running bus scan.
			/// </summary>
			public void ConnectSync()
			{
				if (SystemConnectionState == SystemConnectionState.Connecting)
				{
					AutoConnect = false;
				}
				else
				{
					AutoConnect = true;
				}
				ConnectPrivate(sync: true);
			}

			public void ConnectPrivate(bool sync)
			{
				Thread thread = null;
				// Checking the state and moving to Connecting happen under _lock, so two callers
				// can never both start a connect thread.
				lock (_lock)
				{
					if (SystemConnectionState == Data.SystemConnectionState.Disconnected)
					{
						SystemConnectionState = Data.SystemConnectionState.Connecting;
						thread = SafeCallThread.Create(ConnectDeviceTask);
						SafeCallThread.Run(thread);
					}
				}
				// When no thread was started, the current state is announced again so bound views
				// refresh.
				if (thread == null)
				{
					Application.Current.Dispatcher.BeginInvoke((Action)delegate
					{
						NotifyPropertyChanged("SystemConnectionState");
						NotifyPropertyChanged("ConnectionState");
						NotifyPropertyChanged("IsConnectedAny");
					});
				}
				else if (sync)
				{
					// In sync mode the caller waits for ConnectDeviceTask, including its finally
					// block.
					thread?.Join();
				}
			}

			public void Disconnect()
			{
				AutoConnect = false;
				DisconnectPrivate(sync: false);
			}

			public void DisconnectSync()
			{
				AutoConnect = false;
				DisconnectPrivate(sync: true);
			}

			private void ConnectDeviceTask()
			{
				ConnectionResult connectionResult = ConnectionResult.DeviceNotConnected;
				try
				{
					try
					{
						// Every early return leaves connectionResult other than Connected, so the
						// finally block resets the device to Disconnected.
						if (!Id.IsValid)
						{
							connectionResult = ConnectionResult.InvalidNodeID;
							return;
						}
						lock (deviceController)
						{
							if (deviceController.IsAdapterConnected)
							{
								// The adapter is captured once here and used for the whole
								// connection. Without a connected adapter the attempt ends as
								// AdapterNotConnected.
								adapter = deviceController.Adapter;
							}
							else
							{
								connectionResult = ConnectionResult.AdapterNotConnected;
								return;
							}
						}
						// The bus id must convert to an unsigned number, or the attempt ends as
						// InvalidNodeID.
						if (!(Id as SystemDeviceBusId).GetAsUInt(out var v))
						{
							connectionResult = ConnectionResult.InvalidNodeID;
							return;
						}
						DeviceId deviceId;
						switch (adapter.AdapterType)
						{
						case BusType.ETHERCAT:
							if (Id.SecondaryBusId != string.Empty)
							{
								// A stored MAC string is parsed back into bytes and passed as the
								// extra id. A badly formatted string throws and ends in the catch
								// below as DeviceNotConnected.
								ByteVector bytes = new ByteVector(PhysicalAddress.Parse(Id.SecondaryBusId).GetAddressBytes());
								deviceId = new DeviceId((adapter as BusAdapterGeneric).BusHardwareId, v, Id.Description, bytes, string.Empty);
							}
							else
							{
								deviceId = new DeviceId((adapter as BusAdapterGeneric).BusHardwareId, v, Id.Description);
							}
							break;
						default:
							deviceId = new DeviceId((adapter as BusAdapterGeneric).BusHardwareId, v, Id.Description);
							break;
						}
						// The adapter returns a handle kept for all later calls, and the temporary
						// DeviceId is then disposed.
						deviceHandle = adapter.AddDevice(deviceId);
						deviceId.Dispose();
					}
					catch (Exception exception)
					{
						connectionResult = ConnectionResult.DeviceNotConnected;
						Log.Error(exception, string.Format(Resources.SystemDevice_ConnectDeviceTask_Unable_to_init_the_device___0_, exception.Message));
						return;
					}
					try
					{
						adapter.ConnectDevice(deviceHandle);
						string deviceName = adapter.GetDeviceName(deviceHandle);
						(Id as SystemDeviceBusId).Description = deviceName;
						// Written to the field and not through the property, so the worker threads
						// do not start before the setup reads below.
						latestConnectionStateInfo = adapter.GetDeviceConnectionState(deviceHandle);
					}
					catch (Exception exception)
					{
						// On a failed connect, the device is disconnected and removed from the
						// adapter again, so the handle is not left registered.
						adapter.DisconnectDevice(deviceHandle);
						adapter.RemoveDevice(deviceHandle);
						Log.Error(exception, string.Format(Resources.SystemDevice_ConnectDeviceTask_Unable_to_connect_to_the_device___0_, exception.Message));
						connectionResult = ConnectionResult.DeviceNotConnected;
						return;
					}
					if (latestConnectionStateInfo == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
					{
						try
						{
							SupportedModes = ReadObject(0x6502, 0);
						}
						catch (Exception exception)
						{
							Log.Error(exception, Resources.SystemDevice_ConnectDeviceTask_Fail_to_read_supported_modes_);
						}
						try
						{
							SupportedModes = ReadObject(0x6502, 0);
						}
						catch (Exception exception)
						{
							Log.Error(exception, Resources.SystemDevice_ConnectDeviceTask_Fail_to_read_supported_modes_);
						}
					}
					if (adapter.AdapterType == BusType.ETHERCAT)
					{
						// For the EtherCAT bus types the secondary id is refreshed from the
						// adapter, but only when the extra id has exactly six bytes.
						byte[] array = adapter.GetDeviceId(deviceHandle).getExtraId().ToArray();
						if (array.Length == 6)
						{
							Id.SecondaryBusId = BusAddressConverter.MacAddressToString(array);
						}
					}
					connectionResult = ConnectionResult.Connected;
					// Setting the property starts the worker threads when the drive runs firmware,
					// before the identity reads below.
					ConnectionState = latestConnectionStateInfo;
					// The defaults stay in place when a read below fails. Each read is tried on
					// its own, so one failure does not skip the rest.
					ProductCode = 0u;
					HardwareVersion = Resources.SystemDevice_ConnectDeviceTask_Unknown;
					FirmwareBuildId = Resources.SystemDevice_ConnectDeviceTask_Unknown;
					BootloaderBuildId = Resources.SystemDevice_ConnectDeviceTask_Unknown;
					try
					{
						ProductCode = adapter.GetDeviceProductCode(deviceHandle);
					}
					catch
					{
					}
					try
					{
						HardwareVersion = adapter.GetDeviceHardwareVersion(deviceHandle);
					}
					catch
					{
					}
					try
					{
						SerialNumber = adapter.GetDeviceSerialNumber(deviceHandle);
					}
					catch
					{
					}
					if (ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
					{
						try
						{
							FirmwareBuildId = adapter.GetDeviceFirmwareBuildId(deviceHandle);
						}
						catch
						{
						}
					}
					if (ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToBootloader)
					{
						try
						{
							BootloaderBuildId = adapter.GetDeviceBootloaderBuildId(deviceHandle);
						}
						catch
						{
						}
					}
					try
					{
						Uid = adapter.GetDeviceUid(deviceHandle);
					}
					catch
					{
					}
					try
					{
						BootloaderVersion = adapter.GetDeviceBootloaderVersion(deviceHandle);
					}
					catch
					{
					}
					try
					{
						HardwareGroup = adapter.GetDeviceHardwareGroup(deviceHandle);
					}
					catch
					{
					}
				}
				finally
				{
					if (connectionResult != ConnectionResult.Connected)
					{
						// Reached on every exit, including the early returns. On failure the
						// adapter is dropped and the state goes back to Disconnected. On success
						// the state follows the connection info.
						adapter = null;
						ConnectionState = DeviceConnectionStateInfo.DeviceConnectedToNone;
						SystemConnectionState = Data.SystemConnectionState.Disconnected;
					}
					else
					{
						if (ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToBootloader)
						{
							SystemConnectionState = Data.SystemConnectionState.ConnectedToBootloader;
						}
						else
						{
							SystemConnectionState = Data.SystemConnectionState.ConnectedToFirmware;
						}
						// This registration is refused unless the state is ConnectedToFirmware, so
						// a drive in the bootloader gets no status polling.
						AddCommObjectEntryCollection(commonCommObjects, CacheExpiryTime);
						try
						{
							ReadNanoJVersion();
						}
						catch (Exception exception)
						{
							Log.Error(exception, exception.Message);
						}
					}
					// Posted after the state is set, so listeners see cleared cached values
					// together with the new state.
					Application.Current.Dispatcher.BeginInvoke((Action)delegate
					{
						ResetAttribyteProperties();
						NotifyPropertyChanged("ConnectionState");
						NotifyPropertyChanged("IsConnectedAny");
					});
				}
			}

			public uint NanoJVersion { get; private set; }

			private void ReadNanoJVersion()
			{
				if (adapter == null)
				{
					return;
				}
				try
				{
					// Reads 0x2303 subindex 1 and keeps only the values 512 and 768. Any other
					// value, or an OD error for a missing object, gives 0. A communication error
					// is listed among the conflicts; other than an OD error it is thrown again.
					NanoJVersion = (uint)ReadObject(0x2303, 1);
					if (NanoJVersion != 512 && NanoJVersion != 768)
					{
						NanoJVersion = 0u;
					}
				}
				catch (DorlaDorException ex)
				{
					string message = nanolibTranslationService.ImproveNanolibErrorMessage(ex.Message, "NanoJ");
					string explanation = nanolibTranslationService.TranslateErrorCode(ex.ExErrorCode);
					// The error of the connect is listed among the conflicts.
					WeakReferenceMessenger.Default.Send(new ErrorMessage { Errors = new List<ZenneTraError> { new ZenneTraError { Description = $"{message} - {explanation}" } } });
					if (ex.ErrorCode == Nlc.NlcErrorCode.NlcErrorODError)
					{
						NanoJVersion = 0u;
					}
					else
					{
						throw;
					}
				}
			}

			public void DisconnectPrivate(bool sync)
			{
				while (true)
				{
					Thread thread = null;
					lock (_lock)
					{
						// A disconnect starts only from a connected state. Disconnected,
						// Connecting and Disconnecting start nothing.
						if (SystemConnectionState == Data.SystemConnectionState.ConnectedToFirmware || SystemConnectionState == Data.SystemConnectionState.ConnectedToBootloader)
						{
							SystemConnectionState = Data.SystemConnectionState.Disconnecting;
							thread = SafeCallThread.Create(DisconnectDeviceTask);
							SafeCallThread.Run(thread);
						}
					}
					// In sync mode the loop repeats until the device is Disconnected. A device
					// that is still connecting is waited for and then disconnected. Async mode
					// makes a single attempt.
					if (sync)
					{
						thread?.Join();
						if (SystemConnectionState == Data.SystemConnectionState.Disconnected)
						{
							break;
						}
						continue;
					}
					break;
				}
			}

			private void DisconnectDeviceTask()
			{
				// The worker threads are stopped before the device leaves the adapter, so no
				// queued job uses a removed handle.
				StopCommunicationThreads();
				adapter.DisconnectDevice(deviceHandle);
				adapter.RemoveDevice(deviceHandle);
				adapter = null;
				ConnectionState = DeviceConnectionStateInfo.DeviceConnectedToNone;
				SystemConnectionState = Data.SystemConnectionState.Disconnected;
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					ResetAttribyteProperties();
					NotifyPropertyChanged("ConnectionState");
					NotifyPropertyChanged("IsConnectedAny");
				});
			}

			public NanoJProgramStatus RunNanoJProgram()
			{
				// Reads 0x2301. Bit value 4 is checked before bit value 1, so a status of 5
				// returns StoppedWithError. If neither bit is set, it writes 1 to 0x2300
				// and polls every 250 ms for up to 5 s, then gives up with StartFail.
				int programStatus = ReadObject(0x2301, 0);
				if ((programStatus & 4) > 0)
				{
					return NanoJProgramStatus.StoppedWithError;
				}
				if ((programStatus & 1) > 0)
				{
					return NanoJProgramStatus.AlreadyStarted;
				}
				WriteObject(0x2300, 0, 1);
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				while (stopwatch.ElapsedMilliseconds < 5000)
				{
					Thread.Sleep(250);
					programStatus = ReadObject(0x2301, 0);
					if ((programStatus & 4) > 0)
					{
						return NanoJProgramStatus.StoppedWithError;
					}
					if ((programStatus & 1) > 0)
					{
						return NanoJProgramStatus.Started;
					}
				}
				return NanoJProgramStatus.StartFail;
			}

			public void FreeSampler()
			{
				adapter?.FreeDeviceSampler(deviceHandle);
			}

			public void SetObjectDictionary(string odXML = null, bool isCustomOD = false)
			{
				// A null or empty XML string loads the project's default dictionary bytes.
				// Otherwise the XML text is encoded as UTF-8.
				DeviceDictionary = string.IsNullOrEmpty(odXML)
					? new ObjectDictionary(locator.GlobalProjectService.ObjectDictionaryBytes, this)
					: new ObjectDictionary(Encoding.UTF8.GetBytes(odXML), this);
				DeviceDictionary.IsCustomOD = isCustomOD;
				// Supported modes are first taken from the first default value of 0x6502.
				// Unparsable text gives 0. A later device read during connect overwrites this
				// value.
				if (DeviceDictionary.IsObjectExist(0x6502, 0))
				{
					StringStringMap defaultValues = DeviceDictionary.GetObject(0x6502, 0).DefaultValues;
					if (defaultValues.Values.Count > 0)
					{
						int.TryParse(defaultValues.Values.ToList()[0], out var supportedModes);
						SupportedModes = supportedModes;
					}
				}
				// Rebuilt because the common objects must come from the new dictionary.
				CommonObjectsCollectionUpdate();
				NotifyPropertyChanged("DeviceDictionary");
			}

			public bool Reboot(uint timeOut)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				try
				{
					// Returns false unless the device runs firmware, and also when any call
					// throws. A reading below 2 takes the first branch, anything else the second.
					int backupMode = ReadObject(0x2800, 0);
					if (backupMode < 2)
					{
						// Rounds timeOut up to whole thousands and caps it at 9, then adds 48 and
						// shifts the result into the top byte. Example: 2500 gives 3, so 51 << 24
						// is added to the constant.
						timeOut = (timeOut + 999) / 1000;
						if (timeOut > 9)
						{
							timeOut = 9u;
						}
						WriteObject(0x2800, 1, 0x747372 + (((int)timeOut + 48) << 24));
					}
					else
					{
						// In this branch timeOut is written unchanged to subindex 2 before the
						// constant is written to subindex 1.
						WriteObject(0x2800, 2, (int)timeOut);
						WriteObject(0x2800, 1, 0x746F6F62);
					}
					return true;
				}
				catch
				{
					return false;
				}
			}

			public bool AddCommObjectEntryCollection(CommObjectEntryCollection objectEntryCollection, long interval)
			{
				// Normal-priority intervals are rounded up to a multiple of 50, with 50 as the
				// minimum: 120 gives 150, 50 stays 50, and 0 or a negative value gives 50.
				// High-priority intervals are kept as given.
				objectEntryCollection.Reset();
				if (!objectEntryCollection.IsHighPriority)
				{
					interval = (interval + MinSchedulerInterval - 1) / MinSchedulerInterval;
					if (interval == 0)
					{
						interval = 1;
					}
					interval *= MinSchedulerInterval;
					if (interval < MinSchedulerInterval)
					{
						interval = MinSchedulerInterval;
					}
				}
				objectEntryCollection.Interval = interval;
				// The timestamp is set to now, so the first read comes due one interval later.
				objectEntryCollection.Timestamp = schedulerStopwatch.ElapsedMilliseconds;
				lock (_lock)
				{
					// Refused unless connected to firmware, and refused for a collection that is
					// already scheduled.
					if (SystemConnectionState != Data.SystemConnectionState.ConnectedToFirmware)
					{
						return false;
					}
					lock (schedulerLock)
					{
						if (scheduledCommObjectEntries.Contains(objectEntryCollection))
						{
							return false;
						}
						scheduledCommObjectEntries.Add(objectEntryCollection);
					}
				}
				// Wakes the scheduler, so the new collection's deadline is counted in the current
				// sleep.
				schedulerWaitHandle.Set();
				return true;
			}

			public bool RemoveCommObjectEntryCollection(CommObjectEntryCollection objectEntryCollection)
			{
				bool removed;
				lock (schedulerLock)
				{
					// Stops future scheduling and also drops a read of this collection that is
					// already queued. A read that is running still finishes.
					removed = scheduledCommObjectEntries.Remove(objectEntryCollection);
					if (removed)
					{
						if (objectEntryCollection.IsHighPriority)
						{
							highPriorityReadQueue.Remove(objectEntryCollection);
						}
						else
						{
							readQueue.Remove(objectEntryCollection);
						}
					}
				}
				return removed;
			}

			public bool ReadCommObjects(CommObjectEntryCollection objectEntryCollection)
			{
				lock (_lock)
				{
					// A one-off read is accepted only while the worker threads are Started. Each
					// accepted collection adds one permit.
					if (communicationState == SystemCommunicationState.Started)
					{
						objectEntryCollection.Reset();
						readQueue.Enqueue(objectEntryCollection);
						communicationJobs.Release();
						return true;
					}
				}
				return false;
			}

			public bool WriteCommObjects(CommObjectEntryCollection objectEntryCollection)
			{
				lock (_lock)
				{
					// Same admission rule as reads. Writes go to the queue the executor serves
					// first.
					if (communicationState == SystemCommunicationState.Started)
					{
						objectEntryCollection.Reset();
						writeQueue.Enqueue(objectEntryCollection);
						communicationJobs.Release();
						return true;
					}
				}
				return false;
			}

			public void SetObjectDictionaryAccessor(ObjectDictionaryAccessor accessor)
			{
				dictionaryAccessor = accessor;
			}

			public int ReadObject(ushort index, byte subIndex)
			{
				lock (_adaptorLock)
				{
					// Bypasses the queues. The call fails while no adapter is held, for example
					// after a disconnect.
					return adapter.ReadObject(deviceHandle, index, subIndex);
				}
			}

			public bool ObjectExistsOnDevice(ushort index, byte subindex)
			{
				try
				{
					// An OD error means the object is missing and gives false. Any other error is
					// thrown again. The value read is thrown away.
					ReadObject(index, subindex);
					return true;
				}
				catch (DorlaDorException ex)
				{
					if (ex.ErrorCode == Nlc.NlcErrorCode.NlcErrorODError)
					{
						return false;
					}
					throw;
				}
			}

			public string ReadString(ushort index, byte subIndex)
			{
				lock (_adaptorLock)
				{
					return adapter.ReadString(deviceHandle, index, subIndex);
				}
			}

			public byte[] ReadBytes(ushort index, byte subIndex)
			{
				lock (_adaptorLock)
				{
					return adapter.ReadBytes(deviceHandle, index, subIndex);
				}
			}

			public bool WriteObject(ushort index, byte subIndex, int value)
			{
				// The bit length comes from dictionaryAccessor, which must have been set through
				// SetObjectDictionaryAccessor first. An unknown object or a failed write is logged
				// and returns false.
				ObjectSubEntryBase entry = dictionaryAccessor.GetObject(index, subIndex);
				if (entry == null)
				{
					Log.Error(string.Format(Resources.SystemDevice_WriteObject_Unable_to_write_non_existing_object__0x_0_X__0x_1_X___value___2_, index, subIndex, value));
					return false;
				}
				try
				{
					lock (_adaptorLock)
					{
						adapter.WriteObject(deviceHandle, index, subIndex, value, (uint)entry.BitLength);
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, index, subIndex, value));
					return false;
				}
				return true;
			}

			public void WriteObjectEx(ushort index, byte subIndex, int value)
			{
				// Same as WriteObject but throws: ArgumentException for an object missing from the
				// dictionary, and adapter errors pass through to the caller.
				ObjectSubEntryBase entry = dictionaryAccessor.GetObject(index, subIndex);
				if (entry == null)
				{
					throw new ArgumentException(string.Format(Resources.SystemDevice_WriteObjectEx_Unable_to_write_object_not_included_in_the_OD_XML__0x_0_X__0x_1_X___value___2_, index, subIndex, value));
				}
				lock (_adaptorLock)
				{
					adapter.WriteObject(deviceHandle, index, subIndex, value, (uint)entry.BitLength);
				}
			}

			public bool WriteObjectDictionaryElement(IObjectDictionaryElement elm, byte[] bytes)
			{
				// Empty or null data is refused at once. A success clears OD errors and warnings
				// on the element, and a communication error becomes a warning or error on it.
				if (bytes == null || bytes.Length == 0)
				{
					return false;
				}
				try
				{
					lock (_adaptorLock)
					{
						adapter.WriteBytes(deviceHandle, elm.Index, elm.SubIndex, bytes);
					}
					elm.ClearErrors(ZenneTraErrorGroups.OdErrors);
					elm.ClearWarnings(ZenneTraWarningGroups.OdWarnings);
				}
				catch (DorlaDorException ex)
				{
					HandleWriteObjectException(ex, elm);
					return false;
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, elm.Index, elm.SubIndex, elm.GetValueAsInt()));
					return false;
				}
				return true;
			}

			public bool WriteObjectDictionaryBytes(ushort index, byte subIndex, byte[] bytes)
			{
				if (bytes == null || bytes.Length == 0)
				{
					return false;
				}
				// The object must exist in dictionaryAccessor, though its bit length is not used
				// for a byte write.
				ObjectSubEntryBase entry = dictionaryAccessor.GetObject(index, subIndex);
				if (entry == null)
				{
					Log.Error(string.Format(Resources.SystemDevice_WriteObject_Unable_to_write_non_existing_object__0x_0_X__0x_1_X___value___2_, index, subIndex, string.Concat<byte>(bytes)));
					return false;
				}
				try
				{
					lock (_adaptorLock)
					{
						adapter.WriteBytes(deviceHandle, index, subIndex, bytes);
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, index, subIndex, string.Concat<byte>(bytes)));
					return false;
				}
				return true;
			}

			public bool WriteObjectDictionaryElement(IObjectDictionaryElement elm, int value)
			{
				try
				{
					lock (_adaptorLock)
					{
						// The bit length comes from the element's own value type.
						adapter.WriteObject(deviceHandle, elm.Index, elm.SubIndex, value, (uint)elm.ValueType.BitLength());
					}
					elm.ClearErrors(ZenneTraErrorGroups.OdErrors);
					elm.ClearWarnings(ZenneTraWarningGroups.OdWarnings);
				}
				catch (DorlaDorException ex)
				{
					HandleWriteObjectException(ex, elm);
					return false;
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, elm.Index, elm.SubIndex, elm.GetValueAsInt()));
					return false;
				}
				return true;
			}

			public bool WriteObjectAsync(ushort index, byte subIndex, int value)
			{
				// Looks the object up in DeviceDictionary, not dictionaryAccessor, and only queues
				// the write. True means it was queued, not that it was written.
				ObjectSubEntryBase entry = DeviceDictionary.GetObject(index, subIndex);
				if (entry == null)
				{
					return false;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("WriteObjectAsync");
				collection.AddNewFor(entry);
				collection[0].SetValueFromInt(value);
				return WriteCommObjects(collection);
			}

			public void UpdateFirmware(byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler)
			{
				adapter.UpdateFirmware(deviceHandle, firmwareData, transferUpdateEventHandler);
				// The connection state is read again after the transfer, which starts or stops the
				// worker threads to match.
				ConnectionState = adapter.GetDeviceConnectionState(deviceHandle);
			}

			public void UpdateBootloader(byte[] bootloaderData, TransferUpdateEventHandler transferUpdateEventHandler)
			{
				adapter.UpdateBootloader(deviceHandle, bootloaderData, transferUpdateEventHandler);
				ConnectionState = adapter.GetDeviceConnectionState(deviceHandle);
			}

			public void UpdateNanoJ(byte[] nanoJData, TransferUpdateEventHandler transferUpdateEventHandler)
			{
				adapter.UploadNanoJ(deviceHandle, nanoJData, transferUpdateEventHandler);
				ConnectionState = adapter.GetDeviceConnectionState(deviceHandle);
			}

			public string GetBusDeviceState()
			{
				return adapter.GetBusDeviceState(deviceHandle);
			}

			public void SetBusDeviceState(string busState)
			{
				adapter.SetBusDeviceState(deviceHandle, busState);
			}

			public void Dispose()
			{
				Disconnect();
				// Repeats Disconnect every 10 ms until the state is Disconnected, which also waits
				// out a connect in progress. Only then are the semaphore and the wait handle disposed.
				while (SystemConnectionState != Data.SystemConnectionState.Disconnected)
				{
					Thread.Sleep(10);
					Disconnect();
				}
				communicationJobs.Dispose();
				schedulerWaitHandle.Dispose();
				scheduledCommObjectEntries.Clear();
			}

			public void EmergencyStopActivated()
			{
				// Queues a write of 0 to 0x6040 without waiting for it. The write is dropped when
				// the worker threads are not running.
				if (ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					CommObjectEntryCollection collection = new CommObjectEntryCollection("EmergencyStopActivated");
					collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 0);
					WriteCommObjects(collection);
				}
			}

			public DeviceConnectionStateInfo CheckDeviceConnectionState()
			{
				return adapter.CheckDeviceConnectionState(deviceHandle);
			}

			/// <summary>
			/// Used by the executor. The bit length comes from the entry's data type rather than
			/// from a dictionary lookup.
			/// </summary>
			private bool WriteObject(ushort index, byte subIndex, int value, ObjectEntryDataType objectEntryDataType)
			{
				try
				{
					lock (_adaptorLock)
					{
						adapter.WriteObject(deviceHandle, index, subIndex, value, (uint)objectEntryDataType.BitLength());
					}
				}
				catch (Exception ex)
				{
					Log.Error(ex, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, index, subIndex, value));
					return false;
				}
				return true;
			}

			private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			private void ResetCommunicationObjects()
			{
				lock (schedulerLock)
				{
					CommObjectEntryCollection collection;
					// Pending collections are marked completed so anyone waiting on them is
					// released. Leftover permits are drained, timestamps set to 0 and the
					// stopwatch reset, so after a restart each scheduled collection is due once
					// its interval has passed.
					while (readQueue.TryDequeue(out collection))
					{
						collection.OperationCompleted();
					}
					while (writeQueue.TryDequeue(out collection))
					{
						collection.OperationCompleted();
					}
					while (highPriorityReadQueue.TryDequeue(out collection))
					{
						collection.OperationCompleted();
					}
					while (communicationJobs.Wait(0))
					{
					}
					foreach (CommObjectEntryCollection entry in scheduledCommObjectEntries)
					{
						entry.Timestamp = 0L;
					}
					schedulerStopwatch.Reset();
				}
			}

			private void StartCommunicationThreads()
			{
				lock (_lock)
				{
					// Starts only from Stopped. Both threads start while the state is Starting and
					// wait until the finally block sets Started.
					if (communicationState != SystemCommunicationState.Stopped)
					{
						return;
					}
					try
					{
						communicationState = SystemCommunicationState.Starting;
						communicationThread = SafeCallThread.Create(CommunicationExecutor);
						communicationThread.Priority = ThreadPriority.Highest;
						readSchedulerThread = SafeCallThread.Create(CommObjectUpdateScheduler);
						readSchedulerThread.Priority = ThreadPriority.AboveNormal;
						SafeCallThread.Run(communicationThread);
						SafeCallThread.Run(readSchedulerThread);
					}
					finally
					{
						communicationState = SystemCommunicationState.Started;
					}
				}
			}

			private void StopCommunicationThreads()
			{
				lock (_lock)
				{
					if (communicationState != SystemCommunicationState.Started && communicationState != SystemCommunicationState.Stopping)
					{
						return;
					}
					// Stopping wakes the scheduler, which is joined first so it queues no new
					// jobs. One extra permit then wakes the executor from its Wait, and the
					// permits left after it exits are drained. Holding _lock keeps new jobs from
					// being queued in the meantime.
					communicationState = SystemCommunicationState.Stopping;
					schedulerWaitHandle.Set();
					try
					{
						if (readSchedulerThread.IsAlive)
						{
							readSchedulerThread.Join();
						}
						readSchedulerThread = null;
						if (communicationThread.IsAlive)
						{
							communicationJobs.Release();
							communicationThread.Join();
							while (communicationJobs.Wait(0))
							{
							}
						}
						communicationThread = null;
						ResetCommunicationObjects();
					}
					finally
					{
						communicationState = SystemCommunicationState.Stopped;
					}
				}
			}

			private void CommObjectUpdateScheduler()
			{
				// Waits until StartCommunicationThreads has finished.
				while (communicationState == SystemCommunicationState.Starting)
				{
					Thread.Sleep(10);
				}
				schedulerStopwatch.Restart();
				while (communicationState == SystemCommunicationState.Started)
				{
					long sleepTime = MaxSchedulerInterval;
					int jobs = 0;
					// If the device's own monitor is not obtained within 300 ms, the round is
					// skipped, and the scheduler waits up to MaxSchedulerInterval or until woken.
					if (Monitor.TryEnter(this, new TimeSpan(0, 0, 0, 0, 300)))
					{
						try
						{
							if (communicationState == SystemCommunicationState.Started)
							{
								lock (schedulerLock)
								{
									long now = schedulerStopwatch.ElapsedMilliseconds;
									foreach (CommObjectEntryCollection entry in scheduledCommObjectEntries)
									{
										if (entry.Timestamp + entry.Interval <= now)
										{
											// A due entry moves ahead one interval. If it is still
											// behind, it is set one interval past now. Example:
											// timestamp 0, interval 50, now 170: it moves to 50,
											// is still behind, and becomes 220.
											entry.Timestamp += entry.Interval;
											if (entry.Timestamp < now)
											{
												entry.Timestamp = now + entry.Interval;
											}
											if (entry.IsHighPriority)
											{
												highPriorityReadQueue.Enqueue(entry);
											}
											else
											{
												readQueue.Enqueue(entry);
											}
											jobs++;
										}
										// The wait is the time to the earliest next deadline,
										// capped at 1000. With deadlines 30 ms and 400 ms away, it
										// waits 30 ms.
										if (entry.Timestamp + entry.Interval - now < sleepTime)
										{
											sleepTime = entry.Timestamp + entry.Interval - now;
										}
									}
								}
							}
						}
						finally
						{
							Monitor.Exit(this);
						}
					}
					if (jobs > 0)
					{
						// Permits are released after the locks are left, one per queued
						// collection.
						communicationJobs.Release(jobs);
					}
					if (sleepTime <= 0)
					{
						// Zero or negative waits become 1 ms, since WaitOne treats -1 as wait
						// forever and rejects other negative values.
						sleepTime = 1;
					}
					schedulerWaitHandle.WaitOne((int)sleepTime);
				}
			}

			private void CommunicationExecutor()
			{
				while (communicationState == SystemCommunicationState.Starting)
				{
					Thread.Sleep(10);
				}
				while (communicationState == SystemCommunicationState.Started)
				{
					// Each permit handles at most one collection. The extra permit from a stop is
					// recognized by the state check that follows.
					communicationJobs.Wait();
					if (communicationState != SystemCommunicationState.Started)
					{
						break;
					}
					if (!TryToDequeueAndExecute(writeQueue, writingDelegate) && !TryToDequeueAndExecute(highPriorityReadQueue, readingDelegate))
					{
						TryToDequeueAndExecute(readQueue, readingDelegate);
					}
				}
				CommObjectEntryCollection collection;
				// Collections left over at shutdown are marked completed so their waiters return.
				while (highPriorityReadQueue.TryDequeue(out collection))
				{
					collection.OperationCompleted();
				}
				while (readQueue.TryDequeue(out collection))
				{
					collection.OperationCompleted();
				}
				while (writeQueue.TryDequeue(out collection))
				{
					collection.OperationCompleted();
				}
			}

			private bool TryToDequeueAndExecute(CommQueue queue, CommunicationOperation operation)
			{
				if (queue.TryDequeue(out var collection))
				{
					operation(collection);
					// The collection is marked completed even when the operation returned early
					// after an error or a stop.
					collection.OperationCompleted();
					return true;
				}
				return false;
			}

			private void HandleNanolibException(List<CommObjectEntryBase> commObjects, DorlaDorException exception)
			{
				ZenneTraErrorType error = ZenneTraErrorType.NotError;
				ZenneTraWarningType warning = ZenneTraWarningType.NotWarning;
				// OD error gives a does-not-exist warning. An access error gives no-write-access
				// for extended code 0x06010002, a no-read-access warning for 0x06010001, and
				// unsupported access for anything else. A type mismatch and an SDO abort with a
				// nonzero extended code give errors. Other codes, such as timeouts, mark nothing.
				switch (exception.ErrorCode)
				{
				case Nlc.NlcErrorCode.NlcErrorODError:
					warning = ZenneTraWarningType.DeviceOdDoesNotExist;
					break;
				case Nlc.NlcErrorCode.NlcErrorODAccessError:
					switch (exception.ExErrorCode)
					{
					case 0x06010002u:
						error = ZenneTraErrorType.DeviceOdNoWriteAccess;
						break;
					case 0x06010001u:
						warning = ZenneTraWarningType.DeviceOdNoReadAccess;
						break;
					default:
						error = ZenneTraErrorType.DeviceOdUnsupportedAccess;
						break;
					}
					break;
				case Nlc.NlcErrorCode.NlcErrorODTypeMismatch:
					error = ZenneTraErrorType.DeviceOdTypeMismatch;
					break;
				case Nlc.NlcErrorCode.NlcErrorSdoAbort:
					if (exception.ExErrorCode != 0u)
					{
						error = ZenneTraErrorType.DeviceOdInvalidValue;
					}
					break;
				}
				if (error == ZenneTraErrorType.NotError && warning == ZenneTraWarningType.NotWarning)
				{
					return;
				}
				bool first = true;
				foreach (CommObjectEntryBase commObject in commObjects)
				{
					// Logs only once per group. The element updates are posted, because elements
					// are changed on the UI thread.
					if (first)
					{
						first = false;
						Log.Logger.Error(exception, string.Format(Resources.SystemDevice_HandleNanolibException_Inaccessable_object___0___1_, commObject.Index, commObject.SubIndex));
					}
					if (commObject.LinkedOdElement != null)
					{
						Application.Current.Dispatcher.BeginInvoke((Action)delegate
						{
							if (warning != ZenneTraWarningType.NotWarning)
							{
								commObject.LinkedOdElement.SetWarning(warning);
							}
							if (error != ZenneTraErrorType.NotError)
							{
								commObject.LinkedOdElement.SetError(error);
							}
						});
					}
				}
			}

			private void HandleNanolibException(CommObjectEntryBase commObject, DorlaDorException exception)
			{
				List<CommObjectEntryBase> commObjects = new List<CommObjectEntryBase> { commObject };
				HandleNanolibException(commObjects, exception);
			}

			private void ReadObjectCollection(CommObjectEntryCollection readCollection)
			{
				lock (readCollection.SyncRoot)
				{
					Dictionary<string, List<CommObjectEntryBase>> groups = new Dictionary<string, List<CommObjectEntryBase>>();
					// Entries are grouped by index and subindex, so each object is read once and
					// the value copied to every entry. Entries already marked as missing on the
					// device are skipped.
					foreach (CommObjectEntryBase entry in readCollection)
					{
						if (entry.LinkedOdElement != null && entry.LinkedOdElement.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist))
						{
							continue;
						}
						string key = string.Format(Resources.OscilloscopeChannelDataEntry_ValidateField__0_X4___1_X2_, entry.Index, entry.SubIndex);
						if (!groups.TryGetValue(key, out var group))
						{
							group = new List<CommObjectEntryBase>();
							groups.Add(key, group);
						}
						group.Add(entry);
					}
					bool isHighPriority = readCollection.IsHighPriority;
					foreach (List<CommObjectEntryBase> group in groups.Values)
					{
						// Before each object, one pending write and, for normal reads, one
						// high-priority read are served. Their permits stay counted, so the
						// executor later finds an empty queue for them and does nothing.
						if (writeQueue.Count > 0)
						{
							TryToDequeueAndExecute(writeQueue, writingDelegate);
						}
						if (!isHighPriority && highPriorityReadQueue.Count > 0)
						{
							TryToDequeueAndExecute(highPriorityReadQueue, readingDelegate);
						}
						// A stop ends the collection between objects.
						if (communicationState != SystemCommunicationState.Started)
						{
							return;
						}
						CommObjectEntryBase first = group.First();
						ObjectEntryDataType dataType = first.DataType;
						ushort index = first.Index;
						byte subIndex = first.SubIndex;
						try
						{
							object value;
							// The reader is chosen from the first entry's data type. Entries in
							// one group share index and subindex.
							switch (dataType)
							{
							case ObjectEntryDataType.OS:
							case ObjectEntryDataType.DOMAIN:
								value = ReadBytes(index, subIndex);
								break;
							case ObjectEntryDataType.VS:
								value = ReadString(index, subIndex);
								break;
							default:
								value = ReadObject(index, subIndex);
								break;
							}
							// A successful read clears the timeout count and gives every entry in
							// the group the same timestamp.
							timeoutErrorCounter = 0;
							long timestamp = schedulerStopwatch.ElapsedMilliseconds;
							foreach (CommObjectEntryBase entry in group)
							{
								switch (dataType)
								{
								case ObjectEntryDataType.OS:
								case ObjectEntryDataType.DOMAIN:
									(entry as CommObjectEntry<byte[]>).Value = (byte[])value;
									break;
								case ObjectEntryDataType.VS:
									(entry as CommObjectEntry<string>).Value = (string)value;
									break;
								default:
									entry.SetValueFromInt((int)value);
									break;
								}
								entry.Timestamp = timestamp;
							}
						}
						catch (Exception ex)
						{
							if (ex is DorlaDorException commException)
							{
								HandleNanolibException(group, commException);
							}
							// An I/O error, or the third timeout in a row, drops the rest of the
							// collection. Other errors move on to the next object.
							if (HandleCommunicationException(ex))
							{
								return;
							}
						}
					}
				}
			}

			private void WriteObjectCollection(CommObjectEntryCollection collection)
			{
				lock (collection.SyncRoot)
				{
					// Entries are written strictly in order, one at a time, which the command
					// sequences below depend on.
					foreach (CommObjectEntryBase entry in collection)
					{
						if (communicationState != SystemCommunicationState.Started)
						{
							return;
						}
						try
						{
							switch (entry.DataType)
							{
							case ObjectEntryDataType.VS:
							case ObjectEntryDataType.OS:
							case ObjectEntryDataType.DOMAIN:
								// String and byte types cannot be written here. The thrown
								// exception is logged like a failed write, and the next entry is
								// still written.
								throw new NotSupportedException();
							}
							WriteObject(entry.Index, entry.SubIndex, entry.GetValueAsInt(), entry.DataType);
							timeoutErrorCounter = 0;
						}
						catch (Exception ex)
						{
							if (ex is DorlaDorException commException)
							{
								HandleNanolibException(entry, commException);
							}
							Log.Logger.Error(ex, Resources.SystemDevice_WriteObjectCollection_Error_while_writing_object_collection);
							if (HandleCommunicationException(ex))
							{
								return;
							}
						}
					}
				}
			}

			private bool HandleCommunicationException(Exception exception)
			{
				try
				{
					// Returns true when the caller should abandon its collection. An I/O error
					// posts a disconnect at once. Timeouts are counted, and the third in a row is
					// logged and posts a disconnect.
					if (exception is DorlaDorException commException)
					{
						if (commException.ErrorCode == Nlc.NlcErrorCode.NlcErrorIOError)
						{
							Application.Current.Dispatcher.BeginInvoke((Action)delegate
							{
								DisconnectPrivate(sync: false);
							});
							return true;
						}
						if (commException.ErrorCode == Nlc.NlcErrorCode.NlcErrorTimeout || commException.ErrorCode == Nlc.NlcErrorCode.NlcErrorCommunicationTimeout)
						{
							Interlocked.Increment(ref timeoutErrorCounter);
							if (timeoutErrorCounter > 2)
							{
								Log.Logger.Information(string.Format(Resources.SystemDevice_HandleCommunicationException_Lost_connection_with_a_device___0___1_, DeviceName, Id.ToString()));
								Application.Current.Dispatcher.BeginInvoke((Action)delegate
								{
									DisconnectPrivate(sync: false);
								});
								return true;
							}
							return false;
						}
					}
					return false;
				}
				finally
				{
					// Always raised, whatever the outcome. CommService watches it for I/O errors,
					// which it treats as loss of the adapter.
					CommException?.Invoke(this, exception);
				}
			}

			private void CommonObjectsCollectionUpdate()
			{
				lock (commonCommObjects.SyncRoot)
				{
					commonCommObjects.Clear();
					int count = 0;
					// Fixed order: 0x603F, then 0x2301 if present, then 0x6041. With 0x2301
					// present the positions are 0, 1 and 2; without it, the status word is at 1
					// and nanoJObjIndex is -1.
					commonCommObjects.AddNewFor(DeviceDictionary.GetObject(0x603F, 0));
					actualErrorCodeObjIndex = count++;
					if (DeviceDictionary.IsObjectExist(0x2301, 0))
					{
						commonCommObjects.AddNewFor(DeviceDictionary.GetObject(0x2301, 0));
						nanoJObjIndex = count++;
					}
					else
					{
						nanoJObjIndex = -1;
					}
					commonCommObjects.AddNewFor(DeviceDictionary.GetObject(0x6041, 0));
					statusWordObjIndex = count++;
				}
			}

			private void CommonCommObjectsOnOperationCompleted(object sender, CommEventCompletedEventArgs e)
			{
				// Runs after every completed read of the common objects. The error code and the
				// status word are cut down to ushort.
				ActualErrorCode = (ushort)commonCommObjects[actualErrorCodeObjIndex].GetValueAsInt();
				if (nanoJObjIndex >= 0)
				{
					NanoJStatus = commonCommObjects[nanoJObjIndex].GetValueAsInt();
				}
				StatusWord = (ushort)commonCommObjects[statusWordObjIndex].GetValueAsInt();
			}

			private void HandleWriteObjectException(DorlaDorException exception, IObjectDictionaryElement elm)
			{
				ZenneTraErrorType error = ZenneTraErrorType.NotError;
				ZenneTraWarningType warning = ZenneTraWarningType.NotWarning;
				// Maps errors like HandleNanolibException, but on the caller's thread and without
				// the read-access case. An unmapped code is logged as a plain write failure.
				switch (exception.ErrorCode)
				{
				case Nlc.NlcErrorCode.NlcErrorODError:
					warning = ZenneTraWarningType.DeviceOdDoesNotExist;
					break;
				case Nlc.NlcErrorCode.NlcErrorODAccessError:
					error = exception.ExErrorCode == 0x06010002u ? ZenneTraErrorType.DeviceOdNoWriteAccess : ZenneTraErrorType.DeviceOdUnsupportedAccess;
					break;
				case Nlc.NlcErrorCode.NlcErrorODTypeMismatch:
					error = ZenneTraErrorType.DeviceOdTypeMismatch;
					break;
				case Nlc.NlcErrorCode.NlcErrorSdoAbort:
					if (exception.ExErrorCode != 0u)
					{
						error = ZenneTraErrorType.DeviceOdInvalidValue;
					}
					break;
				}
				if (error != ZenneTraErrorType.NotError || warning != ZenneTraWarningType.NotWarning)
				{
					if (warning != ZenneTraWarningType.NotWarning)
					{
						elm.SetWarning(warning);
					}
					if (error != ZenneTraErrorType.NotError)
					{
						elm.SetError(error);
					}
					Log.Logger.Error(exception, string.Format(Resources.SystemDevice_HandleNanolibException_Inaccessable_object___0___1_, elm.Index, elm.SubIndex));
				}
				else
				{
					Log.Error(exception, string.Format(Resources.SystemDevice_WriteObject_Fail_to_write_object__0x_0_X__0x_1_X___value___2_, elm.Index, elm.SubIndex, elm.GetValueAsInt()));
				}
			}

			public void MotorJogVelocity(int velocity, int acceleration, int deceleration)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection(Resources.SystemDevice_SetVelocityProfileMode_MotorJogVelocity);
				// Queued in order: 6 to 0x6040, mode 3 to 0x6060, then velocity, acceleration and
				// deceleration, then 6, 7 and 15 to 0x6040. Waits for the writes only when the
				// queue accepted them.
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6060, 0), 3);
				collection.AddNewFor(DeviceDictionary.GetObject(0x60FF, 0), velocity);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6083, 0), acceleration);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6084, 0), deceleration);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 7);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 15);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public void SetVelocityProfileMode()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection(Resources.SystemDevice_SetVelocityProfileMode_MotorJogVelocity);
				// The first two steps of MotorJogVelocity, without the velocity values or the
				// later control writes.
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6060, 0), 3);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public bool OperationEnable()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				// Drives the state machine through direct adapter calls, not through the queue.
				return DS402StateTransition(DS402State.OperationEnabled);
			}

			public bool SwitchedOn()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				return DS402StateTransition(DS402State.SwitchenOn);
			}

			public void SetVolocityParameters(int velocity, int acceleration, int deceleration)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("SetVolocityParameters");
				// Writes only the three profile values, without touching 0x6040 or 0x6060, and
				// waits for completion.
				collection.AddNewFor(DeviceDictionary.GetObject(0x60FF, 0), velocity);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6083, 0), acceleration);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6084, 0), deceleration);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public bool MoveTorqueMode(int targetTorque, int maxTorque, int torqueSlope)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				try
				{
					// Calls the adapter directly, outside the queues. It writes mode 4 as 8 bits,
					// and brings the drive to SwitchedOn only if 0x6061 does not yet read 4.
					// Returns true only if 0x6061 reads 4 after enabling; any exception gives
					// false.
					adapter.WriteObject(deviceHandle, 0x6060, 0, 4, 8u);
					sbyte mode = (sbyte)adapter.ReadObject(deviceHandle, 0x6061, 0);
					if (mode != 4 && !DS402StateTransition(DS402State.SwitchenOn))
					{
						return false;
					}
					adapter.WriteObject(deviceHandle, 0x6071, 0, targetTorque, 16u);
					adapter.WriteObject(deviceHandle, 0x6072, 0, maxTorque, 16u);
					adapter.WriteObject(deviceHandle, 0x6087, 0, torqueSlope, 32u);
					if (!DS402StateTransition(DS402State.OperationEnabled))
					{
						return false;
					}
					mode = (sbyte)adapter.ReadObject(deviceHandle, 0x6061, 0);
					return mode == 4;
				}
				catch
				{
					return false;
				}
			}

			public void MotorJogPosition(int position, int velocity, bool relative)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("MotorJogPosition");
				collection.AddNewFor(DeviceDictionary.GetObject(0x607A, 0), position);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6081, 0), velocity);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6083, 0), 500);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6084, 0), 500);
				// Relative mode adds 64 to the last two control writes: 15 becomes 79 and 31
				// becomes 95. Acceleration and deceleration are fixed at 500.
				int relativeBit = relative ? 64 : 0;
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6060, 0), 1);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 7);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 15 | relativeBit);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 31 | relativeBit);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public void MotorStop()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("MotorStop");
				// A single queued write of 6 to 0x6040, waited for.
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public void MotorQuickStop()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("MotorStop");
				// A single queued write of 0 to 0x6040, waited for.
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 0);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public void MotorAutoSetup()
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return;
				}
				CommObjectEntryCollection collection = new CommObjectEntryCollection("MotorAutoSetup");
				// Writes mode 254 to 0x6060 between 6 writes to 0x6040, then 7, 15 and 31 to
				// 0x6040, in order.
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6060, 0), 254);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 6);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 7);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 15);
				collection.AddNewFor(DeviceDictionary.GetObject(0x6040, 0), 31);
				if (WriteCommObjects(collection))
				{
					collection.Wait();
				}
			}

			public bool MoveToPosition(int targetPosition, int targetVelocity, int accleration, int deceleration, bool relative)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				try
				{
					// Direct adapter calls: mode 1 to 0x6060, SwitchedOn only if 0x6061 does not
					// yet read 1, 15 to 0x6040, then OperationEnabled. The targets are written
					// only if 0x6061 then reads 1.
					adapter.WriteObject(deviceHandle, 0x6060, 0, 1, 8u);
					sbyte mode = (sbyte)adapter.ReadObject(deviceHandle, 0x6061, 0);
					if (mode != 1 && !DS402StateTransition(DS402State.SwitchenOn))
					{
						return false;
					}
					adapter.WriteObject(deviceHandle, 0x6040, 0, 15, 16u);
					if (!DS402StateTransition(DS402State.OperationEnabled))
					{
						return false;
					}
					mode = (sbyte)adapter.ReadObject(deviceHandle, 0x6061, 0);
					if (mode != 1)
					{
						return false;
					}
					adapter.WriteObject(deviceHandle, 0x607A, 0, targetPosition, 32u);
					adapter.WriteObject(deviceHandle, 0x6081, 0, targetVelocity, 32u);
					adapter.WriteObject(deviceHandle, 0x6083, 0, accleration, 32u);
					adapter.WriteObject(deviceHandle, 0x6084, 0, deceleration, 32u);
					// The final control value is 127 for relative and 63 for absolute; they differ
					// by 64, the same bit MotorJogPosition adds.
					if (relative)
					{
						adapter.WriteObject(deviceHandle, 0x6040, 0, 127, 16u);
					}
					else
					{
						adapter.WriteObject(deviceHandle, 0x6040, 0, 63, 16u);
					}
					return true;
				}
				catch
				{
					return false;
				}
			}

			private bool DS402StateTransition(DS402State requiredState)
			{
				if (ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
				{
					return false;
				}
				try
				{
					DS402State previousState = DS402State.Unknown;
					int repeats = 0;
					while (true)
					{
						// Reads and decodes 0x6041 with no delay between rounds, and returns true
						// once the target state is reached. A state equal to the one before adds
						// to repeats, which is not reset when the state changes, so 21 such rounds
						// in total give false.
						ushort status = (ushort)adapter.ReadObject(deviceHandle, 0x6041, 0);
						DS402State currentState = DS402StateHelper.DecodeStatusWord(status);
						if (currentState == requiredState)
						{
							return true;
						}
						if (previousState == currentState)
						{
							repeats++;
							if (repeats > 20)
							{
								return false;
							}
						}
						previousState = currentState;
						// Which command is written depends on whether the target's numeric enum
						// value is below 1 or below 2. A state not listed writes nothing and is
						// simply read again. Any exception gives false.
						switch (currentState)
						{
						case DS402State.SwitchOnDisabled:
							if ((int)requiredState < 1)
							{
								return false;
							}
							adapter.WriteObject(deviceHandle, 0x6040, 0, 6, 16u);
							break;
						case DS402State.ReadyToSwitchOn:
							adapter.WriteObject(deviceHandle, 0x6040, 0, (int)requiredState < 2 ? 4 : 7, 16u);
							break;
						case DS402State.SwitchenOn:
							adapter.WriteObject(deviceHandle, 0x6040, 0, (int)requiredState < 2 ? 6 : 15, 16u);
							break;
						case DS402State.OperationEnabled:
							adapter.WriteObject(deviceHandle, 0x6040, 0, (int)requiredState < 2 ? 7 : 2, 16u);
							break;
						case DS402State.QuickStopActive:
							adapter.WriteObject(deviceHandle, 0x6040, 0, 4, 16u);
							break;
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Worker thread lifecycle: Stopped, then Starting while the threads are created, Started
		/// while they run, Stopping during shutdown, and back to Stopped.
		/// </summary>
		private enum SystemCommunicationState
		{
			Stopped,
			Starting,
			Started,
			Stopping
		}

		/// <summary>
		/// Raised by a SystemDevice for every communication exception it handles. CommService
		/// subscribes in NewSystemDevice.
		/// </summary>
		private delegate void SystemDeviceCommException(ISystemDevice systemDevice, Exception exception);
	}
}
