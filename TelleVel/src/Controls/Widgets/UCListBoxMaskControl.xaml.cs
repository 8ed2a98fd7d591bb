namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCListBoxMaskControl.xaml
    /// </summary>
    public partial class UCListBoxMaskControl
    {
        public UCListBoxMaskControl()
        {
            InitializeComponent();
        }
    }
}
