/*
 * Represents a complex number with two 16-bit integer components in a mutable value type, laid out
 * like ComplexDouble but without polar members. Arithmetic operators forward to instance methods:
 * addition, subtraction, multiplication and division convert their results to short inside checked
 * expressions, so results out of range throw, while negation and the conjugate wrap silently.
 * Formatting writes "real sign |imaginary|i" with a fixed ASCII sign, and parsing hands
 * short.TryParse to ComplexParser.AttemptParse with integer-only styles. Serialization stores two
 * Int16 values under named keys that the private constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    // ------------------------------------------------------------------------
    [Serializable]
    [TypeConverter(typeof(ComplexInt16Converter))]
    public struct ComplexInt16 : IFormattable, ISerializable, IEquatable<ComplexInt16>
    {
        /// <summary>
        /// Both members read these keys, so they must stay identical in GetObjectData and the
        /// serialization constructor.
        /// </summary>
        private const string RealKey = "Real";
        private const string ImaginaryKey = "Imaginary";

        private short _real;
        private short _imaginary;

        // --------------------------------------------------------------------
        public ComplexInt16(short real, short imaginary) : this()
        {
            // The ": this()" chaining assigns both fields before the property setters run, as a
            // struct constructor requires.
            Real = real;
            Imaginary = imaginary;
        }

        // --------------------------------------------------------------------
        private ComplexInt16(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("info");
            }

            // GetInt16 reads back the short values that GetObjectData stored.
            Real = info.GetInt16(RealKey);
            Imaginary = info.GetInt16(ImaginaryKey);
        }

        // --------------------------------------------------------------------
        public short Real
        {
            get { return _real; }
            set { _real = value; }
        }

        // --------------------------------------------------------------------
        public short Imaginary
        {
            get { return _imaginary; }
            set { _imaginary = value; }
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 Zero
        {
            get { return new ComplexInt16(0, 0); }
        }

        // --------------------------------------------------------------------
        public ComplexInt16 ComplexConjugate
        {
            // Negating promotes to int, and the cast back is not inside checked, so under the
            // default unchecked setting an imaginary part of -32768 becomes 32768 and wraps back
            // to -32768.
            get { return new ComplexInt16(Real, (short)(-Imaginary)); }
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 FromInt16(short real)
        {
            return new ComplexInt16(real, 0);
        }

        // --------------------------------------------------------------------
        public static explicit operator ComplexInt16(short real)
        {
            return FromInt16(real);
        }

        // --------------------------------------------------------------------
        public override string ToString()
        {
            return ToString(null, null);
        }

        // --------------------------------------------------------------------
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        // --------------------------------------------------------------------
        public string ToString(IFormatProvider formatProvider)
        {
            return ToString(null, formatProvider);
        }

        // --------------------------------------------------------------------
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Math.Abs is applied after widening to int because Math.Abs on short.MinValue throws;
            // as an int, 32768 fits, so (3, -32768) prints as "3 - 32768i". The sign is always
            // ASCII "-" or "+", whatever the provider, unlike ComplexDouble.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}i",
                Real.ToString(format, formatProvider),
                Imaginary < 0 ? "-" : "+",
                Math.Abs((int)Imaginary).ToString(format, formatProvider));
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 Parse(string input)
        {
            return Parse(input, null);
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 Parse(string input, IFormatProvider provider)
        {
            if (input == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("input");
            }

            short real;
            short imaginary;
            // Decimal points and exponents are not allowed, so text such as "1.5 + 2i" fails;
            // thousands separators and leading signs are accepted.
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands;
            // Each component goes through short.TryParse, which rejects digits beyond the range
            // -32768 to 32767.
            if (!ComplexParser.AttemptParse<short>(input, styles, provider, new ComplexParser.TryParse<short>(short.TryParse), out real, out imaginary))
            {
                throw ExceptionBuilder.InvalidComplexInt16Format(input);
            }

            return new ComplexInt16(real, imaginary);
        }

        // --------------------------------------------------------------------
        public static bool TryParse(string input, out ComplexInt16 result)
        {
            return TryParse(input, null, out result);
        }

        // --------------------------------------------------------------------
        public static bool TryParse(string input, IFormatProvider provider, out ComplexInt16 result)
        {
            short real;
            short imaginary;
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands;
            bool parsed = ComplexParser.AttemptParse<short>(input, styles, provider, new ComplexParser.TryParse<short>(short.TryParse), out real, out imaginary);
            // The result is built from the out values even on failure, so callers must check the
            // returned flag.
            result = new ComplexInt16(real, imaginary);
            return parsed;
        }

        // --------------------------------------------------------------------
        public static ComplexInt16[] ComposeArray(short[] realData, short[] imaginaryData)
        {
            if (realData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("realData");
            }
            if (imaginaryData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("imaginaryData");
            }

            // The lengths are compared only after both null checks, so a null array is always
            // reported before a length mismatch.
            int count = realData.Length;
            if (count != imaginaryData.Length)
            {
                throw ExceptionBuilder.ArrayLengthsNotEqual("imaginaryData");
            }

            ComplexInt16[] result = new ComplexInt16[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = new ComplexInt16(realData[i], imaginaryData[i]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static ComplexInt16[] ComposeArray(short[] realData, short[] imaginaryData, int startIndex, int length)
        {
            if (realData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("realData");
            }
            if (imaginaryData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("imaginaryData");
            }

            int count = realData.Length;
            if (count != imaginaryData.Length)
            {
                throw ExceptionBuilder.ArrayLengthsNotEqual("imaginaryData");
            }
            // Because startIndex must be below count, empty inputs always throw here, even with a
            // length of 0.
            if (startIndex < realData.GetLowerBound(0) || startIndex >= count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            ComplexInt16[] result = new ComplexInt16[length];
            // Copies the range from startIndex into a new array starting at index 0; with count 4,
            // startIndex 1 and length 3, elements 1 to 3 are copied.
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                result[target] = new ComplexInt16(realData[source], imaginaryData[source]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static void DecomposeArray(ComplexInt16[] complexData, out short[] realData, out short[] imaginaryData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            // The null check here is needed because Length is read before the ranged overload
            // validates anything.
            DecomposeArray(complexData, 0, complexData.Length, out realData, out imaginaryData);
        }

        // --------------------------------------------------------------------
        public static void DecomposeArray(ComplexInt16[] complexData, int startIndex, int length, out short[] realData, out short[] imaginaryData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            int count = complexData.Length;
            // A startIndex of 0 is allowed on an empty array, so the full-range overload returns
            // two empty arrays.
            if (startIndex < complexData.GetLowerBound(0) || (startIndex != 0 && startIndex >= count))
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            realData = new short[length];
            imaginaryData = new short[length];
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                realData[target] = complexData[source].Real;
                imaginaryData[target] = complexData[source].Imaginary;
            }
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Plus()
        {
            return this;
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Negate()
        {
            // Both casts are unchecked, so negating -32768 yields -32768 instead of throwing,
            // while Add and Subtract throw on overflow.
            return new ComplexInt16((short)(-Real), (short)(-Imaginary));
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Add(ComplexInt16 c)
        {
            // The casts lie textually inside checked, so a sum outside short throws
            // OverflowException: 32767 + 1 is 32768 as an int and fails the cast.
            return checked(new ComplexInt16((short)(Real + c.Real), (short)(Imaginary + c.Imaginary)));
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Subtract(ComplexInt16 c)
        {
            return checked(new ComplexInt16((short)(Real - c.Real), (short)(Imaginary - c.Imaginary)));
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Multiply(ComplexInt16 c)
        {
            // Products are formed in int: (10, 20) * (3, 4) gives (30 - 80, 40 + 60) = (-50, 100),
            // while (100, 200) * (300, 400) gives (-50000, 100000) and throws.
            return checked(new ComplexInt16((short)(Real * c.Real - Imaginary * c.Imaginary), (short)(Real * c.Imaginary + Imaginary * c.Real)));
        }

        // --------------------------------------------------------------------
        public ComplexInt16 Divide(ComplexInt16 c)
        {
            // Division is done in double and then truncated toward zero: (7, 1) / (2, 0) gives a
            // denominator of 4, 14/4 = 3.5 becomes 3, and 2/4 = 0.5 becomes 0, so the result is
            // (3, 0).
            double real = Real;
            double imaginary = Imaginary;
            double divisorReal = c.Real;
            double divisorImaginary = c.Imaginary;
            double denominator = divisorReal * divisorReal + divisorImaginary * divisorImaginary;
            double resultReal = (real * divisorReal + imaginary * divisorImaginary) / denominator;
            double resultImaginary = (imaginary * divisorReal - real * divisorImaginary) / denominator;
            // A checked cast of NaN or an out-of-range value throws OverflowException, so dividing
            // by Zero (0/0 = NaN) throws, as does (-32768, 0) / (-1, 0), whose real result is
            // 32768.
            return checked(new ComplexInt16((short)resultReal, (short)resultImaginary));
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator +(ComplexInt16 c)
        {
            // Each operator forwards to its instance method, so the overflow rules above apply to
            // operator syntax too.
            return c.Plus();
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator -(ComplexInt16 c)
        {
            return c.Negate();
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator +(ComplexInt16 c1, ComplexInt16 c2)
        {
            return c1.Add(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator -(ComplexInt16 c1, ComplexInt16 c2)
        {
            return c1.Subtract(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator *(ComplexInt16 c1, ComplexInt16 c2)
        {
            return c1.Multiply(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexInt16 operator /(ComplexInt16 c1, ComplexInt16 c2)
        {
            return c1.Divide(c2);
        }

        // --------------------------------------------------------------------
        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("info");
            }

            // These calls use the short overloads of AddValue, matching the GetInt16 reads in the
            // serialization constructor.
            info.AddValue(RealKey, Real);
            info.AddValue(ImaginaryKey, Imaginary);
        }

        // --------------------------------------------------------------------
        public bool Equals(ComplexInt16 other)
        {
            if (EqualityComparer<short>.Default.Equals(Real, other.Real))
            {
                return EqualityComparer<short>.Default.Equals(Imaginary, other.Imaginary);
            }
            return false;
        }

        // --------------------------------------------------------------------
        public static bool operator ==(ComplexInt16 left, ComplexInt16 right)
        {
            // The default comparer calls Equals(ComplexInt16) through IEquatable, so == and Equals
            // always agree.
            return EqualityComparer<ComplexInt16>.Default.Equals(left, right);
        }

        // --------------------------------------------------------------------
        public static bool operator !=(ComplexInt16 left, ComplexInt16 right)
        {
            return !EqualityComparer<ComplexInt16>.Default.Equals(left, right);
        }

        // --------------------------------------------------------------------
        public override bool Equals(object obj)
        {
            // Null or a boxed value of another type, such as ComplexDouble, gives false.
            if (obj is ComplexInt16)
            {
                return Equals((ComplexInt16)obj);
            }
            return false;
        }

        // --------------------------------------------------------------------
        public override int GetHashCode()
        {
            int hash = EqualityComparer<short>.Default.GetHashCode(Real);
            // Multiplies the real part's hash by 33 via the shift and add, then XORs in the
            // imaginary part's hash, so the order of the parts affects the hash.
            hash = ((hash << 5) + hash) ^ EqualityComparer<short>.Default.GetHashCode(Imaginary);
            return hash;
        }
    }
}
