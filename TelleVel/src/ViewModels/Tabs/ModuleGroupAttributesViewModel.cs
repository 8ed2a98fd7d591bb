/*
 * Backs the attribute table of the current module group. The group and its attribute list are
 * taken from the project service on construction, and again whenever that service reports that
 * CurrentModuleGroup changed. Cell edits only mark the project as changed. Editing is enabled only
 * while the UI control service is not in commissioning mode, and this is rechecked on every
 * property change of that service.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;

namespace TelleVel.ViewModels.Tabs
{
	public class ModuleGroupAttributesViewModel : ViewModelBase
	{
		private bool isTabEnabled;
		private IProjectService projectService;
        private ZenneTraModulesGroup moduleGroup;
		private List<KeyValuePair> attributes;

        public ModuleGroupAttributesViewModel(IProjectService projectService)
        {
            ProjectService = projectService;

            ModuleGroup = ProjectService.CurrentModuleGroup;
            // The read is null-conditional, so Attributes stays null when there is no current
            // group.
            Attributes = ModuleGroup?.Attributes;

            var viewModelLocator = new ViewModelLocator();
            UIControlService = viewModelLocator.UIControlService;
            // The handler runs on every property change of the UI service, not only on the
            // commissioning flag; recomputing gives the same result when other properties change.
            viewModelLocator.UIControlService.PropertyChanged += SetEnableDisableControlsState;
            ProjectService.PropertyChanged += ProjectServicePropertyChanged;

            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }

		private void ProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "CurrentModuleGroup")
			{
				return;
			}

			ModuleGroup = ProjectService.CurrentModuleGroup;

			Attributes = ModuleGroup?.Attributes;
		}

        public ZenneTraModulesGroup ModuleGroup
        {
            get => moduleGroup;
            set
            {
                moduleGroup = value;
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

        public ICommand OnCellEditEnding
        {
            get
            {
                return new RelayCommand(CellEditEnding);
            }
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
            // Only the project's dirty flag is set here; this method does not touch the attribute
            // values themselves.
            ProjectService.HasChanged = true;
        }

        private void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            IsTabEnabled = !UIControlService.IsCommisioningMode;
        }
    }
}
