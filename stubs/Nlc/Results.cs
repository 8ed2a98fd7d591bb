// Stand-in for the native device library's result wrappers (namespace Nlc): a SWIG-shaped Result whose
// state (error code, extended code, text, payload) sits in managed memory, and the typed results.
using System;
using System.Runtime.InteropServices;

namespace Nlc
{
    /// <summary>
    /// ResultState holds the code, extended code, text and payload that every Result reads. A
    /// Result built from a handle looks its state up in NanolibPINVOKE's table, or else gets a
    /// successful empty state. getResult gives default(T) when the payload is missing or of another
    /// type.
    /// </summary>
    internal class ResultState
    {
        internal NlcErrorCode Code;
        internal uint ExCode;
        internal string Text = string.Empty;
        internal object Payload;

        internal static ResultState Ok(object payload = null) => new ResultState { Payload = payload };
        internal static ResultState Fail(NlcErrorCode code, string text, uint exCode = 0) => new ResultState { Code = code, Text = text, ExCode = exCode };
    }

    public class Result : IDisposable
    {
        private HandleRef swigCPtr;
        protected bool swigCMemOwn;
        internal readonly ResultState State;

        internal Result(IntPtr cPtr, bool cMemoryOwn)
        {
            swigCMemOwn = cMemoryOwn;
            swigCPtr = new HandleRef(this, cPtr);
            State = NanolibPINVOKE.Get(cPtr) as ResultState ?? ResultState.Ok();
        }

        internal Result(ResultState state) : this(IntPtr.Zero, false) { State = state; }

        /// <summary>Registers the state in the handle table on first use.</summary>
        internal static HandleRef getCPtr(Result obj)
        {
            if (obj == null) return new HandleRef(null, IntPtr.Zero);
            lock (obj)
            {
                // SWIG's own getCPtr only returns the stored handle. Here a result without a
                // handle gets a table entry that it owns, so Dispose removes it again.
                if (obj.swigCPtr.Handle == IntPtr.Zero)
                {
                    obj.swigCPtr = new HandleRef(obj, NanolibPINVOKE.Add(obj.State));
                    obj.swigCMemOwn = true;
                }
                return obj.swigCPtr;
            }
        }

        ~Result() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (this)
            {
                if (swigCPtr.Handle != IntPtr.Zero)
                {
                    if (swigCMemOwn)
                    {
                        swigCMemOwn = false;
                        NanolibPINVOKE.Delete(swigCPtr);
                    }
                    swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
            }
        }

        public bool hasError() => State.Code != NlcErrorCode.Success;
        public string getError() => State.Text;
        public NlcErrorCode getErrorCode() => State.Code;
        public uint getExErrorCode() => State.ExCode;
    }

    public class ResultVoid : Result
    {
        public ResultVoid() : base(ResultState.Ok()) { }
        public ResultVoid(string errorText) : base(ResultState.Fail(NlcErrorCode.NlcErrorGeneral, errorText)) { }
        internal ResultVoid(ResultState state) : base(state) { }
    }

    public class Result<T> : Result
    {
        internal Result(ResultState state) : base(state) { }
        public T getResult() => State.Payload is T value ? value : default;
    }

    public class ResultInt : Result<long> { internal ResultInt(ResultState s) : base(s) { } }
    public class ResultString : Result<string> { internal ResultString(ResultState s) : base(s) { } }
    public class ResultArrayByte : Result<ByteVector> { internal ResultArrayByte(ResultState s) : base(s) { } }
    public class ResultBusHwIds : Result<BusHwIdVector> { internal ResultBusHwIds(ResultState s) : base(s) { } }
    public class ResultDeviceIds : Result<DeviceIdVector> { internal ResultDeviceIds(ResultState s) : base(s) { } }
    public class ResultDeviceId : Result<DeviceId> { internal ResultDeviceId(ResultState s) : base(s) { } }
    public class ResultDeviceHandle : Result<DeviceHandle> { internal ResultDeviceHandle(ResultState s) : base(s) { } }
    public class ResultConnectionState : Result<DeviceConnectionStateInfo> { internal ResultConnectionState(ResultState s) : base(s) { } }
    public class ResultSamplerState : Result<SamplerState> { internal ResultSamplerState(ResultState s) : base(s) { } }
    public class ResultSampleDataArray : Result<SampleDataVector> { internal ResultSampleDataArray(ResultState s) : base(s) { } }
    public class ResultObjectDictionaryNlc : Result<ObjectDictionaryNlc> { internal ResultObjectDictionaryNlc(ResultState s) : base(s) { } }
    public class ResultObjectEntryNlc : Result<ObjectEntryNlc> { internal ResultObjectEntryNlc(ResultState s) : base(s) { } }
}
