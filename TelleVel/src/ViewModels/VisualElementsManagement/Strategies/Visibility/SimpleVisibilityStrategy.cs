using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;

namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Visibility
{
    /// <summary>
    /// Class represent simple visibilty strategy.
    /// </summary>
    public class SimpleVisibilityStrategy : IVisibilityStrategy
    {
        /// <summary>
        /// Method checks visibility based on item's accessibility and current user role.
        /// </summary>
        /// <param name="item">Item to check</param>
        /// <param name="userLevelService">Current user level.</param>
        /// <returns>True if item should be visible.</returns>
        public bool CheckVisibility(Item item, IUserLevelService userLevelService)
        {
            return (userLevelService.CurrentUserRole.CompareTo(item.Accessibility) <= 0);
        }

        /// <summary>
        /// Method checks visibility based on item's accessibility and current user role.
        /// </summary>
        /// <param name="item">Item to check</param>
        /// <param name="userRole">Current user level.</param>
        /// <returns>True if item should be visible.</returns>
        public bool CheckVisibility(Item item, UserRoles userRole)
        {
            return (userRole.CompareTo(item.Accessibility) <= 0);
        }
    }
}
