/*
 * Holds a project tree of systems and exposes typed views over its items. Most collection
 * properties walk the tree through GetAllItems or GetAllItemsWithoutDataEntries and build a new
 * collection on every read, so adding to a returned collection does not change the tree. The list
 * of system names and the flat list of oscilloscopes are built lazily and then cached. AddSystem,
 * InsertSystem, RemoveSystem and the event handlers keep these two lists in step, and Dispose
 * unsubscribes from the systems and drops the lists. The class also derives the project state from
 * the states of its systems and passes emergency stops and selection down the tree.
 */
using GalaSoft.MvvmLight;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Common;
using TelleVel.Data.Descriptors;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Models.Helpers;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
  [Serializable]
  [XmlRoot]
  public class ZenneTraProject : ZenneTraProjectDataStructure, IZenneTraProject, IEmergencyStoppable
    {
        /// <summary>
        /// A new project always has a CommunicationsSettings object, and Clone applies the same
        /// default when the source has none.
        /// </summary>
        public ZenneTraProject()
        {
            this.CommunicationsSettings = new DeviceDescriptor();
        }
        private ProjectState projectState;

        [NonSerialized]
        private ZenneTraSystem currentSystem = null;

        [XmlArray]
        public ObservableCollection<KeyValuePair> StandardUiModulesVersions { get; set; } = new ObservableCollection<KeyValuePair>();

        public string ZenneTraVersion { get; set; }

        [XmlElement]
        public string FieldbusDefinition { get; set; }

        [XmlElement]
        public DeviceDescriptor CommunicationsSettings { get; set; }

        [XmlIgnore]
        public override bool IsModified
        {
            get
            {
                return this.isModified;
            }

            set
            {
                // Only a real change does anything. Setting false pushes false to every item in
                // the tree except the project itself, while setting true does not spread to the
                // items.
                if (value != this.isModified)
                {
                    this.isModified = value;

                    if (this.isModified == false)
                    {
                        // The items are copied to a list before the walk, so resetting item flags
                        // cannot disturb the enumeration.
                        this.GetAllItems().ToList().ForEach(item =>
                        {
                            if (item != this)
                            {
                                item.IsModified = false;
                            }
                        });
                    }

                    this.RaisePropertyChanged(nameof(this.IsModified));
                }
            }
        }

      [XmlIgnore]
      public ProjectState State
        {
            get { return this.projectState; }

            set
            {
                this.projectState = value;
                this.RaisePropertyChanged(nameof(this.State));
            }
        }

        [XmlIgnore]
        public ZenneTraSystem CurrentSystem
        {
            get
            {
                // The first ZenneTraSystem among Siblings is chosen lazily as the default. With no
                // systems the field stays null and null is returned. The notification is raised
                // only when a default is actually picked.
                if (currentSystem == null)
                {
                    IEnumerable<ZenneTraSystem> systems = this.Siblings.OfType<ZenneTraSystem>();
                    if (systems.Any())
                    {
                        currentSystem = systems.First();
                        this.RaisePropertyChanged(nameof(this.CurrentSystem));
                    }
                }
                return currentSystem;
            }
            set
            {
                if (this.currentSystem != value)
                {
                    this.currentSystem = value;
                    this.RaisePropertyChanged(nameof(this.CurrentSystem));
                }
            }
        }

        [XmlIgnore]
        public ObservableCollection<ZenneTraSystem> Systems
        {
            get
            {
                // Each read builds a new snapshot of the systems from Siblings. Callers must
                // re-read it after systems are added or removed.
                return new ObservableCollection<ZenneTraSystem>(this.Siblings.OfType<ZenneTraSystem>());
            }
        }

        [NonSerialized]
        private ObservableCollection<KeyValuePair<object, string>> systemNames = null;
        [NonSerialized]
        private ReadOnlyObservableCollection<KeyValuePair<object, string>> systemNamesReadOnly = null;

        [XmlIgnore]
        public IEnumerable<IZenneTraSystem> SystemsEnumerable => this.Systems;

        [XmlIgnore]
        public ReadOnlyObservableCollection<KeyValuePair<object, string>> SystemNames
        {
            get
            {
                // The read-only wrapper is built once over the list from GetSystemNames. That list
                // is later changed in place, so the wrapper shows every later add, insert, remove
                // and rename.
                if (this.systemNamesReadOnly == null)
                {
                  this.systemNamesReadOnly = new ReadOnlyObservableCollection<KeyValuePair<object, string>>(this.GetSystemNames());
                        }

                return this.systemNamesReadOnly;
                    }
                }

        [NonSerialized]
        private ObservableCollection<IOscilloscope> oscilloscopes = null;
        [NonSerialized]
        private ReadOnlyObservableCollection<IOscilloscope> oscilloscopesReadOnly = null;

        [XmlIgnore]
        public ReadOnlyObservableCollection<IOscilloscope> Oscilloscopes
                {
            get
                {
                // After Dispose clears the cached wrapper, the Disposed check stops it from being
                // rebuilt, so the getter then returns null.
                if (this.oscilloscopesReadOnly == null && !this.Disposed)
                    {
                    this.oscilloscopesReadOnly = new ReadOnlyObservableCollection<IOscilloscope>(this.GetOscilloscopes());
                }

                return this.oscilloscopesReadOnly;
        }
            }

        [XmlIgnore]
        public ObservableCollection<ZenneTraModulesGroup> ModuleGroups
                            {
            get
                                {
                ObservableCollection<ZenneTraModulesGroup> moduleGroups = new ObservableCollection<ZenneTraModulesGroup>();

                // Collects every ZenneTraModulesGroup in the order the tree walk returns nodes.
                // Data entries are left out of the walk because they can never match.
                var treeNodes = this.GetAllItemsWithoutDataEntries();

                foreach (var treeNode in treeNodes)
                {
                    ZenneTraModulesGroup zenneTraModulesGroup = treeNode as ZenneTraModulesGroup;
                    if (zenneTraModulesGroup != null)
                    {
                        moduleGroups.Add(zenneTraModulesGroup);
                    }
                }

                return moduleGroups;
            }
        }

        [XmlIgnore]
        public ObservableCollection<ZenneTraModule> Modules
                        {
            get
                            {
                ObservableCollection<ZenneTraModule> modules = new ObservableCollection<ZenneTraModule>();

                // Same pattern as ModuleGroups, keeping only ZenneTraModule nodes.
                var treeNodes = this.GetAllItemsWithoutDataEntries();

                foreach (var treeNode in treeNodes)
                                {
                    ZenneTraModule module = treeNode as ZenneTraModule;
                    if (module != null)
                        {
                        modules.Add(module);
                    }
                }

                return modules;
            }
        }

        [XmlIgnore]
        public ObservableCollection<ZenneTraPropertiesGroup> Groups
                                {
            get
                                {
                ObservableCollection<ZenneTraPropertiesGroup> propertiesGroups = new ObservableCollection<ZenneTraPropertiesGroup>();

                // Same pattern, keeping only ZenneTraPropertiesGroup nodes.
                var treeNodes = this.GetAllItemsWithoutDataEntries();

                foreach (var treeNode in treeNodes)
                                {
                    ZenneTraPropertiesGroup propertiesGroup = treeNode as ZenneTraPropertiesGroup;
                    if (propertiesGroup != null)
                                {
                        propertiesGroups.Add(propertiesGroup);
                                }
                            }

                return propertiesGroups;
                        }
                    }

        [XmlIgnore]
        public override ObservableCollection<TelleVel.ViewModels.ProjectComponents.ModuleEntry> ModuleEntries
                        {
            get
                        {
                ObservableCollection<TelleVel.ViewModels.ProjectComponents.ModuleEntry> entries = new ObservableCollection<TelleVel.ViewModels.ProjectComponents.ModuleEntry>();

                // Module entries are found among the nodes without data entries, which is what
                // GetAllParents searches.
                var treeNodes = this.GetAllItemsWithoutDataEntries();

                foreach (var treeNode in treeNodes)
                {
                    var moduleEntry = treeNode as TelleVel.ViewModels.ProjectComponents.ModuleEntry;

                    if (moduleEntry != null)
                    {
                        entries.Add(moduleEntry);
                    }
                }

                return entries;
            }
        }

        [XmlIgnore]
        public override ObservableCollection<DataEntryBase> DataEntries
        {
            get
            {
                ObservableCollection<DataEntryBase> dataEntries = new ObservableCollection<DataEntryBase>();

                // Unlike the views above, this walk must use GetAllItems, because the data entries
                // are exactly what it collects.
                var treeItems = this.GetAllItems();

                foreach (var treeItem in treeItems)
                {
                    DataEntryBase entry = treeItem as DataEntryBase;
                    if (entry != null)
                    {
                        dataEntries.Add(entry);
                    }
                }

                return dataEntries;
            }
        }

        [XmlIgnore]
        public ObservableCollection<IMonitoringModule> MonitoringModules
        {
            get
            {
                return new ObservableCollection<IMonitoringModule>(this.GetAllItems().OfType<IMonitoringModule>().ToList());
            }
        }

        [XmlIgnore]
        public ObservableCollection<IActualValuesPropertyGroup> ActualValuesGroups
        {
            get
            {
                return new ObservableCollection<IActualValuesPropertyGroup>(this.GetAllItems().OfType<IActualValuesPropertyGroup>().ToList());
            }
        }

        [XmlIgnore]
        public ObservableCollection<TelleVel.ViewModels.ProjectComponents.IActualValueModuleEntry> ActualValuesModuleEntries
        {
            get
            {
                return new ObservableCollection<TelleVel.ViewModels.ProjectComponents.IActualValueModuleEntry>(this.GetAllItems().OfType<TelleVel.ViewModels.ProjectComponents.IActualValueModuleEntry>().ToList());
            }
        }

        [XmlIgnore]
        public bool EmergencyStopIsActive
        {
            get;
            private set;
        }

        public void AddSystem(ZenneTraSystem system)
        {
            // The system is always added to the tree. The cached lists are updated only if they
            // already exist; lists built later read Siblings and pick the new system up
            // themselves.
            this.AddTreeNode(system);

            if (this.systemNames != null)
            {
                this.systemNames.Add(new KeyValuePair<object, string>(system.ID, system.Name));
                // The rename handler is attached only when the names list exists, because
                // GetSystemNames attaches it for every system when it builds the list. This keeps
                // each system subscribed once.
                system.PropertyChanged += this.OnSystemPropertyChanged;
            }
            if (this.oscilloscopes != null)
            {
                var systemOscilloscopes = system.Oscilloscopes;
                INotifyCollectionChanged notifier = systemOscilloscopes as INotifyCollectionChanged;
                // Listening to the system's own oscilloscope collection lets oscilloscopes added
                // to it later be placed in the flat list by SystemOscilloscopeAppeared.
                notifier.CollectionChanged += this.OnSystemOscilloscopesCollectionChanged;
                foreach (var o in systemOscilloscopes)
                {
                    this.oscilloscopes.Add(o);
                }
            }

            // The added system becomes current, and SystemsChanged raises the Systems notification
            // and marks the project modified.
            this.CurrentSystem = system;

            this.SystemsChanged();
        }

        public void InsertSystem(int index, ZenneTraSystem system)
        {
            this.InsertTreeNode(index, system);

            if (this.systemNames != null)
            {
                KeyValuePair<object, string> newEntry = new KeyValuePair<object, string>(system.ID, system.Name);
                // An index past the end of the names list appends. For example, index 5 with 3
                // names adds the entry as the fourth.
                if (index < this.systemNames.Count)
                {
                    this.systemNames.Insert(index, newEntry);
                }
                else
                {
                    this.systemNames.Add(newEntry);
                }

                system.PropertyChanged += this.OnSystemPropertyChanged;
            }

            // The flat oscilloscope list is rebuilt from all systems in sibling order rather than
            // updated at one position. This also re-attaches each system's collection handler. It
            // does nothing while the list has not been built.
            this.UpdateOscilloscopes();

            this.CurrentSystem = system;

            this.SystemsChanged();
        }

        public void RemoveSystem(ZenneTraSystem system)
        {
            // The handler is detached before removal, so the system no longer reports renames to
            // this project.
            system.PropertyChanged -= this.OnSystemPropertyChanged;

            RemoveNode(system);

            if (this.systemNames != null)
            {
                Guid systemID = system.ID;
                // First throws if no entry has this ID. An entry exists whenever the list was
                // built or the system was added after it was built.
                KeyValuePair<object, string> entry = this.systemNames.First(e => e.Key.Equals(systemID));
                this.systemNames.Remove(entry);
            }
            if (this.oscilloscopes != null)
            {
                var systemOscilloscopes = system.Oscilloscopes;
                INotifyCollectionChanged notifier = systemOscilloscopes as INotifyCollectionChanged;
                notifier.CollectionChanged -= this.OnSystemOscilloscopesCollectionChanged;
                foreach (var o in systemOscilloscopes)
                {
                    this.oscilloscopes.Remove(o);
                }
            }

            // When the removed system was current, the first remaining system becomes current, or
            // null when none remain.
            if (this.currentSystem == system)
            {
                IEnumerable<ZenneTraSystem> systems = this.Siblings.OfType<ZenneTraSystem>();

                if (systems.Any())
                {
                    system = systems.First();
                }
                else
                {
                    system = null;
                }

                this.CurrentSystem = system;
            }

            this.SystemsChanged();
        }

        public IOscilloscope CreateOscilloscope()
        {
            // This relies on CurrentSystem, so at least one system must exist. An Add raised by
            // that system's oscilloscope collection lets OnSystemOscilloscopesCollectionChanged
            // place the new oscilloscope in the flat list.
            IOscilloscope oscilloscope = this.CurrentSystem.CreateOscilloscope();

            return oscilloscope;
        }

        public void DeleteOscilloscope(IOscilloscope oscilloscope)
        {
            // The removal is mirrored directly in the flat list because the collection handler
            // reacts only to Add actions.
            this.CurrentSystem.DeleteOscilloscope(oscilloscope);
            if (this.oscilloscopes != null)
            {
                this.oscilloscopes.Remove(oscilloscope);
            }
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            ZenneTraProject project = (ZenneTraProject)item ?? new ZenneTraProject();

            // After the base clone, only the fieldbus definition, the communications settings and
            // the module versions are copied. CurrentSystem and the cached lists are left to be
            // rebuilt lazily on the clone.
            project = (ZenneTraProject)base.Clone(project, newID);

            project.FieldbusDefinition = this.FieldbusDefinition;
            project.CommunicationsSettings = this.CommunicationsSettings != null ? new DeviceDescriptor(this.CommunicationsSettings) : new DeviceDescriptor();
            // The clone gets its own collection holding the same elements, so adding or removing
            // entries on one project does not affect the other.
            project.StandardUiModulesVersions = new ObservableCollection<KeyValuePair>(this.StandardUiModulesVersions);

            return project;
        }

        public void SetProjectState(ZenneTraSystem system, TelleVel.ViewModels.ProjectComponents.ComplexModuleEntry moduleEntry = null)
        {
            // A new locator is created on every call to reach UIControlService.
            TelleVel.ViewModels.ViewModelLocator locator = new TelleVel.ViewModels.ViewModelLocator();
            // The state starts as Idle and only moves to SystemRunning or SystemFault in the loop
            // below.
            this.State = ProjectState.Idle;

            // Removes every activated entry belonging to the given system. The i-- step keeps the
            // loop from skipping the element that shifts into the removed slot.
            for (int i = 0; i < locator.UIControlService.ActivatedModuleEntry.Count; i++)
            {
                var autoEntry = locator.UIControlService.ActivatedModuleEntry[i];
                if (autoEntry.GetZenneTraSystem() == system)
                {
                    locator.UIControlService.ActivatedModuleEntry.Remove(autoEntry);
                    i--;
                }
            }

            // The passed entry is added after the removal, so it is not removed together with the
            // system's earlier entries.
            if (moduleEntry != null)
            {
                locator.UIControlService.ActivatedModuleEntry.Add(moduleEntry);
            }

            foreach (ZenneTraSystem item in this.Systems)
            {
                // Systems that are Idle or hold the raw value -1 are skipped, and any other state
                // makes the project SystemRunning. The first running system whose device is in
                // error sets SystemFault and the fault flag, then returns without checking later
                // systems. For example, states Idle, running, and running with error end as
                // SystemFault.
                if (item.State == SystemState.Idle || (int)item.State == -1)
                {
                    continue;
                }

                this.State = ProjectState.SystemRunning;

                if (item.DeviceIsInError)
                {
                    this.State = ProjectState.SystemFault;

                    locator.UIControlService.IsSystemFault = true;

                    return;
                }
            }

            // This is reached only when no running system reported a device error, so the fault
            // flag is cleared.
            locator.UIControlService.IsSystemFault = false;
        }

        public void EmergencyStopActivated()
        {
            // The flag is true only while the stop is passed on. The project is removed from the
            // targets because it implements IEmergencyStoppable itself and would otherwise call
            // back into this method.
            this.EmergencyStopIsActive = true;
            var target = this.GetAllItems().OfType<IEmergencyStoppable>().ToList();
            target.Remove(this);

            foreach (var device in target)
            {
                device.EmergencyStopActivated();
            }
            this.EmergencyStopIsActive = false;
        }

        public List<Item> ChangeSelectedItem(Guid id)
        {
            Item item = null;
            // Select is called on every item. If several return true, the last one in walk order
            // is kept.
            foreach (var child in this.GetAllItems().ToList())
            {
                if (child.Select(id))
                {
                    item = child;
                }
            }

            // The parent chain is collected root first, and only these ancestors get IsSelected
            // here, not the found item. When nothing matches, the list is empty.
            Item parent = item != null ? item.Parent as Item : null;
            List<Item> parents = new List<Item>();
            while (parent != null)
            {
                parents.Insert(0, parent);
                parent = parent.Parent as Item;
            }

            parents.ForEach(i => i.IsSelected = true);

            return parents;
        }

        public ICollection<TelleVel.ViewModels.ProjectComponents.ModuleEntry> GetAllParents (DataEntryBase dataEntry)
        {
            List<TelleVel.ViewModels.ProjectComponents.ModuleEntry> parents = new List<TelleVel.ViewModels.ProjectComponents.ModuleEntry>();
            // An entry counts as a parent when its own DataEntry has the same ID or its
            // DataEntries collection contains the given entry.
            parents.AddRange(this.ModuleEntries.Where(m => (m.DataEntry != null && m.DataEntry.ID == dataEntry.ID) || m.DataEntries.Contains(dataEntry)));

            return parents;
        }

        public override void DataEntriesToODCheck(DeviceObjectDictionary.ObjectDictionary objectDictionary)
        {
            // The argument is not used; each system is checked against its own device's
            // dictionary.
            foreach (ZenneTraSystem system in this.Systems)
            {
                system.DataEntriesToODCheck(system.SystemDevice.DeviceDictionary);
            }
        }

        internal override bool Dispose(bool disposing)
        {
            // Disposal runs once. A second call returns false without reaching the base class.
            if (this.Disposed)
            {
                return false;
            }

            if (disposing)
            {
                var systems = this.Siblings.OfType<ZenneTraSystem>().ToList();
                systems.ForEach(s => s.PropertyChanged -= this.OnSystemPropertyChanged);

                // Each read-only wrapper is cleared before the list it wraps. Once this project is
                // disposed, the Oscilloscopes and GetOscilloscopes checks stop these lists from
                // being built again.
                PropertyChangedPublisher.RemoveSubscribers(this.oscilloscopesReadOnly);
                this.oscilloscopesReadOnly = null;
                PropertyChangedPublisher.RemoveSubscribers(this.oscilloscopes);
                this.oscilloscopes = null;

                PropertyChangedPublisher.RemoveSubscribers(this.systemNamesReadOnly);
                this.systemNamesReadOnly = null;
                PropertyChangedPublisher.RemoveSubscribers(this.systemNames);
                this.systemNames = null;
            }

            return base.Dispose(disposing);
        }

        private void OnSystemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Name changes touch the names list, but Systems is notified for every property
            // change of any subscribed system.
            if (this.systemNames != null && e.PropertyName == nameof(ZenneTraSystem.Name))
            {
                ZenneTraSystem system = sender as ZenneTraSystem;
                Guid systemID = system.ID;
                KeyValuePair<object, string> entry = this.systemNames.First(i => i.Key.Equals(systemID));
                string name = system.Name;
                // The pair is replaced by index instead of changed in place because KeyValuePair
                // is immutable. It is replaced only when the name really differs.
                if (!EqualityComparer<string>.Default.Equals(name, entry.Value))
                {
                    int index = this.systemNames.IndexOf(entry);
                    this.systemNames[index] = new KeyValuePair<object, string>(systemID, name);
                }
            }
            this.RaisePropertyChanged(nameof(Systems));
        }

        private ObservableCollection<KeyValuePair<object, string>> GetSystemNames()
        {
            if (this.systemNames == null)
            {
                var systems = this.Siblings.OfType<ZenneTraSystem>();
                this.systemNames = new ObservableCollection<KeyValuePair<object, string>>();
                foreach (ZenneTraSystem system in systems)
                {
                    this.systemNames.Add(new KeyValuePair<object, string>(system.ID, system.Name));
                    system.PropertyChanged += this.OnSystemPropertyChanged;
                }
            }

            return this.systemNames;
        }

        private ObservableCollection<IOscilloscope> GetOscilloscopes()
        {
            // The list is not created on a disposed project, so the method then returns null.
            if (this.oscilloscopes == null && !this.Disposed)
            {
                this.oscilloscopes = new ObservableCollection<IOscilloscope>();

                this.UpdateOscilloscopes();
            }

            return this.oscilloscopes;
        }

        private void UpdateOscilloscopes()
        {
            if (this.oscilloscopes != null)
            {
                // Clearing first lets repeated calls rebuild without duplicates.
                this.oscilloscopes.Clear();

                if (!this.Disposed)
                {
                    var systems = this.Siblings.OfType<ZenneTraSystem>();
                    foreach (var system in systems)
                    {
                        var systemOscilloscopes = system.Oscilloscopes;
                        INotifyCollectionChanged notifier = systemOscilloscopes as INotifyCollectionChanged;
                        // Detaching before attaching leaves exactly one handler on each system's
                        // collection, however often this runs.
                        notifier.CollectionChanged -= this.OnSystemOscilloscopesCollectionChanged;
                        notifier.CollectionChanged += this.OnSystemOscilloscopesCollectionChanged;
                        foreach (var o in systemOscilloscopes)
                        {
                            this.oscilloscopes.Add(o);
                        }
                    }
                }
            }
        }

        private void SystemOscilloscopeAppeared(IOscilloscope oscilloscope)
        {
            if (oscilloscope == null || this.oscilloscopes == null)
                return;

            // Keeps the flat list in system order and, within a system, in that system's own
            // order. An oscilloscope that is not first in its system goes right after its
            // predecessor there.
            var system = oscilloscope.SystemOwner;
            var systemOscilloscopes = system.Oscilloscopes;
            int index = systemOscilloscopes.IndexOf(oscilloscope);
            if (index > 0)
            {
                var previousInSystem = systemOscilloscopes[index - 1];
                int oscilloscopeIndex = this.oscilloscopes.IndexOf(previousInSystem);

                this.oscilloscopes.Insert(oscilloscopeIndex + 1, oscilloscope);
            }
            else
            {
                // An oscilloscope that is first in its system goes after the last oscilloscope of
                // the nearest earlier system that has any, or at the very start. For example, with
                // systems A (o1, o2), B (none) and C, the first oscilloscope of C goes after o2,
                // at index 2.
                var systems = this.Systems;
                int systemIndex = systems.IndexOf(system as ZenneTraSystem);
                ZenneTraSystem systemBefore = null;
                for (int i = systemIndex - 1;
                    i >= 0;
                    --i)
                {
                    var s = systems[i];
                    if (s.Oscilloscopes.Any())
                    {
                        systemBefore = s;
                        break;
                    }
                }
                if (systemBefore != null)
                {
                    var oscilloscopeBeforeSystem = systemBefore.Oscilloscopes.Last();
                    int oscilloscopeIndex = this.oscilloscopes.IndexOf(oscilloscopeBeforeSystem);

                    this.oscilloscopes.Insert(oscilloscopeIndex + 1, oscilloscope);
                }
                else
                {
                    this.oscilloscopes.Insert(0, oscilloscope);
                }
            }
        }

        private void OnSystemOscilloscopesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled; removals reach the flat list through
            // DeleteOscilloscope or RemoveSystem.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var newItems = e.NewItems;
                foreach (object item in newItems)
                {
                    this.SystemOscilloscopeAppeared(item as IOscilloscope);
                }
            }
        }

        private void SystemsChanged()
        {
            // Any change to the set of systems refreshes Systems bindings and marks the project
            // modified.
            this.RaisePropertyChanged(nameof(this.Systems));
            this.IsModified = true;
        }
    }

    /// <summary>
    /// Adds no members beyond a protected constructor, so only derived classes can be created.
    /// </summary>
    public abstract class Template : DataStructure
    {
        protected Template()
        {
        }
    }
}
