namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCSlider.xaml
    /// </summary>
    public partial class UCSlider
    {
        public UCSlider()
        {
            InitializeComponent();
        }
    }
}
