/*
 * Keeps object dictionary data entries as the flat list of direct children of one data structure
 * node. The tree operations of the base type map onto that list: adding and removing nodes,
 * rebuilding from saved items and parent-child relations, and listing nodes with the collection
 * itself first. Each add, remove or rebuild marks the collection modified.
 */
using TelleVel.Models.DataStructures;
using TelleVel.Models.Interfaces;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryDataEntryCollection : DataStructure
    {
        public override void AddNode(INode<Item> node)
        {
            // Nodes that are not data entries are ignored without notice.
            if (node is DataEntryBase)
            {
                IsModified = true;
                ObjectDictionaryDataEntries.Add(node as DataEntryBase);
            }
        }

        public override void AddNode(INode<Item> parent, INode<Item> node)
        {
            // Only this collection can be the parent, so entries never nest under one another.
            if (node is DataEntryBase && parent == this)
            {
                IsModified = true;
                ObjectDictionaryDataEntries.Add(node as DataEntryBase);
            }
        }

        public override void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
        {
            BeginBuildStructure(items, relations);

            // For each relation pointing at this collection, the matching item is appended; a
            // relation listed twice adds the same item twice.
            foreach (var child in relations.Where(r => r.ParentID == ID))
            {
                foreach (var item in items)
                {
                    if (item.ID == child.ChildID)
                    {
                        IsModified = true;
                        ObjectDictionaryDataEntries.Add(item as DataEntryBase);
                    }
                }
            }

            EndBuildStructure();
        }

        public override bool SaveToFile(string fileName)
        {
            return false;
        }

        public override ObservableCollection<Item> GetAllItems()
        {
            ObservableCollection<Item> items = new ObservableCollection<Item>();
            ObservableCollection<INode<Item>> nodes = GetAllNodes();
            foreach (var node in nodes)
            {
                items.Add(node as Item);
            }
            return items;
        }

        public override ObservableCollection<INode<Item>> GetAllNodes()
        {
            ObservableCollection<INode<Item>> nodes = new ObservableCollection<INode<Item>>();
            // The collection comes first, followed by its entries in list order.
            nodes.Add(this as INode<Item>);            
            ObjectDictionaryDataEntries.ForEach(f => nodes.Add(f));
            return nodes;
        }

        public override List<ParentChildRelationshipEntity> GetRelationships()
        {
            // No relations are reported for the entries.
            var relationships = new List<ParentChildRelationshipEntity>();
            return relationships;
        }


        public override void RemoveNode(INode<Item> parent, INode<Item> node)
        {
            if (parent == this)
            {
                IsModified = true;
                ObjectDictionaryDataEntries.Remove(node as DataEntryBase);
            }
        }

        /// <summary>
        /// Marks the collection modified even when the node is not in the list.
        /// </summary>
        public override void RemoveNode(INode<Item> node)
        {
            IsModified = true;
            ObjectDictionaryDataEntries.Remove(node as DataEntryBase);
        }

        /// <summary>
        /// Kept out of XML and exposed without a setter, so callers change the list in place.
        /// </summary>
        [XmlIgnore]
        public List<DataEntryBase> ObjectDictionaryDataEntries { get; } = new List<DataEntryBase>();
    }
}
