// Stand-in for the native device library's P/Invoke layer: a managed handle table in place of native
// memory, holding the objects behind the pointers that the SWIG-style files in DorlaDor/src/Nlc pass.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Nlc
{
    /// <summary>
    /// Add stores each value under the next counter value, starting at 1, so IntPtr.Zero never
    /// names an entry. Get on an unknown handle gives null. The SWIGUpcast functions return the
    /// pointer unchanged because all types share this one lock-guarded table.
    /// </summary>
    internal static class NanolibPINVOKE
    {
        private static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object>();
        private static long next;

        /// <summary>Native errors are returned as results, never left pending.</summary>
        internal class SWIGPendingException
        {
            /// <summary>
            /// SWIG's generated class reports an exception that native code has set, and Retrieve
            /// hands it over. Here nothing can set one, so Pending is fixed at false and Retrieve
            /// gives null.
            /// </summary>
            public static bool Pending => false;
            public static Exception Retrieve() => null;
        }

        internal static IntPtr Add(object value)
        {
            lock (table)
            {
                var p = new IntPtr(++next);
                table.Add(p, value);
                return p;
            }
        }

        internal static object Get(IntPtr p) { lock (table) return table.TryGetValue(p, out var v) ? v : null; }
        internal static T Get<T>(HandleRef h) => (T)Get(h.Handle);
        internal static void Delete(HandleRef h) { lock (table) table.Remove(h.Handle); }

        // Serial options: the baud rate and parity names live in the Serial object itself.
        internal static IntPtr new_Serial() => Add(new object());
        internal static void delete_Serial(HandleRef h) => Delete(h);
        internal static string Serial_BAUD_RATE_OPTIONS_NAME_get(HandleRef h) => "serial baud rate";
        internal static string Serial_PARITY_OPTIONS_NAME_get(HandleRef h) => "serial parity";
        internal static IntPtr Serial_baudRate_get(HandleRef h) => h.Handle;
        internal static IntPtr Serial_parity_get(HandleRef h) => h.Handle;

        // Profinet device results.
        internal static IntPtr ResultProfinetDevices_SWIGUpcast(IntPtr p) => p;
        internal static void delete_ResultProfinetDevices(HandleRef h) => Delete(h);
        internal static IntPtr new_ResultProfinetDevices__SWIG_0(HandleRef devices) => devices.Handle;
        internal static IntPtr new_ResultProfinetDevices__SWIG_1(HandleRef result)
        {
            var s = Get<ResultState>(result);
            return Add(ResultState.Fail(s.Code, s.Text, s.ExCode));
        }
        internal static IntPtr new_ResultProfinetDevices__SWIG_2(string errorText, int errorCode, uint extendedErrorCode) => Add(ResultState.Fail((NlcErrorCode)errorCode, errorText, extendedErrorCode));
        internal static IntPtr new_ResultProfinetDevices__SWIG_3(string errorText, int errorCode) => Add(ResultState.Fail((NlcErrorCode)errorCode, errorText));
        internal static IntPtr new_ResultProfinetDevices__SWIG_4(string errorText) => Add(ResultState.Fail(NlcErrorCode.NlcErrorGeneral, errorText));
        internal static IntPtr ResultProfinetDevices_getResult(HandleRef h) => h.Handle;

        // Exceptions: a message, an error code and an extended code.
        internal static IntPtr new_LanbeniaException(string msg, int errCode, uint exErrCode) => Add(ResultState.Fail((NlcErrorCode)errCode, msg, exErrCode));
        internal static void delete_LanbeniaException(HandleRef h) => Delete(h);
        internal static string LanbeniaException_what(HandleRef h) => Get<ResultState>(h).Text;
        internal static int LanbeniaException_getErrorCode(HandleRef h) => (int)Get<ResultState>(h).Code;
        internal static uint LanbeniaException_getExErrorCode(HandleRef h) => Get<ResultState>(h).ExCode;
        internal static IntPtr new_AbortException(string message, uint abortCode) => Add(ResultState.Fail(NlcErrorCode.NlcErrorSdoAbort, message, abortCode));
        internal static IntPtr AbortException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_AbortException(HandleRef h) => Delete(h);
        internal static IntPtr new_InvalidAddressException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, message));
        internal static IntPtr InvalidAddressException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_InvalidAddressException(HandleRef h) => Delete(h);
        internal static IntPtr new_InvalidArgumentException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorInvalidArguments, message));
        internal static IntPtr InvalidArgumentException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_InvalidArgumentException(HandleRef h) => Delete(h);
        internal static IntPtr new_LogicException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorGeneral, message));
        internal static IntPtr LogicException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_LogicException(HandleRef h) => Delete(h);
        internal static IntPtr new_ProtocolException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorGeneral, message));
        internal static IntPtr ProtocolException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_ProtocolException(HandleRef h) => Delete(h);
        internal static IntPtr new_ResourceException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorGeneral, message));
        internal static IntPtr ResourceException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_ResourceException(HandleRef h) => Delete(h);
        internal static IntPtr new_TimeoutException(string message) => Add(ResultState.Fail(NlcErrorCode.NlcErrorTimeout, message));
        internal static IntPtr TimeoutException_SWIGUpcast(IntPtr p) => p;
        internal static void delete_TimeoutException(HandleRef h) => Delete(h);
    }
}
