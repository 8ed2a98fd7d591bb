/*
 * Extends the generic tree so that a data entry added under a module entry is stored in that
 * module's own list instead of being linked as a tree child. Every data entry added through
 * AddNode gets this structure as its owner. GetAllItems walks the tree and then appends the data
 * entries held by each module it found, while GetAllItemsWithoutDataEntries returns only the tree
 * walk. The object dictionary check runs over the combined list, so it also reaches entries stored
 * inside modules.
 */
using DeviceObjectDictionary;
using TelleVel.Models.DataEntries;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
    [Serializable()]
    public class ZenneTraProjectDataStructure : TreeDataStructute
    {
        [XmlIgnore]
        public virtual ObservableCollection<ModuleEntry> ModuleEntries { get => new ObservableCollection<ModuleEntry>(); }

        [XmlIgnore]
        public virtual ObservableCollection<DataEntryBase> DataEntries { get => new ObservableCollection<DataEntryBase>(); }


        public override void AddNode(INode<Item> parent, INode<Item> node)
        {
            // Only a data entry whose parent is a module goes into the module's list. Every other
            // pairing, including a data entry under a non-module parent, goes through the tree's
            // AddNode.
            if (node is DataEntryBase dataEntry && parent is ModuleEntry parentSection)
            {
                parentSection.AddDataEntry(dataEntry);
            }
            else
            {
                base.AddNode(parent, node);
            }

            // This runs after either branch, so a data entry gets this structure and its ID as
            // owner whether it was attached to a module or to the tree.
            if (node is DataEntryBase de)
            {
                de.Owner = this;
                de.OwnerID = ID;
            }
        }


        public override ObservableCollection<Item> GetAllItems()
        {
            ObservableCollection<Item> items = base.GetAllItems();
            ObservableCollection<ModuleEntry> mes = new ObservableCollection<ModuleEntry>(items.OfType<ModuleEntry>().ToList());
            ObservableCollection<DataEntryBase> myDataEntries = new ObservableCollection<DataEntryBase>();
            foreach (ModuleEntry me in mes)
            {
                // Null slots in a module's DataEntries are skipped. The entries are appended after
                // all tree items, module by module in the order the tree walk found them.
                me.DataEntries.Where(de => de != null).ToList().ForEach(myDataEntries.Add);
            }
            myDataEntries.ToList().ForEach(items.Add);
            return items;
        }

        public ObservableCollection<Item> GetAllItemsWithoutDataEntries()
        {
            return base.GetAllItems();
        }

        public override List<ParentChildRelationshipEntity> GetRelationships()
        {
            List<ParentChildRelationshipEntity> relationships = base.GetRelationships();
            // ModuleEntries here yields a fresh empty collection, so module relationships are
            // added only when a subclass overrides that property.
            foreach (ModuleEntry entry in ModuleEntries)
            {
                relationships.AddRange(entry.GetRelationships());
            }
            return relationships;
        }

        /// <summary>
        /// Check DataEntries with IObjectDictionaryElement for OD
        /// </summary>
        /// <param name="objectDictionary">Object dictionary</param>
        public virtual void DataEntriesToODCheck(ObjectDictionary objectDictionary)
        {
            // This uses the combined list, so module-held data entries are checked along with any
            // tree nodes that implement the interface.
            List<IObjectDictionaryElement> dataEntries = GetAllItems().OfType<IObjectDictionaryElement>().ToList();
            foreach (IObjectDictionaryElement dataEntry in dataEntries)
            {
                dataEntry.DataEntryToOdCheck(objectDictionary);
            }
        }
    }
}
