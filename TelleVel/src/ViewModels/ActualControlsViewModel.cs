/*
 * Wraps one actual-value module entry of a group in a view model. It builds the matching control
 * view model, forwards that control's copy and remove requests, and mirrors the control's
 * visibility into a context-menu flag. The constructor subscribes to the UI control service and to
 * the inner control's events. Detach undoes those subscriptions and detaches the inner control, so
 * it has to run before an instance is dropped. Copy puts a cloned entry on the Windows Forms
 * clipboard under a named format, and remove asks for confirmation before taking the entry out of
 * the parent group's model and disposing it. The properties command and drag-and-drop are disabled
 * while the UI control service reports commissioning mode.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Common;
using TelleVel.Models;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelleVel.ViewModels
{
    public class ActualControlsViewModel : BaseControlViewModel
    {
        private bool isActualValueControlContextMenuVisible;
        /// <summary>
        /// Resolved once at construction; its AutoRefreshHelp flag is read on every control click
        /// to decide whether a help topic is sent.
        /// </summary>
        private readonly lanbenia.pnds.service.help.IHelpService _helpService;

        public ActualControlsViewModel(ZenneTraActualValueModuleEntry entry, ActualGroupsViewModel group) : base(entry)
        {
            this._helpService = CommonServiceLocator.ServiceLocator.Current.GetInstance<lanbenia.pnds.service.help.IHelpService>() as lanbenia.pnds.service.help.IHelpService;

            this.UIControlService = viewModelLocator.UIControlService;
            // Needed so a change of commissioning mode is re-raised as a change of
            // IsEnabledDragAndDrop; Detach removes this handler again.
            this.UIControlService.PropertyChanged += this.OnUiControlServicePropertyChanged;

            this.DialogMessageService = viewModelLocator.GlobalDialogMessage;
            // With a null entry nothing below runs, so ModuleEntry, ParentGroup and
            // ActualValueControl stay unset; Detach checks ActualValueControl for null before
            // unhooking it.
            if (entry != null)
            {
                this.ModuleEntry = entry;
                this.ParentGroup = group;
                // ControlFactory reads ModuleEntry, so ModuleEntry must be assigned first; an
                // Unknown or unmapped control type throws here and no instance is created.
                this.ActualValueControl = this.ControlFactory();

                this.ActualValueControl.RemoveControl += this.ActualValueControl_RemoveControl;
                this.ActualValueControl.CopyParameter += this.ActualValueControl_CopyParameter;

                this.ActualValueControl.PropertyChanged += this.ActulValueControlPropertyChanged;
                // Initial copy of the control's visibility; afterwards
                // ActulValueControlPropertyChanged keeps the flag in step.
                this.IsActualValueControlContextMenuVisible = this.ActualValueControl.IsControlVisible;
            }
        }

        private void ActualValueControl_CopyParameter(object sender, EventArgs e)
        {
            this.OnCopyActualValueParameter();
        }

        private void ActualValueControl_RemoveControl(object sender, EventArgs e)
        {
            this.OnRemoveActualValueParameter();
        }

        /// <summary>
        /// Unhooks the service and the control's events before detaching the control itself, then
        /// lets the base class detach.
        /// </summary>
        public override void Detach()
        {
            this.UIControlService.PropertyChanged -= this.OnUiControlServicePropertyChanged;
            if (this.ActualValueControl != null)
            {
                this.ActualValueControl.RemoveControl -= this.ActualValueControl_RemoveControl;
                this.ActualValueControl.CopyParameter -= this.ActualValueControl_CopyParameter;
                this.ActualValueControl.PropertyChanged -= this.ActulValueControlPropertyChanged;

                this.ActualValueControl.Detach();
            }

            base.Detach();
        }

        #region properties
        protected UIControlService UIControlService
        {
            get;
            set;
        }

        protected Dialogs.IDialogMessage DialogMessageService
        {
            get;
            set;
        }

        public bool IsEnabledDragAndDrop
        {
            get { return !this.UIControlService.IsCommisioningMode; }
        }

        /// <summary>
        /// Each read of a command property returns a new RelayCommand; its CanExecute is false
        /// while in commissioning mode.
        /// </summary>
        public RelayCommand PropertiesActualValuesControlsCommand { get { return new RelayCommand(this.OnPropertiesActualValuesControls, this.IsEnabledDragAndDropMethod); } }
        public RelayCommand ActualValueControlClickCommand { get { return new RelayCommand(this.OnActualValueControlClick); } }

        public ActualGroupsViewModel ParentGroup
        {
            get;
        }
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsActualValueControlContextMenuVisible
        {
            get => this.isActualValueControlContextMenuVisible; set
            {
                this.isActualValueControlContextMenuVisible = value;
                this.RaisePropertyChanged(nameof(this.IsActualValueControlContextMenuVisible));
            }
        }


        public RelayCommand CopyActualValueParameterCommand { get { return new RelayCommand(this.OnCopyActualValueParameter); } }
        public RelayCommand RemoveActualValueParameterCommand { get { return new RelayCommand(this.OnRemoveActualValueParameter); } }
        public ActualBaseControlsViewModel ActualValueControl { get; }

        /// <summary>
        /// Evaluates to null when ModuleEntry is not a ZenneTraActualValueModuleEntry.
        /// </summary>
        public ZenneTraActualValueModuleEntry ZenneTraActualValueModuleEntry => this.ModuleEntry as ZenneTraActualValueModuleEntry;

        private bool IsEnabledDragAndDropMethod() { return !this.UIControlService.IsCommisioningMode; }
        #endregion

        /// <summary>
        /// Maps the entry's ControlType to one of four control view models, each built from the
        /// same entry; Unknown and any other value throw ArgumentOutOfRangeException.
        /// </summary>
        private ActualBaseControlsViewModel ControlFactory()
        {
            switch (this.ZenneTraActualValueModuleEntry.ControlType)
            {
                case ActualValuesControlTypeEnum.StandardTextControl:
                    return new ActualValues.TextActualValuesControlViewModel(this.ModuleEntry as ZenneTraActualValueModuleEntry);
                case ActualValuesControlTypeEnum.Led1Control:
                    return new ActualValues.Led1ActualValuesControlViewModel(this.ModuleEntry as ZenneTraActualValueModuleEntry);
                case ActualValuesControlTypeEnum.Led8Control:
                    return new ActualValues.Led8ActualValuesControlViewModel(this.ModuleEntry as ZenneTraActualValueModuleEntry);
                case ActualValuesControlTypeEnum.TextValuesControl:
                    return new ActualValues.MonitorTextValuesControlViewModel(this.ModuleEntry as ZenneTraActualValueModuleEntry);
                case ActualValuesControlTypeEnum.Unknown:
                default:
                    throw new ArgumentOutOfRangeException("Invalid Actual Value Control Type.");
            }
        }

        private void ActulValueControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of IsControlVisible is copied across; all other property changes of
            // the control are ignored.
            if (e.PropertyName == nameof(this.ActualValueControl.IsControlVisible))
            {
                this.IsActualValueControlContextMenuVisible = this.ActualValueControl.IsControlVisible;
            }
        }

        private void OnPropertiesActualValuesControls()
        {
            this.ActualValueControl.OpenPropertiesDialog(true);
        }

        /// <summary>
        /// Opens the properties dialog, then sends the entry's help topic through the default
        /// messenger with token "ShowHelpByIndex", but only if the topic is non-empty and the help
        /// service auto-refreshes help.
        /// </summary>
        private void OnActualValueControlClick()
        {
            string helpTopicIndex = this.ModuleEntry.HelpTopicIndex;

            this.ActualValueControl.OpenPropertiesDialog(false);

            if (helpTopicIndex != null && !string.IsNullOrEmpty(helpTopicIndex))
            {
                if (this._helpService.AutoRefreshHelp)
                {
                    Messenger.Default.Send(new NotificationMessage<string>(helpTopicIndex, "ShowHelpByIndex"));
                }
            }
        }

        private void OnCopyActualValueParameter()
        {
            // The format name must equal the one ActualGroupsViewModel uses when pasting, or
            // pasted data is not found.
            DataFormats.Format format = DataFormats.GetFormat("ActualValuesControl");

            // Clones the entry and attaches its data entry to the clone, so the clipboard holds a
            // separate object rather than the live entry.
            var newEntry = (this.ModuleEntry.Clone(null, false) as ZenneTraActualValueModuleEntry).WithDataEntry(this.ModuleEntry.DataEntry, false);
            DataObject dta = new DataObject(format.Name, newEntry);
            System.Windows.Forms.Clipboard.SetDataObject(dta);
        }

        /// <summary>
        /// Uses the typed view of ModuleEntry, so nothing happens if the entry is of another type
        /// or the user answers no. The entry is removed from the parent group's model before it is
        /// disposed. When the group then reports an ActualValuesModuleEntries change,
        /// ActualGroupsViewModel rebuilds its controls and detaches this instance.
        /// </summary>
        private void OnRemoveActualValueParameter()
        {
            var entry = this.ZenneTraActualValueModuleEntry;

            if (entry != null)
            {
                if (this.DialogMessageService.ShowQuestion(Properties.Resources.msgAreYouSure, Properties.Resources.msgDelete))
                {
                    this.ParentGroup.Group.RemoveActualValueModuleEntry(entry);
                    entry.Dispose();
                }
            }
        }

        /// <summary>
        /// Forwards only the commissioning-mode change; the RelayCommands re-evaluate CanExecute on
        /// their own.
        /// </summary>
        private void OnUiControlServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.UIControlService.IsCommisioningMode))
            {
                this.RaisePropertyChanged(nameof(this.IsEnabledDragAndDrop));
            }
        }
    }
}
