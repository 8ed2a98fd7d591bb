namespace TelleVel.Views.NanoJ
{
    /// <summary>
    /// Interaction logic for CodeEditorView.xaml
    /// </summary>
    public partial class CodeEditorView
    {
        public CodeEditorView()
        {
            InitializeComponent();
        }
    }
}
