/*
 * Backs the attribute table of a single module. The first module and its attributes come from the
 * project service. After that, the attribute list is replaced whenever a
 * NotificationMessage<ZenneTraModule> with the notification AccessCurentModuleMessage arrives. Editing
 * a cell only marks the project as changed. The table is editable only while the injected UI
 * control service is not in commissioning mode.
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

namespace TelleVel.ViewModels.Tabs
{
    public class ModuleAttributesViewModel : ViewModelBase
    {
        private bool isTabEnabled;
        private IProjectService projectService;
        private ZenneTraModule module;
        private List<KeyValuePair> attributes;

        public ModuleAttributesViewModel(IProjectService projectService, UIControlService uiControlService)
        {
            ProjectService = projectService;

            Module = ProjectService.CurrentModule;
            Attributes = Module.Attributes;
            // Registered without a token, so every NotificationMessage<ZenneTraModule> reaches
            // GetModuleMessage, which filters by the notification text.
            MessengerInstance.Register<NotificationMessage<ZenneTraModule>>(this, GetModuleMessage);
            UIControlService = uiControlService;
            UIControlService.PropertyChanged += SetEnableDisableControlsState;

            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }

        public ZenneTraModule Module
        {
            get => module;
            set
            {
                module = value;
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

        public bool IsTabEnabled
        {
            get => isTabEnabled;
            set
            {
                isTabEnabled = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OnCellEditEnding
        {
            // Each read returns a new command instance.
            get => new RelayCommand(CellEditEnding);
        }

        private UIControlService UIControlService { get; set; }

        private IProjectService ProjectService
        {
            get { return projectService; }
            set
            {
                projectService = value;
                RaisePropertyChanged();
            }
        }

        public void GetModuleMessage(NotificationMessage<ZenneTraModule> notificationMessage)
        {
            if (notificationMessage.Notification != "AccessCurentModuleMessage")
            {
                return;
            }
            
            var content = notificationMessage.Content;
            // A message without a module leaves the current attribute list in place.
            if (content == null)
            {
                return;
            }

            // Only the Attributes list is replaced from the message.
            Attributes = content.Attributes;
        }

        private void CellEditEnding()
        {
            ProjectService.HasChanged = true;
        }

        private void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Recomputed on every property change of the UI service; whenever that service is in
            // commissioning mode, editing is disabled.
            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }
    }
}
