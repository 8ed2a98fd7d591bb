/*
 * Each entity supplies its own SQL text for reading, inserting, updating and deleting, by ID or by
 * owner ID. MapFromReader fills the entity from the current SQLiteDataReader row.
 */
using System.Data.SQLite;

namespace TelleVel.Models.Interfaces
{
    public interface IZenneTraEntity
    {
        string GetByIdQuery(string id); 
        string GetAllQuery();
        string GetByOwnerIdQuery(string ownerID);
        string InsertQuery();
        string UpdateQuery();
        string DeleteQuery(string id);
        string DeleteByOwnerIdQuery(string ownerID);
        void MapFromReader(SQLiteDataReader reader);
    }
}
