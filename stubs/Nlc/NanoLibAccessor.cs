// Stand-in for the native device library's entry points (Nanolib, NanoLibAccessor, ProfinetDCP, SamplerInterface)
// over simulated bus hardware: one adapter of each protocol the callers list, with simulated devices in memory.
// No network traffic: every bus, device and Profinet DCP answer lives in this process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Nlc
{
    /// <summary>
    /// One process-wide SimWorld, created once in the Nanolib static field, holds the simulated
    /// buses, the devices and a table of numbered device handles. NanoLibAccessor, ProfinetDCP and
    /// SamplerInterface all share it and reach buses and devices through its Bus, Handle and Device
    /// helpers. These helpers run a callback under one lock and turn an unknown bus, an unknown
    /// handle, a closed bus, an unconnected device or a silent device into a failed ResultState.
    /// Callers open a bus, scan it, add a device to get a handle, and connect before reads, writes,
    /// uploads or sampling succeed. Scan, transfer and sampler callbacks are invoked outside the
    /// lock.
    /// </summary>
    public static class Nanolib
    {
        public const string BUS_HARDWARE_ID_PROTOCOL_CANOPEN = "CANopen";
        public const string BUS_HARDWARE_ID_PROTOCOL_MODBUS_RTU = "MODBUS RTU";
        public const string BUS_HARDWARE_ID_PROTOCOL_MODBUS_VCP = "MODBUS VCP";
        public const string BUS_HARDWARE_ID_PROTOCOL_MSC = "MSC";
        public const string BUS_HARDWARE_ID_PROTOCOL_MODBUS_TCP = "MODBUS TCP";
        public const string BUS_HARDWARE_ID_PROTOCOL_RESTFULL_API = "RESTful API";
        public const string BUS_HARDWARE_ID_PROTOCOL_ETHERCAT = "EtherCAT";
        public const string BUS_HARDWARE_ID_USB_BUS = "USB";

        private static readonly NanoLibAccessor accessor = new NanoLibAccessor(new SimWorld());

        public static NanoLibAccessor getNanoLibAccessor() => accessor;
    }

    internal class SimBus
    {
        internal BusHardwareId Id;
        internal bool Open, DcpAvailable;
        internal Dictionary<string, string> Options = new Dictionary<string, string>();
        internal List<SimDevice> Devices = new List<SimDevice>();
    }

    internal class SimHandle
    {
        internal DeviceId Id;
        internal bool Connected;
        internal SimSampler Sampler = new SimSampler();
    }

    internal class SimSampler
    {
        internal SamplerState State;
        internal ResultState LastError = ResultState.Ok();
        internal List<OdIndex> Addresses = new List<OdIndex>();
        internal uint Period, Duration;
        internal SamplerNotify Notify;
        internal long AppData;
        internal ulong Iteration;
        internal Timer Timer;
        internal Stopwatch Clock = new Stopwatch();
        internal SampleDataVector Buffer = new SampleDataVector();
    }

    internal class SimWorld
    {
        internal readonly object Sync = new object();
        internal readonly List<SimBus> Buses = new List<SimBus>();
        private readonly Dictionary<int, SimHandle> handles = new Dictionary<int, SimHandle>();
        private int lastHandle;
        internal LogLevel LogLevel = LogLevel.LOG_LEVEL_OFF;

        /// <summary>
        /// The library lists the adapters actually attached to the machine, but here the list is
        /// fixed at the seven buses added below. The VCP and MSC buses share one device object, so
        /// a change made through either bus is seen through both.
        /// </summary>
        internal SimWorld()
        {
            var usb = new SimDevice(1);
            AddBus("ixxat", Nanolib.BUS_HARDWARE_ID_PROTOCOL_CANOPEN, "Simulated CAN adapter", new SimDevice(1), new SimDevice(2));
            AddBus("serial", Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_RTU, "Simulated RS-485 port", new SimDevice(5));
            AddBus(Nanolib.BUS_HARDWARE_ID_USB_BUS, Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_VCP, "Simulated USB port", usb);
            AddBus(Nanolib.BUS_HARDWARE_ID_USB_BUS, Nanolib.BUS_HARDWARE_ID_PROTOCOL_MSC, "Simulated USB mass storage", usb);
            AddBus("network", Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_TCP, "Simulated Ethernet (Modbus TCP)", new SimDevice(0x0A000014));
            AddBus("network", Nanolib.BUS_HARDWARE_ID_PROTOCOL_RESTFULL_API, "Simulated Ethernet (REST)",
                new SimDevice(0, new ProfinetDevice { macAddress = 0x0012_3456_0001, deviceName = "drive-1", ipAddress = 0x0A00000A, netMask = 0xFFFFFF00, deviceVendor = "Simulated" }),
                new SimDevice(0, new ProfinetDevice { macAddress = 0x0012_3456_0002, deviceVendor = "Simulated" })).DcpAvailable = true;
            AddBus("ethercat", Nanolib.BUS_HARDWARE_ID_PROTOCOL_ETHERCAT, "Simulated EtherCAT port", new SimDevice(1, null, new byte[] { 0x00, 0x12, 0x34, 0x56, 0x00, 0x11 }));
        }

        private SimBus AddBus(string busHardware, string protocol, string name, params SimDevice[] devices)
        {
            var bus = new SimBus { Id = new BusHardwareId(busHardware, protocol, name), Devices = devices.ToList() };
            Buses.Add(bus);
            return bus;
        }

        internal SimBus FindBus(BusHardwareId id) => Buses.Find(b => b.Id.Same(id));

        /// <summary>Runs f on the bus hardware under the world lock.</summary>
        internal ResultState Bus(BusHardwareId id, Func<SimBus, ResultState> f)
        {
            lock (Sync)
            {
                var bus = FindBus(id);
                return bus == null ? ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "Unknown bus hardware") : f(bus);
            }
        }

        internal ResultState AddHandle(DeviceId id) => Bus(id.getBusHardwareId(), b =>
        {
            handles[++lastHandle] = new SimHandle { Id = new DeviceId(id) };
            return ResultState.Ok(new DeviceHandle(lastHandle));
        });

        /// <summary>Runs f on the handle's entry, its bus and its device (null when no device answers to the id).</summary>
        internal ResultState Handle(DeviceHandle h, Func<SimHandle, SimBus, SimDevice, ResultState> f)
        {
            lock (Sync)
            {
                if (h == null || !handles.TryGetValue(h.Id, out var entry))
                    return ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "Invalid device handle");
                var bus = FindBus(entry.Id.getBusHardwareId());
                return f(entry, bus, bus.Devices.Find(d => d.Id == entry.Id.getDeviceId()));
            }
        }

        internal void RemoveHandle(DeviceHandle h)
        {
            lock (Sync)
                if (handles.TryGetValue(h.Id, out var entry))
                {
                    entry.Sampler.Timer?.Dispose();
                    handles.Remove(h.Id);
                }
        }

        /// <summary>Runs f on a connected device whose bus is open; a closed bus gives an I/O error.</summary>
        internal ResultState Device(DeviceHandle h, Func<SimDevice, ResultState> f) => Handle(h, (entry, bus, dev) =>
            !bus.Open ? ResultState.Fail(NlcErrorCode.NlcErrorIOError, $"Bus hardware {bus.Id.getName()} is not open")
            : !entry.Connected ? ResultState.Fail(NlcErrorCode.NlcErrorIOError, "Device is not connected")
            : dev == null ? ResultState.Fail(NlcErrorCode.NlcErrorTimeout, "Device does not respond")
            : f(dev));
    }

    public class NanoLibAccessor : IDisposable
    {
        private readonly SimWorld w;

        internal NanoLibAccessor(SimWorld world) { w = world; }

        /// <summary>
        /// This stub only stores the level and writes no log at any level, whereas the library logs
        /// at the level that is set.
        /// </summary>
        public void setLoggingLevel(LogLevel level) => w.LogLevel = level;

        public ResultBusHwIds listAvailableBusHardware()
        {
            var list = new BusHwIdVector();
            list.AddRange(w.Buses.Select(b => new BusHardwareId(b.Id)));
            return new ResultBusHwIds(ResultState.Ok(list));
        }

        /// <summary>
        /// This only copies the options and marks the bus open. No port is opened, unlike the
        /// library, which opens the adapter with these options.
        /// </summary>
        public ResultVoid openBusHardwareWithProtocol(BusHardwareId busHwId, BusHardwareOptions options) => new ResultVoid(w.Bus(busHwId, b =>
        {
            b.Options = new Dictionary<string, string>(options.Options);
            b.Open = true;
            return ResultState.Ok();
        }));

        public ResultVoid closeBusHardware(BusHardwareId busHwId) => new ResultVoid(w.Bus(busHwId, b =>
        {
            b.Open = false;
            return ResultState.Ok();
        }));

        public ResultVoid setBusState(BusHardwareId busHwId, string state) => new ResultVoid(w.Bus(busHwId, b =>
        {
            if (!b.Open) return ResultState.Fail(NlcErrorCode.NlcErrorIOError, $"Bus hardware {b.Id.getName()} is not open");
            b.Devices.ForEach(d => d.State = state);
            return ResultState.Ok();
        }));

        /// <summary>Calls back START, then PROGRESS and DEVICE_APPEARED per device, then END; an error from the callback stops the scan.</summary>
        public ResultDeviceIds scanDevices(BusHardwareId busHwId, NlcScanBusCallback callback)
        {
            List<SimDevice> devices = null;
            var state = w.Bus(busHwId, b =>
            {
                devices = b.Devices.ToList();
                return b.Open ? ResultState.Ok() : ResultState.Fail(NlcErrorCode.NlcErrorIOError, $"Bus hardware {b.Id.getName()} is not open");
            });
            if (state.Code != NlcErrorCode.Success) return new ResultDeviceIds(state);

            var found = new DeviceIdVector();
            bool Abort(BusScanInfo info, int data) => callback?.callback(info, found, data).hasError() == true;
            bool aborted = Abort(BusScanInfo.BUS_SCAN_INFO_START, 0);
            for (int i = 0; i < devices.Count && !aborted; i++)
            {
                if (aborted = Abort(BusScanInfo.BUS_SCAN_INFO_PROGRESS, i * 100 / devices.Count)) break;
                lock (w.Sync) found.Add(new DeviceId(busHwId, devices[i].Id, devices[i].Name, devices[i].ExtraId, string.Empty));
                aborted = Abort(BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED, (i + 1) * 100 / devices.Count);
            }
            if (!aborted) Abort(BusScanInfo.BUS_SCAN_INFO_END, 100);
            return new ResultDeviceIds(ResultState.Ok(found));
        }

        public ResultDeviceHandle addDevice(DeviceId deviceId) => new ResultDeviceHandle(w.AddHandle(deviceId));

        public ResultVoid removeDevice(DeviceHandle handle)
        {
            w.RemoveHandle(handle);
            return new ResultVoid();
        }

        public ResultVoid connectDevice(DeviceHandle handle) => new ResultVoid(w.Handle(handle, (entry, bus, dev) =>
        {
            if (!bus.Open) return ResultState.Fail(NlcErrorCode.NlcErrorIOError, $"Bus hardware {bus.Id.getName()} is not open");
            if (dev == null) return ResultState.Fail(NlcErrorCode.NlcErrorTimeout, $"No device {entry.Id.getDeviceId()} responds");
            entry.Connected = true;
            return ResultState.Ok();
        }));

        public ResultVoid disconnectDevice(DeviceHandle handle) => new ResultVoid(w.Handle(handle, (entry, bus, dev) =>
        {
            entry.Sampler.Timer?.Dispose();
            entry.Connected = false;
            return ResultState.Ok();
        }));

        public ResultDeviceId getDeviceId(DeviceHandle handle) => new ResultDeviceId(w.Handle(handle, (entry, bus, dev) => ResultState.Ok(new DeviceId(entry.Id))));

        public ResultConnectionState getConnectionState(DeviceHandle handle) => new ResultConnectionState(w.Handle(handle, (entry, bus, dev) =>
            ResultState.Ok(!entry.Connected || !bus.Open || dev == null ? DeviceConnectionStateInfo.DeviceConnectedToNone
                : dev.InBootloader ? DeviceConnectionStateInfo.DeviceConnectedToBootloader : DeviceConnectionStateInfo.DeviceConnectedToFirmware)));

        public ResultConnectionState checkConnectionState(DeviceHandle handle) => getConnectionState(handle);

        public ResultInt getDeviceVendorId(DeviceHandle h) => new ResultInt(w.Device(h, d => d.ReadNumber(new OdIndex(0x1018, 1))));
        public ResultInt getDeviceProductCode(DeviceHandle h) => new ResultInt(w.Device(h, d => d.ReadNumber(new OdIndex(0x1018, 2))));
        public ResultInt getDeviceBootloaderVersion(DeviceHandle h) => new ResultInt(w.Device(h, d => ResultState.Ok((long)d.BootloaderVersion)));
        public ResultInt getDeviceHardwareGroup(DeviceHandle h) => new ResultInt(w.Device(h, d => ResultState.Ok((long)d.HardwareGroup)));
        public ResultString getDeviceName(DeviceHandle h) => new ResultString(w.Device(h, d => d.ReadString(new OdIndex(0x1008, 0))));
        public ResultString getDeviceHardwareVersion(DeviceHandle h) => new ResultString(w.Device(h, d => d.ReadString(new OdIndex(0x1009, 0))));
        public ResultString getDeviceFirmwareBuildId(DeviceHandle h) => new ResultString(w.Device(h, d => d.ReadString(new OdIndex(0x100A, 0))));
        public ResultString getDeviceBootloaderBuildId(DeviceHandle h) => new ResultString(w.Device(h, d => ResultState.Ok(d.BootloaderBuildId)));
        public ResultString getDeviceSerialNumber(DeviceHandle h) => new ResultString(w.Device(h, d => ResultState.Ok(d.ReadNumber(new OdIndex(0x1018, 4)).Payload.ToString())));
        public ResultArrayByte getDeviceUid(DeviceHandle h) => new ResultArrayByte(w.Device(h, d => ResultState.Ok(new ByteVector(d.Uid()))));
        public ResultString getDeviceState(DeviceHandle h) => new ResultString(w.Device(h, d => ResultState.Ok(d.State)));

        public ResultVoid setDeviceState(DeviceHandle h, string state) => new ResultVoid(w.Device(h, d =>
        {
            d.State = state;
            return ResultState.Ok();
        }));

        public ResultInt readNumber(DeviceHandle h, OdIndex odIndex) => new ResultInt(w.Device(h, d => d.ReadNumber(odIndex)));
        public ResultString readString(DeviceHandle h, OdIndex odIndex) => new ResultString(w.Device(h, d => d.ReadString(odIndex)));
        public ResultArrayByte readBytes(DeviceHandle h, OdIndex odIndex) => new ResultArrayByte(w.Device(h, d => d.ReadBytes(odIndex)));
        public ResultVoid writeNumber(DeviceHandle h, long value, OdIndex odIndex, uint bitLength) => new ResultVoid(w.Device(h, d => d.WriteNumber(value, odIndex, bitLength)));
        public ResultVoid writeBytes(DeviceHandle h, ByteVector data, OdIndex odIndex) => new ResultVoid(w.Device(h, d => d.WriteBytes(data, odIndex)));

        public ResultVoid uploadFirmware(DeviceHandle h, ByteVector data, NlcDataTransferCallback callback) =>
            Transfer(h, callback, data, (d, image) => StoreFirmware(d, image));

        public ResultVoid uploadBootloader(DeviceHandle h, ByteVector data, NlcDataTransferCallback callback) =>
            Transfer(h, callback, data, (d, image) => StoreBootloader(d, image));

        public ResultVoid uploadBootloaderFirmware(DeviceHandle h, ByteVector bootloader, ByteVector firmware, NlcDataTransferCallback callback) =>
            Transfer(h, callback, new ByteVector(bootloader.Concat(firmware)), (d, image) =>
            {
                StoreBootloader(d, image.Take(bootloader.Count).ToArray());
                StoreFirmware(d, image.Skip(bootloader.Count).ToArray());
            });

        public ResultVoid uploadNanoJ(DeviceHandle h, ByteVector data, NlcDataTransferCallback callback) =>
            Transfer(h, callback, data, (d, image) => d.NanoJ = image);

        private static void StoreFirmware(SimDevice d, byte[] image)
        {
            d.Firmware = image;
            d.InBootloader = false;
            d.SetText(0x100A, SimDevice.BuildId("FW", image));
        }

        private static void StoreBootloader(SimDevice d, byte[] image)
        {
            d.Bootloader = image;
            d.BootloaderBuildId = SimDevice.BuildId("BL", image);
            d.BootloaderVersion++;
        }

        /// <summary>Copies the image in four blocks, calling back START, PROGRESS per block and END; an error from the callback aborts.</summary>
        private ResultVoid Transfer(DeviceHandle h, NlcDataTransferCallback callback, ByteVector data, Action<SimDevice, byte[]> store)
        {
            var state = w.Device(h, d => data.Count == 0 ? ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "No data to transfer") : ResultState.Ok());
            if (state.Code != NlcErrorCode.Success) return new ResultVoid(state);

            var aborted = ResultState.Fail(NlcErrorCode.NlcErrorAborted, "Transfer aborted");
            if (callback?.callback(DataTransferInfo.DATA_TRANSFER_INFO_START, 0).hasError() == true) return new ResultVoid(aborted);
            var image = new byte[data.Count];
            for (int done = 0, block = Math.Max(1, (data.Count + 3) / 4); done < data.Count;)
            {
                int n = Math.Min(block, data.Count - done);
                data.CopyTo(done, image, done, n);
                done += n;
                if (callback?.callback(DataTransferInfo.DATA_TRANSFER_INFO_PROGRESS, done * 100 / data.Count).hasError() == true) return new ResultVoid(aborted);
            }
            state = w.Device(h, d =>
            {
                store(d, image);
                return ResultState.Ok();
            });
            if (state.Code == NlcErrorCode.Success) callback?.callback(DataTransferInfo.DATA_TRANSFER_INFO_END, 100);
            return new ResultVoid(state);
        }

        public ProfinetDCP getProfinetDCP() => new ProfinetDCP(w);
        public SamplerInterface getSamplerInterface() => new SamplerInterface(w);
        public ObjectDictionaryLibrary getObjectDictionaryLibrary() => new ObjectDictionaryLibrary();
        public void Dispose() { }
    }

    /// <summary>Profinet DCP on the simulated Ethernet adapter: devices are found by their MAC address.</summary>
    public class ProfinetDCP : IDisposable
    {
        private readonly SimWorld w;

        internal ProfinetDCP(SimWorld world) { w = world; }

        public ResultVoid isServiceAvailable(BusHardwareId busHwId) => new ResultVoid(w.Bus(busHwId, b =>
            b.DcpAvailable ? ResultState.Ok() : ResultState.Fail(NlcErrorCode.NlcErrorGeneral, "Profinet DCP service is not available")));

        public ResultProfinetDevices scanProfinetDevices(BusHardwareId busHwId)
        {
            var state = w.Bus(busHwId, b => b.DcpAvailable
                ? ResultState.Ok(new ProfinetDeviceVector(b.Devices.Where(d => d.Dcp != null).Select(d => d.Dcp.Copy())))
                : ResultState.Fail(NlcErrorCode.NlcErrorGeneral, "Profinet DCP service is not available"));
            return state.Code == NlcErrorCode.Success ? new ResultProfinetDevices((ProfinetDeviceVector)state.Payload) : new ResultProfinetDevices(state.Text, state.Code);
        }

        /// <summary>
        /// Here a blink only increments BlinkCount, whereas the library sends a DCP request that
        /// makes the device signal itself, for example by flashing its LED.
        /// </summary>
        public ResultVoid blinkProfinetDevice(BusHardwareId busHwId, ProfinetDevice device) => Dcp(busHwId, device, (b, d) =>
        {
            d.BlinkCount++;
            return ResultState.Ok();
        });

        public ResultVoid resetProfinetDevice(BusHardwareId busHwId, ProfinetDevice device) => Dcp(busHwId, device, (b, d) =>
        {
            d.Dcp.deviceName = string.Empty;
            d.Dcp.ipAddress = d.Dcp.netMask = d.Dcp.defaultGateway = 0;
            return ResultState.Ok();
        });

        /// <summary>
        /// savePermanent is ignored here, so the settings are kept in memory the same way whether
        /// or not they are meant to be permanent. The library passes this choice to the device as
        /// the DCP permanent or temporary storage option.
        /// </summary>
        public ResultVoid setupProfinetDevice(BusHardwareId busHwId, ProfinetDevice device, bool savePermanent) => Dcp(busHwId, device, (b, d) =>
        {
            d.Dcp.deviceName = device.deviceName;
            d.Dcp.ipAddress = device.ipAddress;
            d.Dcp.netMask = device.netMask;
            d.Dcp.defaultGateway = device.defaultGateway;
            return ResultState.Ok();
        });

        /// <summary>Fails for IP 0 and for an IP that another device on the bus has.</summary>
        public ResultVoid validateProfinetDeviceIp(BusHardwareId busHwId, ProfinetDevice device) => Dcp(busHwId, device, (b, d) =>
            d.Dcp.ipAddress == 0 ? ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "No IP address set")
            : b.Devices.Any(o => o != d && o.Dcp?.ipAddress == d.Dcp.ipAddress) ? ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "IP address is used twice")
            : ResultState.Ok());

        private ResultVoid Dcp(BusHardwareId busHwId, ProfinetDevice device, Func<SimBus, SimDevice, ResultState> f) => new ResultVoid(w.Bus(busHwId, b =>
        {
            var d = b.Devices.Find(x => x.Dcp != null && x.Dcp.macAddress == device.macAddress);
            return d == null ? ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "No Profinet device with this MAC address") : f(b, d);
        }));

        public void Dispose() { }
    }

    /// <summary>One sampler per device handle: reads the tracked objects on a timer, hands batches to the notify object or buffers them.</summary>
    public class SamplerInterface : IDisposable
    {
        private readonly SimWorld w;

        internal SamplerInterface(SimWorld world) { w = world; }

        private ResultState Sampler(DeviceHandle h, Func<SimSampler, ResultState> f) => w.Handle(h, (entry, bus, dev) => f(entry.Sampler));

        public ResultVoid configure(DeviceHandle h, SamplerConfiguration configuration) => new ResultVoid(w.Device(h, d => Sampler(h, s =>
        {
            if (s.State == SamplerState.SAMPLER_STATE_RUNNING) return ResultState.Fail(NlcErrorCode.NlcErrorGeneral, "Sampler is running");
            if (configuration.trackedAddresses.Count == 0 || configuration.trackedAddresses.Count > SamplerConfiguration.MAX_TRACKED_ADDRESSES)
                return ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, "Wrong number of tracked addresses");
            var error = configuration.trackedAddresses.Select(d.ReadNumber).FirstOrDefault(r => r.Code != NlcErrorCode.Success);
            if (error != null) return error;
            s.Addresses = configuration.trackedAddresses.Select(a => new OdIndex(a.Index, a.SubIndex)).ToList();
            s.Period = Math.Max(1, configuration.periodMilliseconds);
            s.Duration = configuration.durationMilliseconds;
            s.Buffer.Clear();
            s.LastError = ResultState.Ok();
            s.State = SamplerState.SAMPLER_STATE_READY;
            return ResultState.Ok();
        })));

        public ResultVoid start(DeviceHandle h, SamplerNotify notify, long applicationData) => new ResultVoid(w.Device(h, d => Sampler(h, s =>
        {
            if (s.State != SamplerState.SAMPLER_STATE_READY) return ResultState.Fail(NlcErrorCode.NlcErrorGeneral, "Sampler is not ready");
            s.Notify = notify;
            s.AppData = applicationData;
            s.Iteration = 0;
            s.State = SamplerState.SAMPLER_STATE_RUNNING;
            s.Clock.Restart();
            s.Timer = new Timer(_ => Tick(h, s), null, s.Period, s.Period);
            return ResultState.Ok();
        })));

        public ResultVoid stop(DeviceHandle h) => new ResultVoid(Sampler(h, s =>
        {
            s.Timer?.Dispose();
            if (s.State == SamplerState.SAMPLER_STATE_RUNNING) s.State = SamplerState.SAMPLER_STATE_READY;
            return ResultState.Ok();
        }));

        public ResultSamplerState getState(DeviceHandle h) => new ResultSamplerState(Sampler(h, s => ResultState.Ok(s.State)));
        public ResultVoid getLastError(DeviceHandle h) => new ResultVoid(Sampler(h, s => s.LastError));

        public ResultSampleDataArray getData(DeviceHandle h) => new ResultSampleDataArray(Sampler(h, s =>
        {
            var data = new SampleDataVector();
            data.AddRange(s.Buffer);
            s.Buffer.Clear();
            return ResultState.Ok(data);
        }));

        private void Tick(DeviceHandle h, SimSampler s)
        {
            SampleDataVector batch = null;
            SamplerState state;
            lock (w.Sync)
            {
                if (s.State != SamplerState.SAMPLER_STATE_RUNNING) return;
                var time = (ulong)s.Clock.ElapsedMilliseconds;
                var sample = new SampleData { iterationNumber = s.Iteration };
                var result = w.Device(h, d =>
                {
                    foreach (var a in s.Addresses)
                    {
                        var r = d.ReadNumber(a);
                        if (r.Code != NlcErrorCode.Success) return r;
                        sample.sampledValues.Add(new SampledValue { value = (long)r.Payload, collectTimeMsec = time });
                    }
                    return ResultState.Ok();
                });
                if (result.Code != NlcErrorCode.Success)
                {
                    s.LastError = result;
                    s.State = SamplerState.SAMPLER_STATE_FAILED;
                }
                else
                {
                    s.Iteration++;
                    if (s.Notify == null) s.Buffer.Add(sample);
                    else batch = new SampleDataVector { sample };
                    if (s.Duration > 0 && time >= s.Duration) s.State = SamplerState.SAMPLER_STATE_COMPLETED;
                }
                state = s.State;
                if (state != SamplerState.SAMPLER_STATE_RUNNING) s.Timer?.Dispose();
            }
            if (batch != null) s.Notify.notify(new ResultVoid(), SamplerState.SAMPLER_STATE_RUNNING, batch, s.AppData);
            if (state != SamplerState.SAMPLER_STATE_RUNNING) s.Notify?.notify(new ResultVoid(s.LastError), state, new SampleDataVector(), s.AppData);
        }

        public void Dispose() { }
    }
}
