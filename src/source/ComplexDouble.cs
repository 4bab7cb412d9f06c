/*
 * Represents a complex number as a mutable value type with two double components, each with a
 * public getter and setter, and offers polar views, arithmetic, text conversion, serialization and
 * array helpers. Each arithmetic operator forwards to a matching instance method, so both routes
 * give the same result. All ToString overloads funnel into the four-argument version, and Parse
 * and TryParse both hand the text to ComplexParser.AttemptParse with the same style flags.
 * Serialization writes two named values that the private constructor reads back. Equality, the ==
 * and != operators and hashing all compare the two components through
 * EqualityComparer<double>.Default.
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
    [TypeConverter(typeof(ComplexDoubleConverter))]
    public struct ComplexDouble : IFormattable, ISerializable, IEquatable<ComplexDouble>
    {
        /// <summary>
        /// These key names are shared by GetObjectData and the serialization constructor, so
        /// renaming either one breaks reading of data written under the old name.
        /// </summary>
        private const string RealKey = "Real";
        private const string ImaginaryKey = "Imaginary";

        private double _real;
        private double _imaginary;

        // --------------------------------------------------------------------
        public ComplexDouble(double real, double imaginary) : this()
        {
            // The ": this()" chaining zeroes both fields first, because a struct constructor may
            // not call property setters until every field is definitely assigned.
            Real = real;
            Imaginary = imaginary;
        }

        // --------------------------------------------------------------------
        private ComplexDouble(SerializationInfo info, StreamingContext context) : this()
        {
            // The serialization machinery calls this constructor through the ISerializable pattern
            // and reads back exactly the two values GetObjectData stored.
            if (info == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("info");
            }

            Real = info.GetDouble(RealKey);
            Imaginary = info.GetDouble(ImaginaryKey);
        }

        // --------------------------------------------------------------------
        public double Real
        {
            get { return _real; }
            set { _real = value; }
        }

        // --------------------------------------------------------------------
        public double Imaginary
        {
            get { return _imaginary; }
            set { _imaginary = value; }
        }

        // --------------------------------------------------------------------
        public double Magnitude
        {
            // Squares both parts directly: (3, 4) gives sqrt(9 + 16) = 5. Components above roughly
            // 1e154 square to infinity, so Magnitude then returns PositiveInfinity.
            get { return Math.Sqrt(Real * Real + Imaginary * Imaginary); }
        }

        // --------------------------------------------------------------------
        public double Phase
        {
            // Math.Atan2 returns radians in the range -π to π and picks the quadrant from both
            // signs: (-1, 0) gives π, (0, -1) gives -π/2, and (0, 0) gives 0.
            get { return Math.Atan2(Imaginary, Real); }
        }

        // --------------------------------------------------------------------
        public static ComplexDouble Zero
        {
            // Builds a new value on every read; being a struct, callers never share or mutate a
            // common instance.
            get { return new ComplexDouble(0d, 0d); }
        }

        // --------------------------------------------------------------------
        public ComplexDouble ComplexConjugate
        {
            get { return new ComplexDouble(Real, -Imaginary); }
        }

        // --------------------------------------------------------------------
        public static ComplexDouble FromPolar(double magnitude, double phase)
        {
            // Inverse of Magnitude and Phase: magnitude 2 with phase π/2 gives a real part of
            // about 1.2e-16 rather than exactly 0, and an imaginary part of 2. A negative
            // magnitude is not rejected and yields the point rotated by π.
            return new ComplexDouble(magnitude * Math.Cos(phase), magnitude * Math.Sin(phase));
        }

        // --------------------------------------------------------------------
        public static ComplexDouble FromDouble(double real)
        {
            return new ComplexDouble(real, 0d);
        }

        // --------------------------------------------------------------------
        public static explicit operator ComplexDouble(double real)
        {
            return FromDouble(real);
        }

        // --------------------------------------------------------------------
        public override string ToString()
        {
            // A null format and a null provider make double.ToString use general formatting with
            // the current culture.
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
            // The imaginary part is formatted as an absolute value so that its sign can be written
            // separately with spaces around it, while the real text keeps its own minus sign.
            string realText = Real.ToString(format, formatProvider);
            string imaginaryText = Math.Abs(Imaginary).ToString(format, formatProvider);
            NumberFormatInfo numberFormat = ComplexParser.GetNumberFormat(formatProvider);
            // Extra sign text is produced only for a negative-zero real part; ordinary negative
            // reals already carry the sign in realText, and a null argument formats as empty text
            // in string.Format.
            string realSign = CommonExtensions.IsNegativeZero(Real) ? numberFormat.NegativeSign : null;
            // Negative zero in the imaginary part is treated as negative. Example with invariant
            // culture: (1.5, -2) gives the sign "-" and the text "2", so the result is "1.5 - 2i".
            string imaginarySign = (Imaginary < 0d || CommonExtensions.IsNegativeZero(Imaginary)) ? numberFormat.NegativeSign : numberFormat.PositiveSign;

            // The invariant culture governs only the layout; both numbers were already formatted
            // with the caller's provider. For example, (3, 4) gives "3 + 4i" when the culture's
            // positive sign is "+".
            return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} {3}i", realSign, realText, imaginarySign, imaginaryText);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble Parse(string input)
        {
            return Parse(input, null);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble Parse(string input, IFormatProvider provider)
        {
            if (input == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("input");
            }

            double real;
            double imaginary;
            // These flags equal NumberStyles.Float plus AllowThousands. Parentheses, currency
            // symbols and hex are not accepted, and TryParse uses the same set, so the two must be
            // changed together.
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                                  NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            // Each component is read through ComplexParser.TryParseDouble. When AttemptParse
            // reports failure, the exception from ExceptionBuilder.InvalidComplexDoubleFormat
            // carries the offending input.
            if (!ComplexParser.AttemptParse<double>(input, styles, provider, ComplexParser.TryParseDouble, out real, out imaginary))
            {
                throw ExceptionBuilder.InvalidComplexDoubleFormat(input);
            }

            return new ComplexDouble(real, imaginary);
        }

        // --------------------------------------------------------------------
        public static bool TryParse(string input, out ComplexDouble result)
        {
            return TryParse(input, null, out result);
        }

        // --------------------------------------------------------------------
        public static bool TryParse(string input, IFormatProvider provider, out ComplexDouble result)
        {
            // Unlike Parse, this overload has no null check of its own; input goes straight to
            // AttemptParse.
            double real;
            double imaginary;
            NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                                  NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            bool parsed = ComplexParser.AttemptParse<double>(input, styles, provider, ComplexParser.TryParseDouble, out real, out imaginary);
            // The result is built from whatever AttemptParse wrote to the out variables, even when
            // parsing failed, so callers must check the returned flag before trusting it.
            result = new ComplexDouble(real, imaginary);
            return parsed;
        }

        // --------------------------------------------------------------------
        public static ComplexDouble[] ComposeArray(double[] realData, double[] imaginaryData)
        {
            // Validation runs in a fixed order: a null realData, then a null imaginaryData, then
            // unequal lengths. Two empty arrays give an empty result.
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

            ComplexDouble[] result = new ComplexDouble[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = new ComplexDouble(realData[i], imaginaryData[i]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static ComplexDouble[] ComposeArray(double[] realData, double[] imaginaryData, int startIndex, int length)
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
            // GetLowerBound(0) is 0 for an ordinary array, so negative starts are rejected.
            // Because startIndex must also be below count, this overload throws for empty arrays
            // even when length is 0.
            if (startIndex < realData.GetLowerBound(0) || startIndex >= count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            // With count 5 and startIndex 3, a length of 2 passes (3 + 2 = 5) but a length of 3
            // throws.
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            ComplexDouble[] result = new ComplexDouble[length];
            // source walks the chosen range of the inputs while target fills the new array from
            // index 0.
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                result[target] = new ComplexDouble(realData[source], imaginaryData[source]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static ComplexDouble[] ComposeArrayPolar(double[] magnitudes, double[] phases)
        {
            if (magnitudes == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("magnitudes");
            }
            if (phases == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("phases");
            }

            int count = magnitudes.Length;
            if (count != phases.Length)
            {
                throw ExceptionBuilder.ArrayLengthsNotEqual("phases");
            }

            ComplexDouble[] result = new ComplexDouble[count];
            for (int i = 0; i < count; i++)
            {
                // Each element is converted through FromPolar, so phases are in radians and
                // negative magnitudes pass through unchanged.
                result[i] = FromPolar(magnitudes[i], phases[i]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static ComplexDouble[] ComposeArrayPolar(double[] magnitudes, double[] phases, int startIndex, int length)
        {
            if (magnitudes == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("magnitudes");
            }
            if (phases == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("phases");
            }

            int count = magnitudes.Length;
            if (count != phases.Length)
            {
                throw ExceptionBuilder.ArrayLengthsNotEqual("phases");
            }
            if (startIndex < magnitudes.GetLowerBound(0) || startIndex >= count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            ComplexDouble[] result = new ComplexDouble[length];
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                result[target] = FromPolar(magnitudes[source], phases[source]);
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static void DecomposeArray(ComplexDouble[] complexData, out double[] realData, out double[] imaginaryData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            // The null check above is needed because complexData.Length is read before the ranged
            // overload could validate the array.
            DecomposeArray(complexData, 0, complexData.Length, out realData, out imaginaryData);
        }

        // --------------------------------------------------------------------
        public static void DecomposeArray(ComplexDouble[] complexData, int startIndex, int length, out double[] realData, out double[] imaginaryData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            int count = complexData.Length;
            // Unlike ComposeArray, a startIndex of 0 is accepted even when the array is empty, so
            // the full-range overload returns two empty arrays for empty input instead of
            // throwing.
            if (startIndex < complexData.GetLowerBound(0) || (startIndex != 0 && startIndex >= count))
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            // The output arrays are allocated only after validation, and each has length elements.
            realData = new double[length];
            imaginaryData = new double[length];
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                realData[target] = complexData[source].Real;
                imaginaryData[target] = complexData[source].Imaginary;
            }
        }

        // --------------------------------------------------------------------
        public static void DecomposeArrayPolar(ComplexDouble[] complexData, out double[] magnitudes, out double[] phases)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            DecomposeArrayPolar(complexData, 0, complexData.Length, out magnitudes, out phases);
        }

        // --------------------------------------------------------------------
        public static void DecomposeArrayPolar(ComplexDouble[] complexData, int startIndex, int length, out double[] magnitudes, out double[] phases)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            int count = complexData.Length;
            if (startIndex < complexData.GetLowerBound(0) || (startIndex != 0 && startIndex >= count))
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("startIndex");
            }
            if (length < 0 || startIndex + length > count)
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("length");
            }

            magnitudes = new double[length];
            phases = new double[length];
            for (int source = startIndex, target = 0; source < startIndex + length; source++, target++)
            {
                // Uses the same per-element Magnitude and Phase properties, so each phase is in
                // the range -π to π.
                magnitudes[target] = complexData[source].Magnitude;
                phases[target] = complexData[source].Phase;
            }
        }

        // --------------------------------------------------------------------
        public static double[] GetPhases(ComplexDouble[] complexData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            int count = complexData.Length;
            double[] result = new double[count];
            for (int i = 0; i < count; i++)
            {
                // Gives the same phases as DecomposeArrayPolar over the full range, without also
                // computing magnitudes.
                result[i] = complexData[i].Phase;
            }
            return result;
        }

        // --------------------------------------------------------------------
        public static double[] GetMagnitudes(ComplexDouble[] complexData)
        {
            if (complexData == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("complexData");
            }

            int count = complexData.Length;
            double[] result = new double[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = complexData[i].Magnitude;
            }
            return result;
        }

        // --------------------------------------------------------------------
        public ComplexDouble Plus()
        {
            // Returning this from a struct method returns a copy, so callers cannot change the
            // original through the result.
            return this;
        }

        // --------------------------------------------------------------------
        public ComplexDouble Negate()
        {
            return new ComplexDouble(-Real, -Imaginary);
        }

        // --------------------------------------------------------------------
        public ComplexDouble Add(ComplexDouble c)
        {
            return new ComplexDouble(Real + c.Real, Imaginary + c.Imaginary);
        }

        // --------------------------------------------------------------------
        public ComplexDouble Subtract(ComplexDouble c)
        {
            return new ComplexDouble(Real - c.Real, Imaginary - c.Imaginary);
        }

        // --------------------------------------------------------------------
        public ComplexDouble Multiply(ComplexDouble c)
        {
            // Applies (a+bi)(c+di) = (ac-bd) + (ad+bc)i: (1, 2) * (3, 4) gives (3 - 8, 4 + 6) =
            // (-5, 10).
            return new ComplexDouble(Real * c.Real - Imaginary * c.Imaginary, Real * c.Imaginary + Imaginary * c.Real);
        }

        // --------------------------------------------------------------------
        public ComplexDouble Divide(ComplexDouble c)
        {
            // Multiplies by the divisor's conjugate and divides by its squared magnitude: (1, 2) /
            // (3, 4) gives a denominator of 25, a real part of (3 + 8) / 25 = 0.44 and an
            // imaginary part of (6 - 4) / 25 = 0.08. Dividing by Zero throws nothing; 0/0 yields
            // NaN in both parts.
            double denominator = c.Real * c.Real + c.Imaginary * c.Imaginary;
            return new ComplexDouble((Real * c.Real + Imaginary * c.Imaginary) / denominator, (Imaginary * c.Real - Real * c.Imaginary) / denominator);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator +(ComplexDouble c)
        {
            return c.Plus();
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator -(ComplexDouble c)
        {
            return c.Negate();
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator +(ComplexDouble c1, ComplexDouble c2)
        {
            return c1.Add(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator -(ComplexDouble c1, ComplexDouble c2)
        {
            return c1.Subtract(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator *(ComplexDouble c1, ComplexDouble c2)
        {
            return c1.Multiply(c2);
        }

        // --------------------------------------------------------------------
        public static ComplexDouble operator /(ComplexDouble c1, ComplexDouble c2)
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

            // The values are written under the same keys the private constructor reads, as
            // doubles, so the round trip keeps the exact bits.
            info.AddValue(RealKey, Real);
            info.AddValue(ImaginaryKey, Imaginary);
        }

        // --------------------------------------------------------------------
        public bool Equals(ComplexDouble other)
        {
            // double.Equals, which the default comparer uses, treats NaN as equal to NaN and 0.0
            // as equal to -0.0, so a value holding NaN still equals itself.
            if (EqualityComparer<double>.Default.Equals(Real, other.Real))
            {
                return EqualityComparer<double>.Default.Equals(Imaginary, other.Imaginary);
            }
            return false;
        }

        // --------------------------------------------------------------------
        public static bool operator ==(ComplexDouble left, ComplexDouble right)
        {
            // The default comparer for a struct that implements IEquatable calls
            // Equals(ComplexDouble), so == shares the NaN-equals-NaN rule instead of the one in
            // double's own ==.
            return EqualityComparer<ComplexDouble>.Default.Equals(left, right);
        }

        // --------------------------------------------------------------------
        public static bool operator !=(ComplexDouble left, ComplexDouble right)
        {
            return !EqualityComparer<ComplexDouble>.Default.Equals(left, right);
        }

        // --------------------------------------------------------------------
        public override bool Equals(object obj)
        {
            // Null or any other boxed type, including ComplexInt16, gives false.
            if (obj is ComplexDouble)
            {
                return Equals((ComplexDouble)obj);
            }
            return false;
        }

        // --------------------------------------------------------------------
        public override int GetHashCode()
        {
            // (hash << 5) + hash multiplies the real hash by 33 before the XOR, so swapping the
            // real and imaginary parts usually changes the hash.
            int hash = EqualityComparer<double>.Default.GetHashCode(Real);
            hash = ((hash << 5) + hash) ^ EqualityComparer<double>.Default.GetHashCode(Imaginary);
            return hash;
        }
    }
}
