using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Provides operations for signed 64-bit integer values.
    /// </summary>
    public struct Int64Descriptor :
        IOpComparison<long>, IOpFormatInBase<long>, IOpNumeric<long>, IOpBounded<long>, IOpDigitPosition<long>,
        IOpSigned<long>, IOpBitwise<long>,
        IOpAddition<long, long>, IOpSubtraction<long, long>, IOpMultiplication<long, long>,
        IOpScalarMultiplication<long>, IOpDivision<long, long>, IOpRatio<long>, IOpPower<long, double>,
        IOpConversion<long, string>, IOpLosslessConversion<long, long>, IOpConversion<long, double>,
        IOpConversion<double, long>, IOpConversion<long, float>, IOpConversion<float, long>
    {
        #region private constants

        /// <summary>
        /// NumberStyles.Any lets formatted parsing accept white space, signs, parentheses, group
        /// separators, a decimal point, an exponent and a currency symbol, all read with the given
        /// provider.
        /// </summary>
        const NumberStyles DefaultNumberStyles = NumberStyles.Any;
        /// <summary>
        /// Reported by BitCount. C# masks a long shift count to its low 6 bits, so a shift by 64
        /// returns the value unchanged and by 65 shifts by 1. ShiftRight sign-extends negative
        /// values.
        /// </summary>
        const int BitSize = 64;
		/// <summary>
		/// All 64 bits set, which as a signed long reads as -1.
		/// </summary>
		const long AllBs = ~0L;

        #endregion


        #region System.Object

        /// <summary>
		/// Gets the name of the descriptor.
        /// </summary>
		/// <returns>String representation of the descriptor.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public override string ToString() => "Int64Descriptor";
        #endregion


        #region IOpComparison<T>

        /// <summary>
        /// Compares two values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Compare_Int32"]/*' />
        public int Compare(long left, long right) => left.CompareTo(right);

        #endregion


        #region IOpNumeric<T>

        /// <summary>
        /// Determines if a given value is a valid number.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="IsDefined_Int32"]/*' />
        public bool IsDefined(long value) => true;


        /// <summary>
        /// Determines if a given value represents infinity.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="IsInfinite_Int32"]/*' />
        public bool IsInfinite(long value) => false;
        #endregion


        #region IOpFormatInBase<T>

        /// <summary>
        /// Gets the round trip format specifier for the number.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="RoundTripFormat"]/*' />
        public string RoundTripFormat => "g";


        /// <summary>
		/// Returns a string representation of the value, using the specified format and culture-specific format information.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ToString_Value_Format_FormatProvider"]/*' />
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
		public string ToString(long value, string format, IFormatProvider formatProvider) => value.ToString(format, formatProvider);


        /// <summary>
		/// Converts the specified string representation of a number to its equivalent using the specified style
		/// and culture-specific format information. A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryParse_Input_Format_FormatProvider_Result"]/*' />
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
		public bool TryParse(string input, string format, IFormatProvider formatProvider, out long result) => long.TryParse(input, NumberStyles.Any, formatProvider, out result);


        /// <summary>
		/// Converts the specified <see cref="String" /> representation of a number using the culture-specific formatting information
		/// to its 64-bit signed integer equivalent.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Parse_String_Format_FormatProvider_Int64"]/*' />
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
		public long Parse(string input, string format, IFormatProvider formatProvider) => long.Parse(input, NumberStyles.Any, formatProvider);


        /// <summary>
        /// Returns a string representation of the value, in the specified base.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ToString_Value_Base_FormatProvider"]/*' />
        public string ToString(long value, int toBase, IFormatProvider formatProvider) => Convert.ToString(value, toBase);


        /// <summary>
		/// Converts the specified string representation of a number in a specified base and using the culture-specific format information
		/// to its 64-bit signed integer equivalent. A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryParse_Input_Base_FormatProvider_Result"]/*' />
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out long result)
        {
            // Convert.ToInt64 with a base throws FormatException for invalid digits,
            // OverflowException when out of range, and ArgumentException when the base is not 2,
            // 8, 10 or 16. Each maps to false with result 0, and other exception types still
            // propagate.
            try
            {
                // Outside base 10 the digits are a 64-bit two's complement pattern, so
                // "ffffffffffffffff" in base 16 gives -1. A null input yields 0 and reports
                // success.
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
        /// Converts the specified string representation of a number, in the specified base and according
        /// to the provided culture-specific format, to its 64-bit signed integer equivalent.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Parse_Input_Base_FormatProvider_Int64"]/*' />
        public long Parse(string input, int fromBase, IFormatProvider formatProvider) => Convert.ToInt64(input, fromBase);
        #endregion


        #region IOpBounded<T>

        /// <summary>
        /// Gets the minimal value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="Zero"]/*' />
        public long Zero => 0;


        /// <summary>
        /// Gets the one value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="One"]/*' />
        public long One => 1;


        /// <summary>
        /// Gets the smallest value greater than <see cref="Zero"/>.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="SmallestPositiveValue"]/*' />
        public long SmallestPositiveValue => 1;


        /// <summary>
        /// Gets the maximum value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="MaxValue"]/*' />
        public long MaxValue => Int64.MaxValue;


        /// <summary>
        /// Gets the minimum value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="MinValue"]/*' />
        public long MinValue => Int64.MinValue;
        #endregion


        #region IOpDigitPosition<int>

        /// <summary>
        /// Gets the largest digit position that is currently being used in the integral part of the given <paramref name="value" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="GetLargestIntegralDigitPosition_Int32_RawValue"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "value is a raw value.")]
        public int GetLargestIntegralDigitPosition(long value) => CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);


        /// <summary>
        /// Gets the largest digit position that is currently being used in the fractional part of the given <paramref name="value" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="GetLargestFractionalDigitPosition_Int32_RawValue"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "value is a raw value.")]
        public int GetLargestFractionalDigitPosition(long value) => 0;
        #endregion


        #region IOpSigned<int>

        /// <summary>
        /// Gets -1.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="NegativeOne"]/*' />
        public long NegativeOne => -1L;


        /// <summary>
        /// Gets the negated value of the given value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Negate_Int32"]/*' />
        public long Negate(long value) => -value;


        /// <summary>
        /// Gets -1 if the value is less than zero, 0 if the value is zero, and 1 if the value is
        /// greater than zero.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Sign_Int32"]/*' />
        public int Sign (long value) => Math.Sign(value);


        /// <summary>
        /// Computes the absolute value of the given value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="AbsoluteValue_Int32"]/*' />
        public long AbsoluteValue(long value) => Math.Abs(value);
        #endregion


        #region IOpBitwise<int>

        /// <summary>
        /// Gets the bit size of the type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="BitCount"]/*' />
        public int BitCount => BitSize;


        /// <summary>
        /// Gets a value representing all 1 bits.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="AllBits"]/*' />
        public long AllBits => AllBs;


        /// <summary>
        /// Performs a left bit shift on the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ShiftLeft_Int32_Int32_RawValue"]/*' />
        public long ShiftLeft(long value, int amount) => (value << amount);


        /// <summary>
        /// Performs a right bit shift on the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ShiftRight_Int32_Int32_RawValue"]/*' />
        public long ShiftRight(long value, int amount) => (value >> amount);


        /// <summary>
        /// Gets the bitwise complement of the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Not_Int32"]/*' />
        public long Not(long value) => ~value;


        /// <summary>
        /// Gets the bitwise AND of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="And_Int32_Int32"]/*' />
        public long And(long left, long right) => left & right;


        /// <summary>
        /// Gets the bitwise OR of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Or_Int32_Int32"]/*' />
        public long Or(long left, long right) => left | right;


        /// <summary>
        /// Gets the bitwise XOR of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Xor_Int32_Int32"]/*' />
        public long Xor(long left, long right) => left ^ right;
        #endregion


        #region IOpAddition<int, int>

        /// <summary>
        /// Gets the sum of <paramref name="value" /> and <paramref name="offset" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Add_Int32_Int32"]/*' />
        public long Add(long value, long offset) => value + offset;
        #endregion


        #region IOpSubtraction<int, int>

        /// <summary>
        /// Gets the difference of <paramref name="value" /> and <paramref name="offset" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Subtract_Int32_Int32_Value"]/*' />
        public long Subtract(long value, long offset) => value - offset;


        /// <summary>
        /// Gets the difference of <paramref name="left" /> and <paramref name="right" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Difference_Int32_Int32"]/*' />
        public long Difference(long left, long right) => left - right;
        #endregion


        #region IOpMultiplication<int, int>

        /// <summary>
        /// Gets the product of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Multiply_Int32_Int32"]/*' />
        public long Multiply(long value, long factor) => value * factor;
        #endregion


        #region IOpScalarMultiplication<int>

        /// <summary>
        /// Gets the product of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Multiply_Int32_Double"]/*' />
        public long Multiply(long value, double factor)
        {
            // The status is dropped, so a clamped or rounded product comes back with no sign of
            // which happened.
            TryMultiply(value, factor, out long result);
            return result;
        }


        /// <summary>
        /// Multiplies two values in a <paramref name="product"/> value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryMultiply_Int32_Double"]/*' />
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryMultiply(long value, double factor, out long product)
        {
            // value is converted to double before multiplying, so beyond 2^53 in magnitude it may
            // already be rounded. On LossOfPrecision the product is rounded half to even: 3 * 0.5
            // = 1.5 gives 2, 5 * 0.5 = 2.5 gives 2.
            double interim = value * factor;
            ConversionResult result = TryConvert(interim, out product);
            if (result == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(interim), out product);

            // The status comes from the first conversion, so a rounded product still reports
            // LossOfPrecision, and clamped results keep Overflow or LossOfIdentity.
            return result;
        }
        #endregion


        #region IOpDivision<int, int>

        /// <summary>
        /// Gets the quotient of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Divide_Int32_Int32"]/*' />
        public long Divide(long value, long factor) => value / factor;


        /// <summary>
        /// Gets the remainder of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Remainder_Int32_Int32"]/*' />
        public long Remainder(long value, long factor) => value % factor;
        #endregion


        #region IOpRatio<int>

        /// <summary>
        /// Gets the computed ratio between <paramref name="left" /> and<paramref name="right" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Ratio_Int32_Int32"]/*' />
        public double Ratio(long left, long right) => CommonDescriptorOperations.Ratio(left, right);
        #endregion


        #region IOpPower<int, double>

        /// <summary>
        /// Gets the log of <paramref name="value" /> in base <paramref name="logBase" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Logarithm_TPower_TData"]/*' />
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public double Logarithm(double logBase, long value) => Math.Log((double)value, logBase);


        /// <summary>
        /// Gets the value of <paramref name="logBase" /> raised to the power <paramref name="power" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Power_TPower_TData"]/*' />
        public long Power(double logBase, double power)
        {
            // Math.Pow(10, 0.5), about 3.162, rounds to 3. Math.Pow(10, 19) clamps to
            // Int64.MaxValue with Overflow, and the status is discarded either way.
            double interim = Math.Pow(logBase, power);
            ConversionResult result = TryConvert(interim, out long converted);
            if (result == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(interim), out converted);
            return converted;
        }
        #endregion

        #region IOpPower<double, double>

        /// <summary>
        /// Gets base 2 (2.0).
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="Base2"]/*' />
        public double Base2 => 2.0;


        /// <summary>
        /// Gets the Euler Number (2.718281828459045).
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="BaseE"]/*' />
        public double BaseE => Math.E;


        /// <summary>
        /// Gets base 10 (10.0).
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="Base10"]/*' />
        public double Base10 => 10.0;
        #endregion

        #region IOpConversion<int, string>

        /// <summary>
        /// Converts <paramref name="value" /> into its string representation.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int32_String"]/*' />
        public ConversionResult TryConvert(long value, out string result)
        {
            // A null format and provider fall back to the general format and the current culture.
            // This conversion always reports Lossless.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }


        /// <summary>
        /// Converts <paramref name="value" /> into a signed 64-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_String_Int64"]/*' />
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(string value, out long result)
        {
            // Text that fails to parse, including values outside long range, reports
            // LossOfIdentity with the 0 that long.TryParse leaves in result.
            if (!TryParse(value, null, null, out result))
                return ConversionResult.LossOfIdentity;

            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpLosslessConversion<int, int>

        /// <summary>
        /// Identity conversion, reachable only through IOpLosslessConversion&lt;long, long&gt;.
        /// </summary>
        long IOpLosslessConversion<long, long>.Convert(long value) => value;

        /// <summary>
        /// Converts <paramref name="value" /> into a signed 64-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int64_Int64"]/*' />
        public ConversionResult TryConvert(long value, out long result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion


        #region IOpConversion<long, double>

        /// <summary>
        /// Converts <paramref name="value" /> to its double precision value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int64_Double"]/*' />
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(long value, out double result)
        {
            // double keeps 53 significand bits, so longs beyond 2^53 in magnitude may round:
            // 9007199254740993 becomes 9007199254740992.0 and reports LossOfPrecision.
            // Int64.MaxValue is promoted to double as 2^63 in this comparison. The test
            // short-circuits before such a result is cast back, which would be outside long range.
            result = value;
            return (result == Int64.MaxValue ||
                    (long)result == value ?
                    ConversionResult.Lossless :
                    ConversionResult.LossOfPrecision);
        }
        #endregion


        #region IOpConversion<double, long>

        /// <summary>
        /// Converts <paramref name="value" /> to a signed 64-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Double_Int64"]/*' />
        public ConversionResult TryConvert(double value, out long result)
        {
            // Special values are tested before the range checks, so infinities report
            // LossOfIdentity rather than Overflow. They still clamp to Int64.MaxValue or
            // Int64.MinValue, and any other flagged value gives 0.
            if (value.IsSpecialValue())
            {
                result = double.IsPositiveInfinity(value) ? Int64.MaxValue :
                         double.IsNegativeInfinity(value) ? Int64.MinValue : 0;
                return ConversionResult.LossOfIdentity;
            }
            else if (value >= Int64.MaxValue)
            {
                // Int64.MaxValue is promoted to double here and becomes 2^63, so doubles from 2^63
                // up land in this branch and only 2^63 itself reports Lossless. These tests must
                // precede the cast, since casting an out-of-range double to long in an unchecked
                // context gives an unspecified value.
                result = Int64.MaxValue;
                return (value == Int64.MaxValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else if (value <= Int64.MinValue)
            {
                // -2^63 is exact in double, so only Int64.MinValue itself is Lossless and lower
                // values clamp with Overflow.
                result = Int64.MinValue;
                return (value == Int64.MinValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else
            {
                // The largest double below 2^63 is 2^63 - 1024, so every value here fits. Doubles
                // of magnitude 2^52 or more carry no fraction, so LossOfPrecision only comes from
                // smaller fractional values truncated toward zero, as 2.7 to 2.
                result = (long)value;
                return (result == value ?
                        ConversionResult.Lossless :
                        ConversionResult.LossOfPrecision);
            }
        }
        #endregion


        #region IOpConversion<long, float>

        /// <summary>
        /// Converts <paramref name="value" /> to its single precision value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int64_Single"]/*' />
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(long value, out float result)
        {
            // float keeps 24 significand bits, so 16777217 becomes 16777216f and reports
            // LossOfPrecision. Int64.MaxValue becomes 2^63 in the comparison, and the
            // short-circuit avoids casting that float back to long.
            result = value;
            return (result == Int64.MaxValue ||
                    (long)result == value ?
                    ConversionResult.Lossless :
                    ConversionResult.LossOfPrecision);
        }
        #endregion


        #region IOpConversion<float, long>

        /// <summary>
		/// Converts value single-precision floating point number to a 64-bit signed integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Single_Int64"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(float value, out long result)
        {
            // Same special-value handling as the double overload, with the Int64 bounds as clamps.
            if (value.IsSpecialValue())
            {
                result = float.IsPositiveInfinity(value) ? Int64.MaxValue :
                         float.IsNegativeInfinity(value) ? Int64.MinValue : 0;
                return ConversionResult.LossOfIdentity;
            }
            else if (value >= Int64.MaxValue)
            {
                // Int64.MaxValue is promoted to float as 2^63, so floats from there up clamp here
                // and only 2^63 compares equal as Lossless.
                result = Int64.MaxValue;
                return (value == Int64.MaxValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else if (value <= Int64.MinValue)
            {
                // -2^63 is exact in float, so only that value is Lossless and anything lower
                // clamps with Overflow.
                result = Int64.MinValue;
                return (value == Int64.MinValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else
            {
                // The largest float below 2^63 is 2^63 - 2^39, so the cast is in range. Fractional
                // values truncate toward zero and report LossOfPrecision.
                result = (long)value;
                return (result == value ?
                        ConversionResult.Lossless :
                        ConversionResult.LossOfPrecision);
            }
        }

        #endregion
    }
}
