/*
 * Keeps the single open project and mediates between its tree, the database files and the comm
 * service. Assigning Project is the central step: it stops the oscilloscope, deletes the old
 * systems' devices, disposes the old project, clears the current selections and raises every
 * dependent notification. Tree edits call the model and then Changed, which sets HasChanged;
 * saving clears it again. Opening or adding systems creates their devices through the comm
 * service, and the oscilloscope methods start one sampling context per system and forward
 * collected samples to the channels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using CommonServiceLocator;
using DeviceObjectDictionary;
using DorlaDor;
using lanbenia.pnds.core;
using lanbenia.pnds.model.console;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.enums.console;
using lanbenia.pnds.service.files;
using Serilog;
using TelleVel.Data.Descriptors;
using TelleVel.Data.Utils;
using TelleVel.DataManagement.Managers;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.Data
{
    /// <summary>
    /// Holds the open project: creates, opens, saves and closes it in its SQLite file, edits its
    /// tree, gives each system its device on the bus, and runs the one active oscilloscope.
    /// </summary>
    public class ProjectService : IProjectService
    {
        /// <summary>The object dictionary the program uses for a device without an own one.</summary>
        public const string ObjectDictionaryFileName = "ObjectDictionary.xml";

        private ZenneTraProject project;
        private bool hasChanged;
        private bool isProjectMigrated;
        private bool isNewProject;
        private string projectFileName;
        private ZenneTraModulesGroup currentModuleGroup;
        private ZenneTraModule currentModule;
        private NanoJModuleEntry currentNanoJModuleEntry;
        /// <summary>
        /// Filled on the first read of ObjectDictionaryBytes and kept for the life of the service.
        /// </summary>
        private byte[] objectDictionaryBytes;
        /// <summary>
        /// Parsed once, used only while no current system has a device dictionary.
        /// </summary>
        private ObjectDictionary globalObjectDictionary;
        private IOscilloscope activeOscilloscope;
        /// <summary>
        /// Contexts started for the active oscilloscope; replaced on activation and emptied on
        /// deactivation.
        /// </summary>
        private List<ISystemSamplingContext> samplingContexts = new List<ISystemSamplingContext>();
        private OscilloscopeServiceState oscilloscopeState = OscilloscopeServiceState.Idle;

        /// <summary>
        /// The subscriptions last as long as the service; connection updates of any device other
        /// than the current system's are ignored.
        /// </summary>
        public ProjectService(ICommService commService)
        {
            CommService = commService;
            CommService.PropertyChanged += OnCommServicePropertyChanged;
            CommService.SystemDeviceIsConnectedAnyUpdated += (device, _) =>
            {
                if (device == CurrentSystem?.SystemDevice) RaisePropertyChanged(nameof(IsCurrentSystemConnected));
            };
            DefaultProjectFolder = AppConfig.Paths.ProjectFolder;
            DefaultNanoJFolder = Path.Combine(AppConfig.Paths.ProjectFolder, "NanoJ");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommService CommService { get; }

        public DatabaseManager DbManager { get; set; } = new DatabaseManager();

        /// <summary>
        /// The open project. Setting another one closes the one before (its devices go with it).
        /// </summary>
        public ZenneTraProject Project
        {
            get => project;
            set
            {
                // Assigning the same project again does nothing, so a project still in use is
                // never disposed here.
                if (ReferenceEquals(project, value)) return;
                // The oscilloscope stops before the devices and the project it may be reading from
                // go away.
                DeactivateOscilloscope();
                if (project != null)
                {
                    project.PropertyChanged -= OnProjectPropertyChanged;
                    // ToList is needed because ForEach is a List method; systems without a device
                    // are skipped.
                    project.Systems.Where(s => s.SystemDevice != null).ToList().ForEach(s => CommService.DeleteSystemDevice(s.SystemDevice));
                    project.Dispose();
                }
                project = value;
                if (project != null)
                {
                    project.PropertyChanged += OnProjectPropertyChanged;
                }
                currentModuleGroup = null;
                currentModule = null;
                currentNanoJModuleEntry = null;
                // A migrated project starts as changed, so HasChanged stays true until it is
                // saved; any other project starts unchanged. Callers set IsProjectMigrated before
                // assigning.
                hasChanged = isProjectMigrated;
                // The field was written directly, so Project and each property derived from it are
                // announced by hand.
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasProject));
                RaisePropertyChanged(nameof(HasChanged));
                RaisePropertyChanged(nameof(CurrentSystem));
                RaisePropertyChanged(nameof(ProjectNameAsFileName));
            }
        }

        public bool HasProject => project != null;

        public bool HasChanged
        {
            get => hasChanged;
            set => Set(ref hasChanged, value);
        }

        public bool HasErrors => project?.HasErrors ?? false;

        public bool HasWarnings => project?.HasWarnings ?? false;

        public bool IsProjectMigrated
        {
            get => isProjectMigrated;
            set => Set(ref isProjectMigrated, value);
        }

        public bool IsNewProject
        {
            get => isNewProject;
            set => Set(ref isNewProject, value);
        }

        public ZenneTraSystem CurrentSystem
        {
            get => project?.CurrentSystem;
            set
            {
                // Ignored without a project; the connection flag is raised too because it reads
                // the newly chosen system's device.
                if (project != null && !ReferenceEquals(project.CurrentSystem, value))
                {
                    project.CurrentSystem = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(IsCurrentSystemConnected));
                }
            }
        }

        /// <summary>
        /// 0 when there is no current system or it has no device.
        /// </summary>
        public ushort CurrentSystemErrorCode => CurrentSystem?.SystemDevice?.ActualErrorCode ?? 0;

        /// <summary>
        /// -1 stands for no current system, no device or no connection; otherwise the device's own
        /// NanoJ status.
        /// </summary>
        public int CurrentSystemNanoJStatus => CurrentSystem?.SystemDevice is ISystemDevice device && device.IsConnectedAny ? device.NanoJStatus : -1;

        public bool IsCurrentSystemConnected => CurrentSystem?.SystemDevice?.IsConnectedAny ?? false;

        public ZenneTraModulesGroup CurrentModuleGroup
        {
            get => currentModuleGroup;
            set => Set(ref currentModuleGroup, value);
        }

        public ZenneTraModule CurrentModule
        {
            get => currentModule;
            set => Set(ref currentModule, value);
        }

        public NanoJModuleEntry CurrentNanoJModuleEntry
        {
            get => currentNanoJModuleEntry;
            set => Set(ref currentNanoJModuleEntry, value);
        }

        /// <summary>
        /// The project name as a file name (characters a file name cannot hold replaced).
        /// </summary>
        public string ProjectNameAsFileName
        {
            get
            {
                // Falls back to the file name without extension when the project name is blank;
                // with neither, the result is empty.
                string name = string.IsNullOrWhiteSpace(project?.Name) ? Path.GetFileNameWithoutExtension(projectFileName ?? string.Empty) : project.Name;
                // Each character a file name cannot hold becomes '_', so "A/B:1" gives "A_B_1".
                return string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            }
        }

        public string ProjectFileName
        {
            get => projectFileName;
            set
            {
                // Set reports whether the value changed; only then is the derived name announced.
                if (Set(ref projectFileName, value)) RaisePropertyChanged(nameof(ProjectNameAsFileName));
            }
        }

        public string DefaultProjectFolder { get; set; }

        public string DefaultNanoJFolder { get; set; }

        public IBusAdapter AdapterBus
        {
            get => CommService.Adapter;
            set
            {
                // The selection is left to the comm service; OnCommServicePropertyChanged also
                // relays the service's own Adapter change as AdapterBus.
                CommService.SelectAdapter(value);
                RaisePropertyChanged();
            }
        }

        public BusType BusType
        {
            get => CommService.SelectedBusType;
            // No event is raised here: the comm service's SelectedBusType notification reaches
            // listeners as BusType through OnCommServicePropertyChanged.
            set => CommService.SelectedBusType = value;
        }

        public CanBusBaudrate CanBusBaudrate
        {
            get => CommService.CanBusBaudrate;
            set
            {
                CommService.CanBusBaudrate = value;
                RaisePropertyChanged();
            }
        }

        public ModbusRtuBaudrate ModbusRtuBaudrate
        {
            get => CommService.ModbusRtuBaudrate;
            set
            {
                CommService.ModbusRtuBaudrate = value;
                RaisePropertyChanged();
            }
        }

        public ModbusRtuParity ModbusRtuParity
        {
            get => CommService.ModbusRtuParity;
            set
            {
                CommService.ModbusRtuParity = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// One link per scanned device, to the system of the project that uses it (if any).
        /// </summary>
        public ICollection<SystemToDeviceLink> SystemToDeviceLinks
        {
            get
            {
                // Without a project the links are built against an empty list; a new list is built
                // on every read.
                List<ZenneTraSystem> systems = project?.Systems.ToList() ?? new List<ZenneTraSystem>();
                return CommService.ScannedDevices.Select(d => new SystemToDeviceLink(d, systems)).ToList();
            }
        }

        /// <summary>
        /// Decodes the cached bytes as UTF-8 on every read.
        /// </summary>
        public string ObjectDictionary => Encoding.UTF8.GetString(ObjectDictionaryBytes);

        /// <summary>
        /// The program's object dictionary (<see cref="ObjectDictionaryFileName"/> beside the program).
        /// </summary>
        public byte[] ObjectDictionaryBytes =>
            objectDictionaryBytes ??= File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ObjectDictionaryFileName));

        /// <summary>
        /// The current system's device dictionary when there is one; otherwise the program's
        /// dictionary, parsed on first need and cached.
        /// </summary>
        public ObjectDictionary GlobalObjectDictionary =>
            CurrentSystem?.SystemDevice?.DeviceDictionary ?? (globalObjectDictionary ??= new ObjectDictionary(ObjectDictionaryBytes, null));

        public OscilloscopeServiceState OscilloscopeState
        {
            get => oscilloscopeState;
            private set => Set(ref oscilloscopeState, value);
        }

        public IOscilloscope ActiveOscilloscope => activeOscilloscope;

        public void NewProject()
        {
            // The old project goes first, and the flags are set before the assignment because the
            // Project setter copies IsProjectMigrated into HasChanged.
            Project = null;
            var newProject = new ZenneTraProject { Name = "New Project", CreationDate = DateTime.Now };
            IsProjectMigrated = false;
            IsNewProject = true;
            ProjectFileName = null;
            Project = newProject;
            // Cleared after the assignment, so the new project starts unmodified.
            newProject.IsModified = false;
        }

        public ZenneTraProject OpenProjectFromFile(string fileName)
        {
            // Devices are created for every system before the project is assigned; if one fails,
            // the error is logged and rethrown and the current project stays as it was.
            ZenneTraProject opened = DbManager.ImportFromFile<ZenneTraProject>(fileName);
            // Read right after the import, since the Project setter below turns it into
            // HasChanged.
            IsProjectMigrated = DbManager.IsProjectMigrated;
            foreach (ZenneTraSystem system in opened.Systems)
            {
                try
                {
                    system.SystemDevice = CommService.NewSystemDevice(system.DeviceDecriptor, system.GetObjectDicitionaryAsString());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, Resources.ProjectService_OpenProjectFromFile_Creation_of_system_device_fails_);
                    throw;
                }
            }
            IsNewProject = false;
            ProjectFileName = fileName;
            Project = opened;
            return opened;
        }

        public void CloseProject()
        {
            // Assigning null deletes the devices and disposes the project; the flags are cleared
            // afterwards because the setter sets HasChanged from IsProjectMigrated.
            Project = null;
            ProjectFileName = null;
            IsNewProject = false;
            IsProjectMigrated = false;
            HasChanged = false;
        }

        public void SaveProject()
        {
            // Does nothing without a project or a file name; a new project first gets its file
            // through SaveToFile.
            if (project == null || string.IsNullOrEmpty(projectFileName)) return;
            // The current bus settings are copied into the project before export, so they are
            // saved with it.
            UpdateProjectCanBusSettings();
            // The last argument is false for a project not yet written to this file and true
            // otherwise.
            DbManager.ExportToFile(project, projectFileName, !IsNewProject);
            project.IsModified = false;
            IsNewProject = false;
            IsProjectMigrated = false;
            HasChanged = false;
        }

        /// <summary>
        /// Saves the project under another file, which becomes its file.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            // Full paths are compared without regard to case, so "a.db" matches "C:\Dir\A.DB" when
            // the current folder is C:\Dir; with no current file the result is false.
            bool sameFile = string.Equals(Path.GetFullPath(fileName), projectFileName == null ? null : Path.GetFullPath(projectFileName), StringComparison.OrdinalIgnoreCase);
            // A different file counts as a new project, so SaveProject writes it as one.
            IsNewProject = !sameFile;
            ProjectFileName = fileName;
            SaveProject();
        }

        public void Save(DataStructure dataStructure)
        {
            // Writes one structure into the project's own file; without a file name nothing is
            // written.
            if (string.IsNullOrEmpty(projectFileName)) return;
            DbManager.ExportToFile(dataStructure, projectFileName, true);
        }

        /// <summary>
        /// Without a current system SaveCopyToFile writes nothing.
        /// </summary>
        public void SaveSystemToFile(string fileName) => SaveCopyToFile(CurrentSystem, fileName);

        public void SaveModulesGroupToFile(string fileName, ZenneTraModulesGroup modulesGroup) => SaveCopyToFile(modulesGroup, fileName);

        public void SaveModuleToFile(string fileName, ZenneTraModule module) => SaveCopyToFile(module, fileName);

        public void SaveMonitoringModuleToFile(string fileName, ZenneTraMonitoringModule module) => SaveCopyToFile(module, fileName);

        public void SavePropertiesGroupToFile(string fileName, ZenneTraPropertiesGroup group) => SaveCopyToFile(group, fileName);

        /// <summary>
        /// Adds the system of the file (with new IDs) to the project; a file of another kind adds nothing.
        /// </summary>
        public void OpenSystemFromFile(string fileName)
        {
            var system = OpenCopyFromFile<ZenneTraSystem>(fileName);
            if (system == null) return;
            // The copy gets an empty descriptor, so AddSystem creates its device without the
            // settings stored for the original.
            system.DeviceDecriptor = new Descriptors.DeviceDescriptor();
            AddSystem(system);
        }

        public ZenneTraModulesGroup OpenModulesGroupFromFile(string fileName) => OpenCopyFromFile<ZenneTraModulesGroup>(fileName);

        public ZenneTraModule OpenModuleFromFile(string fileName) => OpenCopyFromFile<ZenneTraModule>(fileName);

        public ZenneTraMonitoringModule OpenMonitoringModuleFromFile(string fileName) => OpenCopyFromFile<ZenneTraMonitoringModule>(fileName);

        public ZenneTraPropertiesGroup OpenPropertiesGroupFromFile(string fileName) => OpenCopyFromFile<ZenneTraPropertiesGroup>(fileName);

        /// <summary>
        /// Reads the structure with that ID from the project's file.
        /// </summary>
        public T Import<T>(string id) where T : DataStructure => DbManager.Import<T>(projectFileName, id);

        public IEnumerable<byte[]> GetBlobItems(string ownerID) => DbManager.GetBlobItems(projectFileName, ownerID);

        public void AddSystem(ZenneTraSystem system)
        {
            // A device is created only when the system has none; one it already has is kept. Needs
            // an open project.
            system.SystemDevice ??= CommService.NewSystemDevice(system.DeviceDecriptor, system.GetObjectDicitionaryAsString());
            project.AddSystem(system);
            // Marks the project changed and announces CurrentSystem again.
            Changed(nameof(CurrentSystem));
        }

        public void InsertSystem(int index, ZenneTraSystem system)
        {
            system.SystemDevice ??= CommService.NewSystemDevice(system.DeviceDecriptor, system.GetObjectDicitionaryAsString());
            project.InsertSystem(index, system);
            Changed(nameof(CurrentSystem));
        }

        public void RemoveSystem(ZenneTraSystem system)
        {
            // The system leaves the tree first; its device is then disconnected synchronously,
            // deleted from the comm service and detached from the system.
            project.RemoveSystem(system);
            Changed(nameof(CurrentSystem));
            if (system.SystemDevice != null)
            {
                system.SystemDevice.DisconnectSync();
                CommService.DeleteSystemDevice(system.SystemDevice);
                system.SystemDevice = null;
            }
        }

        /// <summary>
        /// Connects the device of the system, the adapter first where it is not connected.
        /// </summary>
        public void ConnectSystem(ZenneTraSystem system)
        {
            // Works as a toggle: a connected device is disconnected, an unconnected one is
            // connected; a system without a device is ignored.
            if (system?.SystemDevice == null) return;
            if (system.SystemDevice.IsConnectedAny)
            {
                system.SystemDevice.Disconnect();
                RaisePropertyChanged(nameof(IsCurrentSystemConnected));
                return;
            }
            // If the adapter is not connected and connecting it fails, the device is not tried.
            if (!CommService.IsAdapterConnected && !CommService.ConnectSelectedAdapter()) return;
            system.SystemDevice.Connect();
            RaisePropertyChanged(nameof(IsCurrentSystemConnected));
        }

        public void AddModulesGroup(ZenneTraSystem system, ZenneTraModulesGroup group)
        {
            system.AddModulesGroup(group);
            Changed();
        }

        public void InsertModulesGroup(int index, ZenneTraSystem system, ZenneTraModulesGroup group)
        {
            system.InsertModulesGroup(index, group);
            Changed();
        }

        /// <summary>
        /// Each removal goes through RemoveFromParent, which also marks the project changed.
        /// </summary>
        public void RemoveModulesGroup(ZenneTraModulesGroup group) => RemoveFromParent(group);

        public void RemoveModule(ZenneTraModule zennetraModule) => RemoveFromParent(zennetraModule);

        public void RemovePropertiesGroupGroup(ZenneTraPropertiesGroup group) => RemoveFromParent(group);

        public void RemoveModuleEntry(ModuleEntry moduleEntry) => RemoveFromParent(moduleEntry);

        public void AddModules(ZenneTraSystem system, ZenneTraModule zennetraModule)
        {
            system.AddModule(zennetraModule);
            Changed();
        }

        public void AddModules(ZenneTraModulesGroup modulesGroup, ZenneTraModule zennetraModule)
        {
            modulesGroup.AddModule(zennetraModule);
            Changed();
        }

        public void InsertModule(int index, ZenneTraSystem system, ZenneTraModule zennetraModule)
        {
            system.InsertModule(index, zennetraModule);
            Changed();
        }

        public void InsertModule(int index, ZenneTraModulesGroup modulesGroup, ZenneTraModule zennetraModule)
        {
            modulesGroup.InsertModule(index, zennetraModule);
            Changed();
        }

        public void InsertControlsGroup(int index, ZenneTraModule zennetraModule, ZenneTraPropertiesGroup zennetraControlsGroup)
        {
            zennetraModule.InsertGroup(index, zennetraControlsGroup);
            Changed();
        }

        public void AddControlsGroup(ZenneTraModule zennetraModule, ZenneTraPropertiesGroup group)
        {
            zennetraModule.AddGroup(group);
            Changed();
        }

        /// <summary>
        /// The files of the recently opened projects, the latest first.
        /// </summary>
        public List<string> GetLastAccessedProjects(int count) =>
            ServiceLocator.Current.GetInstance<RecentProjectsManagementService>().GetRecentFiles().Take(count).Select(f => f.FilePath).ToList();

        /// <summary>
        /// Finds the system holding the entry directly, or one for which GetAllParents finds any
        /// parent of it; null without a project or a match.
        /// </summary>
        public ZenneTraSystem GetSystem(DataEntryBase dataEntry) =>
            project?.Systems.FirstOrDefault(s => s.DataEntries.Contains(dataEntry) || s.GetAllParents(dataEntry).Count > 0);

        /// <summary>
        /// Removes the actual-value entries of the system's monitoring modules that show the data entry.
        /// </summary>
        public void RemoveActualValue(ZenneTraSystem system, DataEntryBase dataEntry)
        {
            foreach (ZenneTraMonitoringModule module in system.MonitoringModules)
            {
                // Entries match by ID, not by reference; ToList takes the matches first so
                // removing them cannot disturb the enumeration.
                foreach (ModuleEntry entry in module.ModuleEntries.Where(m => m.DataEntry != null && m.DataEntry.ID == dataEntry.ID).ToList())
                {
                    RemoveFromParent(entry);
                }
            }
        }

        /// <summary>
        /// Sets the address of the system's device on the bus (the id the system settings show).
        /// </summary>
        public bool ChangeSystemID(ZenneTraSystem system, string newID)
        {
            ISystemDeviceBusId busId = system?.SystemDevice?.Id;
            // Refuses a missing device, a blank ID or one equal to the current ID after trimming:
            // " 5 " against "5" returns false and changes nothing.
            if (busId == null || string.IsNullOrWhiteSpace(newID) || busId.BusId == newID.Trim()) return false;
            // The trimmed text is stored, so " 7 " becomes "7".
            busId.BusId = newID.Trim();
            system.CanOpenNodeIdChanged();
            Changed();
            return true;
        }

        /// <summary>
        /// Keeps the bus type and (on CAN) the baud rate and adapter in the project's attributes.
        /// </summary>
        public void UpdateProjectCanBusSettings()
        {
            if (project == null) return;
            // The keys and forms ProjectBusSettingsViewModel.RestoreProjectBusSettings reads back.
            DeviceDescriptor settings = project.CommunicationsSettings ??= new DeviceDescriptor();
            settings[Resources.ProjectService_UpdateProjectCanBusSettings_Bus_type] = BusType.AsString();
            // Parity is written whatever the bus; baud rate and adapter only on CAN, so on other
            // buses values stored earlier stay in the descriptor.
            settings[Resources.ModbusRtuSettingsModuleEntry_CreateDefaultDataEntries_Parity] = ModbusRtuParity.ToString();
            if (BusType == BusType.CAN_BUS)
            {
                settings[Resources.CanSettingsModuleEntry_CreateDefaultDataEntries_Baudrate] = CanBusBaudrate.ToString();
                // An empty string stands for no selected adapter.
                settings[Resources.ProjectService_UpdateProjectCanBusSettings_Adapter_name] = AdapterBus?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Runs a console command on the device of the system with the given ID:
        /// "r index subindex" reads, "w index subindex value" writes (numbers in hex).
        /// </summary>
        public ConsoleResponse ExecuteCanCommand(string tabItem, string command)
        {
            // tabItem is compared with each system's ID in string form; a missing system, device
            // or connection gives a warning instead of running the command.
            ISystemDevice device = project?.Systems.FirstOrDefault(s => s.ID.ToString() == tabItem)?.SystemDevice;
            if (device == null || !device.IsConnectedAny)
            {
                return new ConsoleResponse { Text = "The device is not connected.", Type = ConsoleResponseType.WARNING };
            }
            return CanConsoleCommand.Execute(device, command);
        }

        public string GetOpenFileName(string initialDir, string fileTypes, string fileExt)
        {
            using (var dialog = new OpenFileDialog { InitialDirectory = DialogFolder(initialDir), Filter = DialogFilter(fileTypes, fileExt) })
            {
                // The dialog is disposed after showing; any answer but OK gives null.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public string GetSaveFileName(string initialDir, string fileTypes, string fileExt, string fileName)
        {
            // DefaultExt takes the extension without its dot, so ".xml" becomes "xml".
            using (var dialog = new SaveFileDialog { InitialDirectory = DialogFolder(initialDir), Filter = DialogFilter(fileTypes, fileExt), DefaultExt = fileExt?.TrimStart('.'), FileName = fileName })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// Starts recording with the oscilloscope on the sampling context of each system its channels
        /// read (the oscilloscope before stops).
        /// </summary>
        public void ActivateOscilloscope(IOscilloscope oscilloscope)
        {
            // Activating the active oscilloscope again is ignored; any other one first stops the
            // active one, and null only stops it.
            if (ReferenceEquals(activeOscilloscope, oscilloscope)) return;
            DeactivateOscilloscope();
            if (oscilloscope == null) return;

            var contexts = new List<ISystemSamplingContext>();
            // Channels are grouped per system; each system gets one sampling context, created on
            // first use and kept on the system, then configured with that system's channels. Three
            // channels on two systems give two contexts.
            foreach (var channels in oscilloscope.EnabledChannels.GroupBy(c => c.ChannelSystem))
            {
                channels.Key.SamplingContext ??= new SystemSamplingContext(channels.Key);
                channels.Key.SamplingContext.Configure(channels);
                contexts.Add(channels.Key.SamplingContext);
            }
            // Stored before any context starts, so the handler already sees the full list when an
            // early change arrives.
            samplingContexts = contexts;
            activeOscilloscope = oscilloscope;
            OscilloscopeState = OscilloscopeServiceState.Starting;
            RaisePropertyChanged(nameof(ActiveOscilloscope));
            foreach (var context in contexts)
            {
                // Subscribing before Activate means no change raised during activation is missed.
                context.PropertyChanged += OnSamplingContextPropertyChanged;
                context.Activate();
            }
        }

        public void DeactivateOscilloscope()
        {
            if (activeOscilloscope == null) return;
            // Cleared first, so a second call finds nothing active and returns.
            activeOscilloscope = null;
            foreach (var context in samplingContexts)
            {
                // Unsubscribed before Deactivate, so the context stopping cannot call back into
                // this method.
                context.PropertyChanged -= OnSamplingContextPropertyChanged;
                context.Deactivate();
                // Samples still held after the stop go to the channels, so the last data is not
                // lost.
                DispatchSampledData(context);
            }
            samplingContexts.Clear();
            // The list is cleared and the state set to Idle whether or not any context ran.
            OscilloscopeState = OscilloscopeServiceState.Idle;
            RaisePropertyChanged(nameof(ActiveOscilloscope));
        }

        private void OnSamplingContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var context = (ISystemSamplingContext)sender;
            // Each time a context reports sampled data, it is handed to the channels at once and
            // the state moves to Acquiring.
            if (e.PropertyName == nameof(ISystemSamplingContext.HaveSampledData) && context.HaveSampledData)
            {
                DispatchSampledData(context);
                OscilloscopeState = OscilloscopeServiceState.Acquiring;
            }
            else if (e.PropertyName == nameof(ISystemSamplingContext.Running) && samplingContexts.All(c => !c.Running))
            {
                // When no context runs any more, recording ends by itself through the normal
                // deactivation.
                DeactivateOscilloscope();
            }
        }

        /// <summary>Hands the samples the context collected to the channels they belong to.</summary>
        private static void DispatchSampledData(ISystemSamplingContext context)
        {
            foreach (var sample in context.ProcessSampledData())
            {
                // Each sample carries the channel it belongs to and is handed to it in order.
                for (var i = 0; i < sample.Count; i++) sample[i].OscilloscopeChannel.ProcessSampledData(sample[i]);
            }
        }

        private void SaveCopyToFile(DataStructure dataStructure, string fileName)
        {
            // A null structure, such as a missing current system, writes nothing.
            if (dataStructure == null) return;
            // The structure is cloned before export, and the last argument is false, as for a new
            // file.
            DbManager.ExportToFile(dataStructure.CloneStructure(false), fileName, false);
        }

        private T OpenCopyFromFile<T>(string fileName) where T : DataStructure
        {
            T structure = DbManager.ImportFromFile<T>(fileName);
            // A failed or mismatched import gives null; otherwise a clone is returned, not the
            // imported object itself.
            return structure == null ? null : (T)structure.CloneStructure(true);
        }

        private void RemoveFromParent(Item item)
        {
            // Data structures remove the item through RemoveNode, other parents through
            // RemoveTreeNode; an item without a parent stays, yet the project is still marked
            // changed.
            if (item.Parent is DataStructure parent)
            {
                parent.RemoveNode(item);
            }
            else
            {
                item.Parent?.RemoveTreeNode(item);
            }
            Changed();
        }

        private static string DialogFolder(string initialDir)
        {
            // Empty gives the project folder, a relative path is placed under it, a rooted path is
            // used as given; "NanoJ" gives the NanoJ folder below the project folder.
            string folder = string.IsNullOrEmpty(initialDir) ? AppConfig.Paths.ProjectFolder
                : Path.IsPathRooted(initialDir) ? initialDir : Path.Combine(AppConfig.Paths.ProjectFolder, initialDir);
            // The folder is created when missing, so the dialog always opens on an existing
            // folder.
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string DialogFilter(string fileTypes, string fileExt)
        {
            // A filter that already contains '|' is used as given; otherwise ("Project", ".xml")
            // gives "Project (*.xml)|*.xml", and a null extension gives *.*.
            if (fileTypes != null && fileTypes.Contains('|')) return fileTypes;
            string pattern = "*." + (fileExt ?? "*").TrimStart('.');
            return $"{fileTypes} ({pattern})|{pattern}";
        }

        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to true sets HasChanged; a project set back to unmodified leaves it
            // alone, and SaveProject clears it.
            if (e.PropertyName == nameof(ZenneTraProject.IsModified) && project.IsModified)
            {
                HasChanged = true;
            }
            else if (e.PropertyName == nameof(ZenneTraProject.CurrentSystem))
            {
                // A new current system also changes which device the connection flag reads.
                RaisePropertyChanged(nameof(CurrentSystem));
                RaisePropertyChanged(nameof(IsCurrentSystemConnected));
            }
            else if (e.PropertyName == nameof(ZenneTraProject.Name))
            {
                RaisePropertyChanged(nameof(ProjectNameAsFileName));
            }
        }

        private void OnCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ICommService.SelectedBusType):
                    RaisePropertyChanged(nameof(BusType));
                    break;
                case nameof(ICommService.Adapter):
                    RaisePropertyChanged(nameof(AdapterBus));
                    break;
            }
        }

        /// <summary>
        /// Every tree edit ends here; a name is passed only when a property besides HasChanged must
        /// be announced.
        /// </summary>
        private void Changed(string propertyName = null)
        {
            HasChanged = true;
            if (propertyName != null) RaisePropertyChanged(propertyName);
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values raise nothing and return false, which ProjectFileName uses to skip its
            // derived notification.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
