/*
 * Wraps a native timeout exception created from a message, sharing the base error accessors and
 * disposal chain.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class TimeoutException : LanbeniaException {
  private HandleRef swigCPtr;

  internal TimeoutException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.TimeoutException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(TimeoutException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // Example: a public constructor sets ownership to true, so the first Dispose deletes the
        // native object, and a second Dispose finds a zero handle and does nothing.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_TimeoutException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public TimeoutException(string message) : this(NanolibPINVOKE.new_TimeoutException(message), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
