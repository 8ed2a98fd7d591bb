/*
 * Common base for controls that edit one device value: it tracks a module entry and the data entry
 * that entry holds, relays their change notices and tells whether the shown value differs from the
 * value last read from the device. Setting ModuleEntry unsubscribes from the old entry, subscribes
 * to the new one and rebinds DataEntry, which in turn moves the data-entry subscription. Any
 * change of either raises HasDifference so the view re-evaluates it. Detach clears ModuleEntry so
 * both subscriptions are removed before cleanup.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using TelleVel.Data;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Interfaces;
using TelleVel.Utils.ChmParser;
using TelleVel.ViewModels.BaseControlViewModels.Interface;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectComponents.DeviceSettingsModuleEntries;
using TelleVel.ViewModels.VisualElementsManagement;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Visibility;
using TelleVel.ViewModels.Widgets;
using TelleVel.Properties;
using DorlaDor;
using DeviceObjectDictionary;
using TelleVel.Models.Helpers;
using TelleVel.ViewModels.Base;
using TelleVel.ViewModels.Widgets.Interfaces;

namespace TelleVel.ViewModels.BaseControlViewModels
{
    /// <summary>
    /// Base control viewmodel class
    /// </summary>
    public abstract class BaseControlViewModel: BaseErrorWarningReporterViewModel, IBaseControlViewModel, IDetachable
    {
        #region Protected Fields

        /// <summary>
        /// Edit items button caption constant
        /// </summary>
        protected static readonly string editItemsButtonCaption = Resources.BaseControlViewModel_editItemsButtonCaption_Edit_List___;
        /// <summary>
        /// Module entry
        /// </summary>
        protected ModuleEntry moduleEntry;
        /// <summary>
        /// Data entry for the control
        /// </summary>
        protected DataEntryBase dataEntryBase;
        /// <summary>
        /// Visibility strategies manager
        /// </summary>
        protected readonly VisibilityContext visibilityContext;
        /// <summary>
        /// View model locator
        /// </summary>
        protected readonly ViewModelLocator viewModelLocator = new ViewModelLocator(); 

        #endregion // Protected Fields

        #region Constructor

        /// <summary>
        /// Creates base view model for controls
        /// </summary>
        /// <param name="moduleEntry">Module entry</param>
        protected BaseControlViewModel(ModuleEntry moduleEntry)
        {
            CommService = viewModelLocator.GlobalCommService;
            ProjectService = viewModelLocator.GlobalProjectService;
            UserLevelService = viewModelLocator.GlobalUserLevelService;
            ModuleEntry = moduleEntry;
            // The visibility context needs both ModuleEntry and UserLevelService, so it is built
            // after they are set.
            visibilityContext = new VisibilityContext(ModuleEntry, UserLevelService);
            visibilityContext.SetVisibilityStrategy(new SimpleVisibilityStrategy());
        }  

        #endregion // Constructor

        #region Destructor

        /// <inheritdoc />
        public override void Detach()
        {
            // Assigning null goes through SetModuleEntry, which removes the handler from the
            // module entry and, by setting DataEntry to null, from the data entry, so neither
            // entry keeps a reference to this view model.
            ModuleEntry = null;
            
            base.Detach();
        }

        #endregion // Destructor

        #region Properties

        #region IBaseControlViewModel Members

        /// <summary>
        /// ModuleEntry of the control
        /// </summary>
        public ModuleEntry ModuleEntry
        {
            get => moduleEntry;
            // SetModuleEntry is virtual, so subclasses can extend what happens on assignment.
            set => SetModuleEntry(value);
        }

        /// <summary>
        /// Data entry for the control
        /// </summary>
        public DataEntryBase DataEntry
        {
            get => dataEntryBase;
            set => SetDataEntry(value);
        }

        /// <inheritdoc />
        public override bool HasErrors => ModuleEntry.HasErrors;

        /// <inheritdoc />
        public override bool HasWarnings => ModuleEntry.HasWarnings;

        /// <inheritdoc />
        protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => ModuleEntry.CollectTreeErrors();

        /// <inheritdoc />
        protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => ModuleEntry.CollectTreeWarnings();

        /// <summary>
        /// CommService for bus communication
        /// </summary>
        protected ICommService CommService { get; }

        /// <summary>
        /// Current user level profile
        /// </summary>
        protected IUserLevelService UserLevelService { get; }

        /// <summary>
        /// ProjectService for project
        /// </summary>
        protected IProjectService ProjectService { get; }

        /// <summary>
        /// Handle module entry change
        /// </summary>
        /// <param name="newModuleEntry">New module entry of the loaded viewmodel</param>
        protected virtual void SetModuleEntry(ModuleEntry newModuleEntry)
        {
            // detach event handler
            if (moduleEntry != null)
            {
                // There is no equality check here: assigning the same entry again removes and
                // re-adds the handler, so it stays attached only once.
                moduleEntry.PropertyChanged -= OnModuleEntryPropertyChanged;
            }

            moduleEntry = newModuleEntry;

            // if module entry exists, attach event handler and set data entry
            if (moduleEntry != null)
            {
                moduleEntry.PropertyChanged += OnModuleEntryPropertyChanged;
                // The assignment goes through the DataEntry setter so the data-entry handler moves
                // as well; a null module entry unbinds the data entry.
                DataEntry = moduleEntry.DataEntry;
            }
            else // reset data entry
            {
                DataEntry = null;
            }

            RaisePropertyChanged(nameof(ModuleEntry));
            // HasDifference depends on the data entry, so it is raised after every rebinding.
            RaisePropertyChanged(nameof(HasDifference));
        }
        /// <summary>
        /// Handle data entry change
        /// </summary>
        /// <param name="newDataEntry">New data entry of the loaded viewmodel</param>
        protected virtual void SetDataEntry(DataEntryBase newDataEntry)
        {
            // Assigning the current entry returns at once and raises nothing.
            if (dataEntryBase == newDataEntry)
            {
                return;
            }

            if (dataEntryBase != null)
            {
                dataEntryBase.PropertyChanged -= OnDataEntryPropertyChanged;
            }

            dataEntryBase = newDataEntry;

            if (dataEntryBase != null)
            {
                dataEntryBase.PropertyChanged += OnDataEntryPropertyChanged;
            }

            RaisePropertyChanged(nameof(DataEntry));
            RaisePropertyChanged(nameof(HasDifference));
        }

        /// <summary>
        /// Current system connection state
        /// </summary>
        public bool IsSystemConnected => ProjectService.IsCurrentSystemConnected;

        /// <summary>
        /// Checks, if the current value is equal to the read from the device.
        /// </summary>
        public bool HasDifference
        {
            get
            {
                // While no system is connected there is no read value to compare against, so no
                // difference is reported.
                if (!IsSystemConnected || dataEntryBase == null)
                {
                    return false;
                }
                // Only object-dictionary entries of byte, ushort, uint, short or int are matched,
                // each by its exact type. For any other entry this stays int.MinValue, and the
                // result is true unless GetValueAsInt also returns int.MinValue.
                var lastReadValue = int.MinValue;
                if (dataEntryBase is ObjectDictionaryDataEntry<byte>)
                {
                    lastReadValue = ((ObjectDictionaryDataEntry<byte>)dataEntryBase).LastReadValue;
                }
                if (dataEntryBase is ObjectDictionaryDataEntry<ushort>)
                {
                    lastReadValue = ((ObjectDictionaryDataEntry<ushort>)dataEntryBase).LastReadValue;
                }
                if (dataEntryBase is ObjectDictionaryDataEntry<uint>)
                {
                    // The unchecked cast maps uint values above int.MaxValue to negative numbers,
                    // e.g. 4294967295 becomes -1.
                    lastReadValue = (int)((ObjectDictionaryDataEntry<uint>)dataEntryBase).LastReadValue;
                }
                if (dataEntryBase is ObjectDictionaryDataEntry<short>)
                {
                    lastReadValue = (short)((ObjectDictionaryDataEntry<short>)dataEntryBase).LastReadValue;
                }
                if (dataEntryBase is ObjectDictionaryDataEntry<int>)
                {
                    lastReadValue = (int)((ObjectDictionaryDataEntry<int>)dataEntryBase).LastReadValue;
                }

                // Example: a last read value of 100 and a current value of 120 give true; equal
                // values give false.
                return lastReadValue != dataEntryBase.GetValueAsInt();
            }
        }

        #endregion // IBaseControlViewModel Members

        #endregion // Properties

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Process PropertyChanged for ModuleEntry
        /// </summary>
        /// <param name="sender">Event sender ModuleEntry</param>
        /// <param name="e">Event arguments</param>
        protected virtual void OnModuleEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to these four properties mark the project as changed; other module entry
            // properties do not.
            var hasChangedPropertis = new List<string>()
            {
                nameof(ModuleEntry.Description),
                nameof(ModuleEntry.ODFormat),
                nameof(ModuleEntry.HelpTopicIndex),
                nameof(ModuleEntry.AutoRefresh)
            };

            if (hasChangedPropertis.Any(x => x == e.PropertyName))
            {
                ProjectService.HasChanged = true;
            }

            if (e.PropertyName == nameof(ModuleEntry.DataEntry))
            {
                // The module entry got a new data entry, so it is rebound through SetDataEntry,
                // which moves the handler.
                DataEntry = ModuleEntry.DataEntry;
            }
            else if (e.PropertyName == nameof(IErrorWarningReporter.HasErrors))
            {
                // The tooltip texts are rebuilt on each read, so they are raised together with the
                // flags.
                RaisePropertyChanged(nameof(HasErrors));
                RaisePropertyChanged(nameof(ErrorToolTipMessage));
            }
            else if (e.PropertyName == nameof(IErrorWarningReporter.HasWarnings))
            {
                RaisePropertyChanged(nameof(HasWarnings));
                RaisePropertyChanged(nameof(WarningToolTipMessage));
            }

            // Raised for every module entry change, whatever the property.
            RaisePropertyChanged(nameof(HasDifference));
        }
        /// <summary>
        /// Process PropertyChanged for DataEntry
        /// </summary>
        /// <param name="sender">Event sender DataEntry</param>
        /// <param name="e">Event arguments</param>
        protected virtual void OnDataEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of the data entry can alter the comparison, so HasDifference is
            // raised again.
            RaisePropertyChanged(nameof(HasDifference));
        }

        #endregion // Protected Methods

        #endregion // Methods
    }
}
