/*
 * Code-behind for the start-up assistant window; it only builds its XAML content and is marked as
 * a modeless dialog.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.StartUpAssistant
{
    /// <summary>
    /// StartUpAssistantWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StartUpAssistantWindow : DialogWindow, IModelessDialog
    {
        public StartUpAssistantWindow()
        {
            InitializeComponent();
        }

    }
}
