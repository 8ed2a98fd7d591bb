/*
 * Storage contract over entity type T; reads and deletes take a type argument V constrained to T,
 * so callers name the concrete subtype.
 */
using System.Collections.Generic;

namespace TelleVel.DataAccessLayer
{
    public interface IRepository<T>
    {
        void CreateDatabase();

        T GetByID<V>(string id) where V : T;
        ICollection<T> GetAll<V>() where V : T;
        ICollection<T> GetAll<V>(string ownerID) where V : T;

        void Insert(T entity);
        void Insert(List<T> entities);

        void Update(T entity);
        /// <summary>
        /// Applies removed and added lists in one call, scoped to one structure ID.
        /// </summary>
        void Update(List<T> removed, List<T> added, string structureID);

        void Delete<V>(string id) where V : T;
    }
}
