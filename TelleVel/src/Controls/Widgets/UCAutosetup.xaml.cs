namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCAutosetup.xaml
    /// </summary>
    public partial class UCAutosetup
    {
        public UCAutosetup()
        {
            InitializeComponent();
        }
    }
}
