/*
 * A tree item that wraps at most one DataEntryBase together with display metadata: version,
 * description, a key/value Properties list, an object-dictionary format and a help topic index.
 * The DataEntry setter moves the PropertyChanged subscription from the old entry to the new one.
 * Value, error and warning changes on the entry then flow into DataEntryOnPropertyChanged, which
 * refreshes ConvertedValue, the entry's value rendered in the format named by the ODFormat item in
 * Properties. Writing ConvertedValue parses the text back into the entry and flags an input error
 * on failure. Helper methods walk Parent links upward to the owning properties group, module,
 * modules group, system and project.
 */
#region

using GalaSoft.MvvmLight.Messaging;
using Nlc;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using lanbenia.pnds;
using lanbenia.pnds.model;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using Serilog;

#endregion

namespace TelleVel.ViewModels.ProjectComponents
{
    [Serializable]
    public class ModuleEntry : Item, IModuleEntry
    {
        private string version;
        private string description;
        /// <summary>
        /// Created once with the object. Properties is get-only, so XML deserialization adds items
        /// into this instance; Clone replaces the field directly.
        /// </summary>
        private ObservableCollection<KeyValuePair> properties = new ObservableCollection<KeyValuePair>();
        private DataEntryBase dataEntry;
        /// <summary>
        /// The ODFormat property defaults to the HEX description. OnDataEntryValueChanged and the
        /// ConvertedValue setter do not use this field; they read the format from the ODFormat item
        /// in Properties.
        /// </summary>
        private string odFormat = EnumHelper.GetDescription(ODFormatEnum.HEX);
        private string convertedValue;
        private string helpTopicIndex = string.Empty;
        private bool autoRefresh;

        public ModuleEntry()
        {
        }

        public ModuleEntry(ModuleEntry moduleEntry)
        {
            Name = moduleEntry.Name;
            // The same DataEntry instance is shared with the source object, not cloned, so both
            // objects subscribe to its changes.
            DataEntry = moduleEntry.DataEntry;
        }

        public ModuleEntry(string name)
        {
            Name = name;
            DataEntry = null;
            // Type starts as Empty, and no entry is attached.
            Type = ModuleEntryType.Empty;
        }

        /// <summary>
        /// After the chained constructor runs, AddDataEntry sets up the entry's owner and attaches
        /// it. dataEntry must not be null, because AddDataEntry dereferences it.
        /// </summary>
        public ModuleEntry(string name, DataEntryBase dataEntry) : this(name)
        {
            Name = name;
            this.AddDataEntry(dataEntry);
            Type = ModuleEntryType.Empty;
        }

        public ModuleEntry(string name, DataEntryBase dataEntry, ModuleEntryType type)
        {
            Name = name;
            Type = type;
        }

        [XmlElement]
        public string Version
        {
            get => this.version;
            set
            {
                // An unchanged value returns early, so no PropertyChanged is raised for it.
                if (value == this.version)
                    return;

                this.version = value;
                RaisePropertyChanged(() => this.Version);
            }
        }

        [XmlElement]
        public string Description
        {
            get => this.description;
            set
            {
                if (value == this.description)
                    return;

                this.description = value;
                RaisePropertyChanged(() => this.Description);
            }
        }

        [XmlArray]
        public ObservableCollection< KeyValuePair > Properties => this.properties;

        [XmlIgnore]
        public DataEntryBase DataEntry
        {
            get => this.dataEntry;
            set
            {
                // The handler is detached from the outgoing entry first, so a replaced entry no
                // longer updates this item.
                if( this.dataEntry != null )
                {
                    this.dataEntry.PropertyChanged -= this.DataEntryOnPropertyChanged;
                }

                this.dataEntry = value;

                if( this.dataEntry != null )
                {
                    this.dataEntry.PropertyChanged += this.DataEntryOnPropertyChanged;
                }

                // The notifications are raised on every assignment, even if the same entry is
                // assigned again. OnDataEntryValueChanged then rebuilds ConvertedValue for the new
                // entry, or sets it to empty when the entry is null.
                RaisePropertyChanged(() => DataEntry);
                this.OnDataEntryValueChanged();
            }
        }

        [XmlIgnore]
        public virtual List< DataEntryBase > DataEntries
        {
            get
            {
                // A new list holding zero or one entry is built on every call, so changes to the
                // returned list are not kept. Subclasses override this to expose several entries.
                var list = new List< DataEntryBase >();
                if( this.DataEntry != null )
                {
                    list.Add( this.DataEntry );
                }

                return list;
            }
        }

        [XmlElement]
        public ModuleEntryType Type { get; set; }

        [XmlElement]
        public string ODFormat
        {
            get => this.odFormat;
            set
            {
                // No equality check is made, so every assignment recomputes ConvertedValue and
                // raises notifications. The recomputed text still uses the format from Properties,
                // not this value.
                this.odFormat = value;
                this.OnDataEntryValueChanged();
                RaisePropertyChanged(() => this.ODFormat);
            }
        }

        [XmlIgnore]
        public string ConvertedValue
        {
            get => this.convertedValue;
            set
            {
                // The typed text is stored before parsing, so the view keeps showing what was
                // entered even if parsing fails.
                this.convertedValue = value;
                IObjectDictionaryElement dataEntry = this.DataEntry as IObjectDictionaryElement;
                if (dataEntry != null)
                {
                    // The format comes from the ODFormat item in Properties. If there is no such
                    // item, odFormat is null when the conversion below runs.
                    string odFormat = this.Properties.FirstOrDefault(i => i.Key == EnumHelper.GetDescription(PropertiesType.ODFormat))?.Value;
                    try
                    {
                        // On success the input error is cleared. No ConvertedValue change is
                        // raised here; if the entry raises "Value", OnDataEntryValueChanged
                        // rewrites the text from the parsed value.
                        dataEntry.SetValueFromString(value, odFormat.GetValueFromDescription< ODFormatEnum >());
                        dataEntry.ClearError(ZenneTraErrorType.InputValueError);
                    }
                    catch
                    {
                        // Any exception from parsing or from converting the format is treated as
                        // bad input. The entry is marked with InputValueError and the text is left
                        // as typed.
                        dataEntry.SetError(ZenneTraErrorType.InputValueError);
                        RaisePropertyChanged(() => this.ConvertedValue);
                    }
                }
                else
                {
                    // For entries that are not object-dictionary elements, the text is only stored
                    // and announced, never parsed.
                    RaisePropertyChanged(() => this.ConvertedValue);
                }
            }
        }

        [XmlElement]
        public string HelpTopicIndex
        {
            get => this.helpTopicIndex;
            set
            {
                this.helpTopicIndex= value;
                RaisePropertyChanged(() => this.HelpTopicIndex);
            }
        }

        [XmlElement]
        public bool AutoRefresh
        {
            get => this.autoRefresh;
            set
            {
                this.autoRefresh = value;
                RaisePropertyChanged(() => this.AutoRefresh);
            }
        }

        /// <summary>
        /// This item reports an error when it has one itself or when any of its entries does;
        /// warnings work the same way.
        /// </summary>
        public override bool HasErrors => base.HasErrors || this.DataEntries.Any(x => x.HasErrors);
        public override bool HasWarnings => base.HasWarnings || this.DataEntries.Any(x => x.HasWarnings);

        #region Methods

        public virtual void AddDataEntry(DataEntryBase entry, DeviceObjectDictionary.ObjectDictionary DeviceDictionary = null)
        {
            // The entry is set up before it is assigned, so handlers triggered by the DataEntry
            // setter see the final owner and access. The owner project is null while this item is
            // not yet placed under a project in the tree.
            entry.SetOwnerID(OwnerID);
            entry.Owner = GetZenneTraProject();
            var objectDictionaryElement = entry as IObjectDictionaryElement;
            // Access is copied from the device dictionary only when the entry is an
            // object-dictionary element, a dictionary was passed, and that dictionary has the
            // entry's index and sub-index.
            if (objectDictionaryElement != null && DeviceDictionary != null)
            {
                if (DeviceDictionary.IsObjectExist(objectDictionaryElement.Index, objectDictionaryElement.SubIndex))
                {
                    var od = DeviceDictionary.GetObject(objectDictionaryElement.Index, objectDictionaryElement.SubIndex);
                    objectDictionaryElement.Access = (od.Access);
                }
            }
            // There is only one slot, so any earlier entry is replaced and unsubscribed.
            DataEntry = entry;
        }

        public void RemoveDataEntry()
        {
            // Clearing goes through the setter, so the old entry is unsubscribed and
            // ConvertedValue becomes empty.
            DataEntry = null;
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            var moduleEntry = (ModuleEntry) item ?? new ModuleEntry();

            // base.Clone fills the target first. The scalar metadata is then copied. The data
            // entry is not copied here; WithDataEntry does that.
            moduleEntry = (ModuleEntry) base.Clone(moduleEntry, newID);

            moduleEntry.Name = Name;
            moduleEntry.Type = Type;
            // The ODFormat setter recomputes the clone's ConvertedValue at this point, using the
            // clone's Properties as they are before the copied list is assigned.
            moduleEntry.ODFormat = ODFormat;
            moduleEntry.HelpTopicIndex = HelpTopicIndex;
            moduleEntry.AutoRefresh = AutoRefresh;
            moduleEntry.Description = Description;
            moduleEntry.PositionNo = PositionNo;
            moduleEntry.Version = Version;

            var legacyPropertiesList = new List<KeyValuePair>();

            Properties.ToList().ForEach(x =>
                                        {
                                            // Each property item is rebuilt as a new object of its
                                            // own subtype so the clone does not share items. The
                                            // checks run in order, and the first matching type
                                            // wins.
                                            var cbx = x as ComboBoxPropertyKeyValuePair;
                                            if (cbx != null)
                                            {
                                                var modulePropertyCbx = new ComboBoxPropertyKeyValuePair
                                                                        {
                                                                            Key = cbx.Key,
                                                                            Value = cbx.Value,
                                                                            IsControlEnabled = cbx.IsControlEnabled,
                                                                            PropertyType = cbx.PropertyType,
                                                                            PropertyValue = cbx.PropertyValue
                                                                        };
                                                legacyPropertiesList.Add(modulePropertyCbx);
                                            }
                                            else
                                            {
                                                if (x is ColorRangeProperty colorRangeProperty)
                                                {
                                                    var oscColorRangeProperty = new ColorRangeProperty
                                                                                {
                                                                                    Key = colorRangeProperty.Key,
                                                                                    Value = colorRangeProperty.Value,
                                                                                    MaxRange = colorRangeProperty.MaxRange,
                                                                                    MinRange = colorRangeProperty.MinRange,
                                                                                    PropertyType = colorRangeProperty.PropertyType,
                                                                                    RangeColor = colorRangeProperty.RangeColor,
                                                                                    RangeDescription = colorRangeProperty.RangeDescription,
                                                                                    RangeIsBolded = colorRangeProperty.RangeIsBolded,
                                                                                    IsControlEnabled = colorRangeProperty.IsControlEnabled
                                                                                };
                                                    legacyPropertiesList.Add(oscColorRangeProperty);
                                                }
                                                else
                                                {
                                                    var chk = x as CheckBoxPropertyKeyValuePair;
                                                    if (chk != null)
                                                    {
                                                        var modulePropertyChk = new CheckBoxPropertyKeyValuePair
                                                                                {
                                                                                    Key = chk.Key,
                                                                                    Value = chk.Value,
                                                                                    PropertyType = chk.PropertyType
                                                                                };
                                                        legacyPropertiesList.Add(modulePropertyChk);
                                                    }
                                                    else
                                                    {
                                                        var btn = x as ButtonPropertyKeyValuePair;
                                                        if (btn != null)
                                                        {
                                                            var modulePropertyBtn = new ButtonPropertyKeyValuePair
                                                                                    {
                                                                                        Key = btn.Key,
                                                                                        Value = btn.Value,
                                                                                        PropertyType = btn.PropertyType
                                                                                    };
                                                            legacyPropertiesList.Add(modulePropertyBtn);
                                                        }
                                                        else
                                                        {
                                                            var dt = x as DateTimePropertyKeyValuePair;
                                                            if (dt != null)
                                                            {
                                                                var modulePropertyDateTime = new DateTimePropertyKeyValuePair
                                                                                             {
                                                                                                 Key = dt.Key,
                                                                                                 Value = dt.Value,
                                                                                                 PropertyType = dt.PropertyType
                                                                                             };
                                                                legacyPropertiesList.Add(modulePropertyDateTime);
                                                            }
                                                            else
                                                            {
                                                                // Null items are dropped. Any other subtype is
                                                                // copied as a plain KeyValuePair with only Key and
                                                                // Value.
                                                                if (x != null)
                                                                {
                                                                    var modulePropertyKeyValue = new KeyValuePair
                                                        {
                                                            Key    = x.Key,
                                                            Value  = x.Value
                                                        };
                                                                    legacyPropertiesList.Add(modulePropertyKeyValue);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        });

            // The backing field is replaced directly, so no PropertyChanged is raised for
            // Properties and ConvertedValue is not recomputed from the new list.
            moduleEntry.properties = new ObservableCollection<KeyValuePair>(legacyPropertiesList);

            return moduleEntry;
        }

        public Item WithDataEntry(DataEntryBase dataEntry, bool newID = false)
        {
            // Stores a clone of the given entry, with a new ID when newID is true, and returns
            // this for chaining. Unlike AddDataEntry, it does not set the entry's owner ID or
            // owner. dataEntry must not be null.
            DataEntry = (DataEntryBase) dataEntry.Clone(null, newID);

            return this;
        }

        public override void SetOwnerID(Guid ownerID)
        {
            base.SetOwnerID(ownerID);

            // The new owner ID is passed on to the entry, and the entry's owning project is looked
            // up again from the tree.
            if (DataEntry != null)
            {
                DataEntry.OwnerID = ownerID;
                DataEntry.Owner = GetZenneTraProject();
            }
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Determines if its system device is connected.
        /// </summary>
        /// <returns><c>true</c> if [is system device connected any]; otherwise, <c>false</c>.</returns>
        public bool IsSystemDeviceConnectedAny()
        {
            // Returns false when the system or its device cannot be found, as well as when the
            // device is not connected.
            var zennetraSystem = GetZenneTraSystem();
            if (zennetraSystem != null)
            {
                var systemDevice = zennetraSystem.SystemDevice;
                if (systemDevice != null)
                {
                    return systemDevice.IsConnectedAny;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the state of the system device connection.
        /// </summary>
        /// <returns>DeviceConnectionStateInfo.</returns>
        public DeviceConnectionStateInfo GetSystemDeviceConnectionState()
        {
            var zennetraSystem = GetZenneTraSystem();
            if (zennetraSystem != null)
            {
                var systemDevice = zennetraSystem.SystemDevice;
                if (systemDevice != null)
                {
                    return systemDevice.ConnectionState;
                }
            }

            // DeviceConnectedToNone is the fallback when no system or system device can be
            // reached.
            return DeviceConnectionStateInfo.DeviceConnectedToNone;
        }

        public SystemConnectionState GetSystemDeviceSystemConnectionState()
        {
            var zennetraSystem = GetZenneTraSystem();
            if (zennetraSystem != null)
            {
                var systemDevice = zennetraSystem.SystemDevice;
                if (systemDevice != null)
                {
                    return systemDevice.SystemConnectionState;
                }
            }

            // Disconnected is the fallback when no system or system device can be reached.
            return SystemConnectionState.Disconnected;
        }

        public ZenneTraPropertiesGroup GetZenneTraPropertiesGroup()
        {
            // Only the direct parent is checked. Any other parent type gives null.
            if ((Parent is ZenneTraPropertiesGroup zennetraPropertiesGroup))
            {
                return zennetraPropertiesGroup;
            }

            return null;
        }

        public ZenneTraModule GetZenneTraModule()
        {
            var parent = GetZenneTraPropertiesGroup();
            // The module must be the parent of the properties group. A break anywhere in that
            // chain gives null.
            var module = parent?.Parent as ZenneTraModule;
            if (module != null)
            {
                return module;
            }

            return null;
        }

        public ZenneTraModulesGroup GetZenneTraModulesGroup()
        {
            var parent = GetZenneTraModule();
            var zennetraModulesGroup = parent?.Parent as ZenneTraModulesGroup;
            if (zennetraModulesGroup != null)
            {
                return zennetraModulesGroup;
            }

            return null;
        }

        public ZenneTraSystem GetZenneTraSystem()
        {
            var parent = GetZenneTraModule();
            // Two layouts are accepted: module → system, or module → modules group → system. Any
            // other layout gives null.
            if (parent?.Parent is ZenneTraSystem zennetraSystem)
            {
                return zennetraSystem;
            }

            if (parent?.Parent is ZenneTraModulesGroup zennetraModulesGroup)
            {
                if (zennetraModulesGroup.Parent is ZenneTraSystem parentSystem)
                {
                    return parentSystem;
                }
            }

            return null;
        }

        public ZenneTraProject GetZenneTraProject()
        {
            var system = GetZenneTraSystem();
            // The project must be the direct parent of the system. This is what AddDataEntry and
            // SetOwnerID use to set the entry's Owner.
            var project = system?.Parent as ZenneTraProject;
            if (project != null)
            {
                return project;
            }

            return null;
        }

        #endregion


        #region ITreeItem methods

        public virtual List<ParentChildRelationshipEntity> GetRelationships()
        {
            // Returns one relationship when an entry is attached: the structure is OwnerID, the
            // parent is this item's ID and the child is the entry's ID. Without an entry, the list
            // is empty.
            var relationships = new List<ParentChildRelationshipEntity>();
            if (DataEntry != null)
                relationships.Add(new ParentChildRelationshipEntity
                                  {
                                          StructureID = OwnerID,
                                          ParentID    = ID,
                                          ChildID     = DataEntry.ID
                                  });
            return relationships;
        }

        public override void MoveItem(int sourceIndex, int destIndex)
        {
            // Nothing happens when the indices are equal, when either index is negative, or when
            // sourceIndex is not below Siblings.Count. destIndex is clamped to Siblings.Count.
            if (sourceIndex != destIndex)
                if (destIndex >= 0 && sourceIndex >= 0 && sourceIndex < Siblings.Count)
                {
                    var dataEntry = DataEntries[sourceIndex];
                    DataEntries.RemoveAt(sourceIndex);
                    if (destIndex > Siblings.Count)
                        destIndex = Siblings.Count;
                    DataEntries.Insert(destIndex, dataEntry);
                }
        }

        #endregion

        public string CreateHelpIndex()
        {
            // The result is the resource prefix, then the ODEntryIndex value without its first two
            // characters, then "_", then the ODEntrySubIndex value trimmed the same way. For
            // example, "0x1018" and "0x01" give the prefix followed by "1018_01".
            var str = new StringBuilder(Resources.ModuleEntry_CreateHelpIndex_od_);
            var index = this.Properties.ToList().FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.ODEntryIndex));
            var subIndex = this.Properties.FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex));
            // A missing property appends nothing. A value shorter than two characters makes Remove
            // throw.
            str.Append(index?.Value.Remove(0, 2));
            str.Append("_");
            str.Append(subIndex?.Value.Remove(0, 2));
            return str.ToString();
        }

        #region Dispose

        internal override bool Dispose(bool disposing)
        {
            // Cleanup runs only while not yet disposed; a repeat call returns false.
            if (!this.Disposed)
            {
                if (disposing)
                {
                    // Entries derived from PropertyChangedPublisher are disposed through
                    // Dispose(bool). All other entries use their plain Dispose().
                    List<DataEntryBase> entries = this.DataEntries.Where(e => e != null).ToList();

                    entries.ForEach((entry) =>
                                    {
                                        if (entry is PropertyChangedPublisher ppc)
                                        {
                                            ppc.Dispose(disposing);
                                        }
                                        else
                                        {
                                            entry?.Dispose();
                                        }
                                    });
                }
                return base.Dispose(disposing);
            }

            return false;
        }
        #endregion

        protected override void CollectErrors(HashSet<ZenneTraErrorType> errorSet)
        {
            // Adds the tree errors of every entry that reports errors to this item's own. The
            // HashSet merges duplicate error types.
            base.CollectErrors(errorSet);

            this.DataEntries.ForEach(x =>
                                     {
                                         if (x.HasErrors)
                                         {
                                             x.CollectTreeErrors().ToList().ForEach((y) =>
                                             {
                                                 errorSet.Add(y);
                                             });
                                         }
                                     });
        }
        protected override void CollectWarnings(HashSet<ZenneTraWarningType> warningSet)
        {
            // Adds the tree warnings of every entry that reports warnings to this item's own. The
            // HashSet merges duplicate warning types.
            base.CollectWarnings(warningSet);

            this.DataEntries.ForEach(x =>
            {
                if (x.HasWarnings)
                {
                    x.CollectTreeWarnings().ToList().ForEach((y) =>
                    {
                        warningSet.Add(y);
                    });
                }
            });
        }

        protected virtual void DataEntryOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the entry's "Value" refreshes ConvertedValue. Changes to HasErrors or
            // HasWarnings are passed up through the child-changed notifications so this item's
            // aggregated state updates.
            if (e.PropertyName == "Value")
            {
                this.OnDataEntryValueChanged();
            }

            if (e.PropertyName == nameof(DataEntryBase.HasErrors))
            {
                this.OnChildHasErrorsChanged();
            }

            if (e.PropertyName == nameof(DataEntryBase.HasWarnings))
            {
                this.OnChildHasWarningsChanged();
            }
        }

        /// <summary>
        /// The backing field is written directly rather than through the setter, so the entry is
        /// not parsed again from its own text.
        /// </summary>
        private void OnDataEntryValueChanged()
        {
            IObjectDictionaryElement dataEntry = this.DataEntry as IObjectDictionaryElement;
            if (dataEntry != null)
            {
                KeyValuePair formatProperty = this.Properties.FirstOrDefault(i => i.Key == EnumHelper.GetDescription(PropertiesType.ODFormat));
                // Falls back to HEX when Properties has no ODFormat item. Null entries and entries
                // that are not object-dictionary elements give an empty string.
                ODFormatEnum format = formatProperty != null ? formatProperty.Value.GetValueFromDescription< ODFormatEnum >() : ODFormatEnum.HEX;
                this.convertedValue = dataEntry.GetValueAsString(format);
            }
            else
            {
                this.convertedValue = string.Empty;
            }
            // The notification is raised on every call, including when the text did not change.
            RaisePropertyChanged(() => this.ConvertedValue);
        }
    }
}
