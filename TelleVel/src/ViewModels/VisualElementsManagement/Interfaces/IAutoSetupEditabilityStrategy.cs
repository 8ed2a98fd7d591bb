using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using Nlc;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardAutoSetupEditabilityStrategy).
    /// </summary>
    public interface IAutoSetupEditabilityStrategy
    {
        bool CheckEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);

        bool CheckContextMenuEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);
    }
}
