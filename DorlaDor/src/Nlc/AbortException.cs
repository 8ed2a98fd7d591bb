/*
 * Wraps a native abort exception that carries a message and an abort code. The derived and base
 * wrappers each hold a handle to the same native object, which is deleted only once on disposal.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class AbortException : LanbeniaException {
  private HandleRef swigCPtr;

  internal AbortException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.AbortException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(AbortException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Ownership is cleared first, so the later base.Dispose skips its own delete and only
          // zeroes its handle.
          swigCMemOwn = false;
          NanolibPINVOKE.delete_AbortException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public AbortException(string message, uint abortCode) : this(NanolibPINVOKE.new_AbortException(message, abortCode), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
