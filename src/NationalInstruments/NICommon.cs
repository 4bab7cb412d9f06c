namespace NationalInstruments
{
    /// <summary>Constants shared by the National Instruments common assemblies' attributes.</summary>
    internal static class NICommon
    {
        /// <summary>Justification for code-analysis suppressions on members that are part of the core public contract.</summary>
        public const string CoreContract = "This member is part of the core contract and can't be changed.";
    }
}
