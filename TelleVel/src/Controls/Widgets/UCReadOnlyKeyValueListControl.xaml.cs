namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCReadOnlyKeyValueListControl.xaml
    /// </summary>
    public partial class UCReadOnlyKeyValueListControl
    {
        public UCReadOnlyKeyValueListControl()
        {
            InitializeComponent();
        }
    }
}
