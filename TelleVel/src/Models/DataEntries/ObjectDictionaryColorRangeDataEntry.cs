/*
 * Models an integer object dictionary entry with a list of color range rows plus a default text
 * and color. Replacing the list marks the entry modified. Clone makes a deep copy of the rows, so
 * edits to a clone's rows do not reach the original.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Helpers;
using TelleVel.Models.Interfaces;
using TelleVel.Properties;
using TelleVel.Tree.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryColorRangeDataEntry : ObjectDictionaryDataEntry<Int32>
    {
        private String defaultText;
        private Color defaultColor;
        public ObjectDictionaryColorRangeDataEntry() : base() { }

        [XmlArray]
        public ObservableCollection<ColorRangeProperty> ListItems
        {
            get => listItems;
            set
            {
                // Only assigning a whole new collection marks the entry modified; adding or
                // removing rows inside the collection does not pass through here.
                listItems = value;
                IsModified = true;
                RaisePropertyChanged("ListItems");
            }
        }

        private ObservableCollection<ColorRangeProperty> listItems = new ObservableCollection<ColorRangeProperty>();

        [XmlElement]
        public String DefaultText
        {
            get => defaultText;
            set
            {
                defaultText = value;
                RaisePropertyChanged("DefaultText");
            }
        }

        /// <summary>
        /// Color is serialized through the XmlColor type named in this attribute.
        /// </summary>
        [XmlElement(Type = typeof(Models.DataEntries.Helpers.XmlColor))]
        public Color DefaultColor
        {
            get => defaultColor;
            set
            {
                defaultColor = value;
                RaisePropertyChanged("DefaultColor");
            }
        }

        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryColorRangeDataEntry clone = (ObjectDictionaryColorRangeDataEntry)item ?? new ObjectDictionaryColorRangeDataEntry();
            clone = (ObjectDictionaryColorRangeDataEntry)base.Clone(clone, newID);
            var newList = new List<ColorRangeProperty>();
            // Each row is cloned through its own Clone, so the new collection shares no row
            // objects with this one.
            ListItems.ToList().ForEach(x => newList.Add((ColorRangeProperty)x.Clone()));
            clone.ListItems = new ObservableCollection<ColorRangeProperty>(newList);
            clone.DefaultText = DefaultText;
            clone.DefaultColor = DefaultColor;
            return clone;
        }
    }
}
