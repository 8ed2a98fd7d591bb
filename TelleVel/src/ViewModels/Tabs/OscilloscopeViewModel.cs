/*
 * Mirrors the current project's oscilloscopes into a combo list for an oscilloscope tab, and
 * drives starting, stopping and clearing of the one the project service marks as active. Each
 * combo item splits its oscilloscope's enabled channels into up to three view groups of channel
 * adapters. Each adapter copies the live curve's points and the kept curve history into series
 * objects for the chart. The tab listens to the project service, the project's oscilloscope and
 * system-name lists, and the active oscilloscope. It snapshots the button and combo enabled states
 * before each change and raises notifications only for states that changed. Every event
 * subscription is undone in Dispose or Detach, and the state LED blinks through a one-second timer
 * while acquisition is starting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.Messaging;

using GalaSoft.MvvmLight.CommandWpf;

using lanbenia.pnds.model.enums;
using lanbenia.pnds.view.style;
using lanbenia.pnds.viewmodel.messages;

using TelleVel.Common;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.ViewModels.ActualValues;
using TelleVel.ViewModels.BaseControlViewModels;
using TelleVel.ViewModels.DlgService;
using TelleVel.ViewModels.Dialogs;
using TelleVel.Views.Dialogs;

using DorlaDor.Constants;

using MideRen;

using Serilog;

namespace TelleVel.ViewModels.Tabs;

/// <summary>
/// Tab view model that can be detached into its own window. It keeps the combo list in the same
/// order as the project's oscilloscope list, and it switches at most one oscilloscope on at a time
/// through the project service.
/// </summary>
public class OscilloscopeViewModel : BaseDetachableViewModel, IEmergencyStoppable
{
    /// <summary>
    /// Shared dialog title for validation and activation errors that ToggleOscilloscope and
    /// ActivateOscilloscope show.
    /// </summary>
    private static readonly string _errorMessageBoxTitle = Properties.Resources.DeviceSystemInfoViewModel_NanoJStatusText_Error;

    /// <summary>
    /// One combo entry per project oscilloscope. It owns the channel adapters it creates and
    /// disposes them when it regroups its channels or is disposed.
    /// </summary>
    public class OscilloscopeComboItem : PropertyChangedPublisher
    {
        private readonly IOscilloscope _oscilloscope;
        private ZenneTraViewPort _viewPort;
        /// <summary>
        /// The channels currently subscribed for ViewIndex changes. The same set is kept so exactly
        /// these channels can be unsubscribed on the next regroup or on dispose.
        /// </summary>
        private List<IOscilloscopeChannel> _enabledChannelsList = null;


        public OscilloscopeComboItem(IOscilloscope oscilloscope)
        {
            _oscilloscope = oscilloscope;
            _oscilloscope.PropertyChanged += OnOscilloscopePropertyChanged;
            // The view port is computed before the first grouping. ChannelCollections is assigned
            // inside UpdateEnabledChannelCollections, so it is never null once construction
            // finishes.
            ResetViewPort();
            UpdateEnabledChannelCollections();
        }


        /// <summary>
        /// Holds one inner list per view that has at least one channel, in ascending view index
        /// order. Empty views are left out, so an outer index matches ViewIndex only when every
        /// lower view has channels.
        /// </summary>
        public ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>> ChannelCollections { get; private set; }

        public IOscilloscope Oscilloscope => _oscilloscope;
        /// <summary>
        /// Nothing raises a change for this value. When a system is renamed,
        /// OnSystemNamesCollectionChanged replaces the whole combo item so bindings read the new
        /// name.
        /// </summary>
        public string SystemName => _oscilloscope.SystemOwner.Name;
        public string OscilloscopeName => _oscilloscope.Name;

        public ZenneTraViewPort ViewPort
        {
            get => _viewPort;
            set => SetProperty(ref _viewPort, value);
        }

        /// <summary>
        /// Sets the visible time span to start at zero. It spans the configured duration when one
        /// is used. With a buffer stop limit, it spans as much time as the sample buffers can hold
        /// when split evenly across the enabled channels.
        /// </summary>
        public void ResetViewPort()
        {
            try
            {
                // This span is kept when neither a duration nor a buffer limit applies, and also
                // when no channel is enabled.
                var duration = 60000u;
                if (Oscilloscope.UsingDuration)
                    duration = Oscilloscope.Duration;
                else if (Oscilloscope.StopOption == OscilloscopeStopOption.BuffersLimit)
                {
                    var channelCount = (uint)Oscilloscope.EnabledChannels.Count();

                    // A buffer count of zero means all sampler data buffers may be used.
                    var sampleBufferCount = Oscilloscope.NumberOfSampleBuffers == 0 ? SamplerConstants.TotalNumberOfChannelDataBuffers : Oscilloscope.NumberOfSampleBuffers;
                    
                    // With no enabled channels the division is skipped and the default span stays.
                    // Otherwise the result is truncated: 10 buffers over 4 channels gives 2
                    // buffers each, so the span is 2 × SingleChannelDataBufferSize × Interval.
                    if (channelCount != 0)
                        duration = ((sampleBufferCount / channelCount) * SamplerConstants.SingleChannelDataBufferSize * Oscilloscope.Interval);
                }

                ViewPort = new ZenneTraViewPort(0, duration);
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog instead of being thrown. The constructor calls this
                // method, so a bad setting does not stop the combo item from being built.
                ViewModelLocator vml = new ViewModelLocator();
                IDialogMessage _dialogMessage = vml.GlobalDialogMessage;
                _dialogMessage.ShowError(ex.Message, Properties.Resources.OscilloscopeComboItem_ResetViewPort_Error_showing_Oscilloscope);
            }
        }


        /// <summary>
        /// Unhooks the per-channel and oscilloscope handlers and disposes every channel adapter in
        /// the current grouping. This runs only on the first call with disposing set.
        /// </summary>
        internal override bool Dispose(bool disposing)
        {
            var disposeWasExecuted = false;

            if (!Disposed)
            {
                if (disposing)
                {
                    _enabledChannelsList?.ForEach(c => c.PropertyChanged -= OnOscilloscopeChannelPropertyChanged);

                    foreach (var channelCollection in ChannelCollections)
                        foreach (var channel in channelCollection)
                            (channel as ZenneTraChannel).Dispose();

                    _oscilloscope.PropertyChanged -= OnOscilloscopePropertyChanged;
                }

                disposeWasExecuted = base.Dispose(disposing);
            }

            return disposeWasExecuted;
        }


        /// <summary>
        /// Only name, enabled-channel and view-count changes matter here. Both of the latter
        /// rebuild the whole grouping.
        /// </summary>
        private void OnOscilloscopePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    RaisePropertyChanged("OscilloscopeName");
                    break;
                case "EnabledChannels":
                    UpdateEnabledChannelCollections();
                    break;
                case "NumberOfViews":
                    UpdateEnabledChannelCollections();
                    break;
            }
        }

        /// <summary>
        /// A channel moving to another view rebuilds all groups, because the adapters are created
        /// per grouping.
        /// </summary>
        private void OnOscilloscopeChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ViewIndex":
                    UpdateEnabledChannelCollections();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the view groups from scratch. It unsubscribes the old channels, subscribes the
        /// current enabled ones, wraps each in a new adapter placed by its ViewIndex, publishes the
        /// new groups, and only then disposes the old adapters.
        /// </summary>
        private void UpdateEnabledChannelCollections()
        {
            // First, stop listening for ChannelView index changes for older _enabledChannelsList.
            _enabledChannelsList?.ForEach(c => c.PropertyChanged -= OnOscilloscopeChannelPropertyChanged);

            // Put all channels in their own view (for simplicity).
            var viewsList = new ObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>();
            var channelsList = new ObservableCollection<IZenneTraOscChannel>[3];    // Only 3 views are supported (6 y-axes in total).

            for (var i = 0; i < channelsList.Length; i++)
                channelsList[i] = new ObservableCollection<IZenneTraOscChannel>();

            // The snapshot taken here is what later unsubscription uses, even if the
            // oscilloscope's enabled set changes in between.
            _enabledChannelsList = _oscilloscope.EnabledChannels.ToList();      // List of all enabled channels.

            // Then, start listening for ChannelView index changes.
            _enabledChannelsList?.ForEach(c => c.PropertyChanged += OnOscilloscopeChannelPropertyChanged);

            // Categorizing enabled channels in their respective views base on channels ViewIndex property.
            foreach (var channel in _enabledChannelsList)
            {
                ZenneTraChannel zenneTraChannel = null;
                var viewIndex = channel.ViewIndex;
                // A channel whose ViewIndex is outside 0 to 2 gets no adapter and is not shown. It
                // stays subscribed, so moving it into range later triggers a regroup and brings it
                // into view.
                if (viewIndex >= 0 && viewIndex < channelsList.Length)
                {
                    zenneTraChannel = new ZenneTraChannel(channel);
                    channelsList[viewIndex].Add(zenneTraChannel);
                }
            }

            for (var i = 0; i < channelsList.Length; i++)
            {
                if (channelsList[i].Count > 0)
                    viewsList.Add(new ReadOnlyObservableCollection<IZenneTraOscChannel>(channelsList[i]));
            }

            // The old groups are kept aside so their adapters can be disposed after the new groups
            // are published. That way bindings never see adapters that have stopped listening.
            var oldChannelCollections = ChannelCollections;

            ChannelCollections = new ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>(viewsList);

            // Dispose old channel collections.
            if (oldChannelCollections != null)
            {
                foreach (var channelCollection in oldChannelCollections)
                    foreach (var channel in channelCollection)
                        (channel as ZenneTraChannel).Dispose();
            }

            // Raised by hand because the setter is a plain private auto-property and does not
            // notify.
            RaisePropertyChanged("ChannelCollections");
        }
    } // OscilloscopeComboItem


    /// <summary>
    /// Adapts one oscilloscope channel for the chart. It copies the live curve into DataSeries as
    /// points arrive, and keeps up to Overlap minus one past curves in HistoricalDataSeries, newest
    /// first.
    /// </summary>
    private class ZenneTraChannel : PropertyChangedPublisher, IZenneTraOscChannel
    {
        /// <summary>
        /// This series is replaced, not cleared, when the channel switches to another active curve.
        /// Readers must re-read DataSeries after that change is raised.
        /// </summary>
        private ZenneTraOscDataSeries _sampledData;
        private List<IZenneTraOscDataSeries> _sampledDataHistory;
        /// <summary>
        /// A read-only view over _sampledDataHistory. In-place edits to the list show through it,
        /// but it is rebuilt whenever the list object itself is replaced.
        /// </summary>
        private ReadOnlyCollection<IZenneTraOscDataSeries> _sampledDataHistoryReadOnly;
        private IObservableSampledValuesCollection _activeCurve;
        private ReadOnlyObservableCollection<ISampledValuesCollection> _curveHistory;

        private readonly IOscilloscopeChannel _oscilloscopeChannel = null;


        public ZenneTraChannel(IOscilloscopeChannel oscilloscopeChannel)
        {
            _sampledData = new ZenneTraOscDataSeries();

            _oscilloscopeChannel = oscilloscopeChannel;
            _oscilloscopeChannel.PropertyChanged += OscilloscopeChannelPropertyChanged;
            // The oscilloscope is watched for Overlap changes, which alter how many past curves
            // are kept.
            _oscilloscopeChannel.Oscilloscope.PropertyChanged += OscilloscopePropertyChanged;

            _activeCurve = _oscilloscopeChannel.ActiveCurve;
            if (_activeCurve != null)
            {
                // Using the _activeCurve as the Curve data source for Oscilloscope from its creation ensuring a correct visualization of the oscilloscope enabled channel.
                CopyCurveData(_activeCurve, _sampledData);

                // Subscribing after the initial copy means only points added later arrive through
                // the handler.
                _activeCurve.CollectionChanged += ActiveCurveCollectionChanged;
            }

            //
            // Setting oscilloscopes curves history
            //
            _sampledDataHistory = new List<IZenneTraOscDataSeries>();
            _sampledDataHistoryReadOnly = new ReadOnlyCollection<IZenneTraOscDataSeries>(_sampledDataHistory);
            _curveHistory = _oscilloscopeChannel.CurvesHistory;

            if (_curveHistory != null)
            {
                // Fills the history from the existing curves before listening, so later Add events
                // only prepend new curves.
                CopyCurveHistoryData();
                ((INotifyCollectionChanged)_curveHistory).CollectionChanged += CurveHistoryCollectionChanged;
            }
        }


        /// <summary>
        /// A changed Overlap rebuilds the history from the source, since trimming alone cannot
        /// bring back curves that were already dropped.
        /// </summary>
        private void OscilloscopePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Overlap")
            {
                CopyCurveHistoryData();
            }
        }

        /// <summary>
        /// Handles only Add. Each new curve is copied and put at the front, then the list is
        /// trimmed from the end to Overlap minus one entries.
        /// </summary>
        private void CurveHistoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    var sampledDataNew = new ZenneTraOscDataSeries();
                    // History items are cast to IObservableSampledValuesCollection to read their
                    // points.
                    foreach (var data in item as IObservableSampledValuesCollection)
                    {
                        sampledDataNew.AddData(data.Time, data.Value);
                    }
                    _sampledDataHistory.Insert(0, sampledDataNew);
                }

                // Example with Overlap 3: after adding one curve to two kept ones, the count is 3,
                // so 3 − 3 + 1 = 1 entry is removed from the end, leaving the two newest.
                var count = _sampledDataHistory.Count - (int)_oscilloscopeChannel.Oscilloscope.Overlap + 1;
                if (count > 0) 
                    _sampledDataHistory.RemoveRange(_sampledDataHistory.Count - count, count);
            }
        }

        /// <summary>
        /// Only Add events are mirrored. Points removed from the live curve are not removed from
        /// the series.
        /// </summary>
        private void ActiveCurveCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                    _sampledData.AddData((item as IObjectDictionaryEntryMeasuredValue).Time, (item as IObjectDictionaryEntryMeasuredValue).Value);
            }
        }


        public string Description => _oscilloscopeChannel.ChannelName;
        public IZenneTraOscDataSeries DataSeries => _sampledData;
        public IReadOnlyList<IZenneTraOscDataSeries> HistoricalDataSeries => _sampledDataHistoryReadOnly;
        /// <summary>
        /// Min and Max are the channel's configured lower and upper y-axis bounds. Changes to them
        /// are forwarded as Min and Max.
        /// </summary>
        public double Min => _oscilloscopeChannel.DescentYAxis;
        public double Max => _oscilloscopeChannel.AscentYAxis;
        public Color Color => _oscilloscopeChannel.Color;
        public IOscilloscopeChannel OscilloscopeChannel => _oscilloscopeChannel;
        public ulong Iteration { get; set; }
        public bool BoundToChannel => _oscilloscopeChannel.Binding.Equals(OscilloscopeChannelBinding.BindedToChannel);


        /// <summary>
        /// Detaches from the channel, the live curve, the curve history and the oscilloscope. The
        /// oscilloscope handler is removed only when the channel still has an owner.
        /// </summary>
        internal override bool Dispose(bool disposing)
        {
            var disposeWasExecuted = false;

            if (!Disposed)
            {
                if (disposing)
                {
                    _oscilloscopeChannel.PropertyChanged -= OscilloscopeChannelPropertyChanged;
                    if (_activeCurve != null)
                    {
                        _activeCurve.CollectionChanged -= ActiveCurveCollectionChanged;
                    }
                    if (_curveHistory != null)
                    {
                        ((INotifyCollectionChanged)_curveHistory).CollectionChanged -= CurveHistoryCollectionChanged;
                    }
                    if (_oscilloscopeChannel.Oscilloscope != null)
                    {
                        _oscilloscopeChannel.Oscilloscope.PropertyChanged -= OscilloscopePropertyChanged;
                    }
                }
                disposeWasExecuted = base.Dispose(disposing);
            }

            return disposeWasExecuted;
        }


        /// <summary>
        /// Renames the channel's property changes to the adapter's property names. On a curve or
        /// history swap, it rewires the collection handlers before announcing the new series.
        /// </summary>
        private void OscilloscopeChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ChannelName":
                    RaisePropertyChanged("Description");
                    break;
                case "DescentYAxis":
                    RaisePropertyChanged("Min");
                    break;
                case "AscentYAxis":
                    RaisePropertyChanged("Max");
                    break;
                case "Color":
                    RaisePropertyChanged("Color");
                    break;
                // The old curve is unsubscribed first, so points from a curve that is no longer
                // active never reach the new series.
                case "ActiveCurve":
                    if (_activeCurve != null)
                    {
                        _activeCurve.CollectionChanged -= ActiveCurveCollectionChanged;
                    }

                    _activeCurve = _oscilloscopeChannel.ActiveCurve;
                    _sampledData = new ZenneTraOscDataSeries();
                    if (_activeCurve != null)
                    {
                        _activeCurve.CollectionChanged += ActiveCurveCollectionChanged;
                    }

                    RaisePropertyChanged("DataSeries");
                    break;
                case "CurvesHistory":
                    if (_curveHistory != null)
                    {
                        ((INotifyCollectionChanged)_curveHistory).CollectionChanged -= CurveHistoryCollectionChanged;
                    }

                    _curveHistory = _oscilloscopeChannel.CurvesHistory;
                    // A new list needs a new read-only wrapper, because the old wrapper still
                    // points at the previous list.
                    _sampledDataHistory = new List<IZenneTraOscDataSeries>();
                    _sampledDataHistoryReadOnly = new ReadOnlyCollection<IZenneTraOscDataSeries>(_sampledDataHistory);

                    if (_curveHistory != null)
                    {
                        ((INotifyCollectionChanged)_curveHistory).CollectionChanged += CurveHistoryCollectionChanged;
                    }

                    RaisePropertyChanged("HistoricalDataSeries");
                    break;
            }
        }


        /// <summary>
        /// Appends every point of the source curve to the destination series in source order.
        /// </summary>
        private void CopyCurveData(IObservableSampledValuesCollection source, ZenneTraOscDataSeries destination)
        {
            foreach (var data in source)
            {
                destination.AddData(data.Time, data.Value);
            }                    
        }

        /// <summary>
        /// Rebuilds the history from the channel's curve history, taking the newest curves first so
        /// the order matches the front-insertion in CurveHistoryCollectionChanged. It always raises
        /// HistoricalDataSeries afterwards.
        /// </summary>
        private void CopyCurveHistoryData()
        {
            _sampledDataHistory.Clear();
            
            if (_curveHistory != null)
            {
                var numCurves = (int)_oscilloscopeChannel.Oscilloscope.Overlap - 1; // subtract 1 because the data series is added in the collection changed event
                // The count is capped at the number of curves available. An Overlap of 1 gives
                // zero, so the loop below copies nothing.
                if(numCurves > _curveHistory.Count)
                {
                    numCurves = _curveHistory.Count;
                }
                // Walks from the last source curve backwards. With 5 curves and Overlap 3 the
                // count is 2, so indices 4 and 3 are copied, in that order.
                for (int i = _curveHistory.Count - 1; i >= _curveHistory.Count - numCurves; i--)
                {
                    var sampledDataNew = new ZenneTraOscDataSeries();
                    foreach (var data in _curveHistory[i])
                    {
                        sampledDataNew.AddData(data.Time, data.Value);
                    }
                    _sampledDataHistory.Add(sampledDataNew);
                }
            }

            RaisePropertyChanged("HistoricalDataSeries");

        }
    }

    // TelleVel/ViewModels/Tabs/OscilloscopeViewModel.cs
    private readonly IProjectService _projectService;
    private readonly IDialogMessage _dialogMessage;
    private readonly IModelessDialogService _modelessDialogMessage;
    /// <summary>
    /// Kept in the same order as the project's oscilloscope list. Bindings read it through the
    /// read-only wrapper below.
    /// </summary>
    private readonly ObservableCollection<OscilloscopeComboItem> _oscilloscopeComboItems;
    private readonly ReadOnlyObservableCollection<OscilloscopeComboItem> _oscilloscopeComboItemsReadOnly;

    private readonly RelayCommand _toggleOscilloscopeCommand;
    private readonly RelayCommand _clearOscilloscopeCommand;
    /// <summary>
    /// Ticks once a second while the LED should blink and calls UpdateStateLED, which flips the LED
    /// each time.
    /// </summary>
    private readonly DispatcherTimer _blinkStateLEDTimer;

    private Boolean _stateLEDOn = false;
    /// <summary>
    /// A local copy of the project service's active oscilloscope. It is needed so the
    /// HaveCollectedData handler can be removed from the same instance that it was added to.
    /// </summary>
    private IOscilloscope _activeOscilloscope = null;
    private OscilloscopeComboItem _oscilloscopeComboSelectedItem = null;
    /// <summary>
    /// The project lists currently subscribed. They are cleared and resubscribed whenever the
    /// project changes.
    /// </summary>
    private ReadOnlyObservableCollection<IOscilloscope> _oscilloscopes = null;
    private ReadOnlyObservableCollection<KeyValuePair<Object, String>> _systemNames = null;

    private OscilloscopesViewModel _oscilloscopesViewModel = null;

    /// <summary>
    /// Wires the commands, the LED timer and the services. If a project is already open, it fills
    /// the combo right away instead of waiting for a Project change.
    /// </summary>
    public OscilloscopeViewModel() : base()
    {
        _toggleOscilloscopeCommand = new RelayCommand(ToggleOscilloscope, OscilloscopeToggleButtonEnabled);
        _clearOscilloscopeCommand = new RelayCommand(ClearOscilloscope, OscilloscopeClearButtonEnabled);

        _blinkStateLEDTimer = new DispatcherTimer();
        _blinkStateLEDTimer.Interval = new TimeSpan(0, 0, 1);
        _blinkStateLEDTimer.Tick += BlinkStateLEDTimer;

        ViewModelLocator vml = new ViewModelLocator();
        _dialogMessage = vml.GlobalDialogMessage;
        _modelessDialogMessage = vml.ModelessDialogService;
        // Registers the properties dialog view for this view model type with the modeless dialog
        // service.
        _modelessDialogMessage.Register<OscilloscopeViewModel, PropertiesDialogView>();

        _projectService = vml.GlobalProjectService;
        _projectService.PropertyChanged += OnProjectServicePropertyChanged;

        _oscilloscopeComboItems = new ObservableCollection<OscilloscopeComboItem>();
        _oscilloscopeComboItemsReadOnly = new ReadOnlyObservableCollection<OscilloscopeComboItem>(_oscilloscopeComboItems);

        if (_projectService.Project != null)
            ProjectChanged();

        _oscilloscopesViewModel = vml.OscilloscopesViewModelInstance;
    }

    // View helper
    public RelayCommand WindowClosedCommand
    {
        get
        {
            // Each read builds a new command that only sends the window-closed message.
            return new RelayCommand(OnWindowClosed, false);
        }
    }
    /// <summary>
    /// Each of these flags has a negated twin so the view can bind visibility either way without a
    /// converter.
    /// </summary>
    public Boolean ActiveOscilloscope => _projectService != null && _projectService.ActiveOscilloscope != null;
    public Boolean NoActiveOscilloscope => _projectService == null || _projectService.ActiveOscilloscope == null;
    public bool SelectedOscilloscope => _oscilloscopeComboSelectedItem != null;
    public bool NoSelectedOscilloscope => _oscilloscopeComboSelectedItem == null;
    /// <summary>
    /// Null unless an item is selected and its oscilloscope is an OscilloscopeSettingsDataEntry.
    /// </summary>
    public OscilloscopeSettingsDataEntry CurrentOscilloscopeDataEntry => _oscilloscopeComboSelectedItem != default(OscilloscopeComboItem) && _oscilloscopeComboSelectedItem.Oscilloscope is OscilloscopeSettingsDataEntry
        ? _oscilloscopeComboSelectedItem.Oscilloscope as OscilloscopeSettingsDataEntry
        : null;
    /// <summary>
    /// Builds a new settings view model on every read. The Can… checks below call it too, so each
    /// command query allocates one.
    /// </summary>
    public OscilloscopeSettingsViewModel CurrentOscilloscope => _oscilloscopeComboSelectedItem != default(OscilloscopeComboItem) && _oscilloscopeComboSelectedItem.Oscilloscope is OscilloscopeSettingsDataEntry
        ? new OscilloscopeSettingsViewModel(_oscilloscopeComboSelectedItem.Oscilloscope as OscilloscopeSettingsDataEntry)
        : null;
    /// <summary>
    /// True while the active oscilloscope has a manual stop option, that is, it runs until stopped.
    /// </summary>
    public bool EndlessOscilloscopeRunning => _activeOscilloscope != null && _activeOscilloscope.StopOption == OscilloscopeStopOption.Manual;
    public ReadOnlyObservableCollection<OscilloscopeComboItem> OscilloscopeComboItems => _oscilloscopeComboItemsReadOnly;

    /// <summary>
    /// False when there is no comm adapter, no current system, or the system device reports no
    /// connection. Activation is refused unless this is true.
    /// </summary>
    private bool IsDeviceConnected
    {
        get
        {
            if (_projectService.CommService.Adapter == null || _projectService.CurrentSystem == null)
                return false;

            if (_projectService.CurrentSystem.SystemDevice.ConnectionState == Nlc.DeviceConnectionStateInfo.DeviceConnectedToNone)
                return false;

            return true;
        }
    }

    /// <summary>
    /// The button states are captured before the field changes and compared after, so
    /// CanExecuteChanged fires only when a button's state really changed. The remaining
    /// notifications are raised on every set.
    /// </summary>
    public OscilloscopeComboItem OscilloscopeComboSelectedItem
    {
        get => _oscilloscopeComboSelectedItem;
        set
        {
            var buttonToggleEnabled = false;
            var buttonClearEnabled = false;
            BeginUpdateOscilloscopeComboSelection(ref buttonToggleEnabled, ref buttonClearEnabled);
            if (Set(ref _oscilloscopeComboSelectedItem, value))
            {
                EndUpdateOscilloscopeComboSelection(buttonToggleEnabled, buttonClearEnabled);
            }
            RaisePropertyChanged("OscilloscopeComboSelectedItem");
            RaisePropertyChanged("CurrentOscilloscope");

            RaisePropertyChanged("ActiveOscilloscope");
            RaisePropertyChanged("NoActiveOscilloscope");
            RaisePropertyChanged("SelectedOscilloscope");
            RaisePropertyChanged("NoSelectedOscilloscope");
        }
    }

    public Boolean OscilloscopeComboItemsEnabled
    {
        get
        {
            // The combo is locked while any oscilloscope is active, so the selection cannot change
            // during a run.
            return IsOscilloscopes() && _projectService.ActiveOscilloscope == null;
        }
    }

    public Boolean OscilloscopeToggleButtonEnabled
    {
        get
        {
            // The toggle is usable to stop the active oscilloscope, or to start the selected one,
            // and in both cases only while a device is connected.
            return (ActiveOscilloscope || IsSelectedOscilloscope()) && IsDeviceConnected;
        }
    }

    public RelayCommand ToggleOscilloscopeCommand => _toggleOscilloscopeCommand;

    public Boolean OscilloscopeClearButtonEnabled
    {
        get
        {
            // The active oscilloscope takes priority over the selection when deciding whether
            // there is data to clear.
            if (_activeOscilloscope != null)
                return _activeOscilloscope.HaveCollectedData;
            else if (_oscilloscopeComboSelectedItem != null)
                return _oscilloscopeComboSelectedItem.Oscilloscope.HaveCollectedData;

            return false;
        }
    }

    public RelayCommand ClearOscilloscopeCommand => _clearOscilloscopeCommand;

    /// <summary>
    /// Highlighted while the LED is on, and shaded otherwise.
    /// </summary>
    public Brush StateLEDFill => _stateLEDOn ? GenericResources.ReferenceHighlightBrush : GenericResources.ReferenceShadeBrush3;

    /// <summary>
    /// Stops the LED timer, deactivates any running oscilloscope, removes every subscription this
    /// view model added, and disposes all combo items before the base detach.
    /// </summary>
    public override void Detach()
    {
        _blinkStateLEDTimer.IsEnabled = false;

        _projectService.DeactivateOscilloscope();

        if (_oscilloscopes != null)
        {
            ((INotifyCollectionChanged)_oscilloscopes).CollectionChanged -= OnProjectOscilloscopesCollectionChanged;
        }

        if (_systemNames != null)
        {
            ((INotifyCollectionChanged)_systemNames).CollectionChanged -= OnSystemNamesCollectionChanged;
        }

        _projectService.PropertyChanged -= OnProjectServicePropertyChanged;

        if (_activeOscilloscope != null)
        {
            _activeOscilloscope.PropertyChanged -= OnActiveOscilloscopePropertyChanged;
        }

        foreach (var c in _oscilloscopeComboItems)
        {
            c.Dispose();
        }

        _blinkStateLEDTimer.Tick -= BlinkStateLEDTimer;

        base.Detach();
    }


    private Boolean IsOscilloscopes() => _oscilloscopeComboItems.Any();

    private bool IsSelectedOscilloscope() => _oscilloscopeComboSelectedItem != null;

    /// <summary>
    /// The Begin and End pairs bracket a change: Begin records the current enabled states, and End
    /// raises notifications only for those that differ afterwards.
    /// </summary>
    private void BeginUpdateOscilloscopeComboSelection(ref Boolean buttonToggleEnabled, ref Boolean buttonClearEnabled)
    {
        buttonToggleEnabled = OscilloscopeToggleButtonEnabled;
        buttonClearEnabled = OscilloscopeClearButtonEnabled;
    }

    private void EndUpdateOscilloscopeComboSelection(Boolean buttonToggleEnabledInitially, Boolean buttonClearEnabledInitially)
    {
        var value = OscilloscopeToggleButtonEnabled;
        if (value != buttonToggleEnabledInitially)
        {
            _toggleOscilloscopeCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("OscilloscopeToggleButtonEnabled");
        }

        value = OscilloscopeClearButtonEnabled;
        if (value != buttonClearEnabledInitially)
        {
            _clearOscilloscopeCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("OscilloscopeClearButtonEnabled");
        }
    }

    private void BeginUpdateOscilloscopeComboItems(ref Boolean comboEnabled, ref Boolean buttonToggleEnabled, ref Boolean buttonClearEnabled)
    {
        comboEnabled = OscilloscopeComboItemsEnabled;
        BeginUpdateOscilloscopeComboSelection(ref buttonToggleEnabled, ref buttonClearEnabled);
    }

    private void EndUpdateOscilloscopeComboItems(Boolean comboEnabledInitially, Boolean buttonToggleEnabledInitially, Boolean buttonClearEnabledInitially)
    {
        var value = OscilloscopeComboItemsEnabled;
        if (value != comboEnabledInitially)
        {
            RaisePropertyChanged("OscilloscopeComboItemsEnabled");
        }

        EndUpdateOscilloscopeComboSelection(buttonToggleEnabledInitially, buttonClearEnabledInitially);
    }

    /// <summary>
    /// Items are disposed from a snapshot and then cleared on the UI dispatcher, because the bound
    /// collection may only change on that thread.
    /// </summary>
    private void ClearOscilloscopeComboItems()
    {
        _oscilloscopeComboItems.ToList().ForEach(e => e.Dispose());
        if (!Application.Current.Dispatcher.CheckAccess())
            Application.Current.Dispatcher.Invoke(() => { _oscilloscopeComboItems.Clear(); });
        else
        {
            _oscilloscopeComboItems.Clear();
        }
    }

    /// <summary>
    /// Creates one combo item per project oscilloscope in list order, on the UI dispatcher when
    /// called from another thread.
    /// </summary>
    private void FillOscilloscopeComboItems()
    {
        if (!Application.Current.Dispatcher.CheckAccess())
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var x in _oscilloscopes)
                {
                    _oscilloscopeComboItems.Add(new OscilloscopeComboItem(x));
                }
            });
        else
        {
            foreach (var x in _oscilloscopes)
            {
                _oscilloscopeComboItems.Add(new OscilloscopeComboItem(x));
            }
        }
    }

    /// <summary>
    /// Rebinds to the current project. It drops the old active oscilloscope, list subscriptions and
    /// combo items, then fills the combo and subscribes to the new project's lists and active
    /// oscilloscope.
    /// </summary>
    private void ProjectChanged()
    {
        var comboEnabled = false;
        var buttonToggleEnabled = false;
        var buttonClearEnabled = false;
        BeginUpdateOscilloscopeComboItems(ref comboEnabled, ref buttonToggleEnabled, ref buttonClearEnabled);

        if (_activeOscilloscope != null)
        {
            _activeOscilloscope.PropertyChanged -= OnActiveOscilloscopePropertyChanged;
            _activeOscilloscope = null;

            UpdateStateLED();
        }

        if (_oscilloscopes != null)
        {
            ((INotifyCollectionChanged)_oscilloscopes).CollectionChanged -= OnProjectOscilloscopesCollectionChanged;
            _oscilloscopes = null;
        }

        if (_systemNames != null)
        {
            ((INotifyCollectionChanged)_systemNames).CollectionChanged -= OnSystemNamesCollectionChanged;
            _systemNames = null;
        }

        // Clearing runs even when the new project is null, so closing a project empties the combo.
        ClearOscilloscopeComboItems();

        var project = _projectService.Project;
        if (project != null)
        {
            _oscilloscopes = project.Oscilloscopes;

            // The combo is filled before the list handler is attached, so the initial items are
            // not added twice.
            FillOscilloscopeComboItems();

            ((INotifyCollectionChanged)_oscilloscopes).CollectionChanged += OnProjectOscilloscopesCollectionChanged;

            _systemNames = project.SystemNames;
            ((INotifyCollectionChanged)_systemNames).CollectionChanged += OnSystemNamesCollectionChanged;

            _activeOscilloscope = _projectService.ActiveOscilloscope;
            if (_activeOscilloscope != null)
            {
                _activeOscilloscope.PropertyChanged += OnActiveOscilloscopePropertyChanged;

                UpdateStateLED();
            }
        }

        EndUpdateOscilloscopeComboItems(comboEnabled, buttonToggleEnabled, buttonClearEnabled);
    }

    private void OnProjectServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Project":
                ProjectChanged();
                break;

            // Swaps the cached active oscilloscope for the project service's current one, moving
            // the HaveCollectedData handler across and refreshing the LED.
            case "ActiveOscilloscope":
                var oscilloscopeActiveDeactivated = _activeOscilloscope != null;
                var enabledInitiallyUpdated = false;
                var toggledInitiallyUpdated = false;
                var clearedInitiallyUpdated = false;
                BeginUpdateOscilloscopeComboItems(ref enabledInitiallyUpdated, ref toggledInitiallyUpdated, ref clearedInitiallyUpdated);

                if (oscilloscopeActiveDeactivated)
                {
                    _activeOscilloscope.PropertyChanged -= OnActiveOscilloscopePropertyChanged;
                    _activeOscilloscope = null;

                    UpdateStateLED();
                }

                _activeOscilloscope = _projectService.ActiveOscilloscope;

                var oscilloscopeActiveActivated = _activeOscilloscope != null;
                if (oscilloscopeActiveActivated)
                {
                    _activeOscilloscope.PropertyChanged += OnActiveOscilloscopePropertyChanged;

                    UpdateStateLED();
                }

                // Raised only when an active oscilloscope appeared or disappeared. A direct switch
                // from one to another keeps both flags true and raises nothing here.
                if (oscilloscopeActiveDeactivated != oscilloscopeActiveActivated)
                {
                    RaisePropertyChanged("ActiveOscilloscope");
                    RaisePropertyChanged("EndlessOscilloscopeRunning");
                }

                EndUpdateOscilloscopeComboItems(enabledInitiallyUpdated, toggledInitiallyUpdated, clearedInitiallyUpdated);
                break;

            // The service state decides whether the LED is off, blinking or steady.
            case "OscilloscopeState":
                UpdateStateLED();
                break;

            case "IsCurrentSystemConnected": // helper for button enabled
                RaisePropertyChanged("OscilloscopeToggleButtonEnabled");
                break;
        }
    }

    /// <summary>
    /// Keeps the combo parallel to the project list. Replace and Move events are ignored.
    /// </summary>
    private void OnProjectOscilloscopesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var comboEnabledInitially = false;
        var buttonToggleEnabledInitially = false;
        var buttonClearEnabledInitially = false;
        BeginUpdateOscilloscopeComboItems(ref comboEnabledInitially, ref buttonToggleEnabledInitially, ref buttonClearEnabledInitially);

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                var newItems = e.NewItems;
                var newStartingIndex = e.NewStartingIndex;
                foreach (var x in newItems)
                {
                    // Inserting at successive indices from NewStartingIndex keeps several added
                    // items in the same positions as in the project list.
                    _oscilloscopeComboItems.Insert(newStartingIndex++, new OscilloscopeComboItem(x as IOscilloscope));
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                var oldItems = e.OldItems;
                foreach (var x in oldItems)
                {
                    var oscilloscope = x as IOscilloscope;
                    // Matching is by oscilloscope reference. The combo item is disposed after it
                    // is removed from the list.
                    var oscilloscopeCombo = _oscilloscopeComboItems.First(d => d.Oscilloscope == oscilloscope);
                    _oscilloscopeComboItems.Remove(oscilloscopeCombo);
                    oscilloscopeCombo.Dispose();
                }
                break;

            // Reset only empties the combo; items are not rebuilt here.
            case NotifyCollectionChangedAction.Reset:
                ClearOscilloscopeComboItems();
                break;

            default:
                break;
        }

        EndUpdateOscilloscopeComboItems(comboEnabledInitially, buttonToggleEnabledInitially, buttonClearEnabledInitially);
    }

    /// <summary>
    /// A system's name changed, so every combo item of that system is replaced with a fresh one. If
    /// the selected item is among them, the selection moves to its replacement.
    /// </summary>
    private void OnSystemNamesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The count is taken once. Replacing items in place does not change it, so it bounds the
        // walk below.
        var itemsCount = _oscilloscopeComboItems.Count;
        if (itemsCount < 1)
        {
            return;
        }

        IList items = null;

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Replace:
                items = e.NewItems;
                break;

            case NotifyCollectionChangedAction.Remove:
                items = e.OldItems;
                break;

            default:
                break;
        }

        if (items == null)
        {
            return;
        }

        var selected = _oscilloscopeComboSelectedItem != null;
        var selectedItemRefresh = false;
        foreach (var x in items)
        {
            // The system-name entries are keyed by the system's Guid ID.
            var entry = (KeyValuePair<Object, String>) x;
            var systemID = (Guid) entry.Key;
            var firstItemOfSystem = _oscilloscopeComboItems.FirstOrDefault(o => o.Oscilloscope.SystemOwner.ID.Equals(systemID));
            if (firstItemOfSystem != null)
            {
                var firstItemOfSystemIndex = _oscilloscopeComboItems.IndexOf(firstItemOfSystem);
                // Starts at the system's first item and stops at the first item owned by a
                // different system. Only a consecutive run of that system's items is replaced.
                for (var j = firstItemOfSystemIndex; j < itemsCount; j++)
                {
                    var entry2 = _oscilloscopeComboItems[j].Oscilloscope;
                    if (!entry2.SystemOwner.ID.Equals(systemID))
                    {
                        break;
                    }

                    if (selected)
                    {
                        // Once the selected item has been found, selected is cleared so later
                        // items skip this comparison.
                        selectedItemRefresh = _oscilloscopeComboItems[j].Equals(_oscilloscopeComboSelectedItem);
                    }

                    var oldComboItem = _oscilloscopeComboItems[j];
                    _oscilloscopeComboItems[j] = new OscilloscopeComboItem(entry2);
                    if (selectedItemRefresh)
                    {
                        selected = false;
                        selectedItemRefresh = false;
                        // The replacement is selected before the old item is disposed, so the
                        // selection never points at a disposed item.
                        OscilloscopeComboSelectedItem = _oscilloscopeComboItems[j];
                    }
                    oldComboItem.Dispose();
                }
            }
        }
    }

    private void OnActiveOscilloscopePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Collected data appearing or vanishing changes whether Clear is enabled.
            case "HaveCollectedData": // reflects clear button enabled
                _clearOscilloscopeCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("OscilloscopeClearButtonEnabled");
                break; 
        }
    }

    /// <summary>
    /// Activating needs a connected device and silently does nothing without one, while
    /// deactivating is always attempted. Exceptions from setting Active are shown as an error
    /// dialog.
    /// </summary>
    private void ActivateOscilloscope(IOscilloscope targetOscilloscope, Boolean activate = true)
    {
        if (activate)
        {
            if (!IsDeviceConnected) return;
        }

        try
        {
            targetOscilloscope.Active = activate;
        }
        catch (Exception ex)
        {
            _dialogMessage.ShowError(ex.Message, _errorMessageBoxTitle);
        }
    }

    private void OnWindowClosed()
    {
        var stateMsg = new WindowStateMessage
        {
            State = WindowStateInformation.Closed,
            WindowType = this.GetType()
        };
        WeakReferenceMessenger.Default.Send(stateMsg);
    }

    /// <summary>
    /// If the project has an active oscilloscope, it is stopped whatever is selected. Otherwise the
    /// selected one is validated and started.
    /// </summary>
    private void ToggleOscilloscope()
    {
        bool activate;

        var oscilloscope = _projectService.ActiveOscilloscope;
        if (oscilloscope != null)
        {
            activate = false;
        }
        else
        {
            var selected = _oscilloscopeComboSelectedItem;
            if (selected == null) return;

            oscilloscope = selected.Oscilloscope;

            // A non-empty result is the validation error text. It is shown, and the oscilloscope
            // is not started.
            var strValid = oscilloscope.Validate();
            if (!string.IsNullOrEmpty(strValid))
            {
                _dialogMessage.ShowError(strValid, _errorMessageBoxTitle);
                return;
            }

            activate = true;

            // The view port is reset before starting, so the chart span matches the current
            // duration and buffer settings.
            selected.ResetViewPort();
        }
        ActivateOscilloscope(oscilloscope, activate);
    }

    /// <summary>
    /// Clearing an active oscilloscope stops it, discards its data and restarts it only if it runs
    /// manually. An inactive selected one just has its data cleared. The selection's view port is
    /// reset in both cases.
    /// </summary>
    private void ClearOscilloscope()
    {
        if (!OscilloscopeClearButtonEnabled)
            return;

        var activeOscilloscope = _projectService.ActiveOscilloscope;
        if (activeOscilloscope != null)
        {
            // The oscilloscope is stopped before its data is cleared.
            _projectService.DeactivateOscilloscope();

            activeOscilloscope.ClearCollectedData();

            // A manual-stop run is restarted after clearing, so an endless run keeps going with
            // empty data. Other runs stay stopped.
            if (activeOscilloscope.StopOption == OscilloscopeStopOption.Manual)
            {
                ActivateOscilloscope(activeOscilloscope);
            }
        }
        else
        {
            var selectedOscilloscope = _oscilloscopeComboSelectedItem?.Oscilloscope;
            if (selectedOscilloscope != null && selectedOscilloscope.HaveCollectedData)
            {
                selectedOscilloscope.ClearCollectedData();

                // Raised here because no active oscilloscope handler is attached to report the
                // change.
                _clearOscilloscopeCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("OscilloscopeClearButtonEnabled");
            }
        }
        _oscilloscopeComboSelectedItem?.ResetViewPort();
    }

    /// <summary>
    /// Acquiring lights the LED steadily and Starting flips it on every call, with the timer on.
    /// Any other state turns it off and stops the timer.
    /// </summary>
    private void UpdateStateLED()
    {
        var on = false;
        var blink = false;

        var state = _projectService.OscilloscopeState;
        switch (state)
        {
            case OscilloscopeServiceState.Acquiring:
                on = true;
                break;

            case OscilloscopeServiceState.Starting:
                // Flipping relative to the current state makes each timer tick alternate on, off,
                // on while the service stays in Starting.
                on = !_stateLEDOn;
                blink = true;
                break;

            default:
                break;
        }

        // StateLEDFill is notified only when the value really changes.
        if (_stateLEDOn != on)
        {
            _stateLEDOn = on;
            RaisePropertyChanged("StateLEDFill");
        }

        if (_blinkStateLEDTimer.IsEnabled != blink)
        {
            _blinkStateLEDTimer.IsEnabled = blink;
        }
    }

    private void BlinkStateLEDTimer(object sender, EventArgs e)
    {
        UpdateStateLED();
    }

    public void EmergencyStopActivated()
    {
    }

    /// <summary>
    /// Each read creates a new command. Its CanExecute is evaluated against the current project and
    /// selection when queried.
    /// </summary>
    public RelayCommand AddOscilloscopeCommand => new RelayCommand(AddOscilloscope, IsCurrentSystem);
    public RelayCommand ImportOscilloscopeCommand => new RelayCommand(ImportOscilloscope, IsCurrentSystem);
    public RelayCommand PasteOscilloscopeCommand => new RelayCommand(PasteOscilloscope, CanPasteOscilloscope);
    public RelayCommand CopyOscilloscopeCommand => new RelayCommand(CopyOscilloscope, CanCopyOscilloscope);
    public RelayCommand ExportOscilloscopeCommand => new RelayCommand(ExportOscilloscope, CanExportOscilloscope);
    public RelayCommand RemoveOscilloscopeCommand => new RelayCommand(RemoveOscilloscope, CanRemoveOscilloscope);

    private void AddOscilloscope()
    {
        _projectService.Project.CreateOscilloscope();
        // Selects the last combo item, which is the new oscilloscope when the project adds it at
        // the end of its list.
        OscilloscopeComboSelectedItem = OscilloscopeComboItems.LastOrDefault();
    }

    private void PasteOscilloscope()
    {
        var system = _projectService?.Project?.CurrentSystem;
        if (system != null)
            system.PasteOscilloscope();
    }

    private void ImportOscilloscope()
    {
        var system = _projectService?.Project?.CurrentSystem;
        if (system != null)
        {
            // An empty or null file name means the open dialog was cancelled, and nothing is
            // imported.
            var fileName = _projectService.GetOpenFileName(OscilloscopeSettingsDataEntry.OscilloscopesSubDirectory, OscilloscopeSettingsDataEntry.OscilloscopesFileType, OscilloscopeSettingsDataEntry.OscilloscopeFileExt);
            if (!string.IsNullOrEmpty(fileName))
                system.ImportOscilloscope(fileName);
        }
    }

    private void CopyOscilloscope()
    {
        // Reached only when CanCopyOscilloscope holds. That check uses the same condition as
        // CurrentOscilloscopeDataEntry, so the entry is not null here.
        CurrentOscilloscopeDataEntry.CopyToClipboard();
    }

    private void ExportOscilloscope()
    {
        var oscilloscope = CurrentOscilloscopeDataEntry;
        // Offers the oscilloscope's name as the default file name. A cancelled dialog saves
        // nothing.
        var fileName = _projectService.GetSaveFileName(OscilloscopeSettingsDataEntry.OscilloscopesSubDirectory, OscilloscopeSettingsDataEntry.OscilloscopesFileType, OscilloscopeSettingsDataEntry.OscilloscopeFileExt, oscilloscope.Name);
        if (!string.IsNullOrEmpty(fileName))
            oscilloscope.SaveToFile(fileName);
    }

    /// <summary>
    /// Asks for confirmation, then closes any modeless dialogs opened for this oscilloscope before
    /// deleting it from its project and disposing it.
    /// </summary>
    private void RemoveOscilloscope()
    {
        var oscilloscope = CurrentOscilloscopeDataEntry;
        var message = "Are you sure you want to delete\nthe " + oscilloscope.FullName + "\noscilloscope?";
        var yes = _dialogMessage.ShowQuestion(message, Properties.Resources.delete);
        if (yes)
        {
            object context = CurrentOscilloscopeDataEntry;
            // Dialogs are closed first so none stay bound to a disposed oscilloscope.
            _modelessDialogMessage.CloseModelessDialogs(this, context);

            oscilloscope.ProjectOwner.DeleteOscilloscope(oscilloscope);
            oscilloscope.Dispose();
        }
    }

    private bool CanPasteOscilloscope()
    {
        var system = _projectService?.Project?.CurrentSystem;
        if (system == null)
            return false;
        // Paste is offered only when the current system reports an oscilloscope object on the
        // clipboard.
        return system.IsOscilloscopeClipboardObjectAvailable();
    }

    /// <summary>
    /// Copy, remove and export all require a selected oscilloscope that is a settings data entry.
    /// </summary>
    private bool CanCopyOscilloscope()
    {
        return CurrentOscilloscope != null;
    }

    private bool CanRemoveOscilloscope()
    {
        return CurrentOscilloscope != null;
    }

    private bool CanExportOscilloscope()
    {
        return CurrentOscilloscope != null;
    }

    private bool IsCurrentSystem()
    {
        return _projectService?.CurrentSystem != null;
    }
} // OscilloscopeViewModel
