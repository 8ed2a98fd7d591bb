/*
 * Runs a two-page wizard: ActivePage moves between 1 and 2 through the Next and Prev commands, and
 * the Next caption turns to Finish on the last page. Leaving page 1 sends a
 * GetSelectedObjectDictionEntry message with a callback, so whichever receiver answers fills
 * DataEntryCollection. The page advances only if that collection is non-null afterwards. On page 2
 * a control is picked from a list, and the type name of its inner element is mapped to an
 * ActualValuesControlTypeEnum. Next on the last page resets to page 1 and raises CloseRequested
 * with true, and an ODDataGridDoubleClickCommand notification acts like Next.
 */
namespace TelleVel.ViewModels.Dialogs;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.wpfbase.dialogs;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Widgets.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Properties;

public class ActualValuesWizardViewModel : ViewModelBase, IDialogRequestClose, IDetachable
{
    /// <summary>
    /// Number of the last page; pages count from 1, so ActivePage stays within 1 to 2 through the
    /// commands.
    /// </summary>
    private readonly int pageNum = 2;

    private ObservableCollection<DataEntryBase> dataEntryCollection = new();
    private string buttonNextButtonCaption = Resources.ParametersWizardViewModel_buttonNextButtonCaption_Next;
    private int activePage = 1;
    private Type selectedComplexControl;

    public ActualValuesWizardViewModel()
    {
        this.FinishCommand = new ActionDlgCommand(
            p =>
        {
            this.CloseRequested?.Invoke(
                this,
                new DialogCloseRequestEventArgs(true));
        });
        // Sets the caption for the starting page, so it shows Next before any command runs.
        this.ChangeNextButtonText();

        // Receives every NotificationMessage sent on this messenger, and the handler filters by
        // text. Cleanup in Detach unregisters this instance.
        this.MessengerInstance.Register<NotificationMessage>(this, this.ODDataGridDoubleClickCommand);
    }

    public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

    public ObservableCollection<DataEntryBase> DataEntryCollection
    {
        get => this.dataEntryCollection;
        set
        {
            this.dataEntryCollection = value;
            this.RaisePropertyChanged(nameof(this.DataEntryCollection));
        }
    }

    public DataEntryBase DataEntry
    {
        // The first selected entry, or null when the collection is empty.
        get => this.DataEntryCollection.FirstOrDefault();
    }

    public string ButtonNextCaption
    {
        get => this.buttonNextButtonCaption;

        set
        {
            if (value != this.buttonNextButtonCaption)
            {
                this.buttonNextButtonCaption = value;
                this.RaisePropertyChanged(nameof(this.ButtonNextCaption));
            }
        }
    }

    public int ActivePage
    {
        get => this.activePage;
        set
        {
            if (value != this.activePage)
            {
                this.activePage = value;
                this.RaisePropertyChanged(nameof(this.ActivePage));
            }
        }
    }

    public bool IsVisibleControl
    {
        get
        {
            // True when no entry has ValueType OS, so an empty collection gives true. Replacing
            // the collection does not raise this property, so GetSelectedObjectDictionEntry raises
            // it.
            var isVisible = this.DataEntryCollection.ToList().Find(x => x.ValueType == ObjectEntryDataType.OS) == null;
            return isVisible;
        }
    }

    public Type SelectedComplexControl
    {
        get => this.selectedComplexControl;

        set
        {
            this.selectedComplexControl = value;
            this.RaisePropertyChanged(nameof(this.SelectedComplexControl));
        }
    }

    public ActualValuesControlTypeEnum SelectedControlType
    {
        get
        {
            // Matches only the short type name. For example, a picked control of type
            // Led8ActualValues gives Led8Control, and any other name gives Unknown.
            // SelectedComplexControl must be set before this is read.
            switch (this.SelectedComplexControl.Name)
            {
                case "TextActualValues":
                    return ActualValuesControlTypeEnum.StandardTextControl;

                case "Led1ActualValues":
                    return ActualValuesControlTypeEnum.Led1Control;

                case "Led8ActualValues":
                    return ActualValuesControlTypeEnum.Led8Control;

                case "MonitorTextValuesControl":
                    return ActualValuesControlTypeEnum.TextValuesControl;

                default: return ActualValuesControlTypeEnum.Unknown;
            }
        }
    }

    // Commands

    public ICommand NextCommand => new RelayCommand(this.OnNextCommand, this.CanExecuteOnNextCommand);

    public ICommand PrevCommand => new RelayCommand(this.OnPrevCommand, this.CanExecuteOnPrevCommand);

    public RelayCommand<object> ChangeControlCommand => new(this.OnChangeControlCommand);

    public ICommand ControlsListDoubleClickCommand => new RelayCommand(this.OnControlsListDoubleClickCommand);

    public ICommand FinishCommand { get; }

    public string WindowCaption => Resources.ActualValuesWizardViewModel_WindowCaption_Add_Monitoring_Parameter;

    /// <summary>
    /// Detaches this instance.
    /// </summary>
    public void Detach()
    {
        this.Cleanup();
    }

    public void GetSelectedObjectDictionEntry(ObservableCollection<DataEntryBase> selectedDataEntry)
    {
        this.DataEntryCollection = selectedDataEntry;
        // Raised here because IsVisibleControl depends on the new collection and has no setter of
        // its own.
        this.RaisePropertyChanged(nameof(this.IsVisibleControl));
    }

    private void ODDataGridDoubleClickCommand(NotificationMessage notificationMessage)
    {
        // Only this notification text moves the wizard; other NotificationMessages are ignored.
        if (notificationMessage.Notification == "ODDataGridDoubleClickCommand")
        {
            this.OnNextCommand();
        }
    }

    private void OnPrevCommand()
    {
        this.ActivePage -= 1;
        this.ChangeNextButtonText();
    }

    private bool CanExecuteOnPrevCommand()
    {
        // Disables Prev on page 1, so the decrement in OnPrevCommand never goes below 1.
        return this.activePage > 1;
    }

    private void OnNextCommand()
    {
        if (this.ActivePage < this.pageNum)
        {
            if (this.ActivePage == 1)
            {
                // Send runs synchronously, so a receiver's callback replaces DataEntryCollection
                // before the null check below. If the receiver passes null, the wizard stays on
                // page 1. If nothing receives the message, the collection keeps its earlier value,
                // which starts non-null.
                this.MessengerInstance.Send(new NotificationMessageAction<ObservableCollection<DataEntryBase>>("GetSelectedObjectDictionEntry", this.GetSelectedObjectDictionEntry));
                if (this.DataEntryCollection == null)
                {
                    return;
                }
            }

            this.ActivePage += 1;
            this.ChangeNextButtonText();
        }
        else
        {
            // On the last page, Next acts as Finish.
            this.OnFinishWizzard();
        }
    }

    private void OnFinishWizzard()
    {
        // Resets to page 1 before closing, so a reused instance starts again on the first page.
        this.ActivePage = 1;
        // FinishCommand ignores its argument and raises CloseRequested with true.
        this.FinishCommand.Execute(new DialogCloseRequestEventArgs(true));
    }

    private bool CanExecuteOnNextCommand()
    {
        // Pages 1 and 2 both give true (2 < 3), so Next stays enabled on the last page to act as
        // Finish. Each re-query also refreshes the caption as a side effect.
        var result = this.activePage < this.pageNum + 1;
        this.ChangeNextButtonText();
        return result;
    }

    private void ChangeNextButtonText()
    {
        // ActivePage 2 gives the Finish text, and ActivePage 1 gives Next.
        this.ButtonNextCaption = this.ActivePage == this.pageNum ? Resources.ActualValuesWizardViewModel_ChangeNextButtonText_Finish : Resources.ParametersWizardViewModel_buttonNextButtonCaption_Next;
    }

    private void OnChangeControlCommand(object selectedControl)
    {
        if (selectedControl != null)
        {
            // Expects a ContentControl whose Content is a Panel with at least two children. The
            // type of the child at index 1 becomes the selection.
            var children = ((selectedControl as ContentControl).Content as Panel).Children;
            if (children != null && children[1] != null)
            {
                this.SelectedComplexControl = children[1].GetType();
            }
        }
    }

    private void OnControlsListDoubleClickCommand()
    {
        // A double-click in the controls list behaves exactly like Next.
        this.OnNextCommand();
    }
}
