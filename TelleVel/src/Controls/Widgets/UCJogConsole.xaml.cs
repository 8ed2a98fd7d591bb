namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCJogConsole.xaml
    /// </summary>
    public partial class UCJogConsole
    {
        public UCJogConsole()
        {
            InitializeComponent();
        }
    }
}
