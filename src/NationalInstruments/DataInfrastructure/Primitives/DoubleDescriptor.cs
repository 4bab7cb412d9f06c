/*
 * Exposes the descriptor operations for double, each delegating to double's own operators,
 * double's static members or System.Math, with no instance state, so a default instance is enough.
 * Text goes out through ToString, which lets TryFormatNegativeZero handle the value first and
 * falls back to double.ToString when that returns null. Text comes in through
 * ComplexParser.TryParseDouble or double.Parse, both using the NumberStyles constant below. The
 * string and double conversions build on those two paths, and TryMultiply builds on the
 * double-to-double TryConvert.
 */
namespace NationalInstruments.DataInfrastructure.Primitives
{
    using System;
    using NationalInstruments.DataInfrastructure.Descriptors;
    using NationalInstruments.Restricted;

    /// <summary>
    /// Defines the types and operations associated with a double.
    /// </summary>
    public struct DoubleDescriptor :
        IOpComparison<double>,
        IOpFormat<double>,
        IOpNumeric<double>,
        IOpBounded<double>,
        IOpDigitPosition<double>,
        IOpSigned<double>,
        IOpInfinity<double>,
        IOpContinuous<double>,
        IOpAddition<double, double>,
        IOpSubtraction<double, double>,
        IOpMultiplication<double, double>,
        IOpScalarMultiplication<double>,
        IOpDivision<double, double>,
        IOpRatio<double>,
        IOpPower<double, double>,
        IOpConversion<double, string>,
        IOpLosslessConversion<double, double>
    {
        /// <summary>
        /// NumberStyles.Any lets parsing accept whitespace, a sign, thousands separators, a decimal
        /// point, an exponent, a currency symbol and parentheses. TryParse and Parse share this one
        /// constant, so they accept the same input shapes.
        /// </summary>
        const System.Globalization.NumberStyles NumberStyles = System.Globalization.NumberStyles.Any;

        /// <returns>String representation of this instance, as well as some diagnostic information if operating in debug mode.</returns>
        public override string ToString() => nameof(DoubleDescriptor);

        #region IOpDiscriminatory Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDiscriminatory`1.Compare(`0,`0)" />
        public int Compare(double left, double right) => left.CompareTo(right);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDiscriminatory`1.IsDefined(`0)" />
        public bool IsDefined(double value) => !double.IsNaN(value);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDiscriminatory`1.IsInfinite(`0)" />
        public bool IsInfinite(double value) => double.IsInfinity(value);

        #endregion IOpDiscriminatory Members

        #region IOpFormat<double> Members

        /// <inheritdoc cref="IOpFormat{T}.RoundTripFormat" />
        public string RoundTripFormat => "r";

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpFormat`1.ToString(`0,System.String,System.IFormatProvider)" />
        public string ToString(double value, string format, IFormatProvider formatProvider) => value.TryFormatNegativeZero(format, formatProvider) ?? value.ToString(format, formatProvider);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpFormat`1.TryParse(System.String,System.String,System.IFormatProvider,`0@)" />
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out double result)
        {
            // The format argument is not passed on; only NumberStyles and formatProvider shape
            // parsing, so any format string gives the same result.
            return ComplexParser.TryParseDouble(input, NumberStyles, formatProvider, out result);
        }

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpFormat`1.Parse(System.String,System.String,System.IFormatProvider)" />
        public double Parse(string input, string format, IFormatProvider formatProvider)
        {
            // Unlike TryParse, this throws on input that double.Parse rejects, such as a null or
            // non-numeric string, instead of returning false. The format argument is ignored here
            // too.
            var result = double.Parse(input, NumberStyles, formatProvider);

            // returned result is not always guaranteed to round-trip back to the input.
            // Some of these cases can be handled by calling TryParse explicitly.
            if (result.Equals(0d))
            {
                // Only a result that equals zero is parsed again, because double.Equals treats
                // -0.0 and 0.0 as equal. For example, both "0" and "-0" take this path. The
                // boolean from TryParseDouble is ignored, so result becomes whatever that call
                // writes to its out argument.
                ComplexParser.TryParseDouble(input, NumberStyles, formatProvider, out result);
            }

            // A non-zero result is returned just as double.Parse produced it; a zero result is
            // whatever the second parse wrote.
            return result;
        }

        #endregion IOpFormat<double> Members

        #region IOpNumeric<double> Members

        /// <inheritdoc cref="IOpNumeric{T}.Zero" />
        public double Zero => 0;

        /// <inheritdoc cref="IOpNumeric{T}.One" />
        public double One => 1;

        /// <inheritdoc cref="IOpNumeric{T}.SmallestPositiveValue" />
        public double SmallestPositiveValue => double.Epsilon;

        #endregion IOpNumeric<double> Members

        #region IOpBounded<double> Members

        /// <inheritdoc cref="IOpBounded{T}.MaxValue" />
        public double MaxValue => double.MaxValue;

        /// <inheritdoc cref="IOpBounded{T}.MinValue" />
        public double MinValue => double.MinValue;

        #endregion IOpBounded<double> Members

        #region IOpDigitPosition<double> Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDigitPosition`1.GetLargestIntegralDigitPosition(`0)" />
        public int GetLargestIntegralDigitPosition(double value)
            => value.GetLargestIntegralDigitPosition();

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDigitPosition`1.GetLargestFractionalDigitPosition(`0)" />
        public int GetLargestFractionalDigitPosition(double value)
            => value.GetLargestFractionalDigitPosition();

        #endregion IOpDigitPosition<double> Members

        #region IOpSigned<double> Members

        /// <inheritdoc cref="IOpSigned{T}.NegativeOne" />
        public double NegativeOne => -1;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpSigned`1.Negate(`0)" />
        public double Negate(double value) => -value;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpSigned`1.Sign(`0)" />
        public int Sign(double value) => Math.Sign(value);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpSigned`1.AbsoluteValue(`0)" />
        public double AbsoluteValue(double value) => Math.Abs(value);

        #endregion IOpSigned<double> Members

        #region IOpInfinity<double> Members

        /// <inheritdoc cref="IOpInfinity{T}.Infinity" />
        public double Infinity => double.PositiveInfinity;

        #endregion IOpInfinity<double> Members

        #region IOpContinuous<double> Members

        /// <inheritdoc cref="IOpContinuous{T}.MaximumRoundDigits" />
        public int MaximumRoundDigits => 15;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpContinuous`1.Ceiling(`0)" />
        public double Ceiling(double value) => Math.Ceiling(value);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpContinuous`1.Floor(`0)" />
        public double Floor(double value) => Math.Floor(value);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpContinuous`1.Round(`0)" />
        public double Round(double value) => Math.Round(value);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpContinuous`1.Round(`0,System.Int32)" />
        public double Round(double value, int digits) => Math.Round(value, digits);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpContinuous`1.Truncate(`0)" />
        public double Truncate(double value) => value.Truncate();

        #endregion IOpContinuous<double> Members

        #region IOpAddition<double, double> Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpAddition`2.Add(`0,`1)" />
        public double Add(double value, double offset) => value + offset;

        #endregion IOpAddition<double, double> Members

        #region IOpSubtraction<double, double> Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpSubtraction`2.Subtract(`0,`1)" />
        public double Subtract(double value, double offset) => value - offset;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpSubtraction`2.Difference(`1,`1)" />
        public double Difference(double left, double right) => left - right;

        #endregion IOpSubtraction<double, double> Members

        #region IOpMultiplication<double, double> Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpMultiplication`2.Multiply(`0,`1)" />
        public double Multiply(double value, double factor) => value * factor;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpMultiplication`2.TryMultiply(`0,`1,`0@)" />
        public ConversionResult TryMultiply(double value, double factor, out double product)
        {
            // Double multiplication never throws; an out-of-range product becomes an infinity and
            // invalid operands give NaN.
            var calculated = value * factor;
            // With a double argument and a double out argument, this call resolves to the
            // double-to-double TryConvert, which copies the value and reports Lossless. So
            // TryMultiply returns Lossless for every pair of inputs; for example, 1e308 * 10
            // yields PositiveInfinity and still reports Lossless.
            return TryConvert(calculated, out product);
        }

        #endregion IOpMultiplication<double, double> Members

        #region IOpDivision<double, double> Members

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDivision`2.Divide(`0,`1)" />
        public double Divide(double value, double factor) => value / factor;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDivision`2.Remainder(`0,`1)" />
        public double Remainder(double value, double factor) => value % factor;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpDivision`2.Ratio(`0,`0)" />
        public double Ratio(double left, double right) => left.Ratio(right);

        #endregion IOpDivision<double, double> Members

        #region IOpPower<double, double> Members

        /// <inheritdoc cref="IOpPower{T}.Base2" />
        public double Base2 => 2.0;

        /// <inheritdoc cref="IOpPower{T}.BaseE" />
        public double BaseE => Math.E;

        /// <inheritdoc cref="IOpPower{T}.Base10" />
        public double Base10 => 10.0;

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpPower`2.Logarithm(`0,`1)" />
        public double Logarithm(double logBase, double value) => Math.Log(value, logBase);

        /// <inheritdoc cref="M:NationalInstruments.DataInfrastructure.Descriptors.IOpPower`2.Power(`0,`0)" />
        public double Power(double logBase, double power) => Math.Pow(logBase, power);

        #endregion IOpPower<double, double> Members

        #region IOpConversion<double, string> Members

        /// <inheritdoc cref="IOpConversion{T,TInput}.TryConvert(T,out TInput)" />
        public ConversionResult TryConvert(double value, out string result)
        {
            // With a null format and a null provider, the text comes from TryFormatNegativeZero or
            // from double.ToString with its default format and the current culture. The result is
            // reported as Lossless whatever the value, NaN and infinities included.
            result = ToString(value, null, null); // always convert to ToString.
            return ConversionResult.Lossless;
        }

        /// <inheritdoc cref="IOpConversion{T,TInput}.TryConvert(TInput,out T)" />
        public ConversionResult TryConvert(string value, out double result)
        {
            // Success maps to Lossless and failure to LossOfIdentity. On failure, result holds
            // whatever TryParseDouble wrote, and callers should check the returned value before
            // using it.
            return TryParse(value, null, null, out result) ? ConversionResult.Lossless : ConversionResult.LossOfIdentity;
        }

        #endregion IOpConversion<double, string> Members

        #region IOpLosslessConversion<double, double> Members

        /// <inheritdoc cref="IOpLosslessConversion{T,TLosslessOutput}.Convert(T)" />
        double IOpLosslessConversion<double, double>.Convert(double value) => value;

        /// <inheritdoc cref="IOpConversion{T,TInput}.TryConvert(T,out TInput)" />
        public ConversionResult TryConvert(double value, out double result)
        {
            // The identity conversion: the value is copied unchanged and always reported as
            // Lossless, which is what makes TryMultiply's result Lossless.
            result = value;
            return ConversionResult.Lossless;
        }

        #endregion IOpLosslessConversion<double, double> Members
    }
}
