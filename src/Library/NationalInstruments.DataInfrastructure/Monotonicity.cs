namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// The monotonicity of the samples of a buffer.
    /// </summary>
    public enum Monotonicity
    {
        /// <summary>The samples are not monotonic.</summary>
        NonMonotonic,

        /// <summary>The samples increase.</summary>
        Increasing,

        /// <summary>The samples decrease.</summary>
        Decreasing,
    }
}
