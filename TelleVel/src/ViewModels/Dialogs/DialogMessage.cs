/*
 * Wraps each message box in a pair of ModalDialogActive messages on the default messenger: true
 * before the box opens and false after it closes. Listeners can use the pair to know when a modal
 * box is showing. All six methods follow this pattern and differ only in buttons and icon; only
 * ShowQuestion returns a value.
 */
namespace TelleVel.ViewModels.Dialogs;

using System;
using System.Windows;
using lanbenia.wpfbase.dialogs;
using GalaSoft.MvvmLight.Messaging;

public class DialogMessage : IDialogMessage
{
    private readonly IMessenger _messengerInstance = null;

    public DialogMessage()
    {
        // The shared Messenger.Default is used, so recipients registered on it elsewhere receive
        // the tokens.
        this._messengerInstance = Messenger.Default;
    }

    public void ShowMessage(string title, string caption)
    {
        // Only recipients registered for bool with this token get the message. If Show throws, the
        // closing false is never sent.
        this._messengerInstance.Send(true, "ModalDialogActive");
        MessageBoxHelper.Show(title, caption, MessageBoxButton.OK);
        this._messengerInstance.Send(false, "ModalDialogActive");
    }

    public void ShowInfo(string title, string caption)
    {
        this._messengerInstance.Send(true, "ModalDialogActive");
        MessageBoxHelper.Show(title, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        this._messengerInstance.Send(false, "ModalDialogActive");
    }

    public void ShowError(string title, string caption)
    {
        this._messengerInstance.Send(true, "ModalDialogActive");
        MessageBoxHelper.Show(title, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        this._messengerInstance.Send(false, "ModalDialogActive");
    }

    public void ShowError(Exception ex, string title)
    {
        this._messengerInstance.Send(true, "ModalDialogActive");
        // The message body is ex.ToString(), which includes the exception type, message and stack
        // trace; title is passed as the caption.
        MessageBoxHelper.Show(ex.ToString(), title, MessageBoxButton.OK, MessageBoxImage.Hand);
        this._messengerInstance.Send(false, "ModalDialogActive");
    }

    public bool ShowQuestion(string title, string caption)
    {
        this._messengerInstance.Send(true, "ModalDialogActive");
        // Yes gives true; No or closing the box gives false.
        var result = MessageBoxHelper.Show(title, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        this._messengerInstance.Send(false, "ModalDialogActive");
        return result;
    }

    public void ShowWarning(string title, string caption)
    {
        this._messengerInstance.Send(true, "ModalDialogActive");
        MessageBoxHelper.Show(title, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        this._messengerInstance.Send(false, "ModalDialogActive");
    }
}
