/*
 * Actual-values view model that adds nothing to its base; the constructor only passes the module
 * entry on.
 */
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;

namespace TelleVel.ViewModels.ActualValues;

public class TextActualValuesControlViewModel : ActualBaseControlsViewModel
{
    #region constructor

    public TextActualValuesControlViewModel(ModuleEntry moduleEntry) : base(moduleEntry)
    {
    }

    #endregion
}
