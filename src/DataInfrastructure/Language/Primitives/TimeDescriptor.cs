/*
 * Provides ordering, text, numeric and conversion operations for DateTime and TimeSpan by treating
 * both as a count of seconds, with a DateTime counted from tick zero. Rounding, multiplication and
 * division turn values into double seconds, compute in double, and return through the
 * double-to-DateTime or double-to-TimeSpan TryConvert. Those two conversions therefore decide how
 * out-of-range and non-finite results are clamped. Addition and subtraction work on raw
 * 100-nanosecond ticks instead, and DateTime results are wrapped into the valid tick range.
 * Conversions return a ConversionResult that tells whether identity, range or precision was lost,
 * and the static constructor sets up the tick bound and one-second unit that many members share.
 */
using System;
using System.Globalization;

using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Describes the comparison, formatting, arithmetic and conversion operations on
    /// <see cref="DateTime"/> and <see cref="TimeSpan"/> values, whose numeric unit is one second.
    /// </summary>
    public struct TimeDescriptor :
        IOpComparison<DateTime>,
        IOpComparison<TimeSpan>,
        IOpFormat<DateTime>,
        IOpFormat<TimeSpan>,
        IOpNumeric<DateTime>,
        IOpNumeric<TimeSpan>,
        IOpBounded<DateTime>,
        IOpBounded<TimeSpan>,
        IOpDigitPosition<DateTime>,
        IOpDigitPosition<TimeSpan>,
        IOpSigned<TimeSpan>,
        IOpContinuous<DateTime>,
        IOpContinuous<TimeSpan>,
        IOpAddition<DateTime, TimeSpan>,
        IOpAddition<TimeSpan, TimeSpan>,
        IOpSubtraction<DateTime, TimeSpan>,
        IOpSubtraction<TimeSpan, TimeSpan>,
        IOpDivision<DateTime, TimeSpan>,
        IOpDivision<TimeSpan, TimeSpan>,
        IOpRatio<TimeSpan>,
        IOpMultiplication<DateTime, TimeSpan>,
        IOpMultiplication<TimeSpan, TimeSpan>,
        IOpScalarMultiplication<TimeSpan>,
        IOpScalarMultiplication<DateTime>,
        IOpLosslessConversion<DateTime, DateTime>,
        IOpLosslessConversion<TimeSpan, TimeSpan>,
        IOpConversion<DateTime, string>,
        IOpConversion<TimeSpan, string>,
        IOpConversion<DateTime, TimeSpan>,
        IOpConversion<TimeSpan, DateTime>,
        IOpConversion<DateTime, double>,
        IOpConversion<double, DateTime>,
        IOpConversion<TimeSpan, double>,
        IOpConversion<double, TimeSpan>
    {
        /// <summary>
        /// Ten million ticks of 100 nanoseconds make one second, so dividing Ticks by this gives
        /// seconds; for example, 25,000,000 ticks become 2.5.
        /// </summary>
        private const double TicksPerSecond = 1e7;

        /// <summary>
        /// Largest tick count a DateTime can hold. WrapTicks and the TimeSpan-to-DateTime and
        /// long-to-DateTime conversions use it as the upper bound, with zero as the lower bound.
        /// </summary>
        private static readonly long _maxTicks;
        /// <summary>
        /// The numeric unit of 10,000,000 ticks, which backs TimeSpan One, NegativeOne and DateTime
        /// One.
        /// </summary>
        private static readonly TimeSpan _oneSecond;

        static TimeDescriptor()
        {
            _maxTicks = DateTime.MaxValue.Ticks;
            // SecondsToTimeSpan turns 1.0 into 1 × 1e7 = 10,000,000 ticks. It does not read
            // _maxTicks, so the order of these two assignments does not affect the result.
            _oneSecond = SecondsToTimeSpan(1d);
        }

        /// <summary>
        /// Returns the name of the descriptor.
        /// </summary>
        public override string ToString()
        {
            return "TimeDescriptor";
        }

        #region Comparison

        /// <summary>
        /// Delegates to DateTime.CompareTo, which compares ticks only, so values with equal ticks
        /// but different Kind compare as equal.
        /// </summary>
        public int Compare(DateTime left, DateTime right)
        {
            return left.CompareTo(right);
        }

        /// <summary>
        /// DateTime has no NaN or undefined state, so every value is defined, and IsInfinite below
        /// is false for every value.
        /// </summary>
        public bool IsDefined(DateTime value)
        {
            return true;
        }

        public bool IsInfinite(DateTime value)
        {
            return false;
        }

        public int Compare(TimeSpan left, TimeSpan right)
        {
            return left.CompareTo(right);
        }

        /// <summary>
        /// A TimeSpan is a plain tick count with no NaN or infinity, so these answers match the
        /// DateTime ones.
        /// </summary>
        public bool IsDefined(TimeSpan value)
        {
            return true;
        }

        public bool IsInfinite(TimeSpan value)
        {
            return false;
        }

        #endregion

        #region Format

        string IOpFormat<DateTime>.RoundTripFormat
        {
            // The standard "o" round-trip format writes all seven fractional digits of the ticks,
            // so parsing it back with the same format keeps full tick resolution.
            get { return "o"; }
        }

        public string ToString(DateTime value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// A null format parses freely using the provider's conventions; otherwise the input must
        /// match the format exactly. Failures throw rather than return a flag, which TryParse below
        /// avoids.
        /// </summary>
        DateTime IOpFormat<DateTime>.Parse(string input, string format, IFormatProvider formatProvider)
        {
            if (format != null)
            {
                return DateTime.ParseExact(input, format, formatProvider);
            }
            return DateTime.Parse(input, formatProvider);
        }

        /// <summary>
        /// Uses the same split between exact and free parsing as Parse, with default styles. On
        /// failure it returns false and result is default(DateTime).
        /// </summary>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out DateTime result)
        {
            if (format != null)
            {
                return DateTime.TryParseExact(input, format, formatProvider, DateTimeStyles.None, out result);
            }
            return DateTime.TryParse(input, formatProvider, DateTimeStyles.None, out result);
        }

        string IOpFormat<TimeSpan>.RoundTripFormat
        {
            // "g" is the general short TimeSpan format, which leaves out zero days and trailing
            // fractional zeros.
            get { return "g"; }
        }

        public string ToString(TimeSpan value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Mirrors the DateTime parse: a non-null format requires an exact match, while null
        /// accepts any form TimeSpan.Parse understands for the provider. Failure throws.
        /// </summary>
        TimeSpan IOpFormat<TimeSpan>.Parse(string input, string format, IFormatProvider formatProvider)
        {
            if (format != null)
            {
                return TimeSpan.ParseExact(input, format, formatProvider);
            }
            return TimeSpan.Parse(input, formatProvider);
        }

        /// <summary>
        /// Non-throwing form of the parse above; when it returns false, result is
        /// default(TimeSpan).
        /// </summary>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out TimeSpan result)
        {
            if (format != null)
            {
                return TimeSpan.TryParseExact(input, format, formatProvider, out result);
            }
            return TimeSpan.TryParse(input, formatProvider, out result);
        }

        #endregion

        #region Numeric

        /// <summary>
        /// Gives the seconds elapsed since tick zero, which is DateTime.MinValue, and the
        /// subtraction ignores Kind. For example, 15,000,000 ticks give 1.5. Very large tick counts
        /// cannot be held exactly in a double, which is why the conversions back compare a round
        /// trip.
        /// </summary>
        private static double ToSeconds(DateTime value)
        {
            return (value - default(DateTime)).TotalSeconds;
        }

        /// <summary>
        /// The DateTime zero is tick zero, so numeric operations treat a date as its offset in
        /// seconds from that instant.
        /// </summary>
        DateTime IOpNumeric<DateTime>.Zero
        {
            get { return default(DateTime); }
        }

        DateTime IOpNumeric<DateTime>.One
        {
            get { return default(DateTime).Add(_oneSecond); }
        }

        DateTime IOpNumeric<DateTime>.SmallestPositiveValue
        {
            // One tick is the finest step a DateTime can take.
            get { return new DateTime(1L, DateTimeKind.Unspecified); }
        }

        TimeSpan IOpNumeric<TimeSpan>.Zero
        {
            get { return default(TimeSpan); }
        }

        TimeSpan IOpNumeric<TimeSpan>.One
        {
            get { return _oneSecond; }
        }

        TimeSpan IOpNumeric<TimeSpan>.SmallestPositiveValue
        {
            // One tick, or 100 nanoseconds, is the smallest positive TimeSpan.
            get { return new TimeSpan(1L); }
        }

        #endregion

        #region Bounded

        DateTime IOpBounded<DateTime>.MaxValue
        {
            get { return DateTime.MaxValue; }
        }

        DateTime IOpBounded<DateTime>.MinValue
        {
            get { return DateTime.MinValue; }
        }

        TimeSpan IOpBounded<TimeSpan>.MaxValue
        {
            get { return TimeSpan.MaxValue; }
        }

        TimeSpan IOpBounded<TimeSpan>.MinValue
        {
            get { return TimeSpan.MinValue; }
        }

        #endregion

        #region Digit position

        /// <summary>
        /// Uses Ticks / 1e7, the same seconds measure ToSeconds gives, so digit positions refer to
        /// seconds since tick zero; for example, 25,000,000 ticks pass 2.5.
        /// </summary>
        public int GetLargestIntegralDigitPosition(DateTime value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value.Ticks / TicksPerSecond);
        }

        public int GetLargestFractionalDigitPosition(DateTime value)
        {
            return CommonDescriptorOperations.GetLargestFractionalDigitPosition(value.Ticks / TicksPerSecond);
        }

        /// <summary>
        /// TotalSeconds supplies the same seconds measure for a span, so a 90-second span is
        /// examined as 90.
        /// </summary>
        public int GetLargestIntegralDigitPosition(TimeSpan value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value.TotalSeconds);
        }

        public int GetLargestFractionalDigitPosition(TimeSpan value)
        {
            return CommonDescriptorOperations.GetLargestFractionalDigitPosition(value.TotalSeconds);
        }

        #endregion

        #region Signed

        public TimeSpan NegativeOne
        {
            // Minus one second, which is -10,000,000 ticks.
            get { return _oneSecond.Negate(); }
        }

        /// <summary>
        /// A zero or positive span is returned unchanged, and only a negative one is negated; for
        /// example, -3 s gives 3 s.
        /// </summary>
        public TimeSpan AbsoluteValue(TimeSpan value)
        {
            if (Sign(value) >= 0)
            {
                return value;
            }
            return value.Negate();
        }

        public TimeSpan Negate(TimeSpan value)
        {
            return value.Negate();
        }

        /// <summary>
        /// Comparing against zero ticks gives a negative, zero or positive result that follows the
        /// span's sign.
        /// </summary>
        public int Sign(TimeSpan value)
        {
            return value.CompareTo(default(TimeSpan));
        }

        #endregion

        #region Continuous

        /// <summary>
        /// Math.Round(double, int) accepts only 0 to 15 digits and throws
        /// ArgumentOutOfRangeException outside that range, so 15 is the largest digits value the
        /// Round overloads below can pass.
        /// </summary>
        public int MaximumRoundDigits
        {
            get { return 15; }
        }

        /// <summary>
        /// Rounds up to a whole second since tick zero; for example, 12.3 s becomes 13 s, or
        /// 130,000,000 ticks. The conversion back builds an Unspecified value and its status is
        /// dropped, so SpecifyKind restores the input's Kind, and a result that cannot fit comes
        /// back as whatever clamped value the conversion writes.
        /// </summary>
        public DateTime Ceiling(DateTime value)
        {
            double seconds = ToSeconds(value);
            double rounded = Math.Ceiling(seconds);
            DateTime result;
            this.TryConvert(rounded, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// Follows the same path as Ceiling but uses Math.Floor, so 12.7 s becomes 12 s.
        /// </summary>
        public DateTime Floor(DateTime value)
        {
            double seconds = ToSeconds(value);
            double rounded = Math.Floor(seconds);
            DateTime result;
            this.TryConvert(rounded, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// Math.Round defaults to rounding half to even, so 2.5 s becomes 2 s and 3.5 s becomes 4
        /// s.
        /// </summary>
        public DateTime Round(DateTime value)
        {
            double seconds = ToSeconds(value);
            double rounded = Math.Round(seconds);
            DateTime result;
            this.TryConvert(rounded, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// Rounds the seconds to the given number of decimal places; for example, 1.23456 s with
        /// digits 2 gives 1.23 s, or 12,300,000 ticks. Digits must lie within 0 to
        /// MaximumRoundDigits.
        /// </summary>
        public DateTime Round(DateTime value, int digits)
        {
            double seconds = ToSeconds(value);
            double rounded = Math.Round(seconds, digits);
            DateTime result;
            this.TryConvert(rounded, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// CommonDescriptorOperations.Truncate works on the seconds, and the result is rebuilt with
        /// its Kind restored as in Ceiling.
        /// </summary>
        public DateTime Truncate(DateTime value)
        {
            double seconds = ToSeconds(value);
            double rounded = CommonDescriptorOperations.Truncate(seconds);
            DateTime result;
            this.TryConvert(rounded, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// Works on TotalSeconds directly, so -1.5 s becomes -1 s. A TimeSpan has no Kind to
        /// restore, and the conversion status is dropped.
        /// </summary>
        public TimeSpan Ceiling(TimeSpan value)
        {
            double seconds = value.TotalSeconds;
            double rounded = Math.Ceiling(seconds);
            TimeSpan result;
            this.TryConvert(rounded, out result);
            return result;
        }

        public TimeSpan Floor(TimeSpan value)
        {
            double seconds = value.TotalSeconds;
            double rounded = Math.Floor(seconds);
            TimeSpan result;
            this.TryConvert(rounded, out result);
            return result;
        }

        /// <summary>
        /// Rounds half to even here too, so 0.5 s rounds to 0 and 1.5 s rounds to 2 s.
        /// </summary>
        public TimeSpan Round(TimeSpan value)
        {
            double seconds = value.TotalSeconds;
            double rounded = Math.Round(seconds);
            TimeSpan result;
            this.TryConvert(rounded, out result);
            return result;
        }

        public TimeSpan Round(TimeSpan value, int digits)
        {
            double seconds = value.TotalSeconds;
            double rounded = Math.Round(seconds, digits);
            TimeSpan result;
            this.TryConvert(rounded, out result);
            return result;
        }

        public TimeSpan Truncate(TimeSpan value)
        {
            double seconds = value.TotalSeconds;
            double rounded = CommonDescriptorOperations.Truncate(seconds);
            TimeSpan result;
            this.TryConvert(rounded, out result);
            return result;
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// Folds a tick count into the range 0 to _maxTicks. A negative count uses C#'s
        /// sign-keeping remainder, which lies in (-_maxTicks, 0], so -10 gives _maxTicks - 10 and
        /// -_maxTicks gives _maxTicks itself. A count above the bound keeps only the excess modulo
        /// the bound, so _maxTicks + 5 gives 5. Counts already in range pass through unchanged.
        /// </summary>
        private static long WrapTicks(long ticks)
        {
            if (ticks < 0L)
            {
                return _maxTicks + ticks % _maxTicks;
            }
            else if (ticks > _maxTicks)
            {
                long excess = ticks - _maxTicks;
                return excess % _maxTicks;
            }
            else
            {
                return ticks;
            }
        }

        /// <summary>
        /// A plain tick sum with no folding, since a TimeSpan may be negative.
        /// </summary>
        public TimeSpan Add(TimeSpan value, TimeSpan offset)
        {
            return new TimeSpan(value.Ticks + offset.Ticks);
        }

        /// <summary>
        /// The tick sum is wrapped rather than clamped, so stepping past either end of the DateTime
        /// range re-enters from the other end. Kind is carried over.
        /// </summary>
        public DateTime Add(DateTime value, TimeSpan offset)
        {
            long ticks = WrapTicks(value.Ticks + offset.Ticks);
            return new DateTime(ticks, value.Kind);
        }

        /// <summary>
        /// DateTime.Subtract ignores Kind, so the span is the raw tick difference.
        /// </summary>
        public TimeSpan Difference(DateTime left, DateTime right)
        {
            return left.Subtract(right);
        }

        /// <summary>
        /// Applies the same wrapping as Add to the tick difference; for example, subtracting 10
        /// ticks from tick zero gives _maxTicks - 10.
        /// </summary>
        public DateTime Subtract(DateTime value, TimeSpan offset)
        {
            long ticks = WrapTicks(value.Ticks - offset.Ticks);
            return new DateTime(ticks, value.Kind);
        }

        public TimeSpan Difference(TimeSpan left, TimeSpan right)
        {
            return new TimeSpan(left.Ticks - right.Ticks);
        }

        public TimeSpan Subtract(TimeSpan value, TimeSpan offset)
        {
            return new TimeSpan(value.Ticks - offset.Ticks);
        }

        /// <summary>
        /// The conversion status is dropped, so a caller that needs to detect loss should use
        /// TryMultiply.
        /// </summary>
        public TimeSpan Multiply(TimeSpan value, double factor)
        {
            TimeSpan product;
            TryMultiply(value, factor, out product);
            return product;
        }

        /// <summary>
        /// Chooses a path by how the factor converts to long. If that conversion reports
        /// LossOfIdentity, the product is zero and that status is returned. If it reports Lossless,
        /// the ticks are multiplied as integers. Otherwise the product is computed in double
        /// seconds and converted back, and that conversion's status is returned; for example, 2 s
        /// and 1.5 give 20,000,000 × 1.5 / 1e7 = 3 s.
        /// </summary>
        public ConversionResult TryMultiply(TimeSpan value, double factor, out TimeSpan product)
        {
            long integralFactor;
            ConversionResult result = new Int64Descriptor().TryConvert(factor, out integralFactor);
            if (result == ConversionResult.LossOfIdentity)
            {
                product = default(TimeSpan);
            }
            else if (result == ConversionResult.Lossless)
            {
                long ticks = integralFactor * value.Ticks;
                product = new TimeSpan(ticks);
            }
            else
            {
                double seconds = factor * value.Ticks / TicksPerSecond;
                result = this.TryConvert(seconds, out product);
            }
            return result;
        }

        public DateTime Multiply(DateTime value, double factor)
        {
            DateTime product;
            TryMultiply(value, factor, out product);
            return product;
        }

        /// <summary>
        /// Makes the same three-way choice as the TimeSpan overload, but the integer path goes
        /// through the static long-to-DateTime conversion. That conversion clamps products outside
        /// 0 to _maxTicks and reports LossOfRange. Every path yields an Unspecified Kind.
        /// </summary>
        public ConversionResult TryMultiply(DateTime value, double factor, out DateTime product)
        {
            long integralFactor;
            ConversionResult result = new Int64Descriptor().TryConvert(factor, out integralFactor);
            if (result == ConversionResult.LossOfIdentity)
            {
                product = default(DateTime);
                return result;
            }
            else if (result == ConversionResult.Lossless)
            {
                long ticks = integralFactor * value.Ticks;
                return TryConvert(ticks, out product);
            }
            else
            {
                double seconds = factor * value.Ticks / TicksPerSecond;
                return this.TryConvert(seconds, out product);
            }
        }

        /// <summary>
        /// Both operands become seconds, with the date counted from tick zero, and their product in
        /// seconds becomes a date; for example, 3 s and 2 s give 6 s past tick zero. The input's
        /// Kind is restored.
        /// </summary>
        public DateTime Multiply(DateTime value, TimeSpan factor)
        {
            double valueSeconds;
            this.TryConvert(value, out valueSeconds);
            double factorSeconds;
            this.TryConvert(factor, out factorSeconds);
            DateTime result;
            this.TryConvert(valueSeconds * factorSeconds, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        public TimeSpan Multiply(TimeSpan value, TimeSpan factor)
        {
            double valueSeconds;
            this.TryConvert(value, out valueSeconds);
            double factorSeconds;
            this.TryConvert(factor, out factorSeconds);
            TimeSpan result;
            this.TryConvert(valueSeconds * factorSeconds, out result);
            return result;
        }

        /// <summary>
        /// Divides the two seconds values, and the input's Kind is restored. A zero factor makes
        /// the double division give an infinity or NaN, which then reaches the conversion's
        /// special-value handling.
        /// </summary>
        public DateTime Divide(DateTime value, TimeSpan factor)
        {
            double valueSeconds;
            this.TryConvert(value, out valueSeconds);
            double factorSeconds;
            this.TryConvert(factor, out factorSeconds);
            DateTime result;
            this.TryConvert(valueSeconds / factorSeconds, out result);
            return DateTime.SpecifyKind(result, value.Kind);
        }

        /// <summary>
        /// Computes the same seconds-based quotient for spans; for example, 10 s over 4 s gives 2.5
        /// s.
        /// </summary>
        public TimeSpan Divide(TimeSpan value, TimeSpan factor)
        {
            double valueSeconds;
            this.TryConvert(value, out valueSeconds);
            double factorSeconds;
            this.TryConvert(factor, out factorSeconds);
            TimeSpan result;
            this.TryConvert(valueSeconds / factorSeconds, out result);
            return result;
        }

        /// <summary>
        /// Takes the remainder of the date's ticks since tick zero, keeping the dividend's sign;
        /// for example, 25 s past tick zero with a 10 s factor gives 5 s. A zero-tick factor throws
        /// DivideByZeroException from the long remainder.
        /// </summary>
        public TimeSpan Remainder(DateTime value, TimeSpan factor)
        {
            return new TimeSpan(value.Ticks % factor.Ticks);
        }

        /// <summary>
        /// Takes the tick remainder for spans, where a negative value gives a negative remainder;
        /// for example, -25 s with 10 s gives -5 s.
        /// </summary>
        public TimeSpan Remainder(TimeSpan value, TimeSpan factor)
        {
            return new TimeSpan(value.Ticks % factor.Ticks);
        }

        public double Ratio(TimeSpan left, TimeSpan right)
        {
            // Both spans enter CommonDescriptorOperations.Ratio as seconds.
            return CommonDescriptorOperations.Ratio(left.TotalSeconds, right.TotalSeconds);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Scales seconds to ticks and rounds to the nearest whole tick, half to even, before the
        /// long conversion, so 1e-8 s (0.1 tick) becomes zero ticks.
        /// </summary>
        private static TimeSpan SecondsToTimeSpan(double seconds)
        {
            double roundedTicks = Math.Round(seconds * TicksPerSecond);
            long ticks;
            new Int64Descriptor().TryConvert(roundedTicks, out ticks);
            return new TimeSpan(ticks);
        }

        /// <summary>
        /// Offsets from tick zero. DateTime addition throws ArgumentOutOfRangeException when the
        /// result leaves the DateTime range, which includes any negative offset, and the callers
        /// catch this.
        /// </summary>
        private static DateTime SecondsToDateTime(double seconds)
        {
            TimeSpan offset = SecondsToTimeSpan(seconds);
            return default(DateTime) + offset;
        }

        /// <summary>
        /// These identity conversions always report Lossless.
        /// </summary>
        public DateTime Convert(DateTime value)
        {
            return value;
        }

        public ConversionResult TryConvert(DateTime value, out DateTime result)
        {
            result = Convert(value);
            return ConversionResult.Lossless;
        }

        public TimeSpan Convert(TimeSpan value)
        {
            return value;
        }

        public ConversionResult TryConvert(TimeSpan value, out TimeSpan result)
        {
            result = Convert(value);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Uses the "o" round-trip format with the invariant culture, so the text does not depend
        /// on the current culture.
        /// </summary>
        public ConversionResult TryConvert(DateTime value, out string result)
        {
            result = ToString(value, "o", CultureInfo.InvariantCulture);
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(TimeSpan value, out string result)
        {
            // A null format gives TimeSpan's constant "c" form, which does not vary by culture.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Parses with the current culture and default styles. On failure, result is
        /// default(DateTime) and the status is LossOfIdentity.
        /// </summary>
        public ConversionResult TryConvert(string value, out DateTime result)
        {
            if (!DateTime.TryParse(value, out result))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(string value, out TimeSpan result)
        {
            if (!TimeSpan.TryParse(value, out result))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// The date becomes its tick count since tick zero, and the Kind is dropped.
        /// </summary>
        public ConversionResult TryConvert(DateTime value, out TimeSpan result)
        {
            result = new TimeSpan(value.Ticks);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Inverse of the conversion above: negative spans clamp to MinValue and spans beyond
        /// _maxTicks clamp to MaxValue, both reported as LossOfRange. Other spans become
        /// Unspecified dates with the same ticks.
        /// </summary>
        public ConversionResult TryConvert(TimeSpan value, out DateTime result)
        {
            if (value.Ticks < 0L)
            {
                result = DateTime.MinValue;
                return ConversionResult.LossOfRange;
            }
            else if (value.Ticks > _maxTicks)
            {
                result = DateTime.MaxValue;
                return ConversionResult.LossOfRange;
            }
            else
            {
                result = new DateTime(value.Ticks, DateTimeKind.Unspecified);
                return ConversionResult.Lossless;
            }
        }

        /// <summary>
        /// Treats value as seconds since tick zero. Infinities clamp to MaxValue or MinValue and
        /// other special values give tick zero, all reported as LossOfIdentity. A range failure
        /// clamps by sign and reports LossOfRange. A final round trip reports Lossless when the
        /// result maps back exactly: 1.5 gives 15,000,000 ticks and back to 1.5, so Lossless. -5
        /// throws and clamps to MinValue (0 s), so LossOfRange. 1e-8 rounds to zero ticks, so
        /// LossOfPrecision.
        /// </summary>
        public ConversionResult TryConvert(double value, out DateTime result)
        {
            if (value.IsSpecialValue())
            {
                if (double.IsPositiveInfinity(value))
                {
                    result = DateTime.MaxValue;
                }
                else if (double.IsNegativeInfinity(value))
                {
                    result = DateTime.MinValue;
                }
                else
                {
                    result = default(DateTime);
                }
                return ConversionResult.LossOfIdentity;
            }

            ConversionResult lossResult;
            try
            {
                result = SecondsToDateTime(value);
                lossResult = ConversionResult.LossOfPrecision;
            }
            catch (ArgumentOutOfRangeException)
            {
                result = value > 0d ? DateTime.MaxValue : DateTime.MinValue;
                lossResult = ConversionResult.LossOfRange;
            }
            return ToSeconds(result).Equals(value) ? ConversionResult.Lossless : lossResult;
        }

        /// <summary>
        /// Converts to seconds and back, and DateTime equality compares ticks only. A date whose
        /// seconds value cannot hold every tick fails the comparison, and the status is
        /// LossOfPrecision. A throw on the way back also reports LossOfPrecision.
        /// </summary>
        public ConversionResult TryConvert(DateTime value, out double result)
        {
            result = ToSeconds(value);
            try
            {
                DateTime roundTrip = SecondsToDateTime(result);
                return value == roundTrip ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
            }
            catch (ArgumentOutOfRangeException)
            {
                return ConversionResult.LossOfPrecision;
            }
        }

        /// <summary>
        /// Follows the same scheme as the DateTime overload, with TimeSpan bounds and an
        /// OverflowException catch. The final check compares TotalSeconds with value, so 0.25 gives
        /// 2,500,000 ticks and Lossless.
        /// </summary>
        public ConversionResult TryConvert(double value, out TimeSpan result)
        {
            if (value.IsSpecialValue())
            {
                if (double.IsPositiveInfinity(value))
                {
                    result = TimeSpan.MaxValue;
                }
                else if (double.IsNegativeInfinity(value))
                {
                    result = TimeSpan.MinValue;
                }
                else
                {
                    result = default(TimeSpan);
                }
                return ConversionResult.LossOfIdentity;
            }

            ConversionResult lossResult;
            try
            {
                result = SecondsToTimeSpan(value);
                lossResult = ConversionResult.LossOfPrecision;
            }
            catch (OverflowException)
            {
                result = value > 0d ? TimeSpan.MaxValue : TimeSpan.MinValue;
                lossResult = ConversionResult.LossOfRange;
            }
            return result.TotalSeconds.Equals(value) ? ConversionResult.Lossless : lossResult;
        }

        /// <summary>
        /// Reports Lossless when rounding the seconds back to ticks recovers the same span,
        /// LossOfPrecision when it does not, and LossOfRange if the reverse conversion overflows.
        /// </summary>
        public ConversionResult TryConvert(TimeSpan value, out double result)
        {
            result = value.TotalSeconds;
            try
            {
                TimeSpan roundTrip = SecondsToTimeSpan(result);
                return roundTrip == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
            }
            catch (OverflowException)
            {
                return ConversionResult.LossOfRange;
            }
        }

        /// <summary>
        /// Treats the long as raw ticks. Values outside 0 to _maxTicks clamp to MinValue or
        /// MaxValue with LossOfRange, and the integer path of TryMultiply for dates relies on this
        /// clamping.
        /// </summary>
        public static ConversionResult TryConvert(long value, out DateTime result)
        {
            if (value < 0L)
            {
                result = DateTime.MinValue;
                return ConversionResult.LossOfRange;
            }
            else if (value > _maxTicks)
            {
                result = DateTime.MaxValue;
                return ConversionResult.LossOfRange;
            }
            else
            {
                result = new DateTime(value, DateTimeKind.Unspecified);
                return ConversionResult.Lossless;
            }
        }

        /// <summary>
        /// Every DateTime tick count fits in a long, so this always reports Lossless, though the
        /// Kind is dropped.
        /// </summary>
        public static ConversionResult TryConvert(DateTime value, out long result)
        {
            result = value.Ticks;
            return ConversionResult.Lossless;
        }

        #endregion
    }
}
