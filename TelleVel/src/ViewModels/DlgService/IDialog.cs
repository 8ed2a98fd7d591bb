using System.ComponentModel;
using System.Windows;

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// A modal dialog window shown by <see cref="DialogService"/>.
    /// </summary>
    public interface IDialog
    {
        object DataContext { get; set; }

        bool? DialogResult { get; set; }

        Window Owner { get; set; }

        event CancelEventHandler Closing;

        void Close();

        bool? ShowDialog();
    }
}
