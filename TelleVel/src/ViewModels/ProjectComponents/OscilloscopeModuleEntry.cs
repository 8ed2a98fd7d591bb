/*
 * Holds an oscilloscope that sits under a module's properties group and has no data entries.
 * Migrate follows the parent relations from this entry to its properties group, module and system,
 * or through a modules group to the system. It then swaps the entry's own relation for one
 * directly under that system and returns a settings data entry with the same ID and name. Duration
 * and NumberOfViews start at 10000 and 1 and are not carried into those settings.
 */
using TelleVel.Models;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.ViewModels.ProjectComponents
{
    [Serializable]
    public class OscilloscopeModuleEntry : ComplexModuleEntry
    {
        [XmlElement]
        public int Duration { get; set; }
        [XmlElement]
        public int NumberOfViews { get; set; }

        public OscilloscopeModuleEntry() : base()
        {
            Type=ModuleEntryType.Oscilloscope;
            NumberOfViews = 1;
            Duration = 10000;
        }


        /// <summary>
        /// An oscilloscope module entry of an old project holds no data entries: Migrate turns it
        /// into an oscilloscope of its system.
        /// </summary>
        public override void CreateDefaultDataEntries()
        {
        }

        public override Item Migrate(List<ParentChildRelationshipEntity> relations, IReadOnlyList<INode<Item>> nodes)
        {
            Guid thisID = ID;

            try
            {
                // Each First throws when a link is missing, and the catch turns that into null.
                // This entry's own relation is removed before the later lookups, so the removal
                // stays in the list even when null is returned.
                ParentChildRelationshipEntity myPropertiesRelation = relations.First(r => r.ChildID == thisID);
                relations.Remove(myPropertiesRelation);
                Guid structureID = myPropertiesRelation.StructureID;

                Guid propertiesGroupID = myPropertiesRelation.ParentID;
                ParentChildRelationshipEntity myModuleIDGroupIDRelation = relations.First(r => r.ChildID == propertiesGroupID);

                Guid moduleID = myModuleIDGroupIDRelation.ParentID;
                ParentChildRelationshipEntity myModuleIDRelation = relations.First(r => r.ChildID == moduleID);

                Guid systemID = myModuleIDRelation.ParentID;
                INode<Item> system = nodes.First(n => n.ID == systemID);

                // A parent that is a modules group adds one more step up, and that step's parent
                // is not type-checked. Any other parent returns null.
                if (!(system is ZenneTraSystem))
                {
                    if (system is ZenneTraModulesGroup modulesGroup)
                    {
                        Guid modulesGroupID = systemID;
                        ParentChildRelationshipEntity myModulesGroupIDRelation = relations.First(r => r.ChildID == modulesGroupID);

                        systemID = myModulesGroupIDRelation.ParentID;
                    }
                    else
                    {
                        return null;
                    }
                }

                // The new relation keeps the structure ID of the one it replaces and points
                // straight from the system to this ID.
                ParentChildRelationshipEntity myOscilloscopeIDSystemIDRelation = new ParentChildRelationshipEntity();
                myOscilloscopeIDSystemIDRelation.StructureID = structureID;
                myOscilloscopeIDSystemIDRelation.ParentID = systemID;
                myOscilloscopeIDSystemIDRelation.ChildID = thisID;

                relations.Add(myOscilloscopeIDSystemIDRelation);
            }
            catch
            {
                return null;
            }
            // The settings reuse this entry's ID so that the new relation points at them. They
            // start immediately with an interval of 50 and are marked unmodified.
            OscilloscopeSettingsDataEntry settingsDataEntry = new OscilloscopeSettingsDataEntry();
            settingsDataEntry.SetID(thisID);
            settingsDataEntry.Name = Name;
            settingsDataEntry.StartOption = OscilloscopeStartOption.Immediate;
            settingsDataEntry.Interval = 50;
            settingsDataEntry.IsModified = false;
            return settingsDataEntry;
        }
    }
}
