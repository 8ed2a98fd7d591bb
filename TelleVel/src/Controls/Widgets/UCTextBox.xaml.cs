namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCTextBox.xaml
    /// </summary>
    public partial class UCTextBox
    {
        public UCTextBox()
        {
            InitializeComponent();
        }
    }
}
