/*
 * Shows the text that a key/value list gives for a read value, on a widget that cannot be edited.
 * If the module's data entry is not yet an ObjectDictionaryListDataEntry, the constructor parses
 * the list for its index and subindex with a ChmListParser and puts a converted list entry back on
 * the module entry. Each LastReadValue change looks up the key that matches the value in decimal
 * or hex text and sets TextValueFromList to its value, or to a help message. The ItemsList
 * property button opens a dialog and then runs the same lookup again.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.Utils.ChmParser;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.view.style;
using lanbenia.techbase.general;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Color = System.Drawing.Color;
using lanbenia.pnds.model;

namespace TelleVel.ViewModels.Widgets
{
    public class UCReadOnlyKeyValueListViewModel : UCBaseOdViewModel, IDialogRequestClose
    {
        private const string UNKNOWN = "Unknown";
        private readonly IDialogService dialogService;

        private string textValueFromList = UNKNOWN;
        /// <summary>
        /// Its Index and SubIndex are set by LoadChmData before ParseCHM, whose result is read back
        /// through Values.
        /// </summary>
        private readonly IChmListParser chmListParser = new ChmListParser();

        public RelayCommand<object> ButtonClickCommand => new RelayCommand<object>(OnButtonClickCommand);
        public event System.EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        public UCReadOnlyKeyValueListViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            var objectDictionaryListDataEntry = moduleEntry.DataEntry as ObjectDictionaryListDataEntry;
            if (objectDictionaryListDataEntry == null)
            {
                var objDictEntry = moduleEntry.DataEntry as IObjectDictionaryElement;
                if (objDictEntry != null)
                {
                    // The list must be parsed before the entry is built, because ListItems is
                    // filled from chmListParser.Values.
                    LoadChmData(objDictEntry.Index, objDictEntry.SubIndex, 0);
                    // Detaches this view model's handler from the current DataEntry before that
                    // entry is replaced.
                    DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
                    var dataEntryProcessed = new ObjectDictionaryListDataEntry
                    {
                        ListItems = new ObservableCollection<KeyValuePair>(chmListParser.Values ?? new ReadOnlyCollection<KeyValuePair>(new List<KeyValuePair>())),
                        Index = objDictEntry.Index,
                        IsSafeValue = objDictEntry.IsSafeValue,
                        LastReadValue = objDictEntry.GetLastReadValueAsInt(),
                        ParentDataEntryName = objDictEntry.ParentDataEntryName,
                        SubIndex = objDictEntry.SubIndex,
                        TemplateValue = objDictEntry.GetTemplateValueAsInt(),
                        Value = objDictEntry.GetValueAsInt(),
                        ValueAsString = objDictEntry.GetValueAsString(),
                        Access = objDictEntry.Access,
                        DataEntryType = (objDictEntry as DataEntryBase).DataEntryType,
                        Name = objDictEntry.Name,
                        Unit = (objDictEntry as DataEntryBase).Unit,
                        ValueType = objDictEntry.ValueType,
                        Accessibility = (objDictEntry as DataEntryBase).Accessibility,
                        Editability = (objDictEntry as DataEntryBase).Editability,
                        IsEditable = (objDictEntry as DataEntryBase).IsEditable,
                        IsVisible = (objDictEntry as DataEntryBase).IsVisible,
                        OwnerID = (objDictEntry as DataEntryBase).OwnerID,
                        Owner = (objDictEntry as DataEntryBase).Owner,
                        Parent = (objDictEntry as DataEntryBase).Parent
                    };

                    // The ID is set through SetID rather than in the initializer, and the copied
                    // fields need the element to derive from DataEntryBase.
                    dataEntryProcessed.SetID(objDictEntry.ID);

                    // ModuleEntry is reassigned after the swap, so its setter runs with the
                    // converted entry.
                    moduleEntry.DataEntry = dataEntryProcessed;
                    ModuleEntry = moduleEntry;
                }
            }

            dialogService = viewModelLocator.GlobalDialogService;
            // Maps this view model type to SimpleDialogWindow for ShowDialog in
            // OnButtonClickCommand.
            dialogService.Register<UCReadOnlyKeyValueListViewModel, Controls.Dialogs.SimpleDialogWindow>();
            FinishCommand = new ActionDlgCommand(p =>
            {
                CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
            });
            // Runs last, so the ItemsList button property exists once construction is done.
            RefreshProjectProperties();
        }

        public string TextValueFromList
        {
            get => textValueFromList;
            set
            {
                if (textValueFromList != value)
                {
                    textValueFromList = value;
                    RaisePropertyChanged(nameof(TextValueFromList));
                }
            }
        }
        public ICommand FinishCommand { get; }

        #region ProjectPropertiesHandling

        /// <summary>
        /// ItemsList is the only property this widget adds to the base set.
        /// </summary>
        public override void RefreshProjectProperties()
        {
            base.RefreshProjectProperties();
            UpdatePropertyValueByKey(PropertiesType.ItemsList.GetDescription(), editItemsButtonCaption);
        }

        /// <summary>
        /// Unlike the colored variant, this runs whatever the type of the data entry. An existing
        /// ItemsList entry has its type and caption reset, a missing one is added, and every key
        /// then goes to the base.
        /// </summary>
        public override void UpdatePropertyValueByKey(string key, string value)
        {
            var property = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);

            if (property != null)
            {
                var index = ModuleEntry.Properties.IndexOf(property);

                if (key == PropertiesType.ItemsList.GetDescription())
                {
                    if (ModuleEntry.Properties[index] is ButtonPropertyKeyValuePair helper)
                    {
                        helper.PropertyType = PropertyTypeEnum.Button.GetDescription();
                        helper.Value = editItemsButtonCaption;
                    }
                }
            }
            else
            {
                if (key == PropertiesType.ItemsList.GetDescription())
                {
                    ModuleEntry.Properties.Add(new ButtonPropertyKeyValuePair { Key = key, Value = value, PropertyType = PropertyTypeEnum.Button.GetDescription() });
                }
            }
            base.UpdatePropertyValueByKey(key, value);
        }
        #endregion

        #region Data Loading
        /// <summary>
        /// Points the parser at the object dictionary entry and parses it. The bit number is not
        /// passed to the parser.
        /// </summary>
        private void LoadChmData(ushort index, byte subIndex, byte bitNumber)
        {
            chmListParser.Index = index;
            chmListParser.SubIndex = subIndex;
            chmListParser.ParseCHM();
        }
        #endregion

        protected override void OnDataEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);
            if (e.PropertyName == "LastReadValue")
            {
                RaisePropertyChanged("DataEntry");

                var objectDictionaryListDataEntry = DataEntry as ObjectDictionaryListDataEntry;
                if (objectDictionaryListDataEntry != null)
                {
                    var valueToSearch = objectDictionaryListDataEntry.LastReadValue;
                    // A key matches when it equals the decimal text of the value (10 matches
                    // "10"), or the value formatted with each of three resource format strings and
                    // wrapped in the padded hex pattern. Null keys are skipped, and the first
                    // match in list order wins.
                    var maxIndex = objectDictionaryListDataEntry.ListItems.ToArray().Where(x => x.Key != null && (x.Key.Equals(valueToSearch.ToString()) || x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, valueToSearch.ToString(Resources.UCComboBoxViewModel_LastReadValue_X2))) || x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, valueToSearch.ToString(Resources.UCComboBoxViewModel_LastReadValue_X4))) || x.Key.Equals(string.Format(Resources.prepadded_hex_string__0x_0_, valueToSearch.ToString(Resources.UCComboBoxViewModel_LastReadValue_X8))))).FirstOrDefault();

                    if (maxIndex != null)
                    {
                        TextValueFromList = maxIndex.Value;
                    }
                    else
                    {
                        // With no match, the read value is shown in quotes between two resource
                        // texts.
                        TextValueFromList = Resources.ucDropDown_help_tooltip_prefix + $" '{valueToSearch}'. " + Resources.ucKeyValue_help_tooltip_suffix + ".";
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is the clicked property key. After a non-null dialog result, the
        /// LastReadValue handler is called directly with a null sender, so the text is looked up
        /// again in the edited list.
        /// </summary>
        private void OnButtonClickCommand(object parameter)
        {
            var stringParameter = parameter as string;
            if (stringParameter != null)
            {
                if (stringParameter == PropertiesType.ItemsList.GetDescription())
                {
                    var result = dialogService.ShowDialog<UCReadOnlyKeyValueListViewModel>(this);
                    if (result != null && DataEntry is ObjectDictionaryListDataEntry)
                    {
                        var eventArgs = new System.ComponentModel.PropertyChangedEventArgs("LastReadValue");
                        OnDataEntryPropertyChanged(null, eventArgs);
                    }
                }
            }
        }
    }
}
