using System;
using System.Linq;
using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    /// PROFINET bus adapter class, to be used with DCP PROFINET protocol only!
    /// Specific to PROFINET bus, for more specific commands to a Profinet device,
    ///  </summary>
    public class BusAdapterProfinet : BusAdapterGeneric
    {
        /// <summary>
        /// Stores the last scanned Profinet devices.
        /// </summary>
        Nlc.ProfinetDeviceVector profinetDevices = new Nlc.ProfinetDeviceVector();

        /// <summary>
        /// Returns the last scanned Profinet devices.
        /// </summary>
        public Nlc.ProfinetDeviceVector ProfinetDevices
        {
            get { return profinetDevices; }
        }

        /// <summary>
        /// Nlc profinet dcp interface.
        /// </summary>
        Nlc.ProfinetDCP profinetDCP;

        /// <summary>
        /// Returns the @ref BusType of this adpater.
        /// </summary>
        public override BusType AdapterType => BusType.PROFINET;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="busHwId"></param>
        public BusAdapterProfinet(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base( accessor, busHwId)
        {
            profinetDCP = accessor.getProfinetDCP();
        }

        /// <summary>
        /// Make the LED on the Profinet device flash to identifies the hardware.
        /// </summary>
        /// <param name="profinetDevice">@ref Nlc.profinetDevice to identifies.</param>
        public void BlinkProfinetDevice(Nlc.ProfinetDevice profinetDevice)
        {
            profinetDCP.blinkProfinetDevice(BusHardwareId, profinetDevice);
        }

        /// <summary>
        /// Reset parameters to default values.
        /// </summary>
        /// <param name="profinetDevice">@ref Nlc.profinetDevice to reset.</param>
        public void ResetProfinetDevice(Nlc.ProfinetDevice profinetDevice)
        {
            profinetDCP.resetProfinetDevice(BusHardwareId, profinetDevice);
        }

        /// <summary>
        /// Redefine the name and IP configuration of the Profinet device.
        /// </summary>
        /// <param name="profinetDevice">@ref Nlc.profinetDevice to setup.</param>
        /// <param name="savePermanent">Boolean to decide if the setup should be saved permanent.</param>
        public void SetupProfinetDevice(Nlc.ProfinetDevice profinetDevice, bool savePermanent)
        {
            Nlc.ResultVoid result = profinetDCP.setupProfinetDevice(BusHardwareId, profinetDevice, savePermanent);
            if (result.hasError())
            {
                throw new DorlaDorException(result);
            }
        }

        /// <summary>
        /// Sends a Profinet scan request. @p devices holds all ProfinetDevices which have been found.
        /// After evaluation of the devices, the devices can be setup, modified and deleted by the corresponding functions.
        /// </summary>
        public void ScanProfinetDevices()
        {
            Nlc.ResultProfinetDevices devices;  // Holds all profinet device info.
            devices = profinetDCP.scanProfinetDevices(BusHardwareId);
            if (devices.hasError())
            {
                throw new DorlaDorException(devices);
            }

            Nlc.ProfinetDeviceVector deviceVect = devices.getResult();

            // copy list of profinet devices
            profinetDevices = new Nlc.ProfinetDeviceVector();
            foreach (var prDev in deviceVect)
            {
                Nlc.ProfinetDevice profinetDeviceCopy = new Nlc.ProfinetDevice();
                profinetDeviceCopy.macAddress = prDev.macAddress;
                profinetDeviceCopy.deviceName = prDev.deviceName;
                profinetDeviceCopy.ipAddress = prDev.ipAddress;
                profinetDeviceCopy.netMask = prDev.netMask;
                profinetDeviceCopy.defaultGateway = prDev.defaultGateway;
                profinetDeviceCopy.deviceVendor = prDev.deviceVendor;
                profinetDevices.Add(profinetDeviceCopy);
            }
        }

        /// <summary>
        /// Request to scan the bus for Profinet devices.
        /// NOTE: Every connected Profinet device should have another IP address! Otherwise, only one device will be detected.
        /// </summary>
        /// <param name="scanEventHandler">Callback function to signal the scanning progress restul. (Default is @ref lanbenia.pnds.com.BusAdapterBase.ScanEventHandler)</param>
        /// <returns>Vector of found @ref Nlc.DeviceId</returns>
        public override Nlc.DeviceIdVector ScanBus(ScanEventHandler scanEventHandler)
        {
            Nlc.DeviceIdVector deviceIds = new Nlc.DeviceIdVector();
            scanEventHandler ??= (sender, info, devicesFound, data) => new Nlc.ResultVoid();

            if (scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_START, deviceIds, 0).hasError())
            {
                return deviceIds;
            }

            ScanProfinetDevices();

            int counter = 0;
            foreach (var profinetDevice in profinetDevices)
            {
                counter++;
                if (scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_PROGRESS, deviceIds, (counter * 100) / profinetDevices.Count).hasError())
                {
                    return deviceIds;
                }

                // nothing to do if device ip is not corrcet
                if (profinetDCP.validateProfinetDeviceIp(BusHardwareId, profinetDevice).hasError())
                {
                    continue;
                }

                var devId = new Nlc.DeviceId(BusHardwareId, profinetDevice.ipAddress, String.Empty);
                Nlc.ResultDeviceHandle resultHandle = Accessor.addDevice(devId);
                if (resultHandle.hasError())
                {
                    throw new DorlaDorException(resultHandle);
                }
                Nlc.DeviceHandle handle = resultHandle.getResult();

                if (Accessor.connectDevice(handle).hasError())
                {
                    Accessor.removeDevice(handle);
                    continue;
                }

                // read device ID
                devId = new Nlc.DeviceId(Accessor.getDeviceId(handle).getResult());

                // read device name
                Nlc.ResultString resultStr = Accessor.readString(handle, new Nlc.OdIndex(0x1008, 0x00));
                String devName = String.Empty;
                if (!resultStr.hasError())
                {
                    devName = resultStr.getResult();
                }

                // rebuild device id with deviceId and device name
                devId = new Nlc.DeviceId(devId.getBusHardwareId(), devId.getDeviceId(), devName, devId.getExtraId(), devId.getExtraStringId());

                deviceIds.Add(devId);

                // remove device from the list:
                Accessor.disconnectDevice(handle);
                Accessor.removeDevice(handle);

                if (scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_DEVICE_APPEARED, deviceIds, (counter * 100) / profinetDevices.Count).hasError())
                {
                    return deviceIds;
                }
            }

            scanEventHandler(this, Nlc.BusScanInfo.BUS_SCAN_INFO_END, deviceIds, 0);
            return deviceIds;
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            return new Nlc.BusHardwareOptions();
        }
    }
}
