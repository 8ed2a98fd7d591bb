/*
 * Declares what a bus adapter offers: opening and closing its bus, scanning it, turning scanned
 * device IDs into handles, and reaching each device through that handle to read and write objects
 * and to transfer firmware, bootloader and NanoJ data. Every per-device member takes the handle
 * that AddDevice returns.
 */
using Nlc;

namespace DorlaDor
{
    /// <summary>
    /// A bus adapter: opens its bus, scans it and reaches the devices on it.
    /// </summary>
    public interface IBusAdapter
    {
        BusType AdapterType { get; }
        string Name { get; }

        /// <summary>
        /// Returns whether the bus is open afterwards. The USB adapter returns its Connected state,
        /// which is false again if its second protocol fails to open or times out.
        /// </summary>
        bool Connect();
        void Disconnect();
        void SetBusDevicesState(string busState);
        /// <summary>
        /// The handler gets start, progress and end steps with the devices found so far. The USB
        /// adapter scans two protocols and keeps one entry per device ID.
        /// </summary>
        DeviceIdVector ScanBus(ScanEventHandler scanEventHandler);

        /// <summary>
        /// The USB firmware path calls AddDevice, ConnectDevice, the transfer, DisconnectDevice and
        /// RemoveDevice in that order, undoing each step in a finally block.
        /// </summary>
        DeviceHandle AddDevice(DeviceId deviceId);
        void RemoveDevice(DeviceHandle handle);
        bool ConnectDevice(DeviceHandle handle);
        void DisconnectDevice(DeviceHandle handle);
        IDeviceSampler GetDeviceSampler(DeviceHandle deviceHandle);
        void FreeDeviceSampler(DeviceHandle deviceHandle);

        DeviceId GetDeviceId(DeviceHandle handle);
        DeviceConnectionStateInfo GetDeviceConnectionState(DeviceHandle handle);
        DeviceConnectionStateInfo CheckDeviceConnectionState(DeviceHandle handle);
        uint GetDeviceProductCode(DeviceHandle handle);
        string GetDeviceName(DeviceHandle handle);
        string GetDeviceHardwareVersion(DeviceHandle handle);
        string GetDeviceFirmwareBuildId(DeviceHandle handle);
        string GetDeviceBootloaderBuildId(DeviceHandle handle);
        string GetDeviceSerialNumber(DeviceHandle handle);
        byte[] GetDeviceUid(DeviceHandle handle);
        uint GetDeviceBootloaderVersion(DeviceHandle handle);
        uint GetDeviceHardwareGroup(DeviceHandle handle);

        int ReadObject(DeviceHandle handle, ushort index, byte subIndex);
        string ReadString(DeviceHandle handle, ushort index, byte subIndex);
        byte[] ReadBytes(DeviceHandle handle, ushort index, byte subIndex);
        void WriteObject(DeviceHandle handle, ushort index, byte subIndex, int value, uint length);
        void WriteBytes(DeviceHandle handle, ushort index, byte subIndex, byte[] bytes);

        /// <summary>
        /// A transfer reports through the handler, and an error result from it aborts the transfer.
        /// </summary>
        void UpdateFirmware(DeviceHandle handle, byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler);
        void UpdateBootloader(DeviceHandle handle, byte[] bootloaderData, TransferUpdateEventHandler transferUpdateEventHandler);
        void UploadNanoJ(DeviceHandle handle, byte[] nanoJData, TransferUpdateEventHandler transferUpdateEventHandler);

        string GetBusDeviceState(DeviceHandle handle);
        void SetBusDeviceState(DeviceHandle handle, string busState);
    }
}
