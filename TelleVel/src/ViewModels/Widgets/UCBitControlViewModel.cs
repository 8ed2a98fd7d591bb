/*
 * View model for a widget that shows and edits a single bit of an object dictionary entry. On
 * construction, a plain dictionary element is replaced by an ObjectDictionaryBitDataEntry. Its
 * fields are copied, and its bit description and labels are filled from the help parser for bit 0.
 * The parser remembers the index, subindex and bit it last parsed. Property-grid edits reparse
 * when the selected entry or the bit number changes, then copy the results into the entry. Writing
 * to the device reads the whole object, sets or clears the bit, and writes back only on a
 * difference. Two helpers keep the last-read label and the toggle's checked state in step with
 * LastReadValue and Value.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Common;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.Utils.ChmParser;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using System;
using System.Linq;
using System.Windows.Input;

namespace TelleVel.ViewModels.Widgets
{
    public class UCBitControlViewModel : UCBaseOdViewModel, IWriteValue
    {
        /// <summary>
        /// Backing field for ToggleBitIsChecked, which is derived from Value in
        /// ToggleBitButtonLabelState.
        /// </summary>
        private bool toggleBitIsChecked;

        /// <summary>
        /// Holds the Index, SubIndex and BitIndex of the last parse. OnCurrentCellChanged compares
        /// them to skip reparsing when only the entry object changed.
        /// </summary>
        private readonly ChmBitParser chmBitParser = new();
        public UCBitControlViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
        {
            // An entry that is already a bit entry keeps its stored description and labels, so no
            // parse happens here.
            if (moduleEntry.DataEntry is ObjectDictionaryBitDataEntry)
            {
                // nothing to do, data entry is already the right one.
            }
            else if (moduleEntry.DataEntry is IObjectDictionaryElement)
            {
                var old = (IObjectDictionaryElement)moduleEntry.DataEntry;
                // A freshly converted entry always starts at bit 0, so its help text and labels
                // come from bit 0.
                LoadChmData(old.Index, old.SubIndex, 0);

                // The handler is taken off the entry about to be replaced, so later changes on it
                // no longer reach this view model.
                DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
                // Numeric values are copied as ints. The labels come from the help file, or fall
                // back to the default TRUE/FALSE texts when the help file has none.
                ObjectDictionaryBitDataEntry newDataEntry = new()
                {
                    Index = old.Index,
                    IsSafeValue = old.IsSafeValue,
                    LastReadValue = old.GetLastReadValueAsInt(),
                    ParentDataEntryName = old.ParentDataEntryName,
                    SubIndex = old.SubIndex,
                    TemplateValue = old.GetTemplateValueAsInt(),
                    Value = old.GetValueAsInt(),
                    ValueAsString = old.GetValueAsString(),
                    Access = old.Access,
                    DataEntryType = ((DataEntryBase)old).DataEntryType,
                    Name = old.Name,
                    Unit = ((DataEntryBase)old).Unit,
                    ValueType = old.ValueType,
                    Accessibility = ((DataEntryBase)old).Accessibility,
                    Editability = ((DataEntryBase)old).Editability,
                    IsEditable = old.IsEditable,
                    IsVisible = ((DataEntryBase)old).IsVisible,
                    OwnerID = ((DataEntryBase)old).OwnerID,
                    Parent = ((DataEntryBase)old).Parent,
                    BitDescription = chmBitParser.BitDescription,
                    BitIndex = chmBitParser.BitIndex,
                    FalseBitLabel = ChmFalseBitLabel,
                    TrueBitLabel = ChmTrueBitLabel
                };
                // The ID is set through SetID rather than the initializer, so the new entry
                // carries the old entry's identity.
                newDataEntry.SetID(old.ID);
                moduleEntry.DataEntry = newDataEntry;
                ModuleEntry = moduleEntry;
            }

            // These calls initialise the last-read label and the checked state from the current
            // entry, whether it was converted or already a bit entry.
            ToggleLastReadValueLabel();
            ToggleBitButtonLabelState();
            RefreshProjectProperties();
        }

        public string ToggleButtonLabel
        {
            get
            {
                // The label follows ToggleBitIsChecked rather than Value. For example, when
                // checked is true the label is the entry's TrueBitLabel. Any entry that is not a
                // bit entry shows the fixed FALSE text.
                if (DataEntry is ObjectDictionaryBitDataEntry bitData)
                {
                    return ToggleBitIsChecked ? bitData.TrueBitLabel : bitData.FalseBitLabel;
                }
                else
                {
                    return Resources.UCBitControlViewModel_ToggleButtonLabel_Bit___FALSE;
                }
            }
        }
        public bool ToggleBitIsChecked
        {
            get => toggleBitIsChecked;
            // Notification is raised on every set, even when the value is unchanged.
            set
            {
                toggleBitIsChecked = value;
                RaisePropertyChanged(nameof(ToggleBitIsChecked));
            }
        }

        public override string EntryName
        {
            get
            {
                // The format arguments are the name, the hex index, the hex subindex and the bit
                // number.
                if (DataEntry is ObjectDictionaryBitDataEntry data)
                    return string.Format(Resources.UCBitControlViewModel_EntryName__0____1_____2___Bit_____3_, data.Name, data.IndexAsHex, data.SubindexAsHex, data.BitIndex);
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The check compares label texts, not numbers. For example, Value 1 with a last-read bit
        /// of 0 compares TrueBitLabel against FalseBitLabel and yields true. It returns false while
        /// the system is disconnected or when the entry is not a bit entry.
        /// </summary>
        public bool HasDifference
        {
            get
            {
                if (!IsSystemConnected || dataEntryBase == null)
                    return false;

                if (dataEntryBase is ObjectDictionaryBitDataEntry)
                    return ToggleButtonLabel != ((ObjectDictionaryBitDataEntry)dataEntryBase).LastReadBitValue;
                else
                    return false;
            }
        }

        #region Commands

        /// <summary>
        /// Built anew on every get. The parameter carries the toggle's new checked state.
        /// </summary>
        public  RelayCommand<object> ToggleBitCommand => new(OnToggleBitCommand);

        public RelayCommand WriteValueCommand => new(OnWriteValueCommand);
        #endregion Commands
        #region Public method
        /// <summary>
        /// The entry is captured before the base call, because the base may switch DataEntry to
        /// another entry. If the entry changed, help data is reloaded only when its index or
        /// subindex differs from the parser's last parse. Otherwise the edited property key selects
        /// one branch. The labels are refreshed on every path.
        /// </summary>
        public override void OnCurrentCellChanged(object sender)
        {
            var pair = sender as KeyValuePair;
            var oldDataEntry = DataEntry as ObjectDictionaryBitDataEntry;
            base.OnCurrentCellChanged(sender);
            var currentDataEntry = DataEntry as ObjectDictionaryBitDataEntry;
            if (currentDataEntry != oldDataEntry)
            {
                if (currentDataEntry.Index != chmBitParser.Index || currentDataEntry.SubIndex != chmBitParser.SubIndex)
                {
                    // Parsing uses the new entry's own bit number, so its stored BitIndex is kept.
                    LoadChmData(currentDataEntry.Index, currentDataEntry.SubIndex, (byte)currentDataEntry.BitIndex);
                    currentDataEntry.BitDescription = chmBitParser.BitDescription;
                    currentDataEntry.FalseBitLabel = ChmFalseBitLabel;
                    currentDataEntry.TrueBitLabel = ChmTrueBitLabel;
                    RefreshProjectProperties();
                }
            }
            else if (pair.Key == EnumHelper.GetDescription(PropertiesType.BitNumber))
            {
                // Text that does not parse becomes -1, which the range check rejects. For example,
                // "abc" gives -1 and is ignored, while "5" reparses help for bit 5.
                var index = int.TryParse(pair.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var parsedIndex) ? parsedIndex : -1;
                if (currentDataEntry.BitIndex != index)
                {
                    // Only bits 0 to 31 are accepted, which matches the int shifts used when
                    // writing.
                    if (0 <= index && index < 32)
                    {
                        LoadChmData(currentDataEntry.Index, currentDataEntry.SubIndex, (byte)index);
                        currentDataEntry.BitDescription = chmBitParser.BitDescription;
                        currentDataEntry.FalseBitLabel = ChmFalseBitLabel;
                        currentDataEntry.TrueBitLabel = ChmTrueBitLabel;
                        // BitIndex is taken from the parser after parsing, keeping the entry and
                        // the parser in agreement.
                        currentDataEntry.BitIndex = chmBitParser.BitIndex;
                        ProjectService.HasChanged = true;
                        RaisePropertyChanged(nameof(EntryName));
                        RefreshProjectProperties();
                    }
                }
            }
            else if (pair.Key == EnumHelper.GetDescription(PropertiesType.Description)
                    && currentDataEntry.BitDescription != pair.Value)
            {
                currentDataEntry.BitDescription = pair.Value;
                ProjectService.HasChanged = true;
                RaisePropertyChanged(nameof(Description));
            }
            else if (pair.Key == EnumHelper.GetDescription(PropertiesType.BitFalseText)
                     && currentDataEntry.FalseBitLabel != pair.Value)
            {
                currentDataEntry.FalseBitLabel = pair.Value;
                ProjectService.HasChanged = true;
            }
            else if (pair.Key == EnumHelper.GetDescription(PropertiesType.BitTrueText)
                     && currentDataEntry.TrueBitLabel != pair.Value)
            {
                currentDataEntry.TrueBitLabel = pair.Value;
                ProjectService.HasChanged = true;
            }
            // Runs after every branch, so label text and checked state follow whatever was edited.
            ToggleLastReadValueLabel();
            ToggleBitButtonLabelState();
        }

        /// <summary>
        /// Pushes the bit entry's values into the property list. It does nothing for any other kind
        /// of entry.
        /// </summary>
        public override void RefreshProjectProperties()
        {
            if (DataEntry is ObjectDictionaryBitDataEntry data)
            {
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), data.BitDescription);
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Name), DataEntry.Name);
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntryIndex), data.IndexAsHex.ToString());
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex), data.SubindexAsHex.ToString());
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Type), DataEntry.ValueType.ToString());
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.HelpTopicIndex), ModuleEntry.HelpTopicIndex);
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.AutoRefresh), ModuleEntry.AutoRefresh.ToString());
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Visibility), EnumHelper.GetDescription(ModuleEntry.Accessibility));
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Editability), EnumHelper.GetDescription(ModuleEntry.Editability));
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitNumber), data.BitIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitTrueText), data.TrueBitLabel);
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitFalseText), data.FalseBitLabel);

                // We remove unit property, not used for bit widget
                _ = ModuleEntry.Properties.Remove(ModuleEntry.Properties.FirstOrDefault(x => x.Key ==
                    EnumHelper.GetDescription(PropertiesType.Unit)));

            }
        }
        #endregion Public method

        #region Private Method
        /// <summary>
        /// The parsed bit labels; a bit without labels in the help file gets the default text.
        /// </summary>
        private string ChmFalseBitLabel => string.IsNullOrEmpty(chmBitParser.FalseBitLabel)
            ? Resources.ObjectDictionaryBitDataEntry_falseBitLabel_FALSE
            : chmBitParser.FalseBitLabel;

        private string ChmTrueBitLabel => string.IsNullOrEmpty(chmBitParser.TrueBitLabel)
            ? Resources.ObjectDictionaryBitDataEntry_trueBitLabel_TRUE
            : chmBitParser.TrueBitLabel;

        /// <summary>
        /// All three coordinates are set before ParseCHM. Callers then read BitDescription,
        /// BitIndex and the labels from the parser.
        /// </summary>
        private void LoadChmData(ushort index, byte subIndex, byte bitNumber)
        {
            chmBitParser.Index = index;
            chmBitParser.SubIndex = subIndex;
            chmBitParser.BitIndex = bitNumber;
            chmBitParser.ParseCHM();
        }
        #region Commands Methods

        /// <summary>
        /// The command parameter is cast to bool. Only the local Value changes; the device is
        /// written separately by OnWriteValueCommand.
        /// </summary>
        private void OnToggleBitCommand(object state)
        {
            if (DataEntry is ObjectDictionaryBitDataEntry data)
            {
                data.Value = ((bool)state) ? 1 : 0;
                ProjectService.HasChanged = true;
                ToggleBitButtonLabelState();
            }
        }

        /// <summary>
        /// The write happens only when connected to firmware, the access is ReadWrite or WriteOnly,
        /// and the entry has no warnings or input error. When a condition other than the connection
        /// fails, the method returns silently.
        /// </summary>
        public void OnWriteValueCommand()
        {
            if (ModuleEntry.GetSystemDeviceConnectionState() == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
            {
                if (DataEntry is ObjectDictionaryBitDataEntry data)
                {
                    var access = data.Access;
                    if ((access == lanbenia.pnds.model.enums.ObjectAccess.ReadWrite
                        || access == lanbenia.pnds.model.enums.ObjectAccess.WriteOnly)
                        && !data.HasWarnings && !data.HasLocalError(ZenneTraErrorType.InputValueError))
                    {
                        // The whole object is read first so that the other bits keep their device
                        // values.
                        var deviceValue = ModuleEntry.GetZenneTraSystem().SystemDevice.ReadObject(data.Index, data.SubIndex);
                        var systemValue = deviceValue;
                        // For example, a device value of 0b1010 with Value 1 and bit 0 gives
                        // 0b1011. The same device value with Value 0 and bit 1 gives 0b1000.
                        if (data.Value == 1)
                        {
                            systemValue |= 1 << data.BitIndex;
                        }
                        else
                        {
                            systemValue &= ~(1 << data.BitIndex);
                        }

                        // The write is skipped when the bit already has the wanted state. The
                        // project is still marked as changed.
                        if (deviceValue != systemValue)
                        {
                            ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObjectDictionaryElement(data, systemValue);
                        }
                        ProjectService.HasChanged = true;
                    }
                }
            }
            else
            {
                DialogMessage.ShowWarning(Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected, Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
            }
        }

        /// <summary>
        /// The device is not read here. The bit at BitIndex of the cached LastReadValue is copied
        /// into Value; for example, LastReadValue 6 with bit 1 gives Value 1.
        /// </summary>
        public void OnReadValueCommand()
        {
            if (DataEntry is ObjectDictionaryBitDataEntry data)
            {
                if (data.Access == lanbenia.pnds.model.enums.ObjectAccess.ReadWrite
                    || data.Access == lanbenia.pnds.model.enums.ObjectAccess.WriteOnly)
                {
                    data.Value = IsBitSet(data.LastReadValue, data.BitIndex) ? 1 : 0;
                    ToggleLastReadValueLabel();
                    ToggleBitButtonLabelState();
                    RaisePropertyChanged(nameof(ToggleBitIsChecked));
                    RaisePropertyChanged(nameof(ToggleButtonLabel));
                    ProjectService.HasChanged = true;
                }
            }
        }
        #endregion Commands Methods

        #region Private methods
        private void ToggleLastReadValueLabel()
        {
            if (DataEntry is ObjectDictionaryBitDataEntry data)
            {
                var lastReadBitValue = IsBitSet(data.LastReadValue, data.BitIndex);
                // Stores the label text, not a bool, and HasDifference compares against this text.
                data.LastReadBitValue = lastReadBitValue ? data.TrueBitLabel : data.FalseBitLabel;
            }
        }
        private void ToggleBitButtonLabelState()
        {
            if (DataEntry is ObjectDictionaryBitDataEntry data)
            {
                // Any Value other than 1 counts as unchecked.
                ToggleBitIsChecked = data.Value == 1;
                RaisePropertyChanged(nameof(ToggleButtonLabel));
            }
        }
        /// <summary>
        /// Bit 31 is the sign bit of the int. C# masks the shift count to five bits, so pos 32
        /// would test bit 0.
        /// </summary>
        private bool IsBitSet(int b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        /// <summary>
        /// Flips the bit at pos; for example, ToggleBit(5, 1) returns 7.
        /// </summary>
        private int ToggleBit(int value, int pos)
        {
            return value = value ^ (1 << pos);
        }
        /// <summary>
        /// Takes a mask rather than a bit position; for example, TurnBitOn(4, 1) returns 5.
        /// </summary>
        public static int TurnBitOn(int value, int bitToTurnOn)
        {
            return value |= bitToTurnOn; ;
        }

        /// <summary>
        /// Also takes a mask; for example, TurnBitOff(7, 2) returns 5.
        /// </summary>
        public static int TurnBitOff(int value, int bitToTurnOff)
        {
            return value &= ~bitToTurnOff;
        }

        /// <summary>
        /// After base handling, a LastReadValue change refreshes the last-read label and a Value
        /// change refreshes the checked state. Only bit entries are refreshed.
        /// </summary>
        protected override void OnDataEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);
            if (e.PropertyName == nameof(ObjectDictionaryBitDataEntry.LastReadValue)
                && DataEntry is ObjectDictionaryBitDataEntry)
            {
                ToggleLastReadValueLabel();
            }
            else if (e.PropertyName == nameof(ObjectDictionaryBitDataEntry.Value) && DataEntry is ObjectDictionaryBitDataEntry)
            {
                ToggleBitButtonLabelState();
            }
        }

        #endregion Private methods

        #endregion Private Method

        # region Commands Methods

        /// <summary>
        /// Marks the value as safe, then refreshes the last-read label and notifies the bindings.
        /// </summary>
        public void OnValidationCheckCommand()
        {
            IsSafeValue = true;
            ToggleLastReadValueLabel();
            RaisePropertyChanged(nameof(IsSafeValue));
            RaisePropertyChanged(nameof(ToggleButtonLabel));
        }
        /// <summary>
        /// The counterpart of OnValidationCheckCommand: it clears the safe flag and refreshes the
        /// same way.
        /// </summary>
        public void OnUnValidationCheckCommand()
        {
            IsSafeValue = false;
            ToggleLastReadValueLabel();
            RaisePropertyChanged(nameof(IsSafeValue));
            RaisePropertyChanged(nameof(ToggleButtonLabel));
        }

        # endregion Commands Methods

    }
}
