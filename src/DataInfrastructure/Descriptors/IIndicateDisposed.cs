using System;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// A disposable object that tells whether it has been disposed.
    /// </summary>
    public interface IIndicateDisposed : IDisposable
    {
        /// <summary>Gets a value indicating whether the object has been disposed.</summary>
        bool IsDisposed { get; }
    }
}
