using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Provides operations for signed 32-bit integer values.
    /// </summary>
    public struct Int32Descriptor :
        IOpComparison<int>, IOpFormatInBase<int>, IOpNumeric<int>, IOpBounded<int>, IOpDigitPosition<int>,
        IOpSigned<int>, IOpBitwise<int>,
        IOpAddition<int, int>, IOpSubtraction<int, int>, IOpMultiplication<int, int>,
        IOpScalarMultiplication<int>, IOpDivision<int, int>, IOpRatio<int>, IOpPower<int, double>,
        IOpConversion<int, string>, IOpLosslessConversion<int, int>, IOpLosslessConversion<int, double>,
        IOpConversion<double, int>, IOpConversion<int, float>, IOpConversion<float, int>,
        IOpLosslessConversion<int, long>, IOpConversion<long, int>
    {
        #region private constants

        /// <summary>
        /// NumberStyles.Any lets text parsed through the format-based overloads carry white space,
        /// a leading or trailing sign, parentheses, group separators, a decimal point, an exponent
        /// and a currency symbol, all read with the given provider.
        /// </summary>
        const NumberStyles DefaultNumberStyles = NumberStyles.Any;
        /// <summary>
        /// Reported by BitCount. C# masks an int shift count to its low 5 bits, so ShiftLeft or
        /// ShiftRight by 32 returns the value unchanged and by 33 shifts by 1. ShiftRight on int
        /// sign-extends: -8 shifted right by 1 gives -4.
        /// </summary>
        const int BitSize = 32;
        /// <summary>
        /// The complement of 0 has all 32 bits set, which as a signed int reads as -1.
        /// </summary>
        const int AllBs = ~0;

        #endregion


        #region System.Object

        /// <summary>
        /// Gets the name of the descriptor.
        /// </summary>
        /// <returns>String representation of this Descriptor.</returns>
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public override string ToString() => "Int32Descriptor";
        #endregion


        #region IOpComparison<T>

        /// <summary>
        /// Compares two values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Compare_Int32"]/*' />
        public int Compare(int left, int right) => left.CompareTo(right);

        #endregion


        #region IOpNumeric<T>

        /// <summary>
        /// Determines if a given value is a valid number.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="IsDefined_Int32"]/*' />
        public bool IsDefined(int value) => true;


        /// <summary>
        /// Determines if a given value represents infinity.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="IsInfinite_Int32"]/*' />
        public bool IsInfinite(int value) => false;
        #endregion


        #region IOpFormatInBase<T>

        /// <summary>
        /// Gets the round trip format specifier for the number.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="RoundTripFormat"]/*' />
        public string RoundTripFormat => "g";


        /// <summary>
		/// Returns a string representation of the value, using the specified format and culture-specific formatting information.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ToString_Value_Format_FormatProvider"]/*' />
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public string ToString(int value, string format, IFormatProvider formatProvider) => value.ToString(format, formatProvider);


        /// <summary>
        /// Converts the specified string representation of a number to its equivalent using the specified style and
		/// cultural formatting information. A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryParse_Input_Format_FormatProvider_Result"]/*' />
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out int result) => int.TryParse(input, DefaultNumberStyles, formatProvider,out result);


        /// <summary>
        /// Converts the specified <see cref="String" /> representation of a number, according to the provided format
        /// and <paramref name="formatProvider" />, to its 32-bit signed integer equivalent.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Parse_String_Format_FormatProvider_Int32"]/*' />
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
		public int Parse(string input, string format, IFormatProvider formatProvider) => int.Parse(input, DefaultNumberStyles, formatProvider);


        /// <summary>
        /// Returns a string representation of the value, in the specified base.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ToString_Value_Base_FormatProvider"]/*' />
        public string ToString(int value, int toBase, IFormatProvider formatProvider) => Convert.ToString(value, toBase);


        /// <summary>
        /// Converts the specified string representation of a number in a specified base and using
        /// the culture-specific format information to its 32-bit signed integer equivalent. A return
        /// value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryParse_Input_Base_FormatProvider_Result"]/*' />
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out int result)
        {
            // Convert.ToInt32 with a base throws FormatException for digits invalid in that base
            // and OverflowException when the value is out of range. It throws ArgumentException
            // when the base is not 2, 8, 10 or 16. Each of these maps to false with result 0, and
            // any other exception type still propagates.
            try
            {
                // In bases other than 10 the digits are read as a 32-bit two's complement pattern,
                // so "ffffffff" in base 16 gives -1 rather than overflowing. A null input yields 0
                // from Convert.ToInt32 and so reports success.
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
        /// to the provided culture-specific format, to its 32-bit signed integer equivalent.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Parse_Input_Base_FormatProvider_Int32"]/*' />
        public int Parse(string input, int fromBase, IFormatProvider formatProvider) => Convert.ToInt32(input, fromBase);
        #endregion


        #region IOpBounded<T>

        /// <summary>
        /// Gets the minimal value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="Zero"]/*' />
        public int Zero => 0;


        /// <summary>
        /// Gets the one value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="One"]/*' />
        public int One => 1;


        /// <summary>
        /// Gets the smallest value greater than <see cref="Zero"/>.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="SmallestPositiveValue"]/*' />
        public int SmallestPositiveValue => 1;


        /// <summary>
        /// Gets the maximum value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="MaxValue"]/*' />
        public int MaxValue => Int32.MaxValue;


        /// <summary>
        /// Gets the minimum value for the number type.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="MinValue"]/*' />
        public int MinValue => Int32.MinValue;
        #endregion


        #region IOpDigitPosition<int>

        /// <summary>
        /// Gets the largest digit position that is currently being used in the integral part of the given <paramref name="value" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="GetLargestIntegralDigitPosition_Int32_RawValue"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "value is a raw value.")]
        public int GetLargestIntegralDigitPosition(int value) => CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);


        /// <summary>
        /// Gets the largest digit position that is currently being used in the fractional part of the given <paramref name="value" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="GetLargestFractionalDigitPosition_Int32_RawValue"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "value is a raw value.")]
        public int GetLargestFractionalDigitPosition(int value) => 0;
        #endregion


        #region IOpSigned<int>

        /// <summary>
        /// Gets -1.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Properties/Property[@name="NegativeOne"]/*' />
        public int NegativeOne => -1;


        /// <summary>
        /// Gets the negated value of the given value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Negate_Int32"]/*' />
        public int Negate(int value) => -value;


        /// <summary>
        /// Gets -1 if the value is less than zero, 0 if the value is zero, and 1 if the value is
        /// greater than zero.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Sign_Int32"]/*' />
        public int Sign (int value) => Math.Sign(value);


        /// <summary>
        /// Computes the absolute value of the given value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="AbsoluteValue_Int32"]/*' />
        public int AbsoluteValue(int value) => Math.Abs(value);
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
        public int AllBits => AllBs;


        /// <summary>
        /// Performs a left bit shift on the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ShiftLeft_Int32_Int32_RawValue"]/*' />
        public int ShiftLeft(int value, int amount) => value << amount;


        /// <summary>
        /// Performs a right bit shift on the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="ShiftRight_Int32_Int32_RawValue"]/*' />
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", Justification = "The overflow is intended.")]
        public int ShiftRight(int value, int amount) => value >> amount;


        /// <summary>
        /// Gets the bitwise complement of the raw integral value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Not_Int32"]/*' />
        public int Not(int value) => ~value;


        /// <summary>
        /// Gets the bitwise AND of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="And_Int32_Int32"]/*' />
        public int And(int left, int right) => left & right;


        /// <summary>
        /// Gets the bitwise OR of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Or_Int32_Int32"]/*' />
        public int Or(int left, int right) => left | right;


        /// <summary>
        /// Gets the bitwise XOR of the two raw integral values.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Xor_Int32_Int32"]/*' />
        public int Xor(int left, int right) => left ^ right;
        #endregion


        #region IOpAddition<int, int>

        /// <summary>
        /// Gets the sum of <paramref name="value" /> and <paramref name="offset" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Add_Int32_Int32"]/*' />
        public int Add(int value, int offset) => value + offset;
        #endregion


        #region IOpSubtraction<int, int>

        /// <summary>
        /// Gets the difference of <paramref name="value" /> and <paramref name="offset" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Subtract_Int32_Int32_Value"]/*' />
        public int Subtract(int value, int offset) => value - offset;


        /// <summary>
        /// Gets the difference of <paramref name="left" /> and <paramref name="right" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Difference_Int32_Int32"]/*' />
        public int Difference(int left, int right) => left - right;
        #endregion


        #region IOpMultiplication<int, int>

        /// <summary>
        /// Gets the product of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Multiply_Int32_Int32"]/*' />
        public int Multiply(int value, int factor) => value * factor;
        #endregion


        #region IOpScalarMultiplication<int>

        /// <summary>
        /// Gets the product of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Multiply_Int32_Double"]/*' />
        public int Multiply(int value, double factor)
        {
            // The status from TryMultiply is dropped, so a clamped or rounded product comes back
            // with no sign of which happened.
            TryMultiply(value, factor, out int result);
            return result;
        }


        /// <summary>
        /// Multiplies two values in a <paramref name="product"/> value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryMultiply_Int32_Double"]/*' />
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryMultiply(int value, double factor, out int product)
        {
            // int to double is exact, so interim is the true product rounded to double. A
            // fractional product is first truncated by TryConvert and, on LossOfPrecision,
            // replaced by the Math.Round result, which rounds halves to even: 5 * 0.5 = 2.5 gives
            // 2, 7 * 0.5 = 3.5 gives 4.
            double interim = value * factor;
            ConversionResult result = TryConvert(interim, out product);
            if (result == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(interim), out product);

            // The status is the one from the first conversion, so a rounded product still reports
            // LossOfPrecision. Overflow and LossOfIdentity keep the clamped value from that first
            // call.
            return result;
        }
        #endregion


        #region IOpDivision<int, int>

        /// <summary>
        /// Gets the quotient of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Divide_Int32_Int32"]/*' />
        public int Divide(int value, int factor) => value / factor;


        /// <summary>
        /// Gets the remainder of <paramref name="value" /> and <paramref name="factor" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Remainder_Int32_Int32"]/*' />
        public int Remainder(int value, int factor) => value % factor;
        #endregion


        #region IOpRatio<int>

        /// <summary>
        /// Gets the computed ratio between <paramref name="left" /> and<paramref name="right" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Ratio_Int32_Int32"]/*' />
        public double Ratio(int left, int right) => CommonDescriptorOperations.Ratio(left, right);
        #endregion


        #region IOpPower<int, double>

        /// <summary>
        /// Gets the log of <paramref name="value" /> in base <paramref name="logBase" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Logarithm_TPower_TData"]/*' />
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public double Logarithm(double logBase, int value) => Math.Log((double)value, logBase);


        /// <summary>
        /// Gets the value of <paramref name="logBase" /> raised to the power <paramref name="power" />.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="Power_TPower_TData"]/*' />
        public int Power(double logBase, double power)
        {
            // Rounds the same way as TryMultiply: Math.Pow(10, -1) = 0.1 becomes 0, and
            // Math.Pow(2, 31) clamps to Int32.MaxValue. The status is discarded either way.
            double interim = Math.Pow(logBase, power);
            ConversionResult result = TryConvert(interim, out int converted);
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
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(int value, out string result)
        {
            // A null format and provider fall back to the general format and the current culture,
            // so the negative sign comes from that culture. This conversion always reports
            // Lossless.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }


        /// <summary>
        /// Converts <paramref name="value" /> into a signed 32-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_String_Int32"]/*' />
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(string value, out int result)
        {
            // Parses with NumberStyles.Any and the current culture. Text that fails, including
            // values outside int range, reports LossOfIdentity with the 0 that int.TryParse leaves
            // in result.
            if (!TryParse(value, null, null, out result))
                return ConversionResult.LossOfIdentity;

            return ConversionResult.Lossless;
        }
        #endregion


        #region IOpLosslessConversion<int, int>

        /// <summary>
        /// Explicit because the three Convert methods differ only in return type, which C# cannot
        /// overload on.
        /// </summary>
        int IOpLosslessConversion<int, int>.Convert(int value) => value;

        /// <summary>
        /// Converts <paramref name="value" /> into a signed 32-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int32_Int32"]/*' />
        public ConversionResult TryConvert(int value, out int result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion


        #region IOpLosslessConversion<int, double>

        /// <summary>
        /// Every int fits exactly in double's 53-bit significand, so this widening never loses
        /// data.
        /// </summary>
        double IOpLosslessConversion<int, double>.Convert(int value) => value;

        /// <summary>
        /// Converts <paramref name="value" /> to its double precision value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int32_Double"]/*' />
        public ConversionResult TryConvert(int value, out double result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion


        #region IOpConversion<double, int>

        /// <summary>
        /// Converts <paramref name="value" /> to a signed 32-bit integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Double_Int32"]/*' />
        public ConversionResult TryConvert(double value, out int result)
        {
            // Special values are tested before the range checks, so infinities report
            // LossOfIdentity rather than Overflow. Positive infinity still clamps to
            // Int32.MaxValue, negative infinity to Int32.MinValue, and any other flagged value
            // gives 0.
            if (value.IsSpecialValue())
            {
                result = double.IsPositiveInfinity(value) ? Int32.MaxValue :
                         double.IsNegativeInfinity(value) ? Int32.MinValue : 0;
                return ConversionResult.LossOfIdentity;
            }
            else if (value >= Int32.MaxValue)
            {
                // Int32.MaxValue converts to double exactly, so only 2147483647.0 itself is
                // Lossless, and anything from 2147483647.5 up clamps with Overflow. These range
                // tests must precede the cast, since casting an out-of-range double to int in an
                // unchecked context gives an unspecified value.
                result = Int32.MaxValue;
                return (value == Int32.MaxValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else if (value <= Int32.MinValue)
            {
                // -2147483648 is exact in double, so only that value is Lossless and anything
                // lower clamps with Overflow.
                result = Int32.MinValue;
                return (value == Int32.MinValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else
            {
                // Only values strictly inside the range get here, so the cast is defined. It
                // truncates toward zero, so 2.7 gives 2 and -2.7 gives -2, and the comparison back
                // in double reports that as LossOfPrecision.
                result = (int)value;
                return (result == value ?
                        ConversionResult.Lossless :
                        ConversionResult.LossOfPrecision);
            }
        }
        #endregion


        #region IOpConversion<int, float>

        /// <summary>
        /// Converts <paramref name="value" /> to its single precision value.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int32_Single"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(int value, out float result)
        {
            // Int32.MaxValue is promoted to float in this comparison and becomes 2147483648f, the
            // float that the largest ints round to. That test short-circuits before the cast back,
            // because casting 2147483648f to int is outside int range. Below that, float keeps
            // only 24 significand bits, so 16777217 is stored as 16777216f, casts back unequal and
            // reports LossOfPrecision.
            result = value;
            return (result == Int32.MaxValue ||
                    (int)result == value ?
                    ConversionResult.Lossless :
                    ConversionResult.LossOfPrecision);
        }
        #endregion


        #region IOpConversion<float, int>

        /// <summary>
		/// Converts value single-precision floating point number to a 32-bit signed integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Single_Int32"]/*' />
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "Phase 2: Code supressed as part of NIExternalCA9999070 suppression.")]
        public ConversionResult TryConvert(float value, out int result)
        {
            // Same handling as the double overload: infinities report LossOfIdentity and clamp to
            // Int32.MaxValue or Int32.MinValue, and any other flagged value gives 0.
            if (value.IsSpecialValue())
            {
                result = float.IsPositiveInfinity(value) ? Int32.MaxValue :
                         float.IsNegativeInfinity(value) ? Int32.MinValue : 0;
                return ConversionResult.LossOfIdentity;
            }
            else if (value >= Int32.MaxValue)
            {
                // Int32.MaxValue is promoted to float here and becomes 2147483648f. So every float
                // from 2^31 up lands in this branch, and only 2147483648f compares equal and
                // reports Lossless.
                result = Int32.MaxValue;
                return (value == Int32.MaxValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else if (value <= Int32.MinValue)
            {
                // -2147483648 is exact in float, so only that value is Lossless and anything lower
                // clamps with Overflow.
                result = Int32.MinValue;
                return (value == Int32.MinValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else
            {
                // The largest float below 2^31 is 2147483520, so every value reaching this cast
                // fits in int. A fractional float is truncated toward zero and reports
                // LossOfPrecision.
                result = (int)value;
                return (result == value ?
                        ConversionResult.Lossless :
                        ConversionResult.LossOfPrecision);
            }
        }

        #endregion


        #region IOpLosslessConversion<int, long>

        /// <summary>
        /// Explicit for the same reason as the other Convert methods; widening to long is always
        /// exact.
        /// </summary>
        long IOpLosslessConversion<int, long>.Convert(int value) => value;

        /// <summary>
        /// Converts <paramref name="value" /> to a 64-bit signed integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int32_Int64"]/*' />
        public ConversionResult TryConvert(int value, out long result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion


        #region IOpConversion<long, int>

        /// <summary>
        /// Converts <paramref name="value" /> to a 32-bit signed integer.
        /// </summary>
        /// <include file='DataInfrastructure.Primitives/CommonDocumentation.xml' path='CommonDocumentation/Methods/Method[@name="TryConvert_Int64_Int32"]/*' />
        public ConversionResult TryConvert(long value, out int result)
        {
            // Both bounds are compared in long, so they are exact: 2147483647L is Lossless, while
            // 2147483648L clamps to Int32.MaxValue with Overflow.
            if (value >= Int32.MaxValue)
            {
                result = Int32.MaxValue;
                return (value == Int32.MaxValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else if (value <= Int32.MinValue)
            {
                result = Int32.MinValue;
                return (value == Int32.MinValue) ? ConversionResult.Lossless : ConversionResult.Overflow;
            }
            else
            {
                // Values strictly between the bounds fit in int, so this narrowing is exact.
                result = (int)value;
                return ConversionResult.Lossless;
            }
        }
        #endregion
    }
}
