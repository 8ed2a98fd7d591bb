/*
 * Wraps a native result that carries either a list of Profinet devices or error details, and owns
 * the native object it creates. Every public constructor builds the native object, takes
 * ownership, and then turns any native error recorded during construction into a managed
 * exception. The base Result and this class each hold their own pointer to the same native object.
 * Dispose frees the native object at most once, clears this class's handle, and then lets the base
 * class dispose. getResult hands out a vector wrapper that does not own its native memory.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds profinet devices.
/// </summary>
public class ResultProfinetDevices : Result {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the pointer converted to its Result view, while swigCPtr keeps the original
  /// pointer that this class uses for getResult and deletion.
  /// </summary>
  internal ResultProfinetDevices(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.ResultProfinetDevices_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ResultProfinetDevices obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The ownership flag is cleared before the delete, under the lock, so a repeated or
          // concurrent Dispose cannot delete the object twice.
          swigCMemOwn = false;
          NanolibPINVOKE.delete_ResultProfinetDevices(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // The base class disposes only after this class's handle has been cleared.
      base.Dispose(disposing);
    }
  }

  public ResultProfinetDevices(ProfinetDeviceVector profinetDevices) : this(NanolibPINVOKE.new_ResultProfinetDevices__SWIG_0(ProfinetDeviceVector.getCPtr(profinetDevices)), true) {
    // Native errors are recorded rather than thrown across the boundary, so this check rethrows
    // them once construction returns.
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public ResultProfinetDevices(Result result) : this(NanolibPINVOKE.new_ResultProfinetDevices__SWIG_1(Result.getCPtr(result)), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public ResultProfinetDevices(string errorText, NlcErrorCode errorCode, uint extendedErrorCode) : this(NanolibPINVOKE.new_ResultProfinetDevices__SWIG_2(errorText, (int)errorCode, extendedErrorCode), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public ResultProfinetDevices(string errorText, NlcErrorCode errorCode) : this(NanolibPINVOKE.new_ResultProfinetDevices__SWIG_3(errorText, (int)errorCode), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public ResultProfinetDevices(string errorText) : this(NanolibPINVOKE.new_ResultProfinetDevices__SWIG_4(errorText), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public ProfinetDeviceVector getResult() {
    // Ownership is passed as false, so disposing the returned vector never takes the delete path;
    // the device list stays owned by this result.
    return new ProfinetDeviceVector(NanolibPINVOKE.ResultProfinetDevices_getResult(swigCPtr), false);
  }

}

}
