namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// How the scope of a trait is compared with the scope of a query.
    /// </summary>
    public enum ScopeComparison
    {
        /// <summary>The scopes are equal.</summary>
        Equals,

        /// <summary>The query's scope contains the trait's scope.</summary>
        Contains,

        /// <summary>The query's scope is contained by the trait's scope.</summary>
        ContainedBy,

        /// <summary>The scopes overlap.</summary>
        Overlaps,

        /// <summary>The comparison is not supported.</summary>
        UnsupportedInvalidComparison,
    }
}
