/*
 * Property group contract that accepts module entries one at a time.
 */
namespace TelleVel.Models.DataStructures
{
    public interface IPropertiesGroup
    {
        void AddModuleEntry(ViewModels.ProjectComponents.ModuleEntry moduleEntry);
    }
}
