using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanbeniaCodeEditor.ViewModel
{
    /// <summary>
    /// The message console under the code editor: the lines a build or an upload writes.
    /// </summary>
    public class MessageConsoleViewModel : ViewModelBase
    {
        public ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();

        public RelayCommand ClearCommand => new RelayCommand(Clear);

        public void AddMessage(string message)
        {
            Messages.Add(message);
        }

        public void Clear()
        {
            Messages.Clear();
        }
    }
}
