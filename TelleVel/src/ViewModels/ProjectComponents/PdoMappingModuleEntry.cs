/*
 * Holds eight receive and eight transmit PDO settings in fixed slot arrays, shown read-only.
 * AddDataEntry, which CreateDefaultDataEntries uses, fills the first free slot of the entry's
 * direction. It gives slots 0 to 3 a fixed COB-ID from the default bases and the nearest ancestor
 * that provides a CANopen node ID. A change of the path to the root sets those COB-IDs again.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DeviceObjectDictionary;
using TelleVel.BootloaderCommands;
using TelleVel.Common;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataEntries.MovingTest;
using TelleVel.Models.Enums;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.ViewModels;

namespace TelleVel.ViewModels.ProjectComponents;

[Serializable]
public class PdoMappingModuleEntry : ComplexModuleEntry
{
    /// <summary>
    /// Bases for the fixed COB-IDs of RX slots 0 to 3; slot i uses entry i.
    /// </summary>
    private static readonly ushort[] defaultRxCobIds = [0x0200, 0x0300, 0x0400, 0x0500];

    private static readonly ushort[] defaultTxCobIds = [0x0180, 0x0280, 0x0380, 0x0480];

    private bool isSafeValue;

    /// <summary>
    /// A null slot is free; the read-only views made in the constructor wrap these arrays, so they
    /// show later slot changes.
    /// </summary>
    private readonly PdoSettingsDataEntry[] rxPdos = new PdoSettingsDataEntry[8];
    private readonly PdoSettingsDataEntry[] txPdos = new PdoSettingsDataEntry[8];

    public PdoMappingModuleEntry()
    {
        Type = ModuleEntryType.PdoMappingControl;
        RxPdos = Array.AsReadOnly(rxPdos);
        TxPdos = Array.AsReadOnly(txPdos);
    }

    /// <summary>
    ///     RxPDOs flag indicator
    /// </summary>
    [XmlIgnoreAttribute]
    public bool IsRxExpanded { get; set; }

    /// <summary>
    ///     TxPDOs flag indicator
    /// </summary>
    [XmlIgnoreAttribute]
    public bool IsTxExpanded { get; set; }

    [XmlIgnore]
    public override bool HasErrors => base.HasErrors;

    [XmlElement]
    public bool IsSafeValue
    {
        get => isSafeValue;
        set
        {
            isSafeValue = value;
            // Turning the flag on validates every PDO entry, and the result is discarded here;
            // turning it off clears the ValidationConflict error instead.
            if (isSafeValue)
                Validate();
            else
                ClearError(ZenneTraErrorType.ValidationConflict);

            RaisePropertyChanged(nameof(IsSafeValue));
        }
    }

    /// <summary>
    ///     The default RX pdos.
    /// </summary>
    [XmlIgnore]
    public ReadOnlyCollection<PdoSettingsDataEntry> RxPdos { get; }

    /// <summary>
    ///     The default TX pdos.
    /// </summary>
    [XmlIgnore]
    public ReadOnlyCollection<PdoSettingsDataEntry> TxPdos { get; }

    public override void CreateDefaultDataEntries()
    {
        for (var i = 0; i < 8; i += 1)
        {
            var rxPdo = new PdoSettingsDataEntry
            {
                MappedObjects = [],
                CobID = new PdoCobID(),
                Name = string.Format(Resources.PdoMappingModuleEntry_CreateDefaultDataEntries_RX_0_, i),
                IsRx = true,
                IsActive = false
            };
            AddDataEntry(rxPdo);

            var txPdo = new PdoSettingsDataEntry
            {
                MappedObjects = [],
                CobID = new PdoCobID(),
                Name = string.Format(Resources.PdoMappingModuleEntry_CreateDefaultDataEntries_TX_0_, i),
                IsRx = false,
                IsActive = false
            };
            AddDataEntry(txPdo);
        }
    }

    public override void AddDataEntry(DataEntryBase entry, ObjectDictionary DeviceDictionary = null)
    {
        // IsRx picks the array; with all eight slots of that direction taken, the method returns
        // without adding or subscribing to the entry.
        var array = (entry as PdoSettingsDataEntry).IsRx ? rxPdos : txPdos;
        for (var i = 0; i < 8; i++)
            if (array[i] is null)
            {
                array[i] = entry as PdoSettingsDataEntry;
                entry.PropertyChanged += DataEntryOnPropertyChanged;
                base.AddDataEntry(entry);
                // E.g. the second TX entry lands in slot 1 and gets base 0x0280; slots 4 to 7 get
                // no fixed COB-ID.
                if (i < 4) array[i].CobID.SetFixedPdoCobId(GetCanOpenNodeIdProvider(), array[i].IsRx ? defaultRxCobIds[i] : defaultTxCobIds[i]);

                return;
            }
    }

    public override ObservableCollection<INode<Item>> GetAllNodes()
    {
        var collection = new ObservableCollection<INode<Item>>();

        // The module comes first, then RX and TX alternate by slot, giving seventeen items; an
        // empty slot adds null.
        collection.Add(this);
        for (var i = 0; i < 8; i++)
        {
            collection.Add(RxPdos[i]);
            collection.Add(TxPdos[i]);
        }

        return collection;
    }

    /// <summary>
    ///     Validate the PDO Mapping module entry.
    /// </summary>
    public bool Validate()
    {
        var isValid = true;
        // &= still runs every entry's Validate after one fails; with no entries the result is
        // true.
        foreach (var dataEntry in DataEntries) isValid &= (dataEntry as PdoSettingsDataEntry).Validate();

        return isValid;
    }

    public override Item Clone(Item item = null, bool newID = false)
    {
        item ??= new PdoMappingModuleEntry();
        item = base.Clone(item, newID);

        return item;
    }

    /// <inheritdoc />
    protected override void OnPathToRootChanged()
    {
        base.OnPathToRootChanged();

        UpdateFixedCobIds();
    }

    private ICanOpenNodeIdProvider GetCanOpenNodeIdProvider()
    {
        // Walks up to the nearest ancestor that is an ICanOpenNodeIdProvider; the result is null
        // when none is, or a parent is not an Item.
        Item item = Parent as Item;
        while (item is not null)
        {
            if (item is ICanOpenNodeIdProvider)
                break;
            item = item.Parent as Item;
        }

        return item as ICanOpenNodeIdProvider;
    }

    private void UpdateFixedCobIds()
    {
        var idProvider = GetCanOpenNodeIdProvider();

        for (var i = 0; i < 4; i += 1)
        {
            // The null-conditional calls skip slots or COB-IDs that are still null.
            RxPdos[i]?.CobID?.SetFixedPdoCobId(idProvider, defaultRxCobIds[i]);
            TxPdos[i]?.CobID?.SetFixedPdoCobId(idProvider, defaultTxCobIds[i]);
        }
    }
}
