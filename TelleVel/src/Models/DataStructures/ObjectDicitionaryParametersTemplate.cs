/*
 * Holds Object Dictionary parameters as a flat list of data entries under a template, with no
 * parent-child hierarchy. Every add path leads to the single-argument AddNode, which appends to
 * Parameters and stamps the entry with this template's ID; any parent argument is ignored.
 * Enumeration returns the template first, followed by the parameters in list order. Relationships
 * are always empty, and rebuilding the structure keeps only the DataEntryBase items and ignores
 * the relations.
 */
using TelleVel.Models.DataEntries;
using TelleVel.Plugins;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
    [Serializable]
    public class ObjectDicitionaryParametersTemplate : Template
    {
        /// <summary>
        /// Interní seznam parametrů Object Dictionary
        /// </summary>
        [XmlIgnore]
        public List<DataEntryBase> Parameters {
            get;
        } = new List<DataEntryBase>();

        /// <summary>
        /// Method allows to add entire DataEntry to the end of the list
        /// </summary>
        /// <param name="parameter">DataEntry to add</param>
        public void AddParameter(DataEntryBase parameter)
        {
            AddNode(parameter);
        }

        /// <summary>
        /// The cast requires a DataEntryBase, so any other node type throws InvalidCastException
        /// before anything is added or stamped.
        /// </summary>
        public override void AddNode(INode<Item> node)
        {
            Parameters.Add((DataEntryBase)node);
            node.SetOwnerID(ID);
        }

        public override void AddNode(INode<Item> parent, INode<Item> node)
        {
            AddNode(node);
        }

        public override void RemoveNode(INode<Item> node)
        {
            // This leaves the entry's owner ID as it was, and it does nothing when the entry is
            // not in the list.
            Parameters.Remove((DataEntryBase)node);
        }

        public override void RemoveNode(INode<Item> parent, INode<Item> node)
        {
            Parameters.Remove((DataEntryBase)node);
        }

        public override ObservableCollection<Item> GetAllItems()
        {
            // The template itself comes first. With three parameters, the result holds four items:
            // this template, then the parameters in insertion order.
            ObservableCollection<Item> items = new ObservableCollection<Item>
            {
                this
            };
            Parameters.ForEach(items.Add);
            return items;
        }

        public override ObservableCollection<INode<Item>> GetAllNodes()
        {
            ObservableCollection<INode<Item>> nodes = new ObservableCollection<INode<Item>>
            {
                this
            };
            Parameters.ForEach(nodes.Add);
            return nodes;
        }

        public override List<ParentChildRelationshipEntity> GetRelationships()
        {
            // Tento DataStructure nenese informace o propojeních
            return new List<ParentChildRelationshipEntity>();
        }

        public override void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
        {
            BeginBuildStructure(items, relations);

            // Přidat node do struktury
            foreach (Item item in items)
            {
                // Relations are not used here because the list has no hierarchy, and items of any
                // other type are skipped.
                if (item is DataEntryBase)
                {
                    Parameters.Add((DataEntryBase)item);
                }
            }

            EndBuildStructure();
        }


        public override bool SaveToFile(string fileName)
        {
            // Tyto template se nebudou ukládat samostatně
            return false;
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            // When an item is passed in, it must be an ObjectDicitionaryParametersTemplate or the
            // cast throws. base.Clone fills it in, and its result is cast back to this type.
            ObjectDicitionaryParametersTemplate clone = (ObjectDicitionaryParametersTemplate)item ?? new ObjectDicitionaryParametersTemplate();
            clone = (ObjectDicitionaryParametersTemplate)base.Clone(clone, newID);
            return clone;
        }
    }
}
