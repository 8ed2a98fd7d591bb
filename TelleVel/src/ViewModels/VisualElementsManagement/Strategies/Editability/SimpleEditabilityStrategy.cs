/*
 * Decides whether an item may be edited, from a user role and the system state.
 */
#region Using Directives
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.ViewModels.VisualElementsManagement.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
#endregion //Using Directives


namespace TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability
{
	/// <summary>
	/// Represenation of a SimpleEditabilityStrategy.
	/// </summary>
	public class SimpleEditabilityStrategy : IEditabilityStrategy
	{
		#region Public Methods
		/// <summary>
		/// Checks the editability.
		/// </summary>
		public bool CheckEditability(Item item, IUserLevelService userLevelService, SystemState systemState, ApplicationMode applicationMode)
		{
            // Enum CompareTo compares underlying values, so editing is allowed when the role's
            // value is at most the item's Editability value. Role 1 against Editability 2 gives -1
            // and is editable, while role 3 gives 1 and is not. A Busy system blocks editing in
            // every case.
            return userLevelService.CurrentUserRole.CompareTo(item.Editability) <= 0 && systemState != SystemState.Busy;
		}
		/// <summary>
		/// Checks the editability by given rights.
		/// </summary>
		public bool CheckEditability(Item item, UserRoles userRole, SystemState systemState, ApplicationMode applicationMode)
		{
            return userRole.CompareTo(item.Editability) <= 0 && systemState != SystemState.Busy;
		}
		#endregion //Public Methods
	}
}
