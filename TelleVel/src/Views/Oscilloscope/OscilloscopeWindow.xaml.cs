/*
 * Code-behind for the oscilloscope window; it only builds its XAML content and is marked as a
 * modeless dialog.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.Oscilloscope
{
    /// <summary>
    /// OscilloscopeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OscilloscopeWindow : DialogWindow, IModelessDialog
    {
        public OscilloscopeWindow()
        {
            InitializeComponent();
        }
    }
}
