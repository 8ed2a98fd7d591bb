using System.Collections.ObjectModel;
using System.Xml.Serialization;
using TelleVel.Common;
using TelleVel.Models;
using lanbenia.pnds.model.enums;
using TelleVel.Models.DataEntries;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;

namespace TelleVel.ViewModels.ProjectComponents;

/// <summary>
///     Module entry class for complex module entries which contains more data entries.
/// </summary>
[Serializable]
public abstract class ComplexModuleEntry : ModuleEntry, IDataStructure<Item>
{
    /// <summary>
    ///     Gets the data entries.
    /// </summary>
    [XmlIgnore]
    public override List<DataEntryBase> DataEntries { get; } = [];

    /// <summary>
    ///     Creates the module entry default data entries.
    /// </summary>
    public abstract void CreateDefaultDataEntries();

    public override void AddDataEntry(DataEntryBase entry, DeviceObjectDictionary.ObjectDictionary DeviceDictionary = null)
    {
        DataEntries.Add(entry);
        entry.SetOwnerID(OwnerID);
        IsModified = true;
    }

    /// <summary>
    ///     Adds a range of data entries to the internal data collection.
    /// </summary>
    /// <param name="entries">
    ///     A list containing the <c>DataEntryBase</c> to be added.
    /// </param>
    public void AddRange(List<DataEntryBase> entries)
    {
        foreach (var entry in entries)
        {
            AddDataEntry(entry);
        }
    }

    public void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
    {
        foreach (var relation in relations.Where(r => r.ParentID == ID))
        {
            foreach (var item in items)
            {
                if (item.ID == relation.ChildID)
                    DataEntries.Add((DataEntryBase)item);
            }
        }
    }
        
    public virtual ObservableCollection<INode<Item>> GetAllNodes()
    {
        var collection = new ObservableCollection<INode<Item>>();

        collection.Add(this);
        DataEntries.ForEach(collection.Add);
        
        return collection;
    }

    public void AddNode(INode<Item> node)
    {
        AddDataEntry((DataEntryBase)node);
    }

    public void AddNode(INode<Item> parent, INode<Item> node)
    {
        AddDataEntry((DataEntryBase)node);
    }

    public void RemoveNode(INode<Item> node)
    {
        DataEntries.Remove((DataEntryBase)node);
        IsModified = true;
    }
    public void RemoveDataEntry(DataEntryBase dataEntry)
    {
        RemoveNode(dataEntry);
        IsModified = true;
    }
    public void RemoveNode(INode<Item> parent, INode<Item> node)
    {
        IsModified = true;
        DataEntries.Remove((DataEntryBase)node);
    }

    /// <summary>
    ///     Get the parent child relationships.
    /// </summary>
    /// <returns>Returns a list of relationships.</returns>
    public override List<ParentChildRelationshipEntity> GetRelationships()
    {
        var relations = new List<ParentChildRelationshipEntity>();

        foreach (var dataEntry in DataEntries)
        {
            relations.Add(new ParentChildRelationshipEntity
            {
                StructureID = OwnerID,
                ParentID = ID,
                ChildID = dataEntry.ID
            });
        }

        return relations;
    }

    public override void SetOwnerID(Guid ownerID)
    {
        base.SetOwnerID(ownerID);

        foreach (var dataEntry in DataEntries)
        {
            dataEntry.OwnerID = ownerID;
        }
    }
}
