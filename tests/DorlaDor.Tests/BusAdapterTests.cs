/*
 * Drives the DorlaDor bus adapters against the simulated devices behind one static Nlc accessor
 * shared by every test: scanning, connecting, identity reads, object reads and writes, the mapping
 * of failures into DorlaDorException, firmware, bootloader and NanoJ uploads with progress
 * callbacks, sampling, Profinet setup and bus state. Open picks the first listed bus hardware with
 * the wanted protocol and opens it with empty options; Connect builds an adapter over that
 * hardware through a factory, adds the device by id and requires ConnectDevice to succeed before
 * the handle is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DorlaDor;
using Nlc;
using Xunit;

public class BusAdapterTests
{
    private static readonly NanoLibAccessor Accessor = Nanolib.getNanoLibAccessor();

    // Opens the bus through the accessor: BusAdapterGeneric.Connect names a WPF message box, which Mono cannot load.
    private static BusHardwareId Open(string protocol)
    {
        // First throws if no listed hardware speaks the protocol, which fails the test at once.
        var hw = Accessor.listAvailableBusHardware().getResult().First(h => h.getProtocol() == protocol);
        Accessor.openBusHardwareWithProtocol(hw, new BusHardwareOptions());
        return hw;
    }

    private static (BusAdapterGeneric, DeviceHandle) Connect(Func<NanoLibAccessor, BusHardwareId, BusAdapterGeneric> adapter, string protocol, uint id)
    {
        var hw = Open(protocol);
        var a = adapter(Accessor, hw);
        var h = a.AddDevice(new DeviceId(hw, id, string.Empty));
        Assert.True(a.ConnectDevice(h));
        return (a, h);
    }

    private static (BusAdapterGeneric, DeviceHandle) CanNode(uint id) => Connect((x, hw) => new BusAdapterCanOpen(x, hw), Nanolib.BUS_HARDWARE_ID_PROTOCOL_CANOPEN, id);

    [Fact]
    public void ScanBus()
    {
        var can = new BusAdapterCanOpen(Accessor, Open(Nanolib.BUS_HARDWARE_ID_PROTOCOL_CANOPEN));
        var steps = new List<BusScanInfo>();
        var found = can.ScanBus((s, info, devices, data) => { steps.Add(info); return new ResultVoid(); });
        Assert.Equal(new uint[] { 1, 2 }, found.Select(d => d.getDeviceId()));
        // The simulated CANopen bus reports one PROGRESS before each of its two DEVICE_APPEARED
        // steps, framed by START and END.
        Assert.Equal(new[] { BusScanInfo.BUS_SCAN_INFO_START, BusScanInfo.BUS_SCAN_INFO_PROGRESS, BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED,
            BusScanInfo.BUS_SCAN_INFO_PROGRESS, BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED, BusScanInfo.BUS_SCAN_INFO_END }, steps.ToArray());
        // A ResultVoid carrying an error text stops the scan; stopping at the first appearance
        // still returns the device found so far, one in all.
        Assert.Single(can.ScanBus((s, info, devices, data) => info == BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED ? new ResultVoid("stop") : new ResultVoid()));

        // The USB adapter takes two opened hardware ids, one for Modbus VCP and one for MSC, and
        // scanning accepts a null callback.
        var usb = new BusAdapteUsb(Accessor, Open(Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_VCP), Open(Nanolib.BUS_HARDWARE_ID_PROTOCOL_MSC));
        Assert.Equal("Simulated drive", usb.ScanBus(null).Single().getDescription());
    }

    [Fact]
    public void ConnectDeviceAndReadIdentity()
    {
        var (a, h) = CanNode(1);
        Assert.Equal(DeviceConnectionStateInfo.DeviceConnectedToFirmware, a.GetDeviceConnectionState(h));
        // The serial number comes back as a decimal string, not a number.
        Assert.Equal(("Simulated drive", 0x1234u, 0xABCu, "HW-1.0", "65537"),
            (a.GetDeviceName(h), a.GetDeviceProductCode(h), a.GetDeviceVendorId(h), a.GetDeviceHardwareVersion(h), a.GetDeviceSerialNumber(h)));
        Assert.StartsWith("FW-", a.GetDeviceFirmwareBuildId(h));
        Assert.Equal(16, a.GetDeviceUid(h).Length);
        a.DisconnectDevice(h);
        // After DisconnectDevice the check reports DeviceConnectedToNone, the zero value.
        Assert.Equal(DeviceConnectionStateInfo.DeviceConnectedToNone, a.CheckDeviceConnectionState(h));
    }

    [Fact]
    public void ReadAndWriteNumbersStringsAndBytes()
    {
        var (a, h) = CanNode(1);
        // The last argument is the bit length of the written object.
        a.WriteObject(h, 0x6081, 0, 2000, 32);
        Assert.Equal(2000, a.ReadObject(h, 0x6081, 0));
        // ReadObject returns a signed value, so 0x3001 reads back as -5.
        Assert.Equal(-5, a.ReadObject(h, 0x3001, 0));
        // In CiA 402 terms, controlword 6 then 15 steps the drive through switched on to operation
        // enabled, which the masked statusword 0x27 confirms.
        a.WriteObject(h, 0x6040, 0, 6, 16);
        a.WriteObject(h, 0x6040, 0, 15, 16);
        Assert.Equal(0x27, a.ReadObject(h, 0x6041, 0) & 0x6F);
        // Mode 3 (profile velocity) written to 0x6060 is mirrored by the mode display 0x6061.
        a.WriteObject(h, 0x6060, 0, 3, 8);
        Assert.Equal(3, a.ReadObject(h, 0x6061, 0));
        // Raw UTF-8 bytes written with WriteBytes read back as a string.
        a.WriteBytes(h, 0x3003, 0, Encoding.UTF8.GetBytes("abc"));
        Assert.Equal("abc", a.ReadString(h, 0x3003, 0));
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, a.ReadBytes(h, 0x3004, 0));
    }

    [Fact]
    public void ErrorsForMissingReadOnlyMistypedAndLostBus()
    {
        var (a, h) = Connect((x, hw) => new BusAdapterModbusTcp(x, hw), Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_TCP, 0x0A000014);
        // Checks both the library error code and the extended code carried by the exception.
        void Fails(NlcErrorCode code, uint exCode, Action call)
        {
            var e = Assert.Throws<DorlaDorException>(call);
            Assert.Equal((code, exCode), (e.ErrorCode, e.ExErrorCode));
        }
        // The extended codes are CANopen SDO abort codes: object missing, sub-index missing, write
        // to read-only, read of write-only, and type or length mismatch.
        Fails(NlcErrorCode.NlcErrorODError, 0x06020000, () => a.ReadObject(h, 0x5555, 0));
        Fails(NlcErrorCode.NlcErrorODError, 0x06090011, () => a.ReadObject(h, 0x1018, 9));
        Fails(NlcErrorCode.NlcErrorODAccessError, 0x06010002, () => a.WriteObject(h, 0x6041, 0, 1, 16));
        Fails(NlcErrorCode.NlcErrorODAccessError, 0x06010001, () => a.ReadObject(h, 0x3002, 0));
        Fails(NlcErrorCode.NlcErrorODTypeMismatch, 0x06070010, () => a.ReadString(h, 0x6041, 0));
        // The 16-bit controlword written with bit length 32 is refused, so the bit length must
        // match the entry.
        Fails(NlcErrorCode.NlcErrorODTypeMismatch, 0x06070010, () => a.WriteObject(h, 0x6040, 0, 1, 32));
        // Closing the bus hardware under the adapter makes later reads fail with an I/O error and
        // extended code 0.
        Accessor.closeBusHardware(a.BusHardwareId);
        Fails(NlcErrorCode.NlcErrorIOError, 0, () => a.ReadObject(h, 0x6041, 0));
        Assert.Equal(DeviceConnectionStateInfo.DeviceConnectedToNone, a.CheckDeviceConnectionState(h));
    }

    [Fact]
    public void UploadFirmwareBootloaderAndNanoJWithProgress()
    {
        var (a, h) = Connect((x, hw) => new BusAdapterEtherCAT(x, hw), Nanolib.BUS_HARDWARE_ID_PROTOCOL_ETHERCAT, 1);
        var steps = new List<(DataTransferInfo, int)>();
        TransferUpdateEventHandler progress = (d, info, data) => { steps.Add((info, data)); return new ResultVoid(); };
        var buildId = a.GetDeviceFirmwareBuildId(h);
        // For this 8-byte image the simulation reports START at 0, progress at 25, 50, 75 and 100,
        // then END at 100.
        a.UpdateFirmware(h, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, progress);
        Assert.Equal(new[] { (DataTransferInfo.DATA_TRANSFER_INFO_START, 0), (DataTransferInfo.DATA_TRANSFER_INFO_PROGRESS, 25), (DataTransferInfo.DATA_TRANSFER_INFO_PROGRESS, 50),
            (DataTransferInfo.DATA_TRANSFER_INFO_PROGRESS, 75), (DataTransferInfo.DATA_TRANSFER_INFO_PROGRESS, 100), (DataTransferInfo.DATA_TRANSFER_INFO_END, 100) }, steps);
        Assert.NotEqual(buildId, a.GetDeviceFirmwareBuildId(h));

        steps.Clear();
        var version = a.GetDeviceBootloaderVersion(h);
        // The bootloader update takes two images, starts one transfer and raises the bootloader
        // version by one.
        a.UpdateBootloaderFirmware(h, new byte[] { 9 }, new byte[] { 7 }, progress);
        Assert.Single(steps, s => s.Item1 == DataTransferInfo.DATA_TRANSFER_INFO_START);
        Assert.Equal(version + 1, a.GetDeviceBootloaderVersion(h));
        // An error text returned from the progress callback aborts the transfer, which surfaces as
        // NlcErrorAborted.
        var e = Assert.Throws<DorlaDorException>(() => a.UpdateBootloader(h, new byte[] { 1 }, (d, info, data) => new ResultVoid("cancelled")));
        Assert.Equal(NlcErrorCode.NlcErrorAborted, e.ErrorCode);

        // A null progress callback is accepted; once the program is uploaded, writing 1 to 0x2300
        // makes 0x2301 read 1.
        a.UploadNanoJ(h, new byte[] { 0xCA, 0xFE }, null);
        a.WriteObject(h, 0x2300, 0, 1, 32);
        Assert.Equal(1, a.ReadObject(h, 0x2301, 0));
    }

    [Fact]
    public void SampleObjects()
    {
        var (a, h) = CanNode(2);
        // Profile velocity mode, target velocity 100000 and operation enabled make the actual
        // position 0x6064 rise while sampling.
        a.WriteObject(h, 0x6060, 0, 3, 8);
        a.WriteObject(h, 0x60FF, 0, 100000, 32);
        a.WriteObject(h, 0x6040, 0, 6, 16);
        a.WriteObject(h, 0x6040, 0, 15, 16);
        var sampler = a.GetDeviceSampler(h);
        // durationMilliseconds stays 0, so this run lasts until Stop.
        var configuration = new SamplerConfiguration { periodMilliseconds = 5 };
        configuration.trackedAddresses.Add(new OdIndex(0x6064, 0));
        sampler.Configure(configuration);
        sampler.Start();
        Thread.Sleep(100);
        sampler.Stop();
        // One tracked address gives exactly one sampled value per SampleData.
        var positions = sampler.GetData().Select(d => d.sampledValues.Single().value).ToList();
        Assert.True(positions.Count > 2);
        // Zip pairs each sample with the one before it; no step may go backwards.
        Assert.All(positions.Skip(1).Zip(positions, (next, prev) => next - prev), step => Assert.True(step >= 0));
        Assert.True(positions.Last() > positions.First());
        // A stopped run goes back to READY, not COMPLETED.
        Assert.Equal((SamplerState.SAMPLER_STATE_READY, false), (sampler.State, sampler.Running));

        // With a 30 ms duration the run ends by itself, sending RUNNING batches and then a
        // COMPLETED notification.
        configuration.durationMilliseconds = 30;
        sampler.Configure(configuration);
        int batches = 0;
        var completed = new ManualResetEventSlim();
        sampler.SetNotificationContext((context, error, state, data) =>
        {
            if (state == SamplerState.SAMPLER_STATE_RUNNING) Interlocked.Add(ref batches, data.Count);
            else if (state == SamplerState.SAMPLER_STATE_COMPLETED) completed.Set();
        }, null);
        sampler.Start();
        Assert.True(completed.Wait(2000));
        Assert.True(batches > 0);
        // Running may still be true just after COMPLETED is signalled, so the test spins for up to
        // a second.
        Assert.True(SpinWait.SpinUntil(() => !sampler.Running, 1000));

        configuration.trackedAddresses.Add(new OdIndex(0x5555, 0));
        // Configure checks the tracked addresses, and the unknown 0x5555 fails with an object
        // dictionary error.
        Assert.Equal(NlcErrorCode.NlcErrorODError, Assert.Throws<DorlaDorException>(() => sampler.Configure(configuration)).ErrorCode);
    }

    [Fact]
    public void ProfinetListBlinkResetAndSetUp()
    {
        // The Profinet adapter works over the hardware with the RESTful API protocol.
        var pn = new BusAdapterProfinet(Accessor, Open(Nanolib.BUS_HARDWARE_ID_PROTOCOL_RESTFULL_API));
        pn.ScanProfinetDevices();
        // Exactly one listed device has IP 0, i.e. is not set up yet, and ScanBus finds one device
        // before setup.
        var fresh = pn.ProfinetDevices.Single(d => d.ipAddress == 0);
        Assert.Single(pn.ScanBus(null));

        fresh.deviceName = "drive-2";
        fresh.ipAddress = 0x0A00000B;
        pn.SetupProfinetDevice(fresh, true);
        // Setting up a MAC address that no listed device has throws.
        Assert.Throws<DorlaDorException>(() => pn.SetupProfinetDevice(new ProfinetDevice { macAddress = 0x0012_3456_0009 }, true));
        pn.BlinkProfinetDevice(fresh);
        var found = pn.ScanBus(null);
        // After setup both drives are found, and their device ids equal their IP addresses.
        Assert.Equal(new[] { 0x0A00000Au, 0x0A00000Bu }, found.Select(d => d.getDeviceId()));
        Assert.All(found, d => Assert.Equal("Simulated drive", d.getDescription()));

        pn.ResetProfinetDevice(fresh);
        pn.ScanProfinetDevices();
        // Reset clears the name to empty and the IP to 0.
        Assert.Equal(("", 0u), pn.ProfinetDevices.Where(d => d.macAddress == fresh.macAddress).Select(d => (d.deviceName, d.ipAddress)).Single());
    }

    [Fact]
    public void SetBusState()
    {
        var (a, h) = Connect((x, hw) => new BusAdapterModbusRtu(x, hw), Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_RTU, 5);
        // SetBusDevicesState sets every device on the bus; SetBusDeviceState then changes a single
        // one.
        a.SetBusDevicesState("PRE-OPERATIONAL");
        Assert.Equal("PRE-OPERATIONAL", a.GetBusDeviceState(h));
        a.SetBusDeviceState(h, "STOPPED");
        Assert.Equal("STOPPED", a.GetBusDeviceState(h));
    }
}
