/*
 * Contained object that saves itself to a named file, reporting success.
 */
namespace TelleVel.Models.Interfaces
{
    public interface IPersistentObject : IContainedObject
    {
        bool SaveToFile(string fileName);
    }
}
