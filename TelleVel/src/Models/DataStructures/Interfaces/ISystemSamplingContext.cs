/*
 * Disposable per-system sampling context with change notification that can be switched off through
 * NotifyPropertyChangedEnabled. It is configured with oscilloscope channels and activated or
 * deactivated. ProcessSampledData returns a list with one entry list per call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TelleVel.Models.DataEntries.Interfaces;

namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface ISystemSamplingContext : IDisposable, INotifyPropertyChanged
    {
        ulong SamplingSession { get; }

        IEnumerable<IOscilloscopeChannel> Channels { get; }

        bool NotifyPropertyChangedEnabled { get; set; }

        Nlc.SamplerState LastKnownState { get; }

        bool Running { get; }
        bool HaveSampledData { get; }

        string Error { get; }

        void Configure(IEnumerable<IOscilloscopeChannel> oscilloscopeChannels);

        void Activate();
        void Deactivate();

        List<ISampledObjectDictionaryElementsList> ProcessSampledData();
    }
}
