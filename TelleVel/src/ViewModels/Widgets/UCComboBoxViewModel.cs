/*
 * Presents an object-dictionary element as a drop-down list and also serves as the view model of
 * the dialog that edits that list. The constructor turns a plain object-dictionary element into a
 * list entry. It fills the items from the CHM list parser, copies the element's fields, registers
 * the dialog window and builds the finish command. LastReadValue formats the last read number by
 * the ODFormat property and the value type, then looks that text up among the item keys to show
 * its description. The write and read commands move the selected or last read value into Value.
 * The change callbacks re-raise LastReadValue so the view refreshes.
 */
using GalaSoft.MvvmLight.CommandWpf;
using TelleVel.Controls.Dialogs;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

#region Global Directives

using GalaSoft.MvvmLight;
using TelleVel.Utils.ChmParser;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Documents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.techbase.general;
using Nlc;

#endregion Global Directives

namespace TelleVel.ViewModels.Widgets
{
    #region Dialog Module
    public class UCComboBoxViewModel : UCBaseOdViewModel, IDialogRequestClose, IWriteValue
    {
	    /// <summary>
	    /// Set once in the constructor from the view model locator and used by OnButtonClickCommand
	    /// to open this view model as a dialog.
	    /// </summary>
	    private readonly IDialogService dialogService = null;
	    /// <summary>
	    /// Keeps Index and SubIndex between calls; after ParseCHM its Values supply the list items
	    /// for the converted entry.
	    /// </summary>
	    private readonly IChmListParser chmListParser = new ChmListParser();

        #region Constructors

        public UCComboBoxViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel)
	        : base(moduleEntry, parentViewModel)
        {
	        // A list entry already carries its items and is kept as it is; any other
	        // object-dictionary element is replaced by a list entry built from it.
	        if (moduleEntry.DataEntry is ObjectDictionaryListDataEntry)
	        {
		        // do nothing, because already a dropdown entry
	        }
	        else if (moduleEntry.DataEntry is IObjectDictionaryElement odEntry)
	        {
		        // Parses first so that chmListParser.Values holds the items before the new entry
		        // below reads them.
		        LoadChmData(odEntry.Index, odEntry.SubIndex, 0);
		        // Detaches the change handler from the entry about to be replaced, so changes on
		        // the discarded element no longer reach this view model.
		        DataEntry.PropertyChanged -= OnDataEntryPropertyChanged;
		        // When the parser yields null Values the list starts empty. The element must also
		        // be a DataEntryBase, otherwise the as casts give null and reading their members
		        // throws.
		        ObjectDictionaryListDataEntry newEntry = new ObjectDictionaryListDataEntry()
		        {
			        ListItems = new ObservableCollection<KeyValuePair>(chmListParser.Values ?? new ReadOnlyCollection<KeyValuePair>(new List<KeyValuePair>())),
					Index = odEntry.Index,
					IsSafeValue = odEntry.IsSafeValue,
					LastReadValue = odEntry.GetLastReadValueAsInt(),
					ParentDataEntryName = odEntry.ParentDataEntryName,
					SubIndex = odEntry.SubIndex,
					TemplateValue = odEntry.GetTemplateValueAsInt(),
					Value = odEntry.GetValueAsInt(),
					ValueAsString = odEntry.GetValueAsString(),
					Access = odEntry.Access,
					DataEntryType = (odEntry as DataEntryBase).DataEntryType,
					Name = odEntry.Name,
					Unit = (odEntry as DataEntryBase).Unit,
					ValueType = odEntry.ValueType,
					Accessibility = (odEntry as DataEntryBase).Accessibility,
					Editability = (odEntry as DataEntryBase).Editability,
					IsEditable = (odEntry as DataEntryBase).IsEditable,
					IsVisible = (odEntry as DataEntryBase).IsVisible,
					OwnerID = (odEntry as DataEntryBase).OwnerID,
					Owner = (odEntry as DataEntryBase).Owner,
					Parent = (odEntry as DataEntryBase).Parent
		        };
		        // Copies the ID so the new list entry keeps the identity of the element it
		        // replaces.
		        newEntry.SetID(odEntry.ID);
		        moduleEntry.DataEntry = newEntry;
		        ModuleEntry = moduleEntry;
	        }

	        dialogService = viewModelLocator.GlobalDialogService;
	        // Maps this view model type to SimpleDialogWindow so that
	        // ShowDialog<UCComboBoxViewModel> in OnButtonClickCommand can find a window; it runs
	        // for every instance.
	        dialogService.Register<UCComboBoxViewModel, SimpleDialogWindow>();

			FinishCommand = new ActionDlgCommand(p =>
			{
				// Closes the dialog with a true result; OnButtonClickCommand treats any non-null
				// result as a change.
				CloseRequested?.Invoke(this, new DialogCloseRequestEventArgs(true));
			});

			// Runs after the entry swap, so the editor button property lands in the properties of
			// the final module entry.
			RefreshProjectProperties();
		}
        
        public event EventHandler<DialogCloseRequestEventArgs> CloseRequested;
        
        #endregion Constructors

        #region Class Properties

        /// <summary>
        /// Formats the last read value and returns the description of the list item whose key
        /// matches exactly. The raw int is first narrowed to the element's value type: a U8 with a
        /// last read of 300 becomes 44. With no list entry or no matching key, it returns the
        /// tooltip text quoting the formatted string.
        /// </summary>
        public string LastReadValue
        {
	        get
	        {
		        string stVauleStringToParse = string.Empty;
		        string stDescriptiveText;
		        if (DataEntry is ObjectDictionaryListDataEntry dataEntry)
		        {
			        var valueType = (DataEntry as IObjectDictionaryElement).ValueType;
			        string explanatoryText = string.Empty;
			        // First throws InvalidOperationException if the module entry has no ODFormat
			        // property.
			        var numberFormat = ModuleEntry.Properties.First(i => i.Key ==
						(EnumHelper.GetDescription(PropertiesType.ODFormat))).Value;

					// Only the three hex formats select a format string; any other format leaves
					// it empty and the number is written in plain decimal.
					var odDisplayFormat = EnumHelper.GetValueFromDescription<ODFormatEnum>(numberFormat);
			        switch (odDisplayFormat)
			        {
						case ODFormatEnum.HEX2:
							explanatoryText = Resources.UCComboBoxViewModel_LastReadValue_X8;
							break;
				        case ODFormatEnum.HEX4:
					        explanatoryText = Resources.UCComboBoxViewModel_LastReadValue_X2;
							break;
				        case ODFormatEnum.Hex8:
					        explanatoryText = Resources.UCComboBoxViewModel_LastReadValue_X4;
							break;
				        default:
					        explanatoryText = string.Empty;
							break;
			        }
			        // The cast picks the width and sign the format works on, and casts to narrower
			        // types wrap rather than throw. VS entries take the current value string
			        // instead of the last read number.
			        switch (valueType)
			        {
				        case DeviceObjectDictionary.ObjectEntryDataType.U8:
					        stVauleStringToParse = ((Byte)(DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.U16:
					        stVauleStringToParse = ((UInt16)(DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.U32:
					        stVauleStringToParse = ((UInt32)(DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.I8:
					        stVauleStringToParse = ((SByte)(DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.I16:
					        stVauleStringToParse = ((Int16)(DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.I32:
					        stVauleStringToParse = ((DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
				        case DeviceObjectDictionary.ObjectEntryDataType.REAL32:
					        stVauleStringToParse = ((DataEntry as IObjectDictionaryElement).GetLastReadValueAsInt()).ToString(explanatoryText);
					        break;
						case DeviceObjectDictionary.ObjectEntryDataType.VS:
							stVauleStringToParse = (DataEntry as IObjectDictionaryElement).GetValueAsString();
							break;
						default:
							stVauleStringToParse = string.Empty;
							break;
			        }

			        // Only hex-formatted text gets the prefix resource wrapped around it, so
			        // decimal keys are compared bare.
			        if (!string.IsNullOrEmpty(explanatoryText))
			        {
				        stVauleStringToParse = string.Format(Resources.prepadded_hex_string__0x_0_, stVauleStringToParse);
			        }
					// With duplicate keys the first match in list order wins.
					foreach(KeyValuePair item in dataEntry.ListItems)
					{
						if(item.Key == stVauleStringToParse)
						{
							stDescriptiveText = item.Value;
							return stDescriptiveText;
						}
					}
				}
		        stDescriptiveText = Resources.ucDropDown_help_tooltip_prefix + " '" + stVauleStringToParse + "'. " + Resources.ucDropDown_help_tooltip_suffix + ".";
		        return stDescriptiveText;
	        }
        }
        #endregion Class Properties

        #region Commands
        public ICommand FinishCommand { get; }
        /// <summary>
        /// Each get builds a new RelayCommand instance, as does ButtonClickCommand below.
        /// </summary>
        public RelayCommand WriteValueCommand { get { return new RelayCommand(new Action(OnWriteValueCommand), false); } }
        public RelayCommand<Object> ButtonClickCommand { get { return new RelayCommand<object>(OnButtonClickCommand, false); } }

        #endregion Commands

        #region Command Methods

        #region RefreshProjectProperties

        public override void RefreshProjectProperties()
		{
			base.RefreshProjectProperties();
			// Makes sure the editor-text property exists as a button showing the edit caption
			// after the base refresh.
			UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.IDLCodeEditorText), editItemsButtonCaption);
        }

        /// <summary>
        /// For an existing editor-text key, the entry is retyped as a button and given
        /// editItemsButtonCaption rather than the value argument. A missing key is added only when
        /// it is the editor-text key. Every other key is left to the base method, which runs in all
        /// cases.
        /// </summary>
        public override void UpdatePropertyValueByKey(string key, string value)
        {
            KeyValuePair tempDescriptionKeyValuePair = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
            if (tempDescriptionKeyValuePair != null)
            {
                int descriptionIndex = ModuleEntry.Properties.IndexOf(tempDescriptionKeyValuePair);

                if (key == EnumHelper.GetDescription(PropertiesType.IDLCodeEditorText))
                {
                    // The property is changed only when it already is a
                    // ButtonPropertyKeyValuePair; a plain pair with this key stays as it is.
                    var btnprop = ModuleEntry.Properties[descriptionIndex] as ButtonPropertyKeyValuePair;
                    if (btnprop != null)
                    {
                        btnprop.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.Button);
                        btnprop.Value = editItemsButtonCaption;
                    }
                }

            }
            else
            {
                if (key == EnumHelper.GetDescription(PropertiesType.IDLCodeEditorText))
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
        #endregion RefreshProjectProperties

        /// <summary>
        /// Fires every time a grid cell is changed
        /// </summary>
        public override void OnCurrentCellChanged(object sender)
        {
            base.OnCurrentCellChanged(sender);
            var keyValue = sender as KeyValuePair;
            if (keyValue != null)
            {
                // A changed display format changes the key text that LastReadValue searches for,
                // so it is re-evaluated.
                if (EnumHelper.GetDescription(PropertiesType.ODFormat) == (keyValue).Key)
                {
                    RaisePropertyChanged("LastReadValue");
                }

                // Changes to the editor file path or content re-raise SelectedValueItem, but only
                // for list entries.
                if(EnumHelper.GetDescription(PropertiesType.IDLCodeEditorFilePath) == keyValue.Key
					|| EnumHelper.GetDescription(PropertiesType.IDLCodeEditorFileContent) == keyValue.Key)
                {
					if(DataEntry is ObjectDictionaryListDataEntry dataEntry)
                    {
	                    RaisePropertyChanged("SelectedValueItem");
                    }
                }
            }
        }

        /// <summary>
        /// Writes only while the device is connected to firmware. Writing also requires a selected
        /// item, read-write or write-only access, no warnings and no input-value error. Otherwise
        /// nothing happens, with no message.
        /// </summary>
        public void OnWriteValueCommand()
        {
	        if (ProjectService.CurrentSystem.SystemDevice.ConnectionState == DeviceConnectionStateInfo.DeviceConnectedToFirmware)
	        {
					if (DataEntry is ObjectDictionaryListDataEntry)
                    {   // we have a combobox
                        var de = DataEntry as ObjectDictionaryListDataEntry;
                        if (de.SelectedValueItem != null && (de.Access == ObjectAccess.ReadWrite || de.Access == ObjectAccess.WriteOnly) && !de.HasWarnings && !de.HasLocalError(Models.Enums.ZenneTraErrorType.InputValueError))
                        {
                            string key = (de.SelectedValueItem as KeyValuePair).Key;
                            int numeralBase = 10;
                            // Keys holding the hex prefix resource are parsed in base 16, all
                            // others in base 10; key "12" gives 12. A key that is not a number
                            // makes Convert.ToInt32 throw FormatException. Hex keys of 0x80000000
                            // and above come out negative.
                            if (key.Contains(Resources.hex_string_prefix__0x))
                            {
                                numeralBase = 16;
                            }
                            // Value is updated before the write, so GetValueAsInt hands the device
                            // the just-parsed number.
                            de.Value = Convert.ToInt32(key, numeralBase);
                            ProjectService.HasChanged = true;
                            ModuleEntry.GetZenneTraSystem().SystemDevice.WriteObjectDictionaryElement(de, de.GetValueAsInt());
                        }
                }
	        }
	        else {
		        // This is the only feedback path, and it is taken only when the device is not
		        // connected.
		        DialogMessage.ShowWarning(TelleVel.Properties.Resources.UCTextBoxViewModel_OnWriteValueCommand_Device_is_not_connected, TelleVel.Properties.Resources.UCTextBoxViewModel_OnWriteValueCommand_Write_value);
	        }
        }

        /// <summary>
        /// Copies the last read value back into Value under the same selection and access check as
        /// writing, but without checking the connection.
        /// </summary>
        public void OnReadValueCommand()
        {
            if (DataEntry is ObjectDictionaryListDataEntry)
            {// we have a combobox
                var de = DataEntry as ObjectDictionaryListDataEntry;
                if (de.SelectedValueItem != null && (de.Access == ObjectAccess.ReadWrite || de.Access == ObjectAccess.WriteOnly))
                {
					de.Value = de.LastReadValue;
					ProjectService.HasChanged = true;
                }
            }
        }
        #endregion Command Methods

        #region Additional Class Methods

        /// <summary>
        /// Index and SubIndex must be set before ParseCHM, because the parser reads them from its
        /// own state.
        /// </summary>
        private void LoadChmData(ushort index, byte subIndex, byte bitNumber)
        {
	        chmListParser.Index = index;
	        chmListParser.SubIndex = subIndex;
	        chmListParser.ParseCHM();
        }

        /// <summary>
        /// Only the editor-text button opens the dialog. Any non-null dialog result, true or false,
        /// marks the project as changed and re-raises DataEntry for list entries; a null result
        /// changes nothing.
        /// </summary>
        private void OnButtonClickCommand(object parameter)
        {
            string stParameter = parameter as string;
            if (stParameter != null)
            {
                if (stParameter == EnumHelper.GetDescription(PropertiesType.IDLCodeEditorText))
                {
                    bool? result = dialogService.ShowDialog<UCComboBoxViewModel>(this);
                    if (result.HasValue && DataEntry is ObjectDictionaryListDataEntry)
                    {
                        ProjectService.HasChanged = true;
                        RaisePropertyChanged("DataEntry");
                    }
                }
            }
        }

        #endregion Additional Class Methods

        public void OnValidationCheckCommand()
        {
            // The change notification is raised explicitly after setting the flag.
            this.IsSafeValue = true;
            RaisePropertyChanged("IsSafeValue");
        }

        public void OnUnValidationCheckCommand()
        {
            this.IsSafeValue = false;
        }
	    #region Property Events Callback
	    /// <summary>
	    /// A change of Value also refreshes LastReadValue, because for VS entries that property
	    /// reads the current value string.
	    /// </summary>
	    protected override void OnDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    base.OnDataEntryPropertyChanged(sender, e);
		    if (e.PropertyName == "LastReadValue")
		    {
			    RaisePropertyChanged("LastReadValue");
		    }
		    else if (e.PropertyName == "Value")
		    {
			    RaisePropertyChanged("LastReadValue");
		    }
	    }
		#endregion
    }
    #endregion Dialog Module

}
