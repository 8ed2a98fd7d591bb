using TelleVel.Data;
using TelleVel.Models;
using lanbenia.pnds.model.enums;

namespace TelleVel.ViewModels.VisualElementsManagement.Interfaces
{
    /// <summary>
    /// The checks a strategy answers for its context (see StandardNanoJEditabilityStrategy).
    /// </summary>
    public interface INanoJEditabilityStrategy
    {
        bool CheckRemoveAllSettingsContextMenuEditability(IUserLevelService userLevelService);

        bool IsBuildButtonVisible(IUserLevelService userLevelService);

        bool IsProjectNameTextBoxEnabled(IUserLevelService userLevelService);
    }
}
