using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using static System.Math;
using Log = NationalInstruments.Internal.Log;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Represents a rational (fraction) comprised of two Int32s.
	/// </summary>
	/// <remarks>
	/// <para>
	/// All arithmetic operations are performed internally using Int64s to avoid overflow, and the resulting value
	/// is reduced so that the Int32 values are not exceeded.
	/// </para>
	/// <para>
	/// Since it internally maintains the values with Int64 precision, there may be instances where an overflow
	/// occurs and cannot be represented.
	/// </para>
	/// </remarks>
	[Serializable]
	public struct RationalInt32 : IEquatable<RationalInt32>, IComparable<RationalInt32>
	{
		const string LogCategory = "RationalInt32";
		/// <summary>
		/// These bounds are also applied to the denominator, both by WithinRange and by the double
		/// conversion.
		/// </summary>
		const int MaxNumerator = int.MaxValue;
		const int MinNumerator = int.MinValue;

		/// <summary>
		/// Gets the maximum rational value that can be represented by the structure.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = Constants.StaticDebugSafeCode)]
		public static readonly RationalInt32 MaxValue = new RationalInt32(MaxNumerator);

		/// <summary>
		/// Gets the minimum rational value that can be represented by the structure.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = Constants.StaticDebugSafeCode)]
		public static readonly RationalInt32 MinValue = new RationalInt32(MinNumerator);

		/// <summary>
		/// Gets a zero rational value.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = Constants.StaticDebugSafeCode)]
		public static readonly RationalInt32 Zero = new RationalInt32(0);

		/// <summary>
		/// Gets a rational value of one.
		/// </summary>
		public static readonly RationalInt32 One = new RationalInt32(1);

		/// <summary>
		/// Gets a rational value of minus one.
		/// </summary>
		public static readonly RationalInt32 MinusOne = new RationalInt32(-1);

		/// <summary>
		/// These terms need not be in lowest form, and either term may carry the sign. The
		/// denominator is 0 only in a default-initialized struct.
		/// </summary>
		readonly int _numerator;
		readonly int _denominator;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RationalInt32"/> structure.
		/// </summary>
		/// <param name="numerator">The integer value of the numerator.</param>
		public RationalInt32(int numerator)
			: this(numerator, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RationalInt32"/> structure that has the specified numerator and
		/// denominator.
		/// </summary>
		/// <param name="numerator">The integer value of the numerator.</param>
		/// <param name="denominator">The integer value of the denominator.</param>
		public RationalInt32(int numerator, int denominator)
		{
			// Only zero is rejected. A negative denominator is stored as given, and the terms are
			// not reduced.
			denominator.GuardParam("denominator").IsInRange(denominator != 0, "Denominator cannot be zero.");
			_numerator = numerator;
			_denominator = denominator;
		}

		#endregion

		/// <summary>
		/// Gets the integer value of the numerator.
		/// </summary>
		public int Numerator
		{
			get { return _numerator; }
		}

		/// <summary>
		/// Gets the integer value of the denominator.
		/// </summary>
		public int Denominator
		{
			// The fallback to 1 is why every operation reads Denominator rather than the field, so
			// a default instance acts as 0/1.
			get
			{
				// in the case of the uninitialized struct, denominator will be 0
				// we have to allow that since there are public-facing values on the
				// structure that evaluate to 0/0. all other instances constructed
				// will have a denominator of at least 1.
#pragma warning disable 1058
				if (_denominator == 0) { return 1; }
#pragma warning restore 1058
				return _denominator;
			}
		}

		#region ToString

		/// <summary>
		/// Returns the <see cref="T:System.String"/> representation of this structure.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			int numerator = Numerator;
			int denominator = Denominator;
			// The separator is the fraction slash character, not '/'. Whole values, including
			// default instances, print as the numerator alone.
			return (denominator == 1) ? numerator.ToString(CultureInfo.CurrentCulture) : numerator + "⁄" + denominator;
		}

		#endregion

		#region Normalization

		/// <summary>
		/// Gets a value indicating whether the specified value is normalized.
		/// </summary>
		/// <param name="value">The value to test.</param>
		/// <returns>
		/// <see langword="true"/> if the value is normalized; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsNormalized(RationalInt32 value)
		{
			// A negative denominator makes the gcd negative, so a value like 1/-2 does not count
			// as normalized.
			var gcd = GreatestCommonDivisor(value.Numerator, value.Denominator);
			return gcd == 1;
		}

		/// <summary>
		/// Normalizes the specified value. Normalization reduces the numerator and denominator
		/// to their lowest possible terms.
		/// </summary>
		/// <param name="value">The value to normalize.</param>
		/// <returns>The normalized value.</returns>
		public static RationalInt32 Normalize(RationalInt32 value)
		{
			// The long path reduces the terms and moves the sign to the numerator. If the
			// denominator is -1, negating int.MinValue leaves the range, and the constructor
			// throws.
			long numerator = value.Numerator;
			long denominator = value.Denominator;
			Normalize(ref numerator, ref denominator);
			var normalizedValue = new RationalInt32(numerator, denominator);
			Log.Info(LogCategory, "Normalized value of {0} to {1}.", value, normalizedValue);
			return normalizedValue;
		}

		#endregion

		#region Explicit / Implicit Conversions

		/// <inheritdoc />
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = Constants.StaticDebugSafeCode)]
		public static implicit operator RationalInt32(int value)
		{
			Log.Verbose(LogCategory, "Converting Int32 value {0} to RationalInt32.", value);
			return new RationalInt32(value, 1);
		}

		/// <inheritdoc />
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = Constants.StaticDebugSafeCode)]
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = Constants.StaticDebugSafeCode)]
		public static explicit operator RationalInt32(double value)
		{
			Log.Verbose(LogCategory, "Converting Double value {0} to RationalInt32.", value);

			// Based on http://www.apfloat.org/apfloat_java/apache/rational.html

			// The following algorithm generates the next continued fraction term for the double precision value, then sets
			// that to be the next x for the iteratition:
			//
			// a =  x 
			//      _1_
			// x =  1    +  h   / k
			//      __   ------
			//       a    1  +  g
			//            -
			//            x
			//
			// In order to keep this within bounds of the int32's, the algorithm monitors the difference between the new
			// guesses and the original double precision value (d). As soon as it recognizes that the next guesses would
			// exceed the bounds, it breaks out of the calculation.
			//
			// After the calculation, it estimates how far the guesses were from the original value by doing a double precision
			// comparison at the termination point. It then performs one additional calculation: how far off would the result
			// be if we pushed this last value to the maximum numerator before it flipped in sign? (because this would cause
			// it to go under/over the value by a fixed amount). Once this value is determined, it intuitively chooses the
			// guess that fits within the bounds of a int32 and is closer to the double precision value.

#pragma warning disable 1716
			// continued variables
			double d, x = d = Abs(value);
			long a;

			// numerator terms
			long h = 1, h1 = 0, h2;

			// denominator terms
			long k = 0, k1 = 1, k2;

			// iterate until infinity, storing off the values for each pass, and breaking when the
			// next values would exceed the numerator bounds of the rational int32 type.
			while (k * (a = (long)x) + k1 <= MaxNumerator && (k == 0 || h * a + h1 <= MaxNumerator))
			{
				h2 = h1; h1 = h;
				h = a * h1 + h2;
				k2 = k1; k1 = k;
				k = a * k1 + k2;

				// The fraction is exact. Going on would divide by zero in the next step.
				if (x == a) { break; }

				x = 1.0d / (x - a);

				// The remainder is so small that the next term could not fit the bounds.
				if (x > MaxNumerator) { break; }
			}

			// store off the current values
			long previousH = h, previousK = k;

			// calculate the difference between the current value and the resulting value
			double previousE = Abs(d - (previousH / (double)previousK));

			// determine how much the guess can be pushed until it would exceed the MaxNumerator
			a = (MaxNumerator - k1) / k;
			// For an input of 0 the loop ends with h == 0. This guard avoids dividing by it, and
			// the result is still 0/1.
			if (h != 0) { a = Min(a, (MaxNumerator - h1) / h); }

			// recalculate what the value would be if we pushed the guess to the numeric limit
			h = h * a + h1;
			k = k * a + k1;

			long maxValueH = h;
			long maxValueK = k;

			// calculate the difference between the max value and the previous value
			double maxValueE = Abs(d - (maxValueH / (double)maxValueK));
#pragma warning restore 1716

			// which resulting guess is closer to the double precision value (without exceeding the bounds)?
			long resultH;
			long resultK;
			double resultE;
			// The earlier convergent wins ties, since it has the smaller terms.
			if (previousE <= maxValueE)
			{
				resultH = previousH;
				resultK = previousK;
				resultE = previousE;
			}
			else
			{
				resultH = maxValueH;
				resultK = maxValueK;
				resultE = maxValueE;
			}

			// The loop works on Abs(value), so the sign is restored here on the numerator only.
			var result = new RationalInt32(value < 0 ? -resultH : resultH, resultK);
			Log.Verbose(LogCategory, "Approximated Double value {0} with RationalInt32 value {1} ({2}, e={3}).", value, result, (double)result, resultE);
			return result;
		}

		/// <summary>
		/// Converts an explicitly specified value to type <see cref="RationalInt32"/>.
		/// </summary>
		/// <param name="value">The <see cref="RationalInt32"/> value.</param>
		/// <returns>The <see cref="RationalInt32"/> value of the value.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = Constants.StaticDebugSafeCode)]
		public static explicit operator int(RationalInt32 value)
		{
			int numerator = value.Numerator;
			int denominator = value.Denominator;
			// Non-exact quotients are rounded in decimal with Math.Round's default to-even rule.
			// Example: 5/2 gives 2, and 7/2 gives 4.
			return (numerator % denominator == 0) ? numerator / denominator : (int)Math.Round((decimal)numerator / denominator);
		}

		/// <inheritdoc />
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = Constants.StaticDebugSafeCode)]
		public static explicit operator decimal(RationalInt32 value)
		{
			// Dividing in decimal keeps up to 28 significant digits, more than a double holds.
			return value.Numerator / (decimal)value.Denominator;
		}

		/// <inheritdoc />
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = Constants.StaticDebugSafeCode)]
		public static explicit operator double(RationalInt32 value)
		{
			return value.Numerator / (double)value.Denominator;
		}

		#endregion

		#region Negate

		/// <summary>
		/// Negates the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Negated value.</returns>
		public static RationalInt32 Negate(RationalInt32 value)
		{
			// The numerator is widened first so that negating int.MinValue does not wrap. The
			// result 2147483648/1 is out of range and throws unless the denominator reduces it.
			long numerator = value.Numerator;
			long denominator = value.Denominator;
			return new RationalInt32(-numerator, denominator);
		}

		/// <summary>
		/// Inverts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Inverted value.</returns>
		public static RationalInt32 Inverse(RationalInt32 value)
		{
			return Divide(One, value);
		}

		#endregion

		#region Mathematical Operators

		/// <summary>
		/// Adds the specified left value to the specified right value.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 Add(RationalInt32 left, RationalInt32 right)
		{
			return AddInternal(left.Numerator, left.Denominator, right.Numerator, right.Denominator);
		}

		/// <summary>
		/// Subtracts the specified left value to the specified right value.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 Subtract(RationalInt32 left, RationalInt32 right)
		{
			// The cast to long comes before the minus sign so that int.MinValue negates without
			// wrapping.
			return AddInternal(left.Numerator, left.Denominator, -(long)right.Numerator, right.Denominator);
		}

		/// <summary>
		/// Multiplies the specified left value to the specified right value.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 Multiply(RationalInt32 left, RationalInt32 right)
		{
			return MultiplyInternal(left.Numerator, left.Denominator, right.Numerator, right.Denominator);
		}

		/// <summary>
		/// Divides the specified left value to the specified right value.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 Divide(RationalInt32 left, RationalInt32 right)
		{
			// This check cannot be left to the constructor. Swapping the right value's terms puts
			// its zero numerator into the denominator, and the long constructor does not reject a
			// zero denominator.
			if (right.Numerator == 0) { throw ExceptionBuilder.DivideByZero(); }

			return MultiplyInternal(left.Numerator, left.Denominator, right.Denominator, right.Numerator);
		}

		/// <summary>
		/// Returns the value of the operand (the sign of the operand is unchanged).
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator +(RationalInt32 value)
		{
			return value;
		}

		/// <summary>
		/// Returns the negated value of the operand.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator -(RationalInt32 value)
		{
			return Negate(value);
		}

		/// <summary>
		/// Increments the specified value (unary increment operator).
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator ++(RationalInt32 value)
		{
			return Add(value, One);
		}

		/// <summary>
		/// Decrements the specified value (unary decrement operator).
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator --(RationalInt32 value)
		{
			return Add(value, MinusOne);
		}

		/// <summary>
		/// Adds (binary addition operator) two rational values.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator +(RationalInt32 left, RationalInt32 right)
		{
			return Add(left, right);
		}

		/// <summary>
		/// Subtracts (binary subtraction operator) two rational values.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator -(RationalInt32 left, RationalInt32 right)
		{
			return Subtract(left, right);
		}

		/// <summary>
		/// Multiplies (binary multiplication operator) two rational values.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator *(RationalInt32 left, RationalInt32 right)
		{
			return Multiply(left, right);
		}

		/// <summary>
		/// Divides (binary division operator) two rational values.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>Resulting value.</returns>
		public static RationalInt32 operator /(RationalInt32 left, RationalInt32 right)
		{
			return Divide(left, right);
		}

		#endregion

		#region Equality

		/// <summary>
		/// Determines whether two rational is equal to each other.
		/// </summary>
		/// <param name="obj">The object to compare this instance against.</param>
		/// <returns>
		/// <see langword="true"/> if the objects are equal in value; otherwise, <see langword="false"/>.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Only boxed RationalInt32 values can be equal. Any other type, including an int,
			// returns false.
			return obj is RationalInt32 && Equals((RationalInt32)obj);
		}

		/// <summary>
		/// Returns the hash code of this rational.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="RationalInt32"/>.
		/// </returns>
		public override int GetHashCode()
		{
			long numerator = Numerator;
			long denominator = Denominator;
			Normalize(ref numerator, ref denominator);
			// Hashes the reduced form so that values Equals treats as equal hash alike. For
			// example, 2/4, 1/2 and -1/-2 all hash as 1/2.
			return ((((numerator << 5) + numerator) ^ denominator).GetHashCode());
		}

		/// <inheritdoc />
		public bool Equals(RationalInt32 other)
		{
			long numerator = Numerator;
			int denominator = Denominator;
			long otherNumerator = other.Numerator;
			int otherDenominator = other.Denominator;
			// This is a cross-multiplied comparison, so 1/2 equals 2/4 without either being
			// reduced.
			Normalize(ref numerator, denominator, ref otherNumerator, otherDenominator);
			return (numerator == otherNumerator);
		}

		/// <summary>
		/// Determines if two RationalInt32 are equal.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the two rationals are equal;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public static bool operator ==(RationalInt32 left, RationalInt32 right)
		{
			return left.Equals(right);
		}

		/// <summary>
		/// Determines if two RationalInt32 are not equal.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true" /> if the two rationals are not equal;
		/// otherwise, <see langword="false" />.
		/// </returns>
		public static bool operator !=(RationalInt32 left, RationalInt32 right)
		{
			return !left.Equals(right);
		}

		#endregion

		#region Comparison

		/// <summary>
		/// Compares this instance to a specified rational and indicates whether the value is earlier
		/// than, the same as, or later than the other value.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns>
		/// An indication of whether this value is earlier than, the same as, or later than the other value.
		/// </returns>
		public int CompareTo(RationalInt32 other)
		{
			long numerator = Numerator;
			int denominator = Denominator;
			long otherNumerator = other.Numerator;
			int otherDenominator = other.Denominator;
			// After the shared positive denominator, comparing the numerators orders the values
			// correctly.
			Normalize(ref numerator, denominator, ref otherNumerator, otherDenominator);
			return numerator.CompareTo(otherNumerator);
		}

		/// <summary>
		/// Determines whether the first value is earlier than to the second one.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the first is earlier than the other; <see langword="false"/> otherwise.
		/// </returns>
		public static bool operator <(RationalInt32 left, RationalInt32 right)
		{
			return left.CompareTo(right) < 0;
		}

		/// <summary>
		/// Determines whether the first value is earlier than or equal to to the second one.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the first is earlier than or equal to the other; <see langword="false"/> otherwise.
		/// </returns>
		public static bool operator <=(RationalInt32 left, RationalInt32 right)
		{
			return left.CompareTo(right) <= 0;
		}

		/// <summary>
		/// Determines whether the first value is later than to the second one.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the first is later than the other; <see langword="false"/> otherwise.
		/// </returns>
		public static bool operator >(RationalInt32 left, RationalInt32 right)
		{
			return left.CompareTo(right) > 0;
		}

		/// <summary>
		/// Determines whether the first value is later than or equal to the second one.
		/// </summary>
		/// <param name="left">One to compare.</param>
		/// <param name="right">The other to compare.</param>
		/// <returns>
		/// <see langword="true"/> if the first is later than or equal to the other; <see langword="false"/> otherwise.
		/// </returns>
		public static bool operator >=(RationalInt32 left, RationalInt32 right)
		{
			return left.CompareTo(right) >= 0;
		}

		#endregion

		#region Private Implementation

		/// <summary>
		/// Initializes a new instance of the <see cref="RationalInt32"/> struct that has the specified numerator and
		/// denominator.
		/// </summary>
		/// <param name="numerator">The integer value of the numerator.</param>
		/// <param name="denominator">The integer value of the denominator.</param>
		RationalInt32(long numerator, long denominator)
		{
			// Values already within Int32 range are stored exactly as given, without reduction, so
			// a product such as 2/4 stays 2/4. Reduction happens only when a term is out of range,
			// and the overflow is thrown only if the reduced terms still do not fit.
			if (!NormalizeToRange(ref numerator, ref denominator))
			{
				throw ExceptionBuilder.Overflow();
			}

			_numerator = (int)numerator;
			_denominator = (int)denominator;
		}

		/// <summary>
		/// Calculates the greatest common divisor using the euclidean algorithm.
		/// </summary>
		/// <param name="left">The left value.</param>
		/// <param name="right">The right value.</param>
		/// <returns>The greatest common divisor.</returns>
		internal static long GreatestCommonDivisor(long left, long right)
		{
			long a = left;
			long b = right;
			while (b != 0)
			{
				long t = b;
				b = a % b;
				a = t;
			}

			// ensure that the gcd takes the sign from the rational
			return ((right < 0) == (a < 0)) ? a : -a;
		}

		/// <summary>
		/// Determines if the value provided is within the bounds of a Int32.
		/// </summary>
		/// <param name="value">Value to test.</param>
		/// <returns>
		/// <see langword="true"/> if it is within bounds; otherwise, <see langword="false"/>.
		/// </returns>
		static bool WithinRange(long value)
		{
			return MinNumerator <= value && value <= MaxNumerator;
		}

		/// <summary>
		/// Normalizes the values of the rational if necessary to bring them within bounds.
		/// </summary>
		/// <param name="numerator">The numerator.</param>
		/// <param name="denominator">The denominator.</param>
		/// <returns>
		/// <see langword="true"/> if the value were is within range or was successfully normalized;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		static bool NormalizeToRange(ref long numerator, ref long denominator)
		{
			// Example: 4294967294/4 is out of range, but it reduces to 2147483647/2, which fits.
			bool withinRange = WithinRange(numerator) && WithinRange(denominator);
			if (!withinRange)
			{
				Log.Info(LogCategory, "Attempting to normalize rational numerator {0} and denominator {1} to bring values in range.", numerator, denominator);
				Normalize(ref numerator, ref denominator);
				withinRange = WithinRange(numerator) && WithinRange(denominator);
			}

			return withinRange;
		}

		/// <summary>
		/// Normalizes the specified value. Normalization reduces the numerator and denominator
		/// to their lowest possible terms.
		/// </summary>
		/// <param name="numerator">The value to normalize.</param>
		/// <param name="denominator">The value to normalize.</param>
		/// <remarks>This method overwrites the ref parameters with the normalized value.</remarks>
		static void Normalize(ref long numerator, ref long denominator)
		{
			// reduce the value to its lowest terms
			long gcd = GreatestCommonDivisor(numerator, denominator);
			// The gcd is nonzero whenever the denominator is nonzero, and the Denominator property
			// never returns 0.
			numerator = numerator / gcd;
			denominator = denominator / gcd;
		}

		/// <summary>
		/// Normalizes the denominators.
		/// </summary>
		/// <param name="leftNumerator">The left numerator.</param>
		/// <param name="leftDenominator">The left denominator.</param>
		/// <param name="rightNumerator">The right numerator.</param>
		/// <param name="rightDenominator">The right denominator.</param>
		/// <returns>
		/// Normalized denominator.
		/// </returns>
		static long Normalize(ref long leftNumerator, int leftDenominator, ref long rightNumerator, int rightDenominator)
		{
			long denominator;
			// Equal denominators are not multiplied, which keeps the numerators smaller. A
			// negative shared denominator is still flipped below.
			if (leftDenominator == rightDenominator)
			{
				denominator = leftDenominator;
			}
			else
			{
				denominator = (long)leftDenominator * rightDenominator;
				leftNumerator = leftNumerator * rightDenominator;
				rightNumerator = rightNumerator * leftDenominator;
			}

			// Without this flip, a negative shared denominator would reverse the order reported by
			// CompareTo. AddInternal would also build a result whose denominator carries the sign.
			if (denominator < 0)
			{
				denominator = -denominator;
				leftNumerator = -leftNumerator;
				rightNumerator = -rightNumerator;
			}

			return denominator;
		}

		/// <summary>
		/// Adds the two values.
		/// </summary>
		/// <param name="leftNumerator">The left numerator.</param>
		/// <param name="leftDenominator">The left denominator.</param>
		/// <param name="rightNumerator">The right numerator.</param>
		/// <param name="rightDenominator">The right denominator.</param>
		/// <returns>Result of binary operation.</returns>
		static RationalInt32 AddInternal(long leftNumerator, int leftDenominator, long rightNumerator, int rightDenominator)
		{
			long denominator = Normalize(ref leftNumerator, leftDenominator, ref rightNumerator, rightDenominator);
			// The sum is reduced only if it exceeds Int32 range. Otherwise, 1/4 + 1/4 is stored as
			// 2/4.
			return new RationalInt32(leftNumerator + rightNumerator, denominator);
		}

		/// <summary>
		/// Multiplies the two values.
		/// </summary>
		/// <param name="leftNumerator">The left numerator.</param>
		/// <param name="leftDenominator">The left denominator.</param>
		/// <param name="rightNumerator">The right numerator.</param>
		/// <param name="rightDenominator">The right denominator.</param>
		/// <returns>Result of binary operation.</returns>
		static RationalInt32 MultiplyInternal(int leftNumerator, int leftDenominator, int rightNumerator, int rightDenominator)
		{
			// The product of two ints always fits in a long. Range is checked only afterwards, in
			// the constructor.
			long numerator = (long)leftNumerator * rightNumerator;
			long denominator = (long)leftDenominator * rightDenominator;
			return new RationalInt32(numerator, denominator);
		}

		#endregion
	}
}
