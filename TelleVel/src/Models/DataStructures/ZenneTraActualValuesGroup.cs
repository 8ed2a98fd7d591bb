/*
 * Holds a group of actual-value module entries that is built from an existing properties group.
 * The constructor copies the source group's settings and wraps each qualifying source entry. The
 * add, insert and remove methods route entries into the inherited module-entry tree.
 * ActualValuesModuleEntries is rebuilt from that tree on each read, so these methods raise its
 * change notification themselves. Clone copies the column index on top of the base clone.
 */
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
    [Serializable]
    public class ZenneTraActualValuesGroup : ZenneTraPropertiesGroup, TelleVel.Models.DataStructures.Interfaces.IActualValuesPropertyGroup
    {
        short columnIndex;

        public ZenneTraActualValuesGroup()
        {
        }
        /// <summary>
        /// Copies the name, visibility, editability, accessibility and version from source. It then
        /// wraps only those source entries that are not ComplexModuleEntry and whose DataEntry is
        /// an IObjectDictionaryElement; other entries are left out of the new group.
        /// </summary>
        public ZenneTraActualValuesGroup(ZenneTraPropertiesGroup source, Item parent)
        {
            Name = source.Name;
            IsVisible = source.IsVisible;
            IsEditable = source.IsEditable;
            Accessibility = source.Accessibility;
            Editability = source.Editability;
            Version = source.Version;
            // The field already starts at 0, so this assignment goes through the setter but
            // changes nothing and leaves IsModified untouched.
            ColumnIndex = 0;
            Parent = parent;

            source.ModuleEntries.ToList().ForEach(me =>
            {
                if (me is not ComplexModuleEntry && me.DataEntry is TelleVel.Models.DataEntries.IObjectDictionaryElement)
                {
                    AddActualValueModuleEntry(new ZenneTraActualValueModuleEntry(me, this));
                }
            });
        }

        [XmlElement]
        public short ColumnIndex
        {
            get { return columnIndex; }
            set
            {
                // Assigning the current value does nothing, so repeated sets neither flag the
                // group as modified nor raise a notification.
                if (columnIndex != value)
                {
                    columnIndex = value;

                    IsModified = true;
                    RaisePropertyChanged("ColumnIndex");
                }
            }
        }

        /// <summary>
        /// Returns a new collection filtered from GetAllItems on every read, so adding to or
        /// removing from it does not change the group; the methods below do.
        /// </summary>
        [XmlIgnore()]
        public ObservableCollection<IActualValueModuleEntry> ActualValuesModuleEntries
            => new ObservableCollection<IActualValueModuleEntry>(GetAllItems().OfType<IActualValueModuleEntry>().ToList());

        public void AddActualValueModuleEntry(IActualValueModuleEntry actualValueModuleEntry)
        {
            // Only objects that are also ModuleEntry can be stored in the tree; any other
            // implementation, or null, throws ArgumentException.
            var me = actualValueModuleEntry as ModuleEntry
                ?? throw new ArgumentException(TelleVel.Properties.Resources.ZenneTraActualValuesGroup_AddActualValueModuleEntry_Only_Module_Entries_could_be_added_to_the_project_);

            AddModuleEntry(me);
            RaisePropertyChanged("ActualValuesModuleEntries");
        }

        public void InsertActualValueModuleEntry(int index, IActualValueModuleEntry actualValueModuleEntry)
        {
            var me = actualValueModuleEntry as ModuleEntry ?? throw new ArgumentException(TelleVel.Properties.Resources.ZenneTraActualValuesGroup_InsertActualValueModuleEntry_Only_Module_Entries_could_be_included_to_the_project_);
            InsertModuleEntry(me, index);
            RaisePropertyChanged("ActualValuesModuleEntries");
        }

        public void RemoveActualValueModuleEntry(IActualValueModuleEntry actualValueModuleEntry)
        {
            var me = actualValueModuleEntry as ModuleEntry
                ?? throw new ArgumentException(TelleVel.Properties.Resources.ZenneTraActualValuesGroup_RemoveActualValueModuleEntry_Only_Module_Entries_could_be_handled_in_the_project_);

            RemoveNode(me);
            RaisePropertyChanged("ActualValuesModuleEntries");
        }

        /// <summary>
        /// Clone the ZenneTraActualValuesGroup
        /// </summary>
        /// <returns></returns>
        public override Item Clone(Item? item = null, bool newID = false)
        {
            // A passed item must be a ZenneTraActualValuesGroup or the cast throws; null makes a
            // fresh instance to fill.
            var zenneTraActualValuesGroup = ((ZenneTraActualValuesGroup)item) ?? new ZenneTraActualValuesGroup();
            zenneTraActualValuesGroup = (ZenneTraActualValuesGroup)base.Clone(zenneTraActualValuesGroup, newID);
            // Set through the property, so the clone is flagged modified whenever its index
            // differs from the one it already had.
            zenneTraActualValuesGroup.ColumnIndex = ColumnIndex;

            return zenneTraActualValuesGroup;
        }
    }
}
