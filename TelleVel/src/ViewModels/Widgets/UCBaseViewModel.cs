/*
 * Base view model for widgets that can be removed from the project tree. The constructor stores
 * the parent tree node, takes the shared dialog service and UI control service from
 * viewModelLocator, and subscribes to the UI control service's PropertyChanged event. Each change
 * on that service makes the remove command be re-evaluated. The handler stays attached until
 * Detach is called. After the user confirms, the remove command deletes the tree node from its
 * parent's list, detaches this widget, and then removes and disposes the module entry.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;
using lanbenia.techbase.general;

namespace TelleVel.ViewModels.Widgets
{
    public abstract class UCBaseViewModel : BaseControlViewModel, IUserControlViewModel, IDetachable, IControlsStateController
    {
        protected UCBaseViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry)
        {
            ParentViewModel = parentViewModel;
            DialogMessage = viewModelLocator.GlobalDialogMessage;
            UIControlService = viewModelLocator.UIControlService;
            // The service's event keeps a reference to this view model until Detach removes the
            // handler.
            UIControlService.PropertyChanged += SetEnableDisableControlsState;
        }

        #region Public overrides

        public override void Detach()
        {
            UIControlService.PropertyChanged -= SetEnableDisableControlsState;
            base.Detach();
        }

        #endregion Public overrides

        #region Protected Properties
        protected UIControlService UIControlService { get; }
        protected IDialogMessage DialogMessage { get; }
        #endregion Protected Properties

        public ModuleEntryTreeViewModel ParentViewModel { get; set; }

        #region Public Virtual Properties
        /// <summary>
        /// Derived widgets can override this; the base rule disables the context menu while
        /// commissioning mode is on.
        /// </summary>
        public virtual bool IsContextMenuEnabled() => !UIControlService.IsCommisioningMode;

        public bool ShowContextMenu { get; set; }
        /// <summary>
        /// A new command is built on every get. Raising PropertyChanged for this name therefore
        /// makes bindings fetch a fresh command that re-queries IsContextMenuEnabled.
        /// </summary>
        public virtual RelayCommand RemoveWidgetsCommand => new(OnRemoveWidgetsCommand, IsContextMenuEnabled);
        #endregion Public Virtual Properties

        #region Public Virtual Methods
        public virtual void SetEnableDisableControlsState(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This ignores which service property changed and re-raises the command on every
            // notification.
            RaisePropertyChanged(nameof(RemoveWidgetsCommand));
        }
        #endregion Public Virtual Methods

        #region Protected Virtual Methods
        protected virtual void OnRemoveWidgetsCommand()
        {
            if (DialogMessage.ShowQuestion(Resources.msgAreYouSure, Resources.msgDelete))
            {
                // The node is removed from its grandparent's ModuleTreeItems, which is the list
                // holding this widget's tree node.
                ParentViewModel.ParentViewModel.ModuleTreeItems.Remove(ParentViewModel);
                // The entry is captured before Detach, so that the removal and disposal act on the
                // entry this widget held when the command ran.
                var tmpModuleEntry = ModuleEntry;
                Detach();
                if (tmpModuleEntry != null)
                {
                    ProjectService.RemoveModuleEntry(tmpModuleEntry);
                    tmpModuleEntry.Dispose();
                }
            }
        }
        #endregion Protected Virtual Methods
    }
}
