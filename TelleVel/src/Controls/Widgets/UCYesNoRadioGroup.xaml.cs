namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCYesNoRadioGroup.xaml
    /// </summary>
    public partial class UCYesNoRadioGroup
    {
        public UCYesNoRadioGroup()
        {
            InitializeComponent();
        }
    }
}
