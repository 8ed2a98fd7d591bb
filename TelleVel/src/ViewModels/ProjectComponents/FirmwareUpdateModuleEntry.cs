/*
 * Holds two blob data entries, a firmware file and a bin file, and keeps typed shortcuts to them.
 * The shortcuts are set as entries pass through AddDataEntry, and again by Init, which matches the
 * entries in DataEntries by name. The shortcuts are not serialized, and BuildStructure adds
 * entries straight to DataEntries, so Init has to run once entries are rebuilt that way. Clone
 * copies FileName on top of the base copy.
 */
using System.Xml.Serialization;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.ViewModels;
using TelleVel.Tree.Interfaces;

namespace TelleVel.ViewModels.ProjectComponents;


/// <summary>
///     Represents a FW file update module entry.
/// </summary>
[Serializable]
public class FirmwareUpdateModuleEntry : ComplexModuleEntry, IInitiiable
{
    public FirmwareUpdateModuleEntry()
    {
        Type = ModuleEntryType.FirmwareUpdate;
        ClassVersion = 2;
    }

    [XmlElement]
    public string FileName { get; set; }

    [XmlIgnore]
    public BlobDataEntry FwFile { get; set; }

    [XmlIgnore]
    public BlobDataEntry BinFile { get; set; }

    public override void CreateDefaultDataEntries()
    {
        AddDataEntry(new BlobDataEntry
        {
            Name = "FW file",
            Value = null,
            Unit = Unit.Dimensionless
        });
        AddDataEntry(new BlobDataEntry
        {
            Name = "Bin file",
            Value = null,
            Unit = Unit.Dimensionless
        });
    }

    public override void AddDataEntry(DataEntryBase entry, DeviceObjectDictionary.ObjectDictionary DeviceDictionary = null)
    {
        base.AddDataEntry(entry);

        // Names must match exactly. An entry with any other name is stored but leaves both
        // shortcuts as they were, and a non-blob entry with a matching name sets its shortcut to
        // null.
        if (entry.Name == "FW file") FwFile = entry as BlobDataEntry;
        else if (entry.Name == "Bin file") BinFile =  entry as BlobDataEntry;
    }

    public override Item Clone(Item item = null, bool newID = false)
    {
        // If the passed item is not this type, the cast throws before anything is copied.
        var entry = (FirmwareUpdateModuleEntry)item ?? new FirmwareUpdateModuleEntry();
        entry = (FirmwareUpdateModuleEntry)base.Clone(entry, newID);
        entry.FileName = FileName;

        return entry;
    }

    public void Init()
    {
        // The foreach casts every entry to BlobDataEntry, so a data entry of any other type throws
        // InvalidCastException here.
        foreach (BlobDataEntry entry in DataEntries)
        {
            switch (entry.Name)
            {
                case "FW file":
                    FwFile = entry;
                    break;
                case "Bin file":
                    BinFile = entry;
                    break;
            }
        }
    }
}
