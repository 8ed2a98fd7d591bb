using System.Windows.Controls;
using System.Windows.Input;
using TelleVel.ViewModels.ActualValues;

namespace TelleVel.Views.Oscilloscope
{
    /// <summary>The recording view of the oscilloscope window and tab.</summary>
    public partial class OscilloscopeView : UserControl
    {
        public OscilloscopeView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// The settings of the selected oscilloscope: options, triggers and channels. The trigger text boxes and the
    /// channel grid hand their focus and selection to the view model, which reads them by name and by grid.
    /// </summary>
    public partial class OscilloscopeSettingsView : UserControl
    {
        public OscilloscopeSettingsView()
        {
            InitializeComponent();
        }

        private OscilloscopeSettingsViewModel ViewModel => DataContext as OscilloscopeSettingsViewModel;

        private void TriggerTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => ViewModel?.OnODTextBoxGotKeyboardFocus((TextBox)sender);

        private void TriggerTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => ViewModel?.OnODTextBoxLostKeyboardFocus((TextBox)sender);

        private void ChannelsSelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.OnDataGridSelectionChanged(sender, e);
    }
}
