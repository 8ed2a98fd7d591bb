/*
 * Wraps a native resource exception created from a message; disposal deletes it when owned and
 * then hands off to LanbeniaException.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class ResourceException : LanbeniaException {
  private HandleRef swigCPtr;

  /// <summary>
  /// With cMemoryOwn false the wrapper only references a native object owned elsewhere and never
  /// deletes it.
  /// </summary>
  internal ResourceException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.ResourceException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ResourceException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_ResourceException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Runs even when this layer's handle is already zero, so the base handle is cleared as well.
      base.Dispose(disposing);
    }
  }

  public ResourceException(string message) : this(NanolibPINVOKE.new_ResourceException(message), true) {
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
