namespace TelleVel.Controls
{
    /// <summary>
    /// Interaction logic for AttributesView.xaml
    /// </summary>
    public partial class AttributesView
    {
        public AttributesView()
        {
            InitializeComponent();
        }
    }
}
