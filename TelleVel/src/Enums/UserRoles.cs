/*
 * Three user roles with display labels; Expert is 0, Engineer 1 and Mechanic 2.
 */
using System.ComponentModel;

namespace TelleVel.Enums
{
    public enum UserRoles
    {
        [Description("Expert")]
        Expert,

        [Description("Engineer")]
        Engineer,

        [Description("Mechanic")]
        Mechanic
    }
}
