/*
 * Presents the current device's object dictionary as groups, one per object entry, each holding
 * one element per sub-entry, and reports which elements the user has ticked. The Loading command
 * builds the groups, subscribes to PropertyChanged on every group and element, and applies the
 * text filter and the delegate filters. After that, TextFilter, ExpandAll and DefineEntryFilters
 * only change the IsVisible or IsExpanded flags of existing items. Any item property change
 * rebuilds SelectedItems and broadcasts a selected or none message. A
 * "GetSelectedObjectDictionEntry" request is answered with the data entries of the selected
 * elements.
 */
namespace TelleVel.ViewModels.Dialogs
{
    using DeviceObjectDictionary;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using TelleVel.Data;
    using TelleVel.Models.DataEntries;
    using TelleVel.Properties;
    using lanbenia.pnds.model.enums;
    using TelleVel.Enums;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class ObjectDictionaryTreeViewModel : ViewModelBase
    {
        private OdElementFilterDelegate _odElementFilter;
        private OdGroupFilterDelegate _odGroupFilter;

        public ObjectDictionaryTreeViewModel(IProjectService projectService)
        {
            this.ProjectService = projectService;
            // Every NotificationMessageAction carrying a DataEntryBase collection reaches
            // NotifyDataEntryChange, which ignores all notifications except one.
            this.MessengerInstance.Register(this, new Action<NotificationMessageAction<ObservableCollection<DataEntryBase>>>(this.NotifyDataEntryChange));
        }

        public ICommand ItemDoubleClickedCommand
        {
            get
            {
                return new RelayCommand(this.OnItemDoubleClickedCommand);
            }
        }

        public ICommand LoadingCommand
        {
            get
            {
                return new RelayCommand<RoutedEventArgs>(this.OnLoadingCommand);
            }
        }

        public ObservableCollection<OdItem> OdGroups
        {
            get
            {
                return this._items;
            }

            set
            {
                this._items = value;
                this.RaisePropertyChanged(nameof(this.OdGroups));
            }
        }

        private ObservableCollection<OdItem> _items;

        public string TextFilter
        {
            get
            {
                return this._textFilter;
            }

            set
            {
                this._textFilter = value;
                this.RaisePropertyChanged(nameof(this.TextFilter));
                // Filtering runs on every change and walks OdGroups, so it expects the Loading
                // command to have built the groups already.
                this.ApplyFilters();
            }
        }

        private string _textFilter = string.Empty;

        public bool ExpandAll
        {
            get
            {
                return this._expandAll;
            }

            set
            {
                // Only a real change is pushed to the groups, and only group IsExpanded is
                // touched; elements keep their own flag.
                if (this._expandAll != value)
                {
                    this._expandAll = value;
                    if (this.OdGroups != null)
                    {
                        this.OdGroups.ToList().ForEach(g => g.IsExpanded = this._expandAll);
                    }

                    this.RaisePropertyChanged(nameof(this.ExpandAll));
                }
            }
        }

        private bool _expandAll = false;

        private IProjectService ProjectService { get; }

        public ObservableCollection<OdItem> SelectedItems
        {
            get
            {
                return this._selectedItems;
            }

            set
            {
                this._selectedItems = value;
                this.RaisePropertyChanged(nameof(this.SelectedItems));
            }
        }

        private ObservableCollection<OdItem> _selectedItems;

        public List<OdElement> SelectedElements
        {
            get
            {
                // Each item is cast to OdGroup, which holds because LoadOdData adds only OdGroup
                // instances. Every read builds a new list.
                return this.OdGroups.SelectMany(g => (g as OdGroup).Elements).Where(e => e.IsSelected).ToList();
            }
        }

        private void NotifyDataEntryChange(NotificationMessageAction<ObservableCollection<DataEntryBase>> notificationMessageAction)
        {
            // Answers the request by passing the data entries to the sender's callback. The exact
            // type check skips groups, so only OdElement entries are returned, and an empty
            // collection is returned when nothing is ticked.
            if (notificationMessageAction.Notification == "GetSelectedObjectDictionEntry")
            {
                var dataEntries = new ObservableCollection<DataEntryBase>();

                foreach (var data in this.SelectedItems)
                {
                    if (data.GetType() == typeof(OdElement))
                    {
                        dataEntries.Add((data as OdElement).DataEntry);
                    }
                }

                notificationMessageAction.Execute(dataEntries);
            }
        }

        private void ApplyFilters()
        {
            // With no text and no group delegate, every group is shown. Otherwise a group must
            // contain the text, compared case-insensitively, in its Name or IndexString, and it
            // must also pass the delegate. An empty text is contained in every string, so in that
            // case only the delegate decides.
            if (string.IsNullOrEmpty(this.TextFilter) && this._odGroupFilter == null)
            {
                this.OdGroups.ToList().ForEach(g => g.IsVisible = true);
            }
            else
            {
                this.OdGroups.ToList().ForEach(
                    g => g.IsVisible =
                        ((g as OdGroup).Name.ToLower().Contains(this.TextFilter.ToLower()) || (g as OdGroup).IndexString.ToLower().Contains(this.TextFilter.ToLower()))
                        && (this._odGroupFilter == null || this._odGroupFilter(g as OdGroup)));
            }

            // Elements use the same rule against their own delegate. For example, the text "volt"
            // keeps an element named "Bus Voltage" when the element delegate is null or returns
            // true.
            if (string.IsNullOrEmpty(this.TextFilter) && this._odElementFilter == null)
            {
                this.OdGroups.SelectMany(g => (g as OdGroup).Elements).ToList().ForEach(g => g.IsVisible = true);
            }
            else
            {
                this.OdGroups.SelectMany(g => (g as OdGroup).Elements).ToList().ForEach(
                    g => g.IsVisible = (g.Name.ToLower().Contains(this.TextFilter.ToLower()) || g.IndexString.ToLower().Contains(this.TextFilter.ToLower()))
                                        && (this._odElementFilter == null || this._odElementFilter(g)));
            }

            // A group that passed its own test is hidden again when none of its elements are
            // visible. This pass never re-shows a group or an element.
            foreach (var group in this.OdGroups.Where(odg => odg.IsVisible))
            {
                if (!(group as OdGroup).Elements.Any(e => e.IsVisible))
                {
                    group.IsVisible = false;
                }
            }
        }

        public void DefineEntryFilters(Func<OdElement, bool> elementFilterFunction, Func<OdGroup, bool> groupFilterFunction)
        {
            // A null function clears its filter; the groups are filtered again once they are loaded.
            this._odElementFilter = elementFilterFunction == null ? null : new OdElementFilterDelegate(elementFilterFunction);
            this._odGroupFilter = groupFilterFunction == null ? null : new OdGroupFilterDelegate(groupFilterFunction);
            if (this.OdGroups != null)
            {
                this.ApplyFilters();
            }
        }

        private void LoadOdData()
        {
            this.OdGroups = new ObservableCollection<OdItem>();
            this.ProjectService.CurrentSystem.SystemDevice.DeviceDictionary.Objects.ToList().ForEach(o =>
            {
                // Keeps non-private objects whose Index is above 0x99 and below 0x4999, or at
                // least 0x6000. For example, 0x1000 is kept while 0x0099 and 0x5000 are dropped.
                if (!o.IsPrivate && (o.Index is > 0x99 and < 0x4999 || o.Index is >= 0x6000))
                {
                    this.AddOdRow(o);
                }
            });

            // Any property change on any item, including the IsVisible and IsExpanded values set
            // by filtering, runs CurrentOdGroup_PropertyChanged and sends a selection message.
            this.OdGroups.ToList().ForEach(g => ((ObservableObject)g).PropertyChanged += this.CurrentOdGroup_PropertyChanged);
            this.OdGroups.SelectMany(g => (g as OdGroup).Elements).ToList().ForEach(g => ((ObservableObject)g).PropertyChanged += this.CurrentOdGroup_PropertyChanged);

            // This assignment is short-lived: OnLoadingCommand replaces SelectedItems with an
            // empty collection once filtering is done.
            this.SelectedItems = this.OdGroups;
        }

        private void AddOdRow(ObjectEntry entry)
        {
            foreach (var objectSubEntry in entry.SubEntries)
            {
                OdGroup group = null;
                // Groups are looked up by name, so two object entries with the same name share the
                // first group created. An entry with no sub-entries never gets a group.
                if (this.OdGroups.Count(g => (g as OdGroup).Name == entry.Name) == 1)
                {
                    group = this.OdGroups.Single(g => (g as OdGroup).Name == entry.Name) as OdGroup;
                }
                else
                {
                    group = new OdGroup(entry);
                    this.OdGroups.Add(group);
                }

                group.Elements.Add(new OdElement(entry, objectSubEntry));
            }
        }

        private void CurrentOdGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The elements ticked in the view are what NotifyDataEntryChange hands out.
            this.SelectedItems = new ObservableCollection<OdItem>(this.SelectedElements);
            // SelectedElements is rebuilt again here and is never null. A message goes out even
            // when the change was not a tick.
            if (this.SelectedElements != null && this.SelectedElements.Count > 0)
            {
                this.MessengerInstance.Send(new NotificationMessage("OdElementsSelected"));
            }
            else
            {
                this.MessengerInstance.Send(new NotificationMessage("OdNoElementsSelected"));
            }
        }

        private void OnLoadingCommand(RoutedEventArgs routedEventArgs)
        {
            this.LoadOdData();
            // Filters are applied after loading, so a text or delegates set before the view loaded
            // take effect on the new groups. SelectedItems is then reset, because the filtering
            // pass above has already refilled it through the change handler.
            this.ApplyFilters();

            this.SelectedItems = new ObservableCollection<OdItem>();
        }

        private void OnItemDoubleClickedCommand()
        {
            // Only a message is broadcast; the clicked item is not passed along.
            this.MessengerInstance.Send(new NotificationMessage("ODDataGridDoubleClickCommand"));
        }
    }

    /// <summary>
    /// One sub-entry of an object entry. It copies the identifying fields and builds its own
    /// grouped data entry, so each OdElement owns a separate DataEntry.
    /// </summary>
    public class OdElement : OdItem, ICloneable
    {
        public OdElement(ObjectEntry group, ObjectSubEntryBase subentry)
        {
            this.Entry = group;
            this.SubEntry = subentry;

            this.Name = subentry.Name;
            this.Index = group.Index;
            this.SubIndex = subentry.SubIndex;
            this.Access = subentry.Access;
            this.PdoMapping = subentry.PdoMapping;
            this.IsSelected = false;
            this.IsExpanded = false;

            this.CreateDataEntry();
        }

        private void CreateDataEntry()
        {
            // The factory result is cast to IObjectDictionaryElement and to IGroupedODCollection,
            // so it must implement both. Access, name, type and index values are copied from the
            // entry and sub-entry, and the Expert role is set for both viewing and editing. The
            // group label gets the entry name and the same padded index text as IndexString.
            this.DataEntry = (DataEntryBase)DataEntryFactory.GroupedODCollectionFactory(this.SubEntry.DataType);
            (this.DataEntry as IObjectDictionaryElement).ParentDataEntryName = this.Entry.Name;
            this.DataEntry.Access = this.SubEntry.Access;
            this.DataEntry.Name = this.SubEntry.Name;
            this.DataEntry.IsVisible = true;
            this.DataEntry.IsEditable = true;
            this.DataEntry.Accessibility = UserRoles.Expert;
            this.DataEntry.Editability = UserRoles.Expert;
            this.DataEntry.ValueType = this.SubEntry.DataType;
            (this.DataEntry as IObjectDictionaryElement).Index = this.Entry.Index;
            this.DataEntry.DataEntryType = default(DataEntryType);
            (this.DataEntry as IObjectDictionaryElement).SubIndex = this.SubEntry.SubIndex;

            (this.DataEntry as ObjectDictionaryListViewModel.IGroupedODCollection).MyCustomGroupName = new ObjectDictionaryListViewModel.MyCustomGroupName() { Name = this.Entry.Name, Index = string.Format(Resources.prepadded_hex_string__0x_0_, this.Entry.Index.ToString(Resources.String_Format_X).PadLeft(4, '0')), Expanded = false };
        }

        public IObjectDictionaryElement Element { get; }

        public ObjectEntry Entry { get; }

        public ObjectSubEntryBase SubEntry { get; }

        public DataEntryBase DataEntry { get; internal set; }

        public string Name { get; set; }

        public ushort Index { get; set; }

        public string IndexString
        {
            get
            {
                // The index text is left-padded with zeros to at least four characters before it
                // is placed into the resource format.
                return string.Format(Resources.prepadded_hex_string__0x_0_, this.Index.ToString(Resources.String_Format_X).PadLeft(4, '0'));
            }
        }

        public byte SubIndex { get; set; }

        public ObjectAccess Access { get; set; }

        public ObjectPdoMapping PdoMapping { get; set; }

        public object Clone()
        {
            // A clone starts from the same entry and sub-entry, so it gets a fresh DataEntry and
            // keeps only IsSelected. IsVisible and IsExpanded go back to their defaults.
            return new OdElement(this.Entry, this.SubEntry) { IsSelected = this.IsSelected };
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj.GetType() == typeof(OdElement))
            {
                // Two elements are equal when they share the exact type, Name, Index and SubIndex.
                return ((OdElement)obj).Name.Equals(this.Name) && ((OdElement)obj).Index.Equals(this.Index) && ((OdElement)obj).SubIndex.Equals(this.SubIndex);
            }

            return false;
        }
    }

    public class OdGroup : OdItem, ICloneable
    {
        public OdGroup(ObjectEntry group)
        {
            this.Entry = group;

            this.Name = group.Name;
            this.Index = group.Index;
            this.Elements = new ObservableCollection<OdElement>();
            this.IsPrivate = group.IsPrivate;
        }

        public ObjectEntry Entry { get; }

        public string Name { get; set; }

        public ushort Index { get; set; }

        public string IndexString
        {
            get
            {
                return string.Format(Resources.prepadded_hex_string__0x_0_, this.Index.ToString(Resources.String_Format_X).PadLeft(4, '0'));
            }
        }

        public bool IsPrivate { get; set; }

        public ObservableCollection<OdElement> Elements { get; set; }

        /// <summary>
        /// This hides OdItem.IsSelected without overriding it. Through an OdGroup reference it
        /// always reads false and ignores sets; through an OdItem reference, the base property is
        /// used.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        public object Clone()
        {
            // Elements are copied one by one with OdElement.Clone. The group's own flags are not
            // copied.
            var odg = new OdGroup(this.Entry) { Elements = new ObservableCollection<OdElement>() };
            foreach (var element in this.Elements)
            {
                odg.Elements.Add(element.Clone() as OdElement);
            }

            return odg;
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj.GetType() == typeof(OdGroup))
            {
                return ((OdGroup)obj).Name.Equals(this.Name) && ((OdGroup)obj).Index.Equals(this.Index);
            }

            return false;
        }
    }

    /// <summary>
    /// Base item holding the three flags the view binds to, each raising change notification.
    /// IsVisible starts true, so items show until a filter hides them.
    /// </summary>
    public class OdItem : ViewModelBase, ICloneable
    {
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged(nameof(this.IsSelected));
            }
        }

        private bool _isSelected;

        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }

            set
            {
                this._isExpanded = value;
                this.RaisePropertyChanged(nameof(this.IsExpanded));
            }
        }

        private bool _isExpanded;

        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }

            set
            {
                this._isVisible = value;
                this.RaisePropertyChanged(nameof(this.IsVisible));
            }
        }

        private bool _isVisible = true;

        public object Clone()
        {
            // Copies only the three flags; derived data is not carried over.
            return new OdItem() { IsExpanded = this.IsExpanded, IsSelected = this.IsSelected, IsVisible = this.IsVisible };
        }
    }
}
