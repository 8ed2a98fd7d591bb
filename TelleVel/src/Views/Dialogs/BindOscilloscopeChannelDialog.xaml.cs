/*
 * Closes the channel-binding dialog with DialogResult true when the user clicks the default
 * button, double-clicks the grid or presses Return in it. The grid gets focus on activation so the
 * keyboard works at once.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TelleVel.Views.Dialogs
{
    public partial class BindOscilloscopeChannelDialog
    {
        public BindOscilloscopeChannelDialog()
        {
            this.InitializeComponent();
        }

        private void DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            this.EndDialog();
        }

        private void GridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.EndDialog();
        }

        private void EndDialog()
        {
            this.DialogResult = true;
            this.Close();
        }

        private void GridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Preview event sees Return before the DataGrid handles it itself.
            if(e.Key == Key.Return) this.EndDialog();
        }

        private void WindowActivated(object sender, EventArgs e)
        {
            dataGrid.Focus();
        }
    }
}
