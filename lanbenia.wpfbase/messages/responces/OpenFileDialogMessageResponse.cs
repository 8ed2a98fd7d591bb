/*
 * Immutable reply to OpenFileDialogMessage that carries the Windows Forms DialogResult and the
 * chosen file name, both fixed at construction.
 */
using System.Windows.Forms;

namespace lanbenia.wpfbase.messages.responces
{
    /// <summary>The result of an open-file dialog.</summary>
    public class OpenFileDialogMessageResponse
    {
        public OpenFileDialogMessageResponse(DialogResult dialogResult, string fileName)
        {
            DialogResult = dialogResult;
            FileName = fileName;
        }

        public DialogResult DialogResult { get; }

        public string FileName { get; }
    }
}
