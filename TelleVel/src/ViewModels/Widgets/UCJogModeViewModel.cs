/*
 * Drives hold-to-jog motion of a motor from button presses in a settings panel. Each press command
 * first checks that the fast velocity is greater than the slow one. If no jog is running and the
 * device is connected, it then sends a start notification, marks the jog active and writes a
 * velocity sequence to the device through MoveMotor. The stop command halts the motor and clears
 * the flag. The velocity properties write through to the module entry and flag the project as
 * changed, and button availability is recomputed whenever the base class calls
 * SetEnableDisableControlsState.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Common;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using Nlc;
using Serilog;
using lanbenia.wpfbase.dialogs;

namespace TelleVel.ViewModels.Widgets {
    public class UCJogModeViewModel : UCBaseViewModel, IControlsStateController {

        readonly JogEditabilityContext jogEditabilityContext;
        /// <summary>
        /// The velocities are copied from the module entry into local fields, so the getters need
        /// no model access. The initial button state checks only for the CSTARTUP system state;
        /// connection and error state are added later by SetEnableDisableControlsState.
        /// </summary>
        public UCJogModeViewModel(JogModeModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) {
            _targetVelocity = JogModeModuleEntry.TargetVelocity.Value;
            _targetVelocitySlow = JogModeModuleEntry.TargetVelocitySlow.Value;
            jogEditabilityContext = new JogEditabilityContext(ModuleEntry, UserLevelService);
            jogEditabilityContext.SetEditabilityStrategy(new StandardJogEditabilityStrategy());
            IsJogButtonsEnabled = moduleEntry.GetZenneTraSystem().State == TelleVel.Enums.SystemState.Idle;
        }

        bool isEnabled;
        public bool IsEnabled {
            get { return isEnabled; }
            set {
                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        bool isJogButtonsEnabled;
        /// <summary>
        /// The setter also raises both tooltip properties, because their text is derived from this
        /// flag.
        /// </summary>
        public bool IsJogButtonsEnabled {
            get => isJogButtonsEnabled;
            set {
                isJogButtonsEnabled = value;
                RaisePropertyChanged(nameof(IsJogButtonsEnabled));
                RaisePropertyChanged(nameof(LeftButtonTooltip));
                RaisePropertyChanged(nameof(RightButtonTooltip));
            }
        }

        /// <summary>
        /// Shows the move hint when jogging is allowed and the no-device message otherwise.
        /// </summary>
        public string LeftButtonTooltip => isJogButtonsEnabled ? Properties.Resources.UCJogModeViewModel_LeftButtonTooltip_Move_left : Properties.Resources.UCJogModeViewModel_LeftButtonTooltip_No_device_connected_;

        public string RightButtonTooltip => isJogButtonsEnabled ? Properties.Resources.UCJogModeViewModel_RightButtonTooltip_Move_right : Properties.Resources.UCJogModeViewModel_LeftButtonTooltip_No_device_connected_;

        public RelayCommand<MouseEventArgs> CounterclockwiseMouseLeftDownCommand =>
            new RelayCommand<MouseEventArgs>(OnCounterclockwiseMouseLeftDownCommand);

        public RelayCommand<MouseEventArgs> ClockwiseMouseLeftDownCommand =>
            new RelayCommand<MouseEventArgs>(OnClockwiseMouseLeftDownCommand);

        public RelayCommand<MouseEventArgs> CounterclockwiseSlowMouseLeftDownCommand =>
            new RelayCommand<MouseEventArgs>(OnCounterclockwiseSlowMouseLeftDownCommand);

        public RelayCommand<MouseEventArgs> ClockwiseSlowMouseLeftDownCommand =>
            new RelayCommand<MouseEventArgs>(OnClockwiseSlowMouseLeftDownCommand);

        public RelayCommand<MouseEventArgs> StopJogCommand =>
            new RelayCommand<MouseEventArgs>(OnStopJogCommand);

        uint _targetVelocity;
        /// <summary>
        /// Setting the value marks the project as changed and stores it in the module entry at
        /// once. The fast/slow ordering is not checked here but when each jog starts.
        /// </summary>
        public uint TargetVelocity {
            get => _targetVelocity;
            set {
                _targetVelocity = value;
                ProjectService.HasChanged = true;
                JogModeModuleEntry.TargetVelocity.Value = _targetVelocity;
                RaisePropertyChanged(nameof(TargetVelocity));
            }
        }

        uint _targetVelocitySlow;
        public uint TargetVelocitySlow {
            get => _targetVelocitySlow;
            set {
                _targetVelocitySlow = value;
                ProjectService.HasChanged = true;
                JogModeModuleEntry.TargetVelocitySlow.Value = _targetVelocitySlow;
                RaisePropertyChanged(nameof(TargetVelocitySlow));
            }
        }

        /// <summary>
        /// Keeps no local copy: it reads and writes the module entry directly and, unlike the
        /// velocities, does not mark the project as changed.
        /// </summary>
        public int TargetPosition {
            get => JogModeModuleEntry.TargetPosition.Value;
            set {
                JogModeModuleEntry.TargetPosition.Value = value;
                RaisePropertyChanged(nameof(TargetPosition));
            }
        }

        /// <summary>
        /// Set when a jog starts and cleared on stop. While it is set, further press commands are
        /// ignored, so one held button drives one motion.
        /// </summary>
        bool jogActive;
        public JogModeModuleEntry JogModeModuleEntry => ModuleEntry as JogModeModuleEntry;
        /// <summary>
        /// The cast makes any entry that is not a JogModeModuleEntry throw InvalidCastException
        /// here, instead of leaving JogModeModuleEntry null.
        /// </summary>
        protected override void SetModuleEntry(ModuleEntry newModuleEntry) => base.SetModuleEntry((JogModeModuleEntry)newModuleEntry);

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e) {
            // All three conditions must hold. Because of the null-conditional calls, a missing
            // system or device makes a comparison false; for example, DeviceIsInError evaluating
            // to null fails the == false test, so the buttons are disabled.
            IsJogButtonsEnabled = moduleEntry.GetZenneTraSystem()?.SystemDevice?.ConnectionState
                  == DeviceConnectionStateInfo.DeviceConnectedToFirmware &&
                  moduleEntry.GetZenneTraSystem()?.State == TelleVel.Enums.SystemState.Idle &&
                  moduleEntry.GetZenneTraSystem()?.DeviceIsInError == false;
            base.SetEnableDisableControlsState(sender, e);
        }

        /// <summary>
        /// Equal values are rejected too: fast 500 with slow 500 shows the message and returns
        /// false, so no jog starts. Every press command, fast or slow, calls this first.
        /// </summary>
        bool CheckFastSlowVelocities() {
            if (TargetVelocity <= TargetVelocitySlow) {
                MessageBoxHelper.Show(
                    Properties.Resources.UCJogModeViewModel_CheckFastSlowVelocities_The_velocity_in_slow_motion_must_be_less_than_the_velocity_in_fast_motion_, "",
                    MessageBoxButton.OK, MessageBoxImage.None);
                return false;
            }
            return true;
        }

        void OnStopJogCommand(MouseEventArgs obj) {
            // The stop is sent only to a connected device; otherwise the flag and the event are
            // left unchanged.
            if (ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                ModuleEntry.GetZenneTraSystem().SystemDevice.MotorQuickStop();
                jogActive = false;
                obj.Handled = true;
            }
        }

        /// <summary>
        /// Negates the fast velocity to turn the other way, so a TargetVelocity of 300 is sent as
        /// -300. The notification goes to any recipient registered on the default messenger.
        /// </summary>
        void OnCounterclockwiseMouseLeftDownCommand(MouseEventArgs obj) {
            if (CheckFastSlowVelocities()) {
                if (!jogActive && ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                    Messenger.Default.Send(new NotificationMessage(Properties.Resources.UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started));
                    jogActive = true;
                    MoveMotor(-(int)TargetVelocity);
                    obj.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the counterclockwise press, but the fast velocity is sent unchanged as a
        /// positive value.
        /// </summary>
        void OnClockwiseMouseLeftDownCommand(MouseEventArgs obj) {
            if (CheckFastSlowVelocities()) {
                if (!jogActive && ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                    Messenger.Default.Send(new NotificationMessage(Properties.Resources.UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started));
                    jogActive = true;
                    MoveMotor((int)TargetVelocity);
                    obj.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the fast counterclockwise press, but the slow velocity is negated instead.
        /// </summary>
        void OnCounterclockwiseSlowMouseLeftDownCommand(MouseEventArgs obj) {
            if (CheckFastSlowVelocities()) {
                if (!jogActive && ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                    Messenger.Default.Send(new NotificationMessage(Properties.Resources.UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started));
                    jogActive = true;
                    MoveMotor(-(int)TargetVelocitySlow);
                    obj.Handled = true;
                }
            }
        }

        void OnClockwiseSlowMouseLeftDownCommand(MouseEventArgs obj) {
            if (CheckFastSlowVelocities()) {
                if (!jogActive && ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                    Messenger.Default.Send(new NotificationMessage(Properties.Resources.UCJogModeViewModel_OnCounterclockwiseMouseLeftDownCommand_Moving_started));
                    jogActive = true;
                    MoveMotor((int)TargetVelocitySlow);
                    obj.Handled = true;
                }
            }
        }

        /// <summary>
        /// The signed velocity is written between the writes to 0x6060 and the final 6, 7, 0xF
        /// sequence to 0x6040, in exactly this order. If any write throws, the remaining writes are
        /// skipped, the error text is shown to the user and the exception is logged.
        /// </summary>
        void MoveMotor(int velocity) {
            try {
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6040, 0, 6);
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6060, 0, 3);
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x60FF, 0, velocity);
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6040, 0, 6);
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6040, 0, 7);
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6040, 0, 0xF);
            } catch (Exception ex) {
                MessageBoxHelper.Show(string.Format(Properties.Resources.UCJogModeViewModel_MoveMotor_, ex.Message), "",
                    MessageBoxButton.OK, MessageBoxImage.None);
                Log.Logger.Error(ex, Properties.Resources.UCJogModeViewModel_MoveMotor_Jog_movement_error);
            }
        }
    }
}
