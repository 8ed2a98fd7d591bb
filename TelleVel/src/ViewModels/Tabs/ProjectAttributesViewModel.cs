/*
 * Backs the attribute table of the loaded project. The project and its attributes are read from
 * the project service at construction and again each time the service raises a change of Project
 * while it has a project. Finishing a cell edit only sets the service's dirty flag. Editing is
 * turned off while the UI control service is in commissioning mode, and this is rechecked on each
 * of its property changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;

namespace TelleVel.ViewModels.Tabs
{
    public class ProjectAttributesViewModel : ViewModelBase
    {
        private bool isTabEnabled;
        private IProjectService projectService;
        private ZenneTraProject project;
        private List<KeyValuePair> attributes;

        public ProjectAttributesViewModel(IProjectService projectService)
        {
            ProjectService = projectService;
            Project = projectService.Project;
            // Removing the handler before adding it keeps at most one subscription of this method
            // on the service; the same pattern is used for the UI control service below.
            ProjectService.PropertyChanged -= OnProjectServiceProjectPropertyChanged;
            ProjectService.PropertyChanged += OnProjectServiceProjectPropertyChanged;
            // With no loaded project, Attributes stays null until a Project change arrives.
            if (Project != null)
            {
                Attributes = Project.Attributes;
            }

            // The UI control service is taken from a locator instance rather than passed into the
            // constructor.
            var viewModelLocator = new ViewModelLocator();
            UIControlService = viewModelLocator.UIControlService;
            viewModelLocator.UIControlService.PropertyChanged -= SetEnableDisableControlsState;
            viewModelLocator.UIControlService.PropertyChanged += SetEnableDisableControlsState;

            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }

        public bool IsTabEnabled
        {
            get { return isTabEnabled; }
            set
            {
                isTabEnabled = value;
                RaisePropertyChanged();
            }
        }
        public UIControlService UIControlService { get; set; }

        public ZenneTraProject Project
        {
            get { return project; }
            set
            {
                project = value;
                RaisePropertyChanged();
            }
        }

        public List<KeyValuePair> Attributes
        {
            get => attributes;
            set
            {
                attributes = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OnCellEditEnding
        {
            get => new RelayCommand(CellEditEnding);

        }

        private IProjectService ProjectService
        {
            get { return projectService; }
            set
            {
                projectService = value;
                RaisePropertyChanged();
            }
        }

        private void CellEditEnding()
        {
            ProjectService.HasChanged = true;
        }

        private void OnProjectServiceProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the Project property are handled.
            if (e.PropertyName != "Project")
            {
                return;
            }
            
            // If the service reports no project, the handler returns without touching Project or
            // Attributes.
            if (!ProjectService.HasProject)
            {
                return;
            }

            Project = ProjectService.Project;
            if (Project != null)
            {
                Attributes = Project.Attributes;
            }            
        }

        private void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            // Recomputed on every property change of the UI service, so the tab becomes editable
            // again as soon as commissioning mode ends.
            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }
    }
}
