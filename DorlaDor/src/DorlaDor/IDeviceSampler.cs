/*
 * Samples the objects of one device and is disposed when done. Several operations come in two
 * forms, one of them returning the device library's result type.
 */
using System;
using Nlc;

namespace DorlaDor
{
    /// <summary>
    /// Samples objects of one device over time.
    /// </summary>
    public interface IDeviceSampler : IDisposable
    {
        /// <summary>
        /// The context is the object given to SetNotificationContext along with this delegate.
        /// </summary>
        delegate void Notification(object context, ResultVoid lastError, SamplerState samplerState, SampleDataVector sampleDatas);

        DeviceHandle Device { get; }
        bool Running { get; }
        SamplerState State { get; }
        ResultVoid LastError { get; }

        void Configure(SamplerConfiguration configuration);
        ResultVoid ConfigureSampler(SamplerConfiguration configuration);
        SampleDataVector GetData();
        ResultVoid GetLastError();
        ResultSampleDataArray GetSampledData();
        ResultSamplerState GetState();
        void SetNotificationContext(Notification notification, object context);
        void Start();
        ResultVoid StartSampler();
        void Stop();
        ResultVoid StopSampler();
        ResultVoid Deactivate();
    }
}
