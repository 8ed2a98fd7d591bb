namespace TelleVel.ViewModels.Dialogs
{
    /// <summary>
    /// Message boxes shown to the user; the first argument is the text, the second the caption.
    /// </summary>
    public interface IDialogMessage
    {
        void ShowMessage(string title, string caption);

        void ShowInfo(string title, string caption);

        void ShowError(string title, string caption);

        bool ShowQuestion(string title, string caption);

        void ShowWarning(string title, string caption);
    }
}
