using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;
using System.Windows;

namespace TelleVel.Views.NanoJ
{
    /// <summary>
    /// Logica di interazione per NanoJWindow.xaml
    /// </summary>
    public partial class NanoJWindow : DialogWindow, IModelessDialog
    {
        public NanoJWindow()
        {
            InitializeComponent();
        }
    }
}
