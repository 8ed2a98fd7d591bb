namespace TelleVel.Controls.Widgets.DeviceSettingsUserControls
{
    /// <summary>
    /// Interaction logic for UCEthernetSettings.xaml
    /// </summary>
    public partial class UCEthernetSettings
    {
        public UCEthernetSettings()
        {
            InitializeComponent();
        }
    }
}
