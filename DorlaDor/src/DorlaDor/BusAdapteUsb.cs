using System;
using System.Linq;
using System.Threading;
using lanbenia.pnds.model.enums;
using lanbenia.wpfbase.dialogs;

namespace DorlaDor
{
    /// <summary>
    /// Universal Serial Bus (USB) bus adapter class, to be used with VCP and MSC protocol!
    /// Specific to USB bus, for more specific commands to a device connected via USB,
    /// refer to @ref BusAdapterUsb and @ref DeviceUsb.
    ///  </summary>
    public class BusAdapteUsb : BusAdapterGeneric
    {
        /// <summary>
        /// Hardware ID of the VCP protocol.
        /// </summary>
        Nlc.BusHardwareId busHwIdVcp;

        /// <summary>
        /// Hardware ID of the MSC protocol.
        /// </summary>
        Nlc.BusHardwareId busHwIdMsc;

        /// <summary>
        /// Struct to store device record, to manage device handles between MSC and VCP.
        /// </summary>
        private struct DeviceRecord
        {
            /// <summary>
            /// Device ID of the referenced device.
            /// </summary>
            public UInt32 DeviceId;

            /// <summary>
            /// @ref Nlc.DeviceHandle to address the VCP connection.
            /// </summary>
            public Nlc.DeviceHandle DeviceHandleVcp;
            /// <summary>
            /// @ref Nlc.DeviceHandle to address the MSC connection.
            /// </summary>
            public Nlc.DeviceHandle DeviceHandleMsc;

            public bool IsVcp;
            public bool IsMsc;
            public bool ActiveMsc;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="deviceId"></param>
            /// <param name="deviceHandleVcp"></param>
            /// <param name="deviceHandleMsc"></param>
            /// <param name="isVcp"></param>
            /// <param name="isMsc"></param>
            public DeviceRecord(uint deviceId, Nlc.DeviceHandle deviceHandleVcp, Nlc.DeviceHandle deviceHandleMsc, bool isVcp, bool isMsc)
            {
                this.DeviceId = deviceId;
                this.DeviceHandleVcp = deviceHandleVcp;
                this.DeviceHandleMsc = deviceHandleMsc;
                this.IsVcp = isVcp;
                this.IsMsc = isMsc;

                if (this.IsVcp)
                {
                    this.ActiveMsc = false;
                }
                else
                {
                    this.ActiveMsc = true;
                }
            }
        }

        /// <summary>
        /// Empty list of @ref DeviceRecords, because a USB can have multiple connected devices and each has its own record.
        /// </summary>
        private DeviceRecord[] deviceRecords = new DeviceRecord[0];

        /// <summary>
        /// Returns the @ref BusType of this adapter.
        /// </summary>
        public override BusType AdapterType => BusType.USB;

        public BusAdapteUsb(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwIdVcp, Nlc.BusHardwareId busHwIdMsc) : base( accessor, busHwIdVcp)
        {
            this.busHwIdVcp = busHwIdVcp;
            this.busHwIdMsc = busHwIdMsc;
        }

        /// <summary>
        /// Open USB communication with VCP.
        /// </summary>
        /// <returns>True if the connection could be established, false otherwise.</returns>
        public override bool Connect()
        {
            BusHardwareId = busHwIdVcp;
            if (base.Connect())
            {
                int connectTimeout = 15 * 1000; // 15 secs
                Thread tOpenBusHardwareWithProtocol = new Thread( () =>
                {
                    Nlc.ResultVoid result;
                    lock (Sync)
                    {
                        Nlc.BusHardwareOptions options = GetBusHardwareOptions();
                        result = Accessor.openBusHardwareWithProtocol(busHwIdMsc, options);
                    }

                    if (result.hasError())
                    {
                        base.Disconnect();
                    }
                });
                tOpenBusHardwareWithProtocol.Start();
                if (!tOpenBusHardwareWithProtocol.Join(connectTimeout))
                {
                    tOpenBusHardwareWithProtocol.Abort();
                    Disconnect();
                    MessageBoxHelper.Show("Connection aborted due to timeout.","Connection timeout", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            return Connected;
        }

        /// <summary>
        /// Close USB communication with VCP.
        /// </summary>
        public override void Disconnect()
        {
            lock (Sync)
            {
                Accessor.closeBusHardware(busHwIdMsc);
            }
            BusHardwareId = busHwIdVcp;
            base.Disconnect();
        }

        /// <summary>
        /// Request to scan the bus for devices. 
        /// NOTE: Make sure no device handle on the bus is blocking during scanning. Otherwise devices are not found.
        /// </summary>
        /// <param name="scanEventHandler">Callback function to signal the scanning progress restul. (Default is @ref lanbenia.pnds.com.BusAdapterBase.ScanEventHandler)</param>
        /// <returns>Vector of found @ref Nlc.DeviceId</returns>
        public override Nlc.DeviceIdVector ScanBus(ScanEventHandler scanEventHandler)
        {
            lock (Sync)
            {
                Nlc.BusHardwareId oldBusHardwareId = BusHardwareId;
                try
                {
                    BusHardwareId = busHwIdVcp;

                    Nlc.DeviceIdVector vcpDevices = base.ScanBus(new ScanEventHandler(ScanEventHandler));

                    BusHardwareId = busHwIdMsc;

                    Nlc.DeviceIdVector mscDevices = base.ScanBus(new ScanEventHandler(ScanEventHandler));

                    BusHardwareId = oldBusHardwareId;

                    Nlc.DeviceIdVector foundDevices = new Nlc.DeviceIdVector();
                    scanEventHandler ??= new ScanEventHandler(ScanEventHandler);
                    {
                        scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_START, foundDevices, 0);

                        
                        scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_PROGRESS, foundDevices, 0);

                        foreach (Nlc.DeviceId deviceId in vcpDevices)
                        {
                            foundDevices.Add(deviceId);
                        }

                        // Merge vectors.
                        foreach (Nlc.DeviceId deviceId in mscDevices)
                        {
                            if ( vcpDevices.ToList().Find( x => x.getDeviceId() == deviceId.getDeviceId() ) == null )
                            {
                                foundDevices.Add(deviceId);
                            }
                        }

                        scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_PROGRESS, foundDevices, 100);
                        scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_END, foundDevices, 100);
                    }
                    return foundDevices;
                }
                finally
                {
                    BusHardwareId = oldBusHardwareId;
                }
            }
        }

        /// <summary>
        /// Searches for COM connections of the hardwareID too. Creates a DeviceRecord including one MSC handle.
        /// </summary>
        /// <param name="deviceId">@ref Nlc.DeviceId of the device to add.</param>
        /// <returns>@ref Nlc.DeviceHandle of the created handle if successful, empty handle on error.</returns>
        public override Nlc.DeviceHandle AddDevice(Nlc.DeviceId deviceId)
        {
            lock(Sync)
            {
                Nlc.DeviceIdVector existingDeviceIds = ScanBus(new ScanEventHandler(ScanEventHandler));
                Nlc.DeviceId existingDeviceId = existingDeviceIds.ToList().Find( x => x.getDeviceId() == deviceId.getDeviceId() );
                if (existingDeviceId != null)
                {
                    return base.AddDevice(new Nlc.DeviceId(existingDeviceId));
                }
                return base.AddDevice(deviceId);
            }
        }

        /// <summary>
        /// Writes firmware data to device. 
        /// </summary>
        /// <param name="handle">Device handle of the device to update.</param>
        /// <param name="firmwareData">Filedata of a "nanolib" conform firmware file.</param>
        /// <param name="transferUpdateEventHandler">Callback function to signal the updating progress restul. (Default is @ref lanbenia.pnds.com.BusAdapterBase.TransferUpdateEventHandler)</param>
        public override void UpdateFirmware(Nlc.DeviceHandle handle, byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler)
        {
            if (GetDeviceConnectionState(handle) == Nlc.DeviceConnectionStateInfo.DeviceConnectedToBootloader)
            {
                base.UpdateFirmware(handle, firmwareData, transferUpdateEventHandler);
                return;
            }

            Nlc.ResultDeviceId deviceId = Accessor.getDeviceId(handle);
            if (deviceId.hasError())
            {
                throw new DorlaDorException(deviceId);
            }

            if (deviceId.getResult().getBusHardwareId().getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_MSC)
            {
                base.UpdateFirmware(handle, firmwareData, transferUpdateEventHandler);
                return;
            }

            uint hardwareVersion = 0;
            try
            {
                hardwareVersion = (uint)ReadObject(handle, 0x4042, 1);
            }
            catch
            {

            }

            if (hardwareVersion < 0x50000)
            {
                Nlc.DeviceId id = new Nlc.DeviceId(busHwIdMsc, deviceId.getResult().getDeviceId(), string.Empty);

                try
                { 
                    BusHardwareId = busHwIdMsc;
                    Nlc.DeviceHandle devHandle = base.AddDevice(id);
                    try
                    {
                        ConnectDevice(devHandle);
                        try
                        {
                            base.UpdateFirmware(devHandle, firmwareData, transferUpdateEventHandler);
                        }
                        finally
                        {
                            DisconnectDevice(devHandle);
                        }
                    }
                    finally
                    {
                        RemoveDevice(devHandle);
                    }
                }
                finally
                {
                    BusHardwareId = busHwIdVcp;
                }
                return;
            }
            base.UpdateFirmware(handle, firmwareData, transferUpdateEventHandler);
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            Nlc.BusHardwareOptions options = new Nlc.BusHardwareOptions();
            return options;
        }

        /// <summary>
        /// Empty event handler, to bypass the event handler used by nanolib.
        /// </summary>
        Nlc.ResultVoid ScanEventHandler(Object sender, Nlc.BusScanInfo info, Nlc.DeviceIdVector devicesFound, int data)
        {
            return new Nlc.ResultVoid();
        }
    }
}
