using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    /// ModbusTCP bus adapter class, to be used with TCP protocol only!
    /// Specific to Modbus TCP bus, for more specific commands to a Modbus TCP node,
    /// refer to @ref BusAdapterModbusTcp and @ref DeviceModbusTcp.
    ///  </summary>
    public class BusAdapterModbusTcp : BusAdapterGeneric
    {
        /// <summary>
        /// Returns the @ref BusType of this adpater.
        /// </summary>
        public override BusType AdapterType => BusType.MODBUS_TCP;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="busHwId"></param>
        public BusAdapterModbusTcp(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base(accessor, busHwId)
        {
            // nothing to do
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            return new Nlc.BusHardwareOptions();
        }
    }
}
