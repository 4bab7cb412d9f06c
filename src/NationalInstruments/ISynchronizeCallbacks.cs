namespace NationalInstruments
{
    /// <summary>
    /// A component whose events can be marshalled to the thread that subscribed to them.
    /// </summary>
    public interface ISynchronizeCallbacks
    {
        /// <summary>Gets or sets whether the object synchronizes callbacks on the thread that subscribed to them.</summary>
        bool SynchronizeCallbacks { get; set; }
    }
}
