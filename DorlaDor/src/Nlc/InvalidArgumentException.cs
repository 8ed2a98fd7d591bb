/*
 * Wraps a native invalid-argument exception created from a message, with disposal chained to
 * LanbeniaException.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class InvalidArgumentException : LanbeniaException {
  private HandleRef swigCPtr;

  internal InvalidArgumentException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.InvalidArgumentException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so passing null to native code sends a null pointer
  /// rather than failing here.
  /// </summary>
  internal static HandleRef getCPtr(InvalidArgumentException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // Skipped when the wrapper does not own the native object, as when the internal
          // constructor gets cMemoryOwn false.
          NanolibPINVOKE.delete_InvalidArgumentException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public InvalidArgumentException(string message) : this(NanolibPINVOKE.new_InvalidArgumentException(message), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
