/*
 * Lets the user confirm a selection of object dictionary entries. Select, or an
 * ODDataGridDoubleClickCommand notification, sends a GetSelectedObjectDictionEntry message with a
 * callback, and the answering receiver stores the chosen collection in DataEntry. The dialog then
 * raises CloseRequested with true. Cancel raises it with false and leaves DataEntry unchanged.
 */
namespace TelleVel.ViewModels.Dialogs;

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Widgets.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Properties;

public class SelectObjectDictionaryDataEntryViewModel : ViewModelBase, IDialogRequestClose, IDetachable
{
    private ObservableCollection<DataEntryBase> dataEntry;

    public SelectObjectDictionaryDataEntryViewModel()
    {
        this.MessengerInstance.Register<NotificationMessage>(this, this.ODDataGridDoubleClickCommand);
    }

    public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

    public string WindowCaption { get; set; } = Resources.SelectObjectDictionaryDataEntryViewModel_WindowCaption_Object_Dictionary_Entries;

    public ObservableCollection<DataEntryBase> DataEntry
    {
        get => this.dataEntry;
        set
        {
            // Compares references, so passing the same collection again raises no change
            // notification.
            if (this.dataEntry == value)
            {
                return;
            }

            this.dataEntry = value;
            this.RaisePropertyChanged(nameof(this.DataEntry));
        }
    }

    public ICommand SelectCommand => new RelayCommand(this.OnSelectCommand);

    public ICommand CancelCommand => new ActionDlgCommand(
        p =>
        {
            this.CloseRequested?.Invoke(
                this,
                new DialogCloseRequestEventArgs(false));
        });

    /// <summary>
    /// Rebuilt on each read and used only by OnSelectCommand; its argument is ignored.
    /// </summary>
    private ICommand FinishCommand => new ActionDlgCommand(
        p =>
    {
        this.CloseRequested?.Invoke(
            this,
            new DialogCloseRequestEventArgs(true));
    });

    /// <summary>
    /// Detaches this instance.
    /// </summary>
    public void Detach()
    {
        this.Cleanup();
    }

    public void GetSelectedObjectDictionEntry(ObservableCollection<DataEntryBase> messageFromRecipient)
    {
        this.DataEntry = messageFromRecipient;
    }

    private void OnSelectCommand()
    {
        // Send is synchronous, so DataEntry is set before the dialog closes. With no receiver, it
        // keeps its earlier value, which is null on a fresh instance.
        this.MessengerInstance.Send(new NotificationMessageAction<ObservableCollection<DataEntryBase>>("GetSelectedObjectDictionEntry", this.GetSelectedObjectDictionEntry));
        this.FinishCommand.Execute(new DialogCloseRequestEventArgs(true));
    }

    private void ODDataGridDoubleClickCommand(NotificationMessage notificationMessage)
    {
        // Other notification texts are ignored, so only the grid double-click selects and closes.
        if (notificationMessage.Notification == "ODDataGridDoubleClickCommand")
        {
            this.OnSelectCommand();
        }
    }
}
