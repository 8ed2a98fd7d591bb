namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCComboBox.xaml
    /// </summary>
    public partial class UCComboBox
    {
        public UCComboBox()
        {
            InitializeComponent();
        }
    }
}
