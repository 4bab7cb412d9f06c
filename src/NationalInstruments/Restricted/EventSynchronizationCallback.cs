using System;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// The method that <see cref="CallbackManager"/> invokes to raise an event with <typeparamref name="TEventArgs"/>.
    /// </summary>
    public delegate void EventSynchronizationCallback<TEventArgs>(TEventArgs e) where TEventArgs : EventArgs;
}
