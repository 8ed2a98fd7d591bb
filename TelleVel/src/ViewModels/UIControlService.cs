using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Data;
using TelleVel.Enums;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.ViewModels
{
    /// <summary>
    /// The state of the user interface that many view models share: the user level (mirrored from
    /// the user level service), whether the adapter is connected (mirrored from the comm service),
    /// whether a modal dialog is open (busy, from the dialog services' "ModalDialogActive" messages),
    /// the commissioning mode, a fault of a system, a clipboard change and the module entries whose
    /// device function (auto setup, moving test) runs; a system's connection or state change is told as
    /// a change of those entries.
    /// </summary>
    public class UIControlService : ObservableObject
    {
        private UserRoles currentUserLevel;
        private bool adapterConnected;
        private bool isBusy;
        private bool isCommisioningMode;
        private bool isSystemFault;
        private bool clipboardChanged;

        public UIControlService(IUserLevelService userLevelService, ICommService commService)
        {
            CurrentUserLevel = userLevelService.CurrentUserRole;
            userLevelService.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IUserLevelService.CurrentUserRole))
                {
                    CurrentUserLevel = userLevelService.CurrentUserRole;
                }
            };

            AdapterConnected = commService.IsAdapterConnected;
            commService.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ICommService.IsAdapterConnected))
                {
                    AdapterConnected = commService.IsAdapterConnected;
                }
            };

            Messenger.Default.Register<bool>(this, "ModalDialogActive", value => IsBusy = value);
        }

        public UserRoles CurrentUserLevel
        {
            get => currentUserLevel;
            set => Set(ref currentUserLevel, value);
        }

        public bool AdapterConnected
        {
            get => adapterConnected;
            set => Set(ref adapterConnected, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            set => Set(ref isBusy, value);
        }

        public bool IsCommisioningMode
        {
            get => isCommisioningMode;
            set => Set(ref isCommisioningMode, value);
        }

        public bool IsSystemFault
        {
            get => isSystemFault;
            set => Set(ref isSystemFault, value);
        }

        /// <summary>
        /// Set after the clipboard is written; the change notification lets paste commands re-check.
        /// </summary>
        public bool ClipboardChanged
        {
            get => clipboardChanged;
            set
            {
                clipboardChanged = value;
                RaisePropertyChanged(nameof(ClipboardChanged));
            }
        }

        public ObservableCollection<ModuleEntry> ActivatedModuleEntry { get; } = new ObservableCollection<ModuleEntry>();

        /// <summary>
        /// Tells the listeners that a system connected, disconnected or changed its state (and with it
        /// the activated module entries), so that they re-check.
        /// </summary>
        public void SystemStateChanged() => RaisePropertyChanged(nameof(ActivatedModuleEntry));
    }
}
