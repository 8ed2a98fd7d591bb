/*
 * Represents one row of the Relations table, which links a parent GUID to a child GUID within a
 * structure, and builds the SQLite statements for that row as strings. Rows have no ID of their
 * own. They are read with GetAllQuery or by StructureID, added with InsertQuery, and removed only
 * in bulk per StructureID. The by-ID get, update and delete members throw NotImplementedException.
 */
using System;
using System.Data.SQLite;

using TelleVel.Models.Interfaces;

namespace TelleVel.Tree
{
    public class ParentChildRelationshipEntity : IZenneTraEntity
    {
        public Guid StructureID { get; set; }
        public Guid ParentID { get; set; }
        public Guid ChildID { get; set; }

        /// <summary>
        /// Both fields are checked independently, so a self-link whose parent and child both equal
        /// oldID has both replaced.
        /// </summary>
        public void ReplaceID(Guid oldID, Guid newID)
        {
            if (oldID == this.ParentID)
            {
                this.ParentID = newID;
            }

            if (oldID == this.ChildID)
            {
                this.ChildID = newID;
            }
        }

        public string GetByIdQuery(string id)
        {
            throw new NotImplementedException(Properties.Resources.ParentChildRelationshipEntity_GetByIdQuery_Parent_Child_relationship_objects_do_not_have_an_ID);
        }

        public string GetAllQuery()
        {
            return "SELECT StructureID, ParentID, ChildID FROM Relations";
        }

        public string GetByOwnerIdQuery(string ownerID)
        {
            // Single quotes in ownerID are doubled so they stay inside the SQL literal; a null
            // ownerID concatenates as empty text, giving StructureID=''.
            return "SELECT StructureID, ParentID, ChildID FROM Relations WHERE StructureID='" + ownerID?.Replace("'", "''") + "'";
        }

        public string InsertQuery()
        {
            return "INSERT INTO Relations(StructureID, ParentID, ChildID) " +
                string.Format("VALUES('{0}', '{1}', '{2}')", this.StructureID, this.ParentID, this.ChildID);
        }

        public string UpdateQuery()
        {
            throw new NotImplementedException(Properties.Resources.ParentChildRelationshipEntity_UpdateQuery_Parent_Child_relationship_objects_cannot_be_update_due_they_have_no_an_ID);
        }

        public string DeleteQuery(string id)
        {
            throw new NotImplementedException(Properties.Resources.ParentChildRelationshipEntity_DeleteQuery_Parent_Child_relationship_objects_cannot_be_deleted_directly_due_they_have_no_an_ID);
        }

        public string DeleteByOwnerIdQuery(string ownerID)
        {
            return "DELETE FROM Relations WHERE StructureID='" + ownerID?.Replace("'", "''") + "'";
        }

        public void MapFromReader(SQLiteDataReader reader)
        {
            // Guid.Parse throws FormatException for a column whose text is not a GUID, including a
            // NULL column whose ToString is empty.
            this.StructureID = Guid.Parse(reader["StructureID"].ToString());
            this.ParentID = Guid.Parse(reader["ParentID"].ToString());
            this.ChildID = Guid.Parse(reader["ChildID"].ToString());
        }
    }
}
