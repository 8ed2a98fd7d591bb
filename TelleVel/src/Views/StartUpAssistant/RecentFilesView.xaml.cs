/*
 * Code-behind for a single-list-box panel; it only builds the XAML-defined layout.
 */
using System.Windows.Controls;

namespace TelleVel.Views.StartUpAssistant
// ReSharper restore CheckNamespace
{
    public partial class RecentFilesView : UserControl
    {
        public RecentFilesView()
        {
            InitializeComponent();
        }
    }
}
