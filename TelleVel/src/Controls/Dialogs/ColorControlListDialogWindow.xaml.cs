/*
 * Code-behind that only loads this dialog's XAML; the DialogWindow base class and IDialog make it
 * usable as a dialog.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ColorControlListDialogWindow.xaml
    /// </summary>
    public partial class ColorControlListDialogWindow : DialogWindow, IDialog
    {
        public ColorControlListDialogWindow()
        {
            InitializeComponent();
        }
    }
}
