namespace NationalInstruments.Internal
{
    /// <summary>Constants shared by the library's attributes.</summary>
    internal static class Constants
    {
        /// <summary>Justification for code-analysis suppressions on static members that are safe to call from debugger displays.</summary>
        public const string StaticDebugSafeCode = "This static member is safe code, usable from debugger displays.";
    }
}
