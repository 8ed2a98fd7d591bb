/*
 * Runs the drive's automatic motor setup from a panel and reports how it ended. Autosetup_Start
 * runs when StartAutosetupCommand fires and awaits Autosetup. Autosetup marks the system Autosetup,
 * starts the setup on the device and polls the status word until a completion bit appears; a fault
 * bit fails the run. BreakAutosetup handles the emergency-stop event for the panel's lifetime: it
 * writes to the device, sets a flag that the poll loop reads and returns the system to Idle.
 * After completion the user may reboot the device, and the code then retries the connection for
 * about 20 seconds.
 */
using GalaSoft.MvvmLight.Command;
using TelleVel.Properties;
using TelleVel.ViewModels.BaseControlViewModels.Interface;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.wpfbase.dialogs;
using Serilog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace TelleVel.ViewModels.Widgets
{
    public class UCAutosetupViewModel : UCBaseViewModel
    {
        /// <summary>
        /// Decides whether the start button is enabled. It is built in the constructor with the
        /// standard strategy and asked again on every control-state refresh.
        /// </summary>
        private readonly AutoSetupEditabilityContext autoSetupEditabilityContext;

        /// <summary>
        /// False while a run holds the device. When IsEnabled is also false, this makes the tooltip
        /// show running or restarting instead of no device. The setter raises no notification, so
        /// Autosetup raises the tooltip change itself.
        /// </summary>
        public bool IsAutosetupEnabled { get; set; } = true;
        
        public UCAutosetupViewModel(ModuleEntry moduleEntry, TelleVel.ViewModels.ProjectTree.ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            // Removed again in Detach. Without that, the event keeps calling BreakAutosetup after
            // the panel is gone.
            AutosetupModuleEntry.OnEmergencyStopActivated += BreakAutosetup;

            autoSetupEditabilityContext = new AutoSetupEditabilityContext(ModuleEntry, UserLevelService);
            autoSetupEditabilityContext.SetEditabilityStrategy(new StandardAutoSetupEditabilityStrategy());
            IsEnabled = autoSetupEditabilityContext.CheckEditability();
            // The menu is locked while the system is in Autosetup, which Autosetup sets for the length
            // of a run.
            IsContextMenuEditable = !(moduleEntry.GetZenneTraSystem().State == SystemState.Autosetup);
        }

        public override void Detach()
        {
            AutosetupModuleEntry.OnEmergencyStopActivated -= BreakAutosetup;
            base.Detach();
        }

        /// <summary>
        /// Null when the entry is another type. SetModuleEntry casts directly, so a wrong non-null
        /// type fails there with InvalidCastException.
        /// </summary>
        public AutosetupModuleEntry AutosetupModuleEntry => ModuleEntry as AutosetupModuleEntry;

        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
                // The tooltip depends on isEnabled, so it is refreshed on every change.
                RaisePropertyChanged(nameof(AutosetupButtonTooltip));
            }
        }

        private bool isRestarting;
        public string AutosetupButtonTooltip
        {
            get
            {
                // Example: IsEnabled false, IsAutosetupEnabled false and isRestarting true give
                // the restarting text. IsEnabled false with IsAutosetupEnabled true falls through
                // to the no-device text.
                if (isEnabled)
                    return Resources.UCAutosetupViewModel_AutosetupButtonTooltip_Start_autosetup_;
                else
                    if (!IsAutosetupEnabled)
                    return isRestarting ? Resources.UCAutosetupViewModel_AutosetupButtonTooltip_Restarting_ : Resources.UCAutosetupViewModel_AutosetupButtonTooltip_Autosetup_running_;
                return Resources.UCAutosetupViewModel_AutosetupButtonTooltip_No_device_connected_;
            }
        }

        public ICommand StartAutosetupCommand => new RelayCommand(Autosetup_Start);

        private bool isContextMenuEditable;

        public bool IsContextMenuEditable
        {
            get => isContextMenuEditable;
            set
            {
                isContextMenuEditable = value;
                RaisePropertyChanged("IsContextMenuEditable");
            }
        }

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            IsEnabled = autoSetupEditabilityContext.CheckEditability();

            // Takes the first activated entry of the same system. The menu state changes only when
            // that entry is this panel's own.
            var modEntry = UIControlService.ActivatedModuleEntry.ToList().FirstOrDefault(x => x?.GetZenneTraSystem() == ModuleEntry.GetZenneTraSystem());

            if(modEntry == moduleEntry && moduleEntry != null)
            {
                IsContextMenuEditable = !(moduleEntry.GetZenneTraSystem().State == SystemState.Autosetup);
            }

            base.SetEnableDisableControlsState(sender, e);
        }

        protected override void SetModuleEntry(ModuleEntry newModuleEntry)
        {
            base.SetModuleEntry((AutosetupModuleEntry)newModuleEntry);
        }




        private async Task<AutosetupResult> Autosetup()
        {
            // Cleared first so that a stop from an earlier run does not end this one at once.
            isEmergencyStopPressed = false;

            // Stays DeviceNotConnected when the connection check fails, and then nothing is sent to
            // the device.
            AutosetupResult autosetupResult = AutosetupResult.DeviceNotConnected;

            if (ModuleEntry.GetSystemDeviceConnectionState() == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                try
                {
                    // Marking the system Autosetup is what lets BreakAutosetup act, because it only
                    // stops a system in Autosetup.
                    moduleEntry.GetZenneTraSystem().SetSystemState(AutosetupModuleEntry, SystemState.Autosetup);
                    IsAutosetupEnabled = false;
                    RaisePropertyChanged(nameof(AutosetupButtonTooltip));

                    ModuleEntry.GetZenneTraSystem().SystemDevice.MotorAutoSetup();
                    // Gives the device time to begin before the first status read.
                    await Task.Delay(500);
                    int statusWord = ModuleEntry.GetZenneTraSystem().SystemDevice.StatusWord;

                    // Polls every 50 ms until bit 0x1000 is set. Bit 0x8 throws, and the outer
                    // catch turns that into Error.
                    while ((statusWord & 0x1000) == 0)
                    {
                        // BreakAutosetup sets this flag and has already marked the system Idle
                        // and re-enabled the button, so the method returns without doing either.
                        if (isEmergencyStopPressed)
                            return AutosetupResult.Stopped;

                        await Task.Delay(50);

                        statusWord = ModuleEntry.GetZenneTraSystem().SystemDevice.StatusWord;
                        if ((statusWord & 0x8) != 0)
                            throw new Exception(Resources.UCAutosetupViewModel_Autosetup_Device_fault);
                        // Re-enables the button, marks the system Idle and ends the run when the
                        // device reports no connection.
                        if (!ModuleEntry.GetZenneTraSystem().SystemDevice.IsConnectedAny)
                        {
                            IsAutosetupEnabled = true;
                            moduleEntry.GetZenneTraSystem().SetSystemState(AutosetupModuleEntry, SystemState.Idle);
                            return AutosetupResult.DeviceNotConnected;
                        }
                    }

                    await Task.Delay(1);

                    // Asks whether to restart the device. Answering No yields Cancelled, although
                    // the setup itself has finished.
                    if (MessageBoxHelper.Show(Resources.UCAutosetupViewModel_Autosetup_, Resources.UCAutosetupViewModel_Autosetup_Auto_setup, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Switches the tooltip to the restarting text until the finally block
                        // clears it.
                        this.isRestarting = true;
                        ModuleEntry.GetZenneTraSystem().SystemDevice.Reboot(300);
                        ModuleEntry.GetZenneTraSystem().SystemDevice.Disconnect();
                        // Waits before the first reconnect attempt.
                        await Task.Delay(2000);

                        try
                        {
                            Stopwatch sw = new Stopwatch();
                            sw.Restart();
                            // Tries Connect once a second while the adapter stays connected and
                            // the device is not, and gives up after 20 000 ms. The result is
                            // Done however the loop ends, so only an exception
                            // gives Error.
                            while (CommService.IsAdapterConnected && !ModuleEntry.IsSystemDeviceConnectedAny())
                            {
                                await Task.Delay(1_000);
                                if (sw.ElapsedMilliseconds > 20_000) break;

                                ModuleEntry.GetZenneTraSystem().SystemDevice.Connect();
                            }
                            autosetupResult = AutosetupResult.Done;
                        }
                        catch (Exception error)
                        {
                            Log.Error(error, Resources.UCAutosetupViewModel_Autosetup_Autosetup_error);
                            autosetupResult = AutosetupResult.Error;
                        }
                        finally
                        {
                            this.isRestarting = false;
                        }
                    }
                    else
                    {
                        autosetupResult = AutosetupResult.Cancelled;
                    }
                    // Runs after both the Yes and No paths. The outer catch repeats these two
                    // steps for failures.
                    IsAutosetupEnabled = true;
                    moduleEntry.GetZenneTraSystem().SetSystemState(AutosetupModuleEntry, SystemState.Idle);
                }
                catch (Exception error)
                {
                    IsAutosetupEnabled = true;
                    moduleEntry.GetZenneTraSystem().SetSystemState(AutosetupModuleEntry, SystemState.Idle);
                    Log.Error(error, Resources.UCAutosetupViewModel_Autosetup_Autosetup_error);
                    autosetupResult = AutosetupResult.Error;
                }
            }

            return autosetupResult;
        }
        
        /// <summary>
        /// Autosetup catches its own exceptions, so this async void handler only maps the result to
        /// a message. Cancelled has no case and shows nothing.
        /// </summary>
        private async void Autosetup_Start()
        {

            // Marks the project changed before the run starts, whatever the result.
            ProjectService.HasChanged = true;
            var result = await Autosetup();

            switch (result)
            {
                case AutosetupResult.Done:
                    MessageBoxHelper.Show(Resources.UCAutosetupViewModel_Autosetup_Start_Autosetup_completed_, "");
                    break;
                case AutosetupResult.DeviceNotConnected:
                    MessageBoxHelper.Show(Resources.UCAutosetupViewModel_Autosetup_Start_Device_not_connected_, "");
                    break;
                case AutosetupResult.Error:
                    _ = MessageBoxHelper.Show(Resources.UCAutosetupViewModel_Autosetup_Start_, "");
                    break;
                case AutosetupResult.Stopped:
                    _ = MessageBoxHelper.Show(Resources.UCAutosetupViewModel_Autosetup_Start_Auto_setup_was_interrupted_by_Emergency_stop_, "");
                    break;
            }
        }

        private bool isEmergencyStopPressed;
        private void BreakAutosetup()
        {
            // Acts only while a device is connected and the system is in Autosetup, so an emergency
            // stop outside a run changes nothing.
            if (ModuleEntry.GetZenneTraSystem().SystemDevice.IsConnectedAny && ModuleEntry.GetZenneTraSystem().State == SystemState.Autosetup)
            {
                // Sends this write to the device first, then sets the flag. The poll loop sees the
                // flag on its next 50 ms pass and returns Stopped.
                ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObject(0x6040, 0, 0);
                isEmergencyStopPressed = true;

                IsAutosetupEnabled = true;
                moduleEntry.GetZenneTraSystem().SetSystemState(AutosetupModuleEntry, SystemState.Idle);
            }
        }
    }
}
