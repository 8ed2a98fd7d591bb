/*
 * Opens a project when a LoadProjectMessage arrives. The file is imported through the older
 * Data.ProjectService, a system device is made for each system from its descriptor and object
 * dictionary, and that service's project, file name and flags are then set. Setting IsActive in
 * the constructor registers this class for the message with its messenger. A failure at any step
 * is logged and shown in a message box, and the recent list is updated only after a successful
 * load.
 */
using CommonServiceLocator;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.model.files;
using lanbenia.pnds.service.files;
using lanbenia.wpfbase.messages;
using TelleVel.Models.DataStructures;
using Serilog;
using System;
using System.Windows;

namespace TelleVel.services
{
    public class ProjectService : ObservableRecipient, IRecipient<LoadProjectMessage>
    {
        NprjFile _projectFile { get; set; }

        Data.ProjectService _projectService { get; }

        public NprjFile ProjectFile 
        { 
            get => _projectFile; 
            private set => _projectFile = value;
        }


        public ProjectService()
        {
            IsActive = true;
            // Every load goes through this service; this class keeps nothing of the project
            // besides ProjectFile.
            _projectService = ServiceLocator.Current.GetInstance<Data.ProjectService>();

            if (_projectService == null)
            {
                throw new Exception("Unable to load old project Service");
            }
        }

        private ZenneTraProject LoadProject(NprjFile projectFile)
        {

            ZenneTraProject project = _projectService.DbManager.ImportFromFile<ZenneTraProject>(projectFile.FilePath);
            _projectService.IsProjectMigrated = _projectService.DbManager.IsProjectMigrated;
            foreach (ZenneTraSystem sys in project.Systems)
            {
                try
                {
                    // A failing device creation is logged and rethrown, which aborts the whole
                    // load before the file name, IsNewProject and ProjectFile are set.
                    sys.SystemDevice = _projectService.CommService.NewSystemDevice(sys.DeviceDecriptor, sys.GetObjectDicitionaryAsString());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, Properties.Resources.ProjectService_OpenProjectFromFile_Creation_of_system_device_fails_);
                    throw;
                }
            }

            _projectService.IsNewProject = false;
            _projectService.ProjectFileName = projectFile.FilePath;
            ProjectFile = projectFile;

            return project;
        }

        /// <summary>
        /// Loads the project file and adds it to the recent projects; a file that cannot be loaded
        /// (moved, not a project) is reported and the open project stays.
        /// </summary>
        public void Receive(LoadProjectMessage message)
        {
            try
            {
                _projectService.Project = LoadProject(message.File);
                ServiceLocator.Current.GetInstance<RecentProjectsManagementService>().AddRecentFile(message.File);
            }
            catch (Exception ex)
            {
                // The file path serves as the log message and as the message box title.
                Log.Error(ex, message.File.FilePath);
                WeakReferenceMessenger.Default.Send(new DisplayMessageBoxMessage(ex.Message, message.File.FilePath, MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }
    }
}
