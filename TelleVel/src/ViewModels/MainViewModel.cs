using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Messaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.pnds.core;
using lanbenia.pnds.model.files;
using lanbenia.pnds.view.style.Themes;
using lanbenia.wpfbase.messages;
using lanbenia.wpfbase.messages.responces;
using TelleVel.Data;
using TelleVel.Enums;
using TelleVel.Properties;
using TelleVel.services;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.BusSettings;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Settings.Theme;
using TelleVel.ViewModels.StartUpAssistant;
using TelleVel.ViewModels.Tabs;
using TelleVel.Views.Admin;
using TelleVel.Views.Monitoring;
using TelleVel.Views.NanoJ;
using TelleVel.Views.Oscilloscope;
using TelleVel.Views.StartUpAssistant;
using LanbeniaCodeEditor.ViewModel;
using ProjectService = TelleVel.services.ProjectService;

namespace TelleVel.ViewModels
{
    /// <summary>
    /// The main window's view model: the menu's jobs (new, open, save, save as and close project; the
    /// start-up assistant; themes and the theme editor; the monitoring, oscilloscope and NanoJ
    /// windows; user level; restart device; emergency stop), the tab states the other view models
    /// send with MvvmLight string tokens, and the project messages of the start-up assistant (open a
    /// project file, create a project from a template). Loading a project file is the project
    /// loader's (<see cref="LoadProjectMessage"/>); once the project service holds a project the
    /// start-up assistant closes.
    /// </summary>
    public class MainViewModel : ViewModelBase, IRecipient<OpenProjectMessage>, IRecipient<CreateFromTemplateMessage>
    {
        /// <summary>The tokens whose bool values show and select the tabs.</summary>
        private static readonly string[] TabFlagTokens =
        {
            "TabConfigurationIsSelected", "TabControlsIsSelected", "TabControlsVisible",
            "TabAttributesIsVisible", "TabBusSettingsIsVisible", "TabSystemSettingsIsVisible",
            "TabMonitoringIsVisible", "TabMonitoringIsSelected", "TabOdMonitorIsVisible", "TabOdMonitorIsSelected",
            "TabNanoJIsVisible", "TabNanoJIsSelected", "TabOscilloscopeIsVisible", "TabOscilloscopeIsSelected",
            "TabHelpIsVisible", "TabHelpIsSelected"
        };

        /// <summary>The tokens whose string values name the tabs.</summary>
        private static readonly string[] TabNameTokens = { "TabName", "TabAttributeName", "TabBusSettingsName", "TabSystemSettingsName" };

        private readonly IProjectService projectService;
        private readonly ICommService commService;
        private readonly IModelessDialogService modelessDialogService;
        private readonly IDialogMessage dialogMessage;
        private readonly ViewModelLocator locator = new ViewModelLocator();
        private object attributesContent;

        public MainViewModel(IProjectService projectService, ICommService commService, IUserLevelService userLevelService,
                             IModelessDialogService modelessDialogService, IDialogMessage dialogMessage, ProjectService projectLoader)
        {
            this.projectService = projectService;
            this.commService = commService;
            this.modelessDialogService = modelessDialogService;
            this.dialogMessage = dialogMessage;
            UserLevelService = userLevelService;
            ProjectLoader = projectLoader;

            Tabs["TabConfigurationIsSelected"] = true;
            Tabs["TabControlsIsSelected"] = true;
            Tabs["TabControlsVisible"] = true;
            // The actions capture the token, so the messenger keeps them alive (it holds actions weakly).
            foreach (string token in TabFlagTokens)
            {
                MessengerInstance.Register<bool>(this, token, value => Tabs[token] = value, true);
            }

            foreach (string token in TabNameTokens)
            {
                Tabs[token] = string.Empty;
                MessengerInstance.Register<string>(this, token, value => Tabs[token] = value, true);
            }

            // The attribute tab's name is the name of the locator property of its view model.
            MessengerInstance.Register<string>(this, "TabAttributeName",
                value => AttributesContent = typeof(ViewModelLocator).GetProperty(value ?? string.Empty)?.GetValue(locator));

            // While the application is busy (a bus scan) the project tree cannot be edited.
            MessengerInstance.Register<bool>(this, "ApplicationBusy",
                busy => MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<bool>(!busy, "SetProjectTreeEditability")));

            WeakReferenceMessenger.Default.Register<OpenProjectMessage>(this);
            WeakReferenceMessenger.Default.Register<CreateFromTemplateMessage>(this);
            this.projectService.PropertyChanged += OnProjectServicePropertyChanged;

            // The theme menu follows the themes the editor creates, saves or deletes.
            locator.ThemeEditorViewModelInstance.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ThemeEditorViewModel.Themes)) RaisePropertyChanged(nameof(ThemeNames));
            };

            modelessDialogService.Register<StartUpAssistantViewModel, StartUpAssistantWindow>();
            modelessDialogService.Register<ThemeEditorViewModel, ThemeEditorWindow>();
            modelessDialogService.Register<ActualValuesViewModel, MonitoringWindow>();
            // The oscilloscope window has a service of its own: on the shared one OscilloscopeViewModel opens its properties dialog.
            var oscilloscopeWindowService = new ModelessDialogService();
            oscilloscopeWindowService.Register<OscilloscopeViewModel, OscilloscopeWindow>();
            modelessDialogService.Register<CodeEditorViewModel, NanoJWindow>();

            NewProjectCommand = new RelayCommand(() => this.projectService.NewProject());
            OpenProjectCommand = new RelayCommand(() => WeakReferenceMessenger.Default.Send(new OpenProjectMessage()));
            SaveProjectCommand = new RelayCommand(SaveProject, () => this.projectService.HasProject);
            SaveProjectAsCommand = new RelayCommand(SaveProjectAs, () => this.projectService.HasProject);
            CloseProjectCommand = new RelayCommand(() => this.projectService.CloseProject(), () => this.projectService.HasProject);
            StartUpAssistantCommand = new RelayCommand(() => this.modelessDialogService.Show(locator.StartUpAssistantViewModelInstance, true, false, true));
            ThemeEditorCommand = new RelayCommand(() => this.modelessDialogService.Show(locator.ThemeEditorViewModelInstance, true, false, true));
            MonitoringWindowCommand = new RelayCommand(() => this.modelessDialogService.Show(locator.ActualValuesViewModelInstance, true, false, true));
            OscilloscopeWindowCommand = new RelayCommand(() => oscilloscopeWindowService.Show(locator.OscilloscopeViewModelInstance, true, false, true));
            NanoJWindowCommand = new RelayCommand(() => this.modelessDialogService.Show(locator.CodeEditorViewModel, true, false, true));
            SetUserRoleCommand = new RelayCommand<UserRoles>(role => UserLevelService.SetUserRole(role));
            RestartDeviceCommand = new RelayCommand(RestartController, () => this.projectService.CurrentSystem?.SystemDevice?.IsConnectedAny == true);
            EmergencyStopCommand = new RelayCommand(EmergencyStop);
        }

        /// <summary>The tab states by token: bools for visible and selected, strings for the names.</summary>
        public TabStates Tabs { get; } = new TabStates();

        /// <summary>The attribute view model of the selected tree node's kind.</summary>
        public object AttributesContent
        {
            get => attributesContent;
            private set => Set(ref attributesContent, value);
        }

        /// <summary>The system settings tab's view model, made once a system is current (its constructor reads that system).</summary>
        public SystemSettingsViewModel SystemSettingsContent => projectService.CurrentSystem != null ? locator.SystemSettingsViewModel : null;

        public IUserLevelService UserLevelService { get; }

        /// <summary>Loads the project files that <see cref="LoadProjectMessage"/> names.</summary>
        public ProjectService ProjectLoader { get; }

        /// <summary>The names of the saved themes, for the theme menu.</summary>
        public List<string> ThemeNames => Theme.LoadThemes().Select(t => t.Name).ToList();

        public RelayCommand NewProjectCommand { get; }

        public RelayCommand OpenProjectCommand { get; }

        public RelayCommand SaveProjectCommand { get; }

        public RelayCommand SaveProjectAsCommand { get; }

        public RelayCommand CloseProjectCommand { get; }

        public RelayCommand StartUpAssistantCommand { get; }

        public RelayCommand ThemeEditorCommand { get; }

        public RelayCommand MonitoringWindowCommand { get; }

        public RelayCommand OscilloscopeWindowCommand { get; }

        public RelayCommand NanoJWindowCommand { get; }

        public RelayCommand<UserRoles> SetUserRoleCommand { get; }

        public RelayCommand RestartDeviceCommand { get; }

        public RelayCommand EmergencyStopCommand { get; }

        /// <summary>
        /// Lets the user choose a project file and loads it.
        /// </summary>
        public void Receive(OpenProjectMessage message)
        {
            OpenFileDialogMessageResponse response = WeakReferenceMessenger.Default.Send(
                new OpenFileDialogMessage(AppConfig.Paths.ProjectFolder, Resources.OpenFileDialog_LanbeniaProjects_Filter, false));
            if (response.DialogResult == DialogResult.OK)
            {
                WeakReferenceMessenger.Default.Send(new LoadProjectMessage(new NprjFile
                {
                    FilePath = response.FileName,
                    ProjectName = Path.GetFileNameWithoutExtension(response.FileName)
                }));
            }
        }

        /// <summary>
        /// Copies the template to a project file named after the new project in the project folder,
        /// loads it and gives the project the new name.
        /// </summary>
        public void Receive(CreateFromTemplateMessage message)
        {
            string fileName = string.Format(Resources.ProjectFile_Format, message.File.ProjectName);
            fileName = Path.GetInvalidFileNameChars().Aggregate(fileName, (current, badChar) => current.Replace(badChar, '-'));
            string filePath = Path.Combine(AppConfig.Paths.ProjectFolder, fileName);
            if (File.Exists(filePath) && !dialogMessage.ShowQuestion(filePath, Resources.msgAreYouSure))
            {
                return;
            }

            File.Copy(message.TemplatePath, filePath, true);
            message.File.FilePath = filePath;
            WeakReferenceMessenger.Default.Send(new LoadProjectMessage(message.File));

            if (projectService.HasProject && projectService.ProjectFileName == filePath)
            {
                projectService.Project.Name = message.File.ProjectName;
                projectService.SaveProject();
            }
        }

        private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IProjectService.CurrentSystem))
            {
                RaisePropertyChanged(nameof(SystemSettingsContent));
            }

            if (e.PropertyName == nameof(IProjectService.Project))
            {
                if (projectService.HasProject)
                {
                    modelessDialogService.CloseModelessDialogs(locator.StartUpAssistantViewModelInstance, null);
                }

                SaveProjectCommand.RaiseCanExecuteChanged();
                SaveProjectAsCommand.RaiseCanExecuteChanged();
                CloseProjectCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A project that has no file yet is saved under a name the user chooses.
        /// </summary>
        private void SaveProject()
        {
            if (projectService.IsNewProject || string.IsNullOrEmpty(projectService.ProjectFileName))
            {
                SaveProjectAs();
            }
            else
            {
                projectService.SaveProject();
            }
        }

        private void SaveProjectAs()
        {
            string fileName = projectService.GetSaveFileName(AppConfig.Paths.ProjectFolder, Resources.OpenFileDialog_LanbeniaProjects_Filter,
                Path.GetExtension(string.Format(Resources.ProjectFile_Format, string.Empty)), projectService.ProjectNameAsFileName);
            if (!string.IsNullOrEmpty(fileName))
            {
                projectService.SaveToFile(fileName);
            }
        }

        /// <summary>
        /// Restarts the device of the current system and waits for it to come back, off the UI thread.
        /// </summary>
        private async void RestartController()
        {
            ISystemDevice systemDevice = projectService.CurrentSystem.SystemDevice;
            try
            {
                if (await Task.Run(() => new SystemService().RestartDevice(systemDevice, commService)))
                {
                    dialogMessage.ShowInfo(Resources.MainViewModel_RestartController_Restart_finished_, string.Empty);
                }
                else
                {
                    dialogMessage.ShowError(Resources.MainViewModel_RestartController_Unable_to_restart_device, string.Empty);
                }
            }
            catch (Exception ex)
            {
                dialogMessage.ShowError(ex.Message, Resources.MainViewModel_RestartController_Unable_to_restart_device);
            }
        }

        /// <summary>
        /// Stops the running device functions of the project and every device on the bus.
        /// </summary>
        private void EmergencyStop()
        {
            projectService.Project?.EmergencyStopActivated();
            commService.EmergencyStopActivated();
        }

        /// <summary>
        /// Values by token, bound in XAML as Tabs[token]; a change raises the indexer's notification.
        /// </summary>
        public class TabStates : INotifyPropertyChanged
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public event PropertyChangedEventHandler PropertyChanged;

            public object this[string token]
            {
                get => values.TryGetValue(token, out object value) ? value : false;
                set
                {
                    values[token] = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(System.Windows.Data.Binding.IndexerName));
                }
            }
        }
    }
}
