using System;
using System.Collections.Generic;
using System.Data.SQLite;
using TelleVel.Models.Interfaces;

namespace TelleVel.DataAccessLayer
{
    /// <summary>
    /// The repository of one kind of entity in a project file (a SQLite database): it runs the
    /// queries the entity builds over the connection it is given.
    /// </summary>
    public class SQLiteRepository<T> : IRepository<T> where T : IZenneTraEntity, new()
    {
        private readonly SQLiteConnection connection;

        public SQLiteRepository(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Creates the three tables of a project file where they are missing. BLOBs keeps an own row
        /// ID (and the object type) beside the owner, as its select-all query reads them.
        /// </summary>
        public void CreateDatabase()
        {
            Execute("CREATE TABLE IF NOT EXISTS DataStructures (ID TEXT PRIMARY KEY, Type TEXT, Name TEXT, CreationDate TEXT, LastUpdate TEXT, LastAccess TEXT)");
            Execute("CREATE TABLE IF NOT EXISTS BLOBs (ID INTEGER PRIMARY KEY AUTOINCREMENT, OwnerID TEXT NOT NULL, ObjectType TEXT, Content TEXT)");
            Execute("CREATE TABLE IF NOT EXISTS Relations (StructureID TEXT NOT NULL, ParentID TEXT NOT NULL, ChildID TEXT NOT NULL)");
        }

        public T GetByID<V>(string id) where V : T
        {
            ICollection<T> found = Query(Activator.CreateInstance<V>().GetByIdQuery(id));
            foreach (T entity in found)
            {
                return entity;
            }
            return default;
        }

        public ICollection<T> GetAll<V>() where V : T => Query(Activator.CreateInstance<V>().GetAllQuery());

        public ICollection<T> GetAll<V>(string ownerID) where V : T => Query(Activator.CreateInstance<V>().GetByOwnerIdQuery(ownerID));

        public void Insert(T entity) => Execute(entity.InsertQuery());

        public void Insert(List<T> entities)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                entities.ForEach(Insert);
                transaction.Commit();
            }
        }

        public void Update(T entity) => Execute(entity.UpdateQuery());

        /// <summary>
        /// Replaces the entities a structure owns: the removed ones go (by the structure's ID, as
        /// entities without an own ID are deleted) and the added ones come in, in one transaction.
        /// </summary>
        public void Update(List<T> removed, List<T> added, string structureID)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                if (removed.Count > 0)
                {
                    Execute(removed[0].DeleteByOwnerIdQuery(structureID));
                }
                added.ForEach(Insert);
                transaction.Commit();
            }
        }

        public void Delete<V>(string id) where V : T => Execute(Activator.CreateInstance<V>().DeleteByOwnerIdQuery(id));

        private void Execute(string query)
        {
            using (var command = new SQLiteCommand(query, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private ICollection<T> Query(string query)
        {
            var result = new List<T>();
            using (var command = new SQLiteCommand(query, connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var entity = new T();
                    entity.MapFromReader(reader);
                    result.Add(entity);
                }
            }
            return result;
        }
    }
}
