/*
 * Wraps a native protocol exception created from a message, deleting it through its own handle
 * before the base cleanup.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class ProtocolException : LanbeniaException {
  private HandleRef swigCPtr;

  internal ProtocolException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.ProtocolException_SWIGUpcast(cPtr), cMemoryOwn) {
    // HandleRef ties the pointer to this wrapper, so the garbage collector keeps the wrapper alive
    // during native calls that use the handle.
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ProtocolException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_ProtocolException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ProtocolException(string message) : this(NanolibPINVOKE.new_ProtocolException(message), true) {
    // Rethrows any error the native constructor left pending.
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
