/*
 * Decides, for one module entry, whether each moving-test control is enabled, by forwarding every
 * check to the strategy that is currently set. The module entry, the UI control service and the
 * system are captured at construction and passed to the strategy on each call.
 * SetEditabilityStrategy must be called before any check, because every check dereferences the
 * strategy field, which starts out null. Some checks hand the strategy only the system state,
 * while others hand it the whole system object.
 */
using TelleVel.Common;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using Serilog;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent editability strategies.
    /// </summary>
    public class MovingTestEditabilityContext
    {
        /// <summary>
        /// ModuleEntry in which the UC is placed
        /// </summary>
        private readonly ModuleEntry moduleEntry;

        /// <summary>
        /// UI control service
        /// </summary>
        private readonly UIControlService controlService;

        /// <summary>
        /// Current ZenneTra system
        /// </summary>
        private readonly Models.DataStructures.ZenneTraSystem system;

        /// <summary>
        /// Current editability strategy.
        /// </summary>
        IMovingTestEditabilityStrategy editabilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="moduleEntry">Module entry item.</param>
        /// <param name="controlService">UI control service.</param>
        public MovingTestEditabilityContext(ModuleEntry moduleEntry, UIControlService controlService)
        {
            // The entry and the service are kept as given and are never replaced, so every later
            // check runs against these same instances.
            this.moduleEntry = moduleEntry;
            // The system is read from the entry once, here, so a module later moved to another
            // system would still be checked against this one; its State, however, is read fresh on
            // every check.
            this.controlService = controlService;

            // Retrieve system
            this.system = this.moduleEntry.GetZenneTraSystem();
        }

        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired editability strategy.</param>
        public void SetEditabilityStrategy(IMovingTestEditabilityStrategy strategy)
        {
            // Replacing the strategy affects all later checks immediately, since no check result
            // is cached.
            this.editabilityStrategy = strategy;
        }

        /// <summary>
        /// The repetition-mode controls (once, endless, cycles and the cycles count box) pass only
        /// the system state to the strategy.
        /// </summary>
        public bool CheckOnceRadioButtonEditability() => this.editabilityStrategy.CheckOnceRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckEndlessRadioButtonEditability() => this.editabilityStrategy.CheckEndlessRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckCyclesRadioButtonEditability() => this.editabilityStrategy.CheckCyclesRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckCyclesTextBoxEditability() => this.editabilityStrategy.CheckCyclesTextBoxEditability(
                this.moduleEntry, this.controlService, this.system.State);

        /// <summary>
        /// The operating-mode radio buttons pass the whole system object rather than just its
        /// State, so the strategy can consult more than the connection state when deciding.
        /// </summary>
        public bool CheckPositionAbsoluteRadioButtonEditability() => this.editabilityStrategy.CheckPositionAbsoluteRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system);
        public bool CheckPositionRelativeRadioButtonEditability() => this.editabilityStrategy.CheckPositionRelativeRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system);
        public bool CheckVelocityRadioButtonEditability() => this.editabilityStrategy.CheckVelocityRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system);
        public bool CheckTorqRadioButtonEditability() => this.editabilityStrategy.CheckTorqRadioButtonEditability(
                this.moduleEntry, this.controlService, this.system);

        /// <summary>
        /// Start passes only the state, whereas Stop below passes the whole system, so the two
        /// buttons can follow different rules.
        /// </summary>
        public bool CheckStartButtonEditability() => this.editabilityStrategy.CheckStartButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckStopButtonEditability() => this.editabilityStrategy.CheckStopButtonEditability(
                this.moduleEntry, this.controlService, this.system);
        /// <summary>
        /// Reference and set-position controls decide from the system state alone, like Start.
        /// </summary>
        public bool CheckReferenceButtonEditability() => this.editabilityStrategy.CheckReferenceButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckSetPositionButtonEditability() => this.editabilityStrategy.CheckSetPositionButtonEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckSetPositionTextBoxEditability() => this.editabilityStrategy.CheckSetPositionTextBoxEditability(
                this.moduleEntry, this.controlService, this.system.State);

        /// <summary>
        /// The data grid, its run buttons and the context menu also decide from the system state
        /// alone.
        /// </summary>
        public bool CheckDataGridEditability() => this.editabilityStrategy.CheckDataGridEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckDataGridRunButonsEditability() => this.editabilityStrategy.CheckDataGridRunButonsEditability(
                this.moduleEntry, this.controlService, this.system.State);
        public bool CheckContextMenuEditability() => this.editabilityStrategy.CheckContextMenuEditability(
                this.moduleEntry, this.controlService, this.system.State);
    }
}
