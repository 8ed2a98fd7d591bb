namespace TelleVel.Controls
{
    /// <summary>
    /// Interaction logic for ObjectDictionaryTree.xaml
    /// </summary>
    public partial class ObjectDictionaryTree
    {
        public ObjectDictionaryTree()
        {
            InitializeComponent();
        }
    }
}
