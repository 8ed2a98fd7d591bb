namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCColoredKeyValueListControl.xaml
    /// </summary>
    public partial class UCColoredKeyValueListControl
    {
        public UCColoredKeyValueListControl()
        {
            InitializeComponent();
        }
    }
}
