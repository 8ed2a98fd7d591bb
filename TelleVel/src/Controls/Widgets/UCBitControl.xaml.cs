namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCBitControl.xaml
    /// </summary>
    public partial class UCBitControl
    {
        public UCBitControl()
        {
            InitializeComponent();
        }
    }
}
