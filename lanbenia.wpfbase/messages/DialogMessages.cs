using System.Windows;
using CommunityToolkit.Mvvm.Messaging.Messages;
using lanbenia.wpfbase.messages.responces;

namespace lanbenia.wpfbase.messages
{
    /// <summary>Asks the main window to show a message box; the reply is the button pressed.</summary>
    public class DisplayMessageBoxMessage : RequestMessage<MessageBoxResult>
    {
        public DisplayMessageBoxMessage(string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            Message = message;
            Title = title;
            Button = button;
            Image = image;
        }

        public string Message { get; }

        public string Title { get; }

        public MessageBoxButton Button { get; }

        public MessageBoxImage Image { get; }
    }

    /// <summary>Asks the main window to show an open-file dialog; the reply is the choice.</summary>
    public class OpenFileDialogMessage : RequestMessage<OpenFileDialogMessageResponse>
    {
        public OpenFileDialogMessage(string initialDirectory, string filter, bool restoreDirectory)
        {
            InitialDirectory = initialDirectory;
            Filter = filter;
            RestoreDirectory = restoreDirectory;
        }

        public string InitialDirectory { get; }

        public string Filter { get; }

        public bool RestoreDirectory { get; }
    }
}
