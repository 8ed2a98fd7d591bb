/*
 * Wraps a native invalid-address exception built from a message alone, sharing the
 * LanbeniaException disposal chain and error accessors.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

public class InvalidAddressException : LanbeniaException {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the pointer upcast to its own type, while this class keeps the original
  /// pointer for its own delete call.
  /// </summary>
  internal InvalidAddressException(IntPtr cPtr, bool cMemoryOwn) : base(NanolibPINVOKE.InvalidAddressException_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(InvalidAddressException obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_InvalidAddressException(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public InvalidAddressException(string message) : this(NanolibPINVOKE.new_InvalidAddressException(message), true) {
    // A failure recorded by the native constructor is rethrown here as a managed exception.
    if (NanolibPINVOKE.SWIGPendingException.Pending) throw NanolibPINVOKE.SWIGPendingException.Retrieve();
  }
}

}
