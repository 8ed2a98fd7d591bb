/*
 * Presents a module's receive and transmit PDO settings as two lists of container view models, one
 * per PDO entry, and passes the module entry's change notifications on to the view. The
 * constructor builds both lists and subscribes to each container's PropertyChanged so the
 * active-item counts refresh when an item's IsActive changes; Detach later removes those
 * subscriptions. Error and warning state is summarized per direction by the nested reporter, which
 * takes a snapshot when it is built, so both reporters are rebuilt whenever the entry raises
 * HasErrors or HasWarnings. The read and write commands hand the whole module entry to the PDO
 * mapping service, and their enable flags depend on system state, device connection and
 * validation.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models.Enums;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.Base;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.ProjectTree;
using TelleVel.ViewModels.Widgets.Interfaces;

#endregion

namespace TelleVel.ViewModels.Widgets.PdoMappingViewModels
{
    /// <summary>
    /// Implements IWriteValue by forwarding read and write to the PDO mapping service and by
    /// mapping the validation check commands onto the module entry's IsSafeValue flag.
    /// </summary>
    public class UCPdoMappingViewModel : UCBaseViewModel , IUserControlViewModel, IWriteValue
    {
        #region Data Members

        /// <summary>
        /// Holds one container per entry of moduleEntry.RxPdos, in the same order; it is filled
        /// only in the constructor.
        /// </summary>
        public ObservableCollection<UCPdoTxRxContainerViewModel> PdoRxContainer { get; set; }
            = new ObservableCollection<UCPdoTxRxContainerViewModel>();

        public ObservableCollection<UCPdoTxRxContainerViewModel> PdoTxContainer { get; set; }
            = new ObservableCollection<UCPdoTxRxContainerViewModel>();

        /// <summary>
        /// These reporters are replaced rather than updated, because a reporter computes its flags
        /// and sets only once, in its constructor.
        /// </summary>
        private PdoMappingGroupErrorWarningReporter rxPdoErrorWarningReporter;
        private PdoMappingGroupErrorWarningReporter txPdoErrorWarningReporter;


        #endregion

        private ViewModelLocator _viewModelLocator;
        private Data.IProjectService _projectService;

        #region Constructors

        public UCPdoMappingViewModel(PdoMappingModuleEntry moduleEntry, ModuleEntryTreeViewModel parentViewModel)
            : base(moduleEntry, parentViewModel)
        {
            // The counter ii gives each container its 1-based position within its direction.
            // Positions 1 to 4 pass false for isCobEnabled and later ones pass true; with six Rx
            // PDOs, only the fifth and sixth get true.
            int ii = 0;
            moduleEntry.RxPdos.ToList().ForEach(x =>
            {
                ii++;
                UCPdoTxRxContainerViewModel uc = new UCPdoTxRxContainerViewModel(moduleEntry, x, ii > 4);
                // Detach removes this handler again.
                uc.PropertyChanged += OnRxItemPropertyChanged;
                PdoRxContainer.Add(uc);
            });

            // The counter is reset so the Tx list also counts from 1.
            ii = 0;
            moduleEntry.TxPdos.ToList().ForEach(x =>
            {
                ii++;
                UCPdoTxRxContainerViewModel uc = new UCPdoTxRxContainerViewModel(moduleEntry, x, ii > 4);
                uc.PropertyChanged += OnTxItemPropertyChanged;
                PdoTxContainer.Add(uc);
            });

            // Taken once here; the read and write commands use it later.
            PdoMappingService = viewModelLocator.PdoMappingService;

            rxPdoErrorWarningReporter = new PdoMappingGroupErrorWarningReporter(moduleEntry.RxPdos);
            txPdoErrorWarningReporter = new PdoMappingGroupErrorWarningReporter(moduleEntry.TxPdos);


            _viewModelLocator = new ViewModelLocator();
            // _projectService feeds IsCANopen, which IsSupported reads.
            _projectService = _viewModelLocator.GlobalProjectService;
        }

        #endregion

        #region Properties
        /// <summary>
        /// False when no current system exists or the project bus is not CAN.
        /// </summary>
        public bool IsSupported => IsCANopen;

        /// <summary>
        /// The expansion state lives on the module entry; changes raised by the entry are passed on
        /// in OnModuleEntryPropertyChanged.
        /// </summary>
        public bool IsRxExpanded
        {
            get { return PdoMappingModuleEntry.IsRxExpanded; }
            set { PdoMappingModuleEntry.IsRxExpanded = value; }
        }

        public bool IsTxExpanded
        {
            get { return PdoMappingModuleEntry.IsTxExpanded; }
            set { PdoMappingModuleEntry.IsTxExpanded = value; }
        }

        public PdoMappingGroupErrorWarningReporter RxPdoErrorWarningReporter { get => rxPdoErrorWarningReporter; }
        public PdoMappingGroupErrorWarningReporter TxPdoErrorWarningReporter { get => txPdoErrorWarningReporter; }

        public bool IsSafeValue
        {
            get { return PdoMappingModuleEntry.IsSafeValue; }
            set { PdoMappingModuleEntry.IsSafeValue = value; }
        }

        /// <summary>
        /// The safe-value toggle is available only while the module entry reports no warnings. It
        /// is re-raised when HasWarnings or HasErrors changes.
        /// </summary>
        public bool IsSafeValueEnabled
        {
            get { return !PdoMappingModuleEntry.HasWarnings; }
        }


        /// <summary>
        /// A new RelayCommand is built on each get, with no CanExecute predicate.
        /// </summary>
        public RelayCommand OnReadPdoSettings
        {
            get { return new RelayCommand(OnReadValueCommand); }
        }

        public RelayCommand OnWritePdoSettings
        {
            get { return new RelayCommand(OnWriteValueCommand); }
        }

        /// <summary>
        /// Counts the containers whose IsActive is true, and is recomputed on each get. For
        /// example, 3 active Rx PDOs format the resource string with 3. OnRxItemPropertyChanged
        /// re-raises it.
        /// </summary>
        public string RxActiveItems
        {
            get
            {
                var activecount = PdoRxContainer.ToList().Where(x => x.IsActive).Count();
                return String.Format(Resources.UCPdoMappingViewModel_RxActiveItems_Active_Items___0__, activecount);
            }
        }

        /// <summary>
        /// All conditions must hold: a system exists, it is not in firmware update, its device is
        /// connected to firmware, the entry validates, and the entry has no errors. The &amp;&amp;
        /// chain stops before Validate() once an earlier condition fails.
        /// </summary>
        public bool IsSendEnabled
        {
            get
            {
                return moduleEntry.GetZenneTraSystem() != null
                       && moduleEntry.GetZenneTraSystem().State != SystemState.FirmwareUpdate
                       && moduleEntry.GetZenneTraSystem().State != SystemState.FirmwareUpdate
                       && moduleEntry.GetZenneTraSystem().SystemDevice?.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware
                       && (moduleEntry as PdoMappingModuleEntry).Validate()
                       && !(moduleEntry as PdoMappingModuleEntry).HasErrors;
            }
        }

        /// <summary>
        /// Uses the same system and connection checks as IsSendEnabled but without validation, so
        /// reading remains possible while the mapping has errors.
        /// </summary>
        public bool IsRxButtonEnabled
        {
            get
            {
                return moduleEntry.GetZenneTraSystem() != null
                       && moduleEntry.GetZenneTraSystem().State != SystemState.FirmwareUpdate
                       && moduleEntry.GetZenneTraSystem().State != SystemState.FirmwareUpdate
                       && moduleEntry.GetZenneTraSystem().SystemDevice?.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToFirmware;
            }
        }

        public string TxActiveItems
        {
            get
            {
                // Counts active containers the same way as RxActiveItems, but over the Tx list.
                var activecount = PdoTxContainer.ToList().Where(x => x.IsActive).Count();
                return String.Format(Resources.UCPdoMappingViewModel_RxActiveItems_Active_Items___0__, activecount);
            }
        }
        /// <summary>
        /// Unsubscribes and detaches every child container before the base detach; ToList iterates
        /// over a copy of each collection.
        /// </summary>
        public override void Detach()
        {
            PdoRxContainer.ToList().ForEach(x =>
            {
                x.PropertyChanged -= OnRxItemPropertyChanged;
                x.Detach();
            });
            PdoTxContainer.ToList().ForEach(x =>
            {
                x.PropertyChanged -= OnTxItemPropertyChanged;
                x.Detach();
            });

            base.Detach();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Besides the base handling, re-raises the three flags whose getters read the system
        /// state, connection and bus type.
        /// </summary>
        public override void SetEnableDisableControlsState(object sender, PropertyChangedEventArgs e)
        {
            base.SetEnableDisableControlsState(sender, e);
            RaisePropertyChanged("IsSendEnabled");
            RaisePropertyChanged("IsRxButtonEnabled");
            RaisePropertyChanged("IsSupported");
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Reads the project service on every access, so the result follows the current system and
        /// bus type.
        /// </summary>
        private bool IsCANopen
        {
            get
            {
                if (_projectService.CurrentSystem == null)
                {
                    return false;
                }
                else
                {
                    return _projectService.BusType == DorlaDor.BusType.CAN_BUS;
                }
            }
        }

        private Data.IPdoMappingService PdoMappingService { get; }

        private PdoMappingModuleEntry PdoMappingModuleEntry => moduleEntry as PdoMappingModuleEntry;

        /// <summary>
        /// Only IsActive affects the count, so other container notifications are ignored.
        /// </summary>
        private void OnRxItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "IsActive")
            {
                RaisePropertyChanged("RxActiveItems");
            }

        }

        private void OnTxItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "IsActive")
            {
                RaisePropertyChanged("TxActiveItems");
            }

        }

        /// <summary>
        /// An error or warning change rebuilds both reporters from the current PDO entries and
        /// re-raises the properties derived from that state. Expansion and safe-value changes are
        /// re-raised under the same names.
        /// </summary>
        protected override void OnModuleEntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModuleEntryPropertyChanged(sender, e);

            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasWarnings")
            {
                // New instances are required because the reporter only takes a snapshot. Raising
                // the reporter property names makes bindings fetch the new objects.
                rxPdoErrorWarningReporter = new PdoMappingGroupErrorWarningReporter((moduleEntry as PdoMappingModuleEntry).RxPdos);
                txPdoErrorWarningReporter = new PdoMappingGroupErrorWarningReporter((moduleEntry as PdoMappingModuleEntry).TxPdos);

                RaisePropertyChanged("RxPdoErrorWarningReporter");
                RaisePropertyChanged("TxPdoErrorWarningReporter");

                RaisePropertyChanged("IsSendEnabled");
                RaisePropertyChanged("IsSafeValueEnabled");
            }
            else if (e.PropertyName == "IsRxExpanded")
            {
                RaisePropertyChanged("IsRxExpanded");
            }
            else if (e.PropertyName == "IsTxExpanded")
            {
                RaisePropertyChanged("IsTxExpanded");
            }
            else if (e.PropertyName == "IsSafeValue")
            {
                RaisePropertyChanged("IsSafeValue");
            }
        }


        #endregion


        #region IWriteValue Implementation

        /// <summary>
        /// Passes the whole module entry to the service.
        /// </summary>
        public void OnWriteValueCommand()
        {
            PdoMappingService.WritePdoSettings(moduleEntry as PdoMappingModuleEntry);
        }

        public void OnReadValueCommand()
        {
            PdoMappingService.ReadPdoSettings(moduleEntry as PdoMappingModuleEntry);
        }

        /// <summary>
        /// The check command sets the module entry's safe-value flag, and the uncheck command
        /// clears it.
        /// </summary>
        public void OnValidationCheckCommand()
        {
            IsSafeValue = true;
        }

        public void OnUnValidationCheckCommand()
        {
            IsSafeValue = false;
        }

        #endregion

        /// <summary>
        /// Aggregates errors and warnings across one direction's PDO entries, once, in the
        /// constructor. Each flag is true if any entry has errors or warnings, and the sets merge
        /// every entry's tree errors and warnings, so duplicates appear once. Nothing updates
        /// afterwards, so later changes need a new reporter; an empty entry list gives false flags
        /// and empty sets.
        /// </summary>
        public class PdoMappingGroupErrorWarningReporter : BaseErrorWarningReporterViewModel
        {
            private ReadOnlyCollection<PdoSettingsDataEntry> pdoSettingsDataEntries;
            private HashSet<ZenneTraErrorType> errors = new HashSet<ZenneTraErrorType>();
            private HashSet<ZenneTraWarningType> warnings = new HashSet<ZenneTraWarningType>();

            public PdoMappingGroupErrorWarningReporter(ReadOnlyCollection<PdoSettingsDataEntry> pdoSettingsDataEntries)
            {
                this.pdoSettingsDataEntries = pdoSettingsDataEntries;

                HasErrors = pdoSettingsDataEntries.Any(x => x.HasErrors);
                HasWarnings = pdoSettingsDataEntries.Any(x => x.HasWarnings);

                foreach (var item in pdoSettingsDataEntries)
                {
                    errors.UnionWith(item.CollectTreeErrors());
                }

                foreach (var item in pdoSettingsDataEntries)
                {
                    warnings.UnionWith(item.CollectTreeWarnings());
                }
            }

            public override bool HasErrors { get; }
            public override bool HasWarnings { get; }


            protected override IEnumerable<ZenneTraErrorType> GetProjectTreeErrors() => errors;
            protected override IEnumerable<ZenneTraWarningType> GetProjectTreeWarnings() => warnings;
        }
    }
}
