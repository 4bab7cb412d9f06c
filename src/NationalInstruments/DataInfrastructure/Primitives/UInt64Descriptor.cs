using System;
using System.Globalization;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>The <c>UInt64</c> descriptor.</summary>
    [CLSCompliant(false)]
    public struct UInt64Descriptor : IOpComparison<ulong>, IOpFormatInBase<ulong>, IOpNumeric<ulong>, IOpBounded<ulong>, IOpDigitPosition<ulong>,
        IOpBitwise<UInt64>, IOpAddition<UInt64, UInt64>, IOpSubtraction<UInt64, UInt64>, IOpMultiplication<UInt64, UInt64>, IOpScalarMultiplication<UInt64>,
        IOpDivision<UInt64, UInt64>, IOpRatio<ulong>, IOpPower<UInt64, double>, IOpConversion<UInt64, string>, IOpLosslessConversion<UInt64, UInt64>,
        IOpConversion<UInt64, double>, IOpConversion<Double, UInt64>, IOpConversion<UInt64, Single>, IOpConversion<Single, UInt64>, IOpConversion<UInt64, Int64>, IOpConversion<Int64, UInt64>
    {
        /// <summary>
        /// These are kept as constants so that BitCount, MaxValue and AllBits share one definition.
        /// For an unsigned type, the value with all bits set is also the largest value.
        /// </summary>
        private const int BitCountValue = 64;
        private const ulong AllBitsValue = UInt64.MaxValue;

        /// <summary>
        /// This names the descriptor itself, not a value; use the ToString overloads to format
        /// numbers.
        /// </summary>
        public override string ToString() => "UInt64Descriptor";

    #region Comparison

        /// <summary>Compares two numbers.</summary>
        /// <param name="left">The left-hand side of the comparison.</param>
        /// <param name="right">The right-hand side of the comparison.</param>
        /// <returns>A negative number if <paramref name="left"/>&lt;<paramref name="right"/>, zero if <paramref name="left"/>=<paramref name="right"/>, and a
        /// positive number otherwise.</returns>
        public int Compare(ulong left, ulong right) => left.CompareTo(right);

        /// <summary>Checks if the specified value is defined in the domain.</summary>
        /// <param name="value">The number to check.</param>
        /// <returns>Returns <c>true</c> if <paramref name="value"/> is defined in the domain; <c>false</c> otherwise.</returns>
        /// <remarks>Values for which this returns <c>true</c> are guaranteed to be valid input values for <see cref="ToString(ulong,string,IFormatProvider)"/> and
        /// <see cref="IOpComparison{T}.Compare"/>.</remarks>
        public bool IsDefined(ulong value) => true;

        /// <summary>Checks whether the specified value is an infinite value in the domain.</summary>
        /// <param name="value">The number to check.</param>
        /// <returns>Returns <c>true</c> if <paramref name="value"/> is an infinite value.
        ///          <para>Returns <c>false</c> if all of the following are true:</para><list type="bullet"><item><description><paramref name="value"/>
        /// is finite.</description></item><item><description><paramref name="value"/> is not a special value.</description>
        ///          </item>
        ///          </list>
        /// </returns>
        public bool IsInfinite(ulong value) => false;

#endregion

#region Formatting

        /// <summary>Returns the standard round-trip floating point format specifier.</summary>
        /// <value>Returns the value that will round-trip a floating point value from double to string and back.</value>
        /// <remarks>By default, the default formatting when converting from floating point to string (using either
        /// <see cref="ToString(UInt64,string,IFormatProvider)"/> or <see cref="Object.ToString"/>) does not round-trip.  The value of this property should be
        /// passed in as the <c>format</c> argument to <see cref="ToString(UInt64,string,IFormatProvider)"/>, as the format string in a composite format
        /// string, or as the output of <see cref="IFormattable.ToString"/> acting on a <see cref="DataValue"/>.</remarks>
        public string RoundTripFormat => "g";

        /// <summary>Converts a number to its string representation.</summary>
        /// <param name="value">The number to convert.</param>
        /// <param name="format">The format to use, or <c>null</c> to use the default format.</param>
        /// <param name="formatProvider">A provider that supplies culture-specific formatting information, or <c>null</c> to use the default.</param>
        /// <returns>The string representation of <paramref name="value"/> with the specified format and culture information</returns>
        /// <remarks>Note that singles and doubles do not round-trip under the default format.  If you wish to format a value so that it round-trips to a
        /// single or a double, you can pass the value of the <see cref="RoundTripFormat"/> property as the <c>format</c> argument.</remarks>
        public string ToString(ulong value, string format, IFormatProvider formatProvider) => value.ToString(format, formatProvider);

        /// <inheritdoc cref="ToString(UInt64,String,IFormatProvider)"/>
        /// <param name="result"><para>On successful return, contains the parsed value.</para>
        /// <para>On error, contains an unspecified value.</para></param>
        /// <returns><c>true</c> if <paramref name="input"/> was parsed successfully; <c>false</c> otherwise.</returns>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out ulong result) => UInt64.TryParse(input, NumberStyles.Any, formatProvider, out result);

        /// <inheritdoc cref="ToString(UInt64,String,IFormatProvider)"/>
        /// <param name="input">The input string to parse.</param>
        /// <returns>The parsed value.</returns>
        /// <exception cref="FormatException"><paramref name="input"/> was not in a valid format.</exception>
        /// <exception cref="OverflowException"><paramref name="input"/> was not representable by this type.</exception>
        public ulong Parse(string input, string format, IFormatProvider formatProvider) => UInt64.Parse(input, NumberStyles.Any, formatProvider);

        /// <inheritdoc cref="ToString(UInt64,String,IFormatProvider)" />
        /// <param name="toBase">Base to convert into.</param>
        /// <returns>The string representation of <paramref name="value"/> in the specified base with the specified format and culture information.</returns>
        public string ToString(ulong value, int toBase, IFormatProvider formatProvider)
        {
            // Base 10 is handled separately because the signed cast below would print values above
            // Int64.MaxValue with a minus sign. The unsigned ToString keeps them positive and
            // applies the provider's culture.
            if (toBase == 10) return value.ToString(formatProvider);
            // For bases other than 10, the value is reinterpreted as a signed long so that
            // Convert.ToString can take it. Convert writes non-decimal bases as the raw two's
            // complement bits, so large values keep their unsigned digits: UInt64.MaxValue in base
            // 16 is "ffffffffffffffff". Convert accepts only bases 2, 8, 10 and 16. Letters come
            // out in lower case, and the format provider is not used on this path.
            return Convert.ToString((long) value, toBase);
        }

        /// <inheritdoc cref="ToString(UInt64,Int32,IFormatProvider)"/>
        /// <param name="input">The input string to parse.</param>
        /// <param name="result">
        /// <para>On successful return, contains the parsed value.</para>
        /// <para>On error, contains <c>0</c>.</para>
        /// </param>
        /// <returns><c>true</c> if <paramref name="input"/> was parsed successfully; <c>false</c> otherwise.</returns>
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out ulong result)
        {
            // Any exception other than the three caught below still propagates to the caller.
            try
            {
                result = Parse(input, fromBase, formatProvider);
                return true;
            }
            catch (FormatException)
            {
                // Every failure path sets result to 0, so the out value is always defined.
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
                // ArgumentException is caught as well because Convert.ToUInt64 throws it for a
                // base other than 2, 8, 10 or 16.
                result = 0;
                return false;
            }
        }

        /// <inheritdoc cref="ToString(UInt64,Int32,IFormatProvider)"/>
        /// <param name="input">The input string to parse.</param>
        /// <returns>The parsed value.</returns>
        /// <exception cref="FormatException"><paramref name="input"/> was not in a valid format.</exception>
        /// <exception cref="OverflowException"><paramref name="input"/> was not representable by this type.</exception>
        public ulong Parse(string input, int fromBase, IFormatProvider formatProvider)
        {
            // Only Convert's rules apply here. The format provider is ignored, and the parse does
            // not depend on culture. Digits beyond the ulong range throw OverflowException.
            return Convert.ToUInt64(input, fromBase);
        }

    #endregion

    #region Numeric properties

        /// <summary>Gets the additive identity, <c>0</c>, which is also referred to as the smallest non-negative value.</summary>
        /// <value>Returns <c>0</c>.</value>
        public ulong Zero => 0;

        /// <summary>Gets the multiplicative identity, <c>1</c>.</summary>
        /// <value>Returns <c>1</c>.</value>
        public ulong One => 1;

        /// <summary>Gets the smallest positive finite value.</summary>
        /// <value>Returns <c>1</c>.</value>
        public ulong SmallestPositiveValue => 1;

        /// <summary>Gets the largest finite value.</summary>
        /// <value>Returns <see cref="System.UInt64.MaxValue"/>.</value>
        public ulong MaxValue => AllBitsValue;

        /// <summary>Gets the smallest finite value.</summary>
        /// <value>Returns <c>0</c>.</value>
        public ulong MinValue => 0;

        /// <summary>Gets the position of the 10<sup>th</sup> power digit in the integral portion of the number.</summary>
        /// <param name="value">The value to get the position for.</param>
        /// <returns>The largest n such that value >= 10<sup>n</sup>, or Int32.MinValue is the value is less than 1.</returns>
        public int GetLargestIntegralDigitPosition(ulong value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }

        /// <summary>Gets the largest fractional digit position for the specified value.</summary>
        /// <param name="value">The input number, the largest fractional digit position of which is requested.</param>
        /// <returns>Returns <c>0</c> if the type is not a floating-point type. Otherwise, returns a negative number if the largest fractional digit position
        /// is not
        ///          defined.
        ///          <para>Otherwise, returns the smallest n such that 10<sup>n</sup><paramref name="value"/> is an integer.</para>
        /// </returns>
        public int GetLargestFractionalDigitPosition(ulong value) => 0;

        /// <summary>Gets the total number of bits used to store an element of this domain.</summary>
        /// <value>Returns <c>64</c>.</value>
        public int BitCount => BitCountValue;

        /// <summary>Gets a value of <see cref="UInt64"/> that has all the significant bits turned on.</summary>
        /// <value>Returns <see cref="UInt64.MaxValue"/>.</value>
        public ulong AllBits => AllBitsValue;

    #endregion

    #region Bitwise numeric operations

        #region Bit-shifting operations

        /// <summary>Shifts all the bits in the specified value to the left by the specified number of bits. Bits rotated out of the left side of the operand are
        /// discarded and
        ///          replaced with zeroes in the right side.</summary>
        /// <param name="value">The value to shift.</param>
        /// <param name="amount">The number of places to shift <paramref name="value"/> to the left.</param>
        /// <returns>The new value resulting from the shift.</returns>
        public ulong ShiftLeft(ulong value, int amount) => value << amount;

        /// <summary>Shifts all the bits in the specified value to the right by the specified number of bits. Bits rotated out of the right side of the operand
        /// are
        ///          discarded and replaced with zeroes on the left side.
        ///          <para>Equivalent to computing a logical/unsigned right shift.</para>
        /// </summary>
        /// <param name="value">The value to shift.</param>
        /// <param name="amount">The number of places to shift <paramref name="value"/> to the right.</param>
        /// <returns>The new value resulting from the shift.</returns>
        public ulong ShiftRight(ulong value, int amount) => value >> amount;

        #endregion

        #region Logical operators

        /// <summary>Computes the bitwise logical NOT operator on the specified value.</summary>
        /// <remarks>May be computed as <c>left ^ AllBits</c>.</remarks>
        /// <param name="value">The value for which to compute the logical NOT.</param>
        /// <returns>The new value resulting from the logical NOT.</returns>
        public ulong Not(ulong value) => ~value;

        /// <summary>Computes the bitwise logical AND operator on the specified values.</summary>
        /// <param name="left">The left-hand side of the logical AND.</param>
        /// <param name="right">The right-hand side of the logical AND.</param>
        /// <returns>The new value resulting from the logical AND.</returns>
        public ulong And(ulong left, ulong right) => left & right;

        /// <summary>Computes the bitwise logical OR operator on the specified values.</summary>
        /// <param name="left">The left-hand side of the logical OR.</param>
        /// <param name="right">The right-hand side of the logical OR.</param>
        /// <returns>The new value resulting from the logical OR.</returns>
        public ulong Or(ulong left, ulong right) => left | right;

        /// <summary>Computes the bitwise logical XOR operator on the specified values.</summary>
        /// <param name="left">The left-hand side of the logical XOR.</param>
        /// <param name="right">The right-hand side of the logical XOR.</param>
        /// <returns>The new value resulting from the logical XOR.</returns>
        public ulong Xor(ulong left, ulong right) => left ^ right;

        #endregion

    #endregion

    #region Numeric operations

        /// <summary>Adds two numbers.</summary>
        /// <remarks>Analogous to addition on real numbers.</remarks>
        /// <param name="value">The augend.</param>
        /// <param name="offset">The addend.</param>
        /// <returns>The sum.</returns>
        public ulong Add(ulong value, ulong offset) => value + offset;

        /// <summary>Subtracts one number from another.</summary>
        /// <remarks>Analogous to subtraction on real numbers.</remarks>
        /// <param name="value">The minuend.</param>
        /// <param name="offset">The subtrahend.</param>
        /// <returns>The difference.</returns>
        public ulong Subtract(ulong value, ulong offset) => value - offset;

        /// <summary>Computes the difference between two values.</summary>
        /// <param name="left">The left-hand side of the subtraction; operand to subtract from.</param>
        /// <param name="right">The right-hand side of the subtraction; operand to subtract.</param>
        /// <returns>The difference of <paramref name="left"/> and <paramref name="right"/>.</returns>
        public ulong Difference(ulong left, ulong right) => left - right;

        /// <summary>Multiplies two numbers.</summary>
        /// <remarks>Treats the specified number <paramref name="value"/> as having zero decimal digits.</remarks>
        /// <param name="value">The number to scale.</param>
        /// <param name="factor">The amount by which to scale.</param>
        /// <returns>The product.</returns>
        public ulong Multiply(ulong value, UInt64 factor) => value * factor;

        /// <summary>Scales a given number.</summary>
        /// <remarks><para>Performs a lossless conversion, if possible using the type's inherent representation. Otherwise, uses the best approximation
        /// possible.</para>
        ///          <para>Treats the specified number <paramref name="value"/> as having zero decimal digits.</para>
        ///          <para>If <paramref name="value"/> is too large to be represented in this type, returns <see cref="MaxValue"/>. If it is too small, returns
        ///          <see cref="MinValue"/>.</para>
        /// </remarks>
        /// <param name="value">The number to scale.</param>
        /// <param name="factor">The amount by which to scale.</param>
        /// <returns>The scaled value.</returns>
        public ulong Multiply(ulong value, double factor)
        {
            UInt64 product;
            // The conversion result is dropped here. Out-of-range products come back saturated to
            // 0 or MaxValue, and fractional products come back rounded, with nothing to tell the
            // caller.
            TryMultiply(value, factor, out product);
            return product;
        }

        /// <summary>Attempts to scale a given number.</summary>
        /// <remarks><para>Performs a lossless conversion, if possible using the type's inherent representation. Otherwise, uses the best approximation
        /// possible.</para>
        ///          <para>Treats the specified number <paramref name="value"/> as having zero decimal digits.</para>
        ///          <para>If <paramref name="value"/> is too large to be represented in this type, <paramref name="product"/> returns <see cref="MaxValue"/> and this
        ///          returns <see cref="ConversionResult.LossOfRange"/>. If it is too small, <paramref name="product"/> returns <see cref="MinValue"/> and this
        ///          returns <see cref="ConversionResult.LossOfRange"/>.</para>
        /// </remarks>
        /// <param name="value">The number to scale.</param>
        /// <param name="factor">The amount by which to scale.</param>
        /// <param name="product"><para>On successful return, contains the scaled value.</para>
        ///          <para>On error, contains <see cref="Zero"/>.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.LossOfIdentity</c> if <paramref name="value"/> is not a number.</para>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still
        /// the closest
        ///          representable value to its inherent representation.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="product"/>
        ///          contains the maximum or minimum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryMultiply(ulong value, double factor, out ulong product)
        {
            // The ulong operand is promoted to double, so operands above 2^53 can lose low bits
            // before scaling. A negative factor gives a negative product, which saturates to 0
            // with LossOfRange. Zero times an infinite factor yields NaN.
            var intermediate = value * factor;
            var result = TryConvert(intermediate, out product);
            // On LossOfPrecision the first conversion truncated, so the product is converted again
            // after rounding. For example, 3 * 0.5 = 1.5 truncates to 1 but rounds to 2.
            // Math.Round rounds halves to even, so 5 * 0.5 = 2.5 gives 2. The returned code still
            // comes from the first, unrounded attempt, so callers see LossOfPrecision together
            // with the rounded product.
            if (result == ConversionResult.LossOfPrecision) TryConvert(Math.Round(intermediate), out product);
            return result;
        }

        /// <summary>Computes the integer quotient of the supplied values.</summary>
        /// <param name="value">The dividend.</param>
        /// <param name="factor">The divisor.</param>
        /// <returns>The quotient.</returns>
        public ulong Divide(ulong value, UInt64 factor) => value / factor;

        /// <summary>Computes the integer remainder of the supplied values.</summary>
        /// <param name="value">The dividend.</param>
        /// <param name="factor">The divisor.</param>
        /// <returns>The remainder.</returns>
        public ulong Remainder(ulong value, UInt64 factor) => value % factor;

        /// <summary>Computes the result of dividing one number by another.</summary>
        /// <remarks>Performs this type's arithmetic.</remarks>
        /// <param name="left">The left-hand side of the division; the dividend.</param>
        /// <param name="right">The right-hand side of the division; the divisor.</param>
        /// <returns>The ratio of the two values.</returns>
        public double Ratio(ulong left, ulong right) => CommonDescriptorOperations.Ratio(left, right);

        /// <summary>Gets the base-2 logarithm.</summary>
        /// <value>Returns <c>2</c>.</value>
        public double Base2 => 2.0;

        /// <summary>Gets the natural logarithm base.</summary>
        /// <value>Returns Euler's number, <c>e</c>.</value>
        public double BaseE => Math.E;

        /// <summary>Gets the base-10 logarithm.</summary>
        /// <value>Returns <c>10</c>.</value>
        public double Base10 => 10.0;

        /// <summary>Computes the logarithm of a number in a given base.</summary>
        /// <remarks>The result of the computation is limited by the inherent precision of the underlying representation, so inputs that are inherently
        /// representable
        ///          exactly may not have inherently representable logarithms.</remarks>
        /// <param name="logBase">The logarithm base to use.</param>
        /// <param name="value">The input.</param>
        /// <returns>The logarithm of <paramref name="value"/> under base <paramref name="logBase"/>.</returns>
        public double Logarithm(double logBase, ulong value) => Math.Log(value, logBase);

        /// <summary>Computes the value of a number raised to a given power.</summary>
        /// <remarks><para>The result of the computation is limited by the lower of the exponent-base's inherent precision or this type's inherent
        /// precision, so inputs that
        ///          are inherently representable exactly may not have representable results (particularly when the power is non-integral or
        ///          very large).</para>
        ///          <para>If
        ///          <paramref name="logBase"/> is too large to be represented in this type, returns <see cref="MaxValue"/>. If it is too small, returns
        ///          <see cref="MinValue"/>, though in all these cases, note the limitation in the previous paragraph.</para>
        /// </remarks>
        /// <param name="logBase">The base to which to raise (like base-2 for computing exponential functions).</param>
        /// <param name="power">The power to which to raise the base.</param>
        /// <returns><paramref name="logBase"/> raised to the <paramref name="power"/> power.</returns>
        public ulong Power(double logBase, double power)
        {
            // The power is computed in double, so results above 2^53 are approximations. Power(2,
            // 64) is exactly 2^64 and converts to MaxValue. A negative result such as Power(-2, 3)
            // = -8 saturates to 0.
            var intermediate = Math.Pow(logBase, power);
            ulong result;
            var resultCode = TryConvert(intermediate, out result);
            // This is the same rounding step as in TryMultiply: a non-integral result is rounded
            // half to even instead of truncated. For example, Power(10, 0.5) ≈ 3.16 gives 3, and
            // Power(2, -1) = 0.5 gives 0. The conversion code is not returned, so saturation is
            // silent.
            if (resultCode == ConversionResult.LossOfPrecision) TryConvert(Math.Round(intermediate), out result);
            return result;
        }

    #endregion

    #region Conversion

        #region Inbound conversion

        /// <summary>Attempts to losslessly convert the specified value to a string.</summary>
        /// <param name="value">The input value.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains an unspecified value.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.LossOfIdentity</c> if <paramref name="value"/> is not a number.</para>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// </returns>
        public ConversionResult TryConvert(ulong value, out string result)
        {
            // A null format and provider mean the general format in the current culture. Every
            // ulong formats exactly, so this is always Lossless.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <summary>Converts the specified value from string to <see cref="UInt64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains <see cref="Zero"/>.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.LossOfIdentity</c> if <paramref name="value"/> is not a well-formed number.</para>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still
        /// the closest
        ///          representable value to its inherent representation.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="result"/> contains the
        /// maximum or minimum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryConvert(string value, out ulong result)
        {
            // Parsing uses NumberStyles.Any with the current culture, since both format and
            // provider are null, so thousands separators and currency symbols are accepted. Any
            // failed parse, including a number outside the ulong range, reports LossOfIdentity and
            // leaves result at 0.
            if (!TryParse(value, null, null, out result)) return ConversionResult.LossOfIdentity;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// This is the explicit implementation of the identity conversion; the value is returned
        /// unchanged.
        /// </summary>
        ulong IOpLosslessConversion<ulong, ulong>.Convert(ulong value) => value;

        /// <summary>Converts the specified value from <see cref="UInt64"/> to <see cref="UInt64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains <see cref="Zero"/>.</para>
        /// </param>
        /// <returns>Always returns <see cref="ConversionResult.Lossless"/>.</returns>
        public ConversionResult TryConvert(ulong value, out UInt64 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>Converts the specified value from <see cref="UInt64"/> to the domain of <see cref="Double"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains 0.0 or a special value.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still the
        /// closest
        ///          representable value to its inherent representation.</para>
        /// </returns>
        public ConversionResult TryConvert(UInt64 value, out double result)
        {
            result = value;
            // (double)MaxValue rounds up to 2^64, which is outside the ulong range. A value that
            // rounds up to it is therefore matched by the first test before the cast back is
            // evaluated. Below that, the round trip shows whether bits were dropped: 2^53 + 1 =
            // 9007199254740993 becomes 9007199254740992, casts back unequal, and reports
            // LossOfPrecision.
            return result == (double) MaxValue || (ulong) result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>Converts the specified value from <see cref="Double"/> to <see cref="UInt64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains <see cref="Zero"/>.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.LossOfIdentity</c> if <paramref name="value"/> is not a number.</para>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still
        /// the closest
        ///          representable value to its inherent representation.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="result"/> contains the
        /// maximum or minimum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryConvert(Double value, out UInt64 result)
        {
            if (value.IsSpecialValue())
            {
                // Positive infinity saturates to all bits set, since -1L reinterpreted as ulong is
                // UInt64.MaxValue. Negative infinity and any other special value give 0. Every
                // special value reports LossOfIdentity, even when the result saturates.
                result = (UInt64) (Double.IsPositiveInfinity(value) ? -1L : Double.IsNegativeInfinity(value) ? 0L : 0L);
                return ConversionResult.LossOfIdentity;
            }

            // MaxValue is promoted to double here, that is 2^64. This catches every double too
            // large for ulong before the cast below, because an unchecked cast of an out-of-range
            // double has no defined result. Exactly 2^64 counts as Lossless and still maps to
            // MaxValue, while 1e20 saturates with LossOfRange.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return (value == (double) MaxValue) ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            // Any negative input saturates to 0 with LossOfRange. Both 0.0 and -0.0 compare equal
            // to 0 and are Lossless. Fractions between 0 and 1 fall through to the cast.
            if (value <= MinValue)
            {
                result = MinValue;
                return (value == MinValue) ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            // The cast truncates toward zero, so 2.7 gives 2 and 0.5 gives 0. The comparison
            // promotes result back to double and reports LossOfPrecision for any dropped fraction.
            // Callers that want rounding, such as TryMultiply and Power, round and convert again.
            result = (UInt64) value;
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>Converts the specified value from <see cref="UInt64"/> to the domain of <see cref="Single"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains 0.0 or a special value.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still
        /// the closest
        ///          representable value to its inherent representation.</para>
        /// </returns>
        public ConversionResult TryConvert(UInt64 value, out Single result)
        {
            result = value;
            // This is the same pattern in single precision, where only 24 significand bits
            // survive: 16777217 converts to 16777216 and reports LossOfPrecision. (float)MaxValue
            // is also 2^64, which ulong cannot hold, hence the first test comes before the cast
            // back.
            return result == (float) MaxValue || (ulong) result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>Converts the specified value from <see cref="Single"/> to <see cref="UInt64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains <see cref="Zero"/>.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.LossOfIdentity</c> if <paramref name="value"/> is not a number.</para>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfPrecision</c> if <paramref name="value"/> is not representable without losing identity, but the result is still
        /// the closest
        ///          representable value to its inherent representation.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="result"/> contains the
        /// maximum or minimum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryConvert(Single value, out UInt64 result)
        {
            if (value.IsSpecialValue())
            {
                // This is the same saturation as the double overload: positive infinity gives all
                // bits set, and every other special value gives 0, all reported as LossOfIdentity.
                result = (UInt64) (Single.IsPositiveInfinity(value) ? -1L : Single.IsNegativeInfinity(value) ? 0L : 0L);
                return ConversionResult.LossOfIdentity;
            }

            // MaxValue is promoted to the float 2^64 here, so this guards the cast below in the
            // same way as the double overload does.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return (value == (float) MaxValue) ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            if (value <= MinValue)
            {
                result = MinValue;
                return (value == MinValue) ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            result = (UInt64) value;
            // The explicit float cast makes the comparison happen in single precision. Any
            // fraction dropped by the truncating cast makes the two sides unequal.
            return ((float) result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>Converts the specified value from <see cref="UInt64"/> to the domain of <see cref="Int64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains <see cref="MaxValue"/>.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="result"/> contains the
        /// maximum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryConvert(UInt64 value, out Int64 result)
        {
            // The check comes before the cast because an unchecked cast of a value at or above
            // 2^63 wraps to a negative number. Here it saturates instead: 2^63 gives
            // 9223372036854775807 with LossOfRange.
            if (value > Int64.MaxValue)
            {
                result = Int64.MaxValue;
                return ConversionResult.LossOfRange;
            }
            result = (Int64) value;
            return ConversionResult.Lossless;
        }

        /// <summary>Converts the specified value from <see cref="Int64"/> to <see cref="UInt64"/>.</summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result"><para>On successful return, contains the converted value.</para>
        ///          <para>On error, contains 0.</para>
        /// </param>
        /// <returns>
        /// <para><c>ConversionResult.Lossless</c> if <paramref name="value"/> is exactly representable without losing identity.</para>
        /// <para><c>ConversionResult.LossOfRange</c> if <paramref name="value"/> magnitude exceeds this type's range. If so, <paramref name="result"/> contains the
        /// maximum value as appropriate for the lossless conversion.</para>
        /// </returns>
        public ConversionResult TryConvert(Int64 value, out UInt64 result)
        {
            // Negatives saturate to 0 rather than wrapping; -1 would otherwise become
            // UInt64.MaxValue.
            if (value < 0)
            {
                result = 0;
                return ConversionResult.LossOfRange;
            }
            result = (UInt64) value;
            return ConversionResult.Lossless;
        }

        #endregion

    #endregion
    }
}
