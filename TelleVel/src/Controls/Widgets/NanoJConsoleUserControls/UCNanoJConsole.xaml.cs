namespace TelleVel.Controls.Widgets.NanoJConsoleUserControls
{
    /// <summary>
    /// Interaction logic for UCNanoJConsole.xaml
    /// </summary>
    public partial class UCNanoJConsole
    {
        public UCNanoJConsole()
        {
            InitializeComponent();
        }
    }
}
