using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.wpfbase.messages;

namespace TelleVel.ViewModels.StartUpAssistant;

public class StartUpAssistantViewModel : ObservableRecipient
{
    #region fields

    private ICommand _loadedWindowCommand;

    #endregion

    #region constructor

    public StartUpAssistantViewModel()
    {
        IsActive = true;
    }

    #endregion

    #region properties

    /// <summary>
    /// Trigger vm command if the window has been loded
    /// </summary>
    public ICommand LoadedWindowCommand =>
        _loadedWindowCommand ?? (_loadedWindowCommand = new RelayCommand<Window>(OnWindowLoaded));

    #endregion

    #region window handling when started from main window
    /// <summary>
    /// Handle window closing if started from main-window close event.
    /// </summary>
    /// <param name="window"></param>
    private void OnWindowLoaded(Window window)
    {
        window.Closing += OnWindowClosing;
    }

    /// <summary>
    /// Method than handles the event if the main window is closing
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        WeakReferenceMessenger.Default.Send<CloseMainWindowMessage>();
    }
    #endregion
}
