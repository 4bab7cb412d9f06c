namespace NationalInstruments
{
    /// <summary>
    /// The state of a digital line: driven (Force*) or compared against (Compare*).
    /// </summary>
    public enum DigitalState : byte
    {
        /// <summary>Drives the line low (0).</summary>
        ForceDown,
        /// <summary>Drives the line high (1).</summary>
        ForceUp,
        /// <summary>Leaves the line undriven (Z).</summary>
        ForceOff,
        /// <summary>Expects a low (L).</summary>
        CompareLow,
        /// <summary>Expects a high (H).</summary>
        CompareHigh,
        /// <summary>Expects an unknown level (X).</summary>
        CompareUnknown,
        /// <summary>Expects an undriven line (T).</summary>
        CompareOff,
        /// <summary>Expects a valid level (V).</summary>
        CompareValid,
    }
}
