using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Data;
using TelleVel.Models;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see SimpleVisibilityStrategy).
    /// </summary>
    public interface IVisibilityStrategy
    {
        bool CheckVisibility(Item item, IUserLevelService userLevelService);

        bool CheckVisibility(Item item, UserRoles userRole);
    }
}
