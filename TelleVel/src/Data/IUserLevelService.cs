/*
 * Holds the current user role with change notification, plus shortcut role flags. It also has
 * per-role checks for visibility, editing and access, and SetUserRole to switch roles.
 */
using System.ComponentModel;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.Data
{
    public interface IUserLevelService : INotifyPropertyChanged
    {
        UserRoles CurrentUserRole { get; }

        bool IsExpert { get; }
        bool IsEngineer { get; }
        bool IsMechanic { get; }

        bool IsVisible(UserRoles userRole);
        bool IsEditable(UserRoles userRole);

        void SetUserRole(UserRoles userRole);
        bool HaveAccesTo(UserRoles userRole, UserRoles desidesireRole);
    }
}
