namespace NationalInstruments.Internal
{
    /// <summary>Configuration of the Measurement Studio licensing.</summary>
    internal static class Config
    {
        /// <summary>
        /// Public keys (hex) of the Measurement Studio assemblies that are licensed to run without a license check.
        /// None here: every assembly goes through the check.
        /// </summary>
        public static readonly string[] MStudioPublicKeys = new string[0];
    }
}
