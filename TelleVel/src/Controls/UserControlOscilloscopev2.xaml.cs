/*
 * Places six WinForms chart controls from the view model into WPF hosts and forwards oscilloscope
 * selection changes over the MvvmLight messenger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using TelleVel.ViewModels.Tabs;
using GalaSoft.MvvmLight.Messaging;

namespace TelleVel.Controls
{
    /// <summary>
    /// Interaction logic for UserControlOscilloscopev2.xaml
    /// </summary>
    public partial class UserControlOscilloscopev2 : UserControl
    {
        public UserControlOscilloscopev2()
        {
            InitializeComponent();
            // DataContext must already be an OscilloscopeViewModel when InitializeComponent
            // returns, so it has to be assigned in XAML; otherwise the cast throws or viewModel is
            // null.
            var viewModel = (OscilloscopeViewModel)this.DataContext;
            // MonitorCharts needs at least six items, each a System.Windows.Forms.Control; index 0
            // goes to the first host and index 5 to the sixth.
            windowsFormsHostChartTraces.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[0];
            windowsFormsHostChartTraces2.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[1];
            windowsFormsHostChartTraces3.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[2];
            windowsFormsHostChartTraces4.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[3];
            windowsFormsHostChartTraces5.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[4];
            windowsFormsHostChartTraces6.Child =
                (System.Windows.Forms.Control)viewModel.MonitorCharts[5];
        }

        public void windowsFormsHostChartTraces_ChildChanged(
            object sender,
            ChildChangedEventArgs e)
        {
        }

        private void WindowsFormsHostChartTraces2_ChildChanged(
            object sender,
            ChildChangedEventArgs e)
        {
        }
        private void WindowsFormsHostChartTraces3_ChildChanged(
            object sender,
            ChildChangedEventArgs e)
        {
        }

        private void SelectedOscilloscope_Changed(object sender, SelectionChangedEventArgs e)
        {
            // A selected item that is not a string sends null as the message content.
            string selectedOscilloscope = (sender as ComboBox).SelectedItem as string;
            // Receivers filter on this exact notification text, so changing it means registered
            // listeners no longer match.
            Messenger.Default.Send(
                new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(
                    selectedOscilloscope,
                    "Selected oscilloscope changed"));
            // Marking the event handled stops SelectionChanged from bubbling further up to
            // enclosing controls.
            e.Handled = true;
        }
    }
}
