/*
 * Offers ready-made user controls in two lists, a general one and a device-settings one, each item
 * carrying a title and a preview width. Picking in either list stores the item in that list's own
 * property and mirrors it into the shared SelectedControl. Switching tabs through SelectedIndex
 * restores that tab's remembered pick. Add closes only when SelectedControl is set and shows a
 * prompt otherwise, while Cancel clears SelectedControl before closing. Every path raises
 * CloseRequested with true, so the outcome is read from SelectedControl.
 */
namespace TelleVel.ViewModels.Dialogs;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using lanbenia.wpfbase.dialogs;
using TelleVel.Controls.Helpers;
using TelleVel.Controls.Widgets;
using TelleVel.Controls.Widgets.DeviceSettingsUserControls;
using TelleVel.Controls.Widgets.NanoJConsoleUserControls;
using TelleVel.Controls.Widgets.PdoMappingControls;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Widgets.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Properties;

public class ComplexParametersViewModel : ViewModelBase, IDialogRequestClose, IDetachable
{
    private ComplexItemsControl selectedControl;
    private ComplexItemsControl complexSelectedControl;
    private ComplexItemsControl selectedDeviceCommisioningControl;

    private int selectedIndex;

    public ComplexParametersViewModel()
    {
        this.FinishCommand = new ActionDlgCommand(
            p =>
        {
            this.CloseRequested?.Invoke(
                this,
                new DialogCloseRequestEventArgs(true));
        });
        // All six general controls are created eagerly and stay alive until Detach releases them.
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCAutosetup(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Autosetup, ControlPreviewWidth = 430 });
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCFirmwareUpdateConsole(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Firmware_Update, ControlPreviewWidth = 1600 });
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCJogConsole(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Jog_Console, ControlPreviewWidth = 430 });
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCMovingTest(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Motion_Test, ControlPreviewWidth = 1500 });
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCNanoJConsole(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_NanoJ_Control, ControlPreviewWidth = 1500 });
        this.ControlsCollection.Add(new ComplexItemsControl { UserControlObject = new UCMemoText(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Memo_Text, ControlPreviewWidth = 430 });
        // The four device-settings controls share a preview width of 300.
        this.DeviseSettingsCollection.Add(new ComplexItemsControl { UserControlObject = new UCCanSettings(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_CAN_Settings, ControlPreviewWidth = 300 });
        this.DeviseSettingsCollection.Add(new ComplexItemsControl { UserControlObject = new UCModbusRTUSettings(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Modbus_RTU_Settings, ControlPreviewWidth = 300 });
        this.DeviseSettingsCollection.Add(new ComplexItemsControl { UserControlObject = new UCEthernetSettings(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_Ethernet_Settings, ControlPreviewWidth = 300 });
        this.DeviseSettingsCollection.Add(new ComplexItemsControl { UserControlObject = new UCPdoMapping(), Title = Resources.ComplexParametersViewModel_ComplexParametersViewModel_CANopen_PDO_Mapping, ControlPreviewWidth = 300 });
    }

    public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

    // Commands
    public RelayCommand CancelCommand => new(this.OnCancelCommand);

    public RelayCommand AddControlCommand => new(this.OnAddControlCommand);

    public RelayCommand ComplexControlDoubleClick => new(this.OnComplexControlDoubleClick);

    public ICommand FinishCommand { get; }

    public ObservableCollection<ComplexItemsControl> ControlsCollection { get; set; } = new();

    public ObservableCollection<ComplexItemsControl> DeviseSettingsCollection { get; set; } = new();

    public ComplexItemsControl SelectedControl
    {
        get => this.selectedControl;
        set
        {
            this.selectedControl = value;
            this.RaisePropertyChanged(nameof(this.SelectedControl));
        }
    }

    public ComplexItemsControl ComplexSelectedControl
    {
        get => this.complexSelectedControl;
        set
        {
            this.complexSelectedControl = value;
            // Mirrors the pick into SelectedControl, so Add acts on the latest choice in this
            // list.
            this.SelectedControl = this.complexSelectedControl;
            this.RaisePropertyChanged(nameof(this.ComplexSelectedControl));
        }
    }

    public ComplexItemsControl SelectedDeviceCommisioningControl
    {
        get => this.selectedDeviceCommisioningControl;
        set
        {
            this.selectedDeviceCommisioningControl = value;
            // Same mirroring as ComplexSelectedControl, applied to the device-settings list.
            this.SelectedControl = this.selectedDeviceCommisioningControl;
            this.RaisePropertyChanged(nameof(this.SelectedDeviceCommisioningControl));
        }
    }

    public int SelectedIndex
    {
        get => this.selectedIndex;
        set
        {
            this.selectedIndex = value;

            // Only tab indexes 0 and 1 are accepted, and any other value throws. Example:
            // switching to tab 1 before anything is picked there sets SelectedControl to null, so
            // Add then shows the prompt.
            switch (this.selectedIndex)
            {
                case 0:
                    this.SelectedControl = this.ComplexSelectedControl;
                    break;

                case 1:
                    this.SelectedControl = this.SelectedDeviceCommisioningControl;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Invalud Tab selection.");
            }

            this.RaisePropertyChanged(nameof(this.SelectedIndex));
        }
    }

    /// <summary>
    /// Detaches this instance.
    /// </summary>
    public void Detach()
    {
        // OfType drops null items, and ToList takes a snapshot before each item is detached.
        this.ControlsCollection.OfType<ComplexItemsControl>().ToList().ForEach(x => x.Detach());
        this.DeviseSettingsCollection.OfType<ComplexItemsControl>().ToList().ForEach(x => x.Detach());
        this.Cleanup();
    }

    private void OnCancelCommand()
    {
        // Cleared so the caller sees no selection even though the close result is true.
        this.SelectedControl = null;
        this.FinishCommand.Execute(new DialogCloseRequestEventArgs(true));
    }

    private void OnAddControlCommand()
    {
        if (this.SelectedControl != null)
        {
            this.OnCloseDialog();
        }
        else
        {
            // Shows the prompt with an empty caption and leaves the dialog open.
            MessageBoxHelper.Show(Resources.ComplexParametersViewModel_OnAddControlCommand_Please_select_complex_control_, string.Empty, MessageBoxButton.OK);
        }
    }

    private void OnComplexControlDoubleClick()
    {
        // A double-click goes through the same check as Add, including the prompt when nothing is
        // selected.
        this.OnAddControlCommand();
    }

    private void OnCloseDialog()
    {
        this.FinishCommand.Execute(new DialogCloseRequestEventArgs(true));
    }
}
