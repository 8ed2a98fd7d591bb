/*
 * Contract joining the project service with the comm service: adapter and interface names,
 * connection state, and opening or closing the connection, with change notification.
 */
using System.ComponentModel;
using System.Windows.Controls;
using TelleVel.Enums;
using TelleVel.Common;
using GalaSoft.MvvmLight;

namespace TelleVel.Data
{
	public interface IProjectCommService : INotifyPropertyChanged
	{
		IProjectService ProjectService { get; }

		ICommService CommService { get; }

		string AdapterName { get; }
		string InterfaceName { get; }

		bool IsConnected { get; }
		bool CanConnect { get; }

		void OpenConnection();
		void CloseConnection();
	}
}
