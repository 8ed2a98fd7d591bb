using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    /// EtherCAT bus adapter class, to be used with CoE protocol only!
    ///  </summary>
    public class BusAdapterEtherCAT : BusAdapterGeneric
    {
        /// <summary>
        /// Returns the @ref BusType of this adapter.
        /// </summary>
        public override BusType AdapterType => BusType.ETHERCAT;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="busHwId"></param>
        public BusAdapterEtherCAT(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base(accessor, busHwId)
        {
            // nothing to do
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            return new Nlc.BusHardwareOptions();
        }
    }
}
