namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCFirmwareUpdateConsole.xaml
    /// </summary>
    public partial class UCFirmwareUpdateConsole
    {
        public UCFirmwareUpdateConsole()
        {
            InitializeComponent();
        }
    }
}
