/*
 * Shows a monitored object-dictionary value as the matching text from a list of key/value items.
 * When the module holds a single dictionary element, the constructor parses that element's item
 * list and swaps in an ObjectDictionaryListDataEntry that copies the element's fields. Each
 * LastReadValue change then looks up the read number among the list keys and publishes the
 * matching text, or "Unknown". The property panel gets an edit button, and its click opens this
 * view model in a dialog whose FinishCommand closes it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using TelleVel.Controls.Dialogs;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.Utils.ChmParser;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using DataEntryBase = TelleVel.Models.DataEntries.DataEntryBase;

namespace TelleVel.ViewModels.ActualValues
{
    public class MonitorTextValuesControlViewModel : ActualBaseControlsViewModel, IDialogRequestClose
    {
        /// <summary>
        /// Fallback text shown before any read and whenever a read value has no matching list key.
        /// </summary>
        private const string UNKNOWN = "Unknown";

        private readonly IDialogService dialogService;

        /// <summary>
        /// Starts as UNKNOWN so the display is never empty before the first LastReadValue change
        /// arrives.
        /// </summary>
        private string textValueFromList = UNKNOWN;
        private readonly ViewModelLocator modelLocator = new ViewModelLocator();

        private readonly IChmListParser chmListParser = new ChmListParser();


        public MonitorTextValuesControlViewModel(ModuleEntry moduleEntry) : base(moduleEntry)
        {            
            // An entry that is already a list entry is kept as it is; only a plain dictionary
            // element is converted below.
            if (moduleEntry.DataEntry is ObjectDictionaryListDataEntry)
            {
            }
            else if (moduleEntry.DataEntry is IObjectDictionaryElement odElement)
            {
                // Parses the item list for this element's index and sub-index so
                // chmListParser.Values can fill ListItems below.
                LoadChmData(odElement.Index, odElement.SubIndex, 0);

                // Detaches the handler from the element that is about to be replaced, so its later
                // changes no longer reach this view model.
                DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;

                // If the parser yields null Values, an empty collection is used, so ListItems is
                // never null for the lookup in OnDataEntryPropertyChanged.
                ObjectDictionaryListDataEntry entry = new ObjectDictionaryListDataEntry
                {
                    ListItems = new ObservableCollection<KeyValuePair>(chmListParser.Values ?? new ReadOnlyCollection<KeyValuePair>(new List<KeyValuePair>())),

                    Index = odElement.Index,
                    IsSafeValue = odElement.IsSafeValue,
                    LastReadValue = odElement.GetLastReadValueAsInt(),
                    ParentDataEntryName = odElement.ParentDataEntryName,
                    SubIndex = odElement.SubIndex,
                    TemplateValue = odElement.GetTemplateValueAsInt(),
                    Value = odElement.GetValueAsInt(),
                    ValueAsString = odElement.GetValueAsString(),
                    Access = odElement.Access,
                    DataEntryType = ((DataEntryBase) odElement).DataEntryType,
                    Name = odElement.Name,
                    Unit = ((DataEntryBase) odElement).Unit,
                    ValueType = odElement.ValueType,
                    Accessibility = ((DataEntryBase) odElement).Accessibility,
                    Editability = ((DataEntryBase) odElement).Editability,
                    IsEditable = ((DataEntryBase) odElement).IsEditable,
                    IsVisible = ((DataEntryBase) odElement).IsVisible,
                    OwnerID = ((DataEntryBase) odElement).OwnerID,
                    Owner = ((DataEntryBase) odElement).Owner,
                    Parent = ((DataEntryBase) odElement).Parent
                };
                // The ID is carried over through SetID after the initializer, so the new entry
                // keeps the element's identity.
                entry.SetID(odElement.ID);

                moduleEntry.DataEntry = entry;
                // Reassigns the same ModuleEntry, now holding the list entry, so the base view
                // model works with the converted DataEntry.
                ModuleEntry = moduleEntry;
            }

            dialogService = modelLocator.GlobalDialogService;

            // Maps this view model type to SimpleDialogWindow, so that ShowDialog(this) in
            // OnButtonClickCommand can create that window.
            dialogService.Register<MonitorTextValuesControlViewModel, SimpleDialogWindow>();

            FinishCommand = new ActionDlgCommand(p =>
            {
                // Closes the dialog with a true result.
                CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
            });

            RefreshProjectProperties();
        }


        public ICommand FinishCommand { get; }
        public string TextValueFromList
        {
            get => textValueFromList;
            set
            {
                // Raises the change only when the text really differs, so repeated equal lookups
                // don't refresh bindings.
                if (textValueFromList != value)
                {
                    textValueFromList = value;
                    RaisePropertyChanged(nameof(TextValueFromList));
                }
            }
        }

        /// <summary>
        /// Every read of this property builds a new command instance.
        /// </summary>
        public RelayCommand<object> ButtonClickCommand => new RelayCommand<object>(OnButtonClickCommand, false);

        public event System.EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        public override void RefreshProjectProperties()
        {
            // The base refresh runs first, and the edit button and property removal below are then
            // applied over its result.
            base.RefreshProjectProperties();

            //update edit button text
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Boxes), editItemsButtonCaption);

            //invalidate isFormatted property to avoid unnecessary input fields to be written to the device
            var isFormattedEntry = ModuleEntry.Properties.FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.BoolValue));
            // Drops the BoolValue property so its input field is not offered or written for this
            // control.
            ModuleEntry.Properties.Remove(isFormattedEntry);
        }

        /// <summary>
        /// For the Boxes key, an existing ButtonPropertyKeyValuePair is updated with
        /// editItemsButtonCaption rather than the passed value, and a missing entry is added as a
        /// button with the passed value. Other keys change nothing here, and the base update runs
        /// in every case.
        /// </summary>
        public override void UpdatePropertyValueByKey(string key, string value)
        {
            KeyValuePair existingProperty = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);

            if (existingProperty != null)
            {
                var index = ModuleEntry.Properties.IndexOf(existingProperty);

                if (key == EnumHelper.GetDescription(PropertiesType.Boxes))
                {
                    // The update applies only if the stored item really is a button pair; any
                    // other item under this key is left unchanged.
                    if (ModuleEntry.Properties[index] is ButtonPropertyKeyValuePair propertyDataItem)
                    {
                        propertyDataItem.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.Button);
                        propertyDataItem.Value = editItemsButtonCaption;
                    }
                }
            }
            else
            {
                if (key == EnumHelper.GetDescription(PropertiesType.Boxes))
                {
                    ModuleEntry.Properties.Add(new ButtonPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.Button)
                    });
                }
            }
            base.UpdatePropertyValueByKey(key, value);
        }

        public override void OnCurrentCellChanged(object sender)
        {
            base.OnCurrentCellChanged(sender);
            // Only edits to the Value or Unit cells re-raise LastReadValue, and only once the data
            // entry is a list entry.
            if (sender is KeyValuePair sendeItem)
            {
                if (EnumHelper.GetDescription(PropertiesType.Value) == sendeItem.Key ||
                    EnumHelper.GetDescription(PropertiesType.Unit) == sendeItem.Key)
                {
                    if (DataEntry is ObjectDictionaryListDataEntry entry)
                    {
                        RaisePropertyChanged("LastReadValue");
                    }
                }
            }
        }

        protected override void OnDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);

            // Any other property change is left to the base handling.
            if (e.PropertyName == "LastReadValue")
            {
                if (DataEntry is ObjectDictionaryListDataEntry dataEntry)
                {
                    var lastReadValue = dataEntry.LastReadValue;
                    // Keys are compared with the read value as decimal text and as three hex forms
                    // built from the resource formats, and the first match in list order wins. For
                    // example, a read of 10 and an item with key "10" and value "On" gives "On".
                    // Items with a null key are skipped, and the list is copied to an array first.
                    var selectedKeyValuePair =
                        dataEntry.ListItems.ToArray().Where(x => x.Key != null &&
                                                                 (x.Key.Equals(lastReadValue.ToString()) ||
                                                                  x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, lastReadValue.ToString(Resources.UCComboBoxViewModel_LastReadValue_X2))) ||
                                                                  x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, lastReadValue.ToString(Resources.UCComboBoxViewModel_LastReadValue_X4))) ||
                                                                  x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, lastReadValue.ToString(Resources.UCComboBoxViewModel_LastReadValue_X8)))
                            ))
                            .FirstOrDefault();
                    if (selectedKeyValuePair != null)
                    {
                        TextValueFromList = selectedKeyValuePair.Value;
                    }
                    else
                    {
                        // No key in any of the four forms matched, so the fallback text is shown.
                        TextValueFromList = UNKNOWN;
                    }
                }
            }
        }

        private void LoadChmData(ushort index, byte subIndex, byte bitNumber)
        {
            // Index and sub-index are set before ParseCHM so that the parse works on this element.
            chmListParser.Index = index;
            chmListParser.SubIndex = subIndex;
            chmListParser.ParseCHM();
        }

        private void OnButtonClickCommand(object parameter)
        {
            if (parameter is string prop)
            {
                if (prop == EnumHelper.GetDescription(PropertiesType.Boxes))
                {
                    // Any dialog result, true or false, counts here; only a null result skips the
                    // refresh.
                    if (dialogService.ShowDialog(this).HasValue)
                    {
                        if (DataEntry is ObjectDictionaryListDataEntry)
                        {
                            // Raises DataEntry so that bindings reread the list entry after the
                            // dialog.
                            RaisePropertyChanged("DataEntry");
                        }
                    }
                }
            }
        }
    }
}
