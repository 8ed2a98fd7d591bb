/*
 * Publisher that can toggle notification, link to another connectivity and return the real one
 * behind a link.
 */
namespace TelleVel.Models.Interfaces
{
    public interface IHardwareConnectivity : IPropertyChangedPublisher
    {
        bool EnableHardwareConnectivityNotification(bool enable);
        bool LinkToAnotherHardwareConnectivity(IHardwareConnectivity hardwareConnectivity);
        IHardwareConnectivity GetRealHardwareConnectivity();
        bool IsHardwareConnectivity();

    }
}
