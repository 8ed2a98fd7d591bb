using System.ComponentModel;
using System.Windows;

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// A modeless dialog window shown by <see cref="ModelessDialogService"/>.
    /// </summary>
    public interface IModelessDialog
    {
        object DataContext { get; set; }

        Window Owner { get; set; }

        event CancelEventHandler Closing;

        void Close();

        void Show();
    }
}
