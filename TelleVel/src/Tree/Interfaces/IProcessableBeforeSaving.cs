/*
 * Processes an object before saving, with an optional DataStructure sender that defaults to null.
 */
using TelleVel.Models.DataStructures;

namespace TelleVel.Tree.Interfaces
{
    public interface IProcessableBeforeSaving
    {
        void ProcessBeforeSave(DataStructure sender = null);
    }
}
