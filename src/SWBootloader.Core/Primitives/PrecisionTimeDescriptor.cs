using System;
using System.Globalization;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// This is one stateless struct that supplies comparison, formatting, arithmetic and conversion
    /// for both PrecisionDateTime and PrecisionTimeSpan. Dates are handled as a span from
    /// default(PrecisionDateTime), which never lies below that epoch.
    /// </summary>
    public struct PrecisionTimeDescriptor :
        IOpComparison<PrecisionDateTime>,
        IOpComparison<PrecisionTimeSpan>,
        IOpFormat<PrecisionDateTime>,
        IOpFormat<PrecisionTimeSpan>,
        IOpNumeric<PrecisionDateTime>,
        IOpNumeric<PrecisionTimeSpan>,
        IOpBounded<PrecisionDateTime>,
        IOpBounded<PrecisionTimeSpan>,
        IOpDigitPosition<PrecisionDateTime>,
        IOpDigitPosition<PrecisionTimeSpan>,
        IOpSigned<PrecisionTimeSpan>,
        IOpContinuous<PrecisionDateTime>,
        IOpContinuous<PrecisionTimeSpan>,
        IOpAddition<PrecisionDateTime, PrecisionTimeSpan>,
        IOpAddition<PrecisionTimeSpan, PrecisionTimeSpan>,
        IOpSubtraction<PrecisionDateTime, PrecisionTimeSpan>,
        IOpSubtraction<PrecisionTimeSpan, PrecisionTimeSpan>,
        IOpDivision<PrecisionDateTime, PrecisionTimeSpan>,
        IOpDivision<PrecisionTimeSpan, PrecisionTimeSpan>,
        IOpRatio<PrecisionTimeSpan>,
        IOpMultiplication<PrecisionDateTime, PrecisionTimeSpan>,
        IOpMultiplication<PrecisionTimeSpan, PrecisionTimeSpan>,
        IOpScalarMultiplication<PrecisionTimeSpan>,
        IOpScalarMultiplication<PrecisionDateTime>,
        IOpLosslessConversion<PrecisionDateTime, PrecisionDateTime>,
        IOpLosslessConversion<PrecisionTimeSpan, PrecisionTimeSpan>,
        IOpConversion<PrecisionDateTime, String>,
        IOpConversion<PrecisionTimeSpan, String>,
        IOpConversion<PrecisionDateTime, PrecisionTimeSpan>,
        IOpConversion<PrecisionTimeSpan, PrecisionDateTime>,
        IOpConversion<PrecisionDateTime, Double>,
        IOpConversion<Double, PrecisionDateTime>,
        IOpConversion<PrecisionTimeSpan, Double>,
        IOpConversion<Double, PrecisionTimeSpan>,
        IOpConversion<PrecisionDateTime, DateTime>,
        IOpConversion<PrecisionTimeSpan, TimeSpan>,
        IOpConversion<DateTime, PrecisionDateTime>,
        IOpConversion<TimeSpan, PrecisionTimeSpan>
    {
        private const long _softWhole = 0;
        private const UInt64 _softFractional = 0x8000000000000000;
        private const DateTimeStyles _parseStyles = DateTimeStyles.None;

        #region ICommonDescriptor Members

        /// <summary>
        /// A string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return "PrecisionTimeDescriptor";
        }

        #endregion

        #region IOpComparison<PrecisionDateTime> Members

        /// <summary>
        /// Compares the relative ordering of two values of the specified type.
        /// </summary>
        /// <param name="left">The first value to be compared.</param>
        /// <param name="right">The second value to be compared.</param>
        /// <returns>An integer that represents the relative ordering of the two values.</returns>
        public Int32 Compare(PrecisionDateTime left, PrecisionDateTime right)
        {
            return left.CompareTo(right);
        }

        /// <summary>
        /// Indicates whether a value of the specified type has a defined state or an undefined state. (ie NaN or Uninitialized)
        /// </summary>
        /// <param name="value">The value to be tested.</param>
        /// <returns>True if the input value specifies a defined state; otherwise false if it is in an undefined state.</returns>
        public Boolean IsDefined(PrecisionDateTime value)
        {
            // Every value is treated as defined and finite, because no NaN or infinite state
            // exists for these types.
            return true;
        }

        /// <summary>
        /// Indicates whether a value is Infinite, either positive or negative. Implementations must support the IOpBounded interface.
        /// </summary>
        /// <param name="value">The value to be tested.</param>
        /// <returns>True if the input value specifies an Infinite value; otherwise false.</returns>
        public Boolean IsInfinite(PrecisionDateTime value)
        {
            return false;
        }

        #endregion

        #region IOpComparison<PrecisionTimeSpan> Members

        public Int32 Compare(PrecisionTimeSpan left, PrecisionTimeSpan right)
        {
            return left.CompareTo(right);
        }

        public Boolean IsDefined(PrecisionTimeSpan value)
        {
            return true;
        }

        public Boolean IsInfinite(PrecisionTimeSpan value)
        {
            return false;
        }

        #endregion

        #region IOpFormat<PrecisionDateTime> Members

        String IOpFormat<PrecisionDateTime>.RoundTripFormat
        {
            get { return "o"; /* DateTime.RoundTripFormat */ }
        }

        public String ToString(PrecisionDateTime value, String format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        PrecisionDateTime IOpFormat<PrecisionDateTime>.Parse(String input, String format, IFormatProvider formatProvider)
        {
            // For the PrecisionDateTime, no specific format will do a culture-specific parse, applying culture-specific word
            // substitutions for DateTime formatting and handling localized date and time forms.
            // Using a non-null culture-insensitive format will do culture-specific word substitutions but the rest of the
            // data in the PrecisionDateTime will be assumed to * be in the invariant format (CurrentInfo for month/day/year order).
            // A null format will skip the word substitution stage and assume all data is in the culture-specific format provided.
            if (format != null)
                return PrecisionDateTime.ParseExact(input, format, formatProvider); // culture-insensitive sub
            else
                return PrecisionDateTime.Parse(input, formatProvider);
        }

        public Boolean TryParse(String input, String format, IFormatProvider formatProvider, out PrecisionDateTime result)
        {
            // For the PrecisionDateTime, no specific format will do a culture-specific parse, applying culture-specific word
            // substitutions for DateTime formatting and handling localized date and time forms.
            // Using a a culture-insensitive format will do culture-specific word substitutions but the rest of the data in the
            // PrecisionDateTime will be assumed to be in the invariant format (CurrentInfo for month/day/year order).
            // A null format will skip the word substitution stage and assume all data is in the culture-specific format provided.
            if (format != null)
                return PrecisionDateTime.TryParseExact(input, format, formatProvider, DateTimeStyles.None, out result);
            else // culture-insensitive subst
                return PrecisionDateTime.TryParse(input, formatProvider, DateTimeStyles.None, out result);
        }

        #endregion

        #region IOpFormat<PrecisionTimeSpan> Members

        String IOpFormat<PrecisionTimeSpan>.RoundTripFormat
        {
            get { return "g"; /* TimeSpan.RoundTripFormat */ }
        }

        // The format and provider are ignored, so a span's string is always the same whatever is
        // passed, and callers may pass null.
        public String ToString(PrecisionTimeSpan value, String format, IFormatProvider formatProvider)
        {
            return value.ToString(); // Note: TimeSpan ignores its format parameters
        }

        PrecisionTimeSpan IOpFormat<PrecisionTimeSpan>.Parse(String input, String format, IFormatProvider formatProvider)
        {
            return PrecisionTimeSpan.Parse(input, formatProvider);
        }

        // Unlike Parse, this ignores both format and formatProvider and uses the parser's default
        // culture handling.
        public Boolean TryParse(String input, String format, IFormatProvider formatProvider, out PrecisionTimeSpan result)
        {
            return PrecisionTimeSpan.TryParse(input, out result);
        }

        #endregion

        // Seconds are counted from default(PrecisionDateTime). A double has a 53-bit mantissa, so
        // between 2^32 and 2^33 seconds its resolution is 2^-20 s, about 1 µs, and finer
        // fractional ticks are rounded away.
        private static Double ToSeconds(PrecisionDateTime value)
        {
            // DateTime is larger than the maximum value of a double, so convert a TimeSpan from the epoch to it
            return (value - default(PrecisionDateTime)).TotalSeconds;
        }

        #region IOpNumeric<PrecisionDateTime> Members

        // The epoch acts as zero for dates, and One is the epoch plus one second, matching the
        // span's One.
        PrecisionDateTime IOpNumeric<PrecisionDateTime>.Zero { get { return default(PrecisionDateTime); } }
        PrecisionDateTime IOpNumeric<PrecisionDateTime>.One { get { return default(PrecisionDateTime).Add(_second); } }
        PrecisionDateTime IOpNumeric<PrecisionDateTime>.SmallestPositiveValue
        {
            // The second argument is in fractional ticks, so this is one 2^-64 s tick after the
            // epoch.
            get { return new PrecisionDateTime(0, 1, DateTimeKind.Unspecified); }
        }

        #endregion

        #region IOpNumeric<PrecisionTimeSpan> Members

        PrecisionTimeSpan IOpNumeric<PrecisionTimeSpan>.Zero { get { return default(PrecisionTimeSpan); } }
        PrecisionTimeSpan IOpNumeric<PrecisionTimeSpan>.One { get { return _second; } }
        PrecisionTimeSpan IOpNumeric<PrecisionTimeSpan>.SmallestPositiveValue
        {
            get { return new PrecisionTimeSpan(0, 1); }
        }

        #endregion

        #region IOpBounded<PrecisionDateTime> Members

        PrecisionDateTime IOpBounded<PrecisionDateTime>.MaxValue { get { return PrecisionDateTime.MaxValue; } }
        PrecisionDateTime IOpBounded<PrecisionDateTime>.MinValue { get { return PrecisionDateTime.MinValue; } }

        #endregion

        #region IOpBounded<PrecisionTimeSpan> Members

        PrecisionTimeSpan IOpBounded<PrecisionTimeSpan>.MaxValue { get { return PrecisionTimeSpan.MaxValue; } }
        PrecisionTimeSpan IOpBounded<PrecisionTimeSpan>.MinValue { get { return PrecisionTimeSpan.MinValue; } }

        #endregion

        #region IOpDigitPosition<PrecisionDateTime> Members

        /// <summary>
        /// Returns the decimal exponent of the leading non-zero digit of the given number.
        /// </summary>
        /// <param name="value">The number to find the leading non-zero digit of.</param>
        /// <returns>The decimal exponent of the leading non-zero digit of the given number.</returns>
        public Int32 GetLargestIntegralDigitPosition(PrecisionDateTime value)
        {
            // The integral digit position uses only the whole seconds, so the fraction has no
            // effect on it.
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value.WholeSeconds);
        }

        /// <summary>
        /// Returns the left-most decimal exponent that can hold a non-zero digit after
        /// an arbitrary factorial resolution shift.
        /// </summary>
        /// <param name="value">The number to find the leading non-zero digit of.</param>
        /// <returns>Returns the left-most decimal exponent that can hold a non-zero digit after
        /// an arbitrary factorial resolution shift.</returns>
        public Int32 GetLargestFractionalDigitPosition(PrecisionDateTime value)
        {
            // The fractional digit position uses only the fractional seconds.
            return CommonDescriptorOperations.GetLargestFractionalDigitPosition(value.FractionalSeconds);
        }

        #endregion

        #region IOpDigitPosition<PrecisionTimeSpan> Members

        /// <summary>
        /// Returns the decimal exponent of the leading non-zero digit of the given number.
        /// </summary>
        /// <param name="value">The number to find the leading non-zero digit of.</param>
        /// <returns>The decimal exponent of the leading non-zero digit of the given number.</returns>
        public Int32 GetLargestIntegralDigitPosition(PrecisionTimeSpan value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value.WholeSeconds);
        }

        /// <summary>
        /// Returns the left-most decimal exponent that can hold a non-zero digit after
        /// an arbitrary factorial resolution shift.
        /// </summary>
        /// <param name="value">The number to find the leading non-zero digit of.</param>
        /// <returns>Returns the left-most decimal exponent that can hold a non-zero digit after
        /// an arbitrary factorial resolution shift.</returns>
        public Int32 GetLargestFractionalDigitPosition(PrecisionTimeSpan value)
        {
            return CommonDescriptorOperations.GetLargestFractionalDigitPosition(value.FractionalSeconds);
        }

        #endregion

        #region IOpSigned<PrecisionTimeSpan> Members

        /// <summary>
        /// Returns the value -1 in the descriptor's type.
        /// </summary>
        public PrecisionTimeSpan NegativeOne
        {
            // Minus one second, consistent with One being one second.
            get { return _second.Negate(); }
        }

        /// <summary>
        /// Returns the absolute value of the specified value.
        /// </summary>
        /// <param name="value">The value to take the absolute value of.</param>
        /// <returns>The absolute value of the parameter.</returns>
        public PrecisionTimeSpan AbsoluteValue(PrecisionTimeSpan value)
        {
            // Duration gives the magnitude, so negative spans become positive.
            return value.Duration();
        }

        /// <summary>
        /// Returns the negative value of the specified value.
        /// </summary>
        /// <param name="value">The value to take the negative value of.</param>
        /// <returns>The negative value of the parameter.</returns>
        public PrecisionTimeSpan Negate(PrecisionTimeSpan value)
        {
            return value.Negate();
        }

        /// <summary>
        /// Calculates the sign of the number.  If the number is positive it will return 1,
        /// if negative -1, and if undefined then 0.
        /// </summary>
        /// <param name="value">The number to take the sign of.</param>
        /// <returns>An integer representing the sign of value.</returns>
        public Int32 Sign(PrecisionTimeSpan value)
        {
            // Zero spans give 0. Negative spans have a negative whole part, so they compare below
            // zero.
            return value.CompareTo(default(PrecisionTimeSpan));
        }

        #endregion

        #region IOpContinuous Members

        public Int32 MaximumRoundDigits
        {
            // .Net Framework's double type supports 15 decimal places of accuracy.
            // We don't have a specific requirement for our implementation, but this
            // joins us better with Framework double representations.
            get { return 15; }
        }

        #endregion

        #region IOpContinuous<PrecisionDateTime> Members

        public PrecisionDateTime Ceiling(PrecisionDateTime value)
        {
            // The value is rounded in double seconds and converted back. The conversion result is
            // ignored, so on a loss r still holds the clamped value chosen by ToDateTime, and
            // SpecifyKind puts back the Kind that ToDateTime drops.
            Double v = ToSeconds(value);
            Double d = Math.Ceiling(v);
            PrecisionDateTime r;
            TryConvert(d, out r);
            return PrecisionDateTime.SpecifyKind(r, value.Kind);
        }

        public PrecisionDateTime Floor(PrecisionDateTime value)
        {
            Double v = ToSeconds(value);
            Double d = Math.Floor(v);
            PrecisionDateTime r;
            TryConvert(d, out r);
            return PrecisionDateTime.SpecifyKind(r, value.Kind);
        }

        public PrecisionDateTime Round(PrecisionDateTime value)
        {
            Double v = ToSeconds(value);
            // Math.Round with no mode rounds midpoints to even, so 2.5 s becomes 2 s and 3.5 s
            // becomes 4 s.
            Double d = Math.Round(v);
            PrecisionDateTime r;
            TryConvert(d, out r);
            return PrecisionDateTime.SpecifyKind(r, value.Kind);
        }

        public PrecisionDateTime Round(PrecisionDateTime value, Int32 digits)
        {
            Double v = ToSeconds(value);
            // Math.Round throws ArgumentOutOfRangeException unless digits is between 0 and 15.
            Double d = Math.Round(v, digits);
            PrecisionDateTime r;
            TryConvert(d, out r);
            return PrecisionDateTime.SpecifyKind(r, value.Kind);
        }

        public PrecisionDateTime Truncate(PrecisionDateTime value)
        {
            Double v = ToSeconds(value);
            Double d = CommonDescriptorOperations.Truncate(v);
            PrecisionDateTime r;
            TryConvert(d, out r);
            return PrecisionDateTime.SpecifyKind(r, value.Kind);
        }

        #endregion

        #region IOpContinuous<PrecisionTimeSpan> Members

        public PrecisionTimeSpan Ceiling(PrecisionTimeSpan value)
        {
            Double v = value.TotalSeconds;
            Double d = Math.Ceiling(v);
            PrecisionTimeSpan r;
            TryConvert(d, out r);
            return r;
        }

        public PrecisionTimeSpan Floor(PrecisionTimeSpan value)
        {
            Double v = value.TotalSeconds;
            Double d = Math.Floor(v);
            PrecisionTimeSpan r;
            TryConvert(d, out r);
            return r;
        }

        public PrecisionTimeSpan Round(PrecisionTimeSpan value)
        {
            Double v = value.TotalSeconds;
            // Midpoints round to even here as well. Spans carry no Kind, so the converted value is
            // returned as it is.
            Double d = Math.Round(v);
            PrecisionTimeSpan r;
            TryConvert(d, out r);
            return r;
        }

        public PrecisionTimeSpan Round(PrecisionTimeSpan value, Int32 digits)
        {
            Double v = value.TotalSeconds;
            Double d = Math.Round(v, digits);
            PrecisionTimeSpan r;
            TryConvert(d, out r);
            return r;
        }

        public PrecisionTimeSpan Truncate(PrecisionTimeSpan value)
        {
            Double v = value.TotalSeconds;
            Double d = CommonDescriptorOperations.Truncate(v);
            PrecisionTimeSpan r;
            TryConvert(d, out r);
            return r;
        }

        #endregion

        // Casting to UInt64 and taking the remainder by 2^63 clears the sign bit, so whole seconds
        // always land in 0..Int64.MaxValue and negative results wrap instead of going below the
        // epoch. For example, -1 becomes Int64.MaxValue, and Int64.MinValue becomes 0.
        private static Int64 CheckNormalize(Int64 value)
        {
            return (Int64)((UInt64)value % _softFractional);
        }

        // Addition operations

        #region IOpAddition<PrecisionTimeSpan, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Add(PrecisionTimeSpan value, PrecisionTimeSpan offset)
        {
            // Fractional ticks are unsigned, and one whole second is 2^64 ticks. If the sum is
            // smaller than an addend, it wrapped past 2^64, so one second is carried. For example,
            // 0.75 s + 0.5 s gives fractional 0x4000000000000000 plus a carry of 1, which is 1.25
            // s.
            UInt64 tmpFractional = value.FractionalSecondTicks + offset.FractionalSecondTicks;
            Int64 tmpWhole = (tmpFractional < value.FractionalSecondTicks ? 1 : 0);
            Int64 tmpResult = value.WholeSeconds + offset.WholeSeconds + tmpWhole;
            return new PrecisionTimeSpan(tmpResult, tmpFractional);
        }

        #endregion

        #region IOpAddition<PrecisionDateTime, PrecisionTimeSpan> Members

        public PrecisionDateTime Add(PrecisionDateTime value, PrecisionTimeSpan offset)
        {
            // Same carry as the span addition. CheckNormalize then wraps the whole seconds into
            // the non-negative range, so the sum never falls below the epoch.
            UInt64 tmpFractional = value.FractionalSecondTicks + offset.FractionalSecondTicks;
            Int64 tmpWhole = (tmpFractional < value.FractionalSecondTicks ? 1 : 0);
            Int64 tmpResult = CheckNormalize(value.WholeSeconds + offset.WholeSeconds + tmpWhole);
            return new PrecisionDateTime(tmpResult, tmpFractional, value.Kind);
        }

        #endregion

        // Subtraction operations

        #region IOpDivision<PrecisionDateTime, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Difference(PrecisionDateTime left, PrecisionDateTime right)
        {
            return left.Subtract(right);
        }

        #endregion

        #region IOpSubtraction<PrecisionDateTime, PrecisionTimeSpan> Members

        public PrecisionDateTime Subtract(PrecisionDateTime value, PrecisionTimeSpan offset)
        {
            // An unsigned difference that comes out larger than the minuend means it wrapped below
            // zero, so one second is borrowed. For example, 3.25 s - 1.5 s gives fraction 0.75
            // with a borrow, so the whole part is 3 - 1 - 1 = 1, giving 1.75 s.
            UInt64 tmpFractional = value.FractionalSecondTicks - offset.FractionalSecondTicks;
            Int64 tmpWhole = (tmpFractional > value.FractionalSecondTicks ? 1 : 0);
            Int64 tmpResult = CheckNormalize(value.WholeSeconds - offset.WholeSeconds - tmpWhole);
            return new PrecisionDateTime(tmpResult, tmpFractional, value.Kind);
        }

        #endregion

        #region IOpDivision<PrecisionTimeSpan, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Difference(PrecisionTimeSpan left, PrecisionTimeSpan right)
        {
            // Return - which switches the calculation order allows the empty time span to be
            // the additive identity without respect to value
            UInt64 tmpFractional = left.FractionalSecondTicks - right.FractionalSecondTicks;
            Int64 tmpWhole = (tmpFractional > left.FractionalSecondTicks ? 1 : 0);
            Int64 tmpResult = left.WholeSeconds - right.WholeSeconds - tmpWhole;
            return new PrecisionTimeSpan(tmpResult, tmpFractional);
        }

        #endregion

        #region IOpSubtraction<PrecisionTimeSpan, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Subtract(PrecisionTimeSpan value, PrecisionTimeSpan offset)
        {
            // The same borrow rule means a negative span is stored as a negative whole part plus a
            // non-negative fraction. For example, 0 - 0.25 s gives whole -1 and fraction 0.75.
            UInt64 tmpFractional = value.FractionalSecondTicks - offset.FractionalSecondTicks;
            Int64 tmpWhole = (tmpFractional > value.FractionalSecondTicks ? 1 : 0);
            Int64 tmpResult = value.WholeSeconds - offset.WholeSeconds - tmpWhole;
            return new PrecisionTimeSpan(tmpResult, tmpFractional);
        }

        #endregion

        #region IOpScalarMultiplication<PrecisionTimeSpan> Members

        public PrecisionTimeSpan Multiply(PrecisionTimeSpan value, Double factor)
        {
            PrecisionTimeSpan product;
            ((IOpScalarMultiplication<PrecisionTimeSpan>)this).TryMultiply(value, factor, out product);
            return product;
        }

        // The exact path is taken only when the factor converts to Int64 without loss and the
        // whole-second product cannot exceed Int64. The zero-whole-seconds test comes first so the
        // bound never divides by zero. For example, with 4 whole seconds the factor 3.0 takes the
        // exact path, and 2.5 goes through doubles.
        public ConversionResult TryMultiply(PrecisionTimeSpan value, Double factor, out PrecisionTimeSpan product)
        {
            // Do a simple conversion if we can and there is no risk of range loss
            var int64Descriptor = default(Int64Descriptor);
            long cast;
            var result = int64Descriptor.TryConvert(factor, out cast);
            if (ConversionResult.Lossless == result && (0 == value.WholeSeconds || Math.Abs(cast) <= Math.Abs(Int64.MaxValue / value.WholeSeconds)))
            {
                try
                {
                    product = value.Multiply(cast);
                    result = ConversionResult.Lossless;
                }
                catch(OverflowException)
                {
                    result = ConversionResult.LossOfRange;
                    // Overflow is clamped by sign, and the sign comes from the whole part, which
                    // is negative for every negative span. A zero factor counts as positive here.
                    bool sameSign = (value.WholeSeconds >= 0) == (factor >= 0);
                    product = sameSign ? PrecisionTimeSpan.MaxValue : PrecisionTimeSpan.MinValue;
                }
            }
            else // risk of range loss
            {
                // On this path the product is computed in double seconds, so fractional precision
                // below the double's resolution is lost, and TryConvert picks the loss kind.
                result = TryConvert(value.TotalSeconds * factor, out product);
            }
            return result;
        }

        #endregion

        #region IOpScalarMultiplication<PrecisionDateTime> Members

        public PrecisionDateTime Multiply(PrecisionDateTime value, Double factor)
        {
            PrecisionDateTime product;
            ((IOpScalarMultiplication<PrecisionDateTime>)this).TryMultiply(value, factor, out product);
            return product;
        }

        // The date is multiplied as a span from the epoch, so any negative product clamps to
        // MinValue. The result is Unspecified because ToDateTime does not carry the Kind.
        public ConversionResult TryMultiply(PrecisionDateTime value, Double factor, out PrecisionDateTime product)
        {
            PrecisionTimeSpan timeProduct;
            var result = ((IOpScalarMultiplication<PrecisionTimeSpan>)this).TryMultiply(value - default(PrecisionDateTime), factor, out timeProduct);
            return ToDateTime(timeProduct, result, out product);
        }

        #endregion

        #region IOpMultiplication<PrecisionDateTime, PrecisionTimeSpan> Members

        // All operands go through double seconds, and each conversion result is ignored, so
        // precision loss and clamping happen silently. Only the Kind is restored.
        public PrecisionDateTime Multiply(PrecisionDateTime value, PrecisionTimeSpan factor)
        {
            Double left;
            ((IOpConversion<PrecisionDateTime, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionDateTime product;
            ((IOpConversion<Double, PrecisionDateTime>)this).TryConvert(left * right, out product);
            return PrecisionDateTime.SpecifyKind(product, value.Kind);
        }

        #endregion

        #region IOpMultiplication<PrecisionTimeSpan, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Multiply(PrecisionTimeSpan value, PrecisionTimeSpan factor)
        {
            Double left;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionTimeSpan product;
            ((IOpConversion<Double, PrecisionTimeSpan>)this).TryConvert(left * right, out product);
            return product;
        }

        #endregion

        #region IOpDivision<PrecisionDateTime, PrecisionTimeSpan> Members

        // A zero-span divisor gives an infinite quotient, which ToDateTime clamps by sign. A
        // negative quotient always clamps to MinValue. The input's Kind is reapplied at the end.
        public PrecisionDateTime Divide(PrecisionDateTime value, PrecisionTimeSpan factor)
        {
            Double left;
            ((IOpConversion<PrecisionDateTime, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionDateTime quotient;
            ((IOpConversion<Double, PrecisionDateTime>)this).TryConvert(left / right, out quotient);
            return PrecisionDateTime.SpecifyKind(quotient, value.Kind);
        }

        #endregion

        #region IOpDivision<PrecisionTimeSpan, PrecisionTimeSpan> Members

        // A zero divisor makes the double quotient infinite or NaN. TryConvert then yields
        // MaxValue or MinValue for a non-zero dividend, and the zero span for 0/0.
        public PrecisionTimeSpan Divide(PrecisionTimeSpan value, PrecisionTimeSpan factor)
        {
            Double left;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionTimeSpan quotient;
            ((IOpConversion<Double, PrecisionTimeSpan>)this).TryConvert(left / right, out quotient);
            return quotient;
        }

        #endregion

        #region IOpDivision<PrecisionDateTime, PrecisionTimeSpan> Members

        /// <summary>
        /// Computes the remainder of the left value after spreading it into a pie made of right sized slices.
        /// This implementation effectively takes the fractional part of the quotient of the operation left/right. 
        /// </summary>
        /// <param name="value">The input to the remainder operation.</param>
        /// <param name="factor">The number to divide in to the input.</param>
        /// <returns>The remainder after dividing the input number by factor.</returns>
        public PrecisionTimeSpan Remainder(PrecisionDateTime value, PrecisionTimeSpan factor)
        {
            // The date is taken as seconds from the epoch, so the remainder is a span with the
            // same sign and double precision limits as the span version.
            Double left;
            ((IOpConversion<PrecisionDateTime, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionTimeSpan remainder;
            ((IOpConversion<Double, PrecisionTimeSpan>)this).TryConvert(left % right, out remainder);
            return remainder;
        }

        #endregion

        #region IOpDivision<PrecisionTimeSpan, PrecisionTimeSpan> Members

        /// <summary>
        /// Computes the remainder of the left value after spreading it into a pie made of right sized slices.
        /// This implementation effectively takes the fractional part of the quotient of the operation left/right. 
        /// </summary>
        /// <param name="value">The input to the remainder operation.</param>
        /// <param name="factor">The number to divide in to the input.</param>
        /// <returns>The remainder after dividing the input number by factor.</returns>
        public PrecisionTimeSpan Remainder(PrecisionTimeSpan value, PrecisionTimeSpan factor)
        {
            // C# % on doubles keeps the sign of the dividend, so 7.5 % 2 = 1.5 and -7.5 % 2 =
            // -1.5. A zero divisor gives NaN, which converts to the zero span.
            Double left;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(value, out left);
            Double right;
            ((IOpConversion<PrecisionTimeSpan, Double>)this).TryConvert(factor, out right);
            PrecisionTimeSpan remainder;
            ((IOpConversion<Double, PrecisionTimeSpan>)this).TryConvert(left % right, out remainder);
            return remainder;
        }

        #endregion

        #region IOpRatio<PrecisionTimeSpan> Members

        public Double Ratio(PrecisionTimeSpan left, PrecisionTimeSpan right)
        {
            return CommonDescriptorOperations.Ratio(left.TotalSeconds, right.TotalSeconds);
        }
        #endregion

        // Conversion operations

        #region Common overflow exception handling

        private static ConversionResult ToDateTime(PrecisionTimeSpan value, ConversionResult result, out PrecisionDateTime DateTime)
        {
            if (ConversionResult.LossOfIdentity == result)
            {
                DateTime = value.WholeSeconds > 0 ? PrecisionDateTime.MaxValue :
                    value.WholeSeconds < 0 ? PrecisionDateTime.MinValue :
                    default(PrecisionDateTime);
            }
            else if (ConversionResult.LossOfRange == result || value.WholeSeconds < 0)
            {
                result = ConversionResult.LossOfRange;
                DateTime = value > default(PrecisionTimeSpan) ? PrecisionDateTime.MaxValue : PrecisionDateTime.MinValue;
            }
            else
            {
                // The result is always Unspecified, so callers that keep the input's Kind have to
                // reapply it.
                DateTime = new PrecisionDateTime(value.WholeSeconds, value.FractionalSecondTicks, DateTimeKind.Unspecified);
            }
            return result;
        }

        #endregion

        #region IOpLosslessConversion<PrecisionDateTime, PrecisionDateTime> Members

        public PrecisionDateTime Convert(PrecisionDateTime value)
        {
            return value;
        }

        public ConversionResult TryConvert(PrecisionDateTime value, out PrecisionDateTime result)
        {
            result = ((IOpLosslessConversion<PrecisionDateTime, PrecisionDateTime>)this).Convert(value);
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpLosslessConversion<PrecisionTimeSpan, PrecisionTimeSpan> Members

        public PrecisionTimeSpan Convert(PrecisionTimeSpan value)
        {
            return value;
        }

        public ConversionResult TryConvert(PrecisionTimeSpan value, out PrecisionTimeSpan result)
        {
            result = ((IOpLosslessConversion<PrecisionTimeSpan, PrecisionTimeSpan>)this).Convert(value);
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<PrecisionDateTime, String> Members

        public ConversionResult TryConvert(PrecisionDateTime value, out String result)
        {
            // The "o" format with the invariant culture gives the same text on every machine,
            // which matches RoundTripFormat.
            result = ((IOpFormat<PrecisionDateTime>)this).ToString(value, "o", CultureInfo.InvariantCulture);
            return ConversionResult.Lossless; //ToString never fails, never truncates
        }

        #endregion

        #region IOpConversion<PrecisionTimeSpan, String> Members

        public ConversionResult TryConvert(PrecisionTimeSpan value, out String result)
        {
            result = ((IOpFormat<PrecisionTimeSpan>)this).ToString(value, null, null);
            return ConversionResult.Lossless; //ToString never fails, never truncates
        }

        #endregion

        #region String to PrecisionDateTime conversion

        public ConversionResult TryConvert(String value, out PrecisionDateTime result)
        {
            // A parse failure is reported as LossOfIdentity. Unlike IOpFormat.Parse, no provider
            // is passed.
            return PrecisionDateTime.TryParse(value, out result) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        #region String to PrecisionTimeSpan conversion

        public ConversionResult TryConvert(String value, out PrecisionTimeSpan result)
        {
            return PrecisionTimeSpan.TryParse(value, out result) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        #region IOpConversion<PrecisionDateTime, PrecisionTimeSpan> Members

        public ConversionResult TryConvert(PrecisionDateTime value, out PrecisionTimeSpan result)
        {
            // The date and span share the same parts, so the span is the time since the epoch and
            // this is always lossless.
            result = new PrecisionTimeSpan(value.WholeSeconds, value.FractionalSecondTicks);
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<PrecisionTimeSpan, PrecisionDateTime> Members

        public ConversionResult TryConvert(PrecisionTimeSpan value, out PrecisionDateTime result)
        {
            // Negative spans cannot become dates, so they come back as MinValue with LossOfRange.
            return ToDateTime(value, ConversionResult.Lossless, out result);
        }

        #endregion

        #region IOpConversion<PrecisionTimeSpan, Double> Members

        public ConversionResult TryConvert(PrecisionTimeSpan value, out Double result)
        {
            // The double is always returned. The round trip through FromSeconds decides whether it
            // is exact, and an overflow there reports LossOfRange while result keeps the double.
            result = value.TotalSeconds;
            // check for lossless
            try
            {
                // Verify that the result fits into a double with no precision loss
                // Converting to a double provides rounding -- the PrecisionTimeSpan is larger than Int64.Max / Int64.Min
                PrecisionTimeSpan lhs = PrecisionTimeSpan.FromSeconds(result);

                return (lhs == value) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
            }
            catch (OverflowException)
            {
                return ConversionResult.LossOfRange;
            }
        }

        #endregion

        #region IOpConversion<Double, PrecisionDateTime> Members

        public ConversionResult TryConvert(Double value, out PrecisionDateTime result)
        {
            PrecisionTimeSpan timeSpan;
            ConversionResult conversion = ((IOpConversion<Double, PrecisionTimeSpan>)this).TryConvert(value, out timeSpan);
            return ToDateTime(timeSpan, conversion, out result);
        }

        #endregion

        #region IOpConversion<PrecisionDateTime, Double> Members

        // The double is converted back and both parts are compared. Any difference downgrades
        // Lossless to LossOfIdentity, and a non-lossless conversion result is passed through
        // unchanged.
        public ConversionResult TryConvert(PrecisionDateTime value, out Double result)
        {
            result = ToSeconds(value);
            PrecisionDateTime roundTrip;
            ConversionResult conversion = ((IOpConversion<Double, PrecisionDateTime>)this).TryConvert(result, out roundTrip);
            if (ConversionResult.Lossless == conversion &&
                (roundTrip.WholeSeconds != value.WholeSeconds || roundTrip.FractionalSecondTicks != value.FractionalSecondTicks))
                conversion = ConversionResult.LossOfIdentity;
            return conversion;
        }

        #endregion

        #region IOpConversion<Double, PrecisionTimeSpan> Members

        public ConversionResult TryConvert(Double value, out PrecisionTimeSpan result)
        {
            PrecisionTimeSpan timeSpan;
            // Converting NaN or Infinity is always a loss
            if (value.IsSpecialValue())
            {
                timeSpan = double.IsPositiveInfinity(value)
                    ? PrecisionTimeSpan.MaxValue
                    : double.IsNegativeInfinity(value)
                        ? PrecisionTimeSpan.MinValue
                        : default(PrecisionTimeSpan);
                result = timeSpan;
                return ConversionResult.LossOfIdentity;
            }
            try
            {
                result = PrecisionTimeSpan.FromSeconds(value);
                // The result is Lossless only when the span reads back as exactly the same double.
                return (result.TotalSeconds.Equals(value)) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
            }
            catch (OverflowException)
            {
                // Zero cannot overflow, so the sign test alone picks the bound.
                result = (value > 0) ? PrecisionTimeSpan.MaxValue : PrecisionTimeSpan.MinValue;
                return ConversionResult.LossOfRange;
            }
        }

        #endregion

        #region IOpLosslessConversion<DateTime, PrecisionDateTime> Members

        public ConversionResult TryConvert(DateTime value, out PrecisionDateTime result)
        {
            result = new PrecisionDateTime(value);
            // A DateTime that does not read back unchanged from the new value is reported as
            // LossOfIdentity.
            return (value == result.ToDateTime()) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        #region IOpLosslessConversion<PrecisionDateTime, DateTime> Members

        public ConversionResult TryConvert(PrecisionDateTime value, out DateTime result)
        {
            result = value.ToDateTime();
            // DateTime counts 100 ns ticks, so a fraction finer than that, such as a single 2^-64
            // s tick, does not survive the round trip and is reported as LossOfIdentity.
            return (value == new PrecisionDateTime(result)) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        #region IOpLosslessConversion<TimeSpan, PrecisionTimeSpan> Members

        public ConversionResult TryConvert(TimeSpan value, out PrecisionTimeSpan result)
        {
            result = new PrecisionTimeSpan(value);
            return (value == result.ToTimeSpan()) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        #region IOpLosslessConversion<PrecisionTimeSpan, TimeSpan> Members

        public ConversionResult TryConvert(PrecisionTimeSpan value, out TimeSpan result)
        {
            result = value.ToTimeSpan();
            // TimeSpan also counts 100 ns ticks, so sub-tick fractions make this LossOfIdentity.
            return (value == new PrecisionTimeSpan(result)) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion

        // One second is used by One and NegativeOne. It is built once because FromSeconds is not a
        // compile-time constant.
        private static readonly PrecisionTimeSpan _second = PrecisionTimeSpan.FromSeconds(1);

    }

    /// <summary>
    /// Supports reversing the to and from of IUnitConverters
    /// </summary>
    [Serializable]
    public sealed class ReversedUnitConverter<TData> : IUnitConverter<TData>
    {
        /// <summary>
        /// Construct a reversed unit converter based on the specified unit converter.
        /// </summary>
        /// <param name="converter">The origional unit converter to reverse.</param>
        public ReversedUnitConverter(IUnitConverter<TData> converter)
        {
            // The converter is checked for null before it is stored.
            Validation.NotNull(Validation.GuardParam(converter, "converter"));
            _converter = converter;
        }

        private readonly IUnitConverter<TData> _converter;

        /// <summary>
        /// The source converter.
        /// </summary>
        public IUnitConverter<TData> Converter { get { return _converter; } }

        /// <summary>
        /// The from unit.
        /// </summary>
        public Unit From { get { return Converter.To; } }

        /// <summary>
        /// The to unit.
        /// </summary>
        public Unit To { get { return Converter.From; } }

        /// <summary>
        /// Whether a conversion between the two units is available.
        /// </summary>
        public Boolean CanConvert { get { return Converter.CanConvertBack; } }

        /// <summary>
        /// Whether a conversion between the two units is available.
        /// </summary>
        public Boolean CanConvertBack { get { return Converter.CanConvert; } }

        /// <summary>
        /// Converts the value by applying the inverse of the source converter.
        /// </summary>
        /// <param name="value">variable to have the original value stored in.</param>
        /// <param name="result">variable to have the transformed value stored in.</param>
        /// <returns>Returns true if the conversion between the two units was achieved.</returns>
        public Boolean TryConvert(TData value, out TData result)
        {
            // The directions are swapped, so a forward conversion runs the wrapped converter's
            // back conversion. CanConvert and CanConvertBack are swapped the same way.
            return Converter.TryConvertBack(value, out result);
        }

        /// <summary>
        /// Inverse of the TryConvert.
        /// </summary>
        public Boolean TryConvertBack(TData value, out TData result)
        {
            return Converter.TryConvert(value, out result);
        }

        /// <summary>
        /// ToString function for the class.
        /// </summary>
        /// <returns>Returns a string representing the unit conversion.</returns>
        public override string ToString()
        {
            // The text is built from the wrapped converter's own ToString.
            return "Reversed " + Converter;
        }
    }
}
