/*
 * Backs the attribute table of the current system. The system and its attributes are read from the
 * project service at construction. Afterwards the list is replaced by each
 * NotificationMessage<ZenneTraSystem> with the notification AccessCurentSystemMessage. Editing a cell
 * marks the project as changed, and editing is allowed only outside commissioning mode. Detach
 * removes the subscription on the UI control service and then runs the base detach.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.BaseControlViewModels;

namespace TelleVel.ViewModels.Tabs
{
    public class SystemAttributesViewModel : BaseDetachableViewModel
    {
        private List<KeyValuePair> attributes;
        private IProjectService projectService;
        private ZenneTraSystem system;
        private bool isTabEnabled;

        /// <summary>
        /// Kept in a field so that Detach unsubscribes through the same locator object the
        /// constructor used to subscribe.
        /// </summary>
        private ViewModelLocator viewModelLocator = new ViewModelLocator();
        public SystemAttributesViewModel(IProjectService projectService)
        {
            ProjectService = projectService;
            System = ProjectService.CurrentSystem;

            Attributes = System.Attributes;
            // Registered without a token, so GetSystemMessage receives every
            // NotificationMessage<ZenneTraSystem> and filters by the notification text.
            MessengerInstance.Register<NotificationMessage<ZenneTraSystem>>(this, GetSystemMessage);
            UIControlService = viewModelLocator.UIControlService;
            viewModelLocator.UIControlService.PropertyChanged += SetEnableDisableControlsState;
            
            IsTabEnabled = !UIControlService.IsCommisioningMode;

        }

        /// <summary>
        /// Removes the handler added in the constructor, then lets the base class finish detaching.
        /// </summary>
        public override void Detach()
        {
            viewModelLocator.UIControlService.PropertyChanged -= SetEnableDisableControlsState;
            base.Detach();
        }

        public bool IsTabEnabled
        {
            get { return isTabEnabled; }
            set
            {
                isTabEnabled = value;
                RaisePropertyChanged();
            }
        }
        public ZenneTraSystem System
        {
            get => system;
            set
            {
                system = value;
                RaisePropertyChanged();
            }
        }

        public List<KeyValuePair> Attributes
        {
            get => attributes;
            set
            {
                attributes = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OnCellEditEnding
        {
            // Each read creates a new command that only sets the project's dirty flag.
            get => new RelayCommand(CellEditEnding);
        }

        public UIControlService UIControlService { get; set; }

        private IProjectService ProjectService
        {
            get { return projectService; }
            set
            {
                projectService = value;
                RaisePropertyChanged();
            }
        }

        public void GetSystemMessage(NotificationMessage<ZenneTraSystem> notificationMessage)
        {
            if (notificationMessage.Notification != "AccessCurentSystemMessage")
            {
                return;
            }
            
            // The type test also rejects a null Content, because null is never a ZenneTraSystem; in
            // both cases the current list stays.
            if (!(notificationMessage.Content is ZenneTraSystem))
            {
                return;
            }
            
            Attributes = notificationMessage.Content.Attributes;
        }
        private void CellEditEnding()
        {
            ProjectService.HasChanged = true;
        }

        private void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Recomputed on every property change of the UI service, whichever property changed.
            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }
    }
}
