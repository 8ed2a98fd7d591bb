/*
 * Keeps a firmware file (.fw) or a bootloader image (.bin) in the project and sends it to the
 * device. A firmware file is read as its bootloader commands when it is loaded, so a damaged file
 * is refused before it reaches the device. The upload runs in the background with its progress
 * shown; the system is in the FirmwareUpdate state meanwhile. The buttons are enabled by the
 * firmware update editability context.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using DorlaDor;
using GalaSoft.MvvmLight.Command;
using Nlc;
using Serilog;
using TelleVel.BootloaderCommands;
using TelleVel.Enums;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;

namespace TelleVel.ViewModels.Widgets
{
    public class UCFirmwareUpdateViewModel : UCBaseViewModel
    {
        /// <summary>
        /// Holds the module entry and the user level service; the three button checks are answered
        /// by the strategy it is given.
        /// </summary>
        private readonly FirmwareUpdateEditabilityContext editabilityContext;
        private int progress;
        private string status = string.Empty;

        public UCFirmwareUpdateViewModel(FirmwareUpdateModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            editabilityContext = new FirmwareUpdateEditabilityContext(moduleEntry, UserLevelService);
            // The strategy is set in the constructor, before any of the Is...Enabled properties
            // can be read.
            editabilityContext.SetEditabilityStrategy(new StandardFirmwareUpdateEditabilityStrategy());
        }

        public FirmwareUpdateModuleEntry FirmwareUpdateModuleEntry => ModuleEntry as FirmwareUpdateModuleEntry;

        public string FileName => FirmwareUpdateModuleEntry.FileName;

        public bool IsLoadFromFileButtonEnabled => editabilityContext.CheckLoadFromFileButtonEditability();
        /// <summary>
        /// For example, when the context allows the update but neither the FW nor the Bin entry has
        /// a valid value, the Update button stays disabled.
        /// </summary>
        public bool IsUpdateDeviceButtonEnabled => editabilityContext.CheckUpdateDeviceButtonEditability()
            && (FirmwareUpdateModuleEntry.FwFile?.HaveValidValue == true || FirmwareUpdateModuleEntry.BinFile?.HaveValidValue == true);
        public bool IsRemoveFromProjectButtonEnabled => editabilityContext.CheckRemoveFromProjectButtonEditability();

        /// <summary>The progress of the upload in percent.</summary>
        public int Progress
        {
            get => progress;
            set => Set(ref progress, value);
        }

        public string Status
        {
            get => status;
            set => Set(ref status, value);
        }

        public RelayCommand LoadFromFileCommand => new RelayCommand(OnLoadFromFile);
        /// <summary>
        /// Each read builds a new command whose action starts UpdateDevice and awaits it.
        /// </summary>
        public RelayCommand UpdateDeviceCommand => new RelayCommand(async () => await UpdateDevice());
        public RelayCommand RemoveFromProjectCommand => new RelayCommand(OnRemoveWidgetsCommand);

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // The three button states are raised again whenever the control state changes, and the
            // base handling runs afterwards.
            RaisePropertyChanged(nameof(IsLoadFromFileButtonEnabled));
            RaisePropertyChanged(nameof(IsUpdateDeviceButtonEnabled));
            RaisePropertyChanged(nameof(IsRemoveFromProjectButtonEnabled));
            base.SetEnableDisableControlsState(sender, e);
        }

        /// <summary>
        /// Takes a firmware file into the FW file entry, or a bootloader image (.bin) into the Bin
        /// file entry; the other entry is emptied, so one file is sent at a time.
        /// </summary>
        private void OnLoadFromFile()
        {
            string fileName = ProjectService.GetOpenFileName(string.Empty, "Firmware files", "fw;*.bin");
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            try
            {
                byte[] data = File.ReadAllBytes(fileName);
                // The extension is compared without regard to case, so "IMAGE.BIN" is taken as a
                // bootloader image.
                bool bootloader = string.Equals(Path.GetExtension(fileName), ".bin", StringComparison.OrdinalIgnoreCase);
                if (!bootloader)
                {
                    // The parse result is not kept; it runs before the entries are changed, so a
                    // file that fails to parse leaves the previous file in place.
                    BootloaderCommand.ParseFile(data);
                }
                FirmwareUpdateModuleEntry.FwFile.Value = bootloader ? null : data;
                FirmwareUpdateModuleEntry.BinFile.Value = bootloader ? data : null;
                FirmwareUpdateModuleEntry.FileName = Path.GetFileName(fileName);
                ProjectService.HasChanged = true;
                Status = string.Empty;
                RaisePropertyChanged(nameof(FileName));
                RaisePropertyChanged(nameof(IsUpdateDeviceButtonEnabled));
            }
            catch (Exception error) when (error is ArgumentException || error is IOException || error is UnauthorizedAccessException)
            {
                // Only argument, I/O and access errors are caught and shown; any other exception
                // propagates.
                Log.Error(error, "Firmware file not loaded");
                DialogMessage.ShowError(error.Message, "Firmware update");
            }
        }

        private async Task UpdateDevice()
        {
            var system = ModuleEntry.GetZenneTraSystem();
            var device = system.SystemDevice;
            byte[] firmware = FirmwareUpdateModuleEntry.FwFile?.Value;
            byte[] bootloader = FirmwareUpdateModuleEntry.BinFile?.Value;
            // The system enters FirmwareUpdate before the background transfer starts, and the
            // finally block returns it to Idle.
            system.SetSystemState(FirmwareUpdateModuleEntry, SystemState.FirmwareUpdate);
            Progress = 0;
            Status = "Updating...";
            try
            {
                await Task.Run(() =>
                {
                    // A non-empty bootloader image is sent in preference to firmware; because
                    // loading empties the other entry, at most one of them is normally set.
                    if (bootloader != null && bootloader.Length > 0)
                    {
                        device.UpdateBootloader(bootloader, OnTransferUpdate);
                    }
                    else
                    {
                        device.UpdateFirmware(firmware, OnTransferUpdate);
                    }
                });
                Status = "Update completed.";
            }
            catch (Exception error)
            {
                Log.Error(error, "Firmware update failed");
                Status = "Update failed.";
                DialogMessage.ShowError(error.Message, "Firmware update");
            }
            finally
            {
                // Runs after success and after failure alike, so the system never stays in
                // FirmwareUpdate.
                system.SetSystemState(FirmwareUpdateModuleEntry, SystemState.Idle);
            }
        }

        private ResultVoid OnTransferUpdate(DeviceHandle handle, DataTransferInfo info, int data)
        {
            // The end notice forces 100; any other notice takes data as the percent, so data 42
            // shows 42.
            Progress = info == DataTransferInfo.DATA_TRANSFER_INFO_END ? 100 : data;
            return new ResultVoid();
        }
    }
}
