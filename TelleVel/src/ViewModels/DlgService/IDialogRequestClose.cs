using System;

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// A dialog view model that asks its modal dialog to close, with the dialog result.
    /// </summary>
    public interface IDialogRequestClose
    {
        event EventHandler<DialogCloseRequestEventArgs> CloseRequested;
    }
}
