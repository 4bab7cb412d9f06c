using System;
using System.Globalization;
using System.Text;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Operations object for 8-bit signed integer data.
    /// </summary>
    /// <ni_API>
    /// Design Recommendation
    /// </ni_API>
    [CLSCompliant(false)]
    public struct SByteDescriptor : IOpComparison<SByte>, IOpFormatInBase<SByte>, IOpNumeric<SByte>,
        IOpBounded<SByte>, IOpDigitPosition<SByte>, IOpSigned<SByte>, IOpBitwise<SByte>,
        IOpAddition<SByte, SByte>, IOpSubtraction<SByte, SByte>, IOpMultiplication<SByte, SByte>,
        IOpScalarMultiplication<SByte>, IOpDivision<SByte,SByte>, IOpRatio<SByte>, IOpPower<SByte, double>,
        IOpConversion<SByte, string>, IOpLosslessConversion<SByte, SByte>,
        IOpLosslessConversion<SByte, double>, IOpConversion<double, SByte>,
        IOpLosslessConversion<SByte, float>, IOpConversion<float, SByte>,
        IOpLosslessConversion<SByte, Int16>, IOpConversion<Int16, SByte>,
        IOpLosslessConversion<SByte, Int32>, IOpConversion<Int32, SByte>,
        IOpLosslessConversion<SByte, Int64>, IOpConversion<Int64, SByte>
    {
        /// <summary>
        /// NumberStyles.Any lets both Parse and TryParse accept leading and trailing whitespace, a
        /// sign, parentheses, thousands separators, a decimal point, an exponent and a currency
        /// symbol. Their format argument is never read.
        /// </summary>
        private const NumberStyles ParseNumberStyle = NumberStyles.Any;
        private const int BitWidth = 8;
        /// <summary>
        /// In two's complement, -1 has all eight bits set. AllBits and Not(0) both return it.
        /// </summary>
        private const SByte AllBitsValue = -1;
			
        #region Object

        /// <summary>
        /// Returns the name of this descriptor.
        /// </summary>
        /// <returns>The name of this descriptor.</returns>
        public override string ToString()
        {
            return "SByteDescriptor";
        }
        #endregion
				
        #region IOpComparison<SByte>

        /// <summary>
        /// Performs a comparison between two values.
        /// </summary>
        /// <param name="left">The left comparison value.</param>
        /// <param name="right">The right comparison value.</param>
        /// <returns></returns>
        public int Compare(SByte left, SByte right)
        {
            return left.CompareTo(right);
        }
        #endregion
				
        #region IOpDefined<SByte>

        /// <summary>
        /// Checks if the supplied value is defined.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>A boolean indicating whether the supplied value is defined.</returns>
        public bool IsDefined(SByte value)
        {
            return true; //SByte is a primitive value type that is always defined.
        }
        /// <summary>
        /// Checks if the argument value is an infinite value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsInfinite(SByte value)
        {
            return false; //Integers cannot contain infinite values.
        }
        #endregion
				
        #region IOpFormat<SByte>

        /// <summary>
        /// A format that guarantees round-trips are preserved within this format. Converting the display string 
        /// this format returns back on the same value may produce an equivalent SByte.
        /// </summary>
        public string RoundTripFormat
        {
            // The "g" format writes every digit of an sbyte. The string parses back to the same
            // value through TryParse.
            get { return "g"; }
        }
        /// <summary>
        /// Converts the SByte value to a display string in the specified format.
        /// </summary>
        /// <param name="value">The value to convert to a display string.</param>
        /// <param name="format">The expected format to convert.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <returns>The converted value.</returns>
        public string ToString(SByte value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }
        /// <summary>
        /// Attempts to parse the display string in the specified format into a SByte value.
        /// </summary>
        /// <param name="input">The input string to parse.</param>
        /// <param name="format">The expected format of the input string.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <param name="result">The resulting value if the parse succeeds, otherwise the zero value.</param>
        /// <returns>True if parsing succeeded with no loss, false otherwise (loss, or nothing parsed).</returns>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out SByte result)
        {
            // The format argument is not consulted. On failure, result is 0.
            return SByte.TryParse(input, ParseNumberStyle, formatProvider, out result);
        }
        /// <summary>
        /// Explicitly parses the display string in the specified format into a value.
        /// </summary>
        /// <param name="input">The input string to parse.</param>
        /// <param name="format">The expected format of the input string.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <returns>The parsed value, or the value semantically zero.</returns>
        public SByte Parse(string input, string format, IFormatProvider formatProvider)
        {
            // Throws FormatException for unparsable text and OverflowException outside -128..127.
            return SByte.Parse(input, ParseNumberStyle, formatProvider);
        }
        #endregion

        #region IOpFormatInBase<SByte>

        /// <summary>
        /// Formats the SByte value to a string with a base radix other than 10.
        /// </summary>
        public string ToString(SByte value, int toBase, IFormatProvider formatProvider)
        {
            // Only base 10 uses formatProvider. Other bases ignore it.
            switch(toBase)
            {
                case 10:
                    return value.ToString(formatProvider);

                default:
                    // The cast to byte makes negative values print as their two's complement bit
                    // pattern. For example, -1 in base 16 is "ff" and -128 in base 2 is
                    // "10000000". Convert.ToString throws ArgumentException for any base other
                    // than 2, 8, 10 or 16.
                    return Convert.ToString((byte)value, toBase);
            }
        }
        /// <summary>
        /// Safely parses a string in a given base to its SByte value.
        /// </summary>
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out SByte result)
        {
            // All three exceptions that Convert.ToSByte can raise map to false with result 0.
            // ArgumentException covers an unsupported base and a sign in a non-decimal base.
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
        /// <summary>
        /// Parses a string in a given base to its SByte value.
        /// </summary>
        public SByte Parse(string input, int fromBase, IFormatProvider formatProvider)
        {
            // Non-decimal input is read as an 8-bit pattern, so "ff" in base 16 gives -1. This
            // makes Parse the inverse of ToString(value, toBase, ...). formatProvider is ignored.
            return Convert.ToSByte(input, fromBase);
        }
        #endregion

        #region IOpNumeric<SByte>
		
        /// <summary>
        /// Zero
        /// </summary>
        public SByte Zero
        {
            get { return 0; }
        }
        /// <summary>
        /// One.
        /// </summary>
        public SByte One
        {
            get { return 1; }
        }
        /// <summary>
        /// The smallest notionally positive value of a measurement.
        /// </summary>
        public SByte SmallestPositiveValue
        {
            // Integers have no value between 0 and 1, so 1 is the smallest step.
            get { return 1; }
        }
        /// <summary>
        /// The maximum value of a SByte.
        /// </summary>
        public SByte MaxValue
        {
            get { return SByte.MaxValue; }
        }
        /// <summary>
        /// The minimum value of a SByte.
        /// </summary>
        public SByte MinValue
        {
            get { return SByte.MinValue; }
        }
        /// <summary>
        /// Returns the largest integral digit position for the supplied value.
        /// </summary>
        /// <param name="value">The value to query.</param>
        /// <returns>The largest indexed digit position that has a non-zero coefficient.</returns>
        public int GetLargestIntegralDigitPosition(SByte value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }
        /// <summary>
        /// Returns the largest fractional digit position for the supplied value.
        /// </summary>
        /// <param name="value">The value to query.</param>
        /// <returns>The largest fractional indexed digit position that has a non-zero coefficient.</returns>
        public int GetLargestFractionalDigitPosition(SByte value)
        {
            return 0; //Integers have zero fractional places.
        }
        #endregion
				
        #region IOpSigned<SByte>

        /// <summary>
        /// Negative one.
        /// </summary>
        public SByte NegativeOne
        {
            get { return -1; }
        }
        /// <summary>
        /// Flips the sign of a SByte.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SByte Negate(SByte value)
        {
            // The negation happens in int and is then truncated, so in an unchecked context
            // Negate(-128) gives 128, which wraps back to -128.
            return (SByte)(-value);
        }
        /// <summary>
        /// Returns the sign of a SByte.
        /// </summary>
        /// <param name="value">the value to check.</param>
        /// <returns>1 for a positive value, 0 for a zero value, and -1 for a negative value.</returns>
        public int Sign(SByte value)
        {
            // Math.Sign only ever returns -1, 0 or 1.
            return Math.Sign(value);
        }
        /// <summary>
        /// Returns the absolute value of a SByte.
        /// </summary>
        /// <param name="value">the value to get the absolute value of.</param>
        /// <returns>the value with an absolute sign, eg positive.</returns>
        public SByte AbsoluteValue(SByte value)
        {
            // Math.Abs(-128) has no sbyte result and throws OverflowException, unlike Negate,
            // which wraps.
            return Math.Abs(value);
        }
        #endregion
				
        #region IOpBitwise<SByte>

        public int BitCount
        {
            get { return BitWidth; }
        }

        public SByte AllBits
        {
            get { return AllBitsValue; }
        }

        /// <summary>
        /// The shift runs on the int-promoted value and the cast keeps only the low 8 bits, so
        /// ShiftLeft(64, 1) is -128. Because int shifts mask amount to its low 5 bits, amount 8
        /// yields 0 but amount 32 returns value unchanged.
        /// </summary>
        public SByte ShiftLeft(SByte value, int amount)
        {
            return (SByte)(value << amount);
        }

        /// <summary>
        /// The shift is arithmetic, so the sign bit is copied in: ShiftRight(-128, 1) is -64 and
        /// ShiftRight(-1, n) stays -1.
        /// </summary>
        public SByte ShiftRight(SByte value, int amount)
        {
            return (SByte)(value >> amount);
        }

        public SByte Not(SByte value)
        {
            // ~5 is -6, because Not(x) equals -x - 1 in two's complement.
            return (SByte)~value;
        }

        public SByte And(SByte left, SByte right)
        {
            return (SByte)(left & right);
        }

        public SByte Or(SByte left, SByte right)
        {
            return (SByte)(left | right);
        }

        public SByte Xor(SByte left, SByte right)
        {
            return (SByte)(left ^ right);
        }
        #endregion

        #region IOpAddition<SByte, SByte>

        /// <summary>
        /// Returns the Result of Adding an offset to the value.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="offset">The value to add.</param>
        /// <returns>The result of the addition.</returns>
        public SByte Add(SByte value, SByte offset)
        {
            // The sum is computed in int and truncated, so in an unchecked context 127 + 1 wraps
            // to -128 with no exception.
            return (SByte)(value + offset);
        }
        #endregion

        #region IOpSubtraction<SByte, SByte>

        /// <summary>
        /// Returns the Result of Subtracting an offset to the value.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="offset">The value to subtract.</param>
        /// <returns>The result of the subtraction.</returns>
        public SByte Subtract(SByte value, SByte offset)
        {
            // Wraps on overflow the same way Add does: -128 - 1 gives 127.
            return (SByte)(value - offset);
        }
        /// <summary>
        /// Returns the difference between the left and right value.
        /// </summary>
        /// <param name="left">The original value.</param>
        /// <param name="right">The value to subtract.</param>
        /// <returns>The result of the subtraction.</returns>
        public SByte Difference(SByte left, SByte right)
        {
            return (SByte)(left - right);
        }
        #endregion
							
        #region IOpMultiplication<SByte, SByte>

        /// <summary>
        /// Returns the product of the value and the factor.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="factor">The value to multiply.</param>
        /// <returns>The result of the multiplication.</returns>
        public SByte Multiply(SByte value, SByte factor)
        {
            // The product is truncated to 8 bits, so 16 * 8 = 128 becomes -128. It wraps rather
            // than clipping, unlike the double overload.
            return (SByte)(value * factor);
        }
        #endregion

        #region IOpMultiplication<SByte, Double>

        /// <summary>
        /// Returns the product of the value and the factor.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="factor">The value to multiply.</param>
        /// <returns>The result of the multiplication.</returns>
        public SByte Multiply(SByte value, Double factor)
        {
            // The conversion status is discarded. Callers that need to know about clipping or
            // rounding must use TryMultiply.
            SByte result;
            this.TryMultiply(value, factor, out result);
            return result;
        }
        /// <summary>
        /// Returns the product of the value and the factor.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="factor">The value to multiply.</param>
        /// <param name="product">When this method returns, contains the result of the multiplication.
        /// The default value is defined as zero.</param>
        /// <returns>Whether the multiplication succeeded losslessly.</returns>
        public ConversionResult TryMultiply(SByte value, Double factor, out SByte product)
        {
            // The product is formed in double, so out-of-range results clip to the sbyte bounds
            // instead of wrapping.
            double doubleResult = value * factor;
            ConversionResult result = TryConvert(doubleResult, out product);
            // A fractional product is redone as rounded instead of truncated, but the returned
            // status stays LossOfPrecision. Math.Round rounds halves to even, so 3 * 0.5 = 1.5
            // gives 2 and 5 * 0.5 = 2.5 also gives 2.
            if (result == ConversionResult.LossOfPrecision)
            {
                TryConvert(Math.Round(doubleResult), out product);
            }
            return result;
        }
        #endregion
			
        #region IOpDivision<SByte, SByte>

        public SByte Divide(SByte value, SByte factor)
        {
            // Dividing by zero throws DivideByZeroException. The quotient truncates toward zero,
            // so -7 / 2 is -3. -128 / -1 is computed in int as 128 and the cast wraps it back to
            // -128.
            return (SByte)(value / factor);
        }

        public SByte Remainder(SByte value, SByte factor)
        {
            // The remainder takes the sign of value: -7 % 3 is -1 and 7 % -3 is 1. A zero factor
            // throws DivideByZeroException.
            return (SByte)(value % factor);
        }
        #endregion

        #region IOpRatio<SByte, SByte>

        public double Ratio(SByte left, SByte right)
        {
            return CommonDescriptorOperations.Ratio(left, right);
        }
        #endregion							
        
        #region IOpPower<SByte, Double>

        public double Base2 { get { return 2.0; } }
        public double BaseE { get { return Math.E; } }
        public double Base10 { get { return 10.0; } }
        /// <summary>
        /// Math.Log returns NaN for negative values and negative infinity for 0. It does not throw.
        /// </summary>
        public double Logarithm(double logBase, sbyte value)
        {
            return Math.Log(value, logBase);
        }

        /// <summary>
        /// Despite its name, logBase is the number being raised. The result goes through the same
        /// double-to-sbyte path as TryMultiply, so 2^7 = 128 clips to 127 and 2^-1 = 0.5 rounds to
        /// 0. The status is dropped.
        /// </summary>
        public SByte Power(double logBase, double power)
        {
            double doubleResult = Math.Pow(logBase, power);
            SByte result;
            ConversionResult convResult = TryConvert(doubleResult, out result);
            if (convResult == ConversionResult.LossOfPrecision)
            {
                TryConvert(Math.Round(doubleResult), out result);
            }
            return result;
        }
        #endregion
        #region IOpConversion<SByte, string>
        /// <summary>
        /// Returns a string representation of the current object instance.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted string.</param>
        /// <returns>How well the type can be a convert to the supplied value.</returns>
        public ConversionResult TryConvert(SByte value, out string result)
        {
            // A null format and provider give the general format under the current culture.
            result = (value).ToString((string)null, null);
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the string representation to the current value instance.
        /// </summary>
        /// <param name="value">The string value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>How well the string can be converted to the supplied value.</returns>
        public ConversionResult TryConvert(string value, out SByte result)
        {
            // Unparsable text reports LossOfIdentity rather than throwing. result is then 0.
            if (!TryParse(value, null, null, out result))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }
        #endregion
				
        #region IOpLosslessConversion<SByte, SByte>

        /// <summary>
        /// Every widening conversion below is exact, which is why these Convert members return no
        /// status.
        /// </summary>
        SByte IOpLosslessConversion<SByte, SByte>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to SByte value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out SByte result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpLosslessConversion<SByte, double>

        double IOpLosslessConversion<SByte, double>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to double value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted double value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out double result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the supplied double value to the SByte value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(double value, out SByte result)
        {
            // Positive and negative infinity saturate to the matching bound. Any other value
            // accepted here yields 0. All of them report LossOfIdentity.
            if (value.IsSpecialValue())
            {
                result = double.IsPositiveInfinity(value) ? SByte.MaxValue :
                         double.IsNegativeInfinity(value) ? SByte.MinValue : (SByte)0;
                return ConversionResult.LossOfIdentity;
            }

            // check if the actual double value is within the sbyte's min max boundaries
            if (value >= SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return (value == SByte.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }
            
            if (value <= SByte.MinValue)
            {
                result = SByte.MinValue;
                return (value == SByte.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            result = (SByte)value;
            // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2, both reported
            // as LossOfPrecision. Callers that want rounding, like TryMultiply, retry with a
            // rounded value.
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }
        #endregion

        #region IOpLosslessConversion<SByte, float>

        float IOpLosslessConversion<SByte, float>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to float value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted float value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out float result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the supplied float value to the SByte value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(float value, out SByte result)
        {
            if (value.IsSpecialValue())
            {
                result = float.IsPositiveInfinity(value) ? SByte.MaxValue :
                         float.IsNegativeInfinity(value) ? SByte.MinValue : (SByte)0;
                return ConversionResult.LossOfIdentity;
            }

            // check if the actual float value is within the sbyte's min max boundaries
            if (value >= SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return (value == SByte.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }
            
            if (value <= SByte.MinValue)
            {
                result = SByte.MinValue;
                return (value == SByte.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            result = (SByte)value;
            // Truncates toward zero, as in the double overload.
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }
        #endregion

        #region IOpLosslessConversion<SByte, Int16>

        Int16 IOpLosslessConversion<SByte, Int16>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to Int16 value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted Int16 value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out Int16 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the supplied Int16 value to the SByte value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(Int16 value, out SByte result)
        {
            // check if the actual Int16 value is within the sbyte's min max boundaries
            if (value >= SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return (value == SByte.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }
            
            if (value <= SByte.MinValue)
            {
                result = SByte.MinValue;
                return (value == SByte.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            result = (SByte)value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpLosslessConversion<SByte, Int32>

        Int32 IOpLosslessConversion<SByte, Int32>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to Int32 value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted Int32 value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out Int32 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the supplied Int32 value to the SByte value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(Int32 value, out SByte result)
        {
            // check if the actual Int32 value is within the sbyte's min max boundaries
            if (value >= SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return (value == SByte.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            if (value <= SByte.MinValue)
            {
                result = SByte.MinValue;
                return (value == SByte.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            result = (SByte)value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpLosslessConversion<SByte, Int64>

        Int64 IOpLosslessConversion<SByte, Int64>.Convert(SByte value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to Int64 value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted Int64 value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(SByte value, out Int64 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the supplied Int64 value to the SByte value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted SByte value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(Int64 value, out SByte result)
        {
            // check if the actual Int64 value is within the sbyte's min max boundaries
            if (value >= SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return (value == SByte.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }
            
            if (value <= SByte.MinValue)
            {
                result = SByte.MinValue;
                return (value == SByte.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            result = (SByte)value;
            return ConversionResult.Lossless;
        }
        #endregion
    }
} // namespace NationalInstruments.DataInfrastructure.Primitives
