using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using TelleVel.ViewModels.BusSettings;
using LanbeniaCodeEditor.ViewModel;
using TelleVel.Data;
using TelleVel.DataManagement.Managers;
using TelleVel.Properties;
using TelleVel.ViewModels.Conflicts;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Settings.Theme;
using TelleVel.ViewModels.Tabs;
using TelleVel.ViewModels.Widgets;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.service.help;
using lanbenia.pnds.service.files;
using System;
using TelleVel.ViewModels.StartUpAssistant;
using TelleVel.Common;




namespace TelleVel.ViewModels
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {

        /// <summary>
        /// random number generator
        /// </summary>
        private static readonly Random rnd;

        /// <summary>
        ///属性GlobalRandGenerator_4的获取器
        /// </summary>
        public int GlobalRandGenerator_4 { get => rnd.Next(1000, 9999); }

        /// <summary>
        /// class constructor
        /// </summary>
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(
                () => SimpleIoc.Default
            );


            // ViewModelLocator
            rnd = new Random();

            // Services
            SimpleIoc.Default.Register<IDialogMessage, DialogMessage>();
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<IModelessDialogService, ModelessDialogService>();
            SimpleIoc.Default.Register<IProjectService, ProjectService>();
            SimpleIoc.Default.Register<IHelpService, HelpService>();
            SimpleIoc.Default.Register<ICommService, CommService>();
            SimpleIoc.Default.Register<IZenneTraService, ZenneTraService>();
            SimpleIoc.Default.Register<INanolibTranslationService, NanolibTranslationService>();
            SimpleIoc.Default.Register<IUserLevelService, UserLevelService>();
            SimpleIoc.Default.Register<IPdoMappingService, PdoMappingService>();
            SimpleIoc.Default.Register<ISafeValuesService, SafeValuesService>();
            // The project loader asks for the project service by its class.
            SimpleIoc.Default.Register(() => (ProjectService)SimpleIoc.Default.GetInstance<IProjectService>());
            SimpleIoc.Default.Register<services.ProjectService>();
            SimpleIoc.Default.Register<RecentProjectsManagementService>();
            SimpleIoc.Default.Register<TemplateManagementService>();

            // ViewModels

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<ProjectTreeViewModel>();
            SimpleIoc.Default.Register<PropertiesHolderViewModel>();
            SimpleIoc.Default.Register<ProjectAttributesViewModel>();
            SimpleIoc.Default.Register<SystemAttributesViewModel>();
            SimpleIoc.Default.Register<ModuleGroupAttributesViewModel>();
            SimpleIoc.Default.Register<ModuleAttributesViewModel>();
            SimpleIoc.Default.Register<ParametersWizardViewModel>();
            SimpleIoc.Default.Register<ActualValuesWizardViewModel>();
            SimpleIoc.Default.Register<ProjectBusSettingsViewModel>();
            SimpleIoc.Default.Register<SystemSettingsViewModel>();
            SimpleIoc.Default.Register<ObjectDictionaryTreeViewModel>();
            SimpleIoc.Default.Register<OscilloscopeViewModel>();
            SimpleIoc.Default.Register<OscilloscopesViewModel>();
            SimpleIoc.Default.Register<ActualValuesViewModel>();
            SimpleIoc.Default.Register<VersionViewModel>();
            SimpleIoc.Default.Register<HelpViewModel>();
            SimpleIoc.Default.Register<InformationViewModel>();
            SimpleIoc.Default.Register<OdMonitorViewModel>();
            SimpleIoc.Default.Register<ScriptViewModel>();
            SimpleIoc.Default.Register<DatabaseManager>();
            SimpleIoc.Default.Register<UIControlService>();
            SimpleIoc.Default.Register<ConflictsViewModel>();
            SimpleIoc.Default.Register<CanOpenConsoleViewModel>();
            SimpleIoc.Default.Register<CodeEditorViewModel>();
            SimpleIoc.Default.Register<MessageConsoleViewModel>();
            SimpleIoc.Default.Register<NanoJ.NanoJBuilder>();
            SimpleIoc.Default.Register<DeviceSystemInfoViewModel>();
            SimpleIoc.Default.Register<StartUpAssistantViewModel>();
            SimpleIoc.Default.Register<CreateFromTemplateViewModel>();
            SimpleIoc.Default.Register<RecentFilesViewModel>();
            SimpleIoc.Default.Register<ThemeEditorViewModel>();
        }

        /// <summary>
        /// property for easy access to static comm service
        /// </summary>
        public ICommService GlobalCommService { get => ServiceLocator.Current.GetInstance<ICommService>(); }

        /// <summary>
        /// property for easy access to static project service
        /// </summary>
        public IProjectService GlobalProjectService { get => ServiceLocator.Current.GetInstance<IProjectService>(); }

        /// <summary>
        /// Gets the ZenneTraService.<see cref="IZenneTraService"/> instance.
        /// </summary>
        public IZenneTraService ZenneTraService { get => ServiceLocator.Current.GetInstance<IZenneTraService>(); }

        /// <summary>
        /// property for easy access to global static DialogMessage
        /// </summary>
        public IDialogMessage GlobalDialogMessage { get => ServiceLocator.Current.GetInstance<IDialogMessage>(); }

        /// <summary>
        /// Gets the user level service.
        /// </summary>
        /// <value>
        /// The user level service.
        /// </value>
        public IUserLevelService GlobalUserLevelService { get => ServiceLocator.Current.GetInstance<IUserLevelService>(); }

        /// <summary>
        /// property for easy access to global static DialogService
        /// </summary>
        public IDialogService GlobalDialogService { get => ServiceLocator.Current.GetInstance<IDialogService>(); }

        /// <summary>
        /// property for easy access to global static ModelessDialogService
        /// </summary>
        public IModelessDialogService ModelessDialogService { get => ServiceLocator.Current.GetInstance<IModelessDialogService>(); }

        /// <summary>
        /// Gets the PDO mapping service.
        /// </summary>
        public IPdoMappingService PdoMappingService { get => ServiceLocator.Current.GetInstance<IPdoMappingService>(); }


        /// <summary>
        /// Gets the safe values service.
        /// </summary>
        public ISafeValuesService SafeValuesService { get => ServiceLocator.Current.GetInstance<ISafeValuesService>(); }

        /// <summary>
        /// property for SimpleIoc access to ViewModel that handles widgets visibility.
        /// </summary>
        public PropertiesHolderViewModel WidgetsHolder { get => ServiceLocator.Current.GetInstance<PropertiesHolderViewModel>(); }

        /// <summary>
        /// Gets the attribute properties view model
        /// </summary>
        public ProjectAttributesViewModel ProjectAttributes { get => ServiceLocator.Current.GetInstance<ProjectAttributesViewModel>(); }

        /// <summary>
        /// Gets the system attribute properties viewmodel
        /// </summary>
        public SystemAttributesViewModel SystemAttributes { get => ServiceLocator.Current.GetInstance<SystemAttributesViewModel>(); }

        /// <summary>
        /// Gets the module group attribute properties viewmodel
        /// </summary>
        public ModuleGroupAttributesViewModel ModuleGroupAttributes { get => ServiceLocator.Current.GetInstance<ModuleGroupAttributesViewModel>(); }

        /// <summary>
        /// Gets the module attribute properties view model
        /// </summary>
        public ModuleAttributesViewModel ModuleAttributes { get => ServiceLocator.Current.GetInstance<ModuleAttributesViewModel>(); }


        /// <summary>
        /// property for easy access to project tree VM
        /// </summary>
        public ProjectTreeViewModel ProjectTreeInstance { get => ServiceLocator.Current.GetInstance<ProjectTreeViewModel>(); }

        /// <summary>
        /// property for easy access to MainViewModel
        /// </summary>
        public MainViewModel Main { get => ServiceLocator.Current.GetInstance<MainViewModel>(); }



        /// <summary>
        /// property for easy access to ProjectBusSettings
        /// </summary>
        public ProjectBusSettingsViewModel ProjectBusSettingsViewModel { get => ServiceLocator.Current.GetInstance<ProjectBusSettingsViewModel>(); }


        /// <summary>
        /// property for easy access to system settings viewModel
        /// </summary>
        public SystemSettingsViewModel SystemSettingsViewModel { get => ServiceLocator.Current.GetInstance<SystemSettingsViewModel>(); }

        /// <summary>
        /// property for easy access to parameters wizard viewModel
        /// </summary>
        public ParametersWizardViewModel ParametersWizardViewModel { get => ServiceLocator.Current.GetInstance<ParametersWizardViewModel>(); }

        /// <summary>
        /// property for easy access to actual values wizzard viewModel
        /// </summary>
        public ActualValuesWizardViewModel ActualValuesWizardViewModel { get => ServiceLocator.Current.GetInstance<ActualValuesWizardViewModel>(); }

        /// <summary>
        /// property for easy access to ObjectDictionaryTreeViewModel
        /// </summary>
        public ObjectDictionaryTreeViewModel ObjectDictionaryListView { get => ServiceLocator.Current.GetInstance<ObjectDictionaryTreeViewModel>(); }

        /// <summary>
        /// property for easy access to ActualValues VM
        /// </summary>
        public ActualValuesViewModel ActualValuesInstance { get => ServiceLocator.Current.GetInstance<ActualValuesViewModel>(); }

        /// <summary>
        /// property for easy access to ActualValues VM
        /// </summary>
        public ActualValuesViewModel ActualValuesViewModelInstance { get => ServiceLocator.Current.GetInstance<ActualValuesViewModel>(); }
        /// <summary>
        /// property for easy access to OscilloscopeViewModel
        /// </summary>
        public OscilloscopeViewModel OscilloscopeViewModelInstance => ServiceLocator.Current.GetInstance<OscilloscopeViewModel>();

        /// <summary>
        /// property for easy access to OscilloscopesViewModel
        /// </summary>
        public OscilloscopesViewModel OscilloscopesViewModelInstance => ServiceLocator.Current.GetInstance<OscilloscopesViewModel>();

        /// <summary>
        /// property for easy access to StartUpAssitantViewModel
        /// </summary>
        public StartUpAssistantViewModel StartUpAssistantViewModelInstance => ServiceLocator.Current.GetInstance<StartUpAssistantViewModel>();

        /// <summary>
        /// property for easy access to CreateFromTemplateViewModel
        /// </summary>
        public CreateFromTemplateViewModel CreateFromTemplateViewModelInstance => ServiceLocator.Current.GetInstance<CreateFromTemplateViewModel>();

        /// <summary>
        /// property for easy access to RecentFilesViewModel
        /// </summary>
        public RecentFilesViewModel RecentFilesViewModelInstance => ServiceLocator.Current.GetInstance<RecentFilesViewModel>();

        /// <summary>
        /// Property for easy access to ThemeEditorViewModel.
        /// </summary>
        /// <value>
        /// Represents the ThemeEditorViewModel instance.
        /// </value>
        public ThemeEditorViewModel ThemeEditorViewModelInstance => ServiceLocator.Current.GetInstance<ThemeEditorViewModel>();



        /// <summary>
        /// property for easy access to version VM
        /// </summary>
        public VersionViewModel VersionViewModel { get => ServiceLocator.Current.GetInstance<VersionViewModel>(); }

        /// <summary>
        /// property for easy access to help VM
        /// </summary>
        public HelpViewModel HelpViewModel { get => ServiceLocator.Current.GetInstance<HelpViewModel>(); }

        /// <summary>
        /// property for easy access to Information VM
        /// </summary>
        public InformationViewModel InformationInstance { get => ServiceLocator.Current.GetInstance<InformationViewModel>(); }

        /// <summary>
        /// property for easy access to process OD monitor VM
        /// </summary>
        public OdMonitorViewModel OdMonitorViewModel { get => ServiceLocator.Current.GetInstance<OdMonitorViewModel>(); }

        /// <summary>
        /// property for easy access to Script VM
        /// </summary>
        public ScriptViewModel ScriptInstance { get => ServiceLocator.Current.GetInstance<ScriptViewModel>(); }


        /// <summary>
        /// property for easy access to UIControlService
        /// </summary>
        public UIControlService UIControlService { get => ServiceLocator.Current.GetInstance<UIControlService>(); }

        /// <summary>
        /// property for easy access to ConflictsViewModel
        /// </summary>
        public ConflictsViewModel ConflictsViewModel { get => ServiceLocator.Current.GetInstance<ConflictsViewModel>(); }

        /// <summary>
        /// property for easy access to CanOpenConsoleEditor VM
        /// </summary>
        public CanOpenConsoleViewModel CanOpenConsoleViewModel { get => ServiceLocator.Current.GetInstance<CanOpenConsoleViewModel>(); }

        
        /// <summary>
        /// property for easy access to CodeEditor VM
        /// </summary>
        public CodeEditorViewModel CodeEditorViewModel { get => ServiceLocator.Current.GetInstance<CodeEditorViewModel>(); }

        /// <summary>
        /// property for easy access to UCNanoJViewModel VM
        /// </summary>
        public UCNanoJViewModel UCNanoJViewModel { get => ServiceLocator.Current.GetInstance<UCNanoJViewModel>(); }


        /// <summary>
        /// property for easy access to CodeEditorViewModel (for the UserControl UCNanoJ)
        /// </summary>
        public CodeEditorViewModel UCNanoJViewModelInstance { get => ServiceLocator.Current.GetInstance<CodeEditorViewModel>(); }
        /// <summary>
        /// property for easy access to NanoJBuilder
        /// </summary>
        public NanoJ.NanoJBuilder NanoJBuilder { get => ServiceLocator.Current.GetInstance<NanoJ.NanoJBuilder>(); }

        /// <summary>
        /// property for easy access to Utility message console
        /// </summary>
        public MessageConsoleViewModel MessageConsoleViewModel { get => ServiceLocator.Current.GetInstance<MessageConsoleViewModel>(); }

        /// <summary>
        /// property for easy access to Device system info
        /// </summary>
        public DeviceSystemInfoViewModel DeviceSystemInfoViewModel { get => ServiceLocator.Current.GetInstance<DeviceSystemInfoViewModel>(); }

        /// <summary>
        /// Gets the oscilloscope service.
        /// </summary>
        /// <value>
        /// The oscilloscope service.
        /// </value>
        public IOscilloscopeService OscilloscopeService { get => GlobalProjectService; }


        /// <summary>
        /// Version of the aplication
        /// </summary>
        /// <value>
        /// The aplication version.
        /// </value>
        public string AplicationVersion
        {
            get

            {
                var apliccationFilevrsion = PortableSettingsProvider.GetProcessFileVersion();
                string version = apliccationFilevrsion.FileVersion;
                string productName = apliccationFilevrsion.ProductName;
                return string.Format(Properties.Resources.ViewModelLocator_AplicationVersion__0__Version___1_, productName, version);
            }
        }
    }
}
