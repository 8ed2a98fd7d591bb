/*
 * Code-behind that only loads this dialog's XAML; its dialog behaviour comes from the DialogWindow
 * base class and IDialog.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for SimpleDialogWindow.xaml
    /// </summary>
    public partial class SimpleDialogWindow : DialogWindow, IDialog
    {
        public SimpleDialogWindow()
        {
            InitializeComponent();
        }
    }
}
