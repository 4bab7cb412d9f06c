#pragma warning disable 1591
using System;
using System.Globalization;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Operations on Boolean values.
    /// </summary>
    public struct BooleanDescriptor :
		IOpComparison<bool>,
		IOpFormatInBase<bool>,
		IOpNumeric<bool>,
		IOpBounded<bool>,
		IOpDigitPosition<bool>,
		IOpBitwise<bool>,
		IOpAddition<bool, bool>,
		IOpSubtraction<bool, bool>,
		IOpMultiplication<bool, bool>,
		IOpScalarMultiplication<bool>,
		IOpDivision<bool, bool>,
		IOpRatio<bool>,
		IOpConversion<bool, string>,
		IOpLosslessConversion<bool, bool>,
		IOpLosslessConversion<bool, double>,
		IOpConversion<double, bool>,
		IOpLosslessConversion<bool, float>,
		IOpConversion<float, bool>,
		IOpLosslessConversion<bool, sbyte>,
		IOpConversion<sbyte, bool>,
		IOpLosslessConversion<bool, byte>,
		IOpConversion<byte, bool>
    {
		const bool minValue = false;
		const bool maxValue = true;
        const string roundTripFormat = "r";
        /// <summary>
        /// This serves as the bit count and as the largest integer round-trip parsing accepts, so
        /// only 0 and 1 parse.
        /// </summary>
        const int numericBase = 1;
        const bool allBits = true;

		static byte Convert(bool value)
		{
			if (value)
				return 1;
			return 0;
		}

		/// <summary>
		/// This is a 0.5 threshold: 0.5 gives true, 0.49 gives false, and negatives give false. Int
		/// and byte arguments also bind here through implicit widening.
		/// </summary>
		static bool Convert(double value)
		{
			if (value >= 0.5)
				return true;
			return false;
		}

		#region Common

		public override string ToString()
        {
            return "BooleanDescriptor";
        }

		#endregion

		#region Comparison

        /// <summary>
        /// Compares two Boolean values and returns an indication of their relative values.
        /// </summary>
        /// <param name="left">One Boolean value</param>
        /// <param name="right">The Boolean value to compare with left</param>
        /// <returns>A signed number indicating the relative values of left and right.</returns>
        public int Compare(bool left, bool right)
        {
			// False orders before true.
			return left.CompareTo(right);
        }

		#endregion Comparison

		#region Bounded

        /// <summary>
        /// Returns whether value is a usable number.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>Whether it's a usable number.</returns>
        public bool IsDefined(bool value)
        {
            return true;
        }

        /// <summary>
        /// Returns whether value is an infinite number. This is always false
        /// for Boolean.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>Whether it's an infinite number.</returns>
        public bool IsInfinite(bool value)
        {
            return false;
        }

		#endregion

		#region FormatInBase

		/// <summary>
		/// A null format counts as round-trip, so default formatting writes "0" or "1" rather than
		/// "True" or "False".
		/// </summary>
		static bool IsRoundTripFormat(string format)
        {
            return (format == null
                || format.OrdinalEqual(roundTripFormat));
        }

		static bool TryFormat(bool value, string format, IFormatProvider formatProvider, out string formattedValue)
		{
			bool isRoundTripFormat = IsRoundTripFormat(format);
			if (isRoundTripFormat)
			{
				var numericValue = Convert(value);
				formattedValue = numericValue.ToString(formatProvider);
			}
			else
				formattedValue = null;
			return isRoundTripFormat;
		}

		static bool TryParseRoundTrip(string input, string format, IFormatProvider formatProvider, out bool result)
		{
			bool isRoundTripFormat = IsRoundTripFormat(format);
			int numericValue;
			// NumberStyles.Any also accepts surrounding whitespace and a sign, such as " +1 ".
			if (isRoundTripFormat
				&& Int32.TryParse(input, NumberStyles.Any, formatProvider, out numericValue)
				&& numericValue >= 0
				&& numericValue <= numericBase)
			{
                // The int binds to Convert(double), so 1 gives true and 0 gives false.
                result = Convert(numericValue);
				return true;
			}
			else
			{
				result = false;
				return false;
			}
		}

        /// <summary>
        /// Gets the format string that is the most appropriate format for round-trip serialization.
        /// </summary>
        public string RoundTripFormat
        {
            get { return roundTripFormat; }
        }

        /// <summary>
        /// Formats a value according to a format provider.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="format">A standard format or null to use the default format.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <returns>The formatted value.</returns>
        public string ToString(bool value, string format, IFormatProvider formatProvider)
        {
			string result;
			if (!TryFormat(value, format, formatProvider, out result))
				result = value.ToString(formatProvider);
			return result;
        }

        /// <summary>
        /// Parses a string according to a format provider.
        /// </summary>
        /// <param name="input">The string to parse.</param>
        /// <param name="format">A standard format or null to use the default format.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <returns>The value which was parsed.</returns>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out bool result)
        {
			if (!TryParseRoundTrip(input, format, formatProvider, out result))
				return bool.TryParse(input, out result);
			return true;
        }

        /// <summary>
        /// Parses a string according to a format provider.
        /// </summary>
        /// <param name="input">The string to parse.</param>
        /// <param name="format">A standard format or null to use the default format.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <returns>The value which was parsed.</returns>
        public bool Parse(string input, string format, IFormatProvider formatProvider)
        {
			bool result;
			if (!TryParseRoundTrip(input, format, formatProvider, out result))
				result = bool.Parse(input);
            return result;
        }

        /// <summary>
        /// Formats a value as a string in a specified base.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="toBase">The base to use.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <returns>The formatted value.</returns>
        /// <remarks>
        /// Currently bases cannot be less than 2.
        /// </remarks>
        public string ToString(bool value, int toBase, IFormatProvider formatProvider)
        {
            Validation.GuardParam(toBase, "toBase").Satisfies(toBase >= 2, "Numeric base cannot be less than 2.");
            // Every base of 2 or more writes 0 and 1 the same way, so the base is only validated.
            return this.ToString(value, roundTripFormat, formatProvider);
        }

        /// <summary>
        /// Parses a string in a specified base.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="fromBase">The base to use.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <param name="result">When the method returns, contains the parsed value.</param>
        /// <returns>True if parsing succeeded; otherwise false.</returns>
        /// <remarks>
        /// Currently bases cannot be less than 2.
        /// </remarks>
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out bool result)
        {
            Validation.GuardParam(fromBase, "fromBase").Satisfies(fromBase >= 2, "Numeric base cannot be less than 2.");
			// Only 0 and 1 are accepted here; there is no fallback to "True" or "False".
			return TryParseRoundTrip(input, roundTripFormat, formatProvider, out result);
        }

        /// <summary>
        /// Parses a string in a specified base.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="fromBase">The base to use.</param>
        /// <param name="formatProvider">The format provider to use or null to use the current culture's format.</param>
        /// <returns>The parsed value.</returns>
        /// <exception cref="FormatException">The input string is not in an acceptable format.</exception>
        /// <remarks>
        /// Currently bases cannot be less than 2.
        /// </remarks>
        public bool Parse(string input, int fromBase, IFormatProvider formatProvider)
        {
            bool result;
            if (!TryParse(input, fromBase, formatProvider, out result))
                throw ExceptionBuilderBase.Format();
            return result;
        }

		#endregion
		#region NumericConstants

        /// <summary>
        /// The zero value for the this numeric descriptor.
        /// </summary>
        public bool Zero
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the value equivalent to 1 in this numeric descriptor or
        /// the closest value to 1 that's possible if the value 1 is not
        /// directly representable.
        /// </summary>
        public bool One
        {
            get { return true; }
        }

		/// <summary>
		/// The smallest positive value that is greater than zero.
		/// </summary>
		public bool SmallestPositiveValue
		{
			// True is the only value greater than false.
			get { return true; }
		}

        /// <summary>
        /// Gets the maximum value, inclusive, that this type can represent.
        /// </summary>
        public bool MaxValue
        {
            get { return maxValue; }
        }

        /// <summary>
        /// Gets the minimum value, inclusive, that this type can represent
        /// when in its normalized form.
        /// </summary>
        public bool MinValue
        {
            get { return minValue; }
        }

		#endregion

		#region DigitPosition

		/// <summary>
		/// Returns the largest digit position of the integral component of the value.
		/// </summary>
		/// <param name="value">The value to examine.</param>
		/// <remarks>
		/// If less than or equal to 0, there are enough zero bits in the integral component of the
		/// value before the most significant bit such that adding those zero bits would meet or
		/// exceed the desired minimum bit width.
		/// </remarks>
		public int GetLargestIntegralDigitPosition(bool value)
		{
			// True gives 1 and false gives 0.
			return Convert(value);
		}

		/// <summary>
		/// Returns the largest digit position of the fractional component of the value.
		/// </summary>
		/// <param name="value">The value to examine.</param>
		/// <remarks>
		/// The fractional position will always be zero.
		/// </remarks>
		public int GetLargestFractionalDigitPosition(bool value)
		{
			return 0;
		}

		#endregion DigitPosition

		#region Bitwise

		/// <summary>
        /// Gets the number of bits used in this bools.
        /// </summary>
        public int BitCount
        {
            get { return numericBase; }
        }

        /// <summary>
        /// Gets whether all bits in the bool are capable of holding usable data.
        /// </summary>
        /// <value>
        /// Most numeric types only use their mantissa, but they may contain exponent
        /// bits which are not meant to hold data. Fixed-point integers typically have
        /// all bits available for data. But even some fixed-point integers may include
        /// what's known as a guard bit if they are signed. 
        /// </value>
        public bool AllBits
        {
            get { return allBits; }
        }

        /// <summary>
        /// Shifts the bits of a value to the left.
        /// </summary>
        /// <param name="value">The value to modify.</param>
        /// <param name="amount">The number of bit positions to shift.</param>
        /// <returns>The modified value.</returns>
        public bool ShiftLeft(bool value, int amount)
        {
            bool result;
			// There is only one bit, so any nonzero amount, negative included, shifts it out.
			if (value)
				result = (amount == 0);
			else
				result = false;
			return result;
		}

        /// <summary>
        /// Shifts the bits of a value to the right.
        /// </summary>
        /// <param name="value">The value to modify.</param>
        /// <param name="amount">The number of bit positions to shift.</param>
        /// <returns>The modified value.</returns>
        public bool ShiftRight(bool value, int amount)
        {
            bool result;
			if (value)
				result = (amount == 0);
			else
				result = false;
			return result;
		}

        /// <summary>
        /// Performs a bitwise NOT operation.
        /// </summary>
        /// <param name="value">The value to modify.</param>
        /// <returns>The modified value.</returns>
        public bool Not(bool value)
        {
			return !value;
		}

        /// <summary>
        /// Performs a bitwise AND operation.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>The result of the operation.</returns>
        public bool And(bool left, bool right)
        {
            return left && right;
        }

        /// <summary>
        /// Performs a bitwise OR operation.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>The result of the operation.</returns>
        public bool Or(bool left, bool right)
        {
			return left || right;
		}

		/// <summary>
		/// Performs a bitwise XOR operation.
		/// </summary>
		/// <param name="left">The left operand.</param>
		/// <param name="right">The right operand.</param>
		/// <returns>The result of the operation.</returns>
		public bool Xor(bool left, bool right)
		{
			return (left != right);
		}

		#endregion Bitwise

		#region Addition

		/// <summary>
		/// Adds a value.
		/// </summary>
		/// <param name="value">The first operand.</param>
		/// <param name="offset">The second operand.</param>
		/// <returns>The sum of left and right.</returns>
		public bool Add(bool value, bool offset)
		{
			// This is addition modulo 2: true + true gives false, with no carry.
			return value ^ offset;
		}

		#endregion Addition

		#region Subtraction

		/// <summary>
		/// Subtracts a value.
		/// </summary>
		/// <param name="value">The first operand.</param>
		/// <param name="offset">The second operand.</param>
		/// <returns>The difference between left and right.</returns>
		public bool Subtract(bool value, bool offset)
		{
			// Subtraction modulo 2 equals addition, so false - true wraps to true.
			return value ^ offset;
		}

		/// <summary>
		/// Gets the difference between two values as an unsigned value.
		/// </summary>
		/// <param name="left">The left operand.</param>
		/// <param name="right">The right operand.</param>
		public bool Difference(bool left, bool right)
		{
			return left ^ right;
		}

		#endregion Subtraction

		#region Multiplication

		/// <summary>
		/// Multiplies two values.
		/// </summary>
		/// <param name="value">The first operand.</param>
		/// <param name="factor">The second operand.</param>
		/// <returns>The product of left and right.</returns>
		public bool Multiply(bool value, bool factor)
		{
			return value && factor;
		}

		#endregion Multiplication

		#region Scale

		/// <summary>
		/// Multiplies a value by a scalar.
		/// </summary>
		/// <param name="value">The value to scale.</param>
		/// <param name="factor">The scale factor to apply.</param>
		/// <returns>The product of value and factor.</returns>
		/// <remarks>
		/// If the result exceeds the capacity of this type, this method
		/// clamps the result against the min or max value of the type
		/// of this descriptor depending if the mathematically correct
		/// product of the arguments is less than zero or greater than
		/// zero.
		/// </remarks>
		public bool Multiply(bool value, double factor)
		{
			bool product;
			// The ConversionResult is discarded; the product is rounded at 0.5.
			TryMultiply (value, factor, out product);
			return product;
		}

		/// <summary>
		/// Multiplies a value by a scalar.
		/// </summary>
		/// <param name="value">The value to scale.</param>
		/// <param name="factor">The scale factor to apply.</param>
		/// <param name="product">When the method returns, contains the scaled value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryMultiply(bool value, double factor, out bool product)
		{
			// For example, true * 0.4 gives false with LossOfPrecision, true * 3 gives true with
			// LossOfRange, and false times any finite factor gives false losslessly.
			var dblResult = Convert(value) * factor;
			return TryConvert(dblResult, out product);
		}

		#endregion Scale

		#region Division

		/// <summary>
		/// Divides one value by another one.
		/// </summary>
		/// <param name="value">The dividend.</param>
		/// <param name="factor">The divisor.</param>
		/// <returns>The quotient.</returns>
		public bool Divide(bool value, bool factor)
		{
			var left = Convert(value);
			var right = Convert(factor);
			// Both operands widen to int. A false divisor (0) throws DivideByZeroException. The
			// int quotient binds to Convert(double), so 1/1 gives true and 0/1 gives false.
			var quotient = left / right;
			return Convert(quotient);
		}

		/// <summary>
		/// Gets the remainder after dividing one value by another one.
		/// </summary>
		/// <param name="value">The dividend.</param>
		/// <param name="factor">The divisor.</param>
		/// <returns>The remainder.</returns>
		public bool Remainder(bool value, bool factor)
		{
			var left = Convert(value);
			var right = Convert(factor);
			// Any value modulo 1 is 0, so a true divisor always yields false; a false divisor
			// throws DivideByZeroException.
			var remainder = left % right;
			return Convert(remainder);
		}

		#endregion Division

		#region Quotient

		/// <summary>
		/// Gets the ratio of one value to another one.
		/// </summary>
		/// <param name="left">The left operand.</param>
		/// <param name="right">The right operand.</param>
		/// <returns>The ratio of left to right.</returns>
		/// <remarks>
		/// It differs from the division operation in that a remainder
		/// is accounted for even when the two values are integral.
		/// </remarks>
		public double Ratio(bool left, bool right)
		{
			var intLeft = Convert (left);
			var intRight = Convert(right);

			return CommonDescriptorOperations.Ratio(intLeft, intRight);
		}

		#endregion Quotient

		#region Conversion

		/// <summary>
		/// Converts a value to a string.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(bool value, out string result)
		{
			// A null format yields "0" or "1".
			result = ToString(value, null, null);
			return ConversionResult.Lossless;
		}

		/// <summary>
		/// Converts a value from a string.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(string value, out bool result)
		{
			if (!TryParse(value, null, null, out result))
				return ConversionResult.LossOfIdentity;
			return ConversionResult.Lossless;
		}

		bool IOpLosslessConversion<bool, bool>.Convert(bool value)
		{
			return value;
		}

		/// <summary>
		/// Converts a value to another value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(bool value, out bool result)
		{
			result = value;
			return ConversionResult.Lossless;
		}

		double IOpLosslessConversion<bool, double>.Convert(bool value)
		{
			return Convert(value);
		}

		/// <summary>
		/// Converts a value to a Double.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(bool value, out double result)
		{
			result = Convert(value);
			return ConversionResult.Lossless;
		}

		/// <summary>
		/// Converts a value from a Double.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(double value, out bool result)
		{
			if (value.IsSpecialValue())
			{
				result = double.IsPositiveInfinity(value);
				return ConversionResult.LossOfIdentity;
			}

			result = Convert(value);
			var bState = Convert(result);
			// The byte widens to double, so this compares numbers. For example, 1.0 is Lossless,
			// 0.3 gives false and 0.7 gives true with LossOfPrecision, and 2.0 gives true while -1
			// gives false, both with LossOfRange.
			if (value.Equals(bState))
				return ConversionResult.Lossless;
			else if (value > 0 && value < 1)
				return ConversionResult.LossOfPrecision;
			else
				return ConversionResult.LossOfRange;
		}

		float IOpLosslessConversion<bool, float>.Convert(bool value)
		{
			var dblValue = Convert(value);
			return (float)dblValue;
		}

		/// <summary>
		/// Converts a value to a Single.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(bool value, out float result)
		{
			result = Convert(value);
			return ConversionResult.Lossless;
		}

		/// <summary>
		/// Converts a value from a Single.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(float value, out bool result)
		{
			if (value.IsSpecialValue())
			{
				result = float.IsPositiveInfinity(value);
				return ConversionResult.LossOfIdentity;
			}

			result = Convert(value);
			var bState = Convert(result);
			// Same rules as the double overload: only 0 and 1 are lossless, (0, 1) loses precision
			// and anything else loses range.
			if (value.Equals(bState))
				return ConversionResult.Lossless;
			else if (value > 0 && value < 1)
				return ConversionResult.LossOfPrecision;
			else
				return ConversionResult.LossOfRange;
		}

		sbyte IOpLosslessConversion<bool, sbyte>.Convert(bool value)
		{
			var byState = Convert(value);
			return (sbyte)byState;
		}

		/// <summary>
		/// Converts a value to a SByte.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		[CLSCompliant(false)]
		public ConversionResult TryConvert(bool value, out sbyte result)
		{
			var byState = Convert(value);
			result = (sbyte)byState;
			return ConversionResult.Lossless;
		}

		/// <summary>
		/// Converts a value from a SByte.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		[CLSCompliant(false)]
		public ConversionResult TryConvert(sbyte value, out bool result)
		{
			// Only 0 and 1 are lossless. For example, -3 gives false and 5 gives true, both with
			// LossOfRange.
			var dblValue = (double)value;
			result = Convert(dblValue);
			var bState = Convert(result);
			return value == bState
				? ConversionResult.Lossless
				: ConversionResult.LossOfRange;
		}

		byte IOpLosslessConversion<bool, byte>.Convert(bool value)
		{
			return Convert(value);
		}

		/// <summary>
		/// Converts a value to a Byte.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(bool value, out byte result)
		{
			result = Convert(value);
			return ConversionResult.Lossless;
		}

		/// <summary>
		/// Converts a value from a Byte.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">When the method returns, contains the converted value.</param>
		/// <returns>The result of the operation.</returns>
		public ConversionResult TryConvert(byte value, out bool result)
		{
			// 0 and 1 are lossless; 2 through 255 give true with LossOfRange.
			var dblValue = (double)value;
			result = Convert(dblValue);
			var bState = Convert(result);
			return value == bState
				? ConversionResult.Lossless
				: ConversionResult.LossOfRange;
		}

		#endregion Conversion
	}
}
#pragma warning restore 1591
