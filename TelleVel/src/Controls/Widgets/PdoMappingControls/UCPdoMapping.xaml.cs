namespace TelleVel.Controls.Widgets.PdoMappingControls
{
    /// <summary>
    /// Interaction logic for UCPdoMapping.xaml
    /// </summary>
    public partial class UCPdoMapping
    {
        public UCPdoMapping()
        {
            InitializeComponent();
        }
    }
}
