/*
 * The panel of a NanoJ module entry: the program's name, and the commands to edit it in the code
 * editor, build it, upload it to the device and run it, with the variables the program declares
 * shown as controls. A build stores the sources in the project, then keeps the image and the
 * variables in the entry's Binary and Application configuration entries; running writes the
 * variables' values to their objects first. The project name, the build button and "remove all
 * settings" are enabled by the NanoJ editability context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using LanbeniaCodeEditor.Models;
using LanbeniaCodeEditor.ViewModel;
using lanbenia.techbase.general;
using Newtonsoft.Json;
using Nlc;
using Serilog;
using TelleVel.Enums;
using TelleVel.Models.NanoJ;
using TelleVel.NanoJ;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using TelleVel.ViewModels.Widgets.NanoJControls;

namespace TelleVel.ViewModels.Widgets
{
    /// <summary>
    /// One code editor view model, taken from the locator, is shared by all NanoJ panels. Edit,
    /// build and remove therefore compare its project with this entry's before acting on it.
    /// </summary>
    public class UCNanoJViewModel : UCBaseViewModel
    {
        private readonly NanoJEditabilityContext editabilityContext;
        private readonly CodeEditorViewModel codeEditor;
        /// <summary>
        /// The variables model. ShowVariables builds the controls from it and StoreVariables
        /// serializes it into the Application configuration entry, so both use the same objects.
        /// </summary>
        private List<NanoJVariableArray> variables = new List<NanoJVariableArray>();
        private int progress;
        private string message = string.Empty;

        public UCNanoJViewModel(NanoJModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            // Unlike the moving-test panel, this context is given only the user level service.
            editabilityContext = new NanoJEditabilityContext(UserLevelService);
            editabilityContext.SetEditabilityStrategy(new StandardNanoJEditabilityStrategy());
            codeEditor = viewModelLocator.CodeEditorViewModel;
            // The controls are filled from the stored configuration when the panel is made, before
            // any build.
            LoadVariables();
        }

        public override void Detach()
        {
            // The variables are saved before the panel goes, so values set since the last build or
            // run stay in the project.
            StoreVariables();
            base.Detach();
        }

        public NanoJModuleEntry NanoJModuleEntry => ModuleEntry as NanoJModuleEntry;

        public string ProjectName
        {
            get => NanoJModuleEntry.ProjectName;
            set
            {
                // The entry's name and the project model's name are kept equal, and both the model
                // and the project are marked changed.
                NanoJModuleEntry.ProjectName = value;
                NanoJModuleEntry.ProjectModel.Name = value;
                NanoJModuleEntry.ProjectModel.IsModified = true;
                ProjectService.HasChanged = true;
                RaisePropertyChanged(nameof(ProjectName));
            }
        }

        /// <summary>
        /// Refreshed only where this class raises it, after a build or a removal changes the
        /// status.
        /// </summary>
        public string Status => NanoJModuleEntry.NanoJProjectStatus.GetDescription();

        public bool IsProjectNameEnabled => editabilityContext.CheckIsProjectNameEnabled();
        public bool IsBuildButtonVisible => editabilityContext.CheckIsBuildButtonVisible();
        public bool IsRemoveAllSettingsEnabled => editabilityContext.CheckRemoveAllSettingsContextMenuEditability();

        /// <summary>Upload and run need the device connected and the system idle.</summary>
        public bool IsDeviceCommandsEnabled => ModuleEntry.GetSystemDeviceConnectionState() == DeviceConnectionStateInfo.DeviceConnectedToFirmware
            && ModuleEntry.GetZenneTraSystem()?.State == SystemState.Idle;

        public ObservableCollection<UCNanoJGroupsControlsViewModel> Variables { get; } = new ObservableCollection<UCNanoJGroupsControlsViewModel>();

        /// <summary>The progress of the upload in percent.</summary>
        public int Progress
        {
            get => progress;
            // Set raises PropertyChanged only when the value differs from the stored one.
            set => Set(ref progress, value);
        }

        public string Message
        {
            get => message;
            set => Set(ref message, value);
        }

        /// <summary>
        /// A new command object is made on each read.
        /// </summary>
        public RelayCommand EditCommand => new RelayCommand(OnEdit);
        public RelayCommand BuildCommand => new RelayCommand(OnBuild);
        public RelayCommand UploadCommand => new RelayCommand(async () => await Upload());
        public RelayCommand RunCommand => new RelayCommand(async () => await Run());
        public RelayCommand RemoveAllSettingsCommand => new RelayCommand(OnRemoveAllSettings);

        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // IsDeviceCommandsEnabled depends on the connection and the system state, so it is
            // raised here along with the editability flags. Upload and Run do not check it
            // themselves.
            RaisePropertyChanged(nameof(IsProjectNameEnabled));
            RaisePropertyChanged(nameof(IsBuildButtonVisible));
            RaisePropertyChanged(nameof(IsRemoveAllSettingsEnabled));
            RaisePropertyChanged(nameof(IsDeviceCommandsEnabled));
            base.SetEnableDisableControlsState(sender, e);
        }

        /// <summary>Opens the program in the code editor and shows the NanoJ tab.</summary>
        private void OnEdit()
        {
            // The entry is made current before the editor gets its project and the tab messages
            // are sent.
            ProjectService.CurrentNanoJModuleEntry = NanoJModuleEntry;
            codeEditor.Project = NanoJModuleEntry.ProjectModel;
            MessengerInstance.Send(true, "TabNanoJIsVisible");
            MessengerInstance.Send(true, "TabNanoJIsSelected");
        }

        private void OnBuild()
        {
            ProjectModel project = NanoJModuleEntry.ProjectModel;
            // The editor's text is refreshed into the project files only when the editor shows
            // this project. Otherwise the project's files are used as they are.
            if (codeEditor.Project == project)
            {
                codeEditor.ProjectFilesRefreeshTextContent();
            }
            codeEditor.CommandsExecutor.StoreProject(project);
            // The sources are stored before the build, so they are kept even when the build fails.
            NanoJModuleEntry.StoreSourceCode();
            NanoJBuildResult result = viewModelLocator.NanoJBuilder.Build(project);
            // The project is marked changed whatever the build result.
            ProjectService.HasChanged = true;
            // A failed build keeps the previous image and variables but marks the entry not
            // validated.
            if (result.Binary == null)
            {
                NanoJModuleEntry.IsValidated = false;
                Message = "The build failed; the message console lists the errors.";
                return;
            }
            NanoJModuleEntry.BinaryDataEntry.Value = result.Binary;
            variables = result.Variables;
            // The build's variables replace the old ones, so values set in the old controls are
            // not carried over. The configuration is stored as UTF-8 JSON, the form LoadVariables
            // reads.
            NanoJModuleEntry.ConfigurationsDataEntry.Value = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(variables));
            ShowVariables();
            NanoJModuleEntry.IsValidated = true;
            // Only a new project moves to development; any other status is kept.
            if (NanoJModuleEntry.NanoJProjectStatus == NanoJProjectStatusEnum.New)
            {
                NanoJModuleEntry.NanoJProjectStatus = NanoJProjectStatusEnum.Development;
                RaisePropertyChanged(nameof(Status));
            }
            Message = $"Built: {result.Binary.Length} bytes.";
        }

        private async Task Upload()
        {
            // A missing or empty image stops here, before the system state is changed.
            byte[] binary = NanoJModuleEntry.BinaryDataEntry?.Value;
            if (binary == null || binary.Length == 0)
            {
                DialogMessage.ShowMessage("Build the program before uploading it.", "NanoJ");
                return;
            }
            var system = ModuleEntry.GetZenneTraSystem();
            // The system stays in the NanoJ state for the whole transfer, and the finally returns
            // it to Idle on success or failure.
            system.SetSystemState(NanoJModuleEntry, SystemState.NanoJ);
            Progress = 0;
            try
            {
                // The transfer runs on a pool thread, and the callback sets Progress from that
                // thread.
                await Task.Run(() => system.SystemDevice.UpdateNanoJ(binary, (handle, info, data) =>
                {
                    // On the end info the bar shows 100; otherwise the callback's data value is
                    // shown as it is.
                    Progress = info == DataTransferInfo.DATA_TRANSFER_INFO_END ? 100 : data;
                    return new ResultVoid();
                }));
                Message = "The program is uploaded.";
            }
            catch (Exception error)
            {
                Log.Error(error, "NanoJ upload failed");
                Message = "The upload failed.";
                DialogMessage.ShowError(error.Message, "NanoJ");
            }
            finally
            {
                system.SetSystemState(NanoJModuleEntry, SystemState.Idle);
            }
        }

        /// <summary>Writes the variables' values to their objects, then starts the program.</summary>
        private async Task Run()
        {
            var device = ModuleEntry.GetZenneTraSystem().SystemDevice;
            // Stored first, so the saved configuration matches the values about to be written.
            StoreVariables();
            try
            {
                // Variables are written group by group in list order. The first write that fails
                // stops the loop, leaving the earlier values written and the program not started.
                foreach (var variable in variables.SelectMany(group => group.Variables))
                {
                    if (!device.WriteObject(variable.Index, variable.SubIndex, variable.GetValueAsInt()))
                    {
                        Message = $"The value of {variable.Name} could not be written; the program was not started.";
                        return;
                    }
                }
                // Any status not matched below is reported as not started.
                NanoJProgramStatus status = await Task.Run(() => device.RunNanoJProgram());
                Message = status switch
                {
                    NanoJProgramStatus.Started => "The program runs.",
                    NanoJProgramStatus.AlreadyStarted => "The program runs already.",
                    NanoJProgramStatus.StoppedWithError => "The program stopped with an error.",
                    _ => "The program did not start."
                };
            }
            catch (Exception error)
            {
                Log.Error(error, "NanoJ run failed");
                Message = "The program did not start.";
                DialogMessage.ShowError(error.Message, "NanoJ");
            }
        }

        /// <summary>Removes the program, its image and its variables, leaving an empty project of the same name.</summary>
        private void OnRemoveAllSettings()
        {
            if (!DialogMessage.ShowQuestion("Remove the program, its build and its variables?", "NanoJ"))
            {
                return;
            }
            // Taken before the project model is replaced, because afterwards the comparison would
            // always be false.
            bool edited = codeEditor.Project == NanoJModuleEntry.ProjectModel;
            NanoJModuleEntry.SourceCodeDataEntry.Value = null;
            NanoJModuleEntry.BinaryDataEntry.Value = null;
            NanoJModuleEntry.ConfigurationsDataEntry.Value = null;
            // The empty model keeps the entry's name, version and folder.
            NanoJModuleEntry.ProjectModel = new ProjectModel { Name = ProjectName, Version = NanoJModuleEntry.ProjecVersion, Directory = NanoJModuleEntry.ProjectFolder, NameMaxLength = 25 };
            NanoJModuleEntry.IsValidated = false;
            NanoJModuleEntry.NanoJProjectStatus = NanoJProjectStatusEnum.New;
            if (edited)
            {
                codeEditor.Project = NanoJModuleEntry.ProjectModel;
            }
            // With the list empty, StoreVariables writes nothing, so the configuration stays null
            // until the next build.
            variables = new List<NanoJVariableArray>();
            ShowVariables();
            ProjectService.HasChanged = true;
            RaisePropertyChanged(nameof(Status));
        }

        private void LoadVariables()
        {
            // A missing entry, a null value or empty bytes leave the list empty, and a JSON null
            // also gives an empty list.
            byte[] configuration = NanoJModuleEntry.ConfigurationsDataEntry?.Value;
            if (configuration != null && configuration.Length > 0)
            {
                variables = JsonConvert.DeserializeObject<List<NanoJVariableArray>>(Encoding.UTF8.GetString(configuration)) ?? new List<NanoJVariableArray>();
            }
            ShowVariables();
        }

        /// <summary>Keeps the variables, with the values set, in the Application configuration entry.</summary>
        private void StoreVariables()
        {
            // An empty list is never written, so clearing the variables cannot overwrite a stored
            // configuration here.
            if (NanoJModuleEntry.ConfigurationsDataEntry != null && variables.Count > 0)
            {
                NanoJModuleEntry.ConfigurationsDataEntry.Value = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(variables));
            }
        }

        private void ShowVariables()
        {
            // The controls are rebuilt from scratch, one group control for each group in list
            // order.
            Variables.Clear();
            foreach (var group in variables)
            {
                Variables.Add(new UCNanoJGroupsControlsViewModel(group));
            }
        }
    }
}
