/*
 * Code-behind for the object dictionary entry selection dialog; it only builds its XAML content
 * and inherits dialog behaviour from DialogWindow.
 */
using lanbenia.wpfbase.controls;
using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectObjectDictionaryDataEntry.xaml
    /// </summary>
    public partial class SelectObjectDictionaryDataEntry : DialogWindow, IDialog
    {
        public SelectObjectDictionaryDataEntry()
        {
            InitializeComponent();
        }
    }
}
