namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// How the scope of a trait is compared with the scope of a query.
    /// </summary>
    public enum ScopeComparison
    {
        /// <summary>The scopes are equal.</summary>
        Equals,

        /// <summary>The trait's scope contains the query's scope.</summary>
        Contains,

        /// <summary>The trait's scope is contained by the query's scope.</summary>
        ContainedBy,

        /// <summary>The scopes overlap.</summary>
        Overlaps,

        /// <summary>The comparison is not supported.</summary>
        UnsupportedInvalidComparison,
    }
}
