/*
 * Backs a parameter widget and its modeless properties dialog. The constructor wires up services,
 * registers the dialog type and fills ModuleEntry.Properties with one row per editable property.
 * Grid edits, combo selections and check toggles come back through OnCurrentCellChanged,
 * OnComboBoxSelectionChanged and OnCheckCommand, which write them into ModuleEntry and its
 * DataEntry and set ProjectService.HasChanged. RefreshProjectProperties and
 * UpdatePropertyValueByKey rebuild the rows from the model afterwards. Handlers attached in the
 * constructor must be removed by Detach, which also closes any dialog opened for this widget.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.service.help;
using lanbenia.techbase.general;
using lanbenia.wpfbase.dialogs;
using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.ActualValues.Interfaces;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.BaseControlViewModels.Interface;
using TelleVel.ViewModels.Dialogs;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.Widgets.Interfaces;
using TelleVel.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Forms;
using DataFormats = System.Windows.Forms.DataFormats;
using IDataObject = System.Windows.Forms.IDataObject;

namespace TelleVel.ViewModels.Widgets
{
	/// <summary>
	/// Base View Model for Actual values and Binding Controls.
	/// </summary>
	public class ActualBaseControlsViewModel : BaseControlViewModel, IActualValuesControlViewModel, IDetachable
	{
		#region Fields

		/// <summary>
		/// Resolved once from the service locator and read only for its AutoRefreshHelp flag, which
		/// decides whether a changed help topic is pushed to the help viewer at once.
		/// </summary>
		private readonly IHelpService _helpService;
		/// <summary>
		/// Starts true, so a widget is shown until CheckLevelState runs on a user role or
		/// visibility change.
		/// </summary>
		private bool isControlVisible = true;
		private bool isEditable;
		private bool formatIsDecimal;
		private bool isPropertyEnabled;
		private int formatLength;
		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Initializes a new instance of the ActualBaseControlsViewModel class.
		/// </summary>
		public ActualBaseControlsViewModel(ModuleEntry moduleEntry)
			: base(moduleEntry)
		{
			// The dialog service must be assigned before RegisterPropertiesDialog runs, because
			// that method reflects on the runtime type of ModelessDialogService.
			_helpService = ServiceLocator.Current.GetInstance<IHelpService>();

			this.DialogMessage = this.viewModelLocator.GlobalDialogMessage;
			this.ModelessDialogService = this.viewModelLocator.ModelessDialogService;
			this.UIControlService = this.viewModelLocator.UIControlService;

			// Each of these three subscriptions is undone in Detach; leaving any of them in place
			// keeps this view model reachable from the shared services.
			this.UserLevelService.PropertyChanged += this.OnUserLevelPropertyChanged;
			this.UIControlService.PropertyChanged += this.SetEnableDisableControlsState;

			this.ProjectService.PropertyChanged += this.OnProjectServiceProjectPropertyChanged;

			this.RegisterPropertiesDialog();
			// Runs while IsPropertyEnabled is still false, so a data type combo row created here
			// starts disabled until a click or properties command recomputes it.
			this.RefreshProjectProperties();

			// Copied once here; later changes to ModuleEntry.IsEditable are not mirrored into this
			// property by this class.
			this.IsEditable = this.ModuleEntry.IsEditable;

			// A null ODFormat leaves FormatIsDecimal false and FormatLength 0, the field defaults.
			if (ModuleEntry.ODFormat != null)
			{
				this.ParseODFormat(ModuleEntry.ODFormat);
			}

			// IsEnabled has no setter and is derived from DataEntry, so bindings only re-read it
			// when a notification is raised.
			this.RaisePropertyChanged("IsEnabled");
		}

		/// <summary>
		/// Undoes the constructor subscriptions before closing the dialogs keyed by this view model
		/// and its ModuleEntry, then lets the base class finish.
		/// </summary>
		public override void Detach()
		{
			this.ProjectService.PropertyChanged -= this.OnProjectServiceProjectPropertyChanged;
			this.UIControlService.PropertyChanged -= this.SetEnableDisableControlsState;
			this.UserLevelService.PropertyChanged -= this.OnUserLevelPropertyChanged;
			this.ModelessDialogService.CloseModelessDialogs(this, this.DataObject);
			base.Detach();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposes the ModuleEntry as the key that the dialog service uses together with this view
		/// model, as in Detach and CheckLevelState.
		/// </summary>
		public object DataObject
		{
			get { return this.ModuleEntry; }
		}

		/// <summary>
		/// Gets the Caption of the Properties Windows.
		/// </summary>
		public string WindowCaption
		{
			get { return this.DataEntry.Name; }
		}

		/// <summary>
		/// Gets a value indicating whether the system is connected.
		/// </summary>
		public bool IsSystemConnected
		{
			get
			{
				return this.ProjectService.IsCurrentSystemConnected;
			}
		}

		/// <summary>
		/// Gets or sets the dialog message.
		/// </summary>
		public IDialogMessage DialogMessage { get; set; }

		/// <summary>
		/// Gets or sets a reference to the properties dialog.
		/// </summary>
		public IModelessDialogService ModelessDialogService { get; set; }

		/// <summary>
		/// Gets an indicator wether this module is enabled or not.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				var element = DataEntry as IObjectDictionaryElement;
				// Entries that are not object dictionary elements are never enabled, and neither
				// are elements whose Access is any value other than ReadOnly or ReadWrite.
				return element != null
					   && element.IsEditable
					   && (element.Access == ObjectAccess.ReadOnly || element.Access == ObjectAccess.ReadWrite);
			}
		}

		/// <summary>
		/// Gets the name of data entry where this module is linked to.
		/// </summary>
		public virtual string EntryName
		{
			get
			{
				var odElement = this.DataEntry as IObjectDictionaryElement;
				// Returns an empty string for entries that are not object dictionary elements;
				// otherwise formats the name, index and sub-index hex texts through a resource
				// format string.
				return odElement != null ? string.Format(CultureInfo.CurrentCulture, TelleVel.Properties.Resources.ActualBaseControlsViewModel_EntryName__0____1_____2__, odElement.Name, odElement.IndexAsHex, odElement.SubindexAsHex) : string.Empty;
			}
		}

		/// <summary>
		/// Gets the description of this module, either from custom description (if available) or by default from the main entry name.
		/// </summary>
		public string Description
		{
			get
			{
				// The custom description lives as a row in ModuleEntry.Properties under the
				// Description key. A missing row or an empty value falls back to the data entry
				// name.
				var customDescription = this.ModuleEntry.Properties.FirstOrDefault(i => i.Key == EnumHelper.GetDescription(PropertiesType.Description));

				if (string.IsNullOrEmpty(customDescription?.Value))
				{
					return this.ModuleEntry.DataEntry.Name;
				}
				else
				{
					return customDescription.Value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the current values format is decimal format.
		/// </summary>
		public bool FormatIsDecimal
		{
			get
			{
				return this.formatIsDecimal;
			}

			set
			{
				// FormatIsHexDecimal is derived as the negation, so both notifications are raised
				// to keep both bindings current.
				this.formatIsDecimal = value;
				this.RaisePropertyChanged("FormatIsDecimal");
				this.RaisePropertyChanged("FormatIsHexDecimal");
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current values format is hexadecimal format.
		/// </summary>
		public bool FormatIsHexDecimal
		{
			get { return !this.FormatIsDecimal; }
		}

		/// <summary>
		/// Gets or sets the format length of current values.
		/// </summary>
		public int FormatLength
		{
			get
			{
				return this.formatLength;
			}

			set
			{
				this.formatLength = value;
				this.RaisePropertyChanged("FormatLength");
			}
		}

		/// <summary>
		/// Gets or sets the properties (key-value pair).
		/// </summary>
		public ObservableCollection<KeyValuePair> Properties
		{
			get { return this.ModuleEntry.Properties; }
			// The assigned value is not stored, because the collection always comes from
			// ModuleEntry; the setter only raises a change notification.
			set { this.RaisePropertyChanged("Properties"); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control should be editable or not.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return this.isEditable;
			}

			set
			{
				this.isEditable = value;
				this.RaisePropertyChanged("IsEditable");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the property should be enabled or not.
		/// </summary>
		public bool IsPropertyEnabled
		{
			get
			{
				return this.isPropertyEnabled;
			}

			set
			{
				this.isPropertyEnabled = value;
				this.RaisePropertyChanged("IsPropertyEnabled");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this control is visible or not.
		/// </summary>
		public bool IsControlVisible
		{
			get
			{
				return this.isControlVisible;
			}

			set
			{
				this.isControlVisible = value;
				this.RaisePropertyChanged("IsControlVisible");
			}
		}

		/// <summary>
		/// Gets the tooltip for the control.
		/// </summary>
		public virtual string ToolTipText
		{
			get
			{
				string toolTip = "";

				var odElement = this.DataEntry as IObjectDictionaryElement;

				if (odElement != null)
				{
					toolTip = string.Format(CultureInfo.CurrentCulture, TelleVel.Properties.Resources.ActualBaseControlsViewModel_ToolTipText__0____1_____2__, odElement.Name, odElement.IndexAsHex, odElement.SubindexAsHex);
				}

				return toolTip;
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Each read builds a new RelayCommand; the false argument is MVVM Light's keepTargetAlive,
		/// so the command holds only a weak reference to this handler.
		/// </summary>
		public RelayCommand UserControlClick
		{
			get
			{
				return new RelayCommand(OnUserControlClick, false);
			}
		}

		public RelayCommand ControlPropertiesCommand
		{
			get
			{
				return new RelayCommand(OnControlPropertiesCommand, false);
			}
		}

		public RelayCommand<object> CurrentCellChanged
		{
			get
			{
				return new RelayCommand<object>(OnCurrentCellChanged, false);
			}
		}

		public RelayCommand<object> ComboBoxSelectionChanged
		{
			get
			{
				return new RelayCommand<object>(OnComboBoxSelectionChanged, false);
			}
		}

		public RelayCommand<object> CheckCommand
		{
			get
			{
				return new RelayCommand<object>(OnCheckCommand, false);
			}
		}

		public RelayCommand CopyControlCommand
		{
			get
			{
				return new RelayCommand(OnCopyControlCommand, false);
			}
		}

		public RelayCommand CopyParameterCommand
		{
			get
			{
				return new RelayCommand(OnCopyParameterCommand, false);
			}
		}

		public RelayCommand RemoveControlCommand
		{
			get
			{
				return new RelayCommand(OnRemoveControlCommand, false);
			}
		}

		private UIControlService UIControlService { set; get; }

		/// <summary>
		/// Decides whether the data type combo may be edited. The local flag records whether the
		/// device dictionary holds the element's index and sub-index, and the method returns its
		/// negation. The result is true for entries that are not dictionary elements, for addresses
		/// the dictionary lacks, and when the lookup chain throws; it is false only when the object
		/// is found.
		/// </summary>
		private bool GetODTypeEnabledStatus(DataEntryBase entry)
		{
			bool isEditable = false;
			try
			{
				IObjectDictionaryElement odElement = entry as IObjectDictionaryElement;
				if (odElement != null)
				{
					// A null link anywhere in the CurrentSystem chain raises
					// NullReferenceException, which the filter below turns into "not found".
					isEditable = ProjectService.CurrentSystem.SystemDevice.DeviceDictionary.GetObject(odElement.Index, odElement.SubIndex) != null;
				}
			}
			catch (Exception ex) when (ex is ArgumentOutOfRangeException || ex is NullReferenceException)
			{
				isEditable = false;
			}

			return !isEditable;
		}
		#endregion

		#region EventHandling
		public virtual void OpenPropertiesDialog(bool createDialog = true)
		{
			ModelessDialogService.Show(this, createDialog);
		}

		/// <summary>
		/// handles action on cell changed
		/// </summary>
		public virtual void OnCurrentCellChanged(object sender)
		{
			// Handles one edited property row. It compares the row key with each PropertiesType
			// description, so several of the blocks below can run for one call, although in
			// practice each key matches only one.
			KeyValuePair cell = sender as KeyValuePair;
			if (cell != null)
			{
				#region Handle Changing Default Parameters

				// Writes only on a real change, so re-committing an unchanged cell does not mark
				// the project dirty.
				if (EnumHelper.GetDescription(PropertiesType.Description) == cell.Key && ModuleEntry.Description != cell.Value)
				{
					ModuleEntry.Description = cell.Value;
					ProjectService.HasChanged = true;
					this.RaisePropertyChanged("Description");
				}

				// Address edits are parsed as hexadecimal. If the address actually changes, the
				// element is re-resolved against the device dictionary; when no object is found
				// there, it is marked as an unknown parameter.
				if (EnumHelper.GetDescription(PropertiesType.ODEntryIndex) == cell.Key ||
					EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex) == cell.Key)
				{
					var objectElement = DataEntry as IObjectDictionaryElement;
					if (objectElement != null)
					{
						bool isElementChanged = false;
						try
						{
							if (EnumHelper.GetDescription(PropertiesType.ODEntryIndex) == cell.Key)
							{
								if (!string.IsNullOrEmpty(cell.Value))
								{
									// For example "6040" parses to 24640, which is 0x6040. Text
									// that is not hex throws FormatException, and a value above
									// 16 bits throws OverflowException.
									ushort newOdIndex = Convert.ToUInt16(cell.Value, 16);
									if (newOdIndex != objectElement.Index)
									{
										objectElement.Index = newOdIndex;
										isElementChanged = true;
										ProjectService.HasChanged = true;
									}
								}
								else
								{
									// An empty address is thrown here only so that the catch below
									// shows the invalid-input message and leaves the method before
									// anything else is changed.
									throw new ArgumentOutOfRangeException(cell.Key);
								}
							}

							if (EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex) == cell.Key)
							{
								if (!string.IsNullOrEmpty(cell.Value))
								{
									// Same parsing for the sub-index, as a byte; "1A" becomes
									// 26.
									byte newOdSubindex = Convert.ToByte(cell.Value, 16);
									if (newOdSubindex != objectElement.SubIndex)
									{
										objectElement.SubIndex = newOdSubindex;
										isElementChanged = true;
										ProjectService.HasChanged = true;
									}
								}
								else
								{
									throw new ArgumentOutOfRangeException(cell.Key);
								}
							}
						}
						catch
						{
							// Any parse failure, overflow or empty value ends the handler here, so
							// the later notifications and the refresh of the rows are skipped.
							MessageBoxHelper.Show(TelleVel.Properties.Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_Invalid_input_, "", MessageBoxButton.OK, MessageBoxImage.None);
                            return;
						}

						try
						{
							if (isElementChanged)
							{
								// Old errors and warnings are cleared so that only the recheck
								// below reports on the new address.
								objectElement.ClearAllErrors();
								objectElement.ClearAllWarnings();

								ZenneTraSystem zennetraSystem = ModuleEntry.GetZenneTraSystem();
								var odEntry = zennetraSystem.SystemDevice.DeviceDictionary.GetObject(objectElement.Index, objectElement.SubIndex);
								if (odEntry != null)
								{
									// The factory builds a new entry from the old element and the
									// dictionary object, and that entry is added to the module.
									// The old element still gets the dictionary name and type,
									// because the rest of this method keeps working on
									// objectElement rather than on the new entry.
									IObjectDictionaryElement newEntry = Models.DataEntries.DataEntryFactory.CreateDataEntry(objectElement, odEntry);

									this.moduleEntry.AddDataEntry(newEntry as DataEntryBase, zennetraSystem.SystemDevice.DeviceDictionary);

									objectElement.Name = odEntry.Name;
									objectElement.ValueType = odEntry.DataType;
									// UpdatePropertyValueByKey copies the previous
									// IsPropertyEnabled into the combo, so the explicit toggle two
									// lines down is what actually disables the data type, which
									// the dictionary now dictates.
									this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODType), objectElement.ValueType.ToString());
									this.IsPropertyEnabled = false;
									this.ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), false);

                                    // The help index is built from the new index and sub-index
                                    // through resource format strings. It is stored on the module
                                    // and in its property row, and it is sent to the help viewer
                                    // when AutoRefreshHelp is set.
                                    var helpIndex = string.Format(TelleVel.Properties.Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_od__0___1_, objectElement.Index.ToString(TelleVel.Properties.Resources.String_Format_X), objectElement.SubIndex.ToString(TelleVel.Properties.Resources.UCComboBoxViewModel_LastReadValue_X2));

                                    this.ModuleEntry.HelpTopicIndex = helpIndex;
                                    this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.HelpTopicIndex), helpIndex);

                                    if (_helpService.AutoRefreshHelp)
                                    {
                                        Messenger.Default.Send(new NotificationMessage<string>(helpIndex, "ShowHelpByIndex"));
                                    }

                                    // Swapping DataEntry happens last, after the help and type
                                    // rows are set from the resolved object.
                                    this.DataEntry = (DataEntryBase)newEntry;
									ProjectService.HasChanged = true;
								}
								else
								{
									// A missing dictionary object is routed to the
									// unknown-parameter handling below rather than leaving the
									// element half updated.
									throw new ArgumentOutOfRangeException(string.Empty);
								}
							}
						}
						catch (Exception ex) when (ex is ArgumentOutOfRangeException || ex is NullReferenceException)
						{
							// The element gets a name built from its hex address, and the data
							// type combo is enabled so the user can choose a type by hand.
							objectElement.Name = string.Format(CultureInfo.CurrentCulture, TelleVel.Properties.Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_Unknown_parameter__0_____1_, objectElement.IndexAsHex, objectElement.SubindexAsHex);
							this.IsPropertyEnabled = true;
							this.ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), true);
						}

						if (isElementChanged)
						{
							// The actual values list is told to refresh only when the address
							// really changed.
							this.MessengerInstance.Send(new NotificationMessage("RefreshActualValuesListMessage"));
						}

						// Checks the element against the dictionary, when one is available, after
						// every address edit, before ErrorToolTipMessage is raised, so the tooltip
						// reflects the new check.
						var deviceDictionary = this.ModuleEntry.GetZenneTraSystem()?.SystemDevice?.DeviceDictionary;
						if (deviceDictionary != null)
							objectElement.DataEntryToOdCheck(deviceDictionary);
						this.RaisePropertyChanged("ErrorToolTipMessage");
						this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.DataEntryName), objectElement.Name);
					}

					this.RaisePropertyChanged("EntryName");
					this.RaisePropertyChanged("ToolTipText");
					this.RaisePropertyChanged("Description");
					this.RaisePropertyChanged("WindowCaption");
					this.RaisePropertyChanged("DataEntry");
					// Rewrites every property row, which also normalises the address cells back to
					// the element's hex text.
					this.RefreshProjectProperties();
				}

				if (EnumHelper.GetDescription(PropertiesType.DataEntryName) == cell.Key && this.DataEntry.Name != cell.Value)
				{
					if (!string.IsNullOrEmpty(cell.Value))
					{
						this.DataEntry.Name = cell.Value;
						ProjectService.HasChanged = true;
					}
					else
					{
						// Unlike the address case, an empty name is not caught in this method; the
						// exception goes to whoever invoked the handler.
						throw new ArgumentOutOfRangeException(cell.Key);
					}
				}

				// A changed help topic is stored on the module and, when AutoRefreshHelp is set,
				// sent straight to the help viewer.
				if (EnumHelper.GetDescription(PropertiesType.HelpTopicIndex) == cell.Key && this.ModuleEntry.HelpTopicIndex != cell.Value)
				{
					this.ModuleEntry.HelpTopicIndex = cell.Value;
					ProjectService.HasChanged = true;

					if (_helpService.AutoRefreshHelp)
					{
						Messenger.Default.Send(new NotificationMessage<string>(cell.Value, "ShowHelpByIndex"));
					}
				}

				if (EnumHelper.GetDescription(PropertiesType.ODType) == cell.Key)
				{
					if (EnumHelper.GetDescription(this.DataEntry.ValueType) != cell.Value)
					{
						// The cell text is parsed as an ObjectEntryDataType member name;
						// Enum.Parse throws on text that names no member.
						this.DataEntry.ValueType = (DeviceObjectDictionary.ObjectEntryDataType)Enum.Parse(typeof(DeviceObjectDictionary.ObjectEntryDataType), cell.Value);
						ProjectService.HasChanged = true;
					}
				}

				if (EnumHelper.GetDescription(PropertiesType.Visibility) == cell.Key)
				{
					if (EnumHelper.GetDescription(this.ModuleEntry.Accessibility) != cell.Value)
					{
						// The cell holds a role description that is mapped back to a UserRoles
						// value. CheckLevelState then reapplies visibility and may close this
						// widget's dialog.
						this.ModuleEntry.Accessibility = EnumHelper.GetValueFromDescription<UserRoles>(cell.Value);
						ProjectService.HasChanged = true;

						this.CheckLevelState();
					}
				}
				// Raised for every edited cell, whether or not any block above matched.
				this.RaisePropertyChanged("DataEntry");
				#endregion
			}
		}

		/// <summary>
		/// Enable /disable control states, when system state changes.
		/// </summary>
		public virtual void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
		{
			// Reacts to any UIControlService property change, ignoring the sender and property
			// name. The system state is re-read each time; without a module or a system, the state
			// is null.
			SystemState? systemState = this.ModuleEntry?.GetZenneTraSystem()?.State;

			if (this.ModuleEntry != null)
			{
				// The module stays editable only when the system is Disconnected or Idle; a null or
				// any other state makes it read-only.
				this.ModuleEntry.IsEditable = systemState == SystemState.Disconnected || systemState == SystemState.Idle;
			}
		}

		/// <summary>
		/// Refreshes the project properties.
		/// </summary>
		public virtual void RefreshProjectProperties()
		{
			// Pushes the current model values into the property rows through
			// UpdatePropertyValueByKey, which creates each missing row with the control type it
			// needs.
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), this.ModuleEntry.Description);
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.DataEntryName), this.DataEntry.Name);

			var odElement = DataEntry as IObjectDictionaryElement;

			if (odElement != null)
			{
				// The address rows are filled only for dictionary elements; other entries have no
				// address rows added here.
				this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntryIndex), odElement.IndexAsHex.ToString());
				this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex), odElement.SubindexAsHex.ToString());
			}

            this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODFormat), this.ModuleEntry.ODFormat);
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODType), this.DataEntry.ValueType.ToString());
			// When no help topic row exists yet, UpdatePropertyValueByKey ignores this value and
			// creates a fresh help index instead.
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.HelpTopicIndex), this.ModuleEntry.HelpTopicIndex);
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.AutoReadObject), this.ModuleEntry.AutoRefresh.ToString());
			this.UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Visibility), EnumHelper.GetDescription(this.ModuleEntry.Accessibility));
        }

		/// <summary>
		/// Updates the property value by key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public virtual void UpdatePropertyValueByKey(string key, string value)
		{
			// Finds the row by key. Existing rows are updated in place or replaced, depending on
			// the key; missing rows are appended with the control type for that key.
			var propertyKeyValuePair = this.ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
			if (propertyKeyValuePair != null)
			{
				int index = ModuleEntry.Properties.IndexOf(propertyKeyValuePair);

				// An ODType row that is not a ComboBoxPropertyKeyValuePair is left untouched; the
				// same holds for the AutoRead and Visibility branches with their row types.
				if (key == EnumHelper.GetDescription(PropertiesType.ODType))
				{
					if (this.ModuleEntry.Properties[index] is ComboBoxPropertyKeyValuePair dataTypeComboBoxKeyValuePair)
					{
						dataTypeComboBoxKeyValuePair.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
						dataTypeComboBoxKeyValuePair.IsControlEnabled = this.IsPropertyEnabled;
						dataTypeComboBoxKeyValuePair.Value = value;
					}
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.DataEntryName))
				{
					// The name row is always replaced by a fresh read-only text box, which the
					// ObservableCollection reports as a replace of that index.
					this.ModuleEntry.Properties[index] = new TextBoxPropertyKeyValuePair()
					{
						Key = key,
						Value = value,
						PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.TextBox),
						IsControlEnabled = true,
						IsControlReadOnly = true
					};
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.ODFormat))
				{
					if (this.ModuleEntry.Properties[index] is ComboBoxPropertyKeyValuePair odFormatComboBoxKeyValuePair)
					{
						odFormatComboBoxKeyValuePair.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
						odFormatComboBoxKeyValuePair.PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList();
						odFormatComboBoxKeyValuePair.IsControlEnabled = true;
						odFormatComboBoxKeyValuePair.Value = value;
					}
					else
					{
						// A Format row of another type is replaced by a combo whose value is the
						// DEC description, not the value passed in.
						this.ModuleEntry.Properties[index] = new ComboBoxPropertyKeyValuePair()
						{
							Key = key,
							Value = EnumHelper.GetDescription(ODFormatEnum.DEC),
							PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
							PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList(),
							IsControlEnabled = true
						};
					}
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.AutoReadObject))
				{
					if (this.ModuleEntry.Properties[index] is CheckBoxPropertyKeyValuePair autoReadCheckBoxKeyValuePair)
					{
						autoReadCheckBoxKeyValuePair.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox);
						autoReadCheckBoxKeyValuePair.Value = value;
					}
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.Visibility))
				{
					if (this.ModuleEntry.Properties[index] is ComboBoxPropertyKeyValuePair visibilityComboBoxKeyValuePair)
					{
						visibilityComboBoxKeyValuePair.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
						visibilityComboBoxKeyValuePair.PropertyValue = Enum.GetNames(typeof(UserRoles)).ToList();
						visibilityComboBoxKeyValuePair.IsControlEnabled = true;
						visibilityComboBoxKeyValuePair.Value = value;
					}
				}
				else
				{
					// Keys without special handling, such as Description, ODEntryIndex
					// and ODEntrySubIndex, just get their text updated.
					this.ModuleEntry.Properties[index].Value = value;
				}
			}
			else
			{
				// No row with this key exists yet, so one is appended, with the control type
				// chosen by key.
				if (key == EnumHelper.GetDescription(PropertiesType.ODType))
				{
					List<string> dataTypeArray = ZenneTraGeneral.GetSupportedOdTypesStringList();
					this.ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair()
					{
						Key = key,
						Value = value,
						PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
						PropertyValue = dataTypeArray,
						IsControlEnabled = this.IsPropertyEnabled
					});
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.DataEntryName))
				{
					this.ModuleEntry.Properties.Add(new TextBoxPropertyKeyValuePair()
					{
						Key = key,
						Value = value,
						PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.TextBox),
						IsControlEnabled = true,
						IsControlReadOnly = true
					});
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.ODFormat))
				{
					ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair
					{
						Key = key,
						Value = value,
						PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
						PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList(),
						IsControlEnabled = true
					});
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.AutoReadObject))
				{
					this.ModuleEntry.Properties.Add(new CheckBoxPropertyKeyValuePair() { Key = key, Value = value, PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox) });
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.Visibility))
				{
					List<string> visibilityArray = Enum.GetNames(typeof(UserRoles)).ToList().ToList();
					this.ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair()
					{
						Key = key,
						Value = value,
						PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
						PropertyValue = visibilityArray,
						IsControlEnabled = true
					});
				}
				else if (key == EnumHelper.GetDescription(PropertiesType.HelpTopicIndex))
				{
					// The passed value is not used; a new index from ModuleEntry.CreateHelpIndex
					// becomes both the row value and the module's HelpTopicIndex.
					string helpIndex = ModuleEntry.CreateHelpIndex();
					this.ModuleEntry.Properties.Add(new KeyValuePair() { Key = key, Value = helpIndex });

					this.ModuleEntry.HelpTopicIndex = helpIndex;

					if (_helpService.AutoRefreshHelp)
					{
						Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(helpIndex, "ShowHelpByIndex"));
					}
				}
				else
				{
					this.ModuleEntry.Properties.Add(new KeyValuePair() { Key = key, Value = value });
				}
			}
		}

		/// <summary>
		/// Every combo selection is first offered to ParseODFormat and then handled like a cell
		/// edit, so data type and visibility selections reach OnCurrentCellChanged too.
		/// </summary>
		private void OnComboBoxSelectionChanged(object sender)
		{
			if (sender is KeyValuePair item)
			{
				// Values that are not ODFormatEnum names, such as role names, fail TryParse and
				// leave the format unchanged.
				this.ParseODFormat(item.Value);
				if (item.Key == EnumHelper.GetDescription(PropertiesType.ODFormat))
				{
					this.ModuleEntry.ODFormat = item.Value;
				}
				// Runs after ODFormat is stored, so the shared handler sees the updated module.
				this.OnCurrentCellChanged(sender);
			}
		}

		/// <summary>
		/// Sets IsControlEnabled on the row with this key; the row is expected to be a
		/// ComboBoxPropertyKeyValuePair.
		/// </summary>
		private void ToggleEditabilityOfComboBox(string key, bool isEnabled)
		{
			var propertyKeyValuePair = this.ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
			if (propertyKeyValuePair != null)
			{
				int index = ModuleEntry.Properties.IndexOf(propertyKeyValuePair);
				var dataTypeComboBoxKeyValuePair = this.ModuleEntry.Properties[index] as ComboBoxPropertyKeyValuePair;
				dataTypeComboBoxKeyValuePair.IsControlEnabled = isEnabled;
			}
		}

		/// <summary>
		/// Re-evaluates visibility through visibilityContext. A hidden widget also has its
		/// properties dialog closed, so no dialog stays open for an invisible control.
		/// </summary>
		private void CheckLevelState()
		{
			this.IsControlVisible = visibilityContext.CheckVisibility();
			if (!this.IsControlVisible)
			{
				this.ModelessDialogService.CloseModelessDialogs(this, this.DataObject);
			}
		}

		/// <summary>
		/// Handles the AutoRead check box; other check rows are ignored.
		/// </summary>
		private void OnCheckCommand(object sender)
		{
			if (sender is KeyValuePair item)
			{
				if (item.Key == EnumHelper.GetDescription(PropertiesType.AutoReadObject))
				{
					// The comparison ignores case, so "true" against a current True counts as no
					// change, and no refresh message is sent.
					if (this.ModuleEntry.AutoRefresh.ToString().ToUpper(CultureInfo.InvariantCulture) != item.Value.ToUpper(CultureInfo.InvariantCulture))
					{
						// Only the exact text "True" turns auto refresh on; the actual values list
						// is then told to refresh.
						this.ModuleEntry.AutoRefresh = item.Value == "True";
						this.ProjectService.HasChanged = true;
						this.MessengerInstance.Send(new NotificationMessage("RefreshActualValuesListMessage"));
					}
				}
			}
		}

		/// <summary>
		/// Maps a format name onto FormatIsDecimal and FormatLength. For example "Hex4" gives
		/// FormatIsDecimal false and FormatLength 4, so FormatIsHexDecimal becomes true. Null or
		/// empty text and names that fail to parse change nothing.
		/// </summary>
		private void ParseODFormat(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// Enum.TryParse also accepts numeric text. A number that matches no member listed
				// below reaches the default branch and throws.
				if (Enum.TryParse<ODFormatEnum>(value, out var result))
				{
					switch (result)
					{
						case ODFormatEnum.DEC:
							this.FormatIsDecimal = true;
							this.FormatLength = 0;
							break;
						case ODFormatEnum.DEC2:
							this.FormatIsDecimal = true;
							this.FormatLength = 2;
							break;
						case ODFormatEnum.DEC4:
							this.FormatIsDecimal = true;
							this.FormatLength = 4;
							break;
						case ODFormatEnum.Hex8:
							this.FormatIsDecimal = false;
							this.FormatLength = 8;
							break;
						case ODFormatEnum.HEX2:
							this.FormatIsDecimal = false;
							this.FormatLength = 2;
							break;
						case ODFormatEnum.HEX4:
							this.FormatIsDecimal = false;
							this.FormatLength = 4;
							break;
						// Dec5 and Dec6 assign 100 and 101, not digit counts like the other cases;
						// code reading FormatLength receives these values as they are.
						case ODFormatEnum.Dec5:
							this.FormatIsDecimal = true;
							this.FormatLength = 100;
							break;
						case ODFormatEnum.Dec6:
							this.FormatIsDecimal = true;
							this.FormatLength = 101;
							break;
						default:
							throw new ArgumentException(TelleVel.Properties.Resources.ActualBaseControlsViewModel_ParseODFormat_Invalid_OD_format_);
					}
				}
			}
		}

		/// <summary>
		/// Recomputes whether the data type combo may be edited before showing the dialog, so the
		/// row reflects the current dictionary lookup.
		/// </summary>
		private void OnUserControlClick()
		{
			this.IsPropertyEnabled = this.GetODTypeEnabledStatus(this.DataEntry);
			this.ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), this.IsPropertyEnabled);
			this.ModelessDialogService.Show(this, false);
		}

		/// <summary>
		/// Same recomputation as a click, but the dialog service is called with a different set of
		/// flags.
		/// </summary>
		private void OnControlPropertiesCommand()
		{
			this.IsPropertyEnabled = this.GetODTypeEnabledStatus(this.DataEntry);
			this.ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), this.IsPropertyEnabled);
			this.ModelessDialogService.Show(this, true, true, true);
		}

		/// <summary>
		/// Only a change of CurrentUserRole re-evaluates visibility; other user level changes are
		/// ignored.
		/// </summary>
		private void OnUserLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentUserRole")
			{
				this.CheckLevelState();
			}
		}

		/// <summary>
		/// Relays the project service change under this view model's own IsSystemConnected name, so
		/// bindings to that property update.
		/// </summary>
		private void OnProjectServiceProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsCurrentSystemConnected")
			{
				this.RaisePropertyChanged("IsSystemConnected");
			}
		}

		/// <summary>
		/// Puts a copy of the module on the Windows Forms clipboard under the "ModuleEntry" format,
		/// which DataFormats.GetFormat registers if it is not yet known.
		/// </summary>
		private void OnCopyControlCommand()
		{
			DataFormats.Format myFormat = DataFormats.GetFormat("ModuleEntry");
			// The module is cloned with one flag, then its DataEntry is replaced by a separate
			// clone made with the other flag, so the copy gets its own data entry object.
			ModuleEntry mEntry = (ModuleEntry)this.ModuleEntry.Clone(null, false);

			mEntry.DataEntry = (DataEntryBase)this.ModuleEntry.DataEntry.Clone(null, true);

			var data = new System.Windows.Forms.DataObject(myFormat.Name, mEntry);

			// Without the copy argument set to true, the data stays on the clipboard only while
			// this process is running.
			System.Windows.Forms.Clipboard.SetDataObject(data);

			// Signals other listeners on UIControlService that new clipboard content is available.
			this.UIControlService.ClipboardChanged = true;
		}

		/// <summary>
		/// Raised with a null sender and empty EventArgs, so subscribers must already know which
		/// widget they attached to.
		/// </summary>
		public event EventHandler CopyParameter;

		private void OnCopyParameterCommand()
		{
			if (CopyParameter != null)
			{
				CopyParameter(null, new EventArgs());
			}
		}

		/// <summary>
		/// Same raise pattern as CopyParameter; removing the widget is left entirely to the
		/// subscriber.
		/// </summary>
		public event EventHandler RemoveControl;

		private void OnRemoveControlCommand()
		{
			if (RemoveControl != null)
			{
				RemoveControl(null, new EventArgs());
			}
		}

		protected override void OnDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnDataEntryPropertyChanged(sender, e);
		}

		/// <summary>
		/// Calls the dialog service's public Register method by reflection, closing its generic
		/// arguments over the runtime type of this view model (a derived type when subclassed) and
		/// PropertiesDialogView.
		/// </summary>
		protected void RegisterPropertiesDialog()
		{
			Type thisType = this.GetType();
			var mSrvObj = this.ModelessDialogService;
			Type typeIMDS = mSrvObj.GetType();
			// Looked up by name on the service's runtime type, so that type must expose exactly
			// one public method named Register that takes no arguments.
			var method = typeIMDS.GetMethod("Register");

			var method2 = method.MakeGenericMethod(new Type[] { thisType, typeof(PropertiesDialogView) });

			// The closed generic method is invoked with no arguments on the service instance
			// itself.
			method2.Invoke(mSrvObj, null);
		}
        #endregion
    }
}
