using System;
using System.Linq;
using System.Text;
using NationalInstruments.DataInfrastructure.Descriptors;
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    // This struct implements many descriptor operations on the ValueDescriptor type UInt16.
    // This struct is not meant to be used by the user guide, and it is not meant to be 
    // instantiated by the user. It is meant to be used by codegen.
    [CLSCompliant(false)]
    public struct UInt16Descriptor :
        IOpComparison<UInt16>,
        IOpFormatInBase<UInt16>,
        IOpNumeric<UInt16>,
        IOpBounded<UInt16>,
        IOpDigitPosition<UInt16>,
        IOpBitwise<UInt16>,
        IOpAddition<UInt16, UInt16>,
        IOpSubtraction<UInt16, UInt16>,
        IOpMultiplication<UInt16, UInt16>,
        IOpScalarMultiplication<UInt16>,
        IOpDivision<UInt16, UInt16>,
        IOpRatio<UInt16>,
        IOpPower<UInt16, double>,
        IOpConversion<UInt16, String>,
        IOpLosslessConversion<UInt16, UInt16>,
        IOpLosslessConversion<UInt16, double>,
        IOpConversion<double, UInt16>,
        IOpLosslessConversion<UInt16, Single>,
        IOpConversion<Single, UInt16>,
        IOpConversion<UInt16, Int16>,
        IOpConversion<Int16, UInt16>,
        IOpLosslessConversion<UInt16, UInt32>,
        IOpConversion<UInt32, UInt16>,
        IOpLosslessConversion<UInt16, UInt64>,
        IOpConversion<UInt64, UInt16>
    {
        /// <summary>
        /// MostPositiveValue is 2^16 - 1, the same value as UInt16.MaxValue. MaxValue and AllBits
        /// both return it because all 16 bits set is the largest unsigned value.
        /// DefaultNumberStyles is what both format-based parse methods use, whatever format string
        /// the caller passes.
        /// </summary>
        private const NumberStyles DefaultNumberStyles = NumberStyles.Any;
        private const int NumberOfBits = 16;
        private const UInt16 MostPositiveValue = 65535;
        
        /// <summary>
        /// Returns the name of the type this descriptor operates on.
        /// </summary>
        public override String ToString()
        {
            return "UInt16Descriptor";
        }

        /// <summary>
        /// Compares two UInt16 values and returns an indication of their relative.
        /// </summary>
        /// <param name="left">First instance of UInt16 to compare.</param>
        /// <param name="right">Second instance of UInt16 to compare.</param>
        /// <returns>-1 if first instance of UInt16 is less than the second one, 0 if equals and 1 if greater.</returns>
        public Int32 Compare(UInt16 left, UInt16 right)
        {
            // Rely only on the sign of the result; UInt16.CompareTo makes no promise about its
            // magnitude.
            return left.CompareTo(right);
        }

        /// <summary>
        /// This method determines if an instance of UInt16 has a value defined or no value defined.
        /// </summary>
        /// <param name="value">The value to determine if it is defined or not.</param>
        /// <returns>The descriptor will alwayss return "True", since UInt16 values are always defined.</returns>
        public Boolean IsDefined(UInt16 value)
        {
            return true;
        }

        /// <summary>
        /// This method determines whether the instance of UInt16 has a value that represents infinity or not.
        /// </summary>
        /// <param name="value">Value to determine whether it represents infinity or not.</param>
        /// <returns>The descriptor will always return "False", since UInt16 cannot represent infinity.</returns>
        public Boolean IsInfinite(UInt16 value)
        {
            return false;
        }

        /// <summary>
        /// The string returned by this property will result in a format string that can be passed to 
        /// IOpFormatInBase.ToString, such that the result can be later converted to back to a value, with no
        /// precission loss.
        /// </summary>
        public String RoundTripFormat
        {
            get
            {
                // For an integer, the general format writes every digit, so parsing the text
                // returns the same value.
                return "g";
            }
        }

        /// <summary>
        /// Converts the given value to its equivalent string representation, using the culture, in base 10.
        /// The 16 bits of "value" are assumed to contain a bit that represents the sign of the number. The sign is
        /// ignored, causing the number to be interpreted as an unsigned number.
        /// </summary>
        /// <param name="value">Value to convert to string.</param>
        /// <param name="format">Format to use when converting "value" to a string.</param>
        /// <param name="formatProvider">Provider to use to format "value".</param>
        /// <returns>String representation of the UInt16 value</returns>
        public String ToString(UInt16 value, String format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Converts the string representation of a number in a specified style and culture-specific format
        /// to its UInt16 equivalent, and returns a value that indicates whether the conversion succeeded. 
        /// The contents of "result" are undefined should the conversion not succeed.
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <param name="format">Format to use for converting "input" to UInt16.</param>
        /// <param name="formatProvider">Provider to use when converting "input" to UInt16.</param>
        /// <param name="result">Output parameter that sontains the result of the conversion.</param>
        /// <returns>True if conversion succeeds, false otherwise.</returns>
        public Boolean TryParse(String input, String format, IFormatProvider formatProvider, out UInt16 result)
        {
            // The format string is not passed on; parsing always uses NumberStyles.Any with the
            // provider's culture, or the current culture when it is null. Input such as " 42 " or
            // "1e3" parses. A nonzero fractional part, or a number beyond 65535, makes the parse
            // fail.
            return UInt16.TryParse(input, DefaultNumberStyles, formatProvider, out result);
        }

        /// <summary>
        /// Converts the string representation of a number in a specified style and culture-specific format to 
        /// its UInt16 equivalent and returns it.
        /// </summary>
        /// <param name="input">The string to convert to UInt16.</param>
        /// <param name="format">Format to use for converting "input" to UInt16.</param>
        /// <param name="formatProvider">Provider to use when converting "input" to UInt16.</param>
        /// <returns>The UInt16 value that results from converting input with "formatProvider".</returns>
        public UInt16 Parse(String input, String format, IFormatProvider formatProvider)
        {
            return UInt16.Parse(input, DefaultNumberStyles, formatProvider);
        }

        /// <summary>
        /// Converts the given UInt16 "value" to its equivalent string representation, using the specified base.
        /// The 16 bits of "value" are assumed to contain a bit that represents the sign of the number. The sign is
        /// ignored, causing the number to be interpreted as an unsigned number.
        /// </summary>
        /// <param name="value">The UInt16 value to convert.</param>
        /// <param name="toBase">The base in which the input string is expressed. "toBase" must be 2, 8, 10, or 16.</param>
        /// <param name="formatProvider">Provide to use when converting.</param>
        /// <returns>The string representation of "value", in base "toBase", in a culture-specific format.</returns>
        public String ToString(UInt16 value, Int32 toBase, IFormatProvider formatProvider)
        {
            // Base 10 goes through UInt16.ToString because Convert.ToString on an Int16 in base 10
            // would print values above 32767 as negative, for example 40000 as "-25536". In bases
            // 2, 8 and 16 the cast to Int16 keeps the same 16 bits, and Convert prints that bit
            // pattern, so the digits match the unsigned value: 65535 gives "ffff" and 40000 gives
            // "9c40". Convert.ToString throws ArgumentException for any other base.
            if (toBase == 10)
                return value.ToString(formatProvider);
            else
                return Convert.ToString((Int16)value, toBase);
        }

        /// <summary>
        /// Converts the string representation of UInt16,  a specified number base, and culture-specific format to
        /// its UInt16 equivalent and returns a value that indicates whether the conversion succeeded. 
        /// The contents of "result" are undefined should the conversion not succeed.
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <param name="fromBase">Base of the number to convert.</param>
        /// <param name="formatProvider">Provider to use when converting.</param>
        /// <param name="result">Output parameter that sontains the result of the conversion.</param>
        /// <returns>True if conversion succeeds, false otherwise.</returns>
        public Boolean TryParse(String input, Int32 fromBase, IFormatProvider formatProvider, out UInt16 result)
        {
            // Only format, overflow and argument errors become a false return, and each one sets
            // result to 0. ArgumentException covers a base other than 2, 8, 10 or 16. Any other
            // exception type still propagates. A null input never gets here as a failure:
            // Convert.ToUInt16 returns 0 for null, so this method returns true with 0.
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
        /// Converts the string representation of UInt16, a specified number base, and culture-specific format to
        /// its UInt16 equivalent and returns it.
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <param name="fromBase">Base of the number to convert.</param>
        /// <param name="formatProvider">Provider to use when converting.</param>
        /// <returns>The UInt16 that results from converting input with "formatProvider". If input 
        /// is null, a UInt16 with the value "0" is returned.</returns>
        public UInt16 Parse(String input, Int32 fromBase, IFormatProvider formatProvider)
        {
            // In bases 2, 8 and 16 the digits are read as an unsigned bit pattern, so "ffff" in
            // base 16 gives 65535. In base 10 a leading minus sign, or anything above 65535,
            // throws OverflowException.
            return Convert.ToUInt16(input, fromBase);
        }

        /// <summary>
        /// The value UInt16 0.
        /// </summary>
        public UInt16 Zero
        {
            get
            {
                return (UInt16)0;
            }
        }

        /// <summary>
        /// The value UInt16 1.
        /// </summary>
        public UInt16 One
        {
            get
            {
                return (UInt16)1;
            }
        }

        /// <summary>
        /// Returns the smallest value that is positive.
        /// </summary>
        public UInt16 SmallestPositiveValue
        {
            get
            {
                // With no fractional values, 1 is the smallest step above zero. It is the same
                // value One returns.
                return (UInt16)1;
            }
        }

        /// <summary>
        /// Returns the largest positive value that a UInt16 can assume.
        /// </summary>
        public UInt16 MaxValue
        {
            get
            {
                return (UInt16)MostPositiveValue;
            }
        }

        /// <summary>
        /// Returns the smallest value that a UInt16 can assume.
        /// </summary>
        public UInt16 MinValue
        {
            get
            {
                return (UInt16)0;
            }
        }

        /// <summary>
        /// Given "value" returns the positional index to that is nearest more significant digit 
        /// on the left side of the decimal point (integer part of the number).
        /// 
        /// If value is 0, then the positional index of the least significant digit on the right side
        /// of the decimal point (fractional part) is returned.
        /// 
        /// If value has the highest digit set (MostPositiveValue), 
        /// then the positional index of the most significant digit on the left side of the decimal point (renowed as BitCount - 1)
        /// is returned.
        /// </summary>
        /// <param name="value">The value to get the nearest most significant digit.</param>
        /// <returns>An index representing the nearest digit, see summary above for more details.</returns>
        public Int32 GetLargestIntegralDigitPosition(UInt16 value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }

        /// <summary>
        /// Returns the position of the least significant digit greater than zero. The position is defined on the fractional part of the number; 
        /// therefore, this method always returns 0 for the UInt16 data type.
        /// </summary>
        /// <param name="value">The value to get the nearest most significant digit.</param>
        /// <returns>Returns 0, since UInt16 doesn't support fractional parts.</returns>
        public Int32 GetLargestFractionalDigitPosition(UInt16 value)
        {
            // An integer type has no fractional digits, so the position is fixed at 0 for every
            // input, including 0 and 65535.
            return 0;
        }

        /// <summary>
        /// The number of bits required to represent a UInt16.
        /// </summary>
        public Int32 BitCount
        {
            get
            {
                return NumberOfBits;
            }
        }

        /// <summary>
        /// A UInt16 with all its bits set.
        /// </summary>
        public UInt16 AllBits
        {
            get
            {
                return MostPositiveValue;
            }
        }

        /// <summary>
        /// Shifts the bits of a UInt16 value the specified amount of bits to the left.
        /// </summary>
        /// <param name="value">The UInt16 value to obtain the bits from.</param>
        /// <param name="amount">The amount of bits to shift "left".</param>
        /// <returns>UInt16 value with the specified shifted bits.</returns>
        public UInt16 ShiftLeft(UInt16 value, Int32 amount)
        {
            // The shift runs on the value promoted to int, and C# masks the count to its low 5
            // bits. Counts from 16 to 31 therefore push every bit out and give 0, while a count of
            // 32 acts as 0: ShiftLeft(1, 16) is 0, but ShiftLeft(1, 32) is 1. A negative count is
            // masked too, so -1 shifts by 31.
            return (UInt16)(value << amount);
        }

        /// <summary>
        /// hifts the bits of a UInt16 value the specified amount of bits to the right.
        /// </summary>
        /// <param name="value">The UInt16 value to obtain the bits from.</param>
        /// <param name="amount">The amount of bits to shift "right".</param>
        /// <returns>UInt16 value with the specified shifted bits.</returns>
        public UInt16 ShiftRight(UInt16 value, Int32 amount)
        {
            // The promoted value is never negative, so the shift fills with zeros. The count is
            // masked to 5 bits as in ShiftLeft, so ShiftRight(x, 32) returns x unchanged.
            return (UInt16)(value >> amount);
        }

        /// <summary>
        /// Returns the logical bitwise complement of a UInt16 value.
        /// </summary>
        /// <param name="value">The UInt16 value to get the logical bitwise complement from.</param>
        /// <returns>A UInt16 value guaranteed to be the logical bitwise complement of "value".</returns>
        public UInt16 Not(UInt16 value)
        {
            // The complement of the promoted int is negative, and the cast keeps only the low 16
            // bits: Not(0) is 65535 and Not(65535) is 0.
            return (UInt16)~value;
        }

        /// <summary>
        /// Returns the result of a logical bitwise AND of two UInt16 values.
        /// </summary>
        /// <param name="left">First UInt16 value to perform bitwise AND operation.</param>
        /// <param name="right">Second UInt16 value to perform bitwise AND operation.</param>
        /// <returns>Logical bitwise AND of "left" and "right".</returns>
        public UInt16 And(UInt16 left, UInt16 right)
        {
            return (UInt16)(left & right);
        }

        /// <summary>
        /// Returns the result of a logical bitwise OR of two UInt16 values.
        /// </summary>
        /// <param name="left">First UInt16 value to perform bitwise OR operation.</param>
        /// <param name="right">Second UInt16 value to perform bitwise OR operation.</param>
        /// <returns>Logical bitwise OR of "left" and "right".</returns>
        public UInt16 Or(UInt16 left, UInt16 right)
        {
            return (UInt16)(left | right);
        }

        /// <summary>
        /// Returns the result of a logical bitwise exclusive OR of two UInt16 values.
        /// </summary>
        /// <param name="left">First UInt16 value to perform exclusive OR operation.</param>
        /// <param name="right">Second UInt16 value to perform exclusive OR operation.</param>
        /// <returns>Logical exclusive bitwise OR of "left" and "right".</returns>
        public UInt16 Xor(UInt16 left, UInt16 right)
        {
            return (UInt16)(left ^ right);
        }

        /// <summary>
        /// Adds an UInt16 value to arithmetically add an offset to this UInt16 value.
        /// </summary>
        /// <param name="value">The UInt16 value that represents the base point to add the "offset".</param>
        /// <param name="offset">An UInt16 value to represent the offset used to shift the "value".</param>
        /// <returns>An UInt16 value resultant of the operation.</returns>
        public UInt16 Add(UInt16 value, UInt16 offset)
        {
            // The operands are promoted to int, and the cast back keeps the low 16 bits, so in an
            // unchecked context the sum wraps modulo 65536. For example, 65535 + 2 gives 1. Use
            // TryMultiply-style saturation elsewhere if clamping is wanted.
            return (UInt16)(value + offset);
        }

        /// <summary>
        /// Subtracts an UInt16 value to arithmetically subtract an offset to this UInt16 value.
        /// </summary>
        /// <param name="value">The UInt16 value that represents the base point to subtract the "offset".</param>
        /// <param name="offset">An UInt16 value to represent the offset used to shift the "value".</param>
        /// <returns>An UInt16 value resultant of the operation.</returns>
        public UInt16 Subtract(UInt16 value, UInt16 offset)
        {
            // The int difference can be negative, and the cast keeps its low 16 bits, so 1 - 2
            // gives 65535 in an unchecked context.
            return (UInt16)(value - offset);
        }

        /// <summary>
        /// Returns the difference between two UInt16 numbers.
        /// </summary>
        /// <param name="left">The UInt16 number to subtract from ("minuend").</param>
        /// <param name="right">The UInt16 number to subtract ("subtrahend").</param>
        /// <returns>An UInt16 number that is the left minus right.</returns>
        public UInt16 Difference(UInt16 left, UInt16 right)
        {
            // Difference wraps exactly like Subtract: Difference(0, 1) is 65535, not a negative
            // number.
            return (UInt16)(left - right);
        }

        /// <summary>
        /// Returns the product of mulitplying two UInt16 numbers.
        /// </summary>
        /// <param name="value">The UInt16 value that represents the base point to multiply the "factor".</param>
        /// <param name="factor">An UInt16 value to represent the factor used to "ampify" the "value".</param>
        /// <returns>An UInt16 value resultant of the operation.</returns>
        public UInt16 Multiply(UInt16 value, UInt16 factor)
        {
            // The product is taken modulo 65536 in an unchecked context. For example, 300 * 300 =
            // 90000 gives 24464.
            return (UInt16)(value * factor);
        }

        /// <summary>
        /// Returns the product of mulitplying an UInt16 by a "Double" factor.
        /// </summary>
        /// <param name="value">The UInt16 value that represents the base point to multiply the "factor".</param>
        /// <param name="factor">A "Double" value to represent the factor used to "ampify" the "value".</param>
        /// <returns>An UInt16 value resultant of the operation.</returns>
        public UInt16 Multiply(UInt16 value, Double factor)
        {
            // The ConversionResult is dropped, so callers get the saturated or rounded product
            // with no sign that it was clamped. For example, 1000 * 100.0 yields 65535.
            UInt16 product;
            TryMultiply(value, factor, out product);
            return product;
        }

        /// <summary>
        /// Attempts to multiply an UInt16 by a "Double" factor.
        /// </summary>
        /// <param name="value">The UInt16 value that represents the base point to multiply the "factor".</param>
        /// <param name="factor">A "Double" value to represent the factor used to "ampify" the "value".</param>
        /// <param name="product">
        /// The multiplication product resultant.
        /// It has the result of the multiplication when it can be converted to an UInt16 value without precision loss or range overflow.
        /// It will contain zero, when the operation cannot be performed.
        /// It will contain a saturated value in the event of an overflow/underflow error.
        /// It will result of the rounded multiplication when the conversion causes a loss of precision.
        /// </param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when the result can be converted without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfPrecision"/> when precision is lost but "product" contains a value which is a rounded 
        /// to the nearest integer multiplication result.
        /// <see cref="ConversionResult.LossOfRange"/> when "product" is the saturated version of the multiplication result and
        /// overflow/underflow error occurs.
        /// <see cref="ConversionResult.LossOfIdentity"/> when the result of the operation is "1.#INF" or "-1.#INF" (infinity float numbers)
        /// and cannot represent it on an UInt16 value.
        /// </returns>
        public ConversionResult TryMultiply(UInt16 value, Double factor, out UInt16 product)
        {
            // The product is formed in double, so it cannot wrap the way the integer Multiply
            // does. The status comes from the first, truncating conversion. On LossOfPrecision the
            // product is rebuilt from the rounded value, but the LossOfPrecision status is still
            // returned. Math.Round uses round-half-to-even: 3 * 0.5 = 1.5 truncates to 1 and ends
            // as 2, and 5 * 0.5 = 2.5 ends as 2. A negative product such as 3 * -1.0 saturates to
            // 0 with LossOfRange.
            Double productDouble = value * factor;
            ConversionResult conversionResult = TryConvert(productDouble, out product);
            if (conversionResult == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(productDouble), out product);

            return conversionResult;
        }

        /// <summary>
        /// Returns the quotient of dividing two UInt16 numbers.
        /// </summary>
        /// <param name="value">An UInt16 as the dividend, as in value / factor.</param>
        /// <param name="factor">An UInt16 as the divisor, as in value / factor.</param>
        /// <returns>An UInt16 numer that is the element-by-element quotient of dividing "value" by "factor".</returns>
        public UInt16 Divide(UInt16 value, UInt16 factor)
        {
            // A zero factor throws DivideByZeroException. Otherwise the quotient truncates toward
            // zero and always fits: 7 / 2 = 3.
            return (UInt16)(value / factor);
        }

        /// <summary>
        /// Returns the the remainder after dividing two UInt16 numbers.
        /// </summary>
        /// <param name="value">An UInt16 as the dividend, as in "value" % "factor".</param>
        /// <param name="factor">An UInt16 as the divisor, as in "value" % "factor".</param>
        /// <returns>An UInt16 numer that is the element-by-element remainder after of dividing "value" by "factor".</returns>
        public UInt16 Remainder(UInt16 value, UInt16 factor)
        {
            // A zero factor throws DivideByZeroException, just as in Divide.
            return (UInt16)(value % factor);
        }

        /// <summary>
        /// Returns the ratio of two UInt16 numbers.
        /// </summary>
        /// <param name="left">First UInt16 vaue in the ratio.</param>
        /// <param name="right">Second UInt16 value in the ratio.</param>
        /// <returns>A double number that represents the universally defined rates of "left" and "right".</returns>
        public Double Ratio(UInt16 left, UInt16 right)
        {
            return CommonDescriptorOperations.Ratio(left, right);
        }

        /// <summary>
        /// Returns the base 2.
        /// </summary>
        public Double Base2
        {
            get
            {
                return 2.0;
            }
        }

        /// <summary>
        /// Returns the base "e" (corresponds to the natural logarithm).
        /// </summary>
        public Double BaseE
        {
            get
            {
                return Math.E;
            }
        }

        /// <summary>
        /// Returns the base 10.
        /// </summary>
        public Double Base10
        {
            get
            {
                return 10.0;
            }
        }

        /// <summary>
        /// Returns the logarithm of an UInt16 number "value" given a base "logBase".
        /// This corresponds to log_logBase(value).
        /// </summary>
        /// <param name="logBase">Logarithmic base.</param>
        /// <param name="value">The UInt16 value at which to compute the logarithm.</param>
        /// <returns>The logarithm of an UInt16 number.</returns>
        public Double Logarithm(Double logBase, UInt16 value)
        {
            // Math.Log returns negative infinity for a value of 0. A logBase of 1 gives NaN.
            return Math.Log(value, logBase);
        }

        /// <summary>
        /// Returns "logBase" raised to the power "power", where "power" is represented as a "Double" value.
        /// This function returns logBase ^ power, if the power function value can be converted without precision loss to 
        /// an UInt16 number. It will contain zero, when the operation cannot be performed. It will contain a saturated value 
        /// in the event of an overflow/underflow error. It will result of the rounded mupltiplication when the conversion 
        /// causes a loss of precision.
        /// </summary>
        /// <param name="logBase">Logarithmic base.</param>
        /// <param name="power">Power of the logarithmic base.</param>
        /// <returns>
        /// logBase ^ power.
        /// It has the result of the multiplication when it can be converted to an UInt16 value without precision loss or range overflow.
        /// It will contain zero, when the operation cannot be performed.
        /// It will contain a saturated value in the event of an overflow/underflow error. 
        /// It will result of the rounded multiplication when the conversion causes a loss of precision.
        /// </returns>
        public UInt16 Power(Double logBase, Double power)
        {
            // The conversion and rounding rules are the same as in TryMultiply, but the status is
            // discarded. Pow(2, 16) = 65536 saturates to 65535. Pow(2, -1) = 0.5 truncates to 0,
            // and Math.Round(0.5) is still 0 under round-half-to-even.
            Double productDouble = Math.Pow(logBase, power);
            UInt16 product;
            ConversionResult conversionResult = TryConvert(productDouble, out product);
            if (conversionResult == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(productDouble), out product);
            
            return product;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to a string.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into a string.</param>
        /// <param name="result">The string representation of "value".</param>
        /// <returns>ConversionResult.Lossless</returns>
        public ConversionResult TryConvert(UInt16 value, out String result)
        {
            // A null format and provider produce the general format in the current culture, which
            // for an integer is every digit with no separators, so the text parses back through
            // TryConvert(String).
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
         }

        /// <summary>
        /// Tries to convert a string "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A string to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.
        /// <see cref="ConversionResult.LossOfIdentity"/> when "result" is NULL/empty or the string contains special characters and 
        /// cannot be converted into an UInt16 value.
        /// </returns>
        public ConversionResult TryConvert(String value, out UInt16 result)
        {
            // Passing null for the format provider means the current culture's number format
            // applies. A null or unparsable string returns LossOfIdentity, with result set to 0 by
            // UInt16.TryParse.
            if (!TryParse(value, null, null, out result))
                return ConversionResult.LossOfIdentity;

            return ConversionResult.Lossless;
        }

        /// <summary>
        /// This identity conversion is implemented explicitly because the Convert members of the
        /// lossless interfaces differ only in return type, which C# cannot overload. Callers reach
        /// them through the interface type.
        /// </summary>
        UInt16 IOpLosslessConversion<UInt16, UInt16>.Convert(UInt16 value)
        {
            return value;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to another UInt16 value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into another UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns><see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.</returns>
        public ConversionResult TryConvert(UInt16 value, out UInt16 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Every UInt16 is exactly representable as a double, so this widening can never lose
        /// information.
        /// </summary>
        Double IOpLosslessConversion<UInt16, Double>.Convert(UInt16 value)
        {
            return value;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to a Double value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into a string.</param>
        /// <param name="result">The Double value resultant from the conversion of "value".</param>
        /// <returns><see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.</returns>
        public ConversionResult TryConvert(UInt16 value, out Double result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Tries to convert a Double "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A Double to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfPrecision"/> when "result" contains the rounded representation of "value" and precision is lost.
        /// <see cref="ConversionResult.LossOfRange"/> when "result" contains the saturated representation of "value" and range overflow occurs.
        /// <see cref="ConversionResult.LossOfIdentity"/> when "result" contains the saturated representation of "value" and the 
        /// resultant conversion of "value" cannot be represented as an UInt16 value.
        /// </returns>
        public ConversionResult TryConvert(Double value, out UInt16 result)
        {
            // Anything IsSpecialValue reports maps to 65535 only for positive infinity. Negative
            // infinity and every other special value map to 0, because the last two branches of
            // the ternary both give MinValue.
            if (value.IsSpecialValue())
            {
                result = double.IsPositiveInfinity(value) ? MostPositiveValue : double.IsNegativeInfinity(value) ? MinValue : MinValue;
                return ConversionResult.LossOfIdentity;
            }

            // The range checks come before the cast because casting a double outside 0..65535 to
            // UInt16 does not give a saturated value. An exact 65535.0 is Lossless, while 65535.5
            // or 1e9 returns LossOfRange with 65535.
            if (value >= MostPositiveValue)
            {
                result = MostPositiveValue;
                return value == MostPositiveValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            // Any negative input, even -0.3, is reported as LossOfRange with 0, not
            // LossOfPrecision. Negative zero compares equal to 0, so it is Lossless.
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            // Past the range checks the value lies strictly between 0 and 65535, so the cast only
            // truncates toward zero: 12.7 becomes 12 with LossOfPrecision. Callers that want
            // rounding round first, as TryMultiply and Power do.
            result = (UInt16)value;
            return result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>
        /// A float's 24-bit significand holds every 16-bit integer exactly, so this widening is
        /// lossless.
        /// </summary>
        Single IOpLosslessConversion<UInt16, Single>.Convert(UInt16 value)
        {
            return value;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to a Single value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into a string.</param>
        /// <param name="result">The Single value resultant from the conversion of "value".</param>
        /// <returns><see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.</returns>
        public ConversionResult TryConvert(UInt16 value, out Single result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Tries to convert a Single "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A Single to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfPrecision"/> when "result" contains the rounded representation of "value" and precision is lost.
        /// <see cref="ConversionResult.LossOfRange"/> when "result" contains the saturated representation of "value" and range overflow occurs.
        /// <see cref="ConversionResult.LossOfIdentity"/> when "result" contains the saturated representation of "value" and the 
        /// resultant conversion of "value" cannot be represented as an UInt16 value.
        /// </returns>
        public ConversionResult TryConvert(Single value, out UInt16 result)
        {
            // This follows the same rules as the double overload. A float holds every integer up
            // to 2^24 exactly, so 65535f compares as exactly equal and is Lossless.
            if (value.IsSpecialValue())
            {
                result = float.IsPositiveInfinity(value) ? MostPositiveValue : float.IsNegativeInfinity(value) ? MinValue : MinValue;
                return ConversionResult.LossOfIdentity;
            }

            if (value >= MostPositiveValue)
            {
                result = MostPositiveValue;
                return value == MostPositiveValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            result = (UInt16)value;
            return result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to a signed Int16 value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into a signed Int16 value.</param>
        /// <param name="result">The Int16 value resultant from the conversion of "value".</param>
        /// <returns> <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfRange"/> when the UInt16 "value" does not fit in an 16-bit two's complement number.
        /// </returns>
        public ConversionResult TryConvert(UInt16 value, out Int16 result)
        {
            // Int16.MaxValue is 32767. Larger inputs saturate instead of wrapping, so 40000
            // becomes 32767 with LossOfRange rather than -25536.
            if (value > Int16.MaxValue) // Value doesn't fit in 16-bit 2's complement number:
            {
                result = Int16.MaxValue;
                return ConversionResult.LossOfRange;
            }

            // The branch above guarantees value is at most 32767 here, so the unchecked cast
            // cannot change the value.
            result = unchecked((Int16)value);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Tries to convert a signed Int16 "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A Int16 to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfRange"/> when the Int16 "value" is negative value 
        /// </returns>
        public ConversionResult TryConvert(Int16 value, out UInt16 result)
        {
            // Negative inputs clamp to 0 rather than reusing their bit pattern, so -1 becomes 0
            // with LossOfRange, not 65535.
            if (value < 0) // Value is negative, value out of range:
            {
                result = 0;
                return ConversionResult.LossOfRange;
            }

            result = (UInt16)value;
            return ConversionResult.Lossless;
        }

        UInt32 IOpLosslessConversion<UInt16, UInt32>.Convert(UInt16 value)
        {
            return value;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to an UInt32 value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into an UInt32 value.</param>
        /// <param name="result">The UInt32 value resultant from the conversion of "value".</param>
        /// <returns><see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.</returns>
        public ConversionResult TryConvert(UInt16 value, out UInt32 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Tries to convert a UInt32 "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A UInt32 to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfRange"/> when "result" contains the saturated representation of "value" and the 
        /// resultant conversion of "value" cannot be represented as an UInt16 value.
        /// </returns>
        public ConversionResult TryConvert(UInt32 value, out UInt16 result)
        {
            // The comparison widens to UInt32, so 70000 gives 65535 with LossOfRange. Below that
            // bound the cast keeps the value exactly, which is why the final return is always
            // Lossless.
            if (value >= MostPositiveValue) // Upper end limit of bits
            {
                result = MostPositiveValue;
                return value == MostPositiveValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            result = (UInt16)value;
            return ConversionResult.Lossless;
        }

        UInt64 IOpLosslessConversion<UInt16, UInt64>.Convert(UInt16 value)
        {
            return value;
        }

        /// <summary>
        /// Tries to convert an UInt16 "value" to an UInt64 value.
        /// </summary>
        /// <param name="value">An UInt16 value to convert into an UInt64 value.</param>
        /// <param name="result">The UInt64 value resultant from the conversion of "value".</param>
        /// <returns><see cref="ConversionResult.Lossless"/> when "result" contains the conversion result.</returns>
        public ConversionResult TryConvert(UInt16 value, out UInt64 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Tries to convert a UInt64 "value" into an UInt16 value.
        /// </summary>
        /// <param name="value">A UInt64 to be converted into an UInt16 value.</param>
        /// <param name="result">The UInt16 value resultant from the conversion of "value".</param>
        /// <returns>
        /// <see cref="ConversionResult.Lossless"/> when "result" contains the conversion result without precision loss or range overflow.
        /// <see cref="ConversionResult.LossOfRange"/> when "result" contains the saturated representation of "value" and the 
        /// resultant conversion of "value" cannot be represented as an UInt16 value.
        /// </returns>
        public ConversionResult TryConvert(UInt64 value, out UInt16 result)
        {
            // This applies the same saturation as the UInt32 overload: any UInt64 above 65535
            // gives 65535 with LossOfRange.
            if (value >= MostPositiveValue) // Upper end limit of bits
            {
                result = MostPositiveValue;
                return value == MostPositiveValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }

            result = (UInt16)value;
            return ConversionResult.Lossless;
        }
    }
}
