/*
 * Runs a motor moving test from a panel: a list of steps in positioning (absolute or relative),
 * velocity or torque mode, run once, endlessly or for a number of cycles, or one step alone. Each
 * step is sent to the device through SystemDevice's motion methods; a positioning step waits until
 * the target is reached, and every step then waits its pause. The active step is shown in the
 * motion-test object the oscilloscope triggers on. The stop button, an emergency stop or a lost
 * connection end the run, and the motor is stopped. The controls are enabled by the moving test
 * editability context.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using lanbenia.pnds.module.oscilloscope.model;
using Serilog;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.MovingTest;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;

namespace TelleVel.ViewModels.Widgets
{
    /// <summary>
    /// stopRequested is the one signal between a run and whatever ends it: the stop command, the
    /// emergency-stop handler, a refused step and a lost connection all set it, and the run and
    /// wait loops test it between steps and every 50 ms. A stop therefore takes effect at the next
    /// check, not at once.
    /// </summary>
    public class UCMovingTestViewModel : UCBaseViewModel
    {
        private readonly MovingTestEditabilityContext editabilityContext;
        /// <summary>
        /// Cleared at the start of each run. Once set, it ends both run loops and every wait loop
        /// in RunStep.
        /// </summary>
        private bool stopRequested;
        /// <summary>
        /// The target of the set-position command. It is kept only in this view model, and changing
        /// it does not mark the project changed.
        /// </summary>
        private int setPosition;

        public UCMovingTestViewModel(MovingTestModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            // Subscribed for the life of the panel and removed in Detach, so an emergency stop
            // ends a run started from this panel.
            MovingTestModuleEntry.OnEmergencyStopActivated += BreakMovingTest;
            // Each grid collection is a new list holding the entry's step objects. Edits to a step
            // change the entry's step, but rows added to or removed from these collections do not
            // reach the entry's lists.
            PositioningModeDataEntries = new ObservableCollection<MovingTestPositioningModeDataEntry>(moduleEntry.PositioningModeDataEntries);
            VelocityModeDataEntries = new ObservableCollection<MovingTestVelocityModeDataEntry>(moduleEntry.VelocityModeDataEntries);
            TorqueModeDataEntries = new ObservableCollection<MovingTestTorqueModeDataEntry>(moduleEntry.TorqueModeDataEntries);
            // All the enabled flags below are answered by this context, which gets the module
            // entry and the UI control service. The strategy set next decides the answers.
            editabilityContext = new MovingTestEditabilityContext(moduleEntry, UIControlService);
            editabilityContext.SetEditabilityStrategy(new StandardMovingTestEditabilityStrategy());
        }

        public override void Detach()
        {
            // Without this removal the event source would keep a reference to this view model and
            // call it after the panel is gone.
            MovingTestModuleEntry.OnEmergencyStopActivated -= BreakMovingTest;
            base.Detach();
        }

        public MovingTestModuleEntry MovingTestModuleEntry => ModuleEntry as MovingTestModuleEntry;

        public ObservableCollection<MovingTestPositioningModeDataEntry> PositioningModeDataEntries { get; }
        public ObservableCollection<MovingTestVelocityModeDataEntry> VelocityModeDataEntries { get; }
        public ObservableCollection<MovingTestTorqueModeDataEntry> TorqueModeDataEntries { get; }

        #region Settings
        /// <summary>
        /// Each radio property writes only on true. The false sent by the radio being unchecked is
        /// ignored, so switching radios makes one change of loop type.
        /// </summary>
        public bool IsOnce { get => MovingTestModuleEntry.LoopType == MovingTestLoopType.Once; set => SetLoopType(value, MovingTestLoopType.Once); }
        public bool IsEndless { get => MovingTestModuleEntry.LoopType == MovingTestLoopType.Endless; set => SetLoopType(value, MovingTestLoopType.Endless); }
        public bool IsCycles { get => MovingTestModuleEntry.LoopType == MovingTestLoopType.NumberOfCycles; set => SetLoopType(value, MovingTestLoopType.NumberOfCycles); }

        /// <summary>
        /// A value of zero or less makes a cycles run execute no step, though the run still sets
        /// the system state and stops the motor.
        /// </summary>
        public int NumOfCycles
        {
            get => MovingTestModuleEntry.NumOfCycles;
            set
            {
                MovingTestModuleEntry.NumOfCycles = value;
                ProjectService.HasChanged = true;
                RaisePropertyChanged(nameof(NumOfCycles));
            }
        }

        /// <summary>
        /// The mode decides which grid Start takes its checked steps from and which device call
        /// each step uses.
        /// </summary>
        public bool IsPositionAbsolute { get => MovingTestModuleEntry.ModeType == MovingTestType.AbsolutePositioning; set => SetModeType(value, MovingTestType.AbsolutePositioning); }
        public bool IsPositionRelative { get => MovingTestModuleEntry.ModeType == MovingTestType.RelativePositioning; set => SetModeType(value, MovingTestType.RelativePositioning); }
        public bool IsVelocity { get => MovingTestModuleEntry.ModeType == MovingTestType.VelocityMovingTest; set => SetModeType(value, MovingTestType.VelocityMovingTest); }
        public bool IsTorque { get => MovingTestModuleEntry.ModeType == MovingTestType.TorqueMovingTest; set => SetModeType(value, MovingTestType.TorqueMovingTest); }
        public bool IsPositioning => IsPositionAbsolute || IsPositionRelative;

        public int SetPosition
        {
            get => setPosition;
            set
            {
                setPosition = value;
                RaisePropertyChanged(nameof(SetPosition));
            }
        }
        #endregion Settings

        #region Editability
        public bool IsOnceRadioButtonEnabled => editabilityContext.CheckOnceRadioButtonEditability();
        public bool IsEndlessRadioButtonEnabled => editabilityContext.CheckEndlessRadioButtonEditability();
        public bool IsCyclesRadioButtonEnabled => editabilityContext.CheckCyclesRadioButtonEditability();
        public bool IsCyclesTextBoxEnabled => editabilityContext.CheckCyclesTextBoxEditability();
        public bool IsPositionAbsoluteRadioButtonEnabled => editabilityContext.CheckPositionAbsoluteRadioButtonEditability();
        public bool IsPositionRelativeRadioButtonEnabled => editabilityContext.CheckPositionRelativeRadioButtonEditability();
        public bool IsVelocityRadioButtonEnabled => editabilityContext.CheckVelocityRadioButtonEditability();
        public bool IsTorqRadioButtonEnabled => editabilityContext.CheckTorqRadioButtonEditability();
        public bool IsStartButtonEnabled => editabilityContext.CheckStartButtonEditability();
        public bool IsStopButtonEnabled => editabilityContext.CheckStopButtonEditability();
        public bool IsSetPositionButtonEnabled => editabilityContext.CheckSetPositionButtonEditability();
        public bool IsSetPositionTextBoxEnabled => editabilityContext.CheckSetPositionTextBoxEditability();
        public bool IsDataGridEnabled => editabilityContext.CheckDataGridEditability();
        public bool IsDataGridRunButtonsEnabled => editabilityContext.CheckDataGridRunButonsEditability();
        public override bool IsContextMenuEnabled() => base.IsContextMenuEnabled() && editabilityContext.CheckContextMenuEditability();

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Every flag above is asked again.
            RaisePropertyChanged(string.Empty);
            base.SetEnableDisableControlsState(sender, e);
        }
        #endregion Editability

        #region Commands
        /// <summary>
        /// A new command is made on each read. The steps and mode are taken when the button is
        /// pressed, so checking a step or switching mode later does not change a run already going.
        /// </summary>
        public RelayCommand StartCommand => new RelayCommand(async () => await Run(CheckedSteps(), ModeType(false)));

        /// <summary>
        /// Only sets the flag. The motor is stopped by Run's finally once the loops see it.
        /// </summary>
        public RelayCommand StopCommand => new RelayCommand(() => stopRequested = true);

        /// <summary>Runs one step of the grid alone.</summary>
        public RelayCommand<MovingTestDataEntry> RunStepCommand => new RelayCommand<MovingTestDataEntry>(async step => await Run(new List<MovingTestDataEntry> { step }, ModeType(true), true));

        /// <summary>Moves to the position typed, absolutely, with the velocity, acceleration and deceleration of the first positioning step.</summary>
        public RelayCommand SetPositionCommand => new RelayCommand(async () =>
        {
            // These fixed values give velocity, acceleration and deceleration when the positioning
            // grid has no step.
            var parameters = PositioningModeDataEntries.FirstOrDefault() ?? new MovingTestPositioningModeDataEntry { Velocity = 50, Acceleration = 200, Deceleration = 200 };
            var step = new MovingTestPositioningModeDataEntry { Position = SetPosition, Velocity = parameters.Velocity, Acceleration = parameters.Acceleration, Deceleration = parameters.Deceleration };
            // This always moves absolutely, whatever mode is chosen. once = true gives one cycle
            // even when Endless or Cycles is selected.
            await Run(new List<MovingTestDataEntry> { step }, MovingTestType.SingleRunAbsolutePositioningMode, true);
        });
        #endregion Commands

        /// <summary>
        /// Raising the change for every property refreshes the whole radio group and all flags that
        /// depend on the loop type at once.
        /// </summary>
        private void SetLoopType(bool value, MovingTestLoopType loopType)
        {
            if (value)
            {
                MovingTestModuleEntry.LoopType = loopType;
                ProjectService.HasChanged = true;
                RaisePropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// The all-property change also refreshes IsPositioning, which has no setter and no change
        /// of its own.
        /// </summary>
        private void SetModeType(bool value, MovingTestType modeType)
        {
            if (value)
            {
                MovingTestModuleEntry.ModeType = modeType;
                ProjectService.HasChanged = true;
                RaisePropertyChanged(string.Empty);
            }
        }

        private List<MovingTestDataEntry> CheckedSteps()
        {
            // Absolute or relative positioning takes the positioning grid, velocity takes the
            // velocity grid, and any other mode takes the torque grid.
            IEnumerable<MovingTestDataEntry> steps = IsPositioning ? PositioningModeDataEntries : IsVelocity ? VelocityModeDataEntries : TorqueModeDataEntries;
            // Unchecked rows are skipped and grid order is kept. The result is a new list, so the
            // run does not see later edits to the grid's rows.
            return steps.Where(step => step.IsChecked).ToList();
        }

        /// <summary>The mode a run is sent in: the mode chosen, or its single-run form.</summary>
        private MovingTestType ModeType(bool singleRun)
        {
            // For example, relative positioning with singleRun true gives
            // SingleRunRelativePositioningMode. Absolute positioning and any mode not listed fall
            // to the default absolute forms.
            switch (MovingTestModuleEntry.ModeType)
            {
                case MovingTestType.RelativePositioning:
                    return singleRun ? MovingTestType.SingleRunRelativePositioningMode : MovingTestType.RelativePositioning;
                case MovingTestType.VelocityMovingTest:
                    return singleRun ? MovingTestType.SingleRunVeocityMode : MovingTestType.VelocityMovingTest;
                case MovingTestType.TorqueMovingTest:
                    return singleRun ? MovingTestType.SingleRunTorqueMode : MovingTestType.TorqueMovingTest;
                default:
                    return singleRun ? MovingTestType.SingleRunAbsolutePositioningMode : MovingTestType.AbsolutePositioning;
            }
        }

        private async Task Run(List<MovingTestDataEntry> steps, MovingTestType mode, bool once = false)
        {
            var system = ModuleEntry.GetZenneTraSystem();
            // The connection is checked before the step count, so with no device the message shows
            // even when no step is checked.
            if (ModuleEntry.GetSystemDeviceConnectionState() != Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                DialogMessage.ShowMessage("The device is not connected.", "Moving test");
                return;
            }
            // An empty list returns before the system state is set, so no motor stop is sent.
            if (steps.Count == 0)
            {
                return;
            }
            var device = system.SystemDevice;
            // Reset here so a stop left from an earlier run does not end this one at once.
            stopRequested = false;
            // Set just before the try, so the finally returns it to Idle however the loops end.
            system.SetSystemState(MovingTestModuleEntry, SystemState.MovingTest);
            try
            {
                // Single-step runs and Once get 1 cycle, Cycles gets NumOfCycles, and Endless gets
                // int.MaxValue. For example, 3 cycles of 2 checked steps run 6 steps.
                int cycles = once || IsOnce ? 1 : IsCycles ? NumOfCycles : int.MaxValue;
                for (int cycle = 0; cycle < cycles && !stopRequested; cycle++)
                {
                    for (int i = 0; i < steps.Count && !stopRequested; i++)
                    {
                        // The active-step object is written only when the device has it and the
                        // index is below the supported step count. Otherwise the step runs without
                        // being marked.
                        if (device.ObjectExistsOnDevice(OscilloscopeConstants.MotionTestActiveStepODEntry.Index, OscilloscopeConstants.MotionTestActiveStepODEntry.SubIndex)
                            && i < OscilloscopeConstants.MotionTestMaximumStepSupported)
                        {
                            // One bit per step: the first step writes 1, and the third writes 1 <<
                            // 2 = 4.
                            device.WriteObject(OscilloscopeConstants.MotionTestActiveStepODEntry.Index, OscilloscopeConstants.MotionTestActiveStepODEntry.SubIndex, 1 << i);
                        }
                        // A refused step ends the run. The flag set below ends both loops, so all
                        // later steps and cycles are skipped.
                        if (!await RunStep(device, steps[i], mode))
                        {
                            DialogMessage.ShowError($"Step {steps[i].Name} could not be started.", "Moving test");
                            stopRequested = true;
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                // Exceptions from the device calls or from the step cast in RunStep land here, and
                // the finally still runs.
                Log.Error(error, "Moving test error");
                DialogMessage.ShowError(error.Message, "Moving test");
            }
            finally
            {
                // Runs on normal end, stop, refused step and exception alike. Every path out of
                // the try therefore ends with a motor stop and the Idle state.
                device.MotorStop();
                system.SetSystemState(MovingTestModuleEntry, SystemState.Idle);
            }
        }

        /// <summary>Sends one step and waits until it is done; false when the device did not take it.</summary>
        private async Task<bool> RunStep(Data.ISystemDevice device, MovingTestDataEntry step, MovingTestType mode)
        {
            // Positioning modes wait for the target. Torque and velocity steps go on as soon as
            // the device call returns, so their length is just the pause.
            switch (mode)
            {
                case MovingTestType.AbsolutePositioning:
                case MovingTestType.RelativePositioning:
                case MovingTestType.SingleRunAbsolutePositioningMode:
                case MovingTestType.SingleRunRelativePositioningMode:
                    // Only the two relative modes move relatively; both absolute forms pass false.
                    bool relative = mode == MovingTestType.RelativePositioning || mode == MovingTestType.SingleRunRelativePositioningMode;
                    if (!device.MoveToPosition(step.Position, step.Velocity, step.Acceleration, step.Deceleration, relative))
                    {
                        return false;
                    }
                    // Bit 12 of the status word acknowledges the new set point, bit 10 tells that the target is reached. The status
                    // word is read from the device: the cached one may still show the previous target reached.
                    await Task.Delay(100);
                    // Polls every 50 ms until bit 10 is set, a stop is asked or the connection is
                    // lost. A lost connection also skips the pause and becomes a stop afterwards.
                    while (!stopRequested && device.IsConnectedAny && (device.ReadObject(0x6041, 0) & 0x400) == 0)
                    {
                        await Task.Delay(50);
                    }
                    break;
                case MovingTestType.TorqueMovingTest:
                case MovingTestType.SingleRunTorqueMode:
                    // In torque modes the step must be a torque entry. Otherwise the cast throws
                    // and Run's catch ends the run.
                    var torqueStep = (MovingTestTorqueModeDataEntry)step;
                    if (!device.MoveTorqueMode(torqueStep.TargetTorque, torqueStep.MaxTorque, torqueStep.TorqueSlope))
                    {
                        return false;
                    }
                    break;
                default:
                    // Velocity modes, and any mode not listed above, jog the motor. The step then
                    // goes on to its pause whatever the call returns.
                    device.MotorJogVelocity(step.Velocity, step.Acceleration, step.Deceleration);
                    break;
            }
            // The pause is waited in 50 ms slices and so is rounded up. A Pause of 120 waits at 0,
            // 50 and 100 and ends after 150 ms; a Pause of 0 or less does not wait.
            for (int waited = 0; waited < step.Pause && !stopRequested && device.IsConnectedAny; waited += 50)
            {
                await Task.Delay(50);
            }
            // A connection lost during the step or its pause becomes a stop, and |= keeps a stop
            // that was already asked.
            stopRequested |= !device.IsConnectedAny;
            // True means only that the step was sent. A stop is passed back through the flag, not
            // through the result.
            return true;
        }

        /// <summary>An emergency stop ends a running test of this panel.</summary>
        private void BreakMovingTest()
        {
            // Only the flag is set, and a running test ends at its next check. With no run going,
            // the next Run clears the flag.
            stopRequested = true;
        }
    }
}
