/*
 * Shows a variable as plain editable text using only the base view model's members.
 */
using TelleVel.Models.NanoJ;

namespace TelleVel.ViewModels.Widgets.NanoJControls
{
    public class UCNanoJTextBoxViewModel : UCNanoJBaseViewModel
    {
        public UCNanoJTextBoxViewModel(NanoJVariable variableItem) : base(variableItem)
        {
        }
    }
}
