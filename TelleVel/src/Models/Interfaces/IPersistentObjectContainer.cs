/*
 * Container that loads a persistent object of a given type from a file.
 */
using System;

namespace TelleVel.Models.Interfaces
{
    public interface IPersistentObjectContainer : IObjectsContainer
    {
        IPersistentObject LoadPersistentFromFile(Type persistentType, string fileName);
    }
}
