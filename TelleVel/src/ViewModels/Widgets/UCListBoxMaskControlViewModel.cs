/*
 * Drives a widget that shows one object dictionary entry as a pick list, where only a masked and
 * shifted bit field of the device word is shown and written. The constructor turns any plain
 * dictionary element into a masked list entry, and RefreshProjectProperties then syncs the mask,
 * shift and button entries between that entry and the module's property grid. Grid edits arrive
 * through OnCurrentCellChanged and update the entry, which changes what LastReadValue extracts
 * from the last read word and maps to a list label. OnWriteValueCommand merges the selected item
 * into the last read word and sends it to the device, while OnReadValueCommand selects the item
 * that matches the last read value. The Button1 property opens the item editor dialog that the
 * constructor registers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DeviceObjectDictionary;
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Controls.Dialogs;
using TelleVel.Data;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Messages;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lanbenia.techbase.numeric;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;


namespace TelleVel.ViewModels.Widgets
{
  /// <summary>
  /// View model for the masked list widget; it also acts as the dialog content for editing list
  /// items, which is why it raises CloseRequested.
  /// </summary>
  public class UCListBoxMaskControlViewModel : UCBaseOdViewModel, IDialogRequestClose, IWriteValue

  {
    #region local members

    private readonly IDialogService dialogService;
    private readonly IProjectService _projectService;

    /// <summary>
    /// Hex format widths chosen by the OD format property in LastReadValue; OnReadValueCommand
    /// tries all three when matching list keys.
    /// </summary>
    private const string formatInt_X8 = "X8";
    private const string formatInt_X4 = "X4";
    private const string formatInt_X2 = "X2";
    #endregion local members

    #region constructor

    /// <summary>
    /// Ensures DataEntry is an ObjectDictionaryMaskedListDataEntry before anything else runs,
    /// because every later member only acts when that type is present.
    /// </summary>
    public UCListBoxMaskControlViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel) : base(moduleEntry, parentViewModel)
    {
      if (moduleEntry.DataEntry is ObjectDictionaryMaskedListDataEntry)
      {
        // nothing to do
      }
      else if (moduleEntry.DataEntry is IObjectDictionaryElement dataEntry)
        {
          // disconnect from the old dataEntry
          DataEntry.PropertyChanged -= this.OnDataEntryPropertyChanged;

          // Create new data entry and copy properties
          var newDataEntry =
            new ObjectDictionaryMaskedListDataEntry()
            {
              ListItems = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair>(),
              Index = dataEntry.Index,
              IsSafeValue = dataEntry.IsSafeValue,
              LastReadValue = dataEntry.GetLastReadValueAsInt(),
              ParentDataEntryName = dataEntry.ParentDataEntryName,
              SubIndex = dataEntry.SubIndex,
              TemplateValue = dataEntry.GetTemplateValueAsInt(),
              Value = dataEntry.GetValueAsInt(),
              ValueAsString = dataEntry.GetValueAsInt().ToString(),
              Access = dataEntry.Access,
              DataEntryType = (dataEntry as DataEntryBase).DataEntryType,
              Name = dataEntry.Name,
              Unit = (dataEntry as DataEntryBase).Unit,
              ValueType = dataEntry.ValueType,
              Accessibility = (dataEntry as DataEntryBase).Accessibility,
              Editability = (dataEntry as DataEntryBase).Editability,
              IsEditable = (dataEntry as DataEntryBase).IsEditable,
              IsVisible = (dataEntry as DataEntryBase).IsVisible,
              OwnerID = (dataEntry as DataEntryBase).OwnerID,
              Owner = (dataEntry as DataEntryBase).Owner,
              Parent = (dataEntry as DataEntryBase).Parent,
              // new fields
              BitMask = dataEntry.ValueType.BitMask(),
              BitMaskDescription = string.Empty,
              BitShift = 0
            };
          
          // Keeps the original ID so the new entry still refers to the same dictionary object.
          newDataEntry.SetID(dataEntry.ID);
          moduleEntry.DataEntry = newDataEntry;
          this.DataEntry  = moduleEntry.DataEntry;
        }
      ViewModelLocator _angularWidget = new ViewModelLocator();
      _projectService = _angularWidget.GlobalProjectService;
      dialogService = _angularWidget.GlobalDialogService;
      // Maps this view model to SimpleDialogWindow so OnButtonClickCommand can show it as a
      // dialog.
      dialogService.Register<UCListBoxMaskControlViewModel, SimpleDialogWindow>();

      // Closes the dialog with a true result.
      FinishCommand = new ActionDlgCommand(p =>
      {
        CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
      });
      // Runs after the entry swap so the grid reflects the masked entry's mask and shift.
      this.RefreshProjectProperties();
    }
    #endregion constructor

    #region public events
    public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;
    #endregion public events

    #region public properties  

    public ICommand FinishCommand { get; }
    /// <summary>
    /// Each access builds a new command bound to OnWriteValueCommand.
    /// </summary>
    public RelayCommand WriteValueCommand
    {
      get
      {
        return new RelayCommand(OnWriteValueCommand, false);
      }
    }

    public RelayCommand<object> ButtonClickCommand
    {
      get
      {
        return new RelayCommand<object>(OnButtonClickCommand, false);
      }
    }
    #endregion public properties

    /// <summary>
    /// True only while connected and when the label shown for the last read value differs from the
    /// selected item's value text; with no selection it is false.
    /// </summary>
    public bool HasDifference
    {
      get
      {
        if (!IsDeviceConnected)
          return false;

        if (DataEntry is ObjectDictionaryMaskedListDataEntry)
        {
          var selectedItem = ((ObjectDictionaryMaskedListDataEntry)DataEntry).SelectedValueItem;
          return selectedItem != null && this.LastReadValue != selectedItem.Value;
        }

        return false;
      }
    }
    /// <summary>
    /// Connected means an adapter and a current system exist and the device state is anything other
    /// than DeviceConnectedToNone.
    /// </summary>
    private bool IsDeviceConnected
    {
      get
      {
        if (_projectService.CommService.Adapter == null || _projectService.CurrentSystem == null) return false;
        if (_projectService.CurrentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToNone)
          return false;
        return true;
      }
    }

    /// <summary>
    /// Mask text from the module properties; if that property is missing, it falls back to the
    /// value type's maximum as hex. Callers parse it with Convert.ToUInt32 base 16, which accepts
    /// an optional 0x prefix.
    /// </summary>
    public string BitMask
    {
      get
      {
        var item =
          this.ModuleEntry.Properties.FirstOrDefault(
            i => i.Key == (EnumHelper.GetDescription(PropertiesType.BitMask)));
        if (item != null)
        {
          // \:: get bit mask from the value in the properties
          return item.Value;
        }
        else
        {
          // \:: compute the bit mask 
          return DataEntry.ValueType.MaxValueAsHexString();
        }
      }
    }

    /// <summary>
    /// Shift from the module properties, or 0 when absent; a non-numeric value makes
    /// Convert.ToInt32 throw.
    /// </summary>
    public int BitShift
    {
      get
      {
        var item =
          this.ModuleEntry.Properties.FirstOrDefault(
            i => i.Key == (EnumHelper.GetDescription(PropertiesType.BitShift)));
        return (item != null) ? Convert.ToInt32(item.Value) : 0;
      }
    }

    /// <summary>
    /// The last read value as displayed text.
    /// </summary>
    public string LastReadValue
    {
      // Needs an ODFormat property to exist, since First throws when none matches.
      get
      {
        string safeLastReadValue = string.Empty;
        if (DataEntry is ObjectDictionaryMaskedListDataEntry)
        {
          ObjectEntryDataType dataType = ((ObjectDictionaryMaskedListDataEntry)DataEntry).ValueType;

          var format = string.Empty;
          var prefix = string.Empty;
          var formatEnumDescription = this.ModuleEntry.Properties.First(i => i.Key == (EnumHelper.GetDescription(PropertiesType.ODFormat)))
            .Value;
          var propertyOd = EnumHelper.GetValueFromDescription<ODFormatEnum>(formatEnumDescription);
          // HEX pads to 8 digits, Binary to 2 and Int to 4; any other format leaves the extracted
          // number in plain decimal.
          switch (propertyOd)
          {
            case ODFormatEnum.HEX:
              format = formatInt_X8;
              break;
            case ODFormatEnum.Binary:
              format = formatInt_X2;
              break;
            case ODFormatEnum.Int:
              format = formatInt_X4;
              break;
            default:
              format = string.Empty;
              break;
          }

          switch ((ObjectEntryDataType)dataType)
          {

            case ObjectEntryDataType.I8:
            case ObjectEntryDataType.I16:
            case ObjectEntryDataType.I32:
            case ObjectEntryDataType.U8:
            case ObjectEntryDataType.U16:
            case ObjectEntryDataType.U32:
              // Extracts the field as (lastRead & (mask << shift)) >> shift, since << binds
              // tighter than &. For example, last read 0x1234, mask 0xF and shift 4 give 0x1234 &
              // 0xF0 = 0x30, then 3. It uses the entry's BitShift, not the BitShift property.
              safeLastReadValue = ((((ObjectDictionaryMaskedListDataEntry)DataEntry).GetLastReadValueAsInt() & Convert.ToUInt32(this.BitMask, 16) << ((ObjectDictionaryMaskedListDataEntry)DataEntry).BitShift) >> ((ObjectDictionaryMaskedListDataEntry)DataEntry).BitShift).ToString();
              break;
            case ObjectEntryDataType.VS:
              safeLastReadValue = (DataEntry as IObjectDictionaryElement).GetValueAsString();
              break;
            default:
              safeLastReadValue = string.Empty;
              break;
          }

          long numericLastReadValue;
          // Formatting only applies when a width was chosen and the text is numeric, so VS strings
          // stay unchanged unless they parse as a number. With X2, the 3 above becomes "03" inside
          // the prepadded hex resource format.
          if (!string.IsNullOrEmpty(format) && long.TryParse(safeLastReadValue, out numericLastReadValue))
          {
            safeLastReadValue = string.Format(
              Resources.prepadded_hex_string__0x_0_,
              numericLastReadValue.ToString(format));
          }

          // The formatted text is looked up as a list key, and the matching item's value is the
          // label shown.
          if (DataEntry is ObjectDictionaryMaskedListDataEntry)
            foreach (KeyValuePair keyValue in ((ObjectDictionaryMaskedListDataEntry)DataEntry).ListItems)
              if (keyValue.Key == safeLastReadValue)
                return keyValue.Value;

        }


        // With no matching key, a help text that quotes the raw extracted value is returned
        // instead.
        return Resources.ucDropDown_help_tooltip_prefix + " '" +
               safeLastReadValue + "'. " +
               Resources.ucDropDown_help_tooltip_suffix + ".";
      }
    }

    public override void RefreshProjectProperties()
    {
      // Perform Refresh from base class
      base.RefreshProjectProperties();

      // Sets up the Button1 property that opens the item editor.
      var itemsButtonCaption = BaseControlViewModel.editItemsButtonCaption;
      UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Button1), itemsButtonCaption);

      var dataEntry = DataEntry as ObjectDictionaryMaskedListDataEntry;
      if (dataEntry != null)
      {
        // A nonzero mask on the entry overwrites the grid value; a zero mask leaves the grid (or
        // the type-maximum fallback) as the source.
        if (dataEntry.BitMask != 0)
        {
          UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask), string.Format(Resources.prepadded_hex_string__0x_0_, dataEntry.BitMask.ToString(Resources.String_Format_X)));
        }

        UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitShift), dataEntry.BitShift.ToString());
        try
        {
          // Reads the mask back from the grid text into the entry, so for a zero mask the grid
          // value wins. Unparsable text sets the mask to 0.
          dataEntry.BitMask = Convert.ToUInt32(this.BitMask, 16);
        }
        catch
        {
          dataEntry.BitMask = 0;
        }
        UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMaskDescription), dataEntry.BitMaskDescription.ToString());
        // Removes the ObjectType property from the grid for this widget.
        this.ModuleEntry.Properties.Remove(this.ModuleEntry.Properties.FirstOrDefault(x => x.Key == EnumHelper.GetDescription(PropertiesType.ObjectType)));
      }

      RaisePropertyChanged("BitMask");
      RaisePropertyChanged("BitShift");
      RaisePropertyChanged("Description");

    }


    /// <summary>
    /// Handles Button1 here and defers every key to the base afterwards. An existing Button1 entry
    /// is forced to a button type showing the edit caption, whatever value is passed, while a
    /// missing one is added with the given value.
    /// </summary>
    public override void UpdatePropertyValueByKey(string key, string value)
    {
      var propertyWithKey = ModuleEntry.Properties.FirstOrDefault(i => i.Key == (key));

      if (propertyWithKey != null)
      {
        var propertyIndex = this.ModuleEntry.Properties.IndexOf(propertyWithKey);

        if (key == EnumHelper.GetDescription(PropertiesType.Button1))
        {
          var buttonProperty = this.ModuleEntry.Properties[propertyIndex] as ButtonPropertyKeyValuePair;
          if (buttonProperty != null)
          {
            buttonProperty.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.Button);
            buttonProperty.Value = BaseControlViewModel.editItemsButtonCaption;
          }
        }
      }
      else
      {
        if (key == EnumHelper.GetDescription(PropertiesType.Button1))
        {
          this.ModuleEntry.Properties.Add(new ButtonPropertyKeyValuePair()
          {
            Key = key,
            Value = value,
            PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.Button)
          });
        }
      }

      base.UpdatePropertyValueByKey(key, value);
    }


    /// <summary>
    /// Applies a grid edit to the masked entry by key and raises LastReadValue so the shown label
    /// follows the new mask, shift or format.
    /// </summary>
    public override void OnCurrentCellChanged(object sender)
    {
      base.OnCurrentCellChanged(sender);

      var changedProperyKeyValue = sender as KeyValuePair;
      if (changedProperyKeyValue != null)
      {
        var safeDataEntry = DataEntry as ObjectDictionaryMaskedListDataEntry;
        if (safeDataEntry != null)
        {
          if (EnumHelper.GetDescription(PropertiesType.BitMask) == (changedProperyKeyValue.Key))
          {
            try
            {
              // Try to convert value in string
              uint val;
              // Strips the hex prefix resource and parses as hex; for example "0xF0" becomes 240.
              if (uint.TryParse(changedProperyKeyValue.Value.Replace(Resources.hex_string_prefix__0x, ""), NumberStyles.HexNumber, null, out val))
              {
                safeDataEntry.BitMask = val;
                this.ProjectService.HasChanged = true;

                RaisePropertyChanged("BitMask");
              }
              else
              {
                // If incorrect input string revert back to original value:
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask),
                                         string.Format(
                                             Resources.prepadded_hex_string__0x_0_,
                                             safeDataEntry.BitMask.ToString(Resources.String_Format_X)));
                // This exception is not an OverflowException, so it leaves the method and the
                // LastReadValue notification below is skipped.
                throw new InvalidCastException(Resources.Led8ActualValuesControlViewModel_OnCurrentCellChanged_Invalid_format__Please_use_HEX_formating_);
              }
            }
            catch (OverflowException ex)
            {
              MessageBoxHelper.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.None);
              UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitMask), safeDataEntry.BitMask.ToString());
            }

            RaisePropertyChanged("LastReadValue");
          }

          if (EnumHelper.GetDescription(PropertiesType.BitShift) == (changedProperyKeyValue.Key))
          {
            int shift;
            // A non-integer shift is not applied; the grid cell is reset to the entry's current
            // shift.
            if (int.TryParse(changedProperyKeyValue.Value, out shift))
            {
              safeDataEntry.BitShift = shift;
              this.ProjectService.HasChanged = true;
            }
            else
            {
              UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.BitShift), safeDataEntry.BitShift.ToString());
            }

            RaisePropertyChanged("BitShift");
            RaisePropertyChanged("LastReadValue");
          }

          // The format only changes the padding LastReadValue uses, so it only needs a refresh.
          if (EnumHelper.GetDescription(PropertiesType.ODFormat) == (changedProperyKeyValue.Key))
          {
            RaisePropertyChanged("LastReadValue");
          }
        }
      }

    }

    /// <summary>
    /// Writes only when connected to firmware, the entry is writable (WriteOnly or ReadWrite) and
    /// has no warnings; with a read-only entry or warnings it does nothing but raise HasDifference.
    /// </summary>
    public void OnWriteValueCommand()
    {
      if (ModuleEntry.GetSystemDeviceConnectionState() == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
      {
        if (DataEntry is ObjectDictionaryMaskedListDataEntry)
        {
          {
            var safeDataEntry = DataEntry as ObjectDictionaryMaskedListDataEntry;
            if ((safeDataEntry.Access == ObjectAccess.WriteOnly
                 || safeDataEntry.Access == ObjectAccess.ReadWrite) && !safeDataEntry.HasWarnings)
            {
              if (safeDataEntry.SelectedValueItem == null)
              {
                DialogMessage.ShowWarning(
                  Resources.UCListBoxMaskControlViewModel_OnWriteValueCommand_Invalid_value,
                  Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
                return;
              }
              int intVal;
              try
              {
                // A key with the hex prefix is turned into decimal text first, so "0x0A" becomes
                // "10" before ConvertValueFromString.
                var keyAsString = safeDataEntry.SelectedValueItem.Key.StartsWith(Resources.hex_string_prefix__0x)
                  ? Convert.ToUInt32(safeDataEntry.SelectedValueItem.Key, 16).ToString()
                  : safeDataEntry.SelectedValueItem.Key;
                intVal = safeDataEntry.ConvertValueFromString(keyAsString);
              }
              catch
              {
                // A key that can't be converted marks the entry with an input error and returns
                // before HasDifference is raised.
                safeDataEntry.SetError(ZenneTraErrorType.InputValueError);
                return;
              }

              safeDataEntry.ClearError(ZenneTraErrorType.InputValueError);
              if (safeDataEntry.SelectedValueItem != null)
              {
                // The new Value comes from BinaryConvertor.ModifyValueWithBitMask, given the last
                // read word, the selected field value, the mask parsed from the BitMask property
                // and the entry's shift; that Value is then written to the device.
                var value = safeDataEntry.GetLastReadValueAsInt();
                safeDataEntry.Value =
                  (int)BinaryConvertor.ModifyValueWithBitMask((uint)value, intVal, Convert.ToUInt32(this.BitMask, 16),
                                                              safeDataEntry.BitShift);
                this.ProjectService.HasChanged = true;
                this.ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObjectDictionaryElement(safeDataEntry, safeDataEntry.GetValueAsInt());
              }
              else
                DialogMessage.ShowWarning(
                  Resources.UCListBoxMaskControlViewModel_OnWriteValueCommand_Invalid_value,
                  Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
            }
          }
        }
      }
      else
      {
        DialogMessage.ShowWarning(Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected,
                                  Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
      }

      this.RaisePropertyChanged("HasDifference");
    }

    /// <summary>
    /// Copies the last read word into Value for writable entries and selects the list item whose
    /// key matches it.
    /// </summary>
    public void OnReadValueCommand()
    {
      if (DataEntry is ObjectDictionaryMaskedListDataEntry)
      {
        var safeDataEntry = DataEntry as ObjectDictionaryMaskedListDataEntry;

        if (safeDataEntry.Access == ObjectAccess.WriteOnly
            || safeDataEntry.Access == ObjectAccess.ReadWrite)
        {
          var val = safeDataEntry.LastReadValue;
          safeDataEntry.Value = val;
          // Select the item from the list depending on written value. If display style is hex, then the numeric value will be different then if the display mode is int
          var item = safeDataEntry.ListItems.FirstOrDefault(x => x.Key == val.ToString() ||
                                                        x.Key == string.Format(Resources.prepadded_hex_string__0x_0_, val.ToString(formatInt_X2))
                                                        || x.Key == string.Format(Resources.prepadded_hex_string__0x_0_, val.ToString(formatInt_X4))
                                                         || x.Key == string.Format(Resources.prepadded_hex_string__0x_0_, val.ToString(formatInt_X8))
                                                         );

          if (item != null)
          {
            safeDataEntry.SelectedValueItem = item;
            safeDataEntry.ValueToSet = item.Key;
          }

          // The project is marked changed even when no item matched.
          this.ProjectService.HasChanged = true;
        }
      }
    }

    public void OnValidationCheckCommand()
    {
      this.IsSafeValue = true;
    }

    public void OnUnValidationCheckCommand()
    {
      this.IsSafeValue = false;
    }

    /// <summary>
    /// Only the Button1 parameter opens the modal item editor, using the window registered in the
    /// constructor.
    /// </summary>
    private void OnButtonClickCommand(object parameter)
    {
      var content = parameter as string;
      if (content != null && content == EnumHelper.GetDescription(PropertiesType.Button1))
      {
        // Open dialog for editing integer items
        if (dialogService.ShowDialog(this).HasValue
            && DataEntry is ObjectDictionaryListDataEntry)
        {
          ProjectService.HasChanged = true;
          this.RaisePropertyChanged("DataEntry");
        }
      }
    }
    /// <summary>
    /// Changes to the entry's last read value or to its pending ValueToSet are both re-raised as
    /// LastReadValue so the bound label is recomputed.
    /// </summary>
    protected override void OnDataEntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.OnDataEntryPropertyChanged(sender, e);
      if (e.PropertyName == "LastReadValue")
      {
        this.RaisePropertyChanged("LastReadValue");
      }
      else if (e.PropertyName == "ValueToSet")
      {
        this.RaisePropertyChanged("LastReadValue");
      }
    }
  }
}
