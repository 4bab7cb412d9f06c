namespace NationalInstruments.Restricted
{
    /// <summary>
    /// An object that can raise its callbacks on the <see cref="System.Threading.SynchronizationContext"/> of each subscriber.
    /// </summary>
    public interface ISupportSynchronizationContext
    {
        /// <summary>Gets or sets whether callbacks are raised on the subscriber's synchronization context.</summary>
        bool SynchronizeCallbacks { get; set; }
    }
}
