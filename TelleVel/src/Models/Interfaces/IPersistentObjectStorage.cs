/*
 * Saves a persistent object to a file, reporting success, or loads one by type and file name.
 */
using System;

namespace TelleVel.Models.Interfaces
{
    public interface IPersistentObjectStorage
    {
        bool SavePersistent(IPersistentObject persistentObject, string fileName);
        IPersistentObject LoadPersistent(Type persistentType, string fileName);

    }
}
