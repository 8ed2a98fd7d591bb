namespace TelleVel.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using CommunityToolkit.Mvvm.Messaging;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using lanbenia.pnds.viewmodel.messages;
    using TelleVel.Data;
    using TelleVel.Models.DataStructures;
    using TelleVel.Models.Enums;
    using TelleVel.ViewModels.Base;
    using TelleVel.ViewModels.Dialogs;

    /// <summary>
    /// Class to represent an actual values page
    /// </summary>
    public class ActualValuesViewModel : BaseErrorWarningReporterViewModel
    {
        /// <summary>
        /// Reference to a dialog message service
        /// </summary>
        private readonly IDialogMessage dialogMessageService;

        /// <summary>
        /// Reference to a project service dialog
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// Currently loaded ZenneTra system
        /// </summary>
        private ZenneTraSystem currentSystem;

        /// <summary>
        /// View models representing monitoring modules of the current system
        /// </summary>
        private ObservableCollection<ActualModulesViewModel> currentModulesViewModels = new ObservableCollection<ActualModulesViewModel>();

        /// <summary>
        /// Initializes a new instance of the see <see cref="ActualValuesViewModel"/> class.
        /// </summary>
        public ActualValuesViewModel()
        {
            ViewModelLocator locator = new ViewModelLocator();

            // Binding services.
            this.dialogMessageService = locator.GlobalDialogMessage;
            this.projectService = locator.GlobalProjectService;

            // Registering for property changes of a current system
            this.projectService.PropertyChanged += this.OnProjectServicePropertyChanged;
            this.currentSystem = this.projectService.CurrentSystem;
            if (this.currentSystem != null)
            {
                this.currentSystem.PropertyChanged += this.OnCurrentSystemPropertyChange;
            }

            // Register for refresh page messages from the MessageBox
            this.MessengerInstance.Register<NotificationMessage>(this, this.RefreshMonitoringPanelMessage);
        }

        /// <summary>
        /// Gets the command for closing the window
        /// </summary>
        public RelayCommand WindowClosedCommand
        {
            get => new RelayCommand(this.OnWindowClosed);
        }

        /// <summary>
        /// Gets the command for adding a new monitoring module
        /// </summary>
        public RelayCommand AddMonitoringModuleCommand
        {
            get => new RelayCommand(this.OnAddMonitoringModule);
        }

        /// <summary>
        /// Gets the command for iport a new monitoring module from file
        /// </summary>
        public RelayCommand IportMonitoringModuleCommand
        {
            get => new RelayCommand(this.OnIportMonitoringModule);
        }

        /// <summary>
        /// Executes when closing the window
        /// </summary>
        private void OnWindowClosed()
        {
            WeakReferenceMessenger.Default.Send(new WindowStateMessage() { State = WindowStateInformation.Closed, WindowType = this.GetType() });
        }

        /// <summary>
        /// Executes when clicking the Add button
        /// </summary>
        private void OnAddMonitoringModule()
        {
            if (this.projectService.CurrentSystem == null)
            {
                return;
            }

            this.projectService.HasChanged = true;
            this.projectService.CurrentSystem.AddMonitoringModule(new ZenneTraMonitoringModule() { Name = "New monitor" });
        }

        /// <summary>
        /// Gets a value indicating whether adding monitoring module is permited
        /// </summary>
        public bool CanAddMonitoringModule
        {
            get
            {
                return this.projectService?.CurrentSystem != null;
            }
        }

        /// <summary>
        /// Executes when clicking the import button
        /// </summary>
        private void OnIportMonitoringModule()
        {
            if (this.projectService.CurrentSystem == null)
            {
                return;
            }

            // Dialog show
            string fileLoc = Application.StartupPath == null ? String.Empty : Application.StartupPath;
            if (System.IO.Directory.Exists(fileLoc + "\\ActualValuesModules"))
            {
                fileLoc += "\\ActualValuesModules";
            }

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = fileLoc,
                Filter = "Actual values modules|*.avm",
            };

            using (System.Windows.Forms.OpenFileDialog dialog = openFileDialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Read the Module file
                    ZenneTraMonitoringModule mod = this.projectService.OpenMonitoringModuleFromFile(dialog.FileName);
                    if (mod == null)
                    {
                        return;
                    }

                    // Generate new IDs of the module and it's entries to be displayed in the project tree.
                    mod.ChangeAllIDs();

                    this.projectService.CurrentSystem.AddMonitoringModule(mod);
                    mod.DataEntriesToODCheck(this.projectService.CurrentSystem.SystemDevice.DeviceDictionary);
                    this.projectService.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether importing monitoring module is permited
        /// </summary>
        public bool CanIportMonitoringModule
        {
            get
            {
                return this.projectService?.CurrentSystem != null;
            }
        }

        /// <summary>
        /// Gets a collection of view models representing monitoring modules of the current system
        /// </summary>
        public ObservableCollection<ActualModulesViewModel> Modules
        {
            get
            {
                this.currentModulesViewModels.ToList().ForEach(x => x.Detach());
                this.currentModulesViewModels.Clear();
                ZenneTraSystem system = this.projectService.CurrentSystem;

                if (system == null)
                {
                    return this.currentModulesViewModels;
                }

                // Add the modules
                system.MonitoringModules.ToList().ForEach(x => this.currentModulesViewModels.Add(new ActualModulesViewModel(x)));

                // Select the first module if any exist
                if (this.currentModulesViewModels.Count > 0)
                {
                    bool sel = false;
                    this.currentModulesViewModels.ToList().ForEach(x => { sel = sel || x.IsSelected; });
                    if (!sel)
                    {
                        this.currentModulesViewModels[0].IsSelected = true;
                    }
                }

                return this.currentModulesViewModels;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this page has errors
        /// </summary>
        public override bool HasErrors => this.currentSystem?.MonitoringModules.Any(x => x.HasErrors) ?? false;

        /// <summary>
        /// Gets a value indicating whether this page has warnings
        /// </summary>
        public override bool HasWarnings => this.currentSystem?.MonitoringModules.Any(x => x.HasWarnings) ?? false;

        /// <summary>
        /// Executes on the system change
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.projectService.CurrentSystem))
            {
                if (this.currentSystem != null)
                {
                    this.currentSystem.PropertyChanged -= this.OnCurrentSystemPropertyChange;
                }

                this.currentSystem = this.projectService.CurrentSystem;

                if (this.currentSystem != null)
                {
                    this.projectService.CurrentSystem.PropertyChanged += this.OnCurrentSystemPropertyChange;
                }

                // Update the list of views
                this.RaisePropertyChanged(nameof(this.Modules));
            }

            this.RaisePropertyChanged(nameof(this.CanAddMonitoringModule));
            this.RaisePropertyChanged(nameof(this.CanIportMonitoringModule));
        }

        /// <summary>
        /// Executes on the current system property change
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void OnCurrentSystemPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // If the number of modules changes, the list of views has to be regenerated
            if (e.PropertyName == nameof(this.currentSystem.MonitoringModules))
            {
                this.RaisePropertyChanged(nameof(this.Modules));
            }
            else if (e.PropertyName == nameof(this.HasErrors))
            {
                this.RaisePropertyChanged(nameof(this.HasErrors));
                this.RaisePropertyChanged(nameof(this.ErrorToolTipMessage));
            }
            else if (e.PropertyName == nameof(this.HasWarnings))
            {
                this.RaisePropertyChanged(nameof(this.HasWarnings));
                this.RaisePropertyChanged(nameof(this.WarningToolTipMessage));
            }
        }

        /// <summary>
        /// Delegate for awaiting refresh message
        /// For the purpose of refreshing the error/warning info
        /// </summary>
        /// <param name="notificationMessage">Notification message</param>
        private void RefreshMonitoringPanelMessage(NotificationMessage notificationMessage)
        {
            if (notificationMessage.Notification == nameof(this.RefreshMonitoringPanelMessage))
            {
                // Update the list of views
                this.RaisePropertyChanged(nameof(this.Modules));
            }
        }

        /// <summary>
        /// Gets warnings tied with failed configuration loading process.
        /// </summary>
        /// <returns>A collection of warnings</returns>
        protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings()
        {
            if (this.currentSystem != null)
            {
                HashSet<ZenneTraWarningType> warnings = new HashSet<ZenneTraWarningType>();
                foreach (var module in this.currentSystem.MonitoringModules)
                {
                    warnings.UnionWith(module.CollectTreeWarnings());
                }

                return warnings.ToList();
            }
            else
            {
                return new List<ZenneTraWarningType>();
            }
        }

        /// <summary>
        /// Gets errors tied with failed configuration loading process
        /// </summary>
        /// <returns>A collection of errors</returns>
        protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors()
        {
            if (this.currentSystem != null)
            {
                HashSet<ZenneTraErrorType> errors = new HashSet<ZenneTraErrorType>();
                foreach (var module in this.currentSystem.MonitoringModules)
                {
                    errors.UnionWith(module.CollectTreeErrors());
                }

                return errors.ToList();
            }
            else
            {
                return new List<ZenneTraErrorType>();
            }
        }
    }
}
