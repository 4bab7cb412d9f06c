/*
 * Describes unsigned 8-bit values through a stateless struct that a caller uses as a strategy
 * object: it compares, formats and parses (by culture or by base), reports bounds and digit
 * positions, and does bitwise and arithmetic operations on bytes. Integer arithmetic and shifts
 * cast back to byte, so results that do not fit keep only their low 8 bits in the default
 * unchecked context. Multiplying by a double and Power both go through TryConvert(double, out
 * byte), which clamps to 0..255 and rounds when only precision is lost. Narrowing conversions from
 * other numeric types clamp to MinValue or MaxValue and report the loss through ConversionResult.
 */
#pragma warning disable 1591 // disable XML comment warning

using System;
using System.Globalization;

using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// The <see cref="ByteDescriptor"/> type describes unsigned 8-bit integers.
    /// </summary>
    public struct ByteDescriptor :
        IOpComparison<Byte>,
        IOpFormatInBase<Byte>,
        IOpNumeric<Byte>,
        IOpBounded<Byte>,
        IOpDigitPosition<Byte>,
        IOpBitwise<Byte>,
        IOpAddition<Byte, Byte>,
        IOpSubtraction<Byte, Byte>,
        IOpMultiplication<Byte, Byte>,
        IOpScalarMultiplication<Byte>,
        IOpDivision<Byte, Byte>,
        IOpRatio<Byte>,
        IOpPower<Byte, Double>,
        IOpConversion<Byte, String>,
        IOpLosslessConversion<Byte, Byte>,
        IOpLosslessConversion<Byte, Double>,
        IOpConversion<Double, Byte>,
        IOpLosslessConversion<Byte, Single>,
        IOpConversion<Single, Byte>,
        IOpConversion<Byte, SByte>,
        IOpConversion<SByte, Byte>,
        IOpLosslessConversion<Byte, UInt16>,
        IOpConversion<UInt16, Byte>,
        IOpLosslessConversion<Byte, UInt32>,
        IOpConversion<UInt32, Byte>,
        IOpLosslessConversion<Byte, UInt64>,
        IOpConversion<UInt64, Byte>
    {
        /// <summary>
        /// NumberStyles.Any allows surrounding whitespace, a sign, thousands separators, a decimal
        /// point, an exponent and a currency symbol; both string parsers ignore their format
        /// argument and use only this style and the provider.
        /// </summary>
        private const NumberStyles SupportedNumberStyles = NumberStyles.Any;
        private const int TypeBitCount = sizeof(Byte) * 8;
        /// <summary>
        /// All 8 bits set, which is 255 and equal to byte.MaxValue.
        /// </summary>
        private const Byte AllBitsValue = 0xFF;

        public override string ToString()
        {
            return "ByteDescriptor";
        }

        public int Compare(byte left, byte right)
        {
            return left.CompareTo(right);
        }

        /// <summary>
        /// Every byte bit pattern is a finite, defined number, so both checks are constant.
        /// </summary>
        public bool IsDefined(byte value)
        {
            return true;
        }

        public bool IsInfinite(byte value)
        {
            return false;
        }

        /// <summary>
        /// For an integer type, the general format already writes every digit, so it reads back as
        /// the same value.
        /// </summary>
        public string RoundTripFormat
        {
            get { return "g"; }
        }

        public string ToString(byte value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        public bool TryParse(string input, string format, IFormatProvider formatProvider, out byte result)
        {
            return byte.TryParse(input, SupportedNumberStyles, formatProvider, out result);
        }

        public byte Parse(string input, string format, IFormatProvider formatProvider)
        {
            return byte.Parse(input, SupportedNumberStyles, formatProvider);
        }

        /// <summary>
        /// Base 10 honours the culture. Other bases go to Convert.ToString, which accepts only 2, 8
        /// and 16 besides 10 and throws ArgumentException for any other base. For example, 255
        /// becomes "ff" in base 16 and "11111111" in base 2.
        /// </summary>
        public string ToString(byte value, int toBase, IFormatProvider formatProvider)
        {
            return (toBase == 10) ? value.ToString(formatProvider) : Convert.ToString(value, toBase);
        }

        /// <summary>
        /// Turns the three exception types that the base parser can raise into a false return with
        /// result set to 0.
        /// </summary>
        public bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out byte result)
        {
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
        /// The provider is ignored. With base 16, "100" is 256 and throws OverflowException, which
        /// TryParse reports as failure.
        /// </summary>
        public byte Parse(string input, int fromBase, IFormatProvider formatProvider)
        {
            // There is no Convert.To<integer type>(string, int, IFormatProvider)
            return Convert.ToByte(input, fromBase);
        }

        public byte Zero
        {
            get { return 0; }
        }

        public byte One
        {
            get { return 1; }
        }

        public byte SmallestPositiveValue
        {
            get { return 1; }
        }

        public byte MaxValue
        {
            get { return byte.MaxValue; }
        }

        public byte MinValue
        {
            get { return byte.MinValue; }
        }

        /// <summary>
        /// The byte widens to double. For 255, Log10 gives about 2.41, adding 1 gives 3.41, and
        /// truncation returns 3, the number of integral digits.
        /// </summary>
        public int GetLargestIntegralDigitPosition(byte value)
        {
            return CommonDescriptorOperations.GetLargestIntegralDigitPosition(value);
        }

        public int GetLargestFractionalDigitPosition(byte value)
        {
            return 0;
        }

        public int BitCount
        {
            get { return ByteDescriptor.TypeBitCount; }
        }

        public byte AllBits
        {
            get { return ByteDescriptor.AllBitsValue; }
        }

        /// <summary>
        /// The byte is promoted to int and shifted, and the cast keeps the low 8 bits: 0x81 shifted
        /// left by 1 is 0x102, which becomes 0x02. An int shift uses only the low 5 bits of amount,
        /// so amounts 8 to 31 give 0, but 32 leaves the value unchanged.
        /// </summary>
        public byte ShiftLeft(byte value, int amount)
        {
            return (byte) (value << amount);
        }

        public byte ShiftRight(byte value, int amount)
        {
            // The promoted value is never negative, so vacated high bits fill with zeros.
            return (byte) (value >> amount);
        }

        /// <summary>
        /// ~ on the promoted int gives a negative int, and the cast keeps the low byte: 0x0F
        /// becomes 0xF0.
        /// </summary>
        public byte Not(byte value)
        {
            return (byte) ~value;
        }

        public byte And(byte left, byte right)
        {
            return (byte) (left & right);
        }

        public byte Or(byte left, byte right)
        {
            return (byte) (left | right);
        }

        public byte Xor(byte left, byte right)
        {
            return (byte) (left ^ right);
        }

        /// <summary>
        /// Wraps modulo 256: 200 + 100 = 300, which becomes 44.
        /// </summary>
        public byte Add(byte value, byte offset)
        {
            return (byte) (value + offset);
        }

        /// <summary>
        /// Wraps below zero: 5 - 10 becomes 251.
        /// </summary>
        public byte Subtract(byte value, byte offset)
        {
            return (byte) (value - offset);
        }

        public byte Difference(byte left, byte right)
        {
            return (byte) (left - right);
        }

        /// <summary>
        /// Wraps: 16 * 16 = 256, which becomes 0.
        /// </summary>
        public byte Multiply(byte value, byte factor)
        {
            return (byte) (value * factor);
        }

        /// <summary>
        /// The ConversionResult is discarded, so callers get a clamped or rounded byte with no sign
        /// of the loss: 100 * 3.0 gives 255, and 10 * 0.25 = 2.5 rounds to 2 because Math.Round
        /// rounds halves to even.
        /// </summary>
        public byte Multiply(byte value, double factor)
        {
            byte result;
            TryMultiply(value, factor, out result);
            return result;
        }

        public ConversionResult TryMultiply(byte value, double factor, out byte product)
        {
            double result = value * factor;

            // A negative or out-of-range product clamps to a bound, and NaN gives 0 with
            // LossOfIdentity.
            ConversionResult convertResult = TryConvert(result, out product);

            if (convertResult == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(result), out product); // Attempt to round to the nearest whole number. This is used for the integer type case where inaccuracies are observed due to the limited precision of doubles.
            // Returns the status of the first conversion, so a caller sees LossOfPrecision even
            // though product now holds the rounded value.
            return convertResult;
        }

        /// <summary>
        /// Integer division truncates, 7 / 2 = 3, and a zero divisor throws DivideByZeroException;
        /// the same holds for Remainder.
        /// </summary>
        public byte Divide(byte value, byte factor)
        {
            return (byte) (value / factor);
        }

        public byte Remainder(byte value, byte factor)
        {
            return (byte) (value % factor);
        }

        /// <summary>
        /// Unlike Divide, a zero divisor here returns 0.0 instead of throwing; 1 and 2 give 0.5.
        /// </summary>
        public double Ratio(byte left, byte right)
        {
            return CommonDescriptorOperations.Ratio(left, right);
        }

        public double Base2
        {
            get { return 2.0; }
        }

        public double BaseE
        {
            get { return Math.E; }
        }

        public double Base10
        {
            get { return 10.0; }
        }

        /// <summary>
        /// The byte widens to double, so a value of 0 gives negative infinity for any base greater
        /// than 1.
        /// </summary>
        public double Logarithm(double logBase, byte value)
        {
            return Math.Log(value, logBase);
        }

        /// <summary>
        /// Works like TryMultiply but drops the status: 2 to the power 8 is 256 and clamps to 255,
        /// and 10 to the power 0.5, about 3.16, rounds to 3.
        /// </summary>
        public byte Power(double logBase, double power)
        {
            double d = Math.Pow(logBase, power);
            byte result;
            ConversionResult conversionResult = TryConvert(d, out result);

            if (conversionResult == ConversionResult.LossOfPrecision)
                TryConvert(Math.Round(d), out result);
            return result;
        }

        public ConversionResult TryConvert(byte value, out string result)
        {
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// On a parse failure, byte.TryParse leaves result at 0, and the loss is reported as
        /// LossOfIdentity.
        /// </summary>
        public ConversionResult TryConvert(string value, out byte result)
        {
            if (!TryParse(value, null, null, out result))
                return ConversionResult.LossOfIdentity;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Explicit interface implementations for the widening conversions; each is implicit and
        /// cannot lose information.
        /// </summary>
        byte IOpLosslessConversion<byte, byte>.Convert(byte value)
        {
            return value;
        }

        public ConversionResult TryConvert(byte value, out byte result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        double IOpLosslessConversion<byte, double>.Convert(byte value)
        {
            return value;
        }

        public ConversionResult TryConvert(byte value, out double result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(double value, out byte result)
        {
            // Special values are handled first so they never reach the range comparisons or the
            // cast. Positive infinity maps to 255, negative infinity to 0 and any other special
            // value to 0.
            if (value.IsSpecialValue())
            {
                result = double.IsPositiveInfinity(value) ? MaxValue : double.IsNegativeInfinity(value) ? MinValue : (byte) 0;
                return ConversionResult.LossOfIdentity;
            }
            // An exact 255.0 is Lossless, while 255.5 clamps to 255 with LossOfRange.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return value == MaxValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            // 0.0 and -0.0 both compare equal to 0 and are Lossless, while -1.0 clamps to 0 with
            // LossOfRange.
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            // The cast truncates toward zero, so 3.7 becomes 3, and the inequality reports
            // LossOfPrecision.
            result = (byte) value;
            return result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        float IOpLosslessConversion<byte, float>.Convert(byte value)
        {
            return value;
        }

        public ConversionResult TryConvert(byte value, out float result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Same steps as the double overload, applied to float input.
        /// </summary>
        public ConversionResult TryConvert(float value, out byte result)
        {
            if (value.IsSpecialValue())
            {
                result = float.IsPositiveInfinity(value) ? MaxValue : float.IsNegativeInfinity(value) ? MinValue : (byte) 0;
                return ConversionResult.LossOfIdentity;
            }
            if (value >= MaxValue)
            {
                result = MaxValue;
                return value == MaxValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            result = (byte) value;
            return result == value ? ConversionResult.Lossless : ConversionResult.LossOfPrecision;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(byte value, out sbyte result)
        {
            // Values 128 to 255 do not fit in sbyte and clamp to 127; 200 gives 127 with
            // LossOfRange.
            if (value > SByte.MaxValue)
            {
                result = SByte.MaxValue;
                return ConversionResult.LossOfRange;
            }
            result = (sbyte) value;
            return ConversionResult.Lossless;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(sbyte value, out byte result)
        {
            // Any negative value clamps to 0; 0 to 127 copy unchanged.
            if (value < 0)
            {
                result = MinValue;
                return ConversionResult.LossOfRange;
            }
            result = (byte) value;
            return ConversionResult.Lossless;
        }

        ushort IOpLosslessConversion<byte, ushort>.Convert(byte value)
        {
            return value;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(byte value, out ushort result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(ushort value, out byte result)
        {
            // 300 clamps to 255 with LossOfRange. For an unsigned source, the lower-bound branch
            // is reached only by 0, which returns Lossless.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return value == MaxValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            result = (byte) value;
            return ConversionResult.Lossless;
        }

        uint IOpLosslessConversion<byte, uint>.Convert(byte value)
        {
            return value;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(byte value, out uint result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(uint value, out byte result)
        {
            // Same clamping as the ushort overload; 1000 gives 255 with LossOfRange.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return value == MaxValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            result = (byte) value;
            return ConversionResult.Lossless;
        }

        ulong IOpLosslessConversion<byte, ulong>.Convert(byte value)
        {
            return value;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(byte value, out ulong result)
        {
            //// This conversion never fails
            result = value;
            return ConversionResult.Lossless;
        }

        [CLSCompliant(false)]
        public ConversionResult TryConvert(ulong value, out byte result)
        {
            // Same clamping for 64-bit input; any value above 255 gives 255 with LossOfRange.
            if (value >= MaxValue)
            {
                result = MaxValue;
                return value == MaxValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            if (value <= MinValue)
            {
                result = MinValue;
                return value == MinValue ? ConversionResult.Lossless : ConversionResult.LossOfRange;
            }
            result = (byte) value;
            return ConversionResult.Lossless;
        }
    }
}
