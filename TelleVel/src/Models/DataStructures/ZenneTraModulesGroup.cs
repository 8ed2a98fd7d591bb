/*
 * Acts as the container of modules inside a system. Its read-only views Modules, Groups,
 * ModuleEntries and DataEntries each walk the items returned by GetAllItems and keep only those of
 * one type, building a new collection on each read. Modules are added or inserted as tree nodes.
 * The system and the project are found by walking up one and two Parent levels.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;


namespace TelleVel.Models.DataStructures
{
    [System.Serializable]
    public class ZenneTraModulesGroup : ZenneTraProjectDataStructure
    {
        /// <summary>
        /// Property for getting all modules in the project
        /// </summary>
        [XmlIgnore()]
        public ObservableCollection<ZenneTraModule> Modules
        {
            get
            {
                // A new collection is built on every access, so callers get a snapshot in
                // GetAllItems order. Changes to it do not reach the tree, and each read costs a
                // full pass over the items.
                ObservableCollection<ZenneTraModule> modules = new ObservableCollection<ZenneTraModule>();
                ObservableCollection<Item> items = this.GetAllItems();

                foreach (Item item in items)
                {
                    if(item is ZenneTraModule)
                    {
                        modules.Add((ZenneTraModule)item);
                    }
                }
                return modules;
            }
        }

        /// <summary>
        /// Property for getting all groups in the project.
        /// </summary>
        [XmlIgnore()]
        public ObservableCollection<ZenneTraPropertiesGroup> Groups
        {
            get
            {
                ObservableCollection<ZenneTraPropertiesGroup> groups = new ObservableCollection<ZenneTraPropertiesGroup>();
                ObservableCollection<Item> items = this.GetAllItems();

                foreach (Item item in items)
                {
                    // Keeps every item that is a ZenneTraPropertiesGroup, including subclasses
                    // such as ZenneTraActualValuesGroup.
                    if (item is ZenneTraPropertiesGroup)
                    {
                        groups.Add((ZenneTraPropertiesGroup)item);
                    }
                }
                return groups;
            }
        }

        /// <summary>
        /// Overrides the inherited list with one derived from the tree, so entries nested anywhere
        /// GetAllItems reaches are reported; like the other views it is rebuilt on each read and is
        /// not serialized.
        /// </summary>
        [XmlIgnore()]
        public override ObservableCollection<ModuleEntry> ModuleEntries
        {
            get
            {
                ObservableCollection<ModuleEntry> moduleEntries = new ObservableCollection<ModuleEntry>();
                ObservableCollection<Item> items = this.GetAllItems();

                foreach (Item item in items)
                {
                    if (item is ModuleEntry)
                    {
                        moduleEntries.Add((ModuleEntry)item);
                    }
                }
                return moduleEntries;
            }
        }

        /// <summary>
        /// Same pattern as ModuleEntries, filtering the items down to DataEntryBase instances in a
        /// fresh collection.
        /// </summary>
        [XmlIgnore()]
        public override ObservableCollection<DataEntryBase> DataEntries
        {
            get
            {
                ObservableCollection<DataEntryBase> dataEntries = new ObservableCollection<DataEntryBase>();
                ObservableCollection<Item> items = this.GetAllItems();

                foreach (Item item in items)
                {
                    if (item is DataEntryBase)
                    {
                        dataEntries.Add((DataEntryBase)item);
                    }
                }
                return dataEntries;
            }
        }

        public void AddModule(ZenneTraModule module)
        {
            AddTreeNode(module);
        }

        public void InsertModule(int index, ZenneTraModule module)
        {
            this.InsertTreeNode(index, module);
        }

        /// <summary>
        /// Gets the ZenneTraSystem for this ModulesGroup
        /// </summary>
        /// <returns>The corresponding ZenneTraSystem or <c>null</c></returns>
        public ZenneTraSystem GetZenneTraSystem()
        {
            // Returns the direct parent only when it is a ZenneTraSystem; a group attached
            // elsewhere or not yet attached gets null.
            if (Parent is ZenneTraSystem dictionary)
                return dictionary;
            return null;
        }

        /// <summary>
        /// Gets the Project for this ModulesGroup
        /// </summary>
        /// <returns>The corresponding project or <c>null</c></returns>
        public ZenneTraProject GetZenneTraProject()
        {
            ZenneTraSystem dictionary = GetZenneTraSystem();
            // The null-conditional access lets a missing system fall through to null, so a project
            // is found only when the chain runs project, then system, then this group.
            if (dictionary?.Parent is ZenneTraProject project)
                return project;
            return null;
        }

        /// <summary>
        /// Clone the ZenneTraModulesGroup
        /// </summary>
        /// <returns></returns>
        public override Item Clone(Item? item = null, bool newID = false)
        {
            // item must be a ZenneTraModulesGroup or null, or the cast throws; null makes a fresh
            // instance that the base clone fills.
            var zenneTraModulesGroup = ((ZenneTraModulesGroup)item) ?? new ZenneTraModulesGroup();
            zenneTraModulesGroup = (ZenneTraModulesGroup)base.Clone(zenneTraModulesGroup, newID);
            // Name is assigned after the base clone, so the clone carries this group's name
            // whatever the base step set.
            zenneTraModulesGroup.Name = Name;

            return zenneTraModulesGroup;
        }
    }
}
