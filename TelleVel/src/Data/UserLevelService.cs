using System.ComponentModel;
using TelleVel.Enums;

namespace TelleVel.Data
{
    /// <summary>
    /// Holds the user role the program runs under. The roles are ordered from the most to the least
    /// rights (Expert, Engineer, Mechanic): a role reaches whatever needs it or a role after it, the
    /// comparison the visibility and editability strategies make. A change of role raises
    /// PropertyChanged for CurrentUserRole, on which the view models re-evaluate what they show.
    /// </summary>
    public class UserLevelService : IUserLevelService
    {
        private UserRoles currentUserRole;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as Expert, the configuration role.
        /// </summary>
        public UserRoles CurrentUserRole => currentUserRole;

        public bool IsExpert => currentUserRole == UserRoles.Expert;

        public bool IsEngineer => currentUserRole == UserRoles.Engineer;

        public bool IsMechanic => currentUserRole == UserRoles.Mechanic;

        public bool IsVisible(UserRoles userRole) => HaveAccesTo(currentUserRole, userRole);

        public bool IsEditable(UserRoles userRole) => HaveAccesTo(currentUserRole, userRole);

        public bool HaveAccesTo(UserRoles userRole, UserRoles desidesireRole) => userRole.CompareTo(desidesireRole) <= 0;

        public void SetUserRole(UserRoles userRole)
        {
            if (currentUserRole == userRole)
            {
                return;
            }

            currentUserRole = userRole;
            foreach (string name in new[] { nameof(CurrentUserRole), nameof(IsExpert), nameof(IsEngineer), nameof(IsMechanic) })
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
