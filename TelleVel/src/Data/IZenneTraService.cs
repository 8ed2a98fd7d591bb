using System.ComponentModel;

namespace TelleVel.Data {
	public interface IZenneTraService : INotifyPropertyChanged {
		/// <summary>
		/// Gets the ProjectService
		/// </summary>
		IProjectService ProjectService { get; }

		/// <summary>
		/// Gets the CommService
		/// </summary>
		ICommService CommService { get; }

		/// <summary>
		/// Gets the configured CAN adapter name
		/// </summary>
		string AdapterName { get; }

		/// <summary>
		/// Gets the configured PnDS path
		/// </summary>
		string PnDSPath { get; }

		/// <summary>
		/// Gets the configured interface name
		/// </summary>
		string InterfaceName { get; }

		/// <summary>
		/// Gets whether bus is connected or not.
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Gets whether it's possible to currently connect or not.
		/// </summary>
		bool CanConnect { get; }

		/// <summary>
		/// Opens connection to Bus.
		/// </summary>
		void OpenConnection();

		/// <summary>
		/// Closes connection to Bus.
		/// </summary>
		void CloseConnection();

		/// <summary>
		/// Load a project from a file.
		/// </summary>
		/// <param name="fileName">The file name of the file to load.</param>
		void LoadProject(string fileName);

		/// <summary>
		/// Loads the last accessed project.
		/// </summary>
		void LoadLastProject();
	}
}
