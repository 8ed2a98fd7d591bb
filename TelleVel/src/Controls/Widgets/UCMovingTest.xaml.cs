namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCMovingTest.xaml
    /// </summary>
    public partial class UCMovingTest
    {
        public UCMovingTest()
        {
            InitializeComponent();
        }
    }
}
