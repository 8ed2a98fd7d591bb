/*
 * Loads a device object dictionary from raw bytes and builds an in-memory model of it. The
 * constructor parses the same bytes twice: once as XML into an ObjectDictionaryFile, which here
 * supplies sub entry names, and once through NanoLib for structure, data types, access rights and
 * default values. Each NanoLib object becomes an ObjectEntry whose sub entries are
 * ObjectSubEntry<T> instances, with T chosen from the data type. The objects are collected both in
 * the observable Objects list and in an immutable array indexed by object index. That array then
 * goes to the communicator inside an ObjectDictionaryAccessor, and the string helpers format
 * supported product codes and software versions.
 */
using Nlc;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.files;
using lanbenia.pnds.model.files.od;
using lanbenia.techbase.filesystem;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Xml.Serialization;

namespace DeviceObjectDictionary
{
    /// <summary>
    /// Local data type codes. The constructor casts NanoLib's data type straight to this enum, and
    /// a cast keeps the numeric value, so a member is only matched when its number equals NanoLib's
    /// code for the same type. Description holds the short display text.
    /// </summary>
    public enum ObjectEntryDataType
    {
        [Description("Invalid")]
        Invalid = 0x0000,
        [Description("Bool")]
        Bool = 0x0001,
        [Description("U8")]
        U8 = 0x0005,
        [Description("U16")]
        U16 = 0x0006,
        [Description("U32")]
        U32 = 0x0007,
        [Description("I8")]
        I8 = 0x0002,
        [Description("I16")]
        I16 = 0x0003,
        [Description("I32")]
        I32 = 0x0004,
        [Description("REAL32")]
        REAL32 = 0x0008,
        [Description("VS")]
        VS = 0x0009,
        [Description("OS")]
        OS = 0x000A,
        [Description("DOMAIN")]
        DOMAIN = 0x000F,
        [Description("N2")]
        N2 = 0x0071,
        [Description("N4")]
        N4 = 0x0072,
        [Description("V2")]
        V2 = 0x0073,
        [Description("X2")]
        X2 = 0x007B,
        [Description("X4")]
        X4 = 0x007C,
        // Further CANopen types that TelleVel's data entries, oscilloscope channels and type lists name.
        [Description("TIME_OF_DAY")]
        TIME_OF_DAY = 0x000C,
        [Description("TIME_DIFFERENCE")]
        TIME_DIFFERENCE = 0x000D,
        [Description("Int24")]
        Int24 = 0x0010,
        [Description("Real64")]
        Real64 = 0x0011,
        [Description("Int40")]
        Int40 = 0x0012,
        [Description("Int48")]
        Int48 = 0x0013,
        [Description("UInt24")]
        UInt24 = 0x0016,
        [Description("UInt40")]
        UInt40 = 0x0018,
        [Description("PDO_COMMUNICATION_PARAMETER")]
        PDO_COMMUNICATION_PARAMETER = 0x0020,
        [Description("ARRAY")]
        ARRAY = 0x0101,
        [Description("NX_SDO_COMMUNICATION_PARAMETER")]
        NX_SDO_COMMUNICATION_PARAMETER = 0x0102,
        [Description("NX_PDO_COMMUNICATION_PARAMETER")]
        NX_PDO_COMMUNICATION_PARAMETER = 0x0103,
        [Description("DEVICE_ASSIGNMENT")]
        DEVICE_ASSIGNMENT = 0x0104,
        [Description("LANGUAGE_CODE_ISO_ENCODED")]
        LANGUAGE_CODE_ISO_ENCODED = 0x0105,
        [Description("MODULAR_VENDOR_ASSIGNMENT")]
        MODULAR_VENDOR_ASSIGNMENT = 0x0106,
        [Description("IEC_61131_3_TIME")]
        IEC_61131_3_TIME = 0x0107,
        [Description("MODULE_SERIAL_NUMBER")]
        MODULE_SERIAL_NUMBER = 0x0108,
        [Description("SOFTLOAD_RESTART")]
        SOFTLOAD_RESTART = 0x0109,
        /// <summary>
        /// GetObjectDataType returns this for a missing object, and ConvertDataType returns it for
        /// an unmapped type. BitLength gives 0 for it.
        /// </summary>
        [Description("UNKNOWN")]
        UNKNOWN = 0xFFFF,
    };


    public partial class ObjectDictionary
    {
        /// <summary>
        /// One slot for every possible 16-bit object index, so a lookup is a direct array access;
        /// the slots of indexes the dictionary does not define hold null.
        /// </summary>
        private readonly ImmutableArray<ObjectEntry> objectEntryRegistry;

        /// <summary>
        /// May be null, in which case the constructor skips the notification.
        /// </summary>
        private readonly IObjectDictionaryComm communicator;

        /// <summary>
        /// Parsed XML form of the same input bytes, consulted for each sub entry for a name that
        /// takes precedence over NanoLib's.
        /// </summary>
        private ObjectDictionaryFile? _objDict;

        /// <summary>
        /// Read-only view over the list the constructor fills in ascending index order. It is
        /// assigned before the loop, so every object added afterwards is visible through it.
        /// </summary>
        public ReadOnlyObservableCollection<ObjectEntry> Objects { get; }

        /// <summary>
        /// Gets the data type of the object sub entry at the given index and sub index
        /// </summary>
        public ObjectEntryDataType GetObjectDataType(ushort index, byte subIndex)
        {
            // Find our object
            var obj = GetObject(index, subIndex);

            // Check
            if (obj == null)
            {
                // A null from the lookup gives UNKNOWN rather than an exception, so callers have
                // to test for it.
                return ObjectEntryDataType.UNKNOWN;
            }

            // Return
            return obj.DataType;
        }

        /// <summary>
        /// All loading happens here: the XML load runs first, then NanoLib parses the bytes, and a
        /// NanoLib error throws ArgumentException with NanoLib's error text. The working array has
        /// UInt16.MaxValue + 1 slots, so every ushort index fits. Indexes for which NanoLib reports
        /// an error are skipped and stay null. The communicator is notified last, after Objects and
        /// the registry are complete.
        /// </summary>
        public ObjectDictionary(byte[] input, IObjectDictionaryComm dictionaryComm)
        {
            // Get nanolib
            var nanoLib = Nanolib.getNanoLibAccessor();

            // Get object dictionary library
            var objectDictionaryLibrary = nanoLib.getObjectDictionaryLibrary();

            // The bytes are decoded as UTF-8 text for this XML load only; NanoLib receives the raw
            // bytes unchanged below.
            _objDict = XmlFunctions.LoadString<ObjectDictionaryFile>(Encoding.UTF8.GetString(input));

            // Parse the file, get the object dictionary
            var resultObjDictionary = objectDictionaryLibrary.addObjectDictionary(new ByteVector(input));

            // Check for an error
            if (resultObjDictionary.hasError())
            {
                // Throw exception
                throw new ArgumentException(
                    string.Format(Properties.Resources.ObjectDictionary_ObjectDictionary_Object_dictionary_parce_error__0_, resultObjDictionary.getError()));
            }

            // Get nanolib representation
            var objectDictionaryNlc = resultObjDictionary.getResult();

            // Prepare
            ObjectEntry?[] objectEntries = new ObjectEntry[UInt16.MaxValue + 1];

            // Create observable collection
            var objects = new ObservableCollection<ObjectEntry>();

            // Create the public read-only observable collection
            this.Objects = new ReadOnlyObservableCollection<ObjectEntry>(objects);

            // Loop all
            for (ushort objIndex = 0; objIndex < UInt16.MaxValue; objIndex++)
            {
                // Try and get the object
                var resultObjEntry = objectDictionaryNlc.getObjectEntry(objIndex);

                // Check
                if (!resultObjEntry.hasError())
                {
                    // Get the object
                    var objEntry = resultObjEntry.getResult();

                    // Create subentries collection
                    var subEntries = new ObservableCollection<ObjectSubEntryBase>();
                    // The read-only wrapper exists before the ObjectEntry so the entry can hold it
                    // from construction, while the loop below still adds to the underlying list.
                    // This runs only for indexes where NanoLib returned an object without error.
                    var subEntriesReadOnly = new ReadOnlyObservableCollection<ObjectSubEntryBase>(subEntries);

                    // Create the object entry right away
                    var objectEntry = new ObjectEntry(
                        this,
                        objEntry.getIndex(),
                        objEntry.getName(),
                        objEntry.getPrivate(),
                        objEntry.getDataType().ToString(),
                        objEntry.getMaxSubIndex(),
                        objEntry.getObjectCode().ToString(),
                        objEntry.getObjectSaveable().ToString(),
                        subEntriesReadOnly);

                    // Loop subentry
                    for (int subIndexValue = 0; subIndexValue <= objEntry.getMaxSubIndex(); subIndexValue++)
                    {
                        var subIndex = (byte)subIndexValue;
                        // Create subentry
                        ObjectSubEntryBase? sub = null;

                        // Looks the sub entry up in the parsed XML using hex text keys. For
                        // example, index 8192 with sub index 10 gives "0x2000" and "0x0A". A null
                        // result means the file has no match, and every case below then takes
                        // NanoLib's name instead.
                        var subDataFromFile =
                            _objDict
                                .GetRawSubEntry(
                                    $"0x{objectEntry.Index:X4}",
                                    $"0x{subIndex:X2}");

                        // Get the data type from nanolib
                        var dataTypeFromNanoLib = objEntry.getSubEntry(subIndex).getDataType();

                        // Picks the CLR type of the sub entry from NanoLib's data type. A type
                        // with no case leaves sub null, so that sub entry is left out, and an
                        // object's SubEntries can hold fewer than MaxSubIndex + 1 items. Every
                        // case casts NanoLib's type to the local enum by number. The string and
                        // domain cases keep the whole bit length, as it can exceed 255.
                        switch (dataTypeFromNanoLib)
                        {
                            case Nlc.ObjectEntryDataType.DATA_TYPE_BOOLEAN:
                                {
                                    sub = new ObjectSubEntry<bool>(objectEntry,
                                        false,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED8:
                                {
                                    // The second argument is the starting value for the chosen CLR
                                    // type. The remaining arguments carry the name, sub index,
                                    // type, bit length, SDO access and PDO access read from
                                    // NanoLib.
                                    sub = new ObjectSubEntry<byte>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED16:
                                {
                                    sub = new ObjectSubEntry<ushort>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED32:
                                {
                                    sub = new ObjectSubEntry<UInt32>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER8:
                                {
                                    sub = new ObjectSubEntry<SByte>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER16:
                                {
                                    sub = new ObjectSubEntry<Int16>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER32:
                                {
                                    sub = new ObjectSubEntry<Int32>(objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // REAL32 is given UInt32 as its CLR type, the same 32-bit width,
                            // rather than float.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_REAL32:
                                {
                                    sub = new ObjectSubEntry<UInt32>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // Visible strings start from string.Empty rather than null.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING:
                                {
                                    sub = new ObjectSubEntry<String>(
                                        objectEntry,
                                        string.Empty,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // Octet strings use byte[], and default for an array type is null.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_OCTET_STRING:
                                {
                                    sub = new ObjectSubEntry<Byte[]>(
                                        objectEntry,
                                        default,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // Domains are handled like octet strings: byte[] starting at null.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_DOMAIN:
                                {
                                    sub = new ObjectSubEntry<Byte[]>(
                                        objectEntry,
                                        default,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // The two-byte and four-byte undefined types map to signed Int16 and
                            // Int32 of matching width.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_2:
                                {
                                    sub = new ObjectSubEntry<Int16>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_4:
                                {
                                    sub = new ObjectSubEntry<Int32>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // Two-byte version values map to UInt16.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_NTCVERSION_UNSIGNED_2:
                                {
                                    sub = new ObjectSubEntry<UInt16>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            // The position types map to unsigned types by width: UInt16 here and
                            // UInt32 for the four-byte form.
                            case Nlc.ObjectEntryDataType.DATA_TYPE_NTCPOSITION_2:
                                {
                                    sub = new ObjectSubEntry<UInt16>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                            case Nlc.ObjectEntryDataType.DATA_TYPE_NTCPOSITION_4:
                                {
                                    sub = new ObjectSubEntry<UInt32>(
                                        objectEntry,
                                        0,
                                        subDataFromFile is null
                                                ? objEntry.getSubEntry(subIndex).getName()
                                                : subDataFromFile.Name,
                                        objEntry.getSubEntry(subIndex).getSubIndex(),
                                        (ObjectEntryDataType)objEntry.getSubEntry(subIndex).getDataType(),
                                        (byte)objEntry.getSubEntry(subIndex).getBitLength(),
                                        objEntry.getSubEntry(subIndex).getSdoAccess(),
                                        objEntry.getSubEntry(subIndex).getPdoAccess());
                                    break;
                                }
                        }

                        // Check
                        if (sub != null)
                        {
                            // Default values are set after construction because the sub entry
                            // constructor takes none. This happens only for sub entries that
                            // matched a case above.
                            sub.DefaultValues = objEntry.getSubEntry(subIndex).getDefaultValues();

                            // Add
                            subEntries.Add(sub);
                        }
                    }

                    // Add this object to the observable COlletion
                    objects.Add(objectEntry);

                    // Add to the array
                    objectEntries[objectEntry.Index] = objectEntry;
                }
            }

            // Create the final objects
            objectEntryRegistry = objectEntries.ToImmutableArray();

            // Store the communicator
            this.communicator = dictionaryComm;

            // Notify the communicator layer
            this.communicator?.SetObjectDictionaryAccessor(new ObjectDictionaryAccessor(this.objectEntryRegistry));
        }

        public bool IsCustomOD
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the text from resources: the prefix, followed by each code passed through the
        /// per-item format, in list order. An empty list returns string.Empty, without the prefix.
        /// </summary>
        public string GetSupportedProductCodesAsString()
        {
            var output = Properties.Resources.ObjectDictionary_GetSupportedProductCodesAsString_Product_codes__;

            var supportedProductCodes = GetSupportedProductCodes();
            if (supportedProductCodes.Count > 0)
            {
                // Each append creates a new string, so the cost grows with the number of codes.
                supportedProductCodes.ForEach(pc => output += string.Format(Properties.Resources.ObjectDictionary_GetSupportedProductCodesAsString__0___, pc));

                // Cuts the last two characters, which come from the final formatted item. With
                // codes A and B, the result is the prefix plus item(A) plus item(B), minus its
                // last two characters.
                output = output.Remove(output.Length - 2);

                return output;
            }
            return string.Empty;
        }

        /// <summary>
        /// Follows the same steps as GetSupportedProductCodesAsString, using the software version
        /// prefix and per-item format, and returns string.Empty when there are no versions.
        /// </summary>
        public string GetSupportedSoftwareVersionsAsString()
        {
            var output = Properties.Resources.ObjectDictionary_GetSupportedSoftwareVersionsAsString_Software_version__;

            var supportedSoftwareVersions = GetSupportedSoftwareVersions();
            if (supportedSoftwareVersions.Count > 0)
            {
                supportedSoftwareVersions.ForEach(sv => output += string.Format(Properties.Resources.ObjectDictionary_GetSupportedSoftwareVersionsAsString__0___, sv));

                // Removes the last two characters of the final formatted version, just as for
                // product codes.
                output = output.Remove(output.Length - 2);

                return output;
            }
            return string.Empty;
        }

        /// <summary>
        /// Treats each char as one byte by keeping only its low 8 bits, so a char above 0xFF loses
        /// its high bits. The byte 0xAC is replaced by 0x80, and the bytes are then decoded as
        /// UTF-8. Input made only of chars below 0x80 comes back unchanged, and byte sequences that
        /// are not valid UTF-8 decode to the replacement character.
        /// </summary>
        private static string FixEncoding(string input)
        {
            // One byte per char, so the byte array is exactly input.Length long.
            byte[] bytes = new byte[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                bytes[i] = (byte)input[i];

                if (bytes[i] == 0xAC)
                {
                    bytes[i] = 0x80;
                }
            }

            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Maps NanoLib's data type enum to the local one by name rather than by number, and covers
        /// the same NanoLib types as the constructor's switch. It never returns Bool or Invalid.
        /// </summary>
        private ObjectEntryDataType ConvertDataType(Nlc.ObjectEntryDataType source)
        {
            switch (source)
            {
                case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED8:
                    return ObjectEntryDataType.U8;
                case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED16:
                    return ObjectEntryDataType.U16;
                case Nlc.ObjectEntryDataType.DATA_TYPE_UNSIGNED32:
                    return ObjectEntryDataType.U32;
                case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER8:
                    return ObjectEntryDataType.I8;
                case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER16:
                    return ObjectEntryDataType.I16;
                case Nlc.ObjectEntryDataType.DATA_TYPE_INTEGER32:
                    return ObjectEntryDataType.I32;
                case Nlc.ObjectEntryDataType.DATA_TYPE_REAL32:
                    return ObjectEntryDataType.REAL32;
                case Nlc.ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING:
                    return ObjectEntryDataType.VS;
                case Nlc.ObjectEntryDataType.DATA_TYPE_OCTET_STRING:
                    return ObjectEntryDataType.OS;
                case Nlc.ObjectEntryDataType.DATA_TYPE_DOMAIN:
                    return ObjectEntryDataType.DOMAIN;
                case Nlc.ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_2:
                    return ObjectEntryDataType.N2;
                case Nlc.ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_4:
                    return ObjectEntryDataType.N4;
                case Nlc.ObjectEntryDataType.DATA_TYPE_NTCVERSION_UNSIGNED_2:
                    return ObjectEntryDataType.V2;
                case Nlc.ObjectEntryDataType.DATA_TYPE_NTCPOSITION_2:
                    return ObjectEntryDataType.X2;
                case Nlc.ObjectEntryDataType.DATA_TYPE_NTCPOSITION_4:
                    return ObjectEntryDataType.X4;
                // Every NanoLib type not named above becomes UNKNOWN.
                default:
                    return ObjectEntryDataType.UNKNOWN;
            }
        }
    }
}
