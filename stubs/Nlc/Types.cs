// Stand-in for the native device library's C# wrapper (namespace Nlc): the enums, value types, vectors,
// bus option names and callback base classes that the callers use. Written from the callers; managed only.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Nlc
{
    public enum LogLevel { LOG_LEVEL_TRACE, LOG_LEVEL_DEBUG, LOG_LEVEL_INFO, LOG_LEVEL_WARN, LOG_LEVEL_ERROR, LOG_LEVEL_OFF }

    public enum NlcErrorCode
    {
        Success = 0, NlcErrorGeneral, NlcErrorAborted, NlcErrorInvalidArguments, NlcErrorIOError, NlcErrorODError,
        NlcErrorODAccessError, NlcErrorODTypeMismatch, NlcErrorSdoAbort, NlcErrorTimeout, NlcErrorCommunicationTimeout
    }

    public enum BusScanInfo { BUS_SCAN_INFO_START, BUS_SCAN_INFO_PROGRESS, BUS_SCAN_INFO_DEVICE_APPEARED, BUS_SCAN_INFO_END }

    /// <summary>The default (0) means "not connected".</summary>
    public enum DeviceConnectionStateInfo { DeviceConnectedToNone = 0, DeviceConnectedToFirmware, DeviceConnectedToBootloader }

    public enum DataTransferInfo { DATA_TRANSFER_INFO_START, DATA_TRANSFER_INFO_PROGRESS, DATA_TRANSFER_INFO_END }

    public enum SamplerState { SAMPLER_STATE_UNCONFIGURED, SAMPLER_STATE_READY, SAMPLER_STATE_RUNNING, SAMPLER_STATE_COMPLETED, SAMPLER_STATE_FAILED }

    /// <summary>The numbers equal DeviceObjectDictionary.ObjectEntryDataType, which 002 casts to.</summary>
    public enum ObjectEntryDataType
    {
        DATA_TYPE_BOOLEAN = 0x01, DATA_TYPE_INTEGER8 = 0x02, DATA_TYPE_INTEGER16 = 0x03, DATA_TYPE_INTEGER32 = 0x04,
        DATA_TYPE_UNSIGNED8 = 0x05, DATA_TYPE_UNSIGNED16 = 0x06, DATA_TYPE_UNSIGNED32 = 0x07, DATA_TYPE_REAL32 = 0x08,
        DATA_TYPE_VISIBLE_STRING = 0x09, DATA_TYPE_OCTET_STRING = 0x0A, DATA_TYPE_DOMAIN = 0x0F,
        DATA_TYPE_NTCUNDEFINED_2 = 0x71, DATA_TYPE_NTCUNDEFINED_4 = 0x72, DATA_TYPE_NTCVERSION_UNSIGNED_2 = 0x73,
        DATA_TYPE_NTCPOSITION_2 = 0x7B, DATA_TYPE_NTCPOSITION_4 = 0x7C
    }

    public class BusHardwareId : IDisposable
    {
        private readonly string busHardware, protocol, name;

        public BusHardwareId(string busHardware, string protocol, string name)
        {
            this.busHardware = busHardware; this.protocol = protocol; this.name = name;
        }

        public BusHardwareId(BusHardwareId other) : this(other.busHardware, other.protocol, other.name) { }

        public string getBusHardware() => busHardware;
        public string getProtocol() => protocol;
        public string getName() => name;
        internal bool Same(BusHardwareId o) => o != null && o.busHardware == busHardware && o.protocol == protocol && o.name == name;
        /// <summary>
        /// Dispose does nothing in this stub, whereas a SWIG-generated wrapper frees the native
        /// object it owns here.
        /// </summary>
        public void Dispose() { }
    }

    public class DeviceId : IDisposable
    {
        private readonly BusHardwareId busHardwareId;
        private readonly uint deviceId;
        private readonly string description, extraStringId;
        private readonly ByteVector extraId;

        public DeviceId(BusHardwareId busHardwareId, uint deviceId, string description)
            : this(busHardwareId, deviceId, description, new ByteVector(), string.Empty) { }

        public DeviceId(BusHardwareId busHardwareId, uint deviceId, string description, ByteVector extraId, string extraStringId)
        {
            this.busHardwareId = new BusHardwareId(busHardwareId);
            this.deviceId = deviceId; this.description = description;
            this.extraId = new ByteVector(extraId); this.extraStringId = extraStringId;
        }

        public DeviceId(DeviceId other) : this(other.busHardwareId, other.deviceId, other.description, other.extraId, other.extraStringId) { }

        public BusHardwareId getBusHardwareId() => busHardwareId;
        public uint getDeviceId() => deviceId;
        public string getDescription() => description;
        public ByteVector getExtraId() => extraId;
        public string getExtraStringId() => extraStringId;
        public void Dispose() { }
    }

    /// <summary>Equal handles have the same id, so a handle can key a table.</summary>
    public class DeviceHandle : IDisposable
    {
        internal DeviceHandle(int id) { Id = id; }
        internal int Id { get; }
        public override bool Equals(object obj) => obj is DeviceHandle h && h.Id == Id;
        public override int GetHashCode() => Id;
        public void Dispose() { }
    }

    public class OdIndex : IDisposable
    {
        public OdIndex(ushort index, byte subIndex) { Index = index; SubIndex = subIndex; }
        public ushort Index { get; set; }
        public byte SubIndex { get; set; }
        public override string ToString() => $"0x{Index:X4}:0x{SubIndex:X2}";
        public void Dispose() { }
    }

    public class ByteVector : List<byte>
    {
        public ByteVector() { }
        public ByteVector(IEnumerable<byte> bytes) : base(bytes) { }
    }

    public class BusHwIdVector : List<BusHardwareId> { }
    public class DeviceIdVector : List<DeviceId> { }
    public class SampleDataVector : List<SampleData> { }

    public class ProfinetDeviceVector : List<ProfinetDevice>, IDisposable
    {
        public ProfinetDeviceVector() { }

        /// <summary>Copies the vector held by the result behind the handle.</summary>
        internal ProfinetDeviceVector(IntPtr cPtr, bool cMemoryOwn)
            : base((NanolibPINVOKE.Get(cPtr) as ResultState)?.Payload as ProfinetDeviceVector ?? new List<ProfinetDevice>()) { }

        internal ProfinetDeviceVector(IEnumerable<ProfinetDevice> devices) : base(devices) { }

        /// <summary>Registers a copy of the vector as the payload of a new result handle.</summary>
        internal static HandleRef getCPtr(ProfinetDeviceVector obj) => new HandleRef(obj, NanolibPINVOKE.Add(ResultState.Ok(new ProfinetDeviceVector(obj))));

        public void Dispose() { }
    }

    /// <summary>std::map&lt;string,string&gt;: keys sorted.</summary>
    public class StringStringMap : SortedDictionary<string, string> { }

    public class ProfinetDevice : IDisposable
    {
        public ulong macAddress { get; set; }
        public string deviceName { get; set; } = string.Empty;
        public uint ipAddress { get; set; }
        public uint netMask { get; set; }
        public uint defaultGateway { get; set; }
        public string deviceVendor { get; set; } = string.Empty;
        internal ProfinetDevice Copy() => (ProfinetDevice)MemberwiseClone();
        public void Dispose() { }
    }

    public class BusHardwareOptions : IDisposable
    {
        internal Dictionary<string, string> Options { get; } = new Dictionary<string, string>();
        public void addOption(string key, string value) => Options[key] = value;
        public void Dispose() { }
    }

    public class BusHwOptionsDefault : IDisposable
    {
        public readonly CanBus canBus = new CanBus();
        public readonly Serial serial = new Serial();
        public void Dispose() => serial.Dispose();
    }

    public class CanBus
    {
        public readonly string BAUD_RATE_OPTIONS_NAME = "can adapter baud rate";
        public readonly CanBaudRate baudRate = new CanBaudRate();
        public readonly Ixxat ixxat = new Ixxat();
    }

    public class CanBaudRate
    {
        public readonly string BAUD_RATE_1000K = "1000k", BAUD_RATE_500K = "500k", BAUD_RATE_250K = "250k",
            BAUD_RATE_125K = "125k", BAUD_RATE_50K = "50k", BAUD_RATE_20K = "20k", BAUD_RATE_10K = "10k";
    }

    public class Ixxat
    {
        public readonly string ADAPTER_BUS_NUMBER_OPTIONS_NAME = "ixxat adapter bus number";
        public readonly IxxatAdapterBusNumber adapterBusNumber = new IxxatAdapterBusNumber();
    }

    public class IxxatAdapterBusNumber { public readonly string BUS_NUMBER_0_DEFAULT = "0"; }

    public class SerialBaudRate
    {
        /// <summary>
        /// The pointer and ownership flag are ignored in this stub, unlike a SWIG-generated
        /// wrapper, which keeps them.
        /// </summary>
        internal SerialBaudRate(IntPtr cPtr, bool cMemoryOwn) { }
        public readonly string BAUD_RATE_7200 = "7200", BAUD_RATE_9600 = "9600", BAUD_RATE_14400 = "14400",
            BAUD_RATE_19200 = "19200", BAUD_RATE_38400 = "38400", BAUD_RATE_56000 = "56000", BAUD_RATE_57600 = "57600",
            BAUD_RATE_115200 = "115200", BAUD_RATE_128000 = "128000", BAUD_RATE_256000 = "256000";
    }

    public class SerialParity
    {
        /// <summary>
        /// As in SerialBaudRate, both arguments are ignored in this stub.
        /// </summary>
        internal SerialParity(IntPtr cPtr, bool cMemoryOwn) { }
        public readonly string NONE = "none", ODD = "odd", EVEN = "even";
    }

    public abstract class NlcScanBusCallback : IDisposable
    {
        public virtual ResultVoid callback(BusScanInfo info, DeviceIdVector devicesFound, int data) => new ResultVoid();
        public void Dispose() { }
    }

    public abstract class NlcDataTransferCallback : IDisposable
    {
        public virtual ResultVoid callback(DataTransferInfo info, int data) => new ResultVoid();
        public void Dispose() { }
    }

    public abstract class SamplerNotify : IDisposable
    {
        public virtual void notify(ResultVoid lastError, SamplerState samplerState, SampleDataVector sampleDatas, long applicationData) { }
        public void Dispose() { }
    }

    /// <summary>The objects read every period; durationMilliseconds 0 samples until stop.</summary>
    public class SamplerConfiguration : IDisposable
    {
        public const uint MAX_TRACKED_ADDRESSES = 12;
        public List<OdIndex> trackedAddresses = new List<OdIndex>();
        public uint periodMilliseconds = 10;
        public uint durationMilliseconds;
        public void Dispose() { }
    }

    public class SampleData
    {
        public ulong iterationNumber;
        public List<SampledValue> sampledValues = new List<SampledValue>();
    }

    public class SampledValue
    {
        public long value;
        public ulong collectTimeMsec;
    }
}
