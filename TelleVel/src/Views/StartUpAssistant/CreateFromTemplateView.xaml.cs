/*
 * Code-behind whose only logic selects the whole project-name text on focus, so typing replaces
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelleVel.Views.StartUpAssistant
// ReSharper restore CheckNamespace
{
    public partial class CreateFromTemplateView : UserControl
    {
        public CreateFromTemplateView()
        {
            InitializeComponent();
        }

        private void ProjectName_OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // A non-TextBox sender casts to null, and ?. then skips the call.
            textBox?.SelectAll();
        }
    }
}
