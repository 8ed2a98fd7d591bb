/*
 * Drives a two-page dialog for adding a parameter to a group. Page 1 gathers the selected data
 * entries from another view model over the MvvmLight messenger, and page 2 records which display
 * control was picked. Finishing maps that control to a ModuleEntryType and raises CloseRequested.
 * Messenger notifications toggle ButtonNextEnabled or advance the page, while the Next command's
 * can-execute check gates each page and updates the caption. ActivePage is the shared state that
 * all these commands read and change.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Models.DataEntries;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Widgets.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TelleVel.ViewModels.Dialogs
{
    public class ParametersWizardViewModel : ViewModelBase, IDialogRequestClose, IDetachable
    {
        public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        #region Members
        private ObservableCollection<DataEntryBase> dataEntryCollection = new ObservableCollection<DataEntryBase>();

        /// <summary>
        /// Number of wizard pages. Page 1 collects data entries and page 2 picks the display
        /// control; on page 2 the Next button reads Finish.
        /// </summary>
        private readonly int pageNum = 2;


        private string buttonNextButtonCaption = Properties.Resources.ParametersWizardViewModel_buttonNextButtonCaption_Next;

        private int activePage = 1;
        private bool _buttonNextEnabled = false;
        private Type selectedComplexControl;

        #endregion

        #region ctor
        /// <summary>
        /// FinishCommand closes the dialog with a positive result through CloseRequested.
        /// Registering for NotificationMessage lets the data grid enable Next and trigger it on a
        /// double click.
        /// </summary>
        public ParametersWizardViewModel()
        {
            FinishCommand = new ActionDlgCommand(p =>
            {
                CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
            });

            ChangeNextButtonText();
            MessengerInstance.Register<NotificationMessage>(this, NotificationReceived);
        }


        /// <summary>
        /// ViewModelBase.Cleanup unregisters this instance from the messenger, so
        /// NotificationReceived stops firing after detach.
        /// </summary>
        public void Detach()
        {
            Cleanup();    
        }
        #endregion

        #region Properties
        public ObservableCollection<DataEntryBase> DataEntryCollection
        {
            get => dataEntryCollection;
            set
            {
                dataEntryCollection = value;
                RaisePropertyChanged("DataEntryCollection");
                RaisePropertyChanged("ButtonNextEnabled");
            }
        }

        public DataEntryBase DataEntry
        {
            get => DataEntryCollection.FirstOrDefault();
        }

        public string ButtonNextCaption
        {
            get => buttonNextButtonCaption;
            set
            {
                if (value == buttonNextButtonCaption) return;
                buttonNextButtonCaption = value;
                RaisePropertyChanged("ButtonNextCaption");
            }
        }

        public bool ButtonNextEnabled
        {
            get => _buttonNextEnabled;
            set
            {
                _buttonNextEnabled = value;
                RaisePropertyChanged("ButtonNextEnabled");
            }
        }

        public int ActivePage
        {
            get => activePage;
            set
            {
                if (value == activePage) return;
                activePage = value;
                RaisePropertyChanged("ActivePage");
            }
        }

        public Type SelectedComplexControl
        {
            get => selectedComplexControl;
            private set 
            { 
                selectedComplexControl = value;
                RaisePropertyChanged("SelectedComplexControl");
            }
        }

        #endregion

        #region ICommands
        /// <summary>
        /// Each read of these command properties builds a new RelayCommand, and a binding keeps
        /// whichever instance it read.
        /// </summary>
        public ICommand NextCommand => new RelayCommand(OnNextCommand, CanExecuteOnNextCommand);

        public ICommand PrevCommand => new RelayCommand(OnPrevCommand, CanExecuteOnPrevCommand);

        public ICommand FinishCommand { get; }

        public RelayCommand<object> ChangeControlCommand => new RelayCommand<object>(OnChangeControlCommand);  

        public ICommand ControlsListDoubleClickCommand => new RelayCommand(OnControlsListDoubleClickCommand);

        #endregion

        public string GroupName { get; internal set; }

        public string WindowCaption => string.Format(Properties.Resources.ParametersWizardViewModel_WindowCaption_Add_parameter_to_____0___group, GroupName);

        public bool IsSliderEnabled { get; set; }


        public bool IsTextBoxEnabled { get; set; }

        public bool IsComboBoxEnabled { get; set; }

        public bool IsYesNoEnabled { get; set; }

        public ModuleEntryType ModuleType { get; private set; }

        #region Methods

        /// <summary>
        /// Callback for the request that OnNextCommand sends. It refills the existing collection
        /// instead of replacing it, so no DataEntryCollection change notification is raised and
        /// bindings keep the same object.
        /// </summary>
        public void GetSelectedObjectDictionEntry(ObservableCollection<DataEntryBase> selectedDataEntry)
        {
            DataEntryCollection.Clear();
            foreach (DataEntryBase odd in selectedDataEntry)
            {
                DataEntryCollection.Add(odd);
            }
        }

        private void NotificationReceived(NotificationMessage notificationMessage)
        {

            // Notifications are matched by exact string, and any other text is ignored.
            switch (notificationMessage.Notification)
            {
                case "ODDataGridDoubleClickCommand":
                    OnNextCommand();
                    break;
                case "OdElementsSelected":
                    ButtonNextEnabled = true;
                    break;
                case "OdNoElementsSelected":
                    ButtonNextEnabled = false;
                    break;
            }
        }
        #endregion

        #region Commads

        private void OnPrevCommand()
        {
            ActivePage--;
            ChangeNextButtonText();
        }

        private bool CanExecuteOnPrevCommand()
        {
            return activePage > 1;
        }

        /// <summary>
        /// On page 1 this sends a callback message asking for the selected entries. The messenger
        /// delivers it synchronously, so the count check right after sees whatever the recipient
        /// supplied, and an empty result keeps the wizard on page 1. On the last page, Next acts as
        /// Finish.
        /// </summary>
        private void OnNextCommand()
        {
            if (ActivePage < pageNum)
            {
                if (ActivePage == 1)
                {
                    MessengerInstance.Send(new NotificationMessageAction<ObservableCollection<DataEntryBase>>("GetSelectedObjectDictionEntry", GetSelectedObjectDictionEntry));
                    if (DataEntryCollection == null || DataEntryCollection.Count == 0) return;
                    DeterminesDataEntryType();
                }
                ActivePage++;
                ChangeNextButtonText();
            }
            else
            {
                OnFinishWizzard();
            }
        }

        /// <summary>
        /// Closes only when the chosen control type maps to a module type. The page is reset to 1
        /// first, and the FinishCommand handler ignores the argument passed to it.
        /// </summary>
        private void OnFinishWizzard()
        {

            if (DetermineModuleType())
            {
                ActivePage = 1;
                FinishCommand.Execute(new DialogCloseRequestEventArgs(true)); 
            }
        }

        /// <summary>
        /// Maps the chosen control's simple type name, without namespace, to a ModuleEntryType:
        /// UCReadOnly gives SimpleTextBox and UCColoredKeyValueListControl gives
        /// ReadOnlyTableViewControl. Unknown names return false and leave ModuleType unchanged.
        /// </summary>
        private bool DetermineModuleType()
        {
            bool bRetVal = false;

            if (SelectedComplexControl != null)
            {
                var name = SelectedComplexControl.Name;
                switch (name)
                {
                    case "UCComboBox":
                        ModuleType = ModuleEntryType.ComboBox;
                        bRetVal = true;
                        break;
                    case "UCTextBox":
                        ModuleType = ModuleEntryType.TextBox;
                        bRetVal = true;
                        break;
                    case "UCBitControl":
                        ModuleType = ModuleEntryType.BitControl;
                        bRetVal = true;
                        break;
                    case "UCListBoxMaskControl":
                        ModuleType = ModuleEntryType.ListBoxMaskControl;
                        bRetVal = true;
                        break;
                    case "UCReadOnly":
                        ModuleType = ModuleEntryType.SimpleTextBox;
                        bRetVal = true;
                        break;
                    case "UCReadOnlyKeyValueListControl":
                        ModuleType = ModuleEntryType.ReadOnlyKeyValueList;
                        bRetVal = true;
                        break;
                    case "UCColoredKeyValueListControl":
                        ModuleType = ModuleEntryType.ReadOnlyTableViewControl;
                        bRetVal = true;
                        break;
                    default:
                        bRetVal = false;
                        break; 
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The activePage &lt; 3 check holds on pages 1 and 2. Page 1 always passes because
        /// IsDataEntrySelected returns true, while page 2 needs a chosen control. Each query also
        /// refreshes the button caption as a side effect.
        /// </summary>
        private bool CanExecuteOnNextCommand()
        {
            bool bRetVal = ((activePage < pageNum + 1) ? true : false);
            ChangeNextButtonText();

            switch (ActivePage)
            {
                case 1:
                    bRetVal = bRetVal && IsDataEntrySelected();
                    break;
                case 2:
                    bRetVal = bRetVal && IsModuleEntrySelected();
                    break;
                default:
                    break;
            }
            return bRetVal;
        }

        private void ChangeNextButtonText()
        {
            ButtonNextCaption = ActivePage == pageNum ? Properties.Resources.ActualValuesWizardViewModel_ChangeNextButtonText_Finish : Properties.Resources.ParametersWizardViewModel_buttonNextButtonCaption_Next;
        }


        /// <summary>
        /// Runs each time Next leaves page 1 and enables only the text box option.
        /// </summary>
        private void DeterminesDataEntryType()
        {
            IsTextBoxEnabled = true;
            IsComboBoxEnabled = false;
            IsSliderEnabled = false;
            IsYesNoEnabled = false;
        }

        private bool IsDataEntrySelected()
        {
            return true;
        }

        private bool IsModuleEntrySelected()
        {
            return SelectedComplexControl != null;
        }
        #endregion

        /// <summary>
        /// Expects a ContentControl whose Content is a Panel with at least two children. The type
        /// of the second child becomes SelectedComplexControl, which DetermineModuleType later maps
        /// by name. Any other shape makes the casts or the index throw.
        /// </summary>
        private void OnChangeControlCommand(object selectedControl)
        {
            if (selectedControl != null)
            {
                var sp = (System.Windows.Controls.ContentControl)selectedControl;
                var spchildren = ((System.Windows.Controls.Panel)sp.Content).Children;

                if (spchildren != null && spchildren[1] != null)
                {
                    SelectedComplexControl = spchildren[1].GetType();

                }
            }
        }

        /// <summary>
        /// Same as Next, so on page 2 a double click finishes the wizard when a known control is
        /// selected.
        /// </summary>
        private void OnControlsListDoubleClickCommand()
        {
            OnNextCommand();
        }
    }
}
