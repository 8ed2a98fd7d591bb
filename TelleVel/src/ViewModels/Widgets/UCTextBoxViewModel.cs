/*
 * Edits an object dictionary entry held in DataEntry: the write command sends its value to the
 * system device when it is online, the read handler copies the entry's last read value back into
 * it, and two handlers set or clear IsSafeValue. Both write and read mark the project as changed.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;

namespace TelleVel.ViewModels.Widgets {
    public class UCTextBoxViewModel : UCBaseOdViewModel, IWriteValue {
        public UCTextBoxViewModel(TelleVel.ViewModels.ProjectComponents.ModuleEntry moduleEntry, TelleVel.ViewModels.ProjectTree.ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) {
        }

        /// <summary>
        /// The getter builds a new RelayCommand on every access, each one bound to
        /// OnWriteValueCommand.
        /// </summary>
        public RelayCommand WriteValueCommand => new RelayCommand(OnWriteValueCommand);

        public void OnWriteValueCommand() {
            // Any connection state other than ONLINE shows a warning and writes nothing.
            if (ModuleEntry.GetSystemDeviceConnectionState() == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware) {
                if (DataEntry is IObjectDictionaryElement oe) {
                    // Writes only to writable entries with no warnings and no local input value
                    // error; otherwise nothing is sent and the project is not marked changed.
                    if ((oe.Access == lanbenia.pnds.model.enums.ObjectAccess.ReadWrite ||
                        oe.Access == lanbenia.pnds.model.enums.ObjectAccess.WriteOnly) &&
                        !DataEntry.HasWarnings &&
                       !oe.HasLocalError(TelleVel.Models.Enums.ZenneTraErrorType.InputValueError)) {
                        ProjectService.HasChanged = true;
                        // Byte array entries are written as their raw Value; every other type is
                        // written through GetValueAsInt.
                        if (oe is ObjectDictionaryDataEntry<byte[]>) {
                            ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObjectDictionaryElement(oe, (oe as ObjectDictionaryDataEntry<byte[]>).Value);
                        }
                        else {
                            ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObjectDictionaryElement(oe, oe.GetValueAsInt());
                        }
                    }
                }
            }
            else {
                DialogMessage.ShowWarning(TelleVel.Properties.Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected, TelleVel.Properties.Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
            }

        }

        public void OnReadValueCommand() {
            if (DataEntry is IObjectDictionaryElement oe) {
                // Same access check as the write path, so read-only entries are left untouched.
                if (oe.Access == lanbenia.pnds.model.enums.ObjectAccess.ReadWrite ||
                    oe.Access == lanbenia.pnds.model.enums.ObjectAccess.WriteOnly) {
                    oe.LastReadToValue();
                    ProjectService.HasChanged = true;
                }
            }
        }

        public void OnValidationCheckCommand() {
            IsSafeValue = true;
        }

        public void OnUnValidationCheckCommand() {
            IsSafeValue = false;
        }


    }
}
