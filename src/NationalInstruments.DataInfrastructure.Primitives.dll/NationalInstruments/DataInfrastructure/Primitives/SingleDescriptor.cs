using System;
using System.Globalization;
using System.Text;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Operations object for Single floating-point data.
    /// </summary>
    /// <ni_API>
    /// Design Recommendation
    /// </ni_API>
    public struct SingleDescriptor : IOpComparison<Single>, IOpFormat<Single>, IOpNumeric<Single>,
        IOpBounded<Single>, IOpDigitPosition<Single>, IOpSigned<Single>, IOpInfinity<Single>,
        IOpContinuous<Single>, IOpAddition<Single, Single>, IOpSubtraction<Single, Single>,
        IOpMultiplication<Single, Single>, IOpScalarMultiplication<Single>, IOpDivision<Single,Single>,
        IOpRatio<Single>, IOpPower<Single, double>, IOpConversion<Single, String>,
        IOpLosslessConversion<Single, Single>, IOpLosslessConversion<Single, double>,
        IOpConversion<double, Single>
    {
        private const NumberStyles ParseNumberStyle = NumberStyles.Any;

        #region Object

        /// <summary>
        /// Returns the name of this descriptor.
        /// </summary>
        /// <returns>The name of this descriptor.</returns>
        public override string ToString()
        {
            return "SingleDescriptor";
        }
        #endregion
				
        #region IOpComparison<Single>

        /// <summary>
        /// Performs a comparison between two values.
        /// </summary>
        /// <param name="left">The left comparison value.</param>
        /// <param name="right">The right comparison value.</param>
        /// <returns></returns>
        public int Compare(Single left, Single right)
        {
            return left.CompareTo(right);
        }
        #endregion
				
        #region IOpDefined<Single>

        /// <summary>
        /// Checks if the supplied value is defined.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>A boolean indicating whether the supplied value is defined.</returns>
        public bool IsDefined(Single value)
        {
            return !Single.IsNaN(value);
        }
        /// <summary>
        /// Checks if the argument value is an infinite value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Whether the value is infinite.</returns>
        public bool IsInfinite(Single value)
        {
            return Single.IsInfinity(value);
        }
        #endregion
				
        #region IOpFormat<Single>

        /// <summary>
        /// A format that guarantees round-trips are preserved within this format. Converting the display string 
        /// this format returns back on the same value should produce this value.
        /// </summary>
        public string RoundTripFormat
        {
            get { return "r"; }
        }
        /// <summary>
        /// Converts the Single value to a display string in the specified format.
        /// </summary>
        /// <param name="value">The value to convert to a display string.</param>
        /// <param name="format">The expected format to convert.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <returns>The converted value.</returns>
        public string ToString(Single value, string format, IFormatProvider formatProvider)
        {
            //note: some negative zero case
            return CommonDescriptorOperations.TryFormatNegativeZero(value, format, formatProvider) ?? value.ToString(format, formatProvider);
        }
        /// <summary>
        /// Attempts to parse the display string in the specified format into a Single value.
        /// </summary>
        /// <param name="input">The input string to parse.</param>
        /// <param name="format">The expected format of the input string.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <param name="result">The resulting value if the parse succeeds, otherwise the zero value.</param>
        /// <returns>True if parsing succeeded with no loss, false otherwise (loss, or nothing parsed).</returns>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out Single result)
        {
            //workaround for .NET 2.0 bug in single.TryParse that doesn't understand +/- samples: will return true but 0f result.
            return ComplexParser.TryParseSingle(input, ParseNumberStyle, formatProvider, out result);
        }
        /// <summary>
        /// Explicitly parses the display string in the specified format into a value.
        /// </summary>
        /// <param name="input">The input string to parse.</param>
        /// <param name="format">The expected format of the input string.</param>
        /// <param name="formatProvider">The formatprovider to use (null for user settings).</param>
        /// <returns>The parsed value, or the value semantically zero.</returns>
        public Single Parse(string input, string format, IFormatProvider formatProvider)
        {
            //workaround for .NET 2.0 bug in single.TryParse that doesn't understand +/- samples: will return true but 0f result.
            Single value = Single.Parse(input, ParseNumberStyle, formatProvider);
            if(value.Equals(0f)) 
            {
                ComplexParser.TryParseSingle(input, ParseNumberStyle, formatProvider, out value);
            }
            return value;
        }
        #endregion
				
        #region IOpNumeric<Single>
		
        /// <summary>
        /// Zero
        /// </summary>
        public Single Zero
        {
            get { return 0f; }
        }
        /// <summary>
        /// One.
        /// </summary>
        public Single One
        {
            get { return 1f; }
        }
        /// <summary>
        /// The smallest notionally positive value of a measurement.
        /// </summary>
        public Single SmallestPositiveValue
        {
            get { return Single.Epsilon; }
        }
        /// <summary>
        /// The maximum value of a Single.
        /// </summary>
        public Single MaxValue
        {
            get { return Single.MaxValue; }
        }
        /// <summary>
        /// The minimum value of a Single.
        /// </summary>
        public Single MinValue
        {
            get { return Single.MinValue; }
        }
        /// <summary>
        /// Returns the largest integral digit position for the supplied value.
        /// </summary>
        /// <param name="value">The value to query.</param>
        /// <returns>The largest indexed digit position that has a non-zero coefficient.</returns>
        public int GetLargestIntegralDigitPosition(Single value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }
        /// <summary>
        /// Returns the largest fractional digit position for the supplied value.
        /// </summary>
        /// <param name="value">The value to query.</param>
        /// <returns>The largest fractional indexed digit position that has a non-zero coefficient.</returns>
        public int GetLargestFractionalDigitPosition(Single value)
        {
            return CommonDescriptorOperations.GetLargestFractionalDigitPosition(value);
        }
        #endregion
				
        #region IOpSigned<Single>

        /// <summary>
        /// Negative one.
        /// </summary>
        public Single NegativeOne
        {
            get { return unchecked(-1f); }
        }
        /// <summary>
        /// Flips the sign of a Single.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Single Negate(Single value)
        {
            return unchecked(-value);
        }
        /// <summary>
        /// Returns the sign of a Single.
        /// </summary>
        /// <param name="value">the value to check.</param>
        /// <returns>1 for a positive value, 0 for a zero value, and -1 for a negative value.</returns>
        public int Sign(Single value)
        {
            return Math.Sign(value);
        }
        /// <summary>
        /// Returns the absolute value of a Single.
        /// </summary>
        /// <param name="value">the value to get the absolute value of.</param>
        /// <returns>the value with an absolute sign, eg positive.</returns>
        public Single AbsoluteValue(Single value)
        {
            return unchecked(Math.Abs(value));
        }
        #endregion
				
        #region IOpInfinity<Single>

        public Single Infinity
        {
            get { return Single.PositiveInfinity; }
        }
        #endregion
				
        #region IOpContinuous<Single>
        /// <summary>
        /// Gets the maximum number of digits that Round 
        /// can round to, which corresponds to the largest valid value for 
        /// the digit parameter for the Round method.
        /// </summary>
        /// <value></value>
        public int MaximumRoundDigits 
        {
            get { return 8; }
        }

        /// <summary>
        /// Returns an Single value representing the smallest integral value that
        /// is greater than or equal to the supplied value.
        /// </summary>
        /// <param name="value">Single value</param>
        /// <returns>Integral value that is greater than or equal to value</returns>
        public Single Ceiling(Single value)
        {
            return (Single)System.Math.Ceiling(value);
        }

        /// <summary>
        /// Returns an Single value representing the supplied value rounded down to
        /// the nearest whole number.
        /// </summary>
        /// <param name="value">Single value</param>
        /// <returns>value, rounded down to the nearest whole number</returns>
        public Single Floor(Single value)
        {
            return (Single)System.Math.Floor(value);
        }

        /// <summary>
        /// Returns an Single value representing the supplied value rounded to
        /// the nearest whole number.
        /// </summary>
        /// <param name="value">Single value</param>
        /// <returns>value, rounded to the nearest whole number</returns>
        public Single Round(Single value)
        {
            //note: cast to double here to address rounding issues. e.g. round(.4999f) = 1.0f in single precision
            return (Single)System.Math.Round(value);
        }

        /// <summary>
        /// Returns an Single object representing the supplied value rounded to
        ///  the specified number of digits after the decimal point.
        /// </summary>
        /// <param name="value">Single value</param>
        /// <param name="digits">number of digits to round to</param>
        /// <returns>value, rounded to digits after the decimal point</returns>
        public Single Round(Single value, int digits)
        {
            return (Single)System.Math.Round(value, digits);
        }

        /// <summary>
        /// Gets the integral digits of the supplied value after 
        /// discarding its fractional digits.
        /// </summary>
        /// <param name="value">Single value</param>
        /// <returns>the integral digits of value</returns>
        public Single Truncate(Single value)
        {
            return (Single)CommonDescriptorOperations.Truncate(value);
        }
        #endregion
				
        #region IOpAddition<Single, Single>

        /// <summary>
        /// Returns the Result of Adding an offset to the value.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="offset">The value to add.</param>
        /// <returns>The result of the addition.</returns>
        public Single Add(Single value, Single offset)
        {
            return unchecked(value + offset);
        }
        #endregion

        #region IOpSubtraction<Single, Single>

        /// <summary>
        /// Returns the Result of Subtracting an offset to the value.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="offset">The value to subtract.</param>
        /// <returns>The result of the subtraction.</returns>
        public Single Subtract(Single value, Single offset)
        {
            return unchecked(value - offset);
        }
        /// <summary>
        /// Returns the difference between the left and right value.
        /// </summary>
        /// <param name="left">The original value.</param>
        /// <param name="right">The value to subtract.</param>
        /// <returns>The result of the subtraction.</returns>
        public Single Difference(Single left, Single right)
        {
            return unchecked(left - right);
        }
        #endregion
							
        #region IOpMultiplication<Single, Single>

        /// <summary>
        /// Returns the product of the value and the factor.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="factor">The value to multiply.</param>
        /// <returns>The result of the multiplication.</returns>
        public Single Multiply(Single value, Single factor)
        {
            return unchecked(value * factor);
        }
        #endregion

        #region IOpMultiplication<Single, Double>

        /// <summary>
        /// Returns the product of the value and the factor.
        /// </summary>
        /// <param name="value">The original value.</param>
        /// <param name="factor">The value to multiply.</param>
        /// <returns>The result of the multiplication.</returns>
        public Single Multiply(Single value, Double factor)
        {
            Single result;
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
        public ConversionResult TryMultiply(Single value, Double factor, out Single product)
        {
            double doubleResult = value * factor;
            return TryConvert(doubleResult, out product);
        }
        #endregion
			
        #region IOpDivision<Single, Single>

        public Single Divide(Single value, Single factor)
        {
            return unchecked(value / factor);
        }
        public Single Remainder(Single value, Single factor)
        {
            return unchecked(value % factor);
        }
        #endregion

        #region IOpRatio<Single, Single>
        public double Ratio(Single left, Single right)
        {
            return CommonDescriptorOperations.Ratio(left, right);
        }
        #endregion							
        
        #region IOpPower<Single, Double>
        public double Base2 { get { return 2.0; } }
        public double BaseE { get { return Math.E; } }
        public double Base10 { get { return 10.0; } }
        public double Logarithm(double logBase, float value)
        {
            return Math.Log(value, logBase);
        }

        public Single Power(double logBase, double power)
        {
            double doubleResult = Math.Pow(logBase, power);
            Single result;
            TryConvert(doubleResult, out result);
            return result;
        }
        #endregion
        #region IOpConversion<Single, String>
        /// <summary>
        /// Returns a string representation of the current object instance.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted string.</param>
        /// <returns>How well the type can be a convert to the supplied value.</returns>
        public ConversionResult TryConvert(Single value, out string result)
        {
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }
        /// <summary>
        /// Converts the string representation to the current value instance.
        /// </summary>
        /// <param name="value">The string value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>How well the string can be converted to the supplied value.</returns>
        public ConversionResult TryConvert(string value, out Single result)
        {
            if (!TryParse(value, null, null, out result))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }
        #endregion
				
        #region IOpLosslessConversion<Single, Single>

        Single IOpLosslessConversion<Single, Single>.Convert(Single value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to Single value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted Single value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(Single value, out Single result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpLosslessConversion<Single, double>

        double IOpLosslessConversion<Single, double>.Convert(Single value)
        {
            return value;
        }
        /// <summary>
        /// Converts the input value to double value.
        /// </summary>
        /// <param name="value">The value to convert from.</param>
        /// <param name="result">The converted double value.</param>
        /// <returns>How accurately the returned value represents the original object.</returns>
        public ConversionResult TryConvert(Single value, out double result)
        {
            result = value;
            return ConversionResult.Lossless;
        }
        #endregion

        #region IOpConversion<double, Single>

        /// <summary>
        /// Converts the supplied double value to the Single value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted Single value.</param>
        /// <returns>How accurately the converted value represents the original object.</returns>
        public ConversionResult TryConvert(double value, out Single result)
        {
            if (value.IsSpecialValue())
            {
                result = (Single)value;     //either pos/neg infinity or NaN: this conversion preserves those values
                return ConversionResult.Lossless;
            }

            // check if the actual double value is within the Single min max boundaries
            if (value >= Single.MaxValue)
            {
                result = Single.MaxValue;
                return (value == Single.MaxValue) ? ConversionResult.Lossless : ConversionResult.Clipped; 
            } 
            if(value <= Single.MinValue)
            {
                result = Single.MinValue;
                return (value == Single.MinValue) ? ConversionResult.Lossless : ConversionResult.Clipped;
            }

            //normal val
            result = (Single)value;
            return (result == value) ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }
        #endregion
    }
} // namespace NationalInstruments.DataInfrastructure.Primitives
