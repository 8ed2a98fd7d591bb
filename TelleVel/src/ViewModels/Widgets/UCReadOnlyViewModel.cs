/*
 * Adds nothing to UCBaseOdViewModel; the constructor only hands the module entry and parent tree
 * view model to the base.
 */
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.ViewModels.Widgets {
    public class UCReadOnlyViewModel : UCBaseOdViewModel {
        public UCReadOnlyViewModel(TelleVel.ViewModels.ProjectComponents.ModuleEntry moduleEntry, TelleVel.ViewModels.ProjectTree.ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) {
        }
    }
}
