/*
 * View model for a memo widget that shows the string value of its data entry. A command flips the
 * widget between display and edit state. A placeholder text stands in while the value is null, and
 * the shown text is re-raised whenever the entry's Value changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.Properties;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.ViewModels.Widgets
{
    public class UCMemoViewModel : UCBaseViewModel, IUserControlViewModel
    {
        public UCMemoViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
        }
        /// <summary>
        /// Backing field for IsInEditState; widgets start outside edit state.
        /// </summary>
        bool isInEditState = false;
        #region Commands

        /// <summary>
        /// A new command is built on every get. Each execution flips IsInEditState.
        /// </summary>
        public RelayCommand EditMemoTextCommand => new(OnEditMemoTextCommand);
        #endregion Commands

        #region Properties

        /// <summary>
        /// Null when the module entry is not a MemoTextModuleEntry.
        /// </summary>
        public MemoTextModuleEntry MemoTextModuleEntry => ModuleEntry as MemoTextModuleEntry;

        /// <summary>
        /// Only a null Value shows the placeholder; an empty string is shown as it is.
        /// </summary>
        public string DataEntryValue => (DataEntry as DataEntry<string>).Value ?? Resources.UCMemoViewModel_DataEntryValue_Click_to_add_text_here;

        /// <summary>
        /// Gets or sets if the widget is currently in edit state or not.
        /// </summary>
        public bool IsInEditState
        {
            get => isInEditState;
            set
            {
                isInEditState = value;
                RaisePropertyChanged(nameof(IsInEditState));
            }
        }
        #endregion Properties
        #region Public methods

        /// <summary>
        /// Toggles the edit state.
        /// </summary>
        public void ToggleEditState() => IsInEditState = !IsInEditState;

        #endregion Public methods
        private void OnEditMemoTextCommand()
        {
            ToggleEditState();
        }

        protected override void OnDataEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);

            // nameof gives "Value", so this matches Value changes on the entry and refreshes the
            // displayed text.
            if (e.PropertyName == nameof(DataEntry<string>.Value))
            {
                RaisePropertyChanged(nameof(DataEntryValue));
            }
        }
    }
}
