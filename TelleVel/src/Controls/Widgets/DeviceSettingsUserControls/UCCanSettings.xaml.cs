namespace TelleVel.Controls.Widgets.DeviceSettingsUserControls
{
    /// <summary>
    /// Interaction logic for UCCanSettings.xaml
    /// </summary>
    public partial class UCCanSettings
    {
        public UCCanSettings()
        {
            InitializeComponent();
        }
    }
}
