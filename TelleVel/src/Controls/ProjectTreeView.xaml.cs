namespace TelleVel.Controls
{
    /// <summary>
    /// Interaction logic for ProjectTreeView.xaml
    /// </summary>
    public partial class ProjectTreeView
    {
        public ProjectTreeView()
        {
            InitializeComponent();
        }
    }
}
