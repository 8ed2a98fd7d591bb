/*
 * Adapts a module's data entry so that it carries a bit mask and a bit shift, and keeps those two
 * values in step with the module's editable key/value property rows. The constructor replaces a
 * plain object-dictionary entry with a masked copy, registers the dialog, builds the finish
 * command and then syncs the property rows. RefreshProjectProperties writes the masked entry's
 * mask and shift into the rows and drops the min and max rows. OnCurrentCellChanged goes the other
 * way and parses edited cells back into the masked entry. The BitMask, BitShift and
 * BitMaskDescription getters read only the rows, not the entry.
 */
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TelleVel.Controls.Dialogs;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;
using static System.String;

namespace TelleVel.ViewModels.ActualValues
{
    /// <summary>
    /// Dialog view model whose FinishCommand raises CloseRequested with a true result.
    /// </summary>
    public class Led8ActualValuesControlViewModel : ActualBaseControlsViewModel, IDialogRequestClose
    {
        #region fields

        private readonly IDialogService dialogService;
        /// <summary>
        /// Each instance creates its own locator, which the constructor uses only to fetch the
        /// global dialog service.
        /// </summary>
        private readonly ViewModelLocator modelLocator = new ViewModelLocator();

        #endregion

        #region constructor

        public Led8ActualValuesControlViewModel(ModuleEntry moduleEntry) : base(moduleEntry)
        {
            // An entry that is already masked is kept as it is, and any other object-dictionary
            // element is copied into a new masked entry. An entry of neither kind falls through
            // unchanged.
            switch (moduleEntry.DataEntry)
            {
                // replace DataEntry with ObjectDictionaryMaskedDataEntry 
                case ObjectDictionaryMaskedDataEntry _:
                    break;
                case IObjectDictionaryElement dataEntry:
                {
                    // Detaches the change handler from the entry that is about to be discarded, so
                    // edits to the old object no longer reach this view model.
                    DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
                    // The copy starts with mask 0xFF, shift 0 and an empty description. The casts
                    // to DataEntryBase throw InvalidCastException if the element does not derive
                    // from it.
                    ObjectDictionaryMaskedDataEntry temp = new ObjectDictionaryMaskedDataEntry
                    {
                        Index = dataEntry.Index,
                        IsSafeValue = dataEntry.IsSafeValue,
                        LastReadValue = dataEntry.GetLastReadValueAsInt(),
                        ParentDataEntryName = dataEntry.ParentDataEntryName,
                        SubIndex = dataEntry.SubIndex,
                        TemplateValue = dataEntry.GetTemplateValueAsInt(),
                        Value = dataEntry.GetValueAsInt(),
                        ValueAsString = dataEntry.GetValueAsString(),
                        Access = dataEntry.Access,
                        DataEntryType = ((DataEntryBase) dataEntry).DataEntryType,
                        Name = dataEntry.Name,
                        Unit = ((DataEntryBase) dataEntry).Unit,
                        ValueType = dataEntry.ValueType,
                        Accessibility = ((DataEntryBase) dataEntry).Accessibility,
                        Editability = ((DataEntryBase) dataEntry).Editability,
                        IsEditable = dataEntry.IsEditable,
                        IsVisible = ((DataEntryBase) dataEntry).IsVisible,
                        OwnerID = ((DataEntryBase) dataEntry).OwnerID,
                        Parent = ((DataEntryBase) dataEntry).Parent,

                        BitMask = 0xFF,
                        BitShift = 0,
                        BitMaskDescription = Empty
                    };
                    // The replacement takes the original entry's ID, so lookups by ID still find
                    // it.
                    temp.SetID(dataEntry.ID);
                    moduleEntry.DataEntry = temp;
                    ModuleEntry = moduleEntry;
                    break;
                }
            }

            dialogService = modelLocator.GlobalDialogService;
            // Maps this view model to SimpleDialogWindow in the global dialog service. This runs
            // again for every instance that is constructed.
            dialogService.Register<Led8ActualValuesControlViewModel, SimpleDialogWindow>();

            FinishCommand = new ActionDlgCommand(p =>
            {
                CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
            });

            // Runs last, after the entry swap, so the rows are filled from the masked entry rather
            // than the original one.
            RefreshProjectProperties();
        }

        #endregion


        #region events

        #endregion

        /// <summary>
        /// Triggered when window needs to close.
        /// </summary>
        public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;


        #region interface overrides
        public ICommand FinishCommand { get; }
        #endregion

        /// <summary>
        /// Returns the row text as stored, without parsing it. If no BitMask row exists, it returns
        /// "0xFF".
        /// </summary>
        public string BitMask
        {
            get
            {
                // FirstOrDefault yields null when no row has the key, which the null check below
                // relies on.
                KeyValuePair findProperty = ModuleEntry.Properties.FirstOrDefault(i=>i.Key == EnumHelper.GetDescription(PropertiesType.BitMask));
                if (findProperty != null) return findProperty.Value;
                return "0xFF";
            }
        }

        /// <summary>
        /// Convert.ToInt32 turns a row value of "3" into 3, and a null value into 0. Text that is
        /// not a decimal integer throws FormatException. If the row is missing, the result is 0.
        /// </summary>
        public int BitShift
        {
            get
            {
                KeyValuePair findProperty = ModuleEntry.Properties.FirstOrDefault(i => i.Key == EnumHelper.GetDescription(PropertiesType.BitShift));
                if (findProperty != null) return Convert.ToInt32(findProperty.Value);
                return 0;
            }
        }

        /// <summary>
        /// Falls back to the data entry's name when the Description row is missing or has a null or
        /// empty value.
        /// </summary>
        public string BitMaskDescription
        {
            get
            {
                KeyValuePair findProperty = ModuleEntry.Properties.FirstOrDefault(i => i.Key == EnumHelper.GetDescription(PropertiesType.Description));
                if (IsNullOrEmpty(findProperty?.Value)) return DataEntry.Name;
                return findProperty.Value;
            }
        }

        /// <summary>
        /// The base refresh runs first, and then the mask and shift rows are overwritten from the
        /// masked entry. Change notifications are raised last because all three getters read these
        /// rows.
        /// </summary>
        public override void RefreshProjectProperties()
        {
            base.RefreshProjectProperties();
            if(DataEntry is ObjectDictionaryMaskedDataEntry datasource)
            {
                // The mask is written as hex text through the resource format strings, so it
                // round-trips through the hex parsing in OnCurrentCellChanged.
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask), string.Format(Resources.prepadded_hex_string__0x_0_, datasource.BitMask.ToString(Resources.String_Format_X)));
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitShift), datasource.BitShift.ToString());
            }
            // remove unnecessary properties
            if (moduleEntry != null)
            {
                // The min and max rows are removed again on every refresh, after the base refresh
                // has run.
                moduleEntry.Properties.Remove(moduleEntry.Properties.FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.MinValue)));
                moduleEntry.Properties.Remove(moduleEntry.Properties.FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.MaxValue)));
            }
            RaisePropertyChanged(nameof(BitMask));
            RaisePropertyChanged(nameof(BitShift));
            RaisePropertyChanged(nameof(BitMaskDescription));
        }

        #region methods
        /// <summary>
        /// Handles only a KeyValuePair cell on a masked entry. The edited row text is pushed into
        /// BitMask or BitShift, and a bad value resets the row and throws.
        /// </summary>
        public override void OnCurrentCellChanged(object sender)
        {
            base.OnCurrentCellChanged(sender);
            if (sender is KeyValuePair info && DataEntry is ObjectDictionaryMaskedDataEntry maskedProperty)
            {
                
                if (EnumHelper.GetDescription(PropertiesType.BitMask) == info.Key)
                {
                    try
                    {
                        // Strips the hex prefix when present, using an ordinal comparison, because
                        // HexNumber parsing accepts bare digits only. For example, "1F" parses to
                        // 31, and "FFFFFFFF" parses to -1.
                        string hexText = info.Value.StartsWith(Resources.hex_string_prefix__0x, StringComparison.Ordinal) ? info.Value.Substring(Resources.hex_string_prefix__0x.Length) : info.Value;
                        if (int.TryParse(hexText, System.Globalization.NumberStyles.HexNumber, null, out int intValue))
                        {
                            maskedProperty.BitMask = intValue;
                            RaisePropertyChanged(nameof(BitMask));
                        }
                        else
                        {
                            // On a parse failure, the row is first restored to the current mask in
                            // hex, and then an InvalidCastException is thrown. The
                            // OverflowException handler below does not catch it, so it propagates
                            // to the caller.
                            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask), string.Format(Resources.prepadded_hex_string__0x_0_, maskedProperty.BitMask.ToString(Resources.String_Format_X)));
                            throw new System.InvalidCastException(Resources.Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_HEX_formating_);
                        }
                    }
                    catch (OverflowException e)
                    {
                        MessageBoxHelper.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.None);
                        // Resets the row using the mask's default ToString, which is decimal text.
                        UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask), maskedProperty.BitMask.ToString());
                    }
                }
                if (EnumHelper.GetDescription(PropertiesType.Description) == info.Key)
                {
                    RaisePropertyChanged(nameof(BitMaskDescription));
                }
                if (EnumHelper.GetDescription(PropertiesType.BitShift) == info.Key)
                {
                    // Shift text is parsed as decimal, so "3" sets the shift to 3. On a failure,
                    // the row is restored to the current shift, and then an exception is thrown to
                    // the caller.
                    if (int.TryParse(info.Value, out int shift))
                    {
                        maskedProperty.BitShift = shift;
                        RaisePropertyChanged(nameof(BitShift));
                    }
                    else
                    {
                        UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitShift), maskedProperty.BitShift.ToString());
                        throw new System.InvalidCastException(Resources.Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_DEC_formating_);
                    }
                }

                // Raised after every handled cell, whatever its key, because the description can
                // fall back to the entry's name.
                RaisePropertyChanged(nameof(BitMaskDescription));

            }
        }

        #endregion
    }

}
