/*
 * Keeps one parameter widget's property list in step with its module entry, and re-links that
 * entry to the connected device's object dictionary when its address changes. Grid, checkbox and
 * combobox edits arrive as commands and all end in OnCurrentCellChanged. That method writes the
 * new value to ModuleEntry, marks the project changed and raises notifications for the derived
 * properties. The user-level and project services feed back through editabilityContext and
 * visibilityContext, which decide whether the widget can be edited or seen. The help service and
 * the messenger carry help topic indices between this model and the help view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using lanbenia.pnds.service.help;
using lanbenia.techbase.general;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Enums;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using TelleVel.Views.Dialogs;
using lanbenia.wpfbase.dialogs;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;

namespace TelleVel.ViewModels.Widgets
{
    /// <summary>
    /// Every widget property shown in the properties dialog is stored as a KeyValuePair in
    /// ModuleEntry.Properties. Each entry's key is the description text of a PropertiesType member,
    /// so every lookup here compares against EnumHelper.GetDescription.
    /// </summary>
    public class UCBaseOdViewModel : UCBaseViewModel
    {
        /// <summary>
        /// Built once in the constructor from the module entry and both services. CheckEditability
        /// is asked again whenever the user role, the editability setting or the control state
        /// changes.
        /// </summary>
        private readonly EditabilityContext editabilityContext;
        private readonly IHelpService _helpService;
        /// <summary>
        /// Stored flag only; the IsEditable getter also requires an object dictionary entry without
        /// warnings.
        /// </summary>
        private bool isEditable;
        /// <summary>
        /// Points to the same collection as ModuleEntry.Properties once the dialog is opened, so
        /// edits in the dialog go straight to the model.
        /// </summary>
        private ObservableCollection<KeyValuePair> properties;
        /// <summary>
        /// Set only by ParseODFormat; FormatIsHexDecimal is always its negation.
        /// </summary>
        private bool formatIsDecimal;
        private int formatLength;
        /// <summary>
        /// Starts true, so the widget is shown until CheckLevelState has run in the constructor.
        /// </summary>
        private bool isControlVisible = true;

        public UCBaseOdViewModel(ModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel)
            : base(moduleEntry, parentViewModel)
        {
            // Must be assigned before RegisterPropertiesDialog below, which reflects over this
            // service.
            ModelessDialogService = viewModelLocator.ModelessDialogService;

            _helpService = ServiceLocator.Current.GetInstance<IHelpService>();

            // Must exist before ChangeUserLevelProperty, which calls CheckEditability on it.
            editabilityContext = new EditabilityContext(ModuleEntry, UserLevelService, ProjectService);

            editabilityContext.SetEditabilityStrategy(new SimpleEditabilityStrategy());

            UserLevelService.PropertyChanged += OnUserLevelPropertyChanged;
            ProjectService.PropertyChanged += OnProjectServiceProjectPropertyChanged;
            // RefreshProjectProperties fills or creates every property entry before
            // ChangeUserLevelProperty works out visibility and editability from them.
            RegisterPropertiesDialog();
            RefreshProjectProperties();
            ChangeUserLevelProperty();

            // Each AutoRefreshHelp broadcast only re-raises the property; the value is always read
            // back from the help service.
            base.MessengerInstance.Register<bool>(this, "AutoRefreshHelp", (bool value) => this.AutoRefreshHelp = value, false);
            // Each HelpInfo broadcast lets this widget mark itself when its index and subindex are
            // the ones now shown in help.
            base.MessengerInstance.Register<HelpInfo>(this, "HelpInfo", new Action<HelpInfo>(this.CheckIsCurrentElementShowInHelp), false);

            // ChangeUserLevelProperty has just written its result into ModuleEntry.IsEditable, so
            // this reapplies that result as the stored flag.
            IsEditable = ModuleEntry.IsEditable;

            // A null format leaves FormatIsDecimal false and FormatLength 0.
            if (ModuleEntry.ODFormat != null)
            {
                ParseODFormat(ModuleEntry.ODFormat);
            }

            // Copy and properties are only enabled while the base IsContextMenuEnabled predicate
            // allows the context menu.
            CopyControlCommand = new RelayCommand(OnCopyControlCommand, IsContextMenuEnabled);
            ControlPropertiesCommand = new RelayCommand(OnControlPropertiesCommand, IsContextMenuEnabled);

            UserControlClick = new RelayCommand(OnUserControlClick);
            CurrentCellChanged = new RelayCommand<object>(OnCurrentCellChanged);
            // Pressing Enter in a text box commits through the same handler as leaving a grid
            // cell.
            TextBoxEnterCommand = new RelayCommand<object>(OnCurrentCellChanged);
            CheckCommand = new RelayCommand<object>(OnCheckCommand);
            ComboBoxSelectionChanged = new RelayCommand<object>(OnComboBoxSelectionChanged);
        }

        /// <summary>
        /// Undoes the two service subscriptions made in the constructor and closes any modeless
        /// dialogs opened for this entry before the base tears down.
        /// </summary>
        public override void Detach()
        {
            ProjectService.PropertyChanged -= OnProjectServiceProjectPropertyChanged;
            UserLevelService.PropertyChanged -= OnUserLevelPropertyChanged;
            ModelessDialogService.CloseModelessDialogs(this, DataObject);
            base.Detach();
        }

        /// <summary>
        /// ModuleEntry serves as the key that modeless dialogs are opened and closed under.
        /// </summary>
        public object DataObject => ModuleEntry;

        public virtual string WindowCaption => DataEntry.Name;

        public IModelessDialogService ModelessDialogService { get; set; }

        /// <summary>
        /// True only for an object dictionary entry that is editable and writable. A ReadOnly
        /// access gives false even when the entry is editable.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var objectDictionaryElement = DataEntry as IObjectDictionaryElement;
                return (objectDictionaryElement != null) && objectDictionaryElement.IsEditable &&
                       (objectDictionaryElement.Access == ObjectAccess.ReadWrite ||
                        objectDictionaryElement.Access == ObjectAccess.WriteOnly);
            }
        }

        /// <summary>
        /// Sending needs a system that is in neither real-time state, a device whose connection
        /// state is Connected, and an entry with no local warning that the object is missing on the
        /// device. A null system or device makes the comparison false.
        /// </summary>
        public bool IsSendEnabled
        {
            get
            {
                if (moduleEntry.GetZenneTraSystem() != null && moduleEntry.GetZenneTraSystem().State != SystemState.RealTimeIntraNet &&
                    moduleEntry.GetZenneTraSystem().State != SystemState.RealTimeInterNet)
                {
                    ZenneTraSystem zenneTraSystem = moduleEntry.GetZenneTraSystem();
                    if ((zenneTraSystem != null ? zenneTraSystem.SystemDevice?.ConnectionState : null) ==
                        Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                    {
                        return !DataEntry.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Set by CheckIsCurrentElementShowInHelp when a HelpInfo message arrives, so the view can
        /// highlight the widget whose help is open.
        /// </summary>
        public bool IsCurrentHelpIndexShown
        {
            get
            {
                return _isCurrentHelpIndexShown;
            }
            set
            {
                _isCurrentHelpIndexShown = value;
                RaisePropertyChanged(nameof(IsCurrentHelpIndexShown));
            }
        }
        private bool _isCurrentHelpIndexShown = false;
        /// <summary>
        /// Cleared by the same missing-object warning that IsSafeValue and IsSendEnabled check.
        /// </summary>
        public bool IsSafeValueEnabled => !DataEntry.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist);

        /// <summary>
        /// Combines name, hex index and hex subindex through a resource format; any entry that is
        /// not an object dictionary element gives an empty string.
        /// </summary>
        public virtual string EntryName
        {
            get
            {
                var objectDictionaryElement = DataEntry as IObjectDictionaryElement;
                return objectDictionaryElement != null
                    ? string.Format(Resources.UCBaseOdViewModel_EntryName__0____1_____2__,
                        objectDictionaryElement.Name, objectDictionaryElement.IndexAsHex,
                        objectDictionaryElement.SubindexAsHex)
                    : string.Empty;
            }
        }

        /// <summary>
        /// The setter does not store the value; raising the notification makes bindings read the
        /// help service again.
        /// </summary>
        public bool AutoRefreshHelp
        {
            get
            {
                return _helpService.AutoRefreshHelp;
            }
            set
            {
                RaisePropertyChanged("AutoRefreshHelp");
            }
        }

        /// <summary>
        /// Also raises FormatIsHexDecimal, because that property is derived from this one and has
        /// no notification of its own.
        /// </summary>
        public bool FormatIsDecimal
        {
            get => formatIsDecimal;
            set
            {
                formatIsDecimal = value;
                RaisePropertyChanged(nameof(FormatIsDecimal));
                RaisePropertyChanged(nameof(FormatIsHexDecimal));
            }
        }

        public bool FormatIsHexDecimal => !FormatIsDecimal;

        public int FormatLength
        {
            get => formatLength;
            set
            {
                formatLength = value;
                RaisePropertyChanged(nameof(FormatLength));
            }
        }

        public ObservableCollection<KeyValuePair> Properties
        {
            get => properties;
            set
            {
                properties = value;
                RaisePropertyChanged(nameof(Properties));
            }
        }

        /// <summary>
        /// The getter narrows the stored flag. A true flag becomes false when the entry is not an
        /// object dictionary element or has any warnings, so a setter of true may still read back
        /// false.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                var result = isEditable;
                if (result)
                {
                    if (DataEntry is IObjectDictionaryElement OdElement)
                        result = !(OdElement as Item).HasWarnings;
                    else result = false;
                }
                return result;
            }
            set
            {
                isEditable = value;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }
        /// <summary>
        /// True when the connected device's dictionary does not contain the entry's index and
        /// subindex. The ODType combobox is therefore editable only for parameters the device does
        /// not define.
        /// </summary>
        public bool IsPropertyEnabled
        {
            get
            {
                return moduleEntry.DataEntry is IObjectDictionaryElement dataEntryBase
                    ? !(ModuleEntry.GetZenneTraSystem()?.SystemDevice?.DeviceDictionary?.IsObjectExist(
                        dataEntryBase.Index, dataEntryBase.SubIndex) ?? false)
                    : false;
            }
        }

        public bool IsControlVisible
        {
            get => isControlVisible;
            set
            {
                isControlVisible = value;
                RaisePropertyChanged(nameof(IsControlVisible));
            }
        }

        /// <summary>
        /// Passes straight through to ModuleEntry; change notifications come from
        /// OnDataEntryPropertyChanged when the entry's Value changes.
        /// </summary>
        public string ConvertedValue
        {
            get
            {
                return ModuleEntry.ConvertedValue;
            }
            set
            {
                ModuleEntry.ConvertedValue = value;
            }
        }

        /// <summary>
        /// Uses the Description property entry when it has text; a missing or empty entry falls
        /// back to the data entry's name.
        /// </summary>
        public string Description
        {
            get
            {
                var property = ModuleEntry.Properties.FirstOrDefault(i =>
                    i.Key == EnumHelper.GetDescription(PropertiesType.Description));
                if (string.IsNullOrEmpty(property?.Value))
                {
                    return ModuleEntry.DataEntry.Name;
                }

                return property.Value;
            }
        }

        /// <summary>
        /// The getter reports true only when the flag is set and the device defines the object.
        /// Turning the flag off also clears any local ValidationConflict error, since that conflict
        /// no longer applies.
        /// </summary>
        public bool IsSafeValue
        {
            get
            {
                bool value;
                value = (DataEntry as IObjectDictionaryElement).IsSafeValue &&
                        !DataEntry.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist);
                return value;
            }
            set
            {
                (DataEntry as IObjectDictionaryElement).IsSafeValue = value;
                if (!(DataEntry as IObjectDictionaryElement).IsSafeValue &&
                    DataEntry.HasLocalError(ZenneTraErrorType.ValidationConflict))
                {
                    DataEntry.ClearError(ZenneTraErrorType.ValidationConflict);
                }

                RaisePropertyChanged("IsSafeValue");
            }
        }


        public RelayCommand UserControlClick { get; }

        public RelayCommand ControlPropertiesCommand { get; }

        public RelayCommand<object> CurrentCellChanged { get; }

        public RelayCommand<object> TextBoxEnterCommand { get; }

        public RelayCommand<object> CheckCommand { get; }

        public RelayCommand CopyControlCommand { get; }

        public RelayCommand<object> ComboBoxSelectionChanged { get; }

        /// <summary>
        /// Applies one edited property entry to the model. Each key has its own branch:
        /// Description, Index or Subindex re-linking, help topic, ODType, Accessibility and
        /// Editability. Any effective change sets ProjectService.HasChanged. Entries that are not
        /// KeyValuePair are ignored.
        /// </summary>
        public virtual void OnCurrentCellChanged(object sender)
        {
            if (sender is KeyValuePair sender2)
            {
                // Only writes when the text really differs, so committing an unchanged cell does
                // not mark the project dirty.
                if (EnumHelper.GetDescription(PropertiesType.Description) == sender2.Key &&
                    ModuleEntry.Description != sender2.Value)
                {
                    ModuleEntry.Description = sender2.Value;
                    ProjectService.HasChanged = true;
                    RaisePropertyChanged("Description");
                }

                // Index and subindex are edited as hex text and trigger a lookup in the connected
                // device's dictionary.
                if (EnumHelper.GetDescription(PropertiesType.ODEntryIndex) == sender2.Key ||
                    EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex) == sender2.Key)
                {
                    if (DataEntry is IObjectDictionaryElement objectDictionaryElement)
                    {
                        var isInvalidateRequired = false;
                        try
                        {
                            if (EnumHelper.GetDescription(PropertiesType.ODEntryIndex) == sender2.Key)
                            {
                                if (!string.IsNullOrEmpty(sender2.Value))
                                {
                                    // The text is read as base 16, so "6060" gives 24672. Non-hex
                                    // text such as "G1" throws a FormatException and text above 16
                                    // bits an OverflowException, which the bare catch below turns
                                    // into the invalid-input message.
                                    var i = Convert.ToUInt16(sender2.Value, 16);
                                    if (i != objectDictionaryElement.Index)
                                    {
                                        objectDictionaryElement.Index = i;
                                        isInvalidateRequired = true;
                                        ProjectService.HasChanged = true;
                                    }
                                }
                                else
                                {
                                    // Empty input is thrown on purpose so that the same catch
                                    // shows the invalid-input message.
                                    throw new ArgumentOutOfRangeException(sender2.Key);
                                }
                            }

                            if (EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex) == sender2.Key)
                            {
                                if (!string.IsNullOrEmpty(sender2.Value))
                                {
                                    // Base-16 parse as a byte; for example "1F" gives subindex
                                    // 31.
                                    var i = Convert.ToByte(sender2.Value, 16);
                                    if (i != objectDictionaryElement.SubIndex)
                                    {
                                        objectDictionaryElement.SubIndex = i;
                                        isInvalidateRequired = true;
                                        ProjectService.HasChanged = true;
                                    }
                                }
                                else
                                {
                                    throw new ArgumentOutOfRangeException(sender2.Key);
                                }
                            }
                        }
                        catch
                        {
                            // Any parse failure stops the whole method here, so none of the later
                            // notifications or branches run for this edit.
                            MessageBoxHelper.Show(Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_Invalid_input_,
                                string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
                            return;
                        }

                        //В случае если сравнение индекса и сабиндекса дает одинаковый результат, данная функция выполнялась снова и снова, добавил условиаие выхода.
                        if(!isInvalidateRequired)
                            return;

                        // Re-links the entry to the device object at the new address. Online-only
                        // errors and warnings are cleared first because they belonged to the old
                        // address.
                        try
                        {
                            objectDictionaryElement.ClearErrors(ZenneTraErrorGroups.OnlineOnly);
                            objectDictionaryElement.ClearWarnings(ZenneTraWarningGroups.OnlineOnly);
                            ZenneTraSystem zennetraSystem = this.ModuleEntry.GetZenneTraSystem();
                            ObjectSubEntryBase objectSubEntryBase = zennetraSystem.SystemDevice.DeviceDictionary.GetObject(objectDictionaryElement.Index, objectDictionaryElement.SubIndex);
                            // A missing object is turned into an ArgumentOutOfRangeException so
                            // that it shares the unknown-parameter handling with
                            // NullReferenceException, such as when no system or device is
                            // available.
                            if (!(objectSubEntryBase == null))
                            {
                                // The factory builds a new entry from the old element and the
                                // device object, and the module entry takes it over. The ODType
                                // cell then shows the device's type and is locked, because the
                                // device now defines the type.
                                IObjectDictionaryElement dataEntry = DataEntryFactory.CreateDataEntry(objectDictionaryElement, objectSubEntryBase);
                                this.moduleEntry.AddDataEntry(dataEntry as DataEntryBase, zennetraSystem.SystemDevice.DeviceDictionary);
                                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODType), dataEntry.ValueType.ToString());
                                ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), isEnabled: false);
                                // The help topic is rebuilt from the new index and subindex with
                                // resource format strings, stored on the module entry and mirrored
                                // into the property list. It is broadcast only when help
                                // auto-refresh is on.
                                string helpTopicIndex = string.Format(Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_od__0___1_, dataEntry.Index.ToString(Resources.String_Format_X), dataEntry.SubIndex.ToString(Resources.UCComboBoxViewModel_LastReadValue_X2));
                                ModuleEntry.HelpTopicIndex = helpTopicIndex;
                                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.HelpTopicIndex), helpTopicIndex);
                                if (_helpService.AutoRefreshHelp)
                                {
                                    Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(helpTopicIndex, "ShowHelpByIndex"));
                                }

                                ProjectService.HasChanged = true;
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException(string.Empty);
                            }
                        }
                        catch (Exception ex) when (ex is ArgumentOutOfRangeException ||
                                                   ex is NullReferenceException)
                        {
                            // When the device has no such object, the entry is renamed from a
                            // resource format with its hex address, and the ODType cell is
                            // unlocked so the user can choose a type by hand.
                            objectDictionaryElement.Name = string.Format(
                                Resources.ActualBaseControlsViewModel_OnCurrentCellChanged_Unknown_parameter__0_____1_,
                                objectDictionaryElement.IndexAsHex, objectDictionaryElement.SubindexAsHex);
                            ToggleEditabilityOfComboBox(EnumHelper.GetDescription(PropertiesType.ODType), isEnabled: true);
                        }

                        // Runs after both outcomes, so the entry is checked against the device
                        // dictionary when one is available and the error tooltip and Name cell
                        // match the new address.
                        var deviceDictionary = ModuleEntry.GetZenneTraSystem()?.SystemDevice?.DeviceDictionary;
                        if (deviceDictionary != null)
                            objectDictionaryElement.DataEntryToOdCheck(deviceDictionary);
                        RaisePropertyChanged("ErrorToolTipMessage");
                        UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Name),
                            objectDictionaryElement.Name);
                    }

                    RaisePropertyChanged("IsPropertyEnabled");
                    RaisePropertyChanged("EntryName");
                    RaisePropertyChanged("Description");
                    RaisePropertyChanged("WindowCaption");
                    RaisePropertyChanged("IsEnabled");
                    RaisePropertyChanged("IsEditable");
                    RaisePropertyChanged("DataEntry");
                    // Writes every property cell again from the model, because the index, type,
                    // name and help topic may all have changed.
                    RefreshProjectProperties();
                }

                if (EnumHelper.GetDescription(PropertiesType.HelpTopicIndex) == sender2.Key)
                {
                    // A hand-typed help topic is stored as given, without checking it against the
                    // index.
                    ModuleEntry.HelpTopicIndex = sender2.Value;
                    ProjectService.HasChanged = true;

                    if (_helpService.AutoRefreshHelp)
                    {
                        Messenger.Default.Send(
                            new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(sender2.Value, "ShowHelpByIndex"));
                    }
                }

                if (EnumHelper.GetDescription(PropertiesType.ODType) == sender2.Key)
                {
                    // The cell text must be the exact name of an ObjectEntryDataType member; any
                    // other text makes Enum.Parse throw. The entry is then rebuilt by the factory
                    // so its runtime type matches the chosen value type.
                    this.DataEntry.ValueType = (ObjectEntryDataType)Enum.Parse(typeof(ObjectEntryDataType), sender2.Value.ToString());
                    this.ModuleEntry.DataEntry = DataEntryFactory.CreateDataEntry(this.ModuleEntry.DataEntry as IObjectDictionaryElement, this.DataEntry.ValueType) as DataEntryBase;
                    this.ProjectService.HasChanged = true;
                }

                if (EnumHelper.GetDescription(PropertiesType.Visibility) == sender2.Key)
                {
                    // The displayed description is mapped back to a UserRoles value.
                    // CheckLevelState may then hide the widget and close its dialogs.
                    ModuleEntry.Accessibility = EnumHelper.GetValueFromDescription<UserRoles>(sender2.Value);
                    ProjectService.HasChanged = true;
                    CheckLevelState();
                }

                if (EnumHelper.GetDescription(PropertiesType.Editability) == sender2.Key)
                {
                    // ChangeUserLevelProperty recomputes editability with the new role and writes
                    // the result back into ModuleEntry.IsEditable.
                    ModuleEntry.Editability = EnumHelper.GetValueFromDescription<UserRoles>(sender2.Value);
                    ProjectService.HasChanged = true;
                    ChangeUserLevelProperty();
                }

                // Raised after every handled edit, because any branch may have replaced the data
                // entry or changed how its value is converted.
                RaisePropertyChanged("DataEntry");
                RaisePropertyChanged("ConvertedValue");
            }
        }

        /// <summary>
        /// Recomputes editability before the base notifies, so the send and safe-value flags are
        /// re-read together with the new IsEditable.
        /// </summary>
        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            IsEditable = editabilityContext.CheckEditability();
            RaisePropertyChanged(nameof(IsSendEnabled));
            RaisePropertyChanged(nameof(IsSafeValueEnabled));
            base.SetEnableDisableControlsState(sender, e);
        }


        /// <summary>
        /// Pushes every model value into its property cell. Keys missing from
        /// ModuleEntry.Properties are added in this order, so on an empty list Description comes
        /// first and Editability last.
        /// </summary>
        public virtual void RefreshProjectProperties()
        {
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Description), ModuleEntry.Description);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Name), DataEntry.Name);
            if (DataEntry is IObjectDictionaryElement objectDictionaryElement)
            {
                // Index and subindex cells appear only for object dictionary entries and are shown
                // in hex.
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntryIndex),
                    objectDictionaryElement.IndexAsHex.ToString());
                UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODEntrySubIndex),
                    objectDictionaryElement.SubindexAsHex.ToString());
            }

            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODFormat), ModuleEntry.ODFormat);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.ODType), DataEntry.ValueType.ToString());
            // When no HelpTopicIndex cell exists yet, UpdatePropertyValueByKey ignores this value
            // and generates a fresh index instead.
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.HelpTopicIndex), ModuleEntry.HelpTopicIndex);
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.AutoRefresh), ModuleEntry.AutoRefresh.ToString());
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Visibility),EnumHelper.GetDescription(ModuleEntry.Accessibility));
            UpdatePropertyValueByKey(EnumHelper.GetDescription(PropertiesType.Editability), EnumHelper.GetDescription(ModuleEntry.Editability));
        }

        /// <summary>
        /// Updates an existing cell or adds a new one, typed by key. Comboboxes get their option
        /// lists here: ODFormat and the two role keys list enum names, and ODType lists the
        /// supported type names. Any key without its own branch becomes a plain KeyValuePair.
        /// </summary>
        public virtual void UpdatePropertyValueByKey(string key, string value)
        {
            KeyValuePair foundElem = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
            if (foundElem != null)
            {
                int foundElemIndex = ModuleEntry.Properties.IndexOf(foundElem);
                if (key == EnumHelper.GetDescription(PropertiesType.ODType))
                {
                    if (ModuleEntry.Properties[foundElemIndex] is ComboBoxPropertyKeyValuePair odType)
                    {
                        odType.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
                        // The ODType combobox follows IsPropertyEnabled, so it stays locked while
                        // the device defines the object.
                        odType.IsControlEnabled = IsPropertyEnabled;
                        odType.Value = value;
                    }
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.Name))
                {
                    // Name is always replaced with a new read-only text cell rather than edited in
                    // place, so it cannot be typed into.
                    ModuleEntry.Properties[foundElemIndex] = new TextBoxPropertyKeyValuePair()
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
                    if (ModuleEntry.Properties[foundElemIndex] is ComboBoxPropertyKeyValuePair odFormat)
                    {
                        odFormat.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
                        odFormat.PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList();
                        odFormat.IsControlEnabled = true;
                        odFormat.Value = value;
                    }
                    else
                    {
                        // An ODFormat cell of any other kind is replaced by a combobox whose value
                        // is reset to the DEC description; the passed value is not used here.
                        this.ModuleEntry.Properties[foundElemIndex] =
                            new ComboBoxPropertyKeyValuePair()
                            {
                                Key = key,
                                Value = EnumHelper.GetDescription(ODFormatEnum.DEC),
                                PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
                                PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList(),
                                IsControlEnabled = true
                            };
                    }
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.AutoRefresh))
                {
                    // A found AutoRefresh cell that is not a CheckBoxPropertyKeyValuePair is left
                    // unchanged.
                    if (ModuleEntry.Properties[foundElemIndex] is CheckBoxPropertyKeyValuePair autorefresh)
                    {
                        autorefresh.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox);
                        autorefresh.Value = value;
                    }
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.Visibility) ||
                         key == EnumHelper.GetDescription(PropertiesType.Editability))
                {
                    if (ModuleEntry.Properties[foundElemIndex] is ComboBoxPropertyKeyValuePair accessibility)
                    {
                        accessibility.PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox);
                        accessibility.PropertyValue = Enum.GetNames(typeof(UserRoles)).ToList();
                        accessibility.IsControlEnabled = true;
                        accessibility.Value = value;
                    }
                }
                else
                {
                    // Description, ODEntryIndex, ODEntrySubIndex and HelpTopicIndex cells are edited in place.
                    ModuleEntry.Properties[foundElemIndex].Value = value;
                }
            }
            else
            {
                if (key == EnumHelper.GetDescription(PropertiesType.ODType))
                {
                    List<string> listOdType = ZenneTraGeneral.GetSupportedOdTypesStringList();
                    ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
                        PropertyValue = listOdType,
                        IsControlEnabled = IsPropertyEnabled
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.Name))
                {
                    ModuleEntry.Properties.Add(new TextBoxPropertyKeyValuePair()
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
                    this.ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
                        PropertyValue = Enum.GetNames(typeof(ODFormatEnum)).ToList(),
                        IsControlEnabled = true
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.AutoRefresh))
                {
                    ModuleEntry.Properties.Add(new CheckBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.CheckBox)
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.Visibility) ||
                         key == EnumHelper.GetDescription(PropertiesType.Editability))
                {
                    List<string> listUserRoles = Enum.GetNames(typeof(UserRoles)).ToList().ToList();
                    ModuleEntry.Properties.Add(new ComboBoxPropertyKeyValuePair()
                    {
                        Key = key,
                        Value = value,
                        PropertyType = EnumHelper.GetDescription(PropertyTypeEnum.ComboBox),
                        PropertyValue = listUserRoles,
                        IsControlEnabled = true
                    });
                }
                else if (key == EnumHelper.GetDescription(PropertiesType.HelpTopicIndex))
                {
                    // A new help topic cell takes its value from ModuleEntry.CreateHelpIndex, not
                    // from the argument. The value is written back to the module entry and, with
                    // auto-refresh on, sent to the help view.
                    string helpTopicIndex = ModuleEntry.CreateHelpIndex();
                    ModuleEntry.Properties.Add(new KeyValuePair()
                    {
                        Key = key,
                        Value = helpTopicIndex
                    });

                    ModuleEntry.HelpTopicIndex = helpTopicIndex;
                    if (_helpService.AutoRefreshHelp)
                    {
                        Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(helpTopicIndex, "ShowHelpByIndex"));
                    }
                }
                else
                {
                    ModuleEntry.Properties.Add(new KeyValuePair()
                    {
                        Key = key,
                        Value = value
                    });
                }
            }
        }

        /// <summary>
        /// Moves hardware change notifications from the old entry to the new one. Both steps happen
        /// only for object dictionary entries, and the new entry is wired up only if the base
        /// really stored it.
        /// </summary>
        protected override void SetDataEntry(DataEntryBase newDataEntry)
        {
            if (dataEntryBase != newDataEntry)
            {
                if (IsObjectDictionaryDataEntry(dataEntryBase))
                {
                    // The old entry stops notifying before it is replaced, so it no longer raises
                    // events for this widget.
                    dataEntryBase.EnableHardwareConnectivityNotification(false);
                }

                base.SetDataEntry(newDataEntry);
                if (dataEntryBase == newDataEntry && IsObjectDictionaryDataEntry(dataEntryBase))
                {
                    if (dataEntryBase.GetRealHardwareConnectivity() != null)
                    {
                        // An entry with no hardware connectivity of its own is linked to the one
                        // reached through the module entry.
                        dataEntryBase.EnableHardwareConnectivityNotification(true);
                    }
                    else
                    {
                        dataEntryBase.LinkToAnotherHardwareConnectivity(moduleEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether the entry's type or any of its base types is a closed
        /// ObjectDictionaryDataEntry&lt;T&gt;. A closed generic's full name starts with the open
        /// type's full name followed by '[', and the extra five characters make sure there is room
        /// for a type argument. Null gives false.
        /// </summary>
        protected static bool IsObjectDictionaryDataEntry(DataEntryBase dataEntry)
        {
            bool bIsGetDataGeneric = false;
            if (dataEntry != null)
            {
                string typeName = typeof(ObjectDictionaryDataEntry<>).FullName;
                int lengthOfGetDatatypeName = typeName.Length;
                Type tProperty = dataEntry.GetType();
                while (tProperty != null)
                {
                    if (tProperty.IsGenericType)
                    {
                        string tPropertyTypeName = tProperty.FullName;
                        int length = tPropertyTypeName.Length;
                        if ((length > lengthOfGetDatatypeName + 5) && (tPropertyTypeName[lengthOfGetDatatypeName] == '[') &&
                            (tPropertyTypeName.StartsWith(typeName)))
                        {
                            bIsGetDataGeneric = true;
                            break;
                        }
                    }
                    // Walking up the base types makes classes derived from a closed
                    // ObjectDictionaryDataEntry<T> count as well.
                    tProperty = tProperty.BaseType;
                }
            }
            return bIsGetDataGeneric;
        }

        /// <summary>
        /// Only combobox cells are affected; a missing key or a cell of another kind leaves
        /// everything as it is.
        /// </summary>
        private void ToggleEditabilityOfComboBox(string key, bool isEnabled)
        {
            KeyValuePair foundElem = ModuleEntry.Properties.FirstOrDefault(i => i.Key == key);
            if (foundElem != null)
            {
                int foundElemIndex = ModuleEntry.Properties.IndexOf(foundElem);
                if (ModuleEntry.Properties[foundElemIndex] is ComboBoxPropertyKeyValuePair odType)
                {
                    odType.IsControlEnabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// When the current role may no longer see the widget, its open dialogs are closed so none
        /// stays open for a hidden control.
        /// </summary>
        private void CheckLevelState()
        {
            IsControlVisible = visibilityContext.CheckVisibility();

            if (!this.IsControlVisible)
            {
                this.ModelessDialogService.CloseModelessDialogs(this, DataObject);
            }
        }

        /// <summary>
        /// Visibility is checked first. The computed editability is then stored on the module
        /// entry, so it is kept with the project.
        /// </summary>
        private void ChangeUserLevelProperty()
        {
            CheckLevelState();
            IsEditable = editabilityContext.CheckEditability();
            ModuleEntry.IsEditable = IsEditable;
        }

        /// <summary>
        /// Case is ignored when comparing with the current value, so "TRUE" against True makes no
        /// change. Only the exact text "True" sets AutoRefresh; for example "False" while it is
        /// True sets it to false.
        /// </summary>
        private void OnCheckCommand(object sender)
        {
            if (sender is KeyValuePair sender2)
            {
                if (EnumHelper.GetDescription(PropertiesType.AutoRefresh) == sender2.Key &&
                    ModuleEntry.AutoRefresh.ToString().ToUpper(CultureInfo.InvariantCulture) !=
                    sender2.Value.ToUpper(CultureInfo.InvariantCulture))
                {
                    ModuleEntry.AutoRefresh = sender2.Value == "True";
                    ProjectService.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Every combobox change runs through ParseODFormat. Values that are not ODFormatEnum names
        /// leave the format unchanged, and the rest of the edit is handled by OnCurrentCellChanged.
        /// </summary>
        private void OnComboBoxSelectionChanged(object sender)
        {
            if (sender is KeyValuePair sender2)
            {
                ParseODFormat(sender2.Value);

                if (sender2.Key == EnumHelper.GetDescription(PropertiesType.ODFormat))
                {
                    ModuleEntry.ODFormat = sender2.Value;
                }

                OnCurrentCellChanged(sender);
            }
        }

        /// <summary>
        /// Empty text or a name that is not a member of ODFormatEnum is ignored. A parsed value
        /// outside the listed cases throws ArgumentException.
        /// </summary>
        protected void ParseODFormat(string value)
        {
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out ODFormatEnum odFormatEnum))
            {
                switch (odFormatEnum)
                {
                    // Each case sets the decimal or hex flag and a length value, both read by the
                    // view.
                    case ODFormatEnum.DEC:
                        FormatIsDecimal = true;
                        FormatLength = 0;
                        break;
                    case ODFormatEnum.Dp16s:
                        FormatIsDecimal = true;
                        FormatLength = 2;
                        break;
                    case ODFormatEnum.Dp32s:
                        FormatIsDecimal = true;
                        FormatLength = 4;
                        break;
                    case ODFormatEnum.HexDp32u:
                        FormatIsDecimal = false;
                        FormatLength = 8;
                        break;
                    case ODFormatEnum.HexDp16u:
                        FormatIsDecimal = false;
                        FormatLength = 2;
                        break;
                    case ODFormatEnum.HexDp32u1:
                        FormatIsDecimal = false;
                        FormatLength = 4;
                        break;
                    case ODFormatEnum.DpOs16s:
                        FormatIsDecimal = true;
                        FormatLength = 100;
                        break;
                    case ODFormatEnum.DpOs32s:
                        FormatIsDecimal = true;
                        FormatLength = 101;
                        break;
                    default:
                        throw new ArgumentException(Resources.ActualBaseControlsViewModel_ParseODFormat_Invalid_OD_format_);
                }
            }
        }

        /// <summary>
        /// The dialog is bound to the module entry's own property collection, so edits there change
        /// the model directly. IsPropertyEnabled is raised again because the device may have
        /// changed since it was last read.
        /// </summary>
        private void OnUserControlClick()
        {
            this.Properties = ModuleEntry.Properties;
            RaisePropertyChanged("IsPropertyEnabled");
            ModelessDialogService.Show(this, false);

            // Clicking the widget also moves auto-refreshing help to its topic.
            if (_helpService.AutoRefreshHelp)
            {
                Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(ModuleEntry.HelpTopicIndex, "ShowHelpByIndex"));
            }
        }

        /// <summary>
        /// Opens the same properties dialog as a click, with different display options and without
        /// moving the help view.
        /// </summary>
        private void OnControlPropertiesCommand()
        {
            this.Properties = ModuleEntry.Properties;
            RaisePropertyChanged("IsPropertyEnabled");
            ModelessDialogService.Show(this, true, true, true);
        }
        /// <summary>
        /// Only a change of the current user role changes visibility and editability.
        /// </summary>
        private void OnUserLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentUserRole")
            {
                ChangeUserLevelProperty();
            }
        }

        /// <summary>
        /// The project's connection change is raised under the name IsSystemConnected so bindings
        /// re-read it.
        /// </summary>
        private void OnProjectServiceProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCurrentSystemConnected")
            {
                RaisePropertyChanged("IsSystemConnected");
            }
        }

        /// <summary>
        /// Puts a copy of the widget on the clipboard under a format named after the ModuleEntry
        /// type. The module entry and its data entry are cloned separately, so the copy does not
        /// share the data entry with this widget. ClipboardChanged tells the UI service that new
        /// content can be pasted.
        /// </summary>
        private void OnCopyControlCommand()
        {
            System.Windows.Forms.DataFormats.Format objDataFormat =
            System.Windows.Forms.DataFormats.GetFormat(typeof(ViewModels.ProjectComponents.ModuleEntry).Name);
            ProjectComponents.ModuleEntry copyModuleEntry =
                (ProjectComponents.ModuleEntry)ModuleEntry.Clone(null, false);
            copyModuleEntry.DataEntry = (DataEntryBase)ModuleEntry.DataEntry.Clone(null, true);
            System.Windows.Forms.DataObject objDataObj = new System.Windows.Forms.DataObject(objDataFormat.Name, copyModuleEntry);
            System.Windows.Forms.Clipboard.SetDataObject(objDataObj);

            UIControlService.ClipboardChanged = true;
        }

        /// <summary>
        /// Returns true when the current system's device dictionary lacks the entry's address, or
        /// when the lookup throws one of the two caught exceptions. Entries that are not object
        /// dictionary elements give true as well.
        /// </summary>
        private bool GetODTypeEnabledStatus(DataEntryBase entry)
        {
            var result = false;

            try
            {
                if (entry is IObjectDictionaryElement objectDictionaryElement)
                {
                    result = ProjectService.CurrentSystem.SystemDevice.DeviceDictionary.IsObjectExist(
                        objectDictionaryElement.Index, objectDictionaryElement.SubIndex);
                }
            }
            catch (Exception ex) when (ex is ArgumentOutOfRangeException || ex is NullReferenceException)
            {
                result = false;
            }

            return !result;
        }

        /// <summary>
        /// IsSafeValue reads the data entry, so replacing the entry must re-raise it.
        /// </summary>
        protected override void OnModuleEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModuleEntryPropertyChanged(sender, e);

            if (e.PropertyName == "DataEntry")
            {
                RaisePropertyChanged(nameof(IsSafeValue));
            }
        }

        /// <summary>
        /// Maps each data entry change to the properties computed from it. Errors affect sending,
        /// warnings affect editability, sending and the safe-value flags, and access affects
        /// IsEnabled.
        /// </summary>
        protected override void OnDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDataEntryPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case nameof(DataEntry<string>.Value):
                    RaisePropertyChanged(nameof(ConvertedValue));
                    break;
                case nameof(DataEntryBase.HasErrors):
                    RaisePropertyChanged(nameof(ErrorToolTipMessage));
                    RaisePropertyChanged(nameof(IsEditable));
                    RaisePropertyChanged(nameof(IsSendEnabled));
                    break;
                case nameof(DataEntryBase.HasWarnings):
                    RaisePropertyChanged(nameof(IsEditable));
                    RaisePropertyChanged(nameof(IsSafeValue));
                    RaisePropertyChanged(nameof(IsSendEnabled));
                    RaisePropertyChanged(nameof(IsSafeValueEnabled));
                    RaisePropertyChanged(nameof(ErrorToolTipMessage));
                    break;
                case nameof(IObjectDictionaryElement.Access):
                    if (DataEntry is IObjectDictionaryElement)
                    {
                        RaisePropertyChanged(nameof(IsEnabled));
                    }

                    break;
            }
        }

        /// <summary>
        /// Calls the service's generic Register with the runtime type of this model and
        /// PropertiesDialogView, so derived widget models register under their own type. GetMethod
        /// finds the public method by name alone, so a second public overload named Register would
        /// make it ambiguous.
        /// </summary>
        protected void RegisterPropertiesDialog()
        {
            var mds = ModelessDialogService;
            //Дата бинд не работал ни как для окна с параметрами, решено попробовать рефлексию, так как когда типы неопределены методы не исполняются
            MethodInfo method = mds.GetType().GetMethod("Register");
            MethodInfo genericMethod = method.MakeGenericMethod(GetType(), typeof(PropertiesDialogView));
            genericMethod.Invoke(mds, null);
        }

        /// <summary>
        /// Each read builds a new command around the same handler.
        /// </summary>
        public virtual RelayCommand ShowHelpCommand => new RelayCommand(OnShowHelpCommand);

        /// <summary>
        /// Shows this widget's help topic whether or not auto-refresh is on, then asks for the help
        /// tab to be selected.
        /// </summary>
        private void OnShowHelpCommand()
        {
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(ModuleEntry.HelpTopicIndex, "ShowHelpByIndex"));
            base.MessengerInstance.Send(true, "TabHelpIsSelected");
        }

        /// <summary>
        /// Entries that are not object dictionary elements never change the flag, so it keeps its
        /// last value.
        /// </summary>
        private void CheckIsCurrentElementShowInHelp(HelpInfo helpinfo)
        {
            if (DataEntry is IObjectDictionaryElement element)
            {
                IsCurrentHelpIndexShown = element.Index == helpinfo.OdIndex && element.SubIndex == helpinfo.OdSubIndex;
            }
        }
    }
}
