/*
 * Int16Descriptor gives generic numeric code one value (with no instance fields) that carries
 * every comparison, formatting, parsing, arithmetic, bitwise and conversion rule for Int16.
 * Arithmetic and bitwise members widen both operands to int, compute, and narrow the result back
 * with a cast. Conversions into Int16 from Double, Single, Int32 and Int64 clamp to MinValue or
 * MaxValue and report the outcome as a ConversionResult. The double-based members, Multiply(Int16,
 * Double) and Power, route through TryConvert(Double) and round to the nearest integer when that
 * conversion reports lost precision.
 */
using System;
using System.Globalization;

using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Describes the behavior of a built-in <see cref="Int16"/> value.
    /// </summary>
    public struct Int16Descriptor :
        IOpComparison<Int16>,
        IOpFormatInBase<Int16>,
        IOpNumeric<Int16>,
        IOpBounded<Int16>,
        IOpDigitPosition<Int16>,
        IOpSigned<Int16>,
        IOpBitwise<Int16>,
        IOpAddition<Int16, Int16>,
        IOpSubtraction<Int16, Int16>,
        IOpMultiplication<Int16, Int16>,
        IOpScalarMultiplication<Int16>,
        IOpDivision<Int16, Int16>,
        IOpRatio<Int16>,
        IOpPower<Int16, Double>,
        IOpConversion<Int16, String>,
        IOpLosslessConversion<Int16, Int16>,
        IOpLosslessConversion<Int16, Double>,
        IOpConversion<Double, Int16>,
        IOpLosslessConversion<Int16, Single>,
        IOpConversion<Single, Int16>,
        IOpLosslessConversion<Int16, Int32>,
        IOpConversion<Int32, Int16>,
        IOpLosslessConversion<Int16, Int64>,
        IOpConversion<Int64, Int16>
    {
        #region Utility

        /// <summary>
        /// Both culture-aware parse methods use these styles and ignore their format argument, so
        /// signs, surrounding whitespace, thousands separators, currency symbols and exponents are
        /// all accepted.
        /// </summary>
        private const NumberStyles StringNumberStyles = NumberStyles.Any;
        /// <summary>
        /// The width of Int16 in bits, reported through BitCount.
        /// </summary>
        private const int _bitCount = 16;
        /// <summary>
        /// In two's complement, -1 has all sixteen bits set; this is the value AllBits returns.
        /// </summary>
        private const Int16 _allBits = -1;

        /// <inheritdoc/>
        public override string ToString()
        {
            // Returns the descriptor's type name rather than any Int16 value.
            return GetType().Name;
        }
        #endregion

        #region IOpComparison Members  

        /// <summary>
        /// Determines the relative ordering of two values. 
        /// </summary> 
        /// <param name="left">The value on the left of the comparison.</param>
        /// <param name="right">The value on the right of the comparison.</param>
        /// <returns>Zero if both values are identical, a positive value if <paramref name="left"/> is greater than <paramref name="right"/>, otherwise a negative value.</returns>
        public int Compare(Int16 left, Int16 right)
        {
            // Only the sign of the result is part of the contract, not its size.
            return left.CompareTo(right);
        }

        /// <inheritdoc/>
        public Boolean IsDefined(Int16 value)
        {
            // Every Int16 bit pattern is an ordinary number, so no value is undefined.
            return true;
        }

        /// <inheritdoc/>
        public Boolean IsInfinite(Int16 value)
        {
            // Integers have no infinity, so this is false for every input.
            return false;
        }
        #endregion

        #region IOpFormatInBase<T> Members

        /// <inheritdoc/>
        public string RoundTripFormat
        {
            // The general format writes an Int16 in full, so parsing the text yields the same
            // value.
            get { return "g"; }
        }

        /// <inheritdoc/>
        public string ToString(Int16 value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <inheritdoc/>
        public Boolean TryParse(string input, string format, IFormatProvider formatProvider, out Int16 result)
        {
            // The format argument is not used; parsing always follows StringNumberStyles and the
            // given provider.
            return Int16.TryParse(input, StringNumberStyles, formatProvider, out result);
        }

        /// <inheritdoc/>
        public Int16 Parse(string input, string format, IFormatProvider formatProvider)
        {
            return Int16.Parse(input, StringNumberStyles, formatProvider);
        }

        /// <inheritdoc/>
        public string ToString(Int16 value, Int32 toBase, IFormatProvider formatProvider)
        {
            // Convert.ToString accepts only bases 2, 8, 10 and 16 and ignores formatProvider; in
            // the non-decimal bases negative values print as 16-bit two's complement, so -1 in
            // base 2 is sixteen ones.
            return Convert.ToString(value, toBase);
        }

        /// <inheritdoc/>
        public Boolean TryParse(string input, Int32 fromBase, IFormatProvider formatProvider, out Int16 result)
        {
            // Convert.ToInt16 signals bad digits with FormatException, out-of-range text with
            // OverflowException and an unsupported base with ArgumentException; each is turned
            // into a false result with result set to 0.
            try
            {
                result = Parse(input, fromBase, formatProvider);
                return true;
            }
            catch (FormatException)
            {
                result = 0;
                return false;
            }
            catch (OverflowException)
            {
                result = 0;
                return false;
            }
            catch (ArgumentException)
            {
                result = 0;
                return false;
            }
        }

        /// <inheritdoc/>
        public Int16 Parse(string input, Int32 fromBase, IFormatProvider formatProvider)
        {
            // For bases 2, 8 and 16 the digits are read as a 16-bit two's complement pattern, so
            // "FFFF" in base 16 parses to -1; base 10 text carries its own sign.
            return Convert.ToInt16(input, fromBase);
        }
        #endregion

        #region IOpNumeric Members

        /// <inheritdoc/>
        public Int16 Zero
        {
            get { return 0; }
        }

        /// <inheritdoc/>
        public Int16 One
        {
            get { return 1; }
        }

        /// <inheritdoc/>
        public Int16 SmallestPositiveValue
        {
            // 1 is the smallest step between integers, so it is also the smallest positive value.
            get { return 1; }
        }
        #endregion

        #region IOpBounded Members

        /// <inheritdoc/>
        public Int16 MaxValue
        {
            get { return Int16.MaxValue; }
        }

        /// <inheritdoc/>
        public Int16 MinValue
        {
            get { return Int16.MinValue; }
        }
        #endregion

        #region IOpDigitPosition<T> Members

        /// <inheritdoc/>
        public int GetLargestIntegralDigitPosition(Int16 value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }

        /// <inheritdoc/>
        public int GetLargestFractionalDigitPosition(Int16 value)
        {
            // Integers have no fractional digits, so this position is always 0.
            return 0;
        }
        #endregion

        #region IOpSigned<T> Members

        /// <inheritdoc/>
        public Int16 NegativeOne
        {
            get { return -1; }
        }

        /// <inheritdoc/>
        public Int16 Negate(Int16 value)
        {
            // The negation is computed as an int and narrowed; in an unchecked context negating
            // -32768 gives 32768, which narrows back to -32768.
            return (short)-value;
        }

        /// <inheritdoc/>
        public Int32 Sign(Int16 value)
        {
            // Math.Sign yields only -1, 0 or 1.
            return Math.Sign(value);
        }

        /// <inheritdoc/>
        public Int16 AbsoluteValue(Int16 value)
        {
            // Math.Abs(short) throws OverflowException for Int16.MinValue, because 32768 has no
            // Int16 representation.
            return (Int16)Math.Abs(value);
        }
        #endregion

        #region IOpBitwise<T> Members

        /// <inheritdoc/>
        public Int32 BitCount
        {
            get { return _bitCount; }
        }

        /// <inheritdoc/>
        public Int16 AllBits
        {
            get { return _allBits; }
        }

        /// <inheritdoc/>
        public Int16 ShiftLeft(Int16 value, Int32 amount)
        {
            // The shift happens on the value widened to int, so the amount is taken modulo 32, and
            // bits moved past bit 15 are dropped by the cast. For example, ShiftLeft(1, 15) is
            // 0x8000, which narrows to -32768.
            return (short)(value << amount);
        }

        /// <inheritdoc/>
        public Int16 ShiftRight(Int16 value, Int32 amount)
        {
            // Shifting a signed value is arithmetic and copies the sign bit, so ShiftRight(-8, 1)
            // is -4.
            return (short)(value >> amount);
        }

        /// <inheritdoc/>
        public Int16 Not(Int16 value)
        {
            // Complementing the widened int and narrowing keeps the low 16 bits, so Not(0) equals
            // AllBits.
            return (Int16)(~value);
        }

        /// <inheritdoc/>
        public Int16 And(Int16 left, Int16 right)
        {
            return (Int16)(left & right);
        }

        /// <inheritdoc/>
        public Int16 Or(Int16 left, Int16 right)
        {
            return (Int16)(left | right);
        }

        /// <inheritdoc/>
        public Int16 Xor(Int16 left, Int16 right)
        {
            return (Int16)(left ^ right);
        }
        #endregion

        #region IOpAddition<T, T> Members

        /// <inheritdoc/>
        public Int16 Add(Int16 value, Int16 offset)
        {
            // The sum is formed as an int and narrowed, so in an unchecked context 32767 + 1 comes
            // back as -32768.
            return (Int16)(value + offset);
        }
        #endregion

        #region IOpSubtraction<T, T> Members

        /// <inheritdoc/>
        public Int16 Subtract(Int16 value, Int16 offset)
        {
            return (Int16)(value - offset);
        }

        /// <inheritdoc/>
        public Int16 Difference(Int16 left, Int16 right)
        {
            // Difference uses the same arithmetic as Subtract.
            return (Int16)(left - right);
        }
        #endregion

        #region IOpMultiplication<T, T> Members

        /// <inheritdoc/>
        public Int16 Multiply(Int16 value, Int16 factor)
        {
            return (Int16)(value * factor);
        }
        #endregion

        #region IOpScalarMultiplication<T> Members

        /// <inheritdoc/>
        public Int16 Multiply(Int16 value, Double factor)
        {
            // The ConversionResult is discarded, so callers get the clamped or rounded product
            // without knowing whether any information was lost.
            TryMultiply(value, factor, out var result);
            return result;
        }

        /// <inheritdoc/>
        public ConversionResult TryMultiply(Int16 value, Double factor, out Int16 product)
        {
            // The product is formed in double before narrowing. For value 5 and factor 0.5 it is
            // 2.5; truncation gives 2 with LossOfPrecision, and Math.Round, which rounds halves to
            // even, also gives 2. For 7 × 0.5 = 3.5 the rounded product is 4 instead of the
            // truncated 3.
            double toConvert = value * factor;
            var result = TryConvert(toConvert, out product);

            // Truncation in the above result does not round as expected, so when we have a LossOfPrecision, lets not just truncate, but round. 
            if (result == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(toConvert), out product);

            // The status comes from the first, truncating conversion, so a rounded product is
            // still reported as LossOfPrecision.
            return result;
        }
        #endregion

        #region IOpDivision<T, T> Members

        /// <inheritdoc/>
        public Int16 Divide(Int16 value, Int16 factor)
        {
            // Integer division truncates toward zero, so -7 / 2 is -3; a zero factor throws
            // DivideByZeroException.
            return (Int16)(value / factor);
        }

        /// <inheritdoc/>
        public Int16 Remainder(Int16 value, Int16 factor)
        {
            // The remainder takes the sign of the dividend: -7 % 3 is -1.
            return (Int16)(value % factor);
        }
        #endregion

        #region IOpRatio<T> Members

        /// <inheritdoc/>
        public double Ratio(Int16 left, Int16 right)
        {
            return CommonDescriptorOperations.Ratio(left, right);
        }
        #endregion

        #region IOpPower<T, Double> Members

        /// <inheritdoc/>
        public double Base2
        {
            get { return 2.0; }
        }

        /// <inheritdoc/>
        public double BaseE
        {
            get { return Math.E; }
        }

        /// <inheritdoc/>
        public double Base10
        {
            get { return 10.0; }
        }

        /// <inheritdoc/>
        public double Logarithm(double logBase, Int16 value)
        {
            // The value is widened to double; a zero value gives negative infinity and a negative
            // value gives NaN, and these are returned unchanged.
            return Math.Log(value, logBase);
        }

        /// <inheritdoc/>
        public Int16 Power(double logBase, double power)
        {
            // The power is computed in double and then clamped or rounded by TryConvert(Double).
            // Power(2, 10) is exactly 1024; Power(10, 0.5) is about 3.162 and rounds to 3;
            // Power(2, 20) exceeds the range and becomes Int16.MaxValue.
            double toConvert = Math.Pow(logBase, power);

            var result = TryConvert(toConvert, out var powerResult);

            // Truncation in the above result does not round as expected, so when we have a LossOfPrecision, lets not just truncate, but round. 
            if (result == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(toConvert), out powerResult);

            return powerResult;
        }
        #endregion

        #region IOpConversion<T, String> Members

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out String result)
        {
            // Null format and provider mean the general format with the current culture.
            result = this.ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(string value, out short result)
        {
            // Text that cannot be parsed is reported as LossOfIdentity rather than an exception,
            // and result is left at 0.
            if (!this.TryParse(value, null, null, out result))
                return ConversionResult.LossOfIdentity;

            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<T, T> Members

        /// <summary>
        /// Identity conversion; no Int16 can lose information when converted to itself.
        /// </summary>
        Int16 IOpLosslessConversion<Int16, Int16>.Convert(Int16 value)
        {
            return value;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out Int16 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpConversion<T, double> Members

        /// <summary>
        /// Every Int16 fits exactly in a double, so widening is always lossless.
        /// </summary>
        Double IOpLosslessConversion<Int16, Double>.Convert(Int16 value)
        {
            return value;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out Double result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <inheritdoc cref="IOpConversion{TFrom,TTo}.TryConvert(TFrom,out TTo)"/>
        public ConversionResult TryConvert(Double value, out Int16 result)
        {
            // Positive infinity clamps to MaxValue and negative infinity to MinValue; any other
            // special value becomes 0. All of these report LossOfIdentity.
            if (value.IsSpecialValue())
            {
                result = Double.IsPositiveInfinity(value) ? Int16.MaxValue :
                    Double.IsNegativeInfinity(value) ? Int16.MinValue :
                    (Int16)0;
                return ConversionResult.LossOfIdentity;
            }
            // Exactly 32767.0 is reported as lossless. A larger value such as 40000.0 is clamped
            // to MaxValue and reported as CoercedToInfinity, and the MinValue branch mirrors this.
            if (value >= Int16.MaxValue)
            {
                result = Int16.MaxValue;
                return value == Int16.MaxValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            if (value <= Int16.MinValue)
            {
                result = Int16.MinValue;
                return value == Int16.MinValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            // The cast truncates toward zero, so 12.7 becomes 12 and -12.7 becomes -12, both
            // reported as LossOfPrecision; whole numbers compare equal and are reported as
            // lossless.
            result = (Int16)value;
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }
        #endregion

        #region IOpConversion<T, Single> Members

        /// <inheritdoc/>
        Single IOpLosslessConversion<Int16, Single>.Convert(Int16 value)
        {
            return value;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out Single result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <inheritdoc cref="IOpConversion{TFrom,TTo}.TryConvert(TFrom,out TTo)"/>
        public ConversionResult TryConvert(Single value, out Int16 result)
        {
            // This follows the same clamping and truncation rules as the Double overload, applied
            // to single-precision input.
            if (value.IsSpecialValue())
            {
                result = Single.IsPositiveInfinity(value) ? Int16.MaxValue :
                    Single.IsNegativeInfinity(value) ? Int16.MinValue :
                    (Int16)0;
                return ConversionResult.LossOfIdentity;
            }
            if (value >= Int16.MaxValue)
            {
                result = Int16.MaxValue;
                return value == Int16.MaxValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            if (value <= Int16.MinValue)
            {
                result = Int16.MinValue;
                return value == Int16.MinValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            result = (Int16)value;
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }
        #endregion

        #region IOpConversion<T, Int32> Members

        /// <inheritdoc/>
        Int32 IOpLosslessConversion<Int16, Int32>.Convert(Int16 value)
        {
            return value;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out Int32 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <inheritdoc cref="IOpConversion{TFrom,TTo}.TryConvert(TFrom,out TTo)"/>
        public ConversionResult TryConvert(Int32 value, out Int16 result)
        {
            // Integer sources outside the range are clamped; 70000 gives MaxValue with
            // CoercedToInfinity. Values inside the range are exact, so the final cast is always
            // lossless.
            if (value >= Int16.MaxValue)
            {
                result = Int16.MaxValue;
                return value == Int16.MaxValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            if (value <= Int16.MinValue)
            {
                result = Int16.MinValue;
                return value == Int16.MinValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            result = (Int16)value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpConversion<T, Int64> Members

        /// <inheritdoc/>
        Int64 IOpLosslessConversion<Int16, Int64>.Convert(Int16 value)
        {
            return value;
        }

        /// <inheritdoc/>
        public ConversionResult TryConvert(Int16 value, out Int64 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <inheritdoc cref="IOpConversion{TFrom,TTo}.TryConvert(TFrom,out TTo)"/>
        public ConversionResult TryConvert(Int64 value, out Int16 result)
        {
            // This clamps an Int64 the same way as the Int32 overload; an in-range value narrows
            // exactly.
            if (value >= Int16.MaxValue)
            {
                result = Int16.MaxValue;
                return value == Int16.MaxValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }
            if (value <= Int16.MinValue)
            {
                result = Int16.MinValue;
                return value == Int16.MinValue ? ConversionResult.Lossless : ConversionResult.CoercedToInfinity;
            }

            result = (Int16)value;
            return ConversionResult.Lossless;
        }
        #endregion
    }
}
