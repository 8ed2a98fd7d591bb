using System.Collections.Generic;
using System.ComponentModel;
using DorlaDor;

using DeviceObjectDictionary;
using TelleVel.DataManagement.Managers;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Other;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.console;
using lanbenia.pnds.model.enums;

namespace TelleVel.Data {
	/// <summary>
	/// Provides access to the ZenneTra Project and synchronises changes (if possible) between UI and Logic.
	/// All modifications must be done by this interface, otherwise nasty exceptions might occur.
	/// </summary>
	public interface IProjectService :IOscilloscopeService, INotifyPropertyChanged  {
		/// <summary>
		/// Gets whether a project is loaded.
		/// </summary>
		bool HasProject { get; }

		/// <summary>
		/// Gets whether the project has changed.
		/// </summary>
		bool HasChanged { get; set; }

		/// <summary>
		/// Gets whether the project has validation errors.
		/// </summary>
		bool HasErrors { get; }

		/// <summary>
		/// Gets whether the project has validation warnings.
		/// </summary>
		bool HasWarnings { get; }

		/// <summary>
		/// Gets whether the project was migrated
		/// </summary>
		bool IsProjectMigrated { get; set; }

		/// <summary>
		/// Gets whether the project is newly created.
		/// </summary>
		bool IsNewProject { get; set; }

		/// <summary>
		/// Gets or sets the database manager
		/// </summary>
		DatabaseManager DbManager { get; set; }

		/// <summary>
		/// Gets the project.
		/// </summary>
		ZenneTraProject Project { get; }

		/// <summary>
		/// Gets the bus
		/// </summary>
		ICommService CommService { get; }

		/// <summary>
		/// Gets or sets the current system.
		/// </summary>
		ZenneTraSystem CurrentSystem { get; set; }

		/// <summary>
		/// Gets the error code pending for the currently active system.
		/// </summary>
		ushort CurrentSystemErrorCode { get; }

		/// <summary>
		/// Gets the nanoJ state of the currently selected system or is "-1" when it is not visible.
		/// </summary>
		int CurrentSystemNanoJStatus { get; }

		/// <summary>
		/// Gets whether the CurrentSystem is connected or not.
		/// </summary>
		bool IsCurrentSystemConnected { get; }

		/// <summary>
		/// Gets or sets the selected modules group.
		/// </summary>
		ZenneTraModulesGroup CurrentModuleGroup { get; set; }

		/// <summary>
		/// Gets or sets the currently selected ZenneTraModule
		/// </summary>
		ZenneTraModule CurrentModule { get; set; }

		/// <summary>
		/// Gets or sets the NanoJ ModuleEntry which is currently active and whos details should be shown.
		/// </summary>
		NanoJModuleEntry CurrentNanoJModuleEntry { get; set; }

		/// <summary>
		/// Gets the current project name or file name.
		/// </summary>
		string ProjectNameAsFileName { get; }

		/// <summary>
		/// Gets or sets the current project file name.
		/// </summary>
		string ProjectFileName { get; set; }

		/// <summary>
		/// Gets or sets the default folder for projects.
		/// </summary>
		string DefaultProjectFolder { get; set; }

		/// <summary>
		/// Gets or sets the default folder for nanoJ.
		/// </summary>
		string DefaultNanoJFolder { get; set; }

		/// <summary>
		/// Gets or sets the bus adapter.
		/// </summary>
		IBusAdapter AdapterBus { get; set; }

		/// <summary>
		/// Gets or sets the bus type.
		/// </summary>
		BusType BusType { get; set; }

		/// <summary>
		/// Gets or sets the can bus baudrate.
		/// </summary>
		CanBusBaudrate CanBusBaudrate { get; set; }

		/// <summary>
		/// Gets or sets the current Modbus RTU Baudrate.
		/// </summary>
		ModbusRtuBaudrate ModbusRtuBaudrate { get; set; }

		/// <summary>
		/// Gets or sets the current Modbus RTU Parity.
		/// </summary>
		ModbusRtuParity ModbusRtuParity { get; set; }

		/// <summary>
		/// Gets the current mappings of <see cref="ZenneTraSystem"/>s to <see cref="IBusAdapter"/>s.
		/// </summary>
		ICollection<SystemToDeviceLink> SystemToDeviceLinks { get; }

		/// <summary>
		/// Gets all Object Dictionary.
		/// </summary>
		string ObjectDictionary { get; }

		/// <summary>
		/// Gets ObjectDictionary as byte[]
		/// </summary>
		byte[] ObjectDictionaryBytes { get; }

		/// <summary>
		/// Gets the object dictionary that is currently active which is the global one or a project-specific one depending on the <see cref="BusType"/>.
		/// </summary>
		ObjectDictionary GlobalObjectDictionary { get; }

		/// <summary>
		/// Open a project from a file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		ZenneTraProject OpenProjectFromFile(string fileName);

		/// <summary>
		/// Open a Project from file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		void OpenSystemFromFile(string fileName);

		/// <summary>
		/// Open a Modules group from a file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		ZenneTraModulesGroup OpenModulesGroupFromFile(string fileName);

		/// <summary>
		/// Open a module from a file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		ZenneTraModule OpenModuleFromFile(string fileName);

		/// <summary>
		/// Open a monitoring module from a file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		ZenneTraMonitoringModule OpenMonitoringModuleFromFile(string fileName);

		/// <summary>
		/// Open a properties group from a file.
		/// </summary>
		/// <param name="fileName">The file name to open.</param>
		ZenneTraPropertiesGroup OpenPropertiesGroupFromFile(string fileName);

		/// <summary>
		/// Saves the current project to its default file.
		/// </summary>
		void SaveProject();

		/// <summary>
		/// Save the DataStructure to the current Project.
		/// </summary>
		/// <param name="dataStructure">The DataStructure instance to save.</param>
		void Save(DataStructure dataStructure);

		/// <summary>
		/// Saves an open project to a file.
		/// </summary>
		/// <param name="fileName">The file name for the saved project.</param>
		void SaveToFile(string fileName);

		/// <summary>
		/// Saves the system architecture (Systems and Modules groups), without the Modules.
		/// </summary>
		/// <param name="fileName">The file name for the saved architecture.</param>
		void SaveSystemToFile(string fileName);

		/// <summary>
		/// Saves a Modules group to a file.
		/// </summary>
		/// <param name="fileName">The file name for the saved Modules group.</param>
		/// <param name="modulesGroup">The Modules group to save.</param>
		void SaveModulesGroupToFile(string fileName, ZenneTraModulesGroup modulesGroup);

		/// <summary>
		/// Saves a Module to a file.
		/// </summary>
		/// <param name="fileName">The file name for the saved Module.</param>
		/// <param name="module">The Module to save.</param>
		void SaveModuleToFile(string fileName, ZenneTraModule module);

		/// <summary>
		/// Saves a Monitoring module to a file.
		/// </summary>
		/// <param name="fileName">The file name for the saved Module.</param>
		/// <param name="module">The Module to save.</param>
		void SaveMonitoringModuleToFile(string fileName, ZenneTraMonitoringModule module);

		/// <summary>
		/// Saves a Properties group to a file.
		/// </summary>
		/// <param name="fileName">The file name for the Properties group.</param>
		/// <param name="group">The Properties group to save.</param>
		void SavePropertiesGroupToFile(string fileName, ZenneTraPropertiesGroup group);
		
		/// <summary>
		/// Imports a data structure from an external file or project.
		/// </summary>
		/// <param name="id">The id of the structure to import.</param>
		/// <returns>The instance of the imported data structure.</returns>
		/// <typeparam name="T">The type of the data structure.</typeparam>
		T Import<T>(string id) where T : DataStructure;

		/// <summary>
		/// Close the current project.
		/// </summary>
		void CloseProject();

		/// <summary>
		/// Create a new instance of ZenneTraProject.
		/// </summary>
		void NewProject();

		/// <summary>
		/// Remove a ZenneTraPropertiesGroup from its parent.
		/// </summary>
		/// <param name="group">The group to remove.</param>
		void RemovePropertiesGroupGroup(ZenneTraPropertiesGroup group);

		/// <summary>
		/// Removes a ModuleEntry from its parent.
		/// </summary>
		/// <param name="moduleEntry">The ModuleEntry to remove.</param>
		void RemoveModuleEntry(ModuleEntry moduleEntry);

		/// <summary>
		/// Add a new ZenneTraSystem to the project.
		/// </summary>
		/// <param name="system">The ZenneTraSystem to add.</param>
		void AddSystem(ZenneTraSystem system);

		/// <summary>
		/// Inserts a new ZenneTraSystem to the project at a given position.
		/// </summary>
		/// <param name="index">The position to insert the system.</param>
		/// <param name="system">The ZenneTraSystem to add.</param>
		void InsertSystem(int index, ZenneTraSystem system);

		/// <summary>
		/// Remove a ZenneTraSystem from its project.
		/// </summary>
		/// <param name="system">The ZenneTraSystem to remove.</param>
		void RemoveSystem(ZenneTraSystem system);

		/// <summary>
		/// Connect a system, by establishing a connection between ZenneTra Service and the corresponding board. Use only in assets.
		/// </summary>
		/// <param name="system">ZenneTraSystem to connect. Use only in an asset without configuration.</param>
		void ConnectSystem(ZenneTraSystem system);

		/// <summary>
		/// Adds a new modules group to the system.
		/// </summary>
		/// <param name="system">The system in which to add the group.</param>
		/// <param name="group">The instance of the group.</param>
		void AddModulesGroup(ZenneTraSystem system, ZenneTraModulesGroup group);

		/// <summary>
		/// Inserts a new modules group to the system at a given position.
		/// </summary>
		/// <param name="index">The position to insert the group.</param>
		/// <param name="system">The system in which to add the group.</param>
		/// <param name="group">The instance of the group</param>
		void InsertModulesGroup(int index, ZenneTraSystem system, ZenneTraModulesGroup group);

		/// <summary>
		/// Removes a modules group from is current parent.
		/// </summary>
		/// <param name="group">The modules group to remove.</param>
		void RemoveModulesGroup(ZenneTraModulesGroup group);

		/// <summary>
		/// Remove a ZenneTraModule from its parent.
		/// </summary>
		/// <param name="zennetraModule">The ZenneTraModule to remove.</param>
		void RemoveModule(ZenneTraModule zennetraModule);

		/// <summary>
		/// Adds a new module to a system.
		/// </summary>
		/// <param name="system">The system in which to add the module.</param>
		/// <param name="zennetraModule">The module to add.</param>
		void AddModules(ZenneTraSystem system, ZenneTraModule zennetraModule);

		/// <summary>
		/// Adds a new module to a modules group.
		/// </summary>
		/// <param name="modulesGroup">The modules group in which to add the module.</param>
		/// <param name="zennetraModule">The module to add.</param>
		void AddModules(ZenneTraModulesGroup modulesGroup, ZenneTraModule zennetraModule);

		/// <summary>
		/// Inserts a new module to a system at a given position.
		/// </summary>
		/// <param name="index">The position to insert the module.</param>
		/// <param name="system">The system in which to add the module.</param>
		/// <param name="zennetraModule">The module to add.</param>
		void InsertModule(int index, ZenneTraSystem system, ZenneTraModule zennetraModule);

		/// <summary>
		/// Inserts a new module to a modules groups at a given position.
		/// </summary>
		/// <param name="index">The position to insert the module.</param>
		/// <param name="modulesGroup">The modules group in which to add the module.</param>
		/// <param name="zennetraModule">The module to add.</param>
		void InsertModule(int index, ZenneTraModulesGroup modulesGroup, ZenneTraModule zennetraModule);

		/// <summary>
		/// Inserts a new controls group to a module at a given position.
		/// </summary>
		/// <param name="index">The position to insert the module.</param>
		/// <param name="zennetraModule">The module in which to add the controls group.</param>
		/// <param name="zennetraControlsGroup">The group to add.</param>
		void InsertControlsGroup(int index, ZenneTraModule zennetraModule, ZenneTraPropertiesGroup zennetraControlsGroup);

		/// <summary>
		/// Adds a control group to a module
		/// </summary>
		/// <param name="zennetraModule">The module in which to add the group.</param>
		/// <param name="group">The group to add.</param>
		void AddControlsGroup(ZenneTraModule zennetraModule, ZenneTraPropertiesGroup group);

		/// <summary>
		/// Gets a list of the last accessed projects.
		/// </summary>
		/// <param name="count">The number of project files to return.</param>
		/// <returns>The last accessed projects as file names.</returns>
		List<string> GetLastAccessedProjects(int count);

		/// <summary>
		/// Gets the system of a data entry.
		/// </summary>
		/// <param name="dataEntry">The instance of the data entry.</param>
		/// <returns>The system.</returns>
		ZenneTraSystem GetSystem(DataEntryBase dataEntry);

		/// <summary>
		/// Removes an actual value entry.
		/// </summary>
		/// <param name="system">The system to which the actual value belongs.</param>
		/// <param name="dataEntry">The data entry to which the actual value is linked.</param>
		void RemoveActualValue(ZenneTraSystem system, DataEntryBase dataEntry);

		/// <summary>
		/// Gets all binary items for a owner.
		/// </summary>
		/// <param name="ownerID">The id of the owner.</param>
		/// <returns>List of binary data.</returns>
		IEnumerable<byte[]> GetBlobItems(string ownerID);

		/// <summary>
		/// Change a system ID, which is used as AssetID for the deployment of the system. 
		/// </summary>
		/// <param name="system">The system for which the ID should be changed.</param>
		/// <param name="newID">The new system ID.</param>
		/// <returns>Returns TRUE = NewID is used by ZenneTra-Service = Move was successful; FALSE = move failed.</returns>
		bool ChangeSystemID(ZenneTraSystem system, string newID);

		/// <summary>
		/// Updates CAN Bus and Baudrate in Files if Selected Bustype is CAN.
		/// </summary>
		void UpdateProjectCanBusSettings();

		/// <summary>
		/// Execute a can command
		/// </summary>
		/// <param name="tabItem">identifier of the command tab, that will be shown in case of an error</param>
		/// <param name="command">the command that should be executed with a string parameter</param>
		/// <returns>return value of the executed command</returns>
		ConsoleResponse ExecuteCanCommand(string tabItem, string command);

		/// <summary>
		/// Gets a string with file dialog filter.
		/// </summary>
		/// <param name="initialDir">The initial directory.</param>
		/// <param name="fileTypes">The file types description.</param>
		/// <param name="fileExt">The file extensions.</param>
		/// <returns>The dialog string.</returns>
		string GetOpenFileName(string initialDir, string fileTypes, string fileExt);

		/// <summary>
		/// Gets a string with file dialog filter.
		/// </summary>
		/// <param name="initialDir">The initial directory.</param>
		/// <param name="fileTypes">The file types description.</param>
		/// <param name="fileExt">The file extensions.</param>
		/// <param name="fileName">The initial file name.</param>
		/// <returns>The dialog string.</returns>
		string GetSaveFileName(string initialDir, string fileTypes, string fileExt, string fileName);
	}
}
