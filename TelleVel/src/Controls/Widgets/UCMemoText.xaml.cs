namespace TelleVel.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for UCMemoText.xaml
    /// </summary>
    public partial class UCMemoText
    {
        public UCMemoText()
        {
            InitializeComponent();
        }
    }
}
