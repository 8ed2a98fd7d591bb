/*
 * These checks decide whether the bus settings controls can be used, and each one is given only
 * the comm service, so its answer depends on the communication state alone.
 */
using TelleVel.Data;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardBusSettingsEditabilityStrategy).
    /// </summary>
    public interface IBusSettingsEditabilityStrategy
    {
        bool CheckBusTypeEditability(ICommService commService);

        bool CheckAdaptersEditability(ICommService commService);

        bool CheckScanAdaptersEditability(ICommService commService);

        bool CheckBaudRateEditability(ICommService commService);

        bool CheckScanDevicesEditability(ICommService commService);

        bool CheckSystemLinksEditability(ICommService commService);
    }
}
