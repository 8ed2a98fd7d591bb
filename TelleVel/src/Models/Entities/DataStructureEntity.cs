using System;
using System.Data.SQLite;
using TelleVel.Models.Interfaces;

namespace TelleVel.Models.Entities
{
  /// <summary>
  /// Defines the first part for the data structure entity.
  /// <para> ID - The data structure ID</para>
  /// <para>  Type - The data structure type</para>
  /// <para>  Name - The data structure name</para>
  /// <para>  CreationDate - The creation date</para>
  /// <para>  LastUpdate - The date of the last changes</para>
  /// <para>  LastAccess - The date of the last access</para>
  /// </summary>
  public class DataStructureEntity : IZenneTraEntity
  {
    /// <summary>
    /// Part of the Primary key 
    /// </summary>
    public Guid ID { get; set; }

    /// <summary>
    /// Type of the object  
    /// </summary>
    public string DataStructureType { get; set; }

    /// <summary>
    /// Name of the DataStructure (ZenneTraProject, ZenneTraBusSystem, ZenneTraModule, ClipboardData etc.).
    /// </summary>
    public string DataStructureName { get; set; }

    /// <summary>
    /// Date of creation of the Datastructure
    /// </summary>
    public DateTime CreationDate { get; set; } = DateTime.Now;

    /// <summary>
    /// Last update of the Datastructure
    /// </summary>
    public DateTime LastUpdate { get; set; } = DateTime.Now;

    /// <summary>
    /// Last time the Datastructure was accessed
    /// </summary>
    public DateTime LastAccess { get; set; } = DateTime.Now;

    /// <summary>
    /// Query the database to retrieve the specified DataStructure
    /// </summary>
    /// <param name="id">the id of the DataStructure</param>
    /// <returns>a string containing the query</returns>
    public string GetByIdQuery(string id) => $"SELECT ID, Type, Name, CreationDate, LastUpdate, LastAccess FROM DataStructures WHERE ID='{id?.Replace("'", "''")}'";

    /// <summary>
    /// Query the database to retrieve all DataStructures
    /// </summary>
    /// <returns>a string containing the query</returns>
    public virtual string GetAllQuery() => "SELECT ID, Type, Name, CreationDate, LastUpdate, LastAccess FROM DataStructures";

    /// <summary>
    /// Query the database to retrieve all DataStructures with the specified owner
    /// </summary>
    /// <param name="ownerID">the ownerID</param>
    /// <returns>a string containing the query</returns>
    public string GetByOwnerIdQuery(string ownerID) => GetByIdQuery(ownerID);

    /// <summary>
    /// Query the database to insert the DataStructure
    /// </summary>
    /// <returns>a string containing the query</returns>
    public string InsertQuery() =>
      "INSERT INTO DataStructures (ID, Type, Name, CreationDate, LastUpdate, LastAccess) " +
      $"VALUES('{ID}', '{DataStructureType?.Replace("'", "''")}', '{DataStructureName.Replace("'", "''")}', "
              + $"'{CreationDate.ToString(Properties.Resources.DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss)}', "
              + $"'{LastUpdate.ToString(Properties.Resources.DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss)}', "
              + $"'{LastAccess.ToString(Properties.Resources.DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss)}')";

    /// <summary>
    /// Query the database to update the DataStructure
    /// </summary>
    /// <returns>a string containing the query</returns>
    public string UpdateQuery() =>
      "UPDATE DataStructures SET "
      + $"Type='{DataStructureType?.Replace("'", "''")}', "
      + $"Name='{DataStructureName.Replace("'", "''")}', "
      + $"LastUpdate='{LastUpdate.ToString(Properties.Resources.DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss)}', "
      + $"LastAccess='{LastAccess.ToString(Properties.Resources.DataStructureEntity_InsertQuery_yyyy_MM_dd_HH_mm_ss)}' "
      + $"WHERE ID='{ID}'";

    /// <summary>
    /// Query the database to delete the DataStructure with the specified owner
    /// </summary>
    /// <param name="id">the id of the DataStructure</param>
    /// <returns>a string containing the query</returns>
    public string DeleteQuery(string id) => $"DELETE FROM DataStructures WHERE ID='{id?.Replace("'", "''")}'";

    /// <summary>
    /// Query the database to delete the DataStructure with the specified ownerID
    /// </summary>
    /// <remarks>
    ///  the value could be in the Owner ID or in the ID,
    ///  but for Blobs the OwnerID is the primary key
    /// </remarks>
    /// <param name="ownerID">the ownerID</param>
    /// <returns>a string containing the query</returns>
    public string DeleteByOwnerIdQuery(string ownerID) => DeleteQuery(ownerID);

    /// <summary>
    /// Maps the database reader to the Entity
    /// </summary>
    /// <param name="reader">the reader</param>
    public void MapFromReader(SQLiteDataReader reader)
    {
      this.ID = Guid.Parse(reader["ID"].ToString());
      this.DataStructureType = reader["Type"].ToString();
      this.DataStructureName = reader["Name"].ToString();
      this.CreationDate = Convert.ToDateTime(reader["CreationDate"]);
      this.LastUpdate = Convert.ToDateTime(reader["LastUpdate"]);
      this.LastAccess = Convert.ToDateTime(reader["LastAccess"]);
    }
  }
}
