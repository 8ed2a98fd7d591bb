using System;
using System.Data.SQLite;
using System.Globalization;
using TelleVel.Models.Interfaces;

namespace TelleVel.Models.Entities
{
  /// <summary>
  /// Defines the structure for a BLOB.
  /// <para>The database table contains:</para>
  /// <para> ID - The data structure ID</para>
  /// <para> OwnerID - The ID of the data structure owner</para>
  /// <para> Content - The binary file content</para>
  /// </summary>
  public class BlobEntity : IZenneTraEntity
  {
    /// <summary>
    /// Part of the Primary key 
    /// </summary>
    public Guid OwnerID { get; set; }


    /// <summary>
    /// The binary file content
    /// </summary>
    public byte[] Content { get; set; }

    /// <summary>
    /// Query the database to retrieve the specified block
    /// </summary>
    /// <param name="id">the id of the block</param>
    /// <returns>a string containing the query</returns>
    public string GetByIdQuery(string id)
    {
      throw new NotImplementedException(Properties.Resources.BlobEntity_GetByIdQuery_BLOB_Entries_have_no_own_ID_s);
    }

    /// <summary>
    /// Query the database to retrieve all blocks
    /// </summary>
    /// <returns>a string containing the query</returns>
    public string GetAllQuery() => "SELECT ID, OwnerID, ObjectType, Content FROM BLOBs";

    /// <summary>
    /// Query the database to retrieve the block with the specified owner
    /// </summary>
    /// <param name="ownerID">the ownerID</param>
    /// <returns>a string containing the query</returns>
    public string GetByOwnerIdQuery(string ownerID) => $"SELECT OwnerID, Content FROM BLOBs WHERE OwnerID='{ownerID?.Replace("'", "''")}'";

    /// <summary>
    /// Query the database to insert the block with the specified owner.
    /// </summary>
    /// <returns>a string containing the query</returns>
    public string InsertQuery()
    {
      string content = Content == null ? string.Empty : BitConverter.ToString(Content).Replace("-", string.Empty);
      return "INSERT INTO BLOBs (OwnerID, Content) " +
             $"VALUES('{OwnerID}', '{content}')";
    }

    /// <summary>
    /// Query the database to update the block with the specified owner
    /// </summary>
    /// <remarks>
    ///  Updates every row of this owner; a BLOB data entry owns two rows (body and value), so
    ///  saving deletes and inserts them instead.
    /// </remarks>
    /// <returns>a string containing the query</returns>
    public string UpdateQuery()
    {
      string content = Content == null ? string.Empty : BitConverter.ToString(Content).Replace("-", string.Empty);
      return "UPDATE BLOBs SET " +
             $"OwnerID='{OwnerID}', " +
             $"Content='{content}' " +
             $"WHERE OwnerID='{OwnerID}'";
    }

    /// <summary>
    /// Query the database to delete the block with the specified owner
    /// </summary>
    /// <param name="id">the id of the block</param>
    /// <returns>a string containing the query</returns>
    public string DeleteQuery(string id)
    {
      throw new NotImplementedException(Properties.Resources.BlobEntity_GetByIdQuery_BLOB_Entries_have_no_own_ID_s);
    }

    /// <summary>
    /// Query the database to delete the block with the specified ownerID
    /// </summary>
    /// <remarks>
    ///  the value could be in the Owner ID or in the ID,
    ///  but for Blobs the OwnerID is the primary key
    /// </remarks>
    /// <param name="ownerID">the ownerID</param>
    /// <returns>a string containing the query</returns>
    public string DeleteByOwnerIdQuery(string ownerID) => $"DELETE FROM BLOBs WHERE OwnerID='{ownerID?.Replace("'", "''")}'";

    /// <summary>
    /// Maps the database reader to the Entity
    /// </summary>
    /// <param name="reader">the reader</param>
    public void MapFromReader(SQLiteDataReader reader)
    {
      OwnerID = Guid.Parse(reader["OwnerID"].ToString());
      string contentString = reader["Content"].ToString();
      Content = new byte[contentString.Length / 2];
      for (int i = 0; i < Content.Length; i++)
      {
        Content[i] = byte.Parse(contentString.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      }
    }
  }
}
