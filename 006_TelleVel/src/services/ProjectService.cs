using CommonServiceLocator;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.model.files;
using lanbenia.wpfbase.messages;
using TelleVel.Models.DataStructures;
using Serilog;
using System;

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

        public void Receive(LoadProjectMessage message)
        {
            _projectService.Project = LoadProject(message.File);
        }
    }
}
