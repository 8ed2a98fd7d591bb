/*
 * Saves and loads persistent objects as files through a DatabaseManager, with a shared instance
 * exposed by Current. Saving accepts only objects that are a DataStructure and reports this with a
 * bool. Loading calls the manager's generic ImportFromFile through reflection, using the requested
 * type, and then checks that the loaded object's type name matches.
 */
using System;
using System.Reflection;

using TelleVel.DataManagement.Managers;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;

namespace TelleVel.Data
{
    public class PersistentObjectStorage : IPersistentObjectStorage
    {
        private static PersistentObjectStorage _current = new PersistentObjectStorage();
        public static PersistentObjectStorage Current => _current;

        public bool SavePersistent(
            IPersistentObject persistentObject,
            string fileName)
        {
            var dataStructure = persistentObject as DataStructure;
            // Objects that are not a DataStructure are not saved, and false is the only signal the
            // caller gets.
            if (dataStructure == null)
                return false;

            var dataBaseManager = new DatabaseManager();
            dataBaseManager.ExportToFile(dataStructure, fileName, false);

            return true;
        }

        public IPersistentObject LoadPersistent(
            Type persistentType,
            string fileName)
        {
            var dataBaseManager = new DatabaseManager();
            MethodInfo methodInfo = dataBaseManager.GetType().GetMethod("ImportFromFile");
            // The generic method is built at run time because the type to load is only known as a
            // Type value.
            MethodInfo genericMethodInfo = methodInfo.MakeGenericMethod(persistentType);
            var res = genericMethodInfo.Invoke(dataBaseManager, new[] { fileName });

            if (res == null)
            {
                return null;
            }

            string objectTypeName = res.GetType().Name;
            // Only the short type name is compared, so a result whose class has a different name
            // is rejected even if it derives from the requested type.
            if (objectTypeName != persistentType.Name)
            {
                throw new ArgumentException(Resources.PersistentObjectStorage_LoadPersistent_The_specified_file_does_not_contain_an_object_of_the_required_type_);
            }

            var persistentObject = res as IPersistentObject;
            return persistentObject;
        }
    }
}
