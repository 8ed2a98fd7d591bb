namespace TelleVel.Views
{
    /// <summary>
    /// The widget DataTemplates; App.xaml merges an instance of this dictionary.
    /// </summary>
    public partial class WidgetTemplates
    {
        public WidgetTemplates()
        {
            InitializeComponent();
        }
    }
}
