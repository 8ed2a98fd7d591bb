/*
 * Configure checks the device, builds the sampler configuration and must come before Activate.
 * Activate starts a session whose number is passed as the notification context, so notifications
 * of an earlier session are dropped. _sync guards the buffer, the iteration, the trigger state and
 * the configured sampler, which are shared by the library's callback thread, thread-pool restarts
 * and the caller of ProcessSampledData. Property changes go through Notify, which
 * NotifyPropertyChangedEnabled can silence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorlaDor;
using lanbenia.pnds.model.data.comm;
using Nlc;
using TelleVel.Data;
using TelleVel.Enums;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Properties;

namespace TelleVel.Models.DataStructures
{
    /// <summary>
    /// Samples the oscilloscope channels of one system through the device sampler of its device. The sampler's
    /// notifications (on the library's thread) are buffered; ProcessSampledData hands them out as one list of
    /// sampled elements per sample, every element tied to its channel. A repetitive oscilloscope restarts the
    /// sampler each time a run completes, and each run is a new sampler iteration (a new curve of the channels).
    /// A start trigger drops the samples before its condition is met; a stop trigger ends the run when its
    /// condition is met. Both are read from an object of this system, tracked beside the channels.
    /// </summary>
    public class SystemSamplingContext : PropertyChangedPublisher, ISystemSamplingContext
    {
        private readonly IZenneTraSystem _system;
        private readonly object _sync = new object();
        private readonly List<SampleData> _pending = new List<SampleData>();
        private List<IOscilloscopeChannel> _channels = new List<IOscilloscopeChannel>();
        private IOscilloscope _oscilloscope;
        private IDeviceSampler _sampler;
        private SamplerConfiguration _configuration;
        /// <summary>
        /// Indices into the tracked addresses of the configuration, which are also the positions in
        /// each sample's values; -1 means no trigger.
        /// </summary>
        private int _startTriggerSlot = -1, _stopTriggerSlot = -1;
        /// <summary>
        /// The per-run trigger state: whether samples are being kept yet and whether the stop
        /// trigger has fired.
        /// </summary>
        private bool _started, _stopped;
        /// <summary>
        /// The previous trigger values, used by the edge conditions; null at the start of each run.
        /// </summary>
        private long? _lastStartTriggerValue, _lastStopTriggerValue;
        /// <summary>
        /// The session grows with each Activate; the iteration grows with each repetitive restart
        /// inside a session.
        /// </summary>
        private ulong _samplingSession, _iteration;
        private SamplerState _lastKnownState = SamplerState.SAMPLER_STATE_UNCONFIGURED;
        private bool _running, _haveSampledData;
        private string _error;

        public SystemSamplingContext(IZenneTraSystem system)
        {
            _system = system;
        }

        public ulong SamplingSession => _samplingSession;
        public IEnumerable<IOscilloscopeChannel> Channels => _channels;
        public bool NotifyPropertyChangedEnabled { get; set; } = true;
        public SamplerState LastKnownState => _lastKnownState;
        public bool Running => _running;
        public bool HaveSampledData => _haveSampledData;
        public string Error => _error;

        public void Configure(IEnumerable<IOscilloscopeChannel> oscilloscopeChannels)
        {
            var channels = oscilloscopeChannels.ToList();
            var oscilloscope = channels.FirstOrDefault()?.Oscilloscope;
            var device = _system.SystemDevice;
            // The device must be connected, in firmware mode and, for a real-time oscilloscope,
            // must support the firmware sampler. Each failure throws before anything is changed.
            if (device == null || !device.IsConnectedAny)
                throw new InvalidOperationException(string.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_connected_, _system.Name));
            if (device.ConnectionState != DeviceConnectionStateInfo.DeviceConnectedToFirmware)
                throw new InvalidOperationException(string.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_is_not_in_firmware_mode_, _system.Name));
            if (oscilloscope != null && oscilloscope.Realtime && !device.FirmwareSamplerSupported)
                throw new InvalidOperationException(string.Format(Resources.SystemSamplingContext_Configure_The_device_associated_with_the__0__system_does_not_support_real_time_oscilloscope_, _system.Name));

            Deactivate();
            // The channel order gives the order of the tracked addresses, so sample value i
            // belongs to channel i; trigger addresses are appended after the channels.
            var configuration = new SamplerConfiguration { trackedAddresses = channels.Select(c => new OdIndex(c.Index, c.SubIndex)).ToList() };
            _startTriggerSlot = _stopTriggerSlot = -1;
            if (oscilloscope != null)
            {
                configuration.periodMilliseconds = oscilloscope.Interval;
                // A fixed duration wins. Otherwise a buffer limit spreads the samples over the
                // enabled channels: 1000 samples, 2 enabled channels and a 10 ms interval give
                // 5000 ms. With neither, no duration is set.
                if (oscilloscope.UsingDuration)
                    configuration.durationMilliseconds = oscilloscope.Duration;
                else if (oscilloscope.UsingBuffersLimit && oscilloscope.EnabledChannels.Any())
                    configuration.durationMilliseconds = (uint)(oscilloscope.NumberOfSamples / oscilloscope.EnabledChannels.Count() * oscilloscope.Interval);
                // Triggers are tracked only when this system owns the oscilloscope, because the
                // trigger object is read from this system's samples.
                if (oscilloscope.UsingStartTrigger && oscilloscope.SystemOwner == _system)
                    _startTriggerSlot = TrackTriggerAddress(configuration, oscilloscope.StartTriggerAddress);
                if (oscilloscope.UsingStopTrigger && oscilloscope.SystemOwner == _system)
                    _stopTriggerSlot = TrackTriggerAddress(configuration, oscilloscope.StopTriggerAddress);
            }

            var sampler = device.Sampler;
            try
            {
                // On failure the message goes to Error and the exception is rethrown; the fields
                // keep their earlier values.
                sampler.Configure(configuration);
            }
            catch (DorlaDorException ex)
            {
                SetError(ex.Message);
                throw;
            }

            // The fields are swapped under the lock because the callback and ProcessSampledData
            // read them.
            lock (_sync)
            {
                _sampler = sampler;
                _configuration = configuration;
                _oscilloscope = oscilloscope;
                _channels = channels;
                _pending.Clear();
            }
            SetError(null);
            SetState(SamplerState.SAMPLER_STATE_READY);
            Notify(nameof(Channels));
        }

        public void Activate()
        {
            // Without a configuration, or while running, this returns without doing anything.
            if (_sampler == null || _running) return;

            lock (_sync)
            {
                // The new session number makes OnSamplerNotification ignore notifications that
                // still carry an older one.
                _samplingSession++;
                _iteration = 0;
                _pending.Clear();
                ResetTriggers();
            }
            // The context is set before Start, so the first notification already carries this
            // session.
            _sampler.SetNotificationContext(OnSamplerNotification, _samplingSession);
            SetRunning(true);
            // If Start fails, Running is rolled back and the error is stored before the exception
            // is rethrown.
            try
            {
                _sampler.Start();
            }
            catch (DorlaDorException ex)
            {
                SetRunning(false);
                SetError(ex.Message);
                throw;
            }
            SetState(SamplerState.SAMPLER_STATE_RUNNING);
            Notify(nameof(SamplingSession));
        }

        public void Deactivate()
        {
            // Without a run nothing is stopped, so calling this repeatedly is harmless.
            if (!_running) return;

            // Running is cleared before the stop, so notifications arriving meanwhile are dropped
            // by the check in OnSamplerNotification.
            SetRunning(false);
            // Always stops the library's sampler: the device sampler's own running flag is not kept across restarts.
            _sampler.StopSampler();
            _sampler.SetNotificationContext(null, null);
            // After stopping, the state shown is the one the sampler reports.
            SetState(_sampler.GetState().getResult());
        }

        /// <summary>
        /// The buffer is taken and emptied under the lock and turned into element lists outside it,
        /// so the callback is held up only briefly.
        /// </summary>
        public List<ISampledObjectDictionaryElementsList> ProcessSampledData()
        {
            List<SampleData> samples;
            List<IOscilloscopeChannel> channels;
            ulong iteration;
            lock (_sync)
            {
                samples = _pending.ToList();
                _pending.Clear();
                channels = _channels;
                iteration = _iteration;
                SetHaveSampledData(false);
            }

            var result = new List<ISampledObjectDictionaryElementsList>();
            foreach (var sample in samples)
            {
                var elements = new SampledObjectDictionaryElementsList(sample.iterationNumber);
                // Values are paired with channels by position. Trigger values appended past the
                // channels are left out because i stays below the channel count.
                for (var i = 0; i < channels.Count && i < sample.sampledValues.Count; i++)
                    elements.CreateElement(channels[i], sample.sampledValues[i]);
                result.Add(elements);
            }
            return result;
        }

        internal override bool Dispose(bool disposing)
        {
            // A disposing call stops a running sampler once, before the base class disposes.
            if (disposing && !Disposed)
                Deactivate();
            return base.Dispose(disposing);
        }

        private void OnSamplerNotification(object context, ResultVoid lastError, SamplerState samplerState, SampleDataVector sampleDatas)
        {
            // The context is the session number Activate registered.
            var session = (ulong)context;
            bool completed = samplerState == SamplerState.SAMPLER_STATE_COMPLETED, stop = false, added = false;
            lock (_sync)
            {
                // Notifications of an earlier session, or any that arrive after Deactivate, change
                // nothing.
                if (session != _samplingSession || !_running) return;

                foreach (var sample in sampleDatas)
                {
                    // Once the stop trigger has fired, the rest of the batch is dropped.
                    if (_stopped) break;
                    // The start flag latches: samples before the start condition is met are
                    // skipped, and every sample after it is kept.
                    _started |= TriggerMet(_oscilloscope?.StartTriggerCondition, _startTriggerSlot, sample, _oscilloscope?.StartTriggerValue, ref _lastStartTriggerValue);
                    if (!_started) continue;
                    // the samples of a run are numbered by the run (the curve), their time starts with the run
                    _pending.Add(new SampleData { iterationNumber = _iteration, sampledValues = sample.sampledValues });
                    added = true;
                    // The stop condition is checked after the sample is added, so the sample that
                    // meets it is kept.
                    _stopped = _stopTriggerSlot >= 0 && TriggerMet(_oscilloscope.StopTriggerCondition, _stopTriggerSlot, sample, _oscilloscope.StopTriggerValue, ref _lastStopTriggerValue);
                }
                // A completed run of a repetitive oscilloscope that was not stopped starts a new
                // curve with fresh triggers. The sampler restarts on the thread pool, and clearing
                // completed keeps Running true.
                if (completed && _oscilloscope != null && _oscilloscope.Repetitive && !_stopped)
                {
                    _iteration++;
                    ResetTriggers();
                    ThreadPool.QueueUserWorkItem(_ => Restart(session));
                    completed = false;
                }
                // The decision is copied under the lock and acted on after it is released.
                stop = _stopped;
            }

            if (lastError != null && lastError.hasError())
                SetError(lastError.getError());
            if (added)
                SetHaveSampledData(true);
            // A met stop trigger ends the run through Deactivate on the thread pool.
            if (stop)
                ThreadPool.QueueUserWorkItem(_ => Deactivate());
            else if (completed || samplerState == SamplerState.SAMPLER_STATE_FAILED)
            {
                SetRunning(false);
                SetState(samplerState);
            }
        }

        private void Restart(ulong session)
        {
            lock (_sync)
            {
                // Deactivate or a new Activate may have come between queueing and running this, so
                // the session and running flag are checked again.
                if (session != _samplingSession || !_running) return;
                try
                {
                    _sampler.Configure(_configuration);
                    _sampler.Start();
                    return;
                }
                catch (DorlaDorException ex)
                {
                    // On failure the error is stored and the run ends as failed.
                    _error = ex.Message;
                }
            }
            SetRunning(false);
            SetState(SamplerState.SAMPLER_STATE_FAILED);
            Notify(nameof(Error));
        }

        private static int TrackTriggerAddress(SamplerConfiguration configuration, ODAddress address)
        {
            // An address that is already tracked, for example a channel that is also the trigger
            // object, reuses its slot. Otherwise it is appended: with two channels, the trigger
            // gets slot 2.
            var slot = configuration.trackedAddresses.FindIndex(a => a.Index == address.Index && a.SubIndex == address.SubIndex);
            if (slot >= 0) return slot;
            configuration.trackedAddresses.Add(new OdIndex(address.Index, address.SubIndex));
            return configuration.trackedAddresses.Count - 1;
        }

        private void ResetTriggers()
        {
            // Without a start trigger, a run counts as started from its first sample.
            _started = _startTriggerSlot < 0;
            _stopped = false;
            _lastStartTriggerValue = _lastStopTriggerValue = null;
        }

        /// <summary>
        /// Tells whether a trigger condition is met by a sample. The value of a bit condition is the bit number.
        /// </summary>
        private static bool TriggerMet(OscilloscopeTriggerCondition? condition, int slot, SampleData sample, long? triggerValue, ref long? last)
        {
            // A missing slot or value counts as met.
            if (slot < 0 || slot >= sample.sampledValues.Count) return true;
            long value = sample.sampledValues[slot].value, reference = triggerValue ?? 0;
            long? previous = last;
            last = value;
            // For bit conditions the trigger value is the bit number, taken modulo 64. Example:
            // reference 3 and value 10 (binary 1010) give bit 3 set.
            bool bit = ((value >> (int)(reference & 63)) & 1) != 0;
            // On the first sample of a run there is no previous bit, so the edge and toggle
            // conditions can't be met yet.
            bool? previousBit = previous.HasValue ? ((previous.Value >> (int)(reference & 63)) & 1) != 0 : null;
            switch (condition)
            {
                case OscilloscopeTriggerCondition.Immediate: return true;
                case OscilloscopeTriggerCondition.BitSet: return bit;
                case OscilloscopeTriggerCondition.BitClear: return !bit;
                case OscilloscopeTriggerCondition.BitRaising: return bit && previousBit == false;
                case OscilloscopeTriggerCondition.BitFalling: return !bit && previousBit == true;
                case OscilloscopeTriggerCondition.BitToggle: return previousBit.HasValue && bit != previousBit;
                case OscilloscopeTriggerCondition.ValueGreater: return value > reference;
                case OscilloscopeTriggerCondition.ValueGreaterOrEqual: return value >= reference;
                case OscilloscopeTriggerCondition.ValueSmaller: return value < reference;
                case OscilloscopeTriggerCondition.ValueSmallerOrEqual: return value <= reference;
                case OscilloscopeTriggerCondition.ValueEquals: return value == reference;
                case OscilloscopeTriggerCondition.ValueNotEquals: return value != reference;
                case OscilloscopeTriggerCondition.OneEdge:
                // Met when the value crosses the reference between two samples. Example: reference
                // 100, previous 90 and value 110 give true.
                case OscilloscopeTriggerCondition.MultiEdge: return previous.HasValue && previous.Value < reference != value < reference;
                // A null or unknown condition is never met.
                default: return false;
            }
        }

        private void SetRunning(bool value)
        {
            // Channels are told of the change, and Running is notified, only when the value
            // actually changes.
            if (_running == value) return;
            _running = value;
            _channels.ForEach(c => c.HandleSamplingContextRunningStateChanged(value));
            Notify(nameof(Running));
        }

        private void SetState(SamplerState value)
        {
            // The state is notified on every call, even when it is unchanged.
            _lastKnownState = value;
            Notify(nameof(LastKnownState));
        }

        private void SetHaveSampledData(bool value)
        {
            if (_haveSampledData == value) return;
            _haveSampledData = value;
            Notify(nameof(HaveSampledData));
        }

        private void SetError(string value)
        {
            _error = value;
            Notify(nameof(Error));
        }

        private void Notify(string propertyName)
        {
            // With notifications disabled, the values still change; only the events are withheld.
            if (NotifyPropertyChangedEnabled)
                RaisePropertyChanged(propertyName);
        }
    }
}
