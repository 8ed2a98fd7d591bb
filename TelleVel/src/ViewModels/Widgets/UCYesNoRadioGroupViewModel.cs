/*
 * Radio-group view model whose constructor only passes the module entry and the parent tree view
 * model to the base.
 */
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.ViewModels.Widgets;

public class UCYesNoRadioGroupViewModel : UCBaseViewModel
{
    public UCYesNoRadioGroupViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) { }
}
