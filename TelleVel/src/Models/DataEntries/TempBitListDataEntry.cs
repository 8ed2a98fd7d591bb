using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
  /// <summary>
  /// only exists for the creation of the OD. 
  /// this element is the basis for the combination of OD elements
  /// </summary>
  [Serializable]
  public class TempBitListDataEntry : DataEntryBase, IObjectDictionaryElement, IErrorReporter, IWarningReporter
  {
    /// <summary>
    /// a list of all the combined modulentries
    /// </summary>
    private List<IObjectDictionaryElement> combinedDataEntries = new List<IObjectDictionaryElement>();
    /// <summary>
    /// the list of the data entries
    /// </summary>
    public IReadOnlyList<IObjectDictionaryElement> CombinedDataEntries { get => this.combinedDataEntries.AsReadOnly(); }

    /// <summary>
    /// is the value containing a safety value
    /// </summary>
    public bool IsSafeValue { get; set; }

    /// <summary>
    /// the index (combined index of the objects)
    /// </summary>
    public ushort Index { get; set; }

    /// <summary>
    /// the subindex (combined subindex of the objects)
    /// </summary>
    public byte SubIndex { get; set; }

    /// <summary>
    /// The binary value (combined value of the objects)
    /// </summary>
    public uint BinaryValue { get; private set; }

    /// <summary>
    /// the mask value (could be used to send a combined message to the device)
    /// </summary>
    public uint MaskValue { get; private set; }

    /// <summary>
    /// name of the parent object
    /// </summary>
    public string ParentDataEntryName { get; set; }

    /// <summary>
    /// the index as hex value
    /// </summary>
    public string IndexAsHex { get => throw new NotImplementedException(); }

    /// <summary>
    /// the subindex as hex value
    /// </summary>
    public string SubindexAsHex { get => throw new NotImplementedException(); }

    /// <summary>
    /// apply the value from a sub data entry
    /// </summary>
    /// <param name="source">the source data entry</param>
    public void ApplyValueFromBitContainer(IBitContainerDataEntry source)
    {
      this.BinaryValue =
      lanbenia.techbase.numeric.BinaryConvertor.ModifyValueWithBitMask(
        targetValue: this.BinaryValue,
        valueToApply: source.GetMaskedValue,
        bitMask: source.GetBitMask);

      this.combinedDataEntries.Add(source);
    }

    /// <summary>
    /// returns the value as integer
    /// </summary>
    /// <returns></returns>
    public override int GetValueAsInt() => (int)this.BinaryValue;

    /// <summary>
    /// Sets the value as int (if possible) 
    /// </summary>
    /// <param name="value"></param>
    public override void SetValueFromInt(int value) => this.BinaryValue = (uint)value;

    public void GetParameter() => throw new NotImplementedException();

    public override Item Clone(Item item = null, bool newID = true)
    {
      TempBitListDataEntry newDataEntry = (TempBitListDataEntry)item ?? new TempBitListDataEntry();
      newDataEntry = (TempBitListDataEntry)base.Clone(newDataEntry, newID);
      newDataEntry.Index = Index;
      newDataEntry.SubIndex = SubIndex;
      newDataEntry.IsSafeValue = IsSafeValue;
      newDataEntry.BinaryValue = BinaryValue;
      newDataEntry.MaskValue = MaskValue;
      newDataEntry.ParentDataEntryName = ParentDataEntryName;
      newDataEntry.combinedDataEntries = new List<IObjectDictionaryElement>(this.combinedDataEntries);
      return newDataEntry;
    }

    public void LastReadToValue() => throw new NotImplementedException();

    /// <summary>
    /// The last read value as integer
    /// </summary>
    /// <returns></returns>
    public int GetLastReadValueAsInt() => 0;

    /// <summary>
    /// The template value as integer
    /// </summary>
    /// <returns></returns>
    public int GetTemplateValueAsInt() => 0;

    /// <summary>
    /// The value asstring
    /// </summary>
    /// <returns></returns>
    public string GetValueAsString() => string.Empty;

    /// <summary>
    /// looks for issues like: min value smaller than disabled value
    /// </summary>
    /// <returns></returns>
    public List<string> GetObjectsErrors() => throw new NotImplementedException();

    /// <summary>
    /// checks the data entry
    /// </summary>
    /// <param name="objectDictionary">the od to check the entry agains</param>
    public void DataEntryToOdCheck(ObjectDictionary objectDictionary) => throw new NotImplementedException();

    /// <summary>
    /// converts the DEv2 structure to an OD entry
    /// </summary>
    /// <returns></returns>
    public IObjectDictionaryElement ToObjectDictionaryDataEntry() => throw new NotImplementedException();

    /// <summary>
    /// Sets the value from string.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="dataFormat">The data format.</param>
    public void SetValueFromString(string value, ODFormatEnum dataFormat) => throw new NotImplementedException();

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    /// <param name="dataFormat">The data format.</param>
    public string GetValueAsString(ODFormatEnum dataFormat) => throw new NotImplementedException();

    /// <summary>
    /// sets the last read value
    /// </summary>
    /// <param name="value"></param>
    public void SetLastReadValueFromInt(int value) => throw new NotImplementedException();

    /// <summary>
    /// Sets the last read value from int.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetLastReadValueFromString(string value) => throw new NotImplementedException();

    public override void SetValueFromString(string value) => throw new NotImplementedException();
  }
}
