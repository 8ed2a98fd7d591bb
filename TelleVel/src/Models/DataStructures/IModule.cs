/*
 * Module contract that accepts property groups one at a time.
 */
namespace TelleVel.Models.DataStructures
{
    public interface IModule
    {
        void AddGroup(ZenneTraPropertiesGroup propertyGroup);
    }
}
