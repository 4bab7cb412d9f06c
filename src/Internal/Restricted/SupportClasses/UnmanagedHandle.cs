/*
 * Holds a native handle for derived classes, which supply CloseHandle to release it; Dispose or
 * the finalizer calls it at most once, then zeroes the handle so that ToHandle and the IntPtr
 * conversion throw ObjectDisposed.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using NationalInstruments.Restricted;
namespace NationalInstruments.Restricted {
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    abstract public class UnmanagedHandle : MarshalByRefObject, IDisposable {
        private IntPtr _handle;
        protected UnmanagedHandle(IntPtr handle) {
            _handle = handle;
        }
        ~UnmanagedHandle() {
            Dispose(false);
        }
        protected abstract void CloseHandle();
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Under a lock on this instance, the handle is zeroed in the finally even if CloseHandle
        /// throws, so a second call skips closing.
        /// </summary>
        private void Dispose(bool disposing) {
            bool lockTaken = false;
            UnmanagedHandle lockTarget = this;
            try {
                Monitor.Enter(lockTarget, ref lockTaken);
                try {
                    if (_handle != IntPtr.Zero) CloseHandle();
                    // Keeps this object reachable until CloseHandle has returned.
                    GC.KeepAlive(this);
                }
                finally {
                    _handle = IntPtr.Zero;
                }
            }
            finally {
                if (lockTaken) Monitor.Exit(lockTarget);
            }
        }
        public IntPtr ToHandle() {
            if (_handle == IntPtr.Zero) {
                throw ExceptionBuilderBase.ObjectDisposed(this);
            }
            return _handle;
        }
        public static implicit operator IntPtr(UnmanagedHandle handle) {
            return handle.ToHandle();
        }
    }
}
