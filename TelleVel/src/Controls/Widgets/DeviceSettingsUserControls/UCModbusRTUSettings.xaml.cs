namespace TelleVel.Controls.Widgets.DeviceSettingsUserControls
{
    /// <summary>
    /// Interaction logic for UCModbusRTUSettings.xaml
    /// </summary>
    public partial class UCModbusRTUSettings
    {
        public UCModbusRTUSettings()
        {
            InitializeComponent();
        }
    }
}
