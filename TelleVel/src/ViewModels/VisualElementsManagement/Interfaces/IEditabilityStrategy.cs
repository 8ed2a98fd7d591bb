using TelleVel.Data;
using TelleVel.Models;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see SimpleEditabilityStrategy).
    /// </summary>
    public interface IEditabilityStrategy
    {
        bool CheckEditability(Item item, IUserLevelService userLevelService, SystemState systemState, ApplicationMode applicationMode);

        bool CheckEditability(Item item, UserRoles userRole, SystemState systemState, ApplicationMode applicationMode);
    }
}
