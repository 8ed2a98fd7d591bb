/*
 * Wraps a native logic exception created from a message; disposal frees it once and then runs the
 * LanbeniaException cleanup.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class LogicException : LanbeniaException {
  private HandleRef swigCPtr;

  internal LogicException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.LogicException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LogicException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // The lock serialises concurrent Dispose calls on the same wrapper, including the finalizer
    // path.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_LogicException(swigCPtr);
        }
        // Zeroing the handle makes a repeated Dispose call a no-op for this layer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public LogicException(string message) : this(NanolibPINVOKE.new_LogicException(message), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
