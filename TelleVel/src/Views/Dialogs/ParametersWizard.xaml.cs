/*
 * Code-behind for the parameters wizard window; it only builds its XAML content and inherits
 * dialog behaviour from DialogWindow.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ParametersWizard.xaml
    /// </summary>
    public partial class ParametersWizard : DialogWindow, IDialog
    {
        public ParametersWizard()
        {
            InitializeComponent();
        }
    }
}
