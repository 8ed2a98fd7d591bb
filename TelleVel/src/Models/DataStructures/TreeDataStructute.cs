using GalaSoft.MvvmLight;
using TelleVel.Data;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
    /// <summary>
    /// Class TreeDataStructure holds generic tree structure 
    /// of items Item (property Content), which can be linked
    /// by various relations (based on class type) obtaining
    /// hierarchical structure of nodes (property Siblings).
    /// </summary>
    [Serializable()]
    public class TreeDataStructute : DataStructure, ITree<Item>
    {
        public static ulong AccessCounter;

        // Container of available clipboard operationals for each of clipboard container type
        // (key - container type name, value - list of format names that can be placed to the container)
        private static Dictionary<string, List<DataFormat>> registeredClipboardOperationalContainers = new Dictionary<string, List<DataFormat>>();

        // Container of registered clipboard operationals (of the same format across the system)
        // (key - clipboard operational type name, value - format name)
        private static Dictionary<string, DataFormat> registeredClipboardOperationals = new Dictionary<string, DataFormat>();

        // Container of available persistent objects for each of persistent object container type
        // (key - paersitent object container type name, value - list of persistent object type names that can be placed to the container)
        private static Dictionary<string, List<string>> registeredPersistentObjectContainers = new Dictionary<string, List<string>>();

        /// <summary>
        /// Add new node at the end of tree branch
        /// when parent is not specified
        /// </summary>
        public override void AddNode(INode<Item> node)
        {
            AddNode(this, node);
        }

        /// <summary>
        /// Add new node at the end of the tree brench
        /// specified by the parent node
        /// </summary>
        public override void AddNode(INode<Item> parent, INode<Item> node)
        {
            ITreeNode<Item> p = parent as ITreeNode<Item>;
            ITreeNode<Item> n = node as ITreeNode<Item>;
            p.AddTreeNode(n);
            n.SetOwnerID(this.ID);
        }

        /// <summary>
        /// Remove node from given parent node
        /// </summary>
        public override void RemoveNode(INode<Item> parent, INode<Item> node)
        {
            if (parent != null)
            {
                ITreeNode<Item> p = parent as ITreeNode<Item>;
                ITreeNode<Item> n = node as ITreeNode<Item>;
                p.RemoveTreeNode(n);
            }
            base.RemoveNode(parent, node);
        }

		/// <summary>
		/// Remove node from the tree. The parent of the
        /// node must be obtained through the <see cref="ITreeNode{I}.Parent"/>.
		/// </summary>
		public override void RemoveNode(INode<Item> node)
        {
            ITreeNode<Item> n = node as ITreeNode<Item>;
            RemoveNode(n.Parent, n);
        }

        /// <summary>
        /// Get tree nodes starting from specified node up to root (included).
        /// Specified node is the leaf in such a path.
        /// <para>
        /// ATTENTION: if the root is <code>null</code> then the whole path up to 
        /// the node is returned.
        /// </para>
        /// </summary>
        /// <param name="node">Path start</param>
        /// <param name="root">Path end</param>
        /// <returns></returns>
        public IReadOnlyCollection<ITreeNode<Item>> GetPath(ITreeNode<Item> node, ITreeNode<Item> root = null)
        {
            List<ITreeNode<Item>> path = new List<ITreeNode<Item>>();
            while (node != root)
            {
                path.Add(node);
                node = node.Parent;
                if (node == null && root != null)
                {
                    throw new ArgumentException(Resources.TreeDataStructute_GetPath_The_searched_node_is_not_in_root_s_siblings);
                }
            }
            if (root != null)
            {
                path.Add(root);
            }
            return path;
        }

        /// <summary>
        /// Get all nodes on certain level (depth) in tree structure starting in node root.
        /// Level <code>0</code> is node.
        /// </summary>
        /// <param name="level">Level in tree structure</param>
        /// <param name="root">Root node to go down from</param>
        /// <returns>Nodes on certain level in tree structure</returns>
        public IReadOnlyCollection<ITreeNode<Item>> GetAllTreeNodesFromLevel(int level, ITreeNode<Item> root = null)
        {
            return GetAllNodesFromLevel(level, root ?? this, root);
        }

        /// <summary>
        /// Get all relationships inside data structure
        /// </summary>
        /// <returns>Relationships</returns>
        public override List<ParentChildRelationshipEntity> GetRelationships()
        {
            List<ParentChildRelationshipEntity> relationships = new List<ParentChildRelationshipEntity>();
            foreach (ITreeNode<Item> node in Siblings)
            {
                relationships.AddRange(node.GetChildrenRelationships(this.ID, this.ID));
            }
            return relationships;
        }

        /// <summary>
        /// Get all nodes in the tree starting in node.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>Nodes</returns>
        public ObservableCollection<INode<Item>> GetAllSubNodes(ITreeNode<Item> node)
        {
            AccessCounter++;
            ObservableCollection<INode<Item>> items = new ObservableCollection<INode<Item>>();
            items.Add(node);
            foreach (ITreeNode<Item> subNode in node.Siblings)
            {
                List<INode<Item>> subs = GetAllSubNodes(subNode).ToList();
                subs.ForEach(items.Add);
            }
            return items;
        }

        /// <summary>
        /// Get all nodes in this data structure
        /// </summary>
        /// <returns></returns>
        public override ObservableCollection<INode<Item>> GetAllNodes()
        {
            return GetAllSubNodes(this);
        }

        /// <summary>
        /// Get all Items in this data structure
        /// </summary>
        /// <returns></returns>
        public override ObservableCollection<Item> GetAllItems()
        {
            ObservableCollection<Item> items = new ObservableCollection<Item>();
            ObservableCollection<INode<Item>> nodes = GetAllSubNodes(this);
            foreach (INode<Item> node in nodes)
            {
                items.Add((Item)node);
            }
            return items;
        }

        /// <summary>
        /// Builds nodes tree structure by relations
        /// </summary>
        /// <param name="items"></param>
        /// <param name="relations"></param>
        public override void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations)
        {
            BeginBuildStructure(items, relations);

            // Postupně z relationů vybírám existující parenty a childy a postupně je linkuju do struktury.
            ParentChildRelationshipEntity relation;
            INode<Item> parent = null;
            INode<Item> child = null;
            while (relations.Count > 0)
            {
                // Odstraním relaci od indexu 0
                relation = relations[0];

                // Addressed node could be new (relocated), therefore we have to search again available nodes
                parent = items.Find(i => i.ID == relation.ParentID);
                child = items.Find(i => i.ID == relation.ChildID);
                relations.RemoveAt(0);

                if (GetByID(parent.ID) != null)
                {
                    // Parent je v mojí struktuře
                    // Child ještě nemusí existovat, ale i tak je jistota, že do sebe budou napojeny na základě connection a že se dostanu k celé struktuře
                    AddNode(parent, child);
                }
                else
                {
                    // Parent zatím tady ještě není, umístím relaci na konec seznamu a projdu ho znovu (třeba tam parent bude)
                    relations.Add(relation);
                }
            }

            EndBuildStructure();
        }

        /// <summary>
        /// Clone function defines cloning routine for the data structure (i.e. perform deep copy).
        /// In opposition to a copy constructor, this method returns the same type as the instance
        /// itself unless argument <paramref name="item"/> is specified (in such a case this method
        /// becomes just a copy constructor). Setting the cloned structure as a new one or cloning
        /// the original data to the passed instance has to be decided by the argument <paramref name="newID"/>.
        /// 
        /// ATTENTION: Method uses inmemory serializer to make the clone, therefore it is supposed
        /// that all elements of the data structure are serializable (they can be easily decorated
        /// with serialization attributes, so it is not the big deal).
        /// </summary>
        /// <param name="item">Item to be cloned</param>
        /// <param name="newID">Whether to use the original ID or generate a new one</param>
        /// <returns>New instance of an Item</returns>
        public override Item Clone(Item item = null, bool newID = false)
        {
            TreeDataStructute clone = (TreeDataStructute)item ?? new TreeDataStructute();
            clone = (TreeDataStructute)base.Clone(clone, newID);
            return clone;
        }

        /// <summary>
        /// Allows to relocate node in the structure
        /// </summary>
        public void RelocateNode(ITreeNode<Item> node, ITreeNode<Item> newParent)
        {
            // Process only if we have something to do
            if (node.Parent != newParent)
            {
                node.Parent.RemoveTreeNode(node);
                newParent.AddTreeNode(node);
            }
        }

        /// <summary>
        /// Save structure to the file.
        /// </summary>
        public override bool SaveToFile(string fileName)
        {
            // Contained thing has to be IPersistentObject as well
            CheckPersistentObject(GetType());

            // Vložit do containeru CLONE, self nechci ukládat
            DataStructure container = CloneStructure();
            if (container == null)
            {
                return false;
            }

            if (!PersistentObjectStorage.Current.SavePersistent((IPersistentObject)container, fileName))
            {
                return false;
            }

            // Uložení se povedlo
            return true;
        }

        /// <summary>
        /// Load objectr from file.
        /// </summary>
        public virtual IPersistentObject LoadPersistentFromFile(Type persistentType, string fileName)
        {
            if (!IsContainerOfPersistentObject(GetType(), persistentType))
            {
                return null;
            }

            // Prepare container
            IPersistentObject container = PersistentObjectStorage.Current.LoadPersistent(persistentType, fileName);
            if (container == null)
            {
                // Load operational has failed
                return null;
            }

            // Container needs to be an instance of DataStructure or we need to take only save part of the structure
            if (container is DataStructure dataStructure)
            {
                // Preserve all connectivity within the cloned structure
                container = (IPersistentObject)dataStructure.CloneStructure(newID: true); // Operational object has to have new ID to be placed at this container
                if (container == null)
                {
                    // Cloning has failed, IDs are not unique -> do not proceed here
                    return null;
                }
            }

            PlaceObjectInContainer(container);

            return container;
        }

        /// <summary>
        /// Check whether this data structure is able to hold instances of clipboard operational
        /// </summary>
        /// <param name="clipboardOperationalType">Type of clipboard operational</param>
        /// <returns></returns>
        public bool IsContainerOfClipboardOperational(Type clipboardOperationalType)
        {
            return GetRegisteredContainerClipboardOperationalDataFormat(GetType(), clipboardOperationalType) != null;
        }

        /// <summary>
        /// Checks whether there is an object placed to the clipboard beeing an instance
        /// of described interface; if not mismatch return null
        /// </summary>
        /// <returns></returns>
        public bool IsClipboardObjectAvailable(Type clipboardOperationalType)
        {
            DataFormat dataFormat = GetRegisteredContainerClipboardOperationalDataFormat(GetType(), clipboardOperationalType);
            if (dataFormat == null)
            {
                // That also means that there is not any registered ClipboardOperational for this container
                return false;
            }

            bool available = Clipboard.ContainsData(dataFormat.Name);
            return available;
        }

        /// <summary>
        /// Caller ensures that there is a clipboard operational in the clipboard, therefore away with
        /// any checks here (we are interested only in interface to be present for the T).
        /// If there is not available clipboard operational, return null.
        /// </summary>
        /// <param name="clipboardOperationalType">Operational instance type to paste from clipboard</param>
        /// <returns>Found and validated clipboard operational</returns>
        public IClipboardOperational PasteFromClipboard(Type clipboardOperationalType)
        {
            // Registered contained type
            DataFormat dataFormat = GetRegisteredContainerClipboardOperationalDataFormat(GetType(), clipboardOperationalType);
            if (dataFormat == null)
            {
                // That also means that there is not any registered ClipboardOperational for this container
                return null;
            }
            
            string format = dataFormat.Name;
            if (!Clipboard.ContainsData(format))
            {
                // There is not proper data in the clipboard -> do nothing, return null
                return null;
            }

            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject == null)
            {
                return null;
            }
            object data = dataObject.GetData(format);
            if (data == null)
            {
                return null;
            }

            IClipboardOperational operational = data as IClipboardOperational;
            if (operational == null)
            {
                return null;
            }
            
            // Container needs to be an instance of DataStructure or we need to take only save part of the structure
            if (operational is DataStructure dataStructure)
            {
                // Preserve all connectivity within the cloned structure
                operational = dataStructure.CloneStructure(true) as IClipboardOperational; // Operational object has to have new ID to be placed at this container
                if (operational == null)
                {
                    // Cloning has failed, IDs are not unique -> do not proceed here
                    return null;
                }
            }

            PlaceObjectInContainer(operational);

            return operational;
        }

        /// <summary>
        /// Place container content to the clipboard. System content with the same format
        /// placed by system is overwritten be considered operational.
        /// </summary>
        /// <returns>Whether copy was successful</returns>
        public virtual bool CopyToClipboard()
        {
            // Official clipboard format
            DataFormat dataFormat = GetRegisteredClipboardOperationalDataFormat(GetType());
            if (dataFormat == null)
            {
                // Unable to proceed without registered clipboard format
                return false;
            }

            // save just content with its subitems, clone item to prevent changing of the original
            DataStructure copiedObject = CloneStructure();
            if (copiedObject == null)
            {
                return false;
            }

            // DataObject is OLE data
            DataObject dataObject = new DataObject(dataFormat.Name, copiedObject);
            Clipboard.Clear();
            Clipboard.SetDataObject(dataObject);

            // Operation successful
            return true;
        }

        /// <summary>
        /// Register container to be containing clipboard operational thing
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <param name="operationalType">Clipboard operational type</param>
        protected static void RegisterContainerOfClipboardOperational(Type containerType, Type operationalType)
        {
            // Check contained types registration
            List<DataFormat> containedTypesFormats = GetClipboardOperationalContainerDataFormats(containerType);
            if (containedTypesFormats == null)
            {
                // Container type is not registered for ANY of the clipboard operational types
                CheckClipboardOperationalContainer(containerType);
                containedTypesFormats = new List<DataFormat>();

                DataFormat operationalFormat = RegisterClipboardOperational(operationalType);
                if (operationalFormat == null)
                {
                    return;
                }

                // Create new registration record
                containedTypesFormats.Add(operationalFormat);
                registeredClipboardOperationalContainers.Add(containerType.Name, containedTypesFormats);
            }
            else
            {
                DataFormat operationalFormat = RegisterClipboardOperational(operationalType);
                if (operationalFormat == null)
                {
                    return;
                }

                // Container type is registered, just check whether the new clipboard operational is registered
                int idx = containedTypesFormats.IndexOf(operationalFormat);
                if (idx < 0)
                {
                    containedTypesFormats.Add(operationalFormat);
                }
            }
        }

        /// <summary>
        /// Get container data format
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <returns>Found data format for the container provided</returns>
        protected static List<DataFormat> GetClipboardOperationalContainerDataFormats(Type containerType)
        {
            List<DataFormat> dataFormats = null;
            registeredClipboardOperationalContainers.TryGetValue(containerType.Name, out dataFormats);
            return dataFormats;
        }

        /// <summary>
        /// Get registered container data format for the particular operational instance
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <param name="operationalType">Operational type</param>
        /// <returns>Registered data format for the container and operational type provided</returns>
        protected static DataFormat GetRegisteredContainerClipboardOperationalDataFormat(Type containerType, Type operationalType)
        {
            List<DataFormat> containedTypesFormats = GetClipboardOperationalContainerDataFormats(containerType);
            if(containedTypesFormats == null)
            {
                // Container is not registered to contain the clipboard oprational
                return null;
            }

            DataFormat operationalFormat = GetRegisteredClipboardOperationalDataFormat(operationalType);
            if (operationalFormat == null)
            {
                return null;
            }

            // Dokud operational neni registrovany pro dany container, nelze provest operaci
            int idx = containedTypesFormats.IndexOf(operationalFormat);
            if (idx < 0)
            {
                return null;
            }

            return operationalFormat;
        }

        /// <summary>
        /// Check whether the type supports clipboard operational container functionality
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Yes/No</returns>
        protected static bool IsClipboardOperationalContainer(Type type)
        {
            return type.GetInterface("IClipboardOperationalContainer") != null;
        }

        /// <summary>
        /// Check clipboard operational container compatibility.
        /// If check fails, throw an exception.
        /// </summary>
        /// <param name="type">Type</param>
        protected static void CheckClipboardOperationalContainer(Type type)
        {
            if (!IsClipboardOperationalContainer(type))
            {
                throw new ArgumentException(string.Format(Resources.TreeDataStructute_CheckClipboardOperationalContainer_The_type__0__does_not_support_interface_IClipboardOperationalContainer_, type.Name));
            }
        }

        /// <summary>
        /// Check whether the type supports clipboard view model operational functionality
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Yes/No</returns>
        protected static bool IsClipboardOperational(Type type)
        {
            return type.GetInterface("IClipboardOperational") != null;
        }

        /// <summary>
        /// Check clipboard view model operational compatibility.
        /// If check fails, throw an exception.
        /// </summary>
        /// <param name="type">Type</param>
        protected static void CheckClipboardOperational(Type type)
        {
            if (!IsClipboardOperational(type))
            {
                throw new ArgumentException(string.Format(Resources.TreeDataStructute_CheckClipboardOperational_The_type__0__does_not_support_interface_IClipboardOperational_, type.Name));
            }
        }
        
        /// <summary>
        /// Get clipboard operation registered data format
        /// </summary>
        /// <param name="type">Operational type</param>
        /// <returns>Container's data format - null if not registered</returns>
        protected static DataFormat GetRegisteredClipboardOperationalDataFormat(Type type)
        {
            CheckClipboardOperational(type);
            DataFormat dataFormat = null;
            registeredClipboardOperationals.TryGetValue(type.Name, out dataFormat);
            return dataFormat;
        }

        /// <summary>
        /// Register clipboard operational
        /// </summary>
        /// <param name="type">Operational type</param>
        /// <returns>Registered format on success; otherwise null</returns>
        protected static DataFormat RegisterClipboardOperational(Type type)
        {
            DataFormat dataFormat = GetRegisteredClipboardOperationalDataFormat(type);
            if (dataFormat == null)
            {
                // Register new clipboard operational object
                string format = type.Name; // This process is potentially cross-version compatible (more or less)
                dataFormat = DataFormats.GetDataFormat(format);
                if (dataFormat != null)
                {
					// Registration successful
					registeredClipboardOperationals.Add(format, dataFormat);
				}
            }
            return dataFormat;
        }

        /// <summary>
        /// Check whether the type supports persistent object functionality
        /// Class requirements for this are:
        /// - class has to implement this IPersistentObject interface
        /// - class has to be serializable (uses SerializableAttribute)
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Yes/No</returns>
        protected static bool IsPersistentObject(Type type)
        {
            return type.GetInterface("IPersistentObject") != null;
        }

        /// <summary>
        /// Check persistent object compatibility.
        /// If check fails, throw an exception.
        /// </summary>
        /// <param name="type">Type</param>
        protected static void CheckPersistentObject(Type type)
        {
            if (!IsPersistentObject(type))
            {
                throw new ArgumentException(string.Format(Resources.TreeDataStructute_CheckPersistentObject_The_type__0__does_not_support_interface_IPersistentObject_, type.Name));
            }
        }

        /// <summary>
        /// Check whether the type supports persistent object container functionality
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Yes/No</returns>
        protected static bool IsPersistentObjectContainer(Type type)
        {
            return type.GetInterface("IPersistentObjectContainer") != null;
        }

        /// <summary>
        /// Check persistent object container compatibility.
        /// If check fails, throw an exception.
        /// </summary>
        /// <param name="type">Type</param>
        protected static void CheckPersistentObjectContainer(Type type)
        {
            if (!IsPersistentObjectContainer(type))
            {
                throw new ArgumentException(string.Format(Resources.TreeDataStructute_CheckPersistentObjectContainer_The_type__0__does_not_support_interface_IPersistentObjectContainer_, type.Name));
            }
        }

        /// <summary>
        /// Get container of persistent object types that can be placed to the container
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <returns>List of persistent object types</returns>
        protected static List<string> GetPersistentObjectContainerTypes(Type containerType)
        {
            List<string> persistentTypes = null;
            registeredPersistentObjectContainers.TryGetValue(containerType.Name, out persistentTypes);
            return persistentTypes;
        }

        /// <summary>
        /// Register container to be containing persistent object
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <param name="persistentType">Persistent object type</param>
        protected static void RegisterContainerOfPersistentObject(Type containerType, Type persistentType)
        {
            // Check persistent objects registration
            List<string> registeredPersisitentTypes = GetPersistentObjectContainerTypes(containerType);
            if (registeredPersisitentTypes == null)
            {
                CheckPersistentObjectContainer(containerType);
                CheckPersistentObject(persistentType);
                registeredPersisitentTypes = new List<string>();
                registeredPersisitentTypes.Add(persistentType.Name);
                registeredPersistentObjectContainers.Add(containerType.Name, registeredPersisitentTypes);
            }
            else
            {
                // Container type is registered, just check whether the new persistent object type is registered
                int idx = registeredPersisitentTypes.IndexOf(persistentType.Name);
                if (idx < 0)
                {
                    CheckPersistentObject(persistentType);
                    registeredPersisitentTypes.Add(persistentType.Name);
                }
            }
        }

        /// <summary>
        /// Check whether this data structure is able to hold instances of persistent object
        /// </summary>
        /// <param name="persistentType">Type of persistent object</param>
        /// <returns></returns>
        protected static bool IsContainerOfPersistentObject(Type containerType, Type persistentType)
        {
            List<string> persistentTypes = GetPersistentObjectContainerTypes(containerType);
            if (persistentTypes == null)
            {
                return false;
            }

            int pos = persistentTypes.IndexOf(persistentType.Name);
            if (pos < 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Find all nodes on certain level in three with given ROOT node. Given node is on level 0.
        /// </summary>
        /// <param name="level">Level on which to search for nodes</param>
        /// <param name="node">Node to start search with</param>
        /// <param name="root">Root node of the search</param>
        /// <returns>All nodes on given level</returns>
        private IReadOnlyCollection<ITreeNode<Item>> GetAllNodesFromLevel(int level, ITreeNode<Item> node, ITreeNode<Item> root = null)
        {
            List<ITreeNode<Item>> nodes = new List<ITreeNode<Item>>();            
            if (level == 0)
            {
                nodes.Add(node);
                return nodes;
            }
            if (level == GetPath(node, root).Count)
            {
                return node.Siblings;
            }
            else
            {
                foreach (ITreeNode<Item> n in node.Siblings)
                {
                    nodes.AddRange(GetAllNodesFromLevel(level, n, root));
                }
                return nodes;
            }
        }
    }
}
