using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DorlaDor;
using lanbenia.pnds.core;
using TelleVel.Properties;

namespace TelleVel.Data
{
    /// <summary>
    /// Joins the project to the bus: the connect button of the project tree opens or closes the
    /// selected adapter, after which the bus keeps the project's systems connected. Changes of
    /// the bus service are passed on under this service's property names.
    /// </summary>
    public class ZenneTraService : IZenneTraService
    {
        public ZenneTraService(IProjectService projectService, ICommService commService)
        {
            ProjectService = projectService;
            CommService = commService;
            CommService.PropertyChanged += OnCommServicePropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IProjectService ProjectService { get; }

        public ICommService CommService { get; }

        public string AdapterName => CommService.Adapter?.Name ?? string.Empty;

        public string PnDSPath => AppConfig.Paths.ProjectFolder;

        public string InterfaceName => CommService.SelectedBusType.AsString();

        public bool IsConnected => CommService.IsAdapterConnected;

        public bool CanConnect => CommService.Adapter != null;

        /// <summary>
        /// Connects the selected adapter, or disconnects it when it is connected. Throws
        /// InvalidOperationException when there is no adapter or it does not connect.
        /// </summary>
        public void OpenConnection()
        {
            if (CommService.IsAdapterConnected)
            {
                CloseConnection();
                return;
            }
            if (!CanConnect || !CommService.ConnectSelectedAdapter())
            {
                // A failed adapter may be gone: the list is rebuilt.
                CommService.ScanAdapters();
                throw new InvalidOperationException(Resources.CommService_SelectAdapter_Adapter_not_found_);
            }
        }

        public void CloseConnection()
        {
            CommService.DisconnectAdapter();
        }

        public void LoadProject(string fileName)
        {
            ProjectService.OpenProjectFromFile(fileName);
        }

        public void LoadLastProject()
        {
            string lastProject = ProjectService.GetLastAccessedProjects(1).FirstOrDefault();
            if (!string.IsNullOrEmpty(lastProject))
            {
                LoadProject(lastProject);
            }
        }

        private void OnCommServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ICommService.IsAdapterConnected):
                    NotifyPropertyChanged(nameof(IsConnected));
                    break;
                case nameof(ICommService.Adapter):
                    NotifyPropertyChanged(nameof(AdapterName));
                    NotifyPropertyChanged(nameof(CanConnect));
                    break;
                case nameof(ICommService.SelectedBusType):
                    NotifyPropertyChanged(nameof(InterfaceName));
                    NotifyPropertyChanged(nameof(CanConnect));
                    break;
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
