using TelleVel.Data;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardJogEditabilityStrategy).
    /// </summary>
    public interface IJogEditabilityStrategy
    {
        bool CheckEditability(ModuleEntry moduleEntry, IUserLevelService userLevelService, SystemState systemState);
    }
}
