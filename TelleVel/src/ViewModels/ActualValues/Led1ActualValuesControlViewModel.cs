/*
 * Shows one bit of an object-dictionary value as an LED. On construction a plain object-dictionary
 * data entry is swapped for a masked-bit entry with the same fields and bit 0, so a bit number can
 * be stored. The bit number and its description are kept both on that entry and in the module
 * entry's property rows. Editing the bit number row checks the value against the object's bit
 * length before applying it, and editing the index, sub-index or bit reloads the description from
 * the CHM parser. The view model can also serve as a dialog that closes through FinishCommand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Helpers;
using TelleVel.Models.DataStructures;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets;
using lanbenia.techbase.general;
using TelleVel.Utils.ChmParser;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using DeviceObjectDictionary;
using TelleVel.Controls.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.Properties;

namespace TelleVel.ViewModels.ActualValues
{
    /// <summary>
    /// Masked bit value control for LED.
    /// </summary>
    public class Led1ActualValuesControlViewModel : ActualBaseControlsViewModel, IDialogRequestClose
    {
        private readonly IDialogService dialogService;
        private readonly ViewModelLocator modelLocator = new ViewModelLocator();
        private readonly ChmBitParser chmBitParser = new ChmBitParser();

        /// <summary>
        /// Creates a new instance of <see cref="Led1ActualValuesControlViewModel"/>.
        /// </summary>
        /// <param name="moduleEntry">Parent module entry.</param>
        public Led1ActualValuesControlViewModel(ModuleEntry moduleEntry)
            : base(moduleEntry)
        {
            // An entry that is already a masked-bit entry, or that is not an object-dictionary
            // element, is kept as it is.
            var maskedBitDataEntry = moduleEntry.DataEntry as ObjectDictionaryMaskedBitDataEntry;
            if (maskedBitDataEntry == null)
            {
                var oldDataEntry = moduleEntry.DataEntry as IObjectDictionaryElement;
                if (oldDataEntry != null)
                {
                    //load chm file data for bits description
                    LoadChmData(oldDataEntry.Index, oldDataEntry.SubIndex, 0);

                    // The base constructor attached the data-entry handler to the old entry; it is
                    // removed here before that entry is replaced.
                    DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
                    var newDataEntry = new ObjectDictionaryMaskedBitDataEntry
                    {
                        Index = oldDataEntry.Index,
                        IsSafeValue = oldDataEntry.IsSafeValue,
                        LastReadValue = oldDataEntry.GetLastReadValueAsInt(),
                        ParentDataEntryName = oldDataEntry.ParentDataEntryName,
                        SubIndex = oldDataEntry.SubIndex,
                        TemplateValue = oldDataEntry.GetTemplateValueAsInt(),
                        Value = oldDataEntry.GetValueAsInt(),
                        ValueAsString = oldDataEntry.GetValueAsString(),
                        Access = oldDataEntry.Access,
                        DataEntryType = (oldDataEntry as DataEntryBase).DataEntryType,
                        Name = oldDataEntry.Name,
                        Unit = (oldDataEntry as DataEntryBase).Unit,
                        ValueType = oldDataEntry.ValueType,
                        Accessibility = (oldDataEntry as DataEntryBase).Accessibility,
                        Editability = (oldDataEntry as DataEntryBase).Editability,
                        IsEditable = oldDataEntry.IsEditable,
                        IsVisible = (oldDataEntry as DataEntryBase).IsVisible,
                        OwnerID = (oldDataEntry as DataEntryBase).OwnerID,
                        Parent = (oldDataEntry as DataEntryBase).Parent,
                        BitNumber = 0,
                        BitMaskDescription = chmBitParser.BitDescription
                    };
                    // The new entry keeps the old entry's ID.
                    newDataEntry.SetID(oldDataEntry.ID);
                    moduleEntry.DataEntry = newDataEntry;
                    moduleEntry.Description = chmBitParser.BitDescription;
                    // Reassigning the same module entry reruns SetModuleEntry, which binds
                    // DataEntry to the new masked-bit entry and attaches the data-entry handler to
                    // it.
                    ModuleEntry = moduleEntry;
                }
            }

            dialogService = modelLocator.GlobalDialogService;
            // Maps this view model type to SimpleDialogWindow in the shared dialog service; this
            // runs on every construction.
            dialogService.Register<Led1ActualValuesControlViewModel, SimpleDialogWindow>();

            // Closing reports true to the dialog service; with no subscriber the invoke is
            // skipped.
            FinishCommand = new ActionDlgCommand((p) => CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true)));

            // Fills the bit number and description property rows from the data entry.
            RefreshProjectProperties();
        }

        /// <inheritdoc />
        public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;

        /// <inheritdoc />
        public ICommand FinishCommand { get; }

        /// <inheritdoc />
        public override string ToolTipText
        {
            get
            {
                return string.Format(Resources.Led1ActualValuesControlViewModel_ToolTipText__0__Bit_____1_, base.ToolTipText, BitNumber);
            }
        }

        /// <summary>
        /// Bit number.
        /// </summary>
        public int BitNumber
        {
            get
            {
                // The bit number is read from the module entry's property rows; a missing or empty
                // row gives bit 0, and text that is not a number makes Convert.ToInt32 throw
                // FormatException.
                var keyValuePair = ModuleEntry.Properties.FirstOrDefault((i) => i.Key == PropertiesType.BitNumber.GetDescription());

                if (string.IsNullOrEmpty(keyValuePair?.Value))
                {
                    return 0;
                }
                return Convert.ToInt32(keyValuePair.Value);
            }
        }

        /// <summary>
        /// Bit mask description.
        /// </summary>
        public string BitMaskDescription
        {
            get
            {
                var kvp = ModuleEntry.Properties.FirstOrDefault((i) => i.Key == PropertiesType.BitMaskDescription.GetDescription());

                // Without a description row the text falls back first to the module entry's
                // description and then to the data entry's name.
                if (string.IsNullOrEmpty(kvp?.Value))
                {
                    if (string.IsNullOrEmpty(ModuleEntry.Description)) 
                        return DataEntry.Name;
                    else 
                        return ModuleEntry.Description;
                }
                else
                    return kvp.Value;
            }
        }

        /// <inheritdoc />
        public override void RefreshProjectProperties()
        {
            base.RefreshProjectProperties();

            // Only a masked-bit entry carries a bit number; for other entries the rows are left as
            // they are.
            if (DataEntry is ObjectDictionaryMaskedBitDataEntry maskedBitDataEntry)
            {
                UpdatePropertyValueByKey(PropertiesType.BitNumber.GetDescription(), maskedBitDataEntry.BitNumber.ToString());
                UpdatePropertyValueByKey(PropertiesType.BitMaskDescription.GetDescription(), BitMaskDescription);
            }

            if (moduleEntry != null)
            {
                // Removes the first row keyed MaskValue or ActualBit, at most one row per call.
                moduleEntry.Properties.Remove(moduleEntry.Properties.FirstOrDefault(x => x.Key == PropertiesType.MaskValue.GetDescription()
                    || x.Key == PropertiesType.ActualBit.GetDescription()));
            }
            
            RaisePropertyChanged(nameof(BitMaskDescription));
        }
        
        /// <inheritdoc />
        public override void OnCurrentCellChanged(object sender)
        {
            base.OnCurrentCellChanged(sender);

            var propertyChanged = sender as KeyValuePair;

            // The as-cast gives null for any sender that is not a property row, and the is-check
            // fails on null, so only row edits on a masked-bit entry are handled.
            if (propertyChanged is KeyValuePair && DataEntry is ObjectDictionaryMaskedBitDataEntry odDataEntry)
            {
                if (PropertiesType.ODEntryIndex.GetDescription() == propertyChanged.Key ||
                    PropertiesType.ODEntrySubIndex.GetDescription() == propertyChanged.Key)
                {
                    // A new index or sub-index names another object, so the description for the
                    // current bit is looked up again.
                    ChangeBitDescriptionfromChm(odDataEntry);
                }

                if (PropertiesType.BitMaskDescription.GetDescription() == propertyChanged.Key)
                {
                    // If the module entry raises PropertyChanged for Description, the base handler
                    // marks the project as changed.
                    ModuleEntry.Description = propertyChanged.Value;
                }

                if (PropertiesType.BitNumber.GetDescription() == propertyChanged.Key)
                {
                    // The bit length comes from the connected system's device dictionary when the
                    // object is found there, and otherwise from the ODType row.
                    uint objectLenBit = 0;
                
                    ZenneTraSystem zenneTraSystem = moduleEntry.GetZenneTraSystem();

                    if (zenneTraSystem != null)
                    {
                        var selected = zenneTraSystem.SystemDevice.DeviceDictionary.GetObject(odDataEntry.Index, odDataEntry.SubIndex);
                        if (selected != null)
                        {
                            objectLenBit = selected.BitLength;
                        }
                    }

                    if (objectLenBit == 0)
                        objectLenBit = GetSelectedOdLen();                    

                    // Valid bits run from 0 to the bit length minus one: for a 16-bit object, 15
                    // is accepted and 16 is rejected; with an unknown length of 0, every value is
                    // rejected.
                    if ((objectLenBit == 0) ||
                        !int.TryParse(propertyChanged.Value.ToString(), out int bitNumber) ||
                        bitNumber < 0 || bitNumber >= objectLenBit)
                    {
                        // The row is reset to the bit in use before the exception is thrown, so
                        // the grid shows the last valid value while the caller handles the
                        // InvalidCastException.
                        UpdatePropertyValueByKey(PropertiesType.BitNumber.GetDescription(), odDataEntry.BitNumber.ToString());
                        throw new InvalidCastException(Resources.Led1ActualValuesControlViewModel_OnCurrentCellChanged_Invalid__Bit_number__value_);
                    }

                    odDataEntry.BitNumber = Convert.ToInt32(propertyChanged.Value);
                    ChangeBitDescriptionfromChm(odDataEntry);
                    RaisePropertyChanged(nameof(BitNumber));
                    RaisePropertyChanged(nameof(ToolTipText));
                }
                RaisePropertyChanged(nameof(BitMaskDescription));
            }
        }

        /// <summary>
        /// Parses the CHM data for the entry's index, sub-index and bit, then writes the
        /// description to the entry, the module entry and the property row.
        /// </summary>
        private void ChangeBitDescriptionfromChm(ObjectDictionaryMaskedBitDataEntry odDataEntry)
        {
            LoadChmData(odDataEntry.Index, odDataEntry.SubIndex, (byte)odDataEntry.BitNumber);

            odDataEntry.BitMaskDescription = chmBitParser.BitDescription;
            ModuleEntry.Description = chmBitParser.BitDescription;
            UpdatePropertyValueByKey(PropertiesType.BitMaskDescription.GetDescription(), odDataEntry.BitMaskDescription);
        }

        private byte GetSelectedOdLen()
        {
            var value = ModuleEntry.Properties.FirstOrDefault((i) => i.Key == PropertiesType.ODType.GetDescription());
            // No ODType row gives 0, which makes the bit number check reject the edit.
            if (value == null)
            {
                return 0;
            }

            // Enum.Parse throws ArgumentException when the row text names no ObjectEntryDataType
            // member.
            var odatEntry = (ObjectEntryDataType)Enum.Parse(typeof(ObjectEntryDataType), value.Value);
            return odatEntry.BitLength();
        }

        private void LoadChmData(ushort index, byte subIndex, byte bitNumber)
        {
            // The parser is one shared instance; the index, sub-index and bit must be set before
            // ParseCHM, whose result is then read from BitDescription.
            chmBitParser.Index = index;
            chmBitParser.SubIndex = subIndex;
            chmBitParser.BitIndex = bitNumber;

            chmBitParser.ParseCHM();
        }
    }
}
