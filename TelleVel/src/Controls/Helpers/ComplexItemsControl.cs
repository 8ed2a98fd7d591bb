using System.Windows.Controls;
using TelleVel.ViewModels.Widgets.Interfaces;

namespace TelleVel.Controls.Helpers
{
    /// <summary>
    /// One special control offered in the complex parameters dialog: a preview of the user control,
    /// its title and the width the preview takes.
    /// </summary>
    public class ComplexItemsControl : IDetachable
    {
        public string Title { get; set; }

        public int ControlPreviewWidth { get; set; }

        public UserControl UserControlObject { get; set; }

        /// <summary>
        /// Detaches the view model the preview shows, if it has one, and lets the preview go.
        /// </summary>
        public void Detach()
        {
            (UserControlObject?.DataContext as IDetachable)?.Detach();
            UserControlObject = null;
        }
    }
}
