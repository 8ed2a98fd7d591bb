/*
 * Describes a jog-mode step through three data entries addressed by position: slot 0 a fast
 * velocity, slot 1 a slow velocity, both unsigned, and slot 2 a signed target position.
 * CreateDefaultDataEntries fills the slots in that order with 100 rpm, 50 rpm and 24 degrees, so
 * the order of its adds is what gives the properties their meaning.
 */
using TelleVel.Models.DataEntries;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models;
using System;
using System.Xml.Serialization;

namespace TelleVel.ViewModels.ProjectComponents
{
    [System.Serializable]
    public class JogModeModuleEntry : ComplexModuleEntry
    {
        public JogModeModuleEntry()
        {
            Type = TelleVel.Enums.ModuleEntryType.JogMode;
        }
        /// <summary>
        /// Reading casts slot 0 with no bounds check, so it needs the entries to exist already;
        /// writing is dropped when the list has no slot 0. The other two properties follow the same
        /// pattern for slots 1 and 2.
        /// </summary>
        public DataEntry<uint> TargetVelocity
        {
            get
            {
                DataEntry<uint> td = (DataEntry<uint>)DataEntries[0];
                return td;
            }
            set
            {
                if (DataEntries.Count > 0)
                    DataEntries[0] = value;
            }
        }
        public DataEntry<uint> TargetVelocitySlow
        {
            get
            {
                DataEntry<uint> td = (DataEntry<uint>)DataEntries[1];
                return td;
            }
            set
            {
                if (DataEntries.Count > 1)
                    DataEntries[1] = value;
            }
        }
        public DataEntry<int> TargetPosition
        {
            get
            {
                DataEntry<int> td = (DataEntry<int>)DataEntries[2];
                return td;
            }
            set
            {
                if (DataEntries.Count > 2)
                    DataEntries[2] = value;
            }
        }

        public override void CreateDefaultDataEntries()
        {
            AddDataEntry(new DataEntry<uint> { Name =  TelleVel.Properties.Resources.JogModeModuleEntry_CreateDefaultDataEntries_Velocity_Default_Data_Entry, Value = 100, Unit = Unit.RevolutionsPerMinute });
            AddDataEntry(new DataEntry<uint> { Name = TelleVel.Properties.Resources.JogModeModuleEntry_CreateDefaultDataEntries_Velocity_Default_Data_Entry, Value = 50, Unit = Unit.RevolutionsPerMinute });
            AddDataEntry(new DataEntry<int> { Name =  TelleVel.Properties.Resources.JogModeModuleEntry_CreateDefaultDataEntries_Position_Default_Data_Entry, Value = 24, Unit = Unit.Degree });
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            // Fills the given instance when one is passed, otherwise a new one, and lets
            // base.Clone do the shared copying. Slots 0 and 2 of the clone are then set to clones
            // of this entry's velocity and position made with the same newID flag, each only if
            // the clone already has that slot.
            JogModeModuleEntry clone = (JogModeModuleEntry)item ?? new JogModeModuleEntry();
            clone = (JogModeModuleEntry)base.Clone(clone, newID);
            clone.TargetVelocity = (DataEntry<uint>)TargetVelocity.Clone(null, newID);
            clone.TargetPosition = (DataEntry<int>)TargetPosition.Clone(null, newID);

            return clone;
        }
    }
}
