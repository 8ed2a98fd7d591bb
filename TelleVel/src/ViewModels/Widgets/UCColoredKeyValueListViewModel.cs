/*
 * Shows a read value as text, color and boldness chosen from a list of value ranges, with a
 * fallback text and color when no range matches. If the module's data entry is not yet an
 * ObjectDictionaryColorRangeDataEntry, the constructor copies it into one that has an empty range
 * list, "Unknown" as default text and black as default color, and puts it back on the module
 * entry. A change of LastReadValue, or an edit of a property cell, runs UpdateColorRangeSettings,
 * which sets TextValueFromList, SelectedRangeColor and IsBoldText. The DefaultText, DefaultColor
 * and ItemsList properties are kept in ModuleEntry.Properties, and the ItemsList button opens a
 * dialog for editing the ranges.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using lanbenia.pnds.model;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.view.style;
using lanbenia.techbase.general;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Color = System.Drawing.Color;

namespace TelleVel.ViewModels.Widgets
{
    public class UCColoredKeyValueListViewModel : UCBaseOdViewModel, IDialogRequestClose
    {
        private readonly IDialogService dialogService;
        private const string UNKNOWN = "Unknown";

        public event System.EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        public UCColoredKeyValueListViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            // The initial brush is built on the dispatcher thread, so the UI thread can use it.
            // The setter replaces black with the theme's ReferencePrimaryBrush.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SelectedRangeColor = new SolidColorBrush(Colors.Black);
                });
            }
            else
            {
                SelectedRangeColor = new SolidColorBrush(Colors.Black);
            }

            // An entry that already holds ranges is kept as it is. Only a plain object dictionary
            // element is converted.
            var objectDictionaryListDataEntry = moduleEntry.DataEntry as ObjectDictionaryColorRangeDataEntry;
            if (objectDictionaryListDataEntry == null)
            {
                var objDictEntry = moduleEntry.DataEntry as IObjectDictionaryElement;
                if (objDictEntry != null)
                {
                    // Detaches this view model's handler from the current DataEntry before that
                    // entry is replaced.
                    DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;

                    // The values are copied as ints through the Get...AsInt helpers. The common
                    // fields are read through a cast to DataEntryBase, so the element must also
                    // derive from DataEntryBase.
                    var dataEntryProcessed = new ObjectDictionaryColorRangeDataEntry
                    {
                        ListItems = new System.Collections.ObjectModel.ObservableCollection<ColorRangeProperty>(),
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
                        Parent = (objDictEntry as DataEntryBase).Parent,
                        DefaultText = UNKNOWN,
                        DefaultColor = Color.Black
                    };

                    // The ID is set through SetID rather than in the initializer.
                    dataEntryProcessed.SetID(objDictEntry.ID);

                    // ModuleEntry is reassigned after the swap, so its setter runs with the
                    // converted entry.
                    moduleEntry.DataEntry = dataEntryProcessed;
                    ModuleEntry = moduleEntry;
                }
            }

            dialogService = viewModelLocator.GlobalDialogService;
            // Maps this view model type to ColorControlListDialogWindow, which ShowDialog in
            // OnButtonClickCommand relies on.
            dialogService.Register<UCColoredKeyValueListViewModel, Controls.Dialogs.ColorControlListDialogWindow>();
            FinishCommand = new ActionDlgCommand(p =>
            {
                // The true argument is passed to the dialog host when the range dialog is
                // finished.
                CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
            });

            // This needs an ODFormat property in ModuleEntry.Properties, because
            // DetermineRangeHexDecFormat uses First and throws if none is there.
            DetermineRangeHexDecFormat();
            RefreshProjectProperties();
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public RelayCommand<object> ButtonClickCommand => new RelayCommand<object>(OnButtonClickCommand);

        /// <summary>
        /// Shown until the first LastReadValue change or cell edit picks a range or the default
        /// text.
        /// </summary>
        private string textValueFromList = UNKNOWN;
        private System.Windows.Media.SolidColorBrush selectedRangeColor;
        private bool isBoldText;
        private bool isHexFormated = false;
        private bool isDecFormated = true;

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

        /// <summary>
        /// Any color equal to black is shown as ReferencePrimaryBrush, so the default black follows
        /// the theme. Off the UI thread, the assignment is marshalled through Dispatcher.Invoke.
        /// </summary>
        public SolidColorBrush SelectedRangeColor
        {
            get { return selectedRangeColor; }
            set
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (value.Color == Colors.Black)
                        {
                            selectedRangeColor = GenericResources.ReferencePrimaryBrush as SolidColorBrush;
                        }
                        else
                        {
                            selectedRangeColor = value;
                        }
                        RaisePropertyChanged(nameof(SelectedRangeColor));
                    });
                }
                else
                {
                    if (value.Color == Colors.Black)
                    {
                        selectedRangeColor = GenericResources.ReferencePrimaryBrush as SolidColorBrush;
                    }
                    else
                    {
                        selectedRangeColor = value;
                    }
                }

                RaisePropertyChanged(nameof(SelectedRangeColor));
            }
        }
        public bool IsBoldText
        {
            get => isBoldText;
            set
            {
                isBoldText = value;
                RaisePropertyChanged(nameof(IsBoldText));
            }
        }
        public bool IsHexFormated
        {
            get => isHexFormated;
            set
            {
                isHexFormated = value;
                RaisePropertyChanged(nameof(IsHexFormated));
            }
        }
        public bool IsDecFormated
        {
            get => isDecFormated;
            set
            {
                isDecFormated = value;
                RaisePropertyChanged(nameof(IsDecFormated));
            }
        }

        public ICommand FinishCommand { get; }
        #region ProjectPropertiesHandling
        /// <summary>
        /// Fills in the three widget properties only when the entry is a color range entry.
        /// Otherwise only the base properties are refreshed.
        /// </summary>
        public override void RefreshProjectProperties()
        {
            base.RefreshProjectProperties();
            var dataEntry = DataEntry as ObjectDictionaryColorRangeDataEntry;
            if (dataEntry != null)
            {
                UpdatePropertyValueByKey(PropertiesType.DefaultText.GetDescription(), dataEntry.DefaultText);
                UpdatePropertyValueByKey(PropertiesType.DefaultColor.GetDescription(), dataEntry.DefaultColor.Name);
                UpdatePropertyValueByKey(PropertiesType.ItemsList.GetDescription(), editItemsButtonCaption);
            }
        }


        /// <summary>
        /// Looks up the property by key. For an existing DefaultColor entry, the color comes from
        /// the property's own Value, parsed as a known color name (for example "Red" gives
        /// Color.Red), and not from the value argument. If the property is missing, DefaultColor
        /// and ItemsList are added here, and every key is then passed to the base.
        /// </summary>
        public override void UpdatePropertyValueByKey(string key, string value)
        {
            var dataEntry = DataEntry as ObjectDictionaryColorRangeDataEntry;
            if (dataEntry != null)
            {
                var property = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
                if (property != null)
                {
                    var index = ModuleEntry.Properties.IndexOf(property);
                    if (key == PropertiesType.DefaultColor.GetDescription())
                    {
                        if (ModuleEntry.Properties[index] is ColorRangeProperty helper)
                        {
                            helper.PropertyType = PropertyTypeEnum.ColorPicker.GetDescription();
                            // Color.FromName gives a color with all components zero when the name
                            // is not a known color.
                            helper.RangeColor = Color.FromName(helper.Value);
                            dataEntry.DefaultColor = Color.FromName(helper.Value);
                        }

                    }
                    else if (key == PropertiesType.ItemsList.GetDescription())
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
                    if (key == PropertiesType.DefaultColor.GetDescription())
                    {
                        // A new DefaultColor entry takes both its name and its color from the data
                        // entry, so the value argument is not used here.
                        ModuleEntry.Properties.Add(new ColorRangeProperty { Key = key, Value = dataEntry.DefaultColor.Name, RangeColor = dataEntry.DefaultColor, PropertyType = PropertyTypeEnum.ColorPicker.GetDescription() });
                    }
                    else if (key == PropertiesType.ItemsList.GetDescription())
                    {
                        ModuleEntry.Properties.Add(new ButtonPropertyKeyValuePair { Key = key, Value = value, PropertyType = PropertyTypeEnum.Button.GetDescription() });
                    }
                }
            }
            base.UpdatePropertyValueByKey(key, value);
        }

        #endregion
        /// <summary>
        /// Editing a property cell may change ranges or defaults, so the displayed range is worked
        /// out again.
        /// </summary>
        public override void OnCurrentCellChanged(object sender)
        {
            var keyValueObject = sender as KeyValuePair;
            if (keyValueObject != null)
            {
                var objectDictionaryListDataEntry = DataEntry as ObjectDictionaryColorRangeDataEntry;
                if (objectDictionaryListDataEntry != null)
                {
                    UpdateColorRangeSettings(objectDictionaryListDataEntry);
                }
            }

            base.OnCurrentCellChanged(sender);
        }

        protected override void OnDataEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);
            // Only a change of the read value is relevant. Other property changes go to the base
            // handler alone.
            if (e.PropertyName == "LastReadValue")
            {
                // Notifies bindings that read values through DataEntry.
                RaisePropertyChanged("DataEntry");

                var objectDictionaryListDataEntry = DataEntry as ObjectDictionaryColorRangeDataEntry;
                if (objectDictionaryListDataEntry != null)
                {
                    UpdateColorRangeSettings(objectDictionaryListDataEntry);
                }
            }
        }

        /// <summary>
        /// A range matches when MinRange &lt;= value &lt;= MaxRange, and a null bound leaves that
        /// side open. With ranges [0..10 "Low"] and [5..open "High"], 7 gives "Low" because the
        /// first match in list order wins, 20 gives "High", and -3 gives the default. A range with
        /// both bounds null never matches, because a comparison with null is false.
        /// </summary>
        private void UpdateColorRangeSettings(ObjectDictionaryColorRangeDataEntry dataEntry)
        {
            var valueToSearch = dataEntry.LastReadValue;
            // ToArray takes a snapshot, so enumeration does not run over the live
            // ObservableCollection.
            var filteredItems = dataEntry.ListItems.ToArray().Where(x => (x.MinRange <= valueToSearch && valueToSearch <= x.MaxRange) || (x.MinRange == null && valueToSearch <= x.MaxRange) || (x.MinRange <= valueToSearch && x.MaxRange == null));
            var maxIndex = filteredItems.FirstOrDefault();

            if (maxIndex != null)
            {
                TextValueFromList = maxIndex.RangeDescription;
                SelectedRangeColor = new SolidColorBrush(maxIndex.WindowsMediaColor);
                IsBoldText = maxIndex.RangeIsBolded;
            }
            else
            {
                TextValueFromList = dataEntry.DefaultText;
                // The System.Drawing default color is converted to a WPF color through its ARGB
                // components.
                SelectedRangeColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(dataEntry.DefaultColor.A, dataEntry.DefaultColor.R, dataEntry.DefaultColor.G, dataEntry.DefaultColor.B));
                IsBoldText = false;
            }
        }

        /// <summary>
        /// The parameter is the property key of the clicked button, and only ItemsList opens the
        /// range dialog. A non-null dialog result re-notifies DataEntry so bindings refresh.
        /// </summary>
        private void OnButtonClickCommand(object parameter)
        {
            var stringParameter = parameter as string;
            if (stringParameter != null)
            {
                if (stringParameter == PropertiesType.ItemsList.GetDescription())
                {
                    var result = dialogService.ShowDialog<UCColoredKeyValueListViewModel>(this);
                    if (result != null && DataEntry is ObjectDictionaryColorRangeDataEntry)
                    {
                        RaisePropertyChanged("DataEntry");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the ODFormat property and sets the hex and decimal flags to opposite values, based
        /// on IsHexNumber of its value.
        /// </summary>
        private void DetermineRangeHexDecFormat()
        {
            var format = ModuleEntry.Properties.First(i => i.Key == PropertiesType.ODFormat.GetDescription());
            IsHexFormated = format.Value.IsHexNumber();
            IsDecFormated = !IsHexFormated;
        }
    }
}
