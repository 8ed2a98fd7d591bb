/*
 * Code-behind for the application's main window. The constructor subscribes the window to three
 * messenger messages, so other code can ask for a message box, a Windows Forms open-file dialog or
 * closing of the window. The message-box and file-dialog handlers send their outcome back through
 * the message's Reply. The remaining handlers back the custom window buttons and the theme check
 * boxes, which save a successfully applied theme in the recent-projects service.
 */
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.wpfbase.messages;
using lanbenia.wpfbase.messages.responces;
using lanbenia.pnds.service.files;
using CommonServiceLocator;
using TelleVel.Data;
using lanbenia.pnds.view.style.Themes;
using lanbenia.wpfbase.dialogs;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;

namespace TelleVel.Views
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        ///     Initializes a new instance of the MainWindow class.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            // WeakReferenceMessenger keeps only a weak reference to the window, so the
            // registrations do not by themselves keep it alive.
            WeakReferenceMessenger.Default.Register<DisplayMessageBoxMessage>(this, (recipient, message) =>
            {
                MessageBoxResult resultMessageBoxResult = MessageBoxHelper.Show(message.Message, message.Title, message.Button, message.Image);

                message.Reply(resultMessageBoxResult);
            });

            WeakReferenceMessenger.Default.Register<OpenFileDialogMessage>(this, (recipient, message) =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    InitialDirectory = message.InitialDirectory,
                    RestoreDirectory = message.RestoreDirectory
                };

                if (message.Filter != null)
                {
                    openFileDialog.Filter = message.Filter;
                }

                // ShowDialog blocks until the dialog closes; when it is cancelled FileName is the
                // empty string, so receivers must check the DialogResult in the response.
                DialogResult dialogResult = openFileDialog.ShowDialog();
                string windowsRelativePath = openFileDialog.FileName;

                message.Reply(new OpenFileDialogMessageResponse(dialogResult, windowsRelativePath));
            });

            // The start-up assistant closed: without a project the program ends.
            WeakReferenceMessenger.Default.Register<CloseMainWindowMessage>(this, (recipient, message) =>
            {
                // A hidden window is left open even when no project is loaded.
                if (this.IsVisible && !ServiceLocator.Current.GetInstance<IProjectService>().HasProject)
                {
                    this.Close();
                }
            });
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All bound window commands are always enabled.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            // The main window is closed through SystemCommands both before and after the loop, and
            // the loop skips it, so every other open window of the application is closed as well.
            SystemCommands.CloseWindow(this);

            foreach (Window window in Application.Current.Windows)
            {
                if (window != this) SystemCommands.CloseWindow(window);
            }

            SystemCommands.CloseWindow(this);
        }

        private void ChangeTheme_OnClick(object sender, RoutedEventArgs e)
        {
            CheckBox senderAsCheckBox = sender as CheckBox;
            if (senderAsCheckBox != null)
            {
                // The check box caption is the theme name, and it is saved only when ApplyTheme
                // reports success; senders that are not check boxes are ignored.
                string themeToApply = senderAsCheckBox.Content.ToString();

                if (Theme.ApplyTheme(themeToApply))
                {
                    ServiceLocator.Current.GetInstance<RecentProjectsManagementService>().UpdateTheme(themeToApply);
                }
            }
        }
    }
}
