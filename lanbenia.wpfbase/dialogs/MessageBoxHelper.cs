using System.Windows;

namespace lanbenia.wpfbase.dialogs
{
    /// <summary>
    /// Shows message boxes owned by the application's main window, where there is one.
    /// </summary>
    public static class MessageBoxHelper
    {
        public static MessageBoxResult Show(string text, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            Window owner = Application.Current?.MainWindow;
            return owner != null && owner.IsLoaded
                ? MessageBox.Show(owner, text, caption, button, image)
                : MessageBox.Show(text, caption, button, image);
        }
    }
}
