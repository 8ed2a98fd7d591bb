/*
 * Builds the hardware options for a CAN bus adapter from a baud rate held on the adapter. The
 * constructor starts the rate at 1000K, and the Baudrate setter only accepts changes while the
 * adapter is not Connected, so the rate has to be chosen before connecting. GetBusHardwareOptions,
 * an override of the base class, returns an option set holding adapter bus number 0 and the baud
 * rate string that matches the stored enum value.
 */
using System;
using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    /// CANopen bus adapter class, to be used with CANopen protocol only!
    /// Specific to CANopen bus, for more specific commands to a CANopen node,
    /// refer to @ref BusAdapterCANopen and @ref DeviceCANopen.
    ///  </summary>
    public class BusAdapterCanOpen : BusAdapterGeneric
    {
        private CanBusBaudrate baudrate;

        public override BusType AdapterType => BusType.CAN_BUS;

        public BusAdapterCanOpen(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base( accessor, busHwId)
        {
            Baudrate = CanBusBaudrate.Baud_1000K;
        }

        public CanBusBaudrate Baudrate { 
            get
            { 
                return this.baudrate;
            }
            set
            {
                // A write made while connected is dropped without any error, so reading the
                // property afterwards still gives the old rate.
                if (!Connected)
                {
                    this.baudrate = value;
                }
            }
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            Nlc.BusHardwareOptions options = new Nlc.BusHardwareOptions();
            Nlc.BusHwOptionsDefault defaultOptions = new Nlc.BusHwOptionsDefault();
            // The bus number option is fixed to its default of bus 0, named through the ixxat
            // option set.
            options.addOption(defaultOptions.canBus.ixxat.ADAPTER_BUS_NUMBER_OPTIONS_NAME, defaultOptions.canBus.ixxat.adapterBusNumber.BUS_NUMBER_0_DEFAULT);
            // Preset to 1000K so that an enum value the switch does not list, such as an
            // out-of-range integer cast to CanBusBaudrate, still produces a valid rate string.
            String tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_1000K;
            switch (Baudrate)
            {
                case CanBusBaudrate.Baud_1000K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_1000K; break;
                case CanBusBaudrate.Baud_500K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_500K; break;
                case CanBusBaudrate.Baud_250K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_250K; break;
                case CanBusBaudrate.Baud_125K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_125K; break;
                case CanBusBaudrate.Baud_50K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_50K; break;
                case CanBusBaudrate.Baud_20K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_20K; break;
                case CanBusBaudrate.Baud_10K: tmpBaudrate = defaultOptions.canBus.baudRate.BAUD_RATE_10K; break;
            }
            options.addOption(defaultOptions.canBus.BAUD_RATE_OPTIONS_NAME, tmpBaudrate);

            return options;
        }
    }
}
