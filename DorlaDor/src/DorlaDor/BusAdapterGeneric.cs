/*
 * Wraps one bus hardware port of the Nlc accessor behind IBusAdapter. A subclass supplies the bus
 * type and the hardware options, and this base class opens and closes the bus, scans it for
 * devices, adds, connects and queries devices, reads and writes object dictionary entries, and
 * uploads firmware, bootloader and NanoJ data. Nearly every operation forwards to the accessor and
 * turns an error result into a DorlaDorException, while a few getters return a fallback value
 * instead. Connect opens the bus on a worker thread so that a slow open can be given up after a
 * timeout. Sync serialises bus open and close, the per-device sampler cache and device state
 * changes, and Disconnect deactivates and drops every cached sampler before closing the bus
 * hardware.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using DorlaDor.Properties;

using lanbenia.wpfbase.dialogs;

using Nlc;
namespace DorlaDor
{
    public abstract class BusAdapterGeneric : IBusAdapter
    {

        public abstract BusType AdapterType { get; }

        /// <summary>
        /// Holds the resource placeholder only until the constructor replaces it with the name
        /// reported by the hardware id.
        /// </summary>
        public string Name { get; private set; } = Resources.BusAdapterGeneric_Name_Name_not_set;

        /// <summary>
        /// Single lock object shared by the open in Connect, by Disconnect, by GetDeviceSampler and
        /// FreeDeviceSampler, and by SetBusDeviceState.
        /// </summary>
        protected object Sync { get; } = new object();

        /// <summary>
        /// The sampler cache starts out null and is created on the first GetDeviceSampler call, and
        /// busHwId.getName() overwrites the resource default for Name.
        /// </summary>
        protected BusAdapterGeneric(Nlc.NanoLibAccessor accessor, Nlc.BusHardwareId busHwId)
        {
            devicesSamplers = null;
            Accessor = accessor;
            BusHardwareId = busHwId;

            Name = busHwId.getName();
        }

        /// <summary>
        /// Called anew on every connect attempt, inside the lock, so each open receives freshly
        /// built options.
        /// </summary>
        protected abstract Nlc.BusHardwareOptions GetBusHardwareOptions();

        public Nlc.BusHardwareId BusHardwareId { get; protected set; }

        /// <summary>
        /// Set only under Sync: true after an open without error, false once Disconnect has closed
        /// the bus.
        /// </summary>
        public bool Connected { get; private set; }

        protected Nlc.NanoLibAccessor Accessor { get; }

        /// <summary>
        /// Starts the open on a worker thread and waits up to 15,000 ms for it. The return value is
        /// the Connected flag as it stands after that wait and, on timeout, after the abort and the
        /// cleanup Disconnect.
        /// </summary>
        public virtual bool Connect()
        {
            // Wait for connection to be established
            int connectionTimeout = 15_000;
            // We need to call openBusHardware in background because bus adapter can't connect until user enables
            // hardware. In some cases, this might take too long, so we have to set a timeout inside
            // BusAdpater.Connect itself (in MVVM model, this would mean that IBusAdapter.Connect might block the
            // composition root because View Model calls this function - and this can't be, BusAdapters are in the
            // infrastructure layer - which must not depend on GUI!
            Thread tConnect = new Thread(() => {
                // Disconnect first to ensure that all devices on the bus were closed and bus adapters could be closed

                Disconnect();
                // The open and the Connected update happen under one lock, so a Disconnect from
                // another thread waits until both are done.
                lock (Sync)
                {
                    // If adapter could be closed, we connect again!
                    // We might force a dear to zero call which would destroy all options we passed - thus we need to define
                    // local variable
                    var options = GetBusHardwareOptions();

                    // We are ignoring the error details because we don't want to show them to the user.
                    // The user must only know whether is bus adapter is connected or not..
                    var rvBa = this.Accessor.openBusHardwareWithProtocol(this.BusHardwareId, options);

                    // An error result is folded into Connected being false instead of being
                    // thrown.
                    this.Connected = !rvBa.hasError();

                }
            });

            tConnect.Start();
            // We need to join the connection thread because of getConnected requires global lock, and thus we would need
            // to wait until it will be unlocked by adapter connect thread
            bool joinResult = tConnect.Join(connectionTimeout);
            if (!joinResult)
            {
                // MS says (in version 3.5) that thread can`t be aborted if it lives inside unmanaged code. Anyway, this
                // thread is a bit harder - we had to call some lock in another thread - which MIGHT (anytime in the future)
                // become a pure C++ thread - hence we would never ever receive global lock and would be FUBAR if call
                // interrupting the thread..
                tConnect.Abort();

                // This call is a bit redundant - but the abort could happen when
                // Accessor.openBusHardware(this.BusHardwareId, options) returned and before this.Connected = ... call..
                // which wouldn't update GUI.
                Disconnect();

                // Shown from the calling thread, so Connect does not return until the user closes
                // the message box.
                MessageBoxHelper.Show("Connection aborted due to timeout.", "Connection timeout", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return Connected;
        }

        public virtual void Disconnect()
        {
            // Nothing happens when the bus is not open, so the Disconnect that Connect issues
            // before every open has no effect on a closed bus.
            if (Connected)
            {
                lock (Sync)
                {
                    if (devicesSamplers != null)
                    {
                        //Deactivate all sampler
                        foreach (var sampler in devicesSamplers)
                        {
                            // Samplers here are only deactivated, not disposed as in
                            // FreeDeviceSampler, and their entries are then dropped from the
                            // cache.
                            sampler.Value.Deactivate();
                        }
                        //Clean up the devicesSampler
                        devicesSamplers.Clear();
                    }
                    //Close the bus Hardware
                    Accessor.closeBusHardware(BusHardwareId);
                    Connected = false;
                }
            }
        }

        /// <summary>
        /// Applies the state string to the whole bus in one accessor call and, unlike
        /// SetBusDeviceState, does not take Sync.
        /// </summary>
        public void SetBusDevicesState(string busState)
        {
            ResultVoid rv = Accessor.setBusState(BusHardwareId, busState);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        /// <summary>
        /// Adapts a ScanEventHandler delegate to the accessor's scan callback, passing this adapter
        /// to the handler along with the scan info, the devices found so far and the data value.
        /// </summary>
        class PrivateScanBusCallback : NlcScanBusCallback
        {
            private readonly ScanEventHandler scanEventHandler;
            private readonly IBusAdapter adapter;

            public PrivateScanBusCallback(ScanEventHandler scanEventHandler, IBusAdapter adapter)
            {
                this.scanEventHandler = scanEventHandler;
                this.adapter = adapter;
            }

            public override ResultVoid callback(BusScanInfo info, DeviceIdVector devicesFound, int data)
            {
                if (this.scanEventHandler != null)
                    return this.scanEventHandler(this.adapter, info, devicesFound, data);

                // With no handler set, a newly constructed ResultVoid is returned and nothing else
                // is called.
                return new ResultVoid();
            }
        }

        /// <summary>
        /// The handler is invoked from inside the accessor scan. Afterwards every returned id is
        /// wrapped in a new DeviceId and copied into a fresh DeviceIdVector, and an error result
        /// throws before any copying takes place.
        /// </summary>
        public virtual DeviceIdVector ScanBus(ScanEventHandler scanEventHandler)
        {
            var callback = new PrivateScanBusCallback(scanEventHandler, this);

            ResultDeviceIds rv = Accessor.scanDevices(BusHardwareId, callback);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }

            var NlcList = rv.getResult();
            var NanoLibAccessorIdList = new DeviceIdVector();
            foreach(var nlcId in NlcList)
            {
                NanoLibAccessorIdList.Add(new DeviceId(nlcId));
            }
            return NanoLibAccessorIdList;
        }

        public virtual DeviceHandle AddDevice(DeviceId deviceId)
        {
            ResultDeviceHandle rv = Accessor.addDevice(deviceId);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }

            return rv.getResult();
        }

        public void RemoveDevice(DeviceHandle handle)
        {
            // Note: DO NOT lock by this.Sync hear because it is aquired by disconnectDevice!
            Accessor.removeDevice(handle);
        }

        /// <summary>
        /// An error result throws, so reaching the return means the accessor call succeeded and
        /// true is returned.
        /// </summary>
        public bool ConnectDevice(DeviceHandle handle)
        {
            ResultVoid rv = Accessor.connectDevice(handle);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
            return !rv.hasError();
        }

        /// <summary>
        /// The device's cached sampler is removed and disposed under Sync first, and that lock is
        /// released again before the accessor disconnects the device.
        /// </summary>
        public void DisconnectDevice(DeviceHandle handle)
        {
            this.FreeDeviceSampler(handle);
            // Note: DO NOT lock by this.Sync hear because it is aquired by disconnectDevice!
            Accessor.disconnectDevice(handle);
        }

        /// <summary>
        /// Holds one sampler per device, keyed by the device handle's hash code. It is null until
        /// the first GetDeviceSampler call and is emptied, not set to null, by Disconnect.
        /// </summary>
        Dictionary<int, IDeviceSampler> devicesSamplers;

        /// <summary>
        /// Returns the cached sampler for the handle, or creates, caches and returns a new
        /// DeviceSampler. Repeated calls for the same handle therefore give the same instance until
        /// it is freed or the bus is disconnected.
        /// </summary>
        public IDeviceSampler GetDeviceSampler(DeviceHandle deviceHandle)
        {
            lock (Sync)
            {
                IDeviceSampler sampler;
                var handle = deviceHandle.GetHashCode();

                // The dictionary is created lazily here, and sampler stays null so that the block
                // below adds the first entry.
                if (devicesSamplers == null)
                {
                    sampler = null;
                    devicesSamplers = new Dictionary<int, IDeviceSampler>();
                }
                else if (!devicesSamplers.TryGetValue(handle, out sampler))
                {
                    sampler = null;
                }
                if (sampler == null)
                {
                    sampler = new DeviceSampler(Accessor, deviceHandle);
                    devicesSamplers.Add(handle, sampler);
                }

                return sampler;
            }
        }

        /// <summary>
        /// Removes the entry before disposing the sampler, both under Sync. A missing dictionary,
        /// an empty one or an unknown handle makes the call a no-op.
        /// </summary>
        public void FreeDeviceSampler(DeviceHandle deviceHandle)
        {
            lock (Sync)
            {
                if (devicesSamplers != null)
                {
                    if (devicesSamplers.Count > 0)
                    {
                        var handle = deviceHandle.GetHashCode();

                        if (devicesSamplers.TryGetValue(handle, out IDeviceSampler sampler))
                        {
                            //Remove the item from dictionary
                            devicesSamplers.Remove(handle);
                            //Deactivate the sampler for the device
                            sampler.Dispose();
                        }
                    }
                }
            }
        }

        public Nlc.DeviceId GetDeviceId(DeviceHandle handle)
        {
            ResultDeviceId rv = Accessor.getDeviceId(handle);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }

            return rv.getResult();
        }

        public Nlc.DeviceConnectionStateInfo GetDeviceConnectionState(DeviceHandle handle)
        {
            ResultConnectionState rv = Accessor.getConnectionState(handle);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }

            return rv.getResult();
        }

        public Nlc.DeviceConnectionStateInfo CheckDeviceConnectionState(DeviceHandle handle)
        {
            ResultConnectionState rv = Accessor.checkConnectionState(handle);
            if (rv.hasError())
            {
                // Unlike GetDeviceConnectionState, an error yields the default
                // DeviceConnectionStateInfo instead of an exception.
                return default(Nlc.DeviceConnectionStateInfo);
            }

            return rv.getResult();
        }

        public uint GetDeviceVendorId(DeviceHandle handle)
        {
            ResultInt rvI = Accessor.getDeviceVendorId(handle);
            if (rvI.hasError())
            {
                throw new DorlaDorException(rvI);
            }

            // In C#'s default unchecked context the cast keeps the bit pattern, so a result of -1
            // would come back as 4294967295.
            return (uint)rvI.getResult();
        }

        public uint GetDeviceProductCode(DeviceHandle handle)
        {
            ResultInt rvI = Accessor.getDeviceProductCode(handle);
            if (rvI.hasError())
            {
                throw new DorlaDorException(rvI);
            }

            return (uint)rvI.getResult();
        }

        public string GetDeviceName(DeviceHandle handle)
        {
            ResultString rvS = Accessor.getDeviceName(handle);
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        public string GetDeviceHardwareVersion(DeviceHandle handle)
        {
            ResultString rvS = Accessor.getDeviceHardwareVersion(handle);
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        public string GetDeviceFirmwareBuildId(DeviceHandle handle)
        {
            ResultString rvS = Accessor.getDeviceFirmwareBuildId(handle);
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        public string GetDeviceBootloaderBuildId(DeviceHandle handle)
        {
            ResultString rvS = Accessor.getDeviceBootloaderBuildId(handle);
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        public string GetDeviceSerialNumber(DeviceHandle handle)
        {
            ResultString rvS = Accessor.getDeviceSerialNumber(handle);
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        /// <summary>
        /// An error gives an empty array instead of an exception. On success the ByteVector is
        /// copied element by element into a new array of the same length.
        /// </summary>
        public byte[] GetDeviceUid(DeviceHandle handle)
        {
            ResultArrayByte rvB = Accessor.getDeviceUid(handle);
            if (rvB.hasError())
            {
                // Return empty array
                return Array.Empty<byte>();
            }

            ByteVector arr = rvB.getResult();

            byte[] result = new byte[arr.Count];
            for (int i = 0; i < arr.Count; i++)
            {
                result[i] = arr[i];
            }

            return result;
        }

        public uint GetDeviceBootloaderVersion(DeviceHandle handle)
        {
            ResultInt rvI = Accessor.getDeviceBootloaderVersion(handle);
            if (rvI.hasError())
            {
                // Return not valid bootloader version
                return 0u;
            }

            return (uint)rvI.getResult();
        }

        public uint GetDeviceHardwareGroup(DeviceHandle handle)
        {
            ResultInt rvI = Accessor.getDeviceHardwareGroup(handle);
            if (rvI.hasError())
            {
                throw new DorlaDorException(rvI);
            }

            return (uint)rvI.getResult();
        }

        /// <summary>
        /// Reads the entry at the index and subindex pair as a number and casts the result to int,
        /// throwing on an error result.
        /// </summary>
        public int ReadObject(DeviceHandle handle, UInt16 index, byte subIndex)
        {
            ResultInt rbV = Accessor.readNumber(handle, new OdIndex(index, subIndex));
            if (rbV.hasError())
            {
                throw new DorlaDorException(rbV);
            }

            return (int)rbV.getResult();
        }

        public string ReadString(DeviceHandle handle, UInt16 index, byte subIndex)
        {
            ResultString rvS = Accessor.readString(handle, new OdIndex(index, subIndex));
            if (rvS.hasError())
            {
                throw new DorlaDorException(rvS);
            }

            return rvS.getResult();
        }

        public byte[] ReadBytes(DeviceHandle handle, UInt16 index, byte subIndex)
        {
            ResultArrayByte rvB = Accessor.readBytes(handle, new OdIndex(index, subIndex));
            if (rvB.hasError())
            {
                throw new DorlaDorException(rvB);
            }

            // The accessor's byte vector is converted to a new managed array for the caller.
            return rvB.getResult().ToArray();
        }

        /// <summary>
        /// The value, the index and subindex pair and length are passed to the accessor unchanged,
        /// and an error result throws.
        /// </summary>
        public void WriteObject(DeviceHandle handle, UInt16 index, byte subIndex, int value, uint length)
        {
            ResultVoid rv = Accessor.writeNumber(handle, value, new OdIndex(index, subIndex), length);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        public void WriteBytes(DeviceHandle handle, UInt16 index, byte subIndex, byte[] bytes)
        {
            var vec = new ByteVector(bytes);
            ResultVoid rv = Accessor.writeBytes(handle, vec, new OdIndex(index, subIndex));
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        /// <summary>
        /// Adapts a TransferUpdateEventHandler to the accessor's transfer callback, passing the
        /// handle the transfer was started for with each progress report. A null handler yields a
        /// new ResultVoid instead.
        /// </summary>
        class PrivateDataTransferCallback : NlcDataTransferCallback
        {
            private readonly TransferUpdateEventHandler transferUpdateEventHandler;
            private DeviceHandle deviceHandle;

            public PrivateDataTransferCallback(TransferUpdateEventHandler transferUpdateEventHandler, DeviceHandle handle)
            {
                this.transferUpdateEventHandler = transferUpdateEventHandler;
                deviceHandle = handle;
            }

            public override ResultVoid callback(DataTransferInfo info, int data)
            {
                if (this.transferUpdateEventHandler != null)
                    return this.transferUpdateEventHandler(deviceHandle, info, data);

                return new ResultVoid();
            }
        }

        /// <summary>
        /// Firmware, bootloader and combined uploads always hand the accessor a callback object,
        /// even for a null handler, because the callback checks for null itself. Each returns only
        /// after the accessor call does, and throws on an error result.
        /// </summary>
        public virtual void UpdateFirmware(DeviceHandle handle, byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler)
        {
            var callback = new PrivateDataTransferCallback(transferUpdateEventHandler, handle);
            var vec = new ByteVector(firmwareData);

            ResultVoid rv = Accessor.uploadFirmware(handle, vec, callback);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        public void UpdateBootloader(DeviceHandle handle, byte[] bootloaderData, TransferUpdateEventHandler transferUpdateEventHandler)
        {
            var callback = new PrivateDataTransferCallback(transferUpdateEventHandler, handle);
            var vec = new ByteVector(bootloaderData);

            ResultVoid rv = Accessor.uploadBootloader(handle, vec, callback);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        /// <summary>
        /// Both images go to the accessor in a single call that shares one progress callback.
        /// </summary>
        public void UpdateBootloaderFirmware(DeviceHandle handle, byte[] bootloaderData, byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler)
        {
            var callback = new PrivateDataTransferCallback(transferUpdateEventHandler, handle);
            var bootloaderVec = new ByteVector(bootloaderData);
            var firmwareVec = new ByteVector(firmwareData);

            ResultVoid rv = Accessor.uploadBootloaderFirmware(handle, bootloaderVec, firmwareVec, callback);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        /// <summary>
        /// Unlike the other uploads, a null handler means null itself is passed as the callback
        /// instead of a wrapper.
        /// </summary>
        public void UploadNanoJ(DeviceHandle handle, byte[] nanoJData, TransferUpdateEventHandler transferUpdateEventHandler)
        {
            PrivateDataTransferCallback callback = null;
            if (transferUpdateEventHandler != null)
            {
                callback = new PrivateDataTransferCallback(transferUpdateEventHandler, handle);
            }

            var vec = new ByteVector(nanoJData);

            var rv = Accessor.uploadNanoJ(handle, vec, callback);
            if (rv.hasError())
            {
                throw new DorlaDorException(rv);
            }
        }

        public string GetBusDeviceState(DeviceHandle handle)
        {
            ResultString rbV = Accessor.getDeviceState(handle);
            if (rbV.hasError())
            {
                throw new DorlaDorException(rbV);
            }

            return rbV.getResult();
        }

        /// <summary>
        /// Holds Sync for the accessor call, so it cannot overlap a bus open or close or a sampler
        /// cache change on another thread. An exception for an error result is thrown while the
        /// lock is held, and the lock is released as the exception leaves.
        /// </summary>
        public void SetBusDeviceState(DeviceHandle handle, string busState)
        {
            lock (Sync)
            {
                Nlc.ResultVoid rv = Accessor.setDeviceState(handle, busState);
                if (rv.hasError())
                {
                    throw new DorlaDorException(rv);
                }
            }
        }
    }
}
