namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCReadOnly.xaml
    /// </summary>
    public partial class UCReadOnly
    {
        public UCReadOnly()
        {
            InitializeComponent();
        }
    }
}
