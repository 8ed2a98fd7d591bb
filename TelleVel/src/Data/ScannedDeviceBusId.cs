using DorlaDor;

namespace TelleVel.Data
{
    /// <summary>
    /// A device found by a bus scan: its bus address, an optional second address (a MAC on
    /// EtherCAT) and the name it reports.
    /// </summary>
    public class ScannedDeviceBusId : IDeviceBusId
    {
        public ScannedDeviceBusId(uint busId, string secondaryBusId, BusType busType, string description)
        {
            BusId = busId.ToString();
            SecondaryBusId = secondaryBusId;
            BusType = busType;
            Description = description;
        }

        public string BusId { get; }

        public string SecondaryBusId { get; }

        public BusType BusType { get; }

        public string Description { get; }

        public bool Equals(IDeviceBusId other)
        {
            return other != null && other.BusType == BusType && other.BusId == BusId && other.SecondaryBusId == SecondaryBusId;
        }

        public override bool Equals(object obj) => Equals(obj as IDeviceBusId);

        public override int GetHashCode() => (BusId + "/" + SecondaryBusId).GetHashCode();

        public override string ToString() => string.IsNullOrEmpty(SecondaryBusId) ? BusId : BusId + " (" + SecondaryBusId + ")";
    }
}
