/*
 * Models an integer object dictionary entry that offers a list of key/value rows and tracks the
 * selected row. The list setter drops fully empty rows, and the selection is looked up by key
 * among the current rows. Clone copies both the rows and the selection into new objects.
 */
using TelleVel.Models.Helpers;
using TelleVel.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{  
    [Serializable]
    public class ObjectDictionaryListDataEntry : ObjectDictionaryDataEntry<int>
    {
        private KeyValuePair selectedValueItem;
        private ObservableCollection<KeyValuePair> listItems = new ObservableCollection<KeyValuePair>();
        public ObjectDictionaryListDataEntry() : base() { }

        [XmlArray]
        public ObservableCollection<KeyValuePair> ListItems
        {
            get => listItems;
            set
            {
                listItems = value;

                // do not save empty rows
                foreach (var listItem in listItems.ToList())
                {
                    // A row is dropped only when both key and value are null or empty; a row with
                    // just one of them stays.
                    if (String.IsNullOrEmpty(listItem.Key) && String.IsNullOrEmpty(listItem.Value))
                    {
                        listItems.Remove(listItem);
                    }
                }                

                IsModified = true;
                RaisePropertyChanged("ListItems");
            }
        }

        /// <summary>
        /// The item of ListItems with the key of the selected one: a reloaded, pasted or cloned
        /// entry holds a copy of it, which the combo box would not find among its items.
        /// </summary>
        [XmlElement]
        public KeyValuePair SelectedValueItem
        {
            get => selectedValueItem == null ? null : ListItems.FirstOrDefault(x => x.Key == selectedValueItem.Key) ?? selectedValueItem;
            set
            {
                // Reassigning the current item raises no notification and leaves IsModified
                // untouched.
                if (selectedValueItem != value)
                {
                    selectedValueItem = value;
                    IsModified = true;
                    RaisePropertyChanged("SelectedValueItem");
                }
            }
        }

        public override Item Clone(Item item = null, bool newID = true)
        {
            ObjectDictionaryListDataEntry clone = (ObjectDictionaryListDataEntry)item ?? new ObjectDictionaryListDataEntry();
            clone = (ObjectDictionaryListDataEntry)base.Clone(clone, newID);

            var newList = new List<KeyValuePair>();
            // Rows are copied into new objects so the clone and this entry can be edited
            // separately.
            ListItems.ToList().ForEach(x => newList.Add(new KeyValuePair { Key = x.Key, Value = x.Value }));
            clone.ListItems = new ObservableCollection<KeyValuePair>(newList);

            if (SelectedValueItem != null)
            {
                // The selection is matched by key among this entry's rows; if no row has that key,
                // the clone gets no selection.
                KeyValuePair selectedVlaueItem = ListItems.FirstOrDefault(x => x.Key == this.SelectedValueItem.Key);
                if (selectedVlaueItem != null)
                {
                    // The clone keeps a separate copy, which its own getter then resolves by key
                    // to the matching row of the clone's list.
                    clone.SelectedValueItem = new KeyValuePair { Key = selectedVlaueItem.Key, Value = selectedVlaueItem.Value };
                }
            }

            return clone;
        }

    }
}
