/*
 * Backs a version tab that shows the connected device's name, hardware and firmware versions,
 * serial number and product code, plus the object dictionary's supported versions and whether a
 * custom dictionary is loaded and matches the device. Every displayed value is computed on read
 * from the project service's current system, so ReloadValues only raises change notifications and
 * sends the validation brush through the messenger. ReloadValues runs when the current system or
 * its connection changes, when the adapter connection changes, after a dictionary file is loaded
 * or removed, and on a "RefreshVersionTabInfoMessage" notification. It also moves a
 * PropertyChanged subscription to whichever system is current, so state changes refresh the
 * change-dictionary availability.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.view.style;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.DlgService;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;

namespace TelleVel.ViewModels
{
    public class VersionViewModel : ViewModelBase, DlgService.IDialogRequestClose
    {
        private readonly IProjectService projectService;
        private readonly ICommService commService;
        /// <summary>
        /// The system whose PropertyChanged is hooked. It is kept apart from currentSystem so the
        /// previous system can be unhooked once the project service switches systems.
        /// </summary>
        private ZenneTraSystem subscribedSystem;

        /// <summary>
        /// Null when the constructor left projectService unset or when no system is current.
        /// </summary>
        private ZenneTraSystem currentSystem
        {
            get
            {
                return this.projectService?.CurrentSystem;
            }
        }        

        /// <summary>
        /// Gets RequestClose event for requesting closing the current view.
        /// </summary>
        public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        /// <summary>
        /// RaiseRequestClose event for view specific interpreter.
        /// </summary>
        private void OnCloseRequested()
        {
            // Raised with a true dialog result; nothing happens if no handler is attached.
            if (CloseRequested != null)
                CloseRequested(this, new DialogCloseRequestEventArgs(dialogResult: true));
        }

        public VersionViewModel(ICommService commService, IProjectService projectService)
        {
            // If either service is null, the constructor returns before storing or subscribing to
            // anything. currentSystem then stays null and the messenger registration is skipped.
            if (commService == null || projectService == null)
            {
                return;
            }

            this.commService = commService;
            // Removing before adding keeps at most one subscription of this handler on the
            // service.
            this.commService.PropertyChanged -= this.OnCommServicePropertyChanged;
            this.commService.PropertyChanged += this.OnCommServicePropertyChanged;

            this.projectService = projectService;
            this.projectService.PropertyChanged -= this.OnProjectServicePropertyChanged;
            this.projectService.PropertyChanged += this.OnProjectServicePropertyChanged;

            // Receives every plain NotificationMessage; RefreshVersionTabInfoMessage acts only on
            // its own text.
            MessengerInstance.Register<NotificationMessage>(this, this.RefreshVersionTabInfoMessage);
        }
        public RelayCommand ChangeOdFileCommand { get { return new RelayCommand(this.OnChangeOdFileCommand); } }
        public RelayCommand RemoveOdFileCommand { get { return new RelayCommand(this.OnRemoveOdFileCommand); } }

        #region Version Tab Binding
        /// <summary>
        /// True only while the dictionary may be changed and the device's dictionary is marked
        /// custom. While the system is in a state other than Idle or -1 this reports false, even
        /// with a custom dictionary.
        /// </summary>
        public bool IsCustomOdLoaded
        {
            get
            {
                if (this.IsButtonChangeOdAvailable)
                {
                    return (this.currentSystem == null ||
                        this.currentSystem.SystemDevice == null ||
                        this.currentSystem.SystemDevice.DeviceDictionary == null ?
                            false :
                            this.currentSystem.SystemDevice.DeviceDictionary.IsCustomOD);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A custom and compatible dictionary gives the success brush, a custom but incompatible
        /// one the error brush, and no custom dictionary the warning brush.
        /// </summary>
        public Brush VersionValidatedColor
        {
            get
            {
                if (this.IsCustomOdLoaded)
                {
                    if (this.IsOdCompatible)
                    {
                        return GenericResources.ReferenceSuccessBrush;
                    }
                    else
                    {
                        return GenericResources.ReferenceErrorBrush;
                    }
                }
                else
                {
                    return GenericResources.ReferenceWarningBrush;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is compatible with the dictionary.
        /// </summary>
        public bool IsOdCompatible
        {
            // Without a custom dictionary this is always true; otherwise it is the system's
            // IsDeviceMatchOD, or false when there is no system.
            get
            {
                return this.IsCustomOdLoaded ?
                    this.currentSystem != null ? this.currentSystem.IsDeviceMatchOD : false : true;
            }
        }

        public bool IsButtonChangeOdAvailable
        {
            get
            {
                // Available when there is no system, or the system's state is Idle or has numeric
                // value -1.
                return this.currentSystem == null || (this.currentSystem != null && ((this.currentSystem.State == SystemState.Idle) || (int)this.currentSystem.State == -1));
            }
        }

        public string OdCompatibilityText
        {
            get
            {
                // Chooses one of three resource texts: correct OD, incorrect OD, or common OD when
                // no custom dictionary is loaded.
                if (this.IsCustomOdLoaded)
                {
                    return (this.IsOdCompatible ?
                        Properties.Resources.VersionViewModel_OdCompatibilityText_Correct_OD :
                        Properties.Resources.VersionViewModel_OdCompatibilityText_Incorrect_OD);
                }
                else
                {
                    return Properties.Resources.VersionViewModel_OdCompatibilityText_Common_OD;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                // False when there is no system or device; otherwise the device's IsConnectedAny
                // flag.
                return this.currentSystem != null && this.currentSystem.SystemDevice != null ?
                    this.currentSystem.SystemDevice.IsConnectedAny : false;
            }
        }

        public string ManufacturerDeviceName
        {
            get
            {
                if (this.IsConnected)
                {
                    // The device name and product code are formatted into a resource string; when
                    // not connected the name is empty.
                    return string.Format(Properties.Resources.VersionViewModel_ManufacturerDeviceName__0_____1_, this.currentSystem.SystemDevice.DeviceName, this.ManufacturerCode);
                }
                else return string.Empty;
            }
        }

        public string ManufacturerHWVersion
        {
            get
            {
                return this.IsConnected && this.currentSystem.SystemDevice.IsConnectedAny ?
                    this.currentSystem.SystemDevice.HardwareVersion : string.Empty;
            }
        }

        public string ManufacturerSWVersion
        {
            get
            {
                // The firmware build id is shown only when the connection state is
                // DeviceConnectedToFirmware; any other connected state gives an empty string.
                return this.IsConnected && (this.currentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware) ?
                    this.currentSystem.SystemDevice.FirmwareBuildId : string.Empty;
            }
        }

        public string ManufacturerSerialNumber
        {
            get
            {
                // Same condition as the firmware version, but any exception while reading the
                // serial number also yields an empty string.
                try
                {
                    return this.IsConnected && (this.currentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware) ?
                        this.currentSystem.SystemDevice.SerialNumber : string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string ManufacturerCode
        {
            get
            {
                return this.IsConnected ?
                    this.currentSystem.SystemDevice.ProductCode.ToString() : string.Empty;
            }
        }

        public string ObjectDictionaryVersion
        {
            get
            {
                string objectDictionaryVersion = string.Empty;
                // Combines the dictionary's product codes and software versions. Both present
                // gives the formatted resource string, one present gives that one alone, and
                // neither gives empty. Example: codes present and versions empty returns just the
                // codes string.
                if (this.currentSystem != null && this.currentSystem.SystemDevice != null && this.currentSystem.SystemDevice.DeviceDictionary != null)
                {
                    string version = this.currentSystem?.SystemDevice?.DeviceDictionary?.GetSupportedProductCodesAsString();
                    string swVersion = this.currentSystem?.SystemDevice?.DeviceDictionary?.GetSupportedSoftwareVersionsAsString();

                    if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(swVersion))
                    {
                        objectDictionaryVersion = string.Format(Properties.Resources.VersionViewModel_ObjectDictionaryVersion__0____1_, version, swVersion);
                    }
                    else if (!string.IsNullOrEmpty(version) && string.IsNullOrEmpty(swVersion))
                    {
                        objectDictionaryVersion = version;
                    }
                    else if (string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(swVersion))
                    {
                        objectDictionaryVersion = swVersion;
                    }
                    else
                    {
                        objectDictionaryVersion = string.Empty;
                    }
                }

                return objectDictionaryVersion;
            }
        }
        #endregion

        #region Project Service Bindings
        private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings; either change reloads with the
            // project service's current system.
            if ((e.PropertyName == "CurrentSystem") || (e.PropertyName == "IsCurrentSystemConnected"))
            {
                this.ReloadValues(this.projectService.CurrentSystem);
            }
        }

        private void OnCurrentSystemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A state change refreshes only the two flags that depend on State.
            if (e.PropertyName == nameof(this.currentSystem.State))
            {
                this.RaisePropertyChanged(nameof(this.IsButtonChangeOdAvailable));
                this.RaisePropertyChanged(nameof(this.IsCustomOdLoaded));
            }
        }
        #endregion

        #region Comm Service Bindings
        private void OnCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An adapter connection change reloads values for the same current system.
            if (e.PropertyName == nameof(this.commService.IsAdapterConnected))
            {
                this.ReloadValues(this.currentSystem);
            }
        }
        #endregion
        /// <summary>
        /// Re-subscribes only when the system instance differs from the one already hooked. Change
        /// notifications are raised for every displayed value either way.
        /// </summary>
        private void ReloadValues(ZenneTraSystem newCurrentSystem)
        {
            if (newCurrentSystem != this.subscribedSystem)
            {
                if (this.subscribedSystem != null)
                {
                    this.subscribedSystem.PropertyChanged -= this.OnCurrentSystemPropertyChanged;
                }

                this.subscribedSystem = newCurrentSystem;

                if (this.subscribedSystem != null)
                {
                    this.subscribedSystem.PropertyChanged += this.OnCurrentSystemPropertyChanged;
                }
            }

            this.RaisePropertyChanged(nameof(this.ManufacturerDeviceName));
            this.RaisePropertyChanged(nameof(this.ManufacturerHWVersion));
            this.RaisePropertyChanged(nameof(this.ManufacturerSWVersion));
            this.RaisePropertyChanged(nameof(this.ManufacturerSerialNumber));
            this.RaisePropertyChanged(nameof(this.ManufacturerCode));
            this.RaisePropertyChanged(nameof(this.ObjectDictionaryVersion));

            this.RaisePropertyChanged(nameof(this.VersionValidatedColor));
            this.RaisePropertyChanged(nameof(this.IsOdCompatible));
            this.RaisePropertyChanged(nameof(this.OdCompatibilityText));
            this.RaisePropertyChanged(nameof(this.IsCustomOdLoaded));

            this.RaisePropertyChanged(nameof(this.IsButtonChangeOdAvailable));
            // The brush is sent with token "VersionValidatedColor", so only receivers registered
            // with that token get it.
            MessengerInstance.Send<Brush>(this.VersionValidatedColor, "VersionValidatedColor");
        }

        /// <summary>
        /// Does nothing when no system is current.
        /// </summary>
        private void OnChangeOdFileCommand()
        {
            if (this.currentSystem == null)
            {
                return;
            }

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = System.Windows.Forms.Application.StartupPath ?? "",
                Filter = Properties.Resources.VersionViewModel_OnChangeOdFileCommand_Object_dicitionary_file___xml
            };

            // Call the ShowDialog method to show the dialog box.
            using (openFileDialog)
            {
                // Only an OK result loads the file. The whole file is read as text, set on the
                // device, and stored on the system with its file name. The data entries are then
                // checked against the new dictionary, the project is marked changed, and the tab
                // is refreshed.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string defFile = File.ReadAllText(openFileDialog.FileName);
                    this.currentSystem.SystemDevice.SetObjectDictionary(defFile, true);
                    this.currentSystem.SetObjectDicitionary(defFile, Path.GetFileName(openFileDialog.FileName));
                    this.currentSystem.DataEntriesToODCheck(this.currentSystem.SystemDevice.DeviceDictionary);
                    this.projectService.HasChanged = true;
                    this.ReloadValues(this.currentSystem);
                }
            }
        }

        private void OnRemoveOdFileCommand()
        {
            // Clears the device's dictionary with null and the system's stored dictionary text and
            // name with empty strings. It then repeats the same check, change mark and refresh as
            // loading.
            this.currentSystem.SystemDevice.SetObjectDictionary(null, false);
            this.currentSystem.SetObjectDicitionary(string.Empty, string.Empty);
            this.currentSystem.DataEntriesToODCheck(this.currentSystem.SystemDevice.DeviceDictionary);
            this.projectService.HasChanged = true;
            this.ReloadValues(this.currentSystem);
        }

        /// <summary>
        /// The message text has to be exactly "RefreshVersionTabInfoMessage"; all other
        /// notifications are ignored.
        /// </summary>
        private void RefreshVersionTabInfoMessage(NotificationMessage notificationMessage)
        {
            if (notificationMessage.Notification == "RefreshVersionTabInfoMessage")
            {
                this.ReloadValues(this.currentSystem);
            }
        }
    }
}
