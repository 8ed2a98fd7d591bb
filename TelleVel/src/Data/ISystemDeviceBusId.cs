/*
 * Holds primary and secondary bus IDs, with validity checks and copying from another ID.
 */
namespace TelleVel.Data
{
    public interface ISystemDeviceBusId : IDeviceBusId
    {
        string BusId { get; set; }
        string SecondaryBusId { get; set; }

        bool IsValid { get; }
        bool IsValidSecondaryBusId { get; }

        void Assign(IDeviceBusId newId); 
    }
}
