/*
 * Wraps a native serial-connection configuration. The public constructor creates the native object
 * and owns it. The internal constructor wraps an existing pointer with whatever ownership it is
 * given. Dispose and the finalizer share Dispose(bool), which deletes the native object only if
 * owned and only once. Each property reads from the native side on every call.
 */
namespace Nlc {

using System;
using System.Runtime.InteropServices;

///<summary>
/// Config class for the serial selection.
/// Configurations of the serial connection e.g. baud rate or parity.
///</summary>
public class Serial : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal Serial(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Serial obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Serial() {
    // Frees the native object if Dispose was never called.
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // After an explicit Dispose the finalizer has nothing left to free, so it is skipped.
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          NanolibPINVOKE.delete_Serial(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public string BAUD_RATE_OPTIONS_NAME { get { return NanolibPINVOKE.Serial_BAUD_RATE_OPTIONS_NAME_get(swigCPtr); } }

  public SerialBaudRate baudRate {
    get {
      IntPtr cPtr = NanolibPINVOKE.Serial_baudRate_get(swigCPtr);
      // A zero pointer becomes null; otherwise the wrapper is non-owning and points into native
      // memory held by this Serial.
      return (cPtr == IntPtr.Zero) ? null : new SerialBaudRate(cPtr, false);
    }
  }

  public string PARITY_OPTIONS_NAME { get { return NanolibPINVOKE.Serial_PARITY_OPTIONS_NAME_get(swigCPtr); } }

  public SerialParity parity {
    get {
      IntPtr cPtr = NanolibPINVOKE.Serial_parity_get(swigCPtr);
      return (cPtr == IntPtr.Zero) ? null : new SerialParity(cPtr, false);
    }
  }

  public Serial() : this(NanolibPINVOKE.new_Serial(), true) {
  }
}
}
