/*
 * Adds a checked flag, a color and an oscilloscope index to an int object-dictionary entry.
 * Migrate converts such an entry into an OscilloscopeChannelDataEntry whose SystemID it finds by
 * walking parent relations. Each of the three setters marks the entry modified on every
 * assignment.
 */
using TelleVel.Models.DataEntries.Helpers;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries {
    [Serializable]
    public class OscilliscopeDataEntry : ObjectDictionaryDataEntry<int> {
        private int oscilloscopeIndex;

        private bool isChecked;
        private Color color;


        public OscilliscopeDataEntry() {
            // Both defaults go through setters, so a freshly constructed entry already has
            // IsModified true.
            IsChecked = true;
            OscilloscopeIndex = 1;
        }

        [XmlElement]
        public bool IsChecked {
            get => isChecked;
            set {
                isChecked = value;
                IsModified = true;

                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// XmlColor is the type the serializer uses for this System.Drawing.Color element.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color Color {
            get => color;
            set {
                color = value;
                IsModified = true;
                RaisePropertyChanged(nameof(Color));
            }
        }

        [XmlIgnore]
        public System.Windows.Media.Color WindowsMediaColor => System.Windows.Media.Color.FromArgb(Color.A, Color.R, Color.G, Color.B);

        [XmlElement]
        public int OscilloscopeIndex {
            get => oscilloscopeIndex;
            set {
                oscilloscopeIndex = value;
                IsModified = true;
                RaisePropertyChanged(nameof(OscilloscopeIndex));
            }
        }

        /// <summary>
        /// Default newID is false here but true in the base classes; C# binds default arguments to
        /// the static type, so a call through an Item or base reference uses that type's default.
        /// </summary>
        public override Item Clone(Item item = null, bool newID = false) {
            OscilliscopeDataEntry newDataEntry = (OscilliscopeDataEntry)item ?? new OscilliscopeDataEntry();
            newDataEntry = (OscilliscopeDataEntry)base.Clone(newDataEntry, newID);
            newDataEntry.IsChecked = IsChecked;
            newDataEntry.Color = Color;
            newDataEntry.OscilloscopeIndex = OscilloscopeIndex;

            return newDataEntry;
        }

        /// OscilloscopeDataEntry no longer an entity in the database
        /// converting old OscilliscopeDataEntry to OscilloscopeChannelData for compatibility
        public override Item Migrate(List<ParentChildRelationshipEntity> relations, IReadOnlyList<INode<Item>> nodes) {
            Guid thisID = ID;
            Guid? oscilloscopeSystemId;

            try {
                // Walks two levels up: the relation whose child is this entry gives its parent,
                // and that parent's own parent becomes SystemID. First throws when either relation
                // is missing, and the catch turns that into null.
                ParentChildRelationshipEntity oscilloscopeSettingsToThis = relations.First(r => r.ChildID == thisID);
                Guid settingsID = oscilloscopeSettingsToThis.ParentID;

                ParentChildRelationshipEntity oscilloscopeSystemToSettings = relations.First(r => r.ChildID == settingsID);
                oscilloscopeSystemId = oscilloscopeSystemToSettings.ParentID;
            } catch {
                return null;
            }

            // return the OscilloscopeChannelDataEntry with comparable data
            OscilloscopeChannelDataEntry oscilloscopeChannel = new OscilloscopeChannelDataEntry(this);
            // The new channel keeps this entry's ID.
            oscilloscopeChannel.SetID(ID);

            oscilloscopeChannel.Enabled = IsChecked;
            oscilloscopeChannel.SystemID = oscilloscopeSystemId.Value;
            // The System.Drawing color is carried over by copying its ARGB channels.
            oscilloscopeChannel.Color = WindowsMediaColor;

            // migrating will mark this as modified which stops migrating next startup
            // After Migrating this data the best behavior is to pretend as if it is unmodified
            oscilloscopeChannel.IsModified = false;
            
            return oscilloscopeChannel;            
        }
    }
}
