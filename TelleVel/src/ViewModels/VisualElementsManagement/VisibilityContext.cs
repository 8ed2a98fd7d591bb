using TelleVel.Data;
using TelleVel.Models;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.ViewModels.VisualElementsManagement
{
    /// <summary>
    /// Class defines context for using diferent visibility strategies.
    /// </summary>
    public class VisibilityContext
    {
        /// <summary>
        /// Item for wich we check visibility.
        /// </summary>
        readonly Item item;

        /// <summary>
        /// Current user role.
        /// </summary>
        readonly IUserLevelService userLevelService;

        /// <summary>
        /// Strategy.
        /// </summary>
        IVisibilityStrategy visibilityStrategy;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">Current Item.</param>
        /// <param name="userLevelService">Current user level.</param>
        public VisibilityContext(Item item, IUserLevelService userLevelService)
        {
            this.item = item;
            this.userLevelService = userLevelService;
        }

        /// <summary>
        /// Method for seting up strategie
        /// </summary>
        /// <param name="strategy">Desired visibility strategy.</param>
        public void SetVisibilityStrategy(IVisibilityStrategy strategy)
        {
            this.visibilityStrategy = strategy;
        }

        /// <summary>
        /// Method checks visibility based on chosen strategy.
        /// </summary>
        /// <returns>True if item should be visible.</returns>
        public bool CheckVisibility()
        {
            return this.visibilityStrategy.CheckVisibility(this.item, 
                                                           this.userLevelService);
        }

        /// <summary>
        /// Method checks visibility based on chosen strategy.
        /// </summary>
        /// <returns>True if item should be visible.</returns>
        public bool CheckVisibility(UserRoles userRole)
        {
            return this.visibilityStrategy.CheckVisibility(this.item,
                                                           userRole);
        }
    }
}
