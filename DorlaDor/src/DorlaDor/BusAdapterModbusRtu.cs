using System;
using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    ///  Modbus RTU bus adapter class, to be used with RS485 protocol only!
    /// Specific to Modbus RTU bus, for more specific commands to a Modbus RTU node,
    /// refer to @ref BusAdapterModbusRtu and @ref DeviceModbusRtu.
    /// </summary>
    public class BusAdapterModbusRtu : BusAdapterGeneric
    {
        /// <summary>
        /// Methods for setting the baudrate to be used on the bus.
        /// </summary>
        private ModbusRtuBaudrate baudrate = defaultBaudrate;
        /// <summary>
        /// Methods for setting the parity to be used on the bus.
        /// </summary>
        private ModbusRtuParity parity = defaultParity;

        /// <summary>
        /// The default baudrate used if the baudrate is not set via the constructor.
        /// </summary>
        public static ModbusRtuBaudrate defaultBaudrate = ModbusRtuBaudrate.Baud_19200;
        /// <summary>
        /// The default parity used if the parity is not set via the constructor.
        /// </summary>
        public static ModbusRtuParity defaultParity = ModbusRtuParity.Even;

        public override BusType AdapterType => BusType.MODBUS_RTU;

        public BusAdapterModbusRtu(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base( accessor, busHwId)
        {
            // nothing to do here
        }

        public ModbusRtuBaudrate Baudrate { 
            get
            { 
                return this.baudrate;
            }
            set
            {
                if (!Connected)
                {
                    this.baudrate = value;
                }
            }
        }

        public ModbusRtuParity Parity { 
            get
            {
                return this.parity;
            }
            set
            {
                if (!Connected)
                {
                    this.parity = value;
                }
            }
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            Nlc.BusHardwareOptions options = new Nlc.BusHardwareOptions();
            Nlc.BusHwOptionsDefault defaultOptions = new Nlc.BusHwOptionsDefault();
            String tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_19200;
            String tmpParity = defaultOptions.serial.parity.EVEN;
            switch (Baudrate)
            {
                case ModbusRtuBaudrate.Baud_7200: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_7200; break;
                case ModbusRtuBaudrate.Baud_9600: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_9600; break;
                case ModbusRtuBaudrate.Baud_14400: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_14400; break;
                case ModbusRtuBaudrate.Baud_19200: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_19200; break;
                case ModbusRtuBaudrate.Baud_38400: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_38400; break;
                case ModbusRtuBaudrate.Baud_56000: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_56000; break;
                case ModbusRtuBaudrate.Baud_57600: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_57600; break;
                case ModbusRtuBaudrate.Baud_115200: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_115200; break;
                case ModbusRtuBaudrate.Baud_128000: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_128000; break;
                case ModbusRtuBaudrate.Baud_256000: tmpBaudrate = defaultOptions.serial.baudRate.BAUD_RATE_256000; break;
            }
            switch (Parity)
            {
                case ModbusRtuParity.None: tmpParity = defaultOptions.serial.parity.NONE; break;
                case ModbusRtuParity.Odd: tmpParity = defaultOptions.serial.parity.ODD; break;
                case ModbusRtuParity.Even: tmpParity = defaultOptions.serial.parity.EVEN; break;
            }
            options.addOption(defaultOptions.serial.BAUD_RATE_OPTIONS_NAME, tmpBaudrate);
            options.addOption(defaultOptions.serial.PARITY_OPTIONS_NAME, tmpParity);
            return options;
        }
    }
}
