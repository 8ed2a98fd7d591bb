using lanbenia.pnds.model.enums;

namespace DorlaDor
{
    /// <summary>
    /// RESTful HTTP bus adapter class, to be used with HTTP protocol only!
    ///  </summary>
    public class BusAdapterRestful : BusAdapterGeneric
    {


        /// <summary>
        /// Returns the @ref BusType of this adapter.
        /// </summary>
        public override BusType AdapterType => BusType.RESTFUL;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessor"></param>
        /// <param name="busHwId"></param>
        public BusAdapterRestful(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId) : base(accessor, busHwId)
        {
            // nothing to do
        }

        /// <summary>
        /// Checks if the service for non-admin bootloader communication is available on this bus hardware.
        /// </summary>
        /// <returns>True if the service is available, false otherwise.</returns>
        public bool IsNonAdminBootloaderComAvailable()
        {
            return !Accessor.getProfinetDCP().isServiceAvailable(BusHardwareId).hasError();
        }

        protected override Nlc.BusHardwareOptions GetBusHardwareOptions()
        {
            return new Nlc.BusHardwareOptions();
        }
    }
}
