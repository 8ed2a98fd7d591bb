using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Helpers;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;

namespace TelleVel.Models.DataStructures
{
    [Serializable]
    public abstract class DataStructure : Item, IDataStructure<Item>
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        protected DataStructure()
        {
        }

        private string version = Resources.DataStructure_version__1_0;

        /// <summary>
        ///     Version
        /// </summary>
        [XmlElement]
        public string Version
        {
            get => version;
            set
            {
                if (value != version)
                {
                    version = value;
                    RaisePropertyChanged("Version");
                }
            }
        }

        /// <summary>
        ///     Attributes
        /// </summary>
        [XmlArray]
        public List<KeyValuePair> Attributes { get; set; } = new List<KeyValuePair>();

        /// <summary>
        ///     Properties
        /// </summary>
        [XmlArray]
        public ObservableCollection<KeyValuePair> Properties { get; set; } = new ObservableCollection<KeyValuePair>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? creationDate = default(DateTime?);
        /// <summary>
        ///     CreationDate
        /// </summary>
        [XmlIgnore]
        public DateTime? CreationDate
        {
            get => creationDate;
            set => creationDate = value;
        }


        [XmlElement]
        public bool IsMechanicsWriteProtectionActive { get; set; }


        /// <summary>
        ///     Description
        /// </summary>
        private string description;

        /// <summary>
        ///     Description
        /// </summary>
        [XmlElement]
        public string Description
        {
            get => description;
            set
            {
                if (value != description)
                {
                    description = value;
                    IsModified = true;
                    RaisePropertyChanged("Description");
                }
            }
        }


        /// <summary>
        ///     Add the node specified to the TreeItem.
        ///     Set the owner of the node to the same.
        /// </summary>
        /// <param name="node">The INode to add</param>
        public override void AddTreeNode(ITreeNode<Item> node)
        {
            base.AddTreeNode(node);

            if (node is DataStructure)
            {
                ((DataStructure)node).Version = version;
            }
        }

        public override void InsertTreeNode(int index, ITreeNode<Item> node)
        {
            base.InsertTreeNode(index, node);

            if (node is DataStructure)
            {
                ((DataStructure)node).Version = version;
            }
        }


        /// <summary>
        ///     Add the node specified to the TreeItem.
        ///     Set the owner of the node to the same.
        /// </summary>
        /// <param name="node">The DataStructure to add</param>
        public abstract void AddNode(INode<Item> node);

        /// <summary>
        ///     Add the node specified to the TreeItem.
        ///     Set the owner of the node to the same.
        /// </summary>
        /// <param name="parent">Parent node of the passed node</param>
        /// <param name="node">The DataStructure to add</param>
        public abstract void AddNode(INode<Item> parent, INode<Item> node);

        /// <summary>
        ///     Remove the node from all its associations.
        /// </summary>
        /// <param name="node">The DataStructure to remove</param>
        public abstract void RemoveNode(INode<Item> node);

        /// <summary>
        ///     Remove the node from all its associations.
        /// </summary>
        /// <param name="parent">Parent node of the passed node</param>
        /// <param name="node">The DataStructure to remove</param>
        public virtual void RemoveNode(INode<Item> parent, INode<Item> node)
        {
        }

        /// <summary>
        ///     All items hold by this entity
        /// </summary>
        /// <returns>A collection with all items</returns>
        public abstract ObservableCollection<Item> GetAllItems();

        /// <summary>
        ///     Returns all relationship entities of all child and node elements of this element.
        ///     "Relationship entities" are all entities describing a relationship between a parent and a child.
        /// </summary>
        /// <returns>A list of ParentChildRelationshipEntities of all sub items</returns>
        public abstract List<ParentChildRelationshipEntity> GetRelationships();

        /// <summary>
        ///     Returns alle child nodes found
        /// </summary>
        public abstract ObservableCollection<INode<Item>> GetAllNodes();

        /// <summary>
        ///     Recursively build the structure referencing the items specified.
        /// </summary>
        /// <param name="items">List of INode</param>
        /// <param name="relations">List of ParentChildRelationshipEntities</param>
        public abstract void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations);

        /// <summary>
        ///     Save the DataStructure to file.
        /// </summary>
        /// <param name="fileName">A string that holds the name of the file to write to</param>
        /// <returns>Returns TRUE if successful, FALSE otherwise.</returns>
        public abstract bool SaveToFile(string fileName);

        /// <summary>
        ///     Recursively build the structure referencing the items specified.
        /// </summary>
        /// <param name="items">List of INode</param>
        /// <param name="relations">List of ParentChildRelationshipEntities</param>
        protected virtual void BeginBuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
        {
            var id = ID;
            var thisRelationship = relations.Where(r => r.ParentID.Equals(id)).ToList();
            if (thisRelationship.Any())
            {
                var dataStructures =
                    items.OfType<DataStructure>().Where(i => i != this).ToList();
                foreach (var dataStructure in dataStructures)
                {
                    var dataStructureID = dataStructure.ID;
                    var entity = thisRelationship.FirstOrDefault(r => r.ChildID.Equals(dataStructureID));
                    if (entity != null)
                    {
                        dataStructure.BeginBuildStructure(items, relations);
                    }
                }
            }
        }

        /// <summary>
        ///     Recursively build the structure referencing the items specified.
        /// </summary>
        protected virtual void EndBuildStructure()
        {
            var id = ID;
            var relevantChildren = GetAllItems().OfType<DataStructure>().Where(item => item != this && item.Parent.ID.Equals(id)).ToList();
            relevantChildren.ForEach(item => item.EndBuildStructure());
        }

        /// <summary>
        ///     Clone this item
        /// </summary>
        /// <param name="item">The item this object is cloned to</param>
        /// <param name="newID">If TRUE, try to generate a new ID. If FALSE, no new ID is generated</param>
        /// <returns>A reference to the object cloned.</returns>
        public override Item Clone(Item item = null, bool newID = false)
        {
            var structure = (DataStructure)base.Clone(item, newID);

            structure.Name = Name;
            structure.Version = Version;
            structure.Description = Description;

            Attributes.ForEach(x => structure.Attributes.Add((KeyValuePair)x.Clone()));
            Properties.ToList().ForEach(x => structure.Properties.Add((KeyValuePair)x.Clone()));

            return structure;
        }

        /// <summary>
        ///     Clone this Structure
        /// </summary>
        /// <returns>A reference to the object cloned.</returns>
        public DataStructure CloneStructure(bool newID = true)
        {
            DataStructure structure = null;
            var items = GetAllItems();
            var relations = GetRelationships();

            Item clone = null;
            var clonedItems = new List<INode<Item>>();

            var clonedRelations = new List<ParentChildRelationshipEntity>(relations);

            foreach (var item in items)
            {
                clone = item.Clone(null, newID);

                if (structure == null && clone is DataStructure && item.ID == ID)
                {
                    structure = (DataStructure)clone;
                    structure.OwnerID = structure.ID;
                }

                clonedItems.Add((INode<Item>)clone);

                // Replace the IDs of the relationship entities with the IDs of the clones
                if (newID)
                {
                    foreach (var relation in clonedRelations)
                    {
                        relation.ReplaceID(item.ID, clone.ID);
                    }
                }
            }

            if (newID)
            {
                clonedRelations.ForEach(r => r.StructureID = structure.ID);
            }


            structure.BuildStructure(clonedItems, clonedRelations);

            var clonedStructure = structure as ITreeNode<Item>;
            if (clonedStructure != null)
            {
                var thisId = ID;
                var cloneId = clonedStructure.ID;

                if (!thisId.Equals(cloneId))
                {
                    structure.UniqueIDChanged(thisId);
                }
            }
            structure.IsModified = false;
            return structure;
        }


        /// <summary>
        ///     Reset the IDs of all items owned by this data structure.
        /// </summary>
        public void ChangeAllIDs()
        {
            foreach (var item in GetAllItems())
            {
                item.ResetID();
            }
        }
    }
}
