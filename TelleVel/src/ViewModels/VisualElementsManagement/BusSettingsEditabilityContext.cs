using TelleVel.Data;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class BusSettingsEditabilityContext
    {
        /// <summary>
        /// Current communication service.
        /// </summary>
        readonly ICommService communicationService;

        /// <summary>
        /// Current editability strategy.
        /// </summary>
        IBusSettingsEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commService">Current communication service.</param>
        public BusSettingsEditabilityContext(ICommService commService)
        {
            this.communicationService = commService;
        }


        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired editability strategy.</param>
        public void SetEditabilityStrategy(IBusSettingsEditabilityStrategy strategy)
        {
            this.editabilityStrategy = strategy;
        }

        /// <summary>
        /// Checks editability of the bus type comboBox
        /// </summary>
        /// <returns>True if the combo box can be edited.</returns>
        public bool CheckBusTypeEditability()
        {
            return this.editabilityStrategy.CheckBusTypeEditability(this.communicationService);
        }

        /// <summary>
        /// Checks editability of the adapters comboBox
        /// </summary>
        /// <returns>True if the combo box can be edited.</returns>
        public bool CheckAdaptersEditability()
        {
            return this.editabilityStrategy.CheckAdaptersEditability(this.communicationService);
        }

        /// <summary>
        /// Checks editability of the adapter's scanning button
        /// </summary>
        /// <returns>True if the button can be edited.</returns>
        public bool CheckScanAdaptersEditability()
        {
            return this.editabilityStrategy.CheckScanAdaptersEditability(this.communicationService);
        }

        /// <summary>
        /// Checks editability of the baudrate textBox
        /// </summary>
        /// <returns>True if the text box can be edited.</returns>
        public bool CheckBaudRateEditability()
        {
            return this.editabilityStrategy.CheckBaudRateEditability(this.communicationService);
        }

        /// <summary>
        /// Checks editability of the device scanning button
        /// </summary>
        /// <returns>True if the button can be edited.</returns>
        public bool CheckScanDevicesEditability()
        {
            return this.editabilityStrategy.CheckScanDevicesEditability(this.communicationService);
        }

        /// <summary>
        /// Checks editability of the system links combo box
        /// </summary>
        /// <returns>True if the combo box can be edited.</returns>
        public bool CheckSystemLinksEditability()
        {
            return this.editabilityStrategy.CheckSystemLinksEditability(this.communicationService);
        }
    }
}
