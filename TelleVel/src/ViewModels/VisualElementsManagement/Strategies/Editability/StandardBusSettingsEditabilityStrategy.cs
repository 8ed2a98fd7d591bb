#region Using Directives
using TelleVel.Data;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
#endregion //Using Directives

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
    /// <summary>
    /// Represenation of a StandardBusSettingsEditabilityStrategy.
    /// </summary>
    public class StandardBusSettingsEditabilityStrategy : IBusSettingsEditabilityStrategy
    {
        #region Public Methods
        /// <summary>
        /// Checks the bus type editability.
        /// </summary>
        public bool CheckBusTypeEditability(ICommService commService)
        {
            return !commService.IsAdapterConnected;
        }
        /// <summary>
        /// Checks the adapters editability.
        /// </summary>
        public bool CheckAdaptersEditability(ICommService commService)
        {
            return !commService.IsAdapterConnected;
        }
        /// <summary>
        /// Checks the scan adapters editability.
        /// </summary>
        public bool CheckScanAdaptersEditability(ICommService commService)
        {
            return !commService.IsAdapterConnected;
        }
        /// <summary>
        /// Checks the baud rate editability.
        /// </summary>
        public bool CheckBaudRateEditability(ICommService commService)
        {
            return !commService.IsAdapterConnected;
        }
        /// <summary>
        /// Checks the scan devices button editability.
        /// </summary>
        public bool CheckScanDevicesEditability(ICommService commService)
        {
            return commService.IsAdapterConnected;
        }
        /// <summary>
        /// Checks the system links editability.
        /// </summary>
        public bool CheckSystemLinksEditability(ICommService commService)
        {
            return commService.IsAdapterConnected;
        }
        #endregion //Public Methods
    }
}
