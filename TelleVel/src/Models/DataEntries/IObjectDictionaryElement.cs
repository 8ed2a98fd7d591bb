/*
 * Describes one object dictionary entry, addressed by index and subindex, with access rights, data
 * type, and error and warning reporting. It holds a value, a last-read value and a template value,
 * each readable as int. Values can be set from strings in an ODFormatEnum format.
 */
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using DeviceObjectDictionary;
using TelleVel.Models.Interfaces;

namespace TelleVel.Models.DataEntries
{
    public interface IObjectDictionaryElement : INamedUniqueData, IErrorReporter, IWarningReporter
    {
        bool IsSafeValue { get; set; }
        string ParentDataEntryName { get; set; }
        /// <summary>
        /// Index is 16-bit and SubIndex 8-bit; the Hex properties below are read-only views of
        /// them.
        /// </summary>
        ushort Index { get; set; }
        byte SubIndex { get; set; }
        string IndexAsHex {get;}
        string SubindexAsHex {get;}
        bool IsEditable { get; set; }
        ObjectAccess Access { get; set; }
        ObjectEntryDataType ValueType { get; set; }
        void GetParameter();
        IObjectDictionaryElement ToObjectDictionaryDataEntry();
        void LastReadToValue();
        int GetValueAsInt();
        string GetValueAsString();
        string GetValueAsString(ODFormatEnum dataFormat);
        int GetLastReadValueAsInt();
        int GetTemplateValueAsInt();
        /// <summary>
        /// With no arguments, Clone passes item as null and newID as true.
        /// </summary>
        Item Clone(Item item = null, bool newID = true);
        void DataEntryToOdCheck(ObjectDictionary objectDictionary);
        void SetValueFromString(string value);
        void SetValueFromString(string value, ODFormatEnum dataFormat);
        void SetLastReadValueFromInt(int value);
        void SetLastReadValueFromString(string value);
    }  
}
