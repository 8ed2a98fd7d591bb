/*
 * Connectivity that can also report whether it acts as a holder.
 */
namespace TelleVel.Models.Interfaces
{
    public interface IHardwareConnectivityHolder : IHardwareConnectivity
    {
        bool IsHolderHardwareConnectivity();
    }
}
