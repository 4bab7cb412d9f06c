namespace NationalInstruments.DataInfrastructure.Primitives
{
    public abstract partial class RawDataStore
    {
        /// <summary>
        /// Passed to the dependent stores when a store's data is invalidated.
        /// </summary>
        internal struct InvalidatedArgs
        {
        }
    }
}
