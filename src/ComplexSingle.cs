using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
	/// <summary>Wraps a complex number containing two single-precision
	/// members.</summary>
	[Serializable]
	[TypeConverter(typeof(ComplexSingleConverter))]
	public struct ComplexSingle : IFormattable, ISerializable, IEquatable<ComplexSingle>
	{
		const string RealKey = "Real";
		const string ImaginaryKey = "Imaginary";

		/// <summary>Initializes a new instance of the <see cref="ComplexSingle">ComplexSingle</see> structure.</summary>
		/// <param name="real">The real number.</param>
		/// <param name="imaginary">The imaginary number.</param>
		/// <remarks>The instance will contain the cartesian representation of the
		/// complex number.</remarks>
		public ComplexSingle(float real, float imaginary) : this()
		{
			Real = real;
			Imaginary = imaginary;
		}
		/// <summary>Gets the magnitude of the complex number.</summary>
		/// <value>The magnitude.</value>
		/// <seealso cref="Phase"/>
		/// <seealso cref="FromPolar"/>
		public float Magnitude => (float)Math.Sqrt(((Real * Real) + (Imaginary * Imaginary)));
		/// <summary>Gets the phase of the complex number, which is the angle expressed as radians subtended by the real-coordinate axis.</summary>
		/// <value>The phase.</value>
		/// <seealso cref="Magnitude"/>
		/// <seealso cref="FromPolar"/>
		public float Phase => (float)Math.Atan2(Imaginary, Real);
		/// <summary>Converts from a polar-coordinate form of a complex number to a cartesian form.</summary>
		/// <param name="magnitude">The magnitude.</param>
		/// <param name="phase">The phase.</param>
		/// <returns>The cartesian form of the complex number.</returns>
		public static ComplexSingle FromPolar(float magnitude, float phase)
			=> new ComplexSingle((float)(magnitude * Math.Cos(phase)), (float)(magnitude * Math.Sin(phase)));
		/// <summary>Converts from a single into a complex number.</summary>
		/// <param name="real">The number to convert.</param>
		/// <returns>The converted number.</returns>
		public static ComplexSingle FromSingle(float real) => new ComplexSingle(real, 0);
		/// <summary>Converts from a single into a complex number.</summary>
		/// <param name="real">The number to convert.</param>
		/// <returns>The converted number.</returns>
		public static explicit operator ComplexSingle(float real) => FromSingle(real);
		/// <summary>Converts the value of this instance to its equivalent string representation.</summary>
		/// <returns>The string representation.</returns>
		public override string ToString() => ToString(null, null);
		/// <summary>Converts the value in this instance to its equivalent representation string, using the specified format.</summary>
		/// <param name="format">The format.</param>
		/// <returns>The string representation.</returns>
		public string ToString(string format) => ToString(format, null);
		/// <summary>Converts the value in this instance to its equivalent representation string, using the specified format and culture-specific format information.</summary>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns>The string representation.</returns>
		public string ToString(IFormatProvider formatProvider) => ToString(null, formatProvider);
		/// <summary>Converts the value in this instance to its equivalent representation string, using the specified format and culture-specific format information.</summary>
		/// <param name="format">The format.</param>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns>The string representation.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			var real = Real.ToString(format, formatProvider);
			var imaginary = Math.Abs(Imaginary).ToString(format, formatProvider);
			var info = ComplexParser.GetNumberFormat(formatProvider);

			var realNegativeSign = Real.IsNegativeZero() ? info.NegativeSign : null;
			var imaginarySign = (Imaginary < 0 || Imaginary.IsNegativeZero()) ? info.NegativeSign : info.PositiveSign;
			return string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} {3}i",
				realNegativeSign, real, imaginarySign, imaginary);
		}
		/// <summary>Converts the specified string representation of a complex number to its <see cref="ComplexSingle">ComplexSingle</see> equivalent.</summary>
		/// <param name="input">The string to convert.</param>
		/// <returns>The converted number.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="input"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="input"/> is not in a valid format.</exception>
		public static ComplexSingle Parse(string input) => Parse(input, null);
		/// <summary>Converts the specified string representation of a complex number to its <see cref="ComplexSingle">ComplexSingle</see> equivalent, using the specified culture-specific format information.</summary>
		/// <param name="input">The string to convert.</param>
		/// <param name="provider">The format provider.</param>
		/// <returns>The converted number.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="input"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="input"/> is not in a valid format.</exception>
		public static ComplexSingle Parse(string input, IFormatProvider provider)
		{
			if(input == null) throw ExceptionBuilderBase.ArgumentNull(nameof(input));
			if(!ComplexParser.AttemptParse(input, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands |
				NumberStyles.AllowExponent, provider, ComplexParser.TryParseSingle,
				out float real, out float imaginary)) throw ExceptionBuilder.InvalidComplexSingleFormat(input);
			return new ComplexSingle(real, imaginary);
		}
		/// <summary>Converts the specified string representation of a complex number to its <see cref="ComplexSingle">ComplexSingle</see> equivalent.</summary>
		/// <param name="input">The string to convert.</param>
		/// <param name="result">The converted number.</param>
		/// <returns>True if the specified string succesfully converted; otherwise, false.</returns>
		public static bool TryParse(string input, out ComplexSingle result) => TryParse(input, null, out result);
		/// <summary>Converts the specified string representation of a complex number to its <see cref="ComplexSingle">ComplexSingle</see> equivalent, using the specified culture-specific format information.</summary>
		/// <param name="input">The string to convert.</param>
		/// <param name="provider">The format provider.</param>
		/// <param name="result">The converted number.</param>
		/// <returns>True if the specified string succesfully converted; otherwise, false.</returns>
		public static bool TryParse(string input, IFormatProvider provider, out ComplexSingle result)
		{
			var success = ComplexParser.AttemptParse(input, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands |
				NumberStyles.AllowExponent, provider,
				ComplexParser.TryParseSingle, out float real, out float imaginary);
			result = new ComplexSingle(real, imaginary);
			return success;
		}
		/// <summary>Composes an array of complex numbers from two single-point arrays.</summary>
		/// <param name="realData">The real data array.</param>
		/// <param name="imaginaryData">The imaginary data array.</param>
		/// <returns>The composed array.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="realData"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="imaginaryData"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="imaginaryData"/> is a different length than <paramref name="realData"/>.</exception>
		public static ComplexSingle[] ComposeArray(float[] realData, float[] imaginaryData)
		{
			if(realData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(realData));
			if(imaginaryData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(imaginaryData));
			var numPts = realData.Length;
			if(numPts != imaginaryData.Length) throw ExceptionBuilder.ArrayLengthsNotEqual(nameof(imaginaryData));
			var array = new ComplexSingle[numPts];
			for(var i = 0; i < numPts; i++) array[i] = new ComplexSingle(realData[i], imaginaryData[i]);
			return array;
		}
		/// <summary>Composes an array of complex numbers from two single-point arrays.</summary>
		/// <param name="realData">The real data array.</param>
		/// <param name="imaginaryData">The imaginary data array.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <returns>The composed array.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="realData"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="imaginaryData"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="imaginaryData"/> is a different length than <paramref name="realData"/>.</para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> is outside the valid index range of
		/// <paramref name="realData"/> </para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> +
		/// <paramref name="length"/> is greater than the valid index range of
		/// <paramref name="realData"/>.</para></exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="length"/> is less than zero.</exception>
		public static ComplexSingle[] ComposeArray(float[] realData, float[] imaginaryData, int startIndex, int length)
		{
			if(realData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(realData));
			if(imaginaryData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(imaginaryData));
			var totalLen = realData.Length;
			if(totalLen != imaginaryData.Length) throw ExceptionBuilder.ArrayLengthsNotEqual(nameof(imaginaryData));
			if(startIndex < realData.GetLowerBound(0) || startIndex >= totalLen)
				throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(startIndex));
			if(length < 0 || startIndex + length > totalLen) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(length));
			var array = new ComplexSingle[length];
			for(int i = startIndex, dest = 0; i < startIndex + length; i++, dest++) array[dest] = new ComplexSingle(realData[i], imaginaryData[i]);
			return array;
		}
		/// <summary>Composes an array of complex numbers from two arrays containing the polar forms of complex numbers.</summary>
		/// <param name="magnitudes">An array of magnitudes.</param>
		/// <param name="phases">An array of phases.</param>
		/// <returns>The composed array.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="magnitudes"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="phases"/> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="phases"/> is a different length than <paramref name="magnitudes"/>.</exception>
		public static ComplexSingle[] ComposeArrayPolar(float[] magnitudes, float[] phases)
		{
			if(magnitudes == null) throw ExceptionBuilderBase.ArgumentNull(nameof(magnitudes));
			if(phases == null) throw ExceptionBuilderBase.ArgumentNull(nameof(phases));
			var len = magnitudes.Length;
			if(len != phases.Length) throw ExceptionBuilder.ArrayLengthsNotEqual(nameof(phases));
			var array = new ComplexSingle[len];
			for(var i = 0; i < len; i++) array[i] = FromPolar(magnitudes[i], phases[i]);
			return array;
		}
		/// <summary>Composes an array of complex numbers from two arrays containing the polar forms of complex numbers.</summary>
		/// <param name="magnitudes">An array of magnitudes.</param>
		/// <param name="phases">An array of phases.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <returns>The composed array.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="magnitudes"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="phases"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="phases"/> is a different length than <paramref name="magnitudes"/>.</para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> is outside the valid index range of
		/// <paramref name="magnitudes"/> </para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> +
		/// <paramref name="length"/> is greater than the valid index range of
		/// <paramref name="magnitudes"/>.</para></exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="length"/> is less than zero.</exception>
		public static ComplexSingle[] ComposeArrayPolar(float[] magnitudes, float[] phases, int startIndex, int length)
		{
			if(magnitudes == null) throw ExceptionBuilderBase.ArgumentNull(nameof(magnitudes));
			if(phases == null) throw ExceptionBuilderBase.ArgumentNull(nameof(phases));
			var totalLen = magnitudes.Length;
			if(totalLen != phases.Length) throw ExceptionBuilder.ArrayLengthsNotEqual(nameof(phases));
			if(startIndex < magnitudes.GetLowerBound(0) || startIndex >= totalLen)
				throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(startIndex));
			if(length < 0 || startIndex + length > totalLen) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(length));
			var array = new ComplexSingle[length];
			for(int i = startIndex, dest = 0; i < startIndex + length; i++, dest++) array[dest] = FromPolar(magnitudes[i], phases[i]);
			return array;
		}
		/// <summary>Decomposes an array of complex numbers into two single-point arrays.</summary>
		/// <param name="complexData">An array of complex numbers.</param>
		/// <param name="realData">The real data array.</param>
		/// <param name="imaginaryData">The imaginary data array.</param>
		/// <exception cref="ArgumentNullException"><paramref name="complexData"/> is null.</exception>
		public static void DecomposeArray(ComplexSingle[] complexData, out float[] realData, out float[] imaginaryData)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var length = complexData.Length;
			DecomposeArray(complexData, 0, length, out realData, out imaginaryData);
		}
		/// <summary>Decomposes an array of complex numbers into two single-point arrays.</summary>
		/// <param name="complexData">An array of complex numbers.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <param name="realData">The real data array.</param>
		/// <param name="imaginaryData">The imaginary data array.</param>
		/// <exception cref="ArgumentNullException"><paramref name="complexData"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="startIndex"/> is outside the valid index range of
		/// <paramref name="complexData"/> </para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> +
		/// <paramref name="length"/> is greater than the valid index range of
		/// <paramref name="complexData"/>.</para></exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="length"/> is less than zero.</exception>
		public static void DecomposeArray(ComplexSingle[] complexData, int startIndex, int length, out float[] realData, out float[] imaginaryData)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var dataLength = complexData.Length;
			if(startIndex < complexData.GetLowerBound(0) ||
				(startIndex != 0 && startIndex >= dataLength)) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(startIndex));
			if(length < 0 || startIndex + length > dataLength) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(length));
			realData = new float[length];
			imaginaryData = new float[length];
			for(int i = startIndex, dest = 0; i < startIndex + length; i++, dest++)
			{
				realData[dest] = complexData[i].Real;
				imaginaryData[dest] = complexData[i].Imaginary;
			}
		}
		/// <summary>Decomposes an array of complex numbers into two arrays containing the polar forms of their complex numbers.</summary>
		/// <param name="complexData">An array of complex numbers.</param>
		/// <param name="magnitudes">An array of magnitudes.</param>
		/// <param name="phases">An array of phases.</param>
		/// <exception cref="ArgumentNullException"><paramref name="complexData"/> is null.</exception>
		public static void DecomposeArrayPolar(ComplexSingle[] complexData, out float[] magnitudes, out float[] phases)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var length = complexData.Length;
			DecomposeArrayPolar(complexData, 0, length, out magnitudes, out phases);
		}
		/// <summary>Decomposes an array of complex numbers into two arrays containing the polar forms of their complex numbers.</summary>
		/// <param name="complexData">An array of complex numbers.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <param name="magnitudes">An array of magnitudes.</param>
		/// <param name="phases">An array of phases.</param>
		/// <exception cref="ArgumentNullException"><paramref name="complexData"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="startIndex"/> is outside the valid index range of
		/// <paramref name="complexData"/> </para>
		/// <para>-or-</para>
		/// <para><paramref name="startIndex"/> +
		/// <paramref name="length"/> is greater than the valid index range of
		/// <paramref name="complexData"/>.</para></exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="length"/> is less than zero.</exception>
		public static void DecomposeArrayPolar(ComplexSingle[] complexData, int startIndex, int length, out float[] magnitudes, out float[] phases)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var dataLength = complexData.Length;
			if(startIndex < complexData.GetLowerBound(0) ||
				(startIndex != 0 && startIndex >= dataLength)) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(startIndex));
			if(length < 0 || startIndex + length > dataLength) throw ExceptionBuilderBase.ArgumentOutOfRange(nameof(length));
			magnitudes = new float[length];
			phases = new float[length];
			for(int i = startIndex, dest = 0; i < startIndex + length; i++, dest++)
			{
				magnitudes[dest] = complexData[i].Magnitude;
				phases[dest] = complexData[i].Phase;
			}
		}
		/// <summary>Gets the phases of the specified complex data.</summary>
		/// <param name="complexData">The complex data.</param>
		/// <returns>An array of phases.</returns>
		/// <seealso cref="Phase"/>
		public static float[] GetPhases(ComplexSingle[] complexData)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var l = complexData.Length;
			var data = new float[l];
			for(var i = 0; i < l; i++) data[i] = complexData[i].Phase;
			return data;
		}
		/// <summary>Gets the magnitudes of the specified complex data.</summary>
		/// <param name="complexData">The complex data.</param>
		/// <returns>An array of magnitudes.</returns>
		/// <seealso cref="Magnitude"/>
		public static float[] GetMagnitudes(ComplexSingle[] complexData)
		{
			if(complexData == null) throw ExceptionBuilderBase.ArgumentNull(nameof(complexData));
			var l = complexData.Length;
			var data = new float[l];
			for(var i = 0; i < l; i++) data[i] = complexData[i].Magnitude;
			return data;
		}
		/// <summary>Gets a value containing the zero value for the <see cref="ComplexSingle">ComplexSingle</see> type.</summary>
		/// <returns>A zero complex number.</returns>
		public static ComplexSingle Zero => new ComplexSingle(0, 0);
		/// <summary>Gets a new <see cref="ComplexSingle">ComplexSingle</see> with the opposite sign of the imaginary part.</summary>
		/// <value>The complex conjugate.</value>
		public ComplexSingle ComplexConjugate => new ComplexSingle(Real, -Imaginary);
		/// <summary>Returns a copy of this object.</summary>
		/// <returns>A copy of this object.</returns>
		public ComplexSingle Plus() => this;
		/// <summary>Returns the negation of this object.</summary>
		/// <returns>The negation of this object.</returns>
		public ComplexSingle Negate() => new ComplexSingle(-Real, -Imaginary);
		/// <summary>Adds this object to another complex number.</summary>
		/// <param name="c">The complex number to add.</param>
		/// <returns>The sum.</returns>
		public ComplexSingle Add(ComplexSingle c) => new ComplexSingle(Real + c.Real, Imaginary + c.Imaginary);
		/// <summary>Subtracts another complex number from this object.</summary>
		/// <param name="c">The complex number to subtract.</param>
		/// <returns>The difference.</returns>
		public ComplexSingle Subtract(ComplexSingle c) => new ComplexSingle(Real - c.Real, Imaginary - c.Imaginary);
		/// <summary>Multiplies another complex number with this object.</summary>
		/// <param name="c">The complex number to multiply.</param>
		/// <returns>The product.</returns>
		public ComplexSingle Multiply(ComplexSingle c) => new ComplexSingle((Real * c.Real) - (Imaginary * c.Imaginary),
			(Real * c.Imaginary) + (Imaginary * c.Real));
		/// <summary>Divides another complex number into this object.</summary>
		/// <param name="c">The complex number to divide.</param>
		/// <returns>The quotient.</returns>
		public ComplexSingle Divide(ComplexSingle c)
		{
			var sq = (c.Real * c.Real) + (c.Imaginary * c.Imaginary);
			return new ComplexSingle(((Real * c.Real) + (Imaginary * c.Imaginary)) / sq,
				((Imaginary * c.Real) - (Real * c.Imaginary)) / sq);
		}
		/// <summary>Returns a copy of the specified object.</summary>
		/// <param name="c">The object to unary plus.</param>
		/// <returns>A copy of the object.</returns>
		public static ComplexSingle operator +(ComplexSingle c) => c.Plus();
		/// <summary>Returns the negation of the specified object.</summary>
		/// <param name="c">The object to negate.</param>
		/// <returns>The negation of the object.</returns>
		public static ComplexSingle operator -(ComplexSingle c) => c.Negate();
		/// <summary>Adds two objects together.</summary>
		/// <param name="c1">The left side of the operator.</param>
		/// <param name="c2">The right side of the operator.</param>
		/// <returns>The sum.</returns>
		public static ComplexSingle operator +(ComplexSingle c1, ComplexSingle c2) => c1.Add(c2);
		/// <summary>Subtracts one object from another.</summary>
		/// <param name="c1">The left side of the operator.</param>
		/// <param name="c2">The right side of the operator.</param>
		/// <returns>The difference.</returns>
		public static ComplexSingle operator -(ComplexSingle c1, ComplexSingle c2) => c1.Subtract(c2);
		/// <summary>Multiplies two objects together.</summary>
		/// <param name="c1">The left side of the operator.</param>
		/// <param name="c2">The right side of the operator.</param>
		/// <returns>The product.</returns>
		public static ComplexSingle operator *(ComplexSingle c1, ComplexSingle c2) => c1.Multiply(c2);
		/// <summary>Divides one object into another.</summary>
		/// <param name="c1">The left side of the operator.</param>
		/// <param name="c2">The right side of the operator.</param>
		/// <returns>The quotient.</returns>
		public static ComplexSingle operator /(ComplexSingle c1, ComplexSingle c2) => c1.Divide(c2);

		ComplexSingle(SerializationInfo info, StreamingContext context)
			: this()
		{
			if (info == null)
				throw ExceptionBuilderBase.ArgumentNull(nameof(info));

			Real = info.GetSingle(RealKey);
			Imaginary = info.GetSingle(ImaginaryKey);
		}

		/// <summary>Provides data for a serialized object.</summary>
		/// <param name="info">The information to populate.</param>
		/// <param name="context">The information about the source or destination of the serialized stream.</param>
		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw ExceptionBuilderBase.ArgumentNull(nameof(info));

			info.AddValue(RealKey, Real);
			info.AddValue(ImaginaryKey, Imaginary);
		}

		/// <summary>Gets or sets the real part of the complex number.</summary>
		public float Real { get; set; }

		/// <summary>Gets or sets the imaginary part of the complex number.</summary>
		public float Imaginary { get; set; }

		/// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
		/// <returns>
		/// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
		/// <param name="other">An object to compare with this object.</param>
		public bool Equals(ComplexSingle other)
		{
			return Real.Equals(other.Real) && Imaginary.Equals(other.Imaginary);
		}

		/// <summary>Determines if the first object's value is equal to the second object's value.</summary>
		/// <param name="left">The object appearing on the left side of the operator.</param>
		/// <param name="right">The object appearing on the right side of the operator.</param>
		/// <returns>True if the value is equal; otherwise, false.</returns>
		public static bool operator ==(ComplexSingle left, ComplexSingle right)
		{
			return EqualityComparer<ComplexSingle>.Default.Equals(left, right);
		}

		/// <summary>Determines if the first object's value is not equal to the second object's value.</summary>
		/// <param name="left">The object appearing on the left side of the operator.</param>
		/// <param name="right">The object appearing on the right side of the operator.</param>
		/// <returns>True if the value is not equal; otherwise, false.</returns>
		public static bool operator !=(ComplexSingle left, ComplexSingle right)
		{
			return !EqualityComparer<ComplexSingle>.Default.Equals(left, right);
		}

		/// <summary>Returns a value indicating whether this instance is equal to a
		/// specified object.</summary>
		/// <param name="obj">An object to compare to this instance.</param>
		/// <returns>true if <paramref name="obj"/> is a <see cref="ComplexSingle">ComplexSingle</see> and has the same value as this instance; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			return obj is ComplexSingle && Equals((ComplexSingle)obj);
		}

		/// <summary>Returns a hash code for this instance.</summary>
		/// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
		public override int GetHashCode()
		{
			var hashCode = EqualityComparer<float>.Default.GetHashCode(Real);
			hashCode = (hashCode << 5) + hashCode ^ EqualityComparer<float>.Default.GetHashCode(Imaginary);
			return hashCode;
		}
	}
}
