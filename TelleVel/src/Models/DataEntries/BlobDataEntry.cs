using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
  [Serializable]
  public class BlobDataEntry : DataEntryBase
  {
    /// <summary>
    /// the value as byte array
    /// </summary>
    [XmlIgnore]
    public byte[] Value { get; set; }

    /// <summary>
    /// does the dataentry contain a valid binary value
    /// </summary>
    [XmlIgnore]
    public bool HaveValidValue { get => Value != null && Value.Length != 0; }

    /// <summary>
    /// Not supported for BLOB values
    /// </summary>
    /// <returns>Never returns</returns>
    public override int GetValueAsInt()
    {
      throw new NotSupportedException(Properties.Resources.BlobDataEntry_GetValueAsInt_BLOB_objects_cannot_be_represented_as_string);
    }

    /// <summary>
    /// Not supported for BLOB values
    /// </summary>
    /// <param name="value">The value as int</param>
    public override void SetValueFromInt(int value)
    {
      throw new NotSupportedException(Properties.Resources.BlobDataEntry_GetValueAsInt_BLOB_objects_cannot_be_represented_as_string);
    }

    public override Item Clone(Item item = null, bool newID = true)
    {
      BlobDataEntry newDataEntry = (BlobDataEntry)item ?? new BlobDataEntry();
      newDataEntry = (BlobDataEntry)base.Clone(newDataEntry, newID);
      if (this.Value != null)
      {
        newDataEntry.Value = new byte[this.Value.Length];
        Array.Copy(this.Value, newDataEntry.Value, this.Value.Length);
      }

      return newDataEntry;
    }

    public override void SetValueFromString(string value) => throw new NotImplementedException();
  }
}
