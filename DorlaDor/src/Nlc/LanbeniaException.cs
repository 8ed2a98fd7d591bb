/*
 * Base wrapper for the native exception type: it holds a handle to a native object, exposes its
 * message, error code and extended error code, and frees it on Dispose or finalization. Derived
 * exceptions pass in a pointer upcast to this type and clear swigCMemOwn before calling down, so
 * the native object is deleted only once.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class LanbeniaException : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal LanbeniaException(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LanbeniaException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

   /// <summary>
   /// Dispose(false) from the finalizer still frees an owned native object if Dispose was never
   /// called.
   /// </summary>
   ~LanbeniaException() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_LanbeniaException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public LanbeniaException(string msg, NlcErrorCode errCode, uint exErrCode) : this(NanolibPINVOKE.new_LanbeniaException(msg, (int)errCode, exErrCode), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual string what() {
    return NanolibPINVOKE.LanbeniaException_what(swigCPtr);
  }

  public NlcErrorCode getErrorCode() {
    return (NlcErrorCode)NanolibPINVOKE.LanbeniaException_getErrorCode(swigCPtr);
  }

  public uint getExErrorCode() {
    return NanolibPINVOKE.LanbeniaException_getExErrorCode(swigCPtr);
  }

}

}
