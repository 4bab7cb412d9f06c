namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Describes the result of a conversion, ordered from the best to the worst loss.
    /// </summary>
    public enum ConversionResult
    {
        /// <summary>The value was converted exactly.</summary>
        Lossless,

        /// <summary>The value was converted acceptably.</summary>
        OK,

        /// <summary>The value was converted, but lost precision.</summary>
        LossOfPrecision,

        /// <summary>The value could not be represented and lost its identity.</summary>
        LossOfIdentity,

        /// <summary>The value was outside the range of the result type.</summary>
        LossOfRange,

        /// <summary>The value was clipped to the range of the result type.</summary>
        Clipped,

        /// <summary>The value overflowed the result type.</summary>
        Overflow,

        /// <summary>The value was coerced to an infinite value.</summary>
        CoercedToInfinity,
    }
}
