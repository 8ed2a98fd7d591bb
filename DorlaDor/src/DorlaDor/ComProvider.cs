/*
 * Loads the library accessor, sets its logging level from a text name, and turns the bus hardware
 * the library reports into bus adapter objects. ScanForAdapters walks the same hardware list once
 * per adapter type. Adapters therefore come back grouped by type in a fixed order: CANopen, Modbus
 * RTU, USB, Modbus TCP, REST, Profinet, EtherCAT. Every adapter receives the shared accessor.
 */
using lanbenia.wpfbase.dialogs;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorlaDor
{
    public class ComProvider : IComProvider
    {
        /// <summary>
        /// Shared with every adapter created by ScanForAdapters.
        /// </summary>
        private readonly Nlc.NanoLibAccessor accessor;

        public ComProvider(string loggingLevelName)
        {
            try
            {
                accessor = Nlc.Nanolib.getNanoLibAccessor();
            }
            catch (Exception ex)
            {
                // Shows the full exception text, including the stack trace, to the user.
                MessageBoxHelper.Show(Properties.Resources.ComProvider_ComProvider_Exception_on_loading_nanolib__ + ex.ToString(), Properties.Resources.ComProvider_ComProvider_Error_loading_nanolib, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // Shutdown zennetra studio, because zennetra studio depends on comProvider and cannot be used.
                Application.Current.Shutdown();
                return;
            }

            // Names are matched after trimming and lower-casing, so " Debug " selects
            // LOG_LEVEL_DEBUG. Null, blank or unknown names leave logging off.
            var loggingLevel = Nlc.LogLevel.LOG_LEVEL_OFF;
            if (!string.IsNullOrEmpty(loggingLevelName))
            {
                loggingLevelName = loggingLevelName.Trim();
                // Needed because a name made only of spaces passes IsNullOrEmpty but is empty
                // after Trim.
                if (loggingLevelName.Length > 0)
                {
                    loggingLevelName = loggingLevelName.ToLowerInvariant();

                    if (loggingLevelName.Equals("off"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_OFF;
                    else if (loggingLevelName.Equals("trace"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_TRACE;
                    else if (loggingLevelName.Equals("debug"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_DEBUG;
                    else if (loggingLevelName.Equals("info"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_INFO;
                    else if (loggingLevelName.Equals("warn"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_WARN;
                    else if (loggingLevelName.Equals("error"))
                        loggingLevel = Nlc.LogLevel.LOG_LEVEL_ERROR;
                }
            }

            accessor.setLoggingLevel(loggingLevel);
        }

        public Collection<IBusAdapter> ScanForAdapters()
        {
            // The returned list holds every bus hardware entry the library reports, not only CAN
            // ones, and each loop below filters it by protocol.
            var hwIds = ScanForNanolibCanAdapters();
            var result = new Collection<IBusAdapter>();

            // scan for can adapter
            foreach (var hwId in hwIds)
            {
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_CANOPEN)
                    result.Add(new BusAdapterCanOpen(accessor, hwId));
            }

            //scan for modbus rtu
            foreach (var hwId in hwIds)
            {
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_RTU)
                    result.Add(new BusAdapterModbusRtu(accessor, hwId));
            }

            // scan for USB devices. Find hwId for virtual serial port
            Nlc.BusHardwareId vcpHwId = null;
            // Only the first USB entry with the VCP protocol is kept, and likewise for mass
            // storage below. A USB adapter is added only when both are found, so at most one USB
            // adapter results.
            foreach (var hwId in hwIds)
            {
                if (hwId.getBusHardware() == Nlc.Nanolib.BUS_HARDWARE_ID_USB_BUS && hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_VCP)
                {
                    vcpHwId = hwId;
                    break;
                }
            }
            // find hwId for the mass storage
            Nlc.BusHardwareId mscHwId = null;
            foreach (var hwId in hwIds)
            {
                if (hwId.getBusHardware() == Nlc.Nanolib.BUS_HARDWARE_ID_USB_BUS && hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_MSC)
                {
                    mscHwId = hwId;
                    break;
                }
            }

            //add USB devices
            if (vcpHwId != null && mscHwId != null)
                result.Add(new BusAdapteUsb(accessor, vcpHwId, mscHwId));

            //scan for modbus tcp
            foreach (var hwId in hwIds)
            {
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_MODBUS_TCP)
                    result.Add(new BusAdapterModbusTcp(accessor, hwId));
            }

            // scan for restful services
            foreach (var hwId in hwIds)
            {
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_RESTFULL_API)
                    result.Add(new BusAdapterRestful(accessor, hwId));
            }

            // scan for Profinet
            var profinet = accessor.getProfinetDCP();
            foreach (var hwId in hwIds)
            {
                // Selects the same RESTful API entries as the loop above, keeping only those where
                // the Profinet DCP service check returns no error. One hardware entry can
                // therefore yield both a REST and a Profinet adapter.
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_RESTFULL_API && profinet.isServiceAvailable(hwId).hasError() == false)
                    result.Add(new BusAdapterProfinet(accessor, hwId));
            }

            // scan for EtherCAT
            foreach (var hwId in hwIds)
            {
                if (hwId.getProtocol() == Nlc.Nanolib.BUS_HARDWARE_ID_PROTOCOL_ETHERCAT)
                {
                    result.Add(new BusAdapterEtherCAT(accessor, hwId));
                }
            }

            return result;
        }

        private Collection<Nlc.BusHardwareId> ScanForNanolibCanAdapters()
        {
            var availableHardware = accessor.listAvailableBusHardware().getResult();
            var list = new Collection<Nlc.BusHardwareId>();

            // The library's list order is kept, which fixes the order of adapters within each
            // type.
            foreach (var hardware in availableHardware)
            {
                list.Add(new Nlc.BusHardwareId(hardware));
            }

            return list;
        }
    }
}
