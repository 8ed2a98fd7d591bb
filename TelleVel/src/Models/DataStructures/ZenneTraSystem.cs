using DeviceObjectDictionary;
using TelleVel.Data;
using TelleVel.Data.Descriptors;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
    /// <summary>
    /// A system of the project: one device on the bus, with its modules groups, modules,
    /// monitoring modules and oscilloscopes as tree nodes, the descriptor of its device,
    /// the custom object dictionary it carries and the state it is in.
    /// </summary>
    [Serializable]
    public class ZenneTraSystem : ZenneTraProjectDataStructure, IZenneTraSystem, ICanOpenNodeIdProvider
    {
        [NonSerialized]
        private readonly List<ICanOpenNodeIdChangeListiner> canOpenNodeIdListeners = new List<ICanOpenNodeIdChangeListiner>();

        /// <summary>
        /// The CANopen node id: the device's address on a CAN bus (0 when it is none).
        /// </summary>
        byte ICanOpenNodeIdProvider.CanOpenNodeId =>
            SystemDevice?.Id?.BusType == DorlaDor.BusType.CAN_BUS && byte.TryParse(SystemDevice.Id.BusId, out byte nodeId) ? nodeId : (byte)0;

        void ICanOpenNodeIdProvider.Subscribe(ICanOpenNodeIdChangeListiner listiner) => canOpenNodeIdListeners.Add(listiner);

        void ICanOpenNodeIdProvider.Unsubscribe(ICanOpenNodeIdChangeListiner listiner) => canOpenNodeIdListeners.Remove(listiner);

        /// <summary>
        /// Tells the entries that derive values from the node id (fixed PDO COB-IDs) that it changed.
        /// </summary>
        public void CanOpenNodeIdChanged() => canOpenNodeIdListeners.ToList().ForEach(l => l.CanOpenNodeIdChangeAction?.Invoke());

        [NonSerialized]
        private ISystemDevice systemDevice;
        [NonSerialized]
        private ISystemSamplingContext samplingContext;
        [NonSerialized]
        private ObservableCollection<IOscilloscope> oscilloscopes;
        [NonSerialized]
        private ReadOnlyObservableCollection<IOscilloscope> oscilloscopesReadOnly;

        private SystemState state = SystemState.Disconnected;
        private string compatibleDevicesFilter = string.Empty;
        private string compatibleFirmwaresFilter = string.Empty;

        static ZenneTraSystem()
        {
            RegisterContainerOfClipboardOperational(typeof(ZenneTraSystem), typeof(OscilloscopeSettingsDataEntry));
            RegisterContainerOfPersistentObject(typeof(ZenneTraSystem), typeof(OscilloscopeSettingsDataEntry));
        }

        public ZenneTraSystem()
        {
            DeviceDecriptor = new DeviceDescriptor();
        }

        /// <summary>
        /// The bus identity of the device the system is linked to.
        /// </summary>
        [XmlElement]
        public DeviceDescriptor DeviceDecriptor { get; set; }

        /// <summary>
        /// The custom object dictionary (XML) of the system; empty when the device's own is used.
        /// </summary>
        [XmlElement]
        public string ObjectDictionaryXml { get; set; } = string.Empty;

        /// <summary>
        /// The name of the file the custom object dictionary was read from.
        /// </summary>
        [XmlElement]
        public string ObjectDictionaryFileName { get; set; } = string.Empty;

        /// <summary>
        /// The part of the device name that a compatible device shows.
        /// </summary>
        [XmlElement]
        public string CompatibleDevicesFilter
        {
            get => compatibleDevicesFilter;
            set => Set(ref compatibleDevicesFilter, value ?? string.Empty);
        }

        /// <summary>
        /// The part of the firmware build id that a compatible firmware shows.
        /// </summary>
        [XmlElement]
        public string CompatibleFirmwaresFilter
        {
            get => compatibleFirmwaresFilter;
            set => Set(ref compatibleFirmwaresFilter, value ?? string.Empty);
        }

        [XmlIgnore]
        public ISystemDevice SystemDevice
        {
            get => systemDevice;
            set
            {
                if (ReferenceEquals(systemDevice, value)) return;
                if (systemDevice != null) systemDevice.PropertyChanged -= OnSystemDevicePropertyChanged;
                systemDevice = value;
                if (systemDevice != null) systemDevice.PropertyChanged += OnSystemDevicePropertyChanged;
                UpdateConnectionState();
                RaisePropertyChanged(nameof(SystemDevice));
                RaisePropertyChanged(nameof(DeviceIsInError));
            }
        }

        [XmlIgnore]
        public ISystemSamplingContext SamplingContext
        {
            get => samplingContext;
            set => SetProperty(ref samplingContext, value);
        }

        /// <summary>
        /// Disconnected while the device is not connected, Idle when it is and nothing runs,
        /// else what a running function set through <see cref="SetSystemState"/>.
        /// </summary>
        [XmlIgnore]
        public SystemState State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        /// <summary>
        /// Whether the connected device reports an error code.
        /// </summary>
        [XmlIgnore]
        public bool DeviceIsInError => systemDevice != null && systemDevice.IsConnectedAny && systemDevice.ActualErrorCode != 0;

        /// <summary>
        /// Whether the device matches the custom object dictionary: true unless the dictionary names
        /// product codes and the connected device's code is not one of them.
        /// </summary>
        [XmlIgnore]
        public bool IsDeviceMatchOD
        {
            get
            {
                ObjectDictionary dictionary = systemDevice?.DeviceDictionary;
                if (dictionary == null || !systemDevice.IsConnectedAny) return true;
                List<string> codes = dictionary.GetSupportedProductCodes();
                return codes.Count == 0 || codes.Any(code => ParseNumber(code) == systemDevice.ProductCode);
            }
        }

        [XmlIgnore]
        public IZenneTraProject ProjectOwner => Parent as IZenneTraProject;

        [XmlIgnore]
        public ReadOnlyObservableCollection<KeyValuePair<object, string>> OtherSystemNamesAndCurrent => GetZenneTraProject()?.SystemNames;

        [XmlIgnore]
        public ReadOnlyObservableCollection<IOscilloscope> Oscilloscopes
        {
            get
            {
                if (oscilloscopesReadOnly == null)
                {
                    oscilloscopes = new ObservableCollection<IOscilloscope>(Siblings.OfType<IOscilloscope>());
                    oscilloscopesReadOnly = new ReadOnlyObservableCollection<IOscilloscope>(oscilloscopes);
                }
                return oscilloscopesReadOnly;
            }
        }

        [XmlIgnore]
        public ObservableCollection<ZenneTraMonitoringModule> MonitoringModules =>
            new ObservableCollection<ZenneTraMonitoringModule>(Siblings.OfType<ZenneTraMonitoringModule>());

        [XmlIgnore]
        public override ObservableCollection<ModuleEntry> ModuleEntries =>
            new ObservableCollection<ModuleEntry>(GetAllItems().OfType<ModuleEntry>());

        [XmlIgnore]
        public override ObservableCollection<DataEntryBase> DataEntries =>
            new ObservableCollection<DataEntryBase>(GetAllItems().OfType<DataEntryBase>());

        public ZenneTraProject GetZenneTraProject() => Parent as ZenneTraProject;

        public string GetObjectDicitionaryAsString() => ObjectDictionaryXml;

        /// <summary>
        /// Keeps the custom object dictionary with the system; empty strings go back to the device's own.
        /// </summary>
        public void SetObjectDicitionary(string objectDictionaryXml, string fileName)
        {
            ObjectDictionaryXml = objectDictionaryXml ?? string.Empty;
            ObjectDictionaryFileName = fileName ?? string.Empty;
            IsModified = true;
            RaisePropertyChanged(nameof(IsDeviceMatchOD));
        }

        /// <summary>
        /// Sets the state a function of the system (auto setup) brings it in, and lets the project
        /// take its state from all systems; the entry stays activated while the system is not idle.
        /// </summary>
        public void SetSystemState(ComplexModuleEntry moduleEntry, SystemState systemState)
        {
            State = systemState;
            GetZenneTraProject()?.SetProjectState(this, systemState == SystemState.Idle ? null : moduleEntry);
            new ViewModels.ViewModelLocator().UIControlService.SystemStateChanged();
        }

        public void AddMonitoringModule(ZenneTraMonitoringModule module)
        {
            AddNode(module);
            RaisePropertyChanged(nameof(MonitoringModules));
        }

        public void RemoveMonitoringModule(ZenneTraMonitoringModule module)
        {
            RemoveNode(module);
            RaisePropertyChanged(nameof(MonitoringModules));
        }

        public void AddModulesGroup(ZenneTraModulesGroup group) => AddNode(group);

        public void InsertModulesGroup(int index, ZenneTraModulesGroup group) => InsertTreeNode(index, group);

        public void AddModule(ZenneTraModule module) => AddNode(module);

        public void InsertModule(int index, ZenneTraModule module) => InsertTreeNode(index, module);

        public IOscilloscope CreateOscilloscope()
        {
            var oscilloscope = new OscilloscopeSettingsDataEntry { Name = string.Format(CultureInfo.CurrentCulture, "Oscilloscope {0}", Oscilloscopes.Count + 1) };
            AddNode(oscilloscope);
            return oscilloscope;
        }

        public void DeleteOscilloscope(IOscilloscope oscilloscope)
        {
            if (oscilloscope is Item item && Siblings.Contains(item))
            {
                RemoveNode(item);
            }
        }

        public bool IsOscilloscopeClipboardObjectAvailable() => IsClipboardObjectAvailable(typeof(OscilloscopeSettingsDataEntry));

        public IOscilloscope PasteOscilloscope() => PasteFromClipboard(typeof(OscilloscopeSettingsDataEntry)) as IOscilloscope;

        public IOscilloscope ImportOscilloscope(string fileName) => LoadPersistentFromFile(typeof(OscilloscopeSettingsDataEntry), fileName) as IOscilloscope;

        /// <summary>
        /// The module entries of the system that hold the data entry or link to it.
        /// </summary>
        public ICollection<ModuleEntry> GetAllParents(DataEntryBase dataEntry) =>
            ModuleEntries.Where(m => (m.DataEntry != null && m.DataEntry.ID == dataEntry.ID) || m.DataEntries.Contains(dataEntry)).ToList();

        public override void AddTreeNode(ITreeNode<Item> node)
        {
            base.AddTreeNode(node);
            if (node is IOscilloscope oscilloscope && oscilloscopes != null && !oscilloscopes.Contains(oscilloscope))
            {
                oscilloscopes.Add(oscilloscope);
            }
        }

        public override void InsertTreeNode(int index, ITreeNode<Item> node)
        {
            base.InsertTreeNode(index, node);
            if (node is IOscilloscope oscilloscope && oscilloscopes != null && !oscilloscopes.Contains(oscilloscope))
            {
                oscilloscopes.Add(oscilloscope);
            }
        }

        public override void RemoveNode(INode<Item> parent, INode<Item> node)
        {
            base.RemoveNode(parent, node);
            if (node is IOscilloscope oscilloscope)
            {
                oscilloscopes?.Remove(oscilloscope);
            }
        }

        public override void DataEntriesToODCheck(ObjectDictionary objectDictionary)
        {
            if (objectDictionary != null)
            {
                base.DataEntriesToODCheck(objectDictionary);
            }
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            var system = (ZenneTraSystem)item ?? new ZenneTraSystem();
            system = (ZenneTraSystem)base.Clone(system, newID);
            system.DeviceDecriptor = DeviceDecriptor != null ? new DeviceDescriptor(DeviceDecriptor) : new DeviceDescriptor();
            system.ObjectDictionaryXml = ObjectDictionaryXml;
            system.ObjectDictionaryFileName = ObjectDictionaryFileName;
            system.CompatibleDevicesFilter = CompatibleDevicesFilter;
            system.CompatibleFirmwaresFilter = CompatibleFirmwaresFilter;
            return system;
        }

        internal override bool Dispose(bool disposing)
        {
            if (Disposed) return false;
            if (disposing)
            {
                SystemDevice = null;
                samplingContext?.Dispose();
                samplingContext = null;
                oscilloscopesReadOnly = null;
                oscilloscopes = null;
            }
            return base.Dispose(disposing);
        }

        private void OnSystemDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISystemDevice.IsConnectedAny):
                    UpdateConnectionState();
                    RaisePropertyChanged(nameof(DeviceIsInError));
                    RaisePropertyChanged(nameof(IsDeviceMatchOD));
                    break;
                case nameof(ISystemDevice.ActualErrorCode):
                    RaisePropertyChanged(nameof(DeviceIsInError));
                    break;
                case nameof(ISystemDevice.DeviceDictionary):
                    RaisePropertyChanged(nameof(IsDeviceMatchOD));
                    break;
            }
        }

        private void UpdateConnectionState()
        {
            bool connected = systemDevice != null && systemDevice.IsConnectedAny;
            SystemState before = State;
            if (!connected)
            {
                State = SystemState.Disconnected;
            }
            else if (State == SystemState.Disconnected)
            {
                State = SystemState.Idle;
            }
            if (State != before) new ViewModels.ViewModelLocator().UIControlService.SystemStateChanged();
        }

        private static long ParseNumber(string text)
        {
            text = text?.Trim() ?? string.Empty;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long hex) ? hex : -1;
            }
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : -1;
        }
    }
}
