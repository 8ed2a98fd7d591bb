/*
 * Widget view model that adds no state or behaviour to UCBaseViewModel besides its text form.
 */
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.ViewModels.Widgets {
    public class UCEmpty : UCBaseViewModel {
        public UCEmpty(TelleVel.ViewModels.ProjectComponents.ModuleEntry moduleEntry, TelleVel.ViewModels.ProjectTree.ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel) {
        }

        /// <summary>
        /// Returns an empty string, so anything that shows it through ToString displays blank text.
        /// </summary>
        public override string ToString() {
            return string.Empty;
        }
    }
}
