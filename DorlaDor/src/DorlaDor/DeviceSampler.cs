/*
 * Wraps the library's sampler interface for one device handle: configuring, starting and stopping
 * it, and reading its state, last error and sampled data. Public methods come in pairs: one
 * returns the library result, and the other throws DorlaDorException when that result has an error.
 * Start hands the library a SamplerNotification only if a callback was registered first through
 * SetNotificationContext. The library then calls back into HandleNotification, which forwards to
 * that callback and clears Running once the state leaves ready or running. Dispose stops a running
 * sampler and then releases the interface, after which every call fails in EnsureInterface.
 */
using System;

namespace DorlaDor
{
    /// <summary>
    /// A device sampler to sample multiple data values from a device with a frequency.
    /// </summary>
    public class DeviceSampler : IDeviceSampler, IDisposable
    {
        /// <summary>
        /// Notification callback handling sample data which is invoked by library context.
        /// </summary>
        protected internal class SamplerNotification : Nlc.SamplerNotify
        {
            /// <summary>
            /// Back reference that routes every library callback into the owning sampler's
            /// HandleNotification.
            /// </summary>
            private readonly DeviceSampler deviceSampler;

            /// <summary>
            /// Creates a new notification for the sampler.
            /// </summary>
            /// <param name="deviceSampler">The DeviceSampler reference</param>
            public SamplerNotification(DeviceSampler deviceSampler)
            {
                this.deviceSampler = deviceSampler;
            }

            /// <summary>
            /// Called if sampler produced a cycle with sampled data or an error.
            /// </summary>
            /// <param name="lastError">The lastError of the device sampler</param>
            /// <param name="samplerState">The current state of the device sampler</param>
            /// <param name="sampleDatas">The sampled data collected</param>
            /// <param name="applicationData">The applicationData set on sampler start</param>
            public override void notify(Nlc.ResultVoid lastError, Nlc.SamplerState samplerState, Nlc.SampleDataVector sampleDatas, long applicationData)
            {
                // HandleNotification receives the application data but does not use it, and
                // ActivateSampler always starts the sampler with 0.
                deviceSampler.HandleNotification(lastError, samplerState, sampleDatas, applicationData);
            }
        }

        private readonly Nlc.DeviceHandle deviceHandle;
        /// <summary>
        /// Taken by the public wrappers and by Dispose around calls into samplerInterface and
        /// around its release.
        /// </summary>
        private readonly object interfaceLock;
        /// <summary>
        /// Guards only the running flag. HandleNotification sets Running under this lock and never
        /// takes interfaceLock.
        /// </summary>
        private readonly object runningLock;
        /// <summary>
        /// Guards the callback and its context together, so a notification never pairs a new
        /// callback with an old context.
        /// </summary>
        private readonly object notificationLock;
        /// <summary>
        /// Set to null by Dispose, and EnsureInterface treats null as released.
        /// </summary>
        private Nlc.SamplerInterface samplerInterface;
        private IDeviceSampler.Notification notification;
        private object notificationContext;
        /// <summary>
        /// Set true just before start. It is cleared on a failed start, on stop, or by a
        /// notification reporting a state other than ready or running.
        /// </summary>
        private volatile bool running;
        /// <summary>
        /// Created on the first start that has a registered callback, reused for later starts, and
        /// disposed together with the interface.
        /// </summary>
        private SamplerNotification samplerNotification;

        /// <summary>
        /// Creates an instance of a device sampler.
        /// <para/>
        /// <i>ATTENTION: Device sampler instances are not shared between device instances from nanoLib. You must create a
        /// dedicated device sampler instance per device handle to monitor multiple device values (one access per device).</i>
        /// </summary>
        /// <param name="accessor">The nanoLib accessor (access to static functions of Nanolib)</param>
        /// <param name="deviceHandle">The device handle to create the sampler for</param>
        public DeviceSampler(Nlc.NanoLibAccessor accessor, Nlc.DeviceHandle deviceHandle)
        {
            running = false;
            notification = null;
            notificationContext = null;
            samplerNotification = null;

            this.deviceHandle = deviceHandle;
            // Obtained once per instance and owned by it; Dispose releases it.
            samplerInterface = accessor.getSamplerInterface();

            interfaceLock = new object();
            runningLock = new object();
            notificationLock = new object();
        }

        /// <summary>
        /// The device handle this sampler instance was created with.
        /// </summary>
        public Nlc.DeviceHandle Device { get { return deviceHandle; } }

        /// <summary>
        /// Running flag indicating whether the sampling task is running or not.
        /// </summary>
        public bool Running
        {
            get { lock (runningLock) { return running; } }
            private set { lock (runningLock) { running = value; } }
        }

        /// <summary>
        /// Gets the current state of the sampler.
        /// </summary>
        /// <exception cref="DorlaDor.DorlaDorException">Error getting sampler state</exception>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.SamplerState State { get { return CheckedResult(GetState()).getResult(); } }

        /// <summary>
        /// Gets the last error occurred, while sampling.
        /// </summary>
        public Nlc.ResultVoid LastError { get { return GetLastError(); } }

        /// <summary>
        /// Disposes the sampler.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Configures the device sampler with the desired configuration.
        /// <para/>
        /// The sampler must not be running!
        /// </summary>
        /// <param name="configuration"></param>
        /// <exception cref="DorlaDor.DorlaDorException">Error on configuring sampler</exception>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public void Configure(Nlc.SamplerConfiguration configuration)
        {
            // The lock is taken inside ConfigureSampler, and an error result is turned into a
            // DorlaDorException.
            CheckResult(ConfigureSampler(configuration));
        }

        /// <summary>
        /// Configures the device sampler with the desired configuration.
        /// <para/>
        /// The sampler must not be running!
        /// </summary>
        /// <param name="configuration"></param>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultVoid ConfigureSampler(Nlc.SamplerConfiguration configuration)
        {
            // Running is not checked here, so whether configuring a running sampler fails is
            // decided by the library.
            lock (interfaceLock)
                return DoConfigureSampler(configuration);
        }

        /// <summary>
        /// Gets the data sampled.
        /// <para/>
        /// Throws a device sampler exception in the case of an error.
        /// </summary>
        /// <exception cref="DorlaDor.DorlaDorException">Error getting sampler data</exception>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.SampleDataVector GetData()
        {
            return CheckedResult(GetSampledData()).getResult();
        }

        /// <summary>
        /// Gets the last error occurred.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultVoid GetLastError()
        {
            lock (interfaceLock)
                return DoGetLastError();
        }

        /// <summary>
        /// Gets the data sampled.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultSampleDataArray GetSampledData()
        {
            lock (interfaceLock)
                return DoGetSampledData();
        }

        /// <summary>
        /// Gets the state of the sampler.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultSamplerState GetState()
        {
            lock (interfaceLock)
                return DoGetState();
        }

        /// <summary>
        /// Sets the notification context to use with notifications of the sampler.
        /// </summary>
        /// <param name="notification">The notification proc to call</param>
        /// <param name="context">The notification context to pass to the proc</param>
        public void SetNotificationContext(IDeviceSampler.Notification notification, object context)
        {
            // A new callback takes effect for notifications at once. Whether a handler object is
            // passed to the library at all is decided only at the next start.
            lock (notificationLock)
            {
                this.notification = notification;
                notificationContext = context;
            }
        }

        /// <summary>
        /// Starts the sampling.
        /// <para/>
        /// If an error occurred on calling, a DorlaDorException is thrown.
        /// </summary>
        /// <exception cref="DorlaDor.DorlaDorException">Error starting sampler</exception>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public void Start()
        {
            CheckResult(StartSampler());
        }

        /// <summary>
        /// Starts the sampling.
        /// <para/>
        /// Calls return an error, if the sampler is in invalid state to perform the operation.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultVoid StartSampler()
        {
            lock (interfaceLock)
                return ActivateSampler();
        }

        /// <summary>
        /// Stops the sampling.
        /// <para/>
        /// If an error occurred on calling, a DorlaDorException is thrown.
        /// </summary>
        /// <exception cref="DorlaDor.DorlaDorException">Error stopping sampler</exception>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public void Stop()
        {
            // Goes through Deactivate, which takes the interface lock and returns an empty result
            // when Running is false, so stopping an idle sampler does not throw.
            CheckResult(Deactivate());
        }

        /// <summary>
        /// Stops the sampling.
        /// <para/>
        /// Calls return an error, if the sampler is in invalid state to perform the operation.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultVoid StopSampler()
        {
            // Unlike Deactivate, this always calls stop on the library, even when Running is
            // false, so the library's own state check decides the result.
            lock (interfaceLock)
                return DeactivateSampler(false);
        }

        /// <summary>
        /// Deactivates the device sampler, if it is running.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Sampler interface already disposed</exception>
        public Nlc.ResultVoid Deactivate()
        {
            // Skips the library call when Running is false and returns a default ResultVoid.
            lock (interfaceLock)
                return Deactivate(false);
        }

        /// <summary>
        /// Called by instance dispose method - see reference also https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose.
        /// </summary>
        /// <param name="disposing">Indicates whether dispose was called by instance method</param>
        protected virtual void Dispose(bool disposing)
        {
            // When disposing is false, nothing is released.
            if (disposing)
            {
                lock (interfaceLock)
                {
                    // The local copy plus the null check make a second Dispose do nothing, because
                    // the field is cleared below.
                    Nlc.SamplerInterface i = samplerInterface;
                    if (i != null)
                    {
                        Deactivate(!disposing); // avoid unwanted side effects in case of parallel destruction

                        // Cleared before the interface is disposed, so any later call fails in
                        // EnsureInterface instead of reaching a disposed interface.
                        samplerInterface = null;
                        i.Dispose();

                        // Present only if a start with a registered callback created it.
                        samplerNotification?.Dispose();
                    }
                }
            }
        }

        private Nlc.ResultVoid ActivateSampler()
        {
            EnsureInterface();

            IDeviceSampler.Notification n;
            // The callback is read only to decide whether to pass a handler. If the sampler was
            // started without one, a callback set later receives nothing until the next start.
            lock (notificationLock)
            {
                n = notification;
            }

            Nlc.SamplerNotify sn = null;
            if (n != null) // create handler object, only if notification desired
            {
                if (samplerNotification == null)
                    samplerNotification = new SamplerNotification(this);

                sn = samplerNotification;
            }

            // Set before start so that a notification raised during start with a final state,
            // which clears Running, is not overwritten afterwards. A failed start resets the flag.
            Running = true;
            var result = samplerInterface.start(deviceHandle, sn, 0L);
            if (result.hasError())
                Running = false;

            return result;
        }

        private Nlc.ResultVoid DeactivateSampler(bool destroying = false)
        {
            EnsureInterface();

            // The stop result is returned unchecked, and Running is cleared even when stop reports
            // an error.
            var result = samplerInterface.stop(deviceHandle);
            // When destroying is true the flag is left as it is; Dispose passes false here because
            // disposing is true.
            if (!destroying)
                Running = false;

            return result;
        }

        private Nlc.ResultVoid Deactivate(bool destroying)
        {
            // Example: after a notification reported an error state, Running is false, so Stop
            // returns an empty result without calling the library.
            return Running ? DeactivateSampler(destroying) : new Nlc.ResultVoid();
        }

        private Nlc.ResultVoid DoConfigureSampler(Nlc.SamplerConfiguration configuration)
        {
            EnsureInterface();

            var result = samplerInterface.configure(deviceHandle, configuration);

            return result;
        }

        private Nlc.ResultSamplerState DoGetState()
        {
            EnsureInterface();

            return samplerInterface.getState(deviceHandle);
        }

        private Nlc.ResultVoid DoGetLastError()
        {
            EnsureInterface();

            return samplerInterface.getLastError(deviceHandle);
        }

        private Nlc.ResultSampleDataArray DoGetSampledData()
        {
            EnsureInterface();

            return samplerInterface.getData(deviceHandle);
        }

        private void HandleNotification(Nlc.ResultVoid samplerLastError, Nlc.SamplerState samplerState, Nlc.SampleDataVector sampleDatas, long applicationData)
        {
            // Any exception from the registered callback is swallowed, so it neither reaches the
            // library's callback path nor skips the running-flag update below.
            try
            {
                lock (notificationLock)
                {
                    notification?.Invoke(notificationContext, samplerLastError, samplerState, sampleDatas);
                }
            }
            catch (Exception)
            {
            }

            // Any state other than ready or running clears Running, so later Stop or Deactivate
            // calls skip the library.
            if (samplerState != Nlc.SamplerState.SAMPLER_STATE_READY && samplerState != Nlc.SamplerState.SAMPLER_STATE_RUNNING)
                Running = false;
        }

        private void EnsureInterface()
        {
            // Throws InvalidOperationException with a resource message once Dispose has cleared
            // the interface.
            if (samplerInterface == null)
                throw new InvalidOperationException(Properties.Resources.DeviceSampler_EnsureInterface_Invalid_sampler_interface_);
        }

        private void CheckResult(Nlc.Result result)
        {
            // Wraps the failing result in a DorlaDorException so the caller can read the library
            // error.
            if (result.hasError())
                throw new DorlaDorException(result);
        }

        private T CheckedResult<T>(T result) where T : Nlc.Result
        {
            // Generic so that typed results such as ResultSamplerState can be checked and still
            // unwrapped with getResult by the caller.
            CheckResult(result);
            return result;
        }
    }
}
