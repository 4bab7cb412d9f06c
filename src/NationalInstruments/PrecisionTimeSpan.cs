using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Represents a span of time to precision of yoctoseconds (10^-24).
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(PrecisionTimeSpanConverter))]
    public struct PrecisionTimeSpan : ISerializable, IComparable, IComparable<PrecisionTimeSpan>, IEquatable<PrecisionTimeSpan>
    {
        /// <summary>
        /// One fractional tick is 2^-64 s, so FractionalSecondTicks covers one second in a ulong.
        /// For example, 2^63 ticks is 0.5 s and 2^62 ticks is 0.25 s.
        /// </summary>
        public static readonly double SecondsPerFractionalTicks = Math.Pow(2, -64);

        internal const bool AllowNegatives = true;
        /// <summary>
        /// These key names are the serialized form. GetObjectData and the deserialization
        /// constructor must use the same strings, and renaming them stops earlier streams from
        /// being read.
        /// </summary>
        private const string WholeSecondsKey = "WholeSeconds";
        private const string FractionalSecondTicksKey = "FractionalSecondTicks";

        private readonly PrecisionTimeValue _precisionTimeValue;
        /// <summary>
        /// This is a lazily filled TimeSpan cache, and a Ticks value of 0 means it has not been
        /// computed yet. It is not readonly because CalculateTimeSpan writes it after construction.
        /// </summary>
        private TimeSpan _timeSpan;

        /// <summary>
        /// Represents the largest possible value of a PrecisionTimeSpan.
        /// </summary>
        public static readonly PrecisionTimeSpan MaxValue = new PrecisionTimeSpan(PrecisionTimeValue.MaxValue);

        /// <summary>
        /// Represents the smallest possible value of a PrecisionTimeSpan.
        /// </summary>
        public static readonly PrecisionTimeSpan MinValue = new PrecisionTimeSpan(PrecisionTimeValue.MinValue);

        /// <summary>
        /// Represents the zero value of a PrecisionTimeSpan.
        /// </summary>
		public static readonly PrecisionTimeSpan Zero = new PrecisionTimeSpan(0L, 0L);

        /// <summary>
        /// Initializes a new instance of <see cref="PrecisionTimeSpan"/> to a specific number of seconds and fractional ticks.
        /// </summary>
        /// <param name="wholeSeconds">A whole number of seconds.</param>
        /// <param name="fractionalSecondTicks">A fractional number of seconds, expressed in ticks.</param>
        [CLSCompliant(false)]
        public PrecisionTimeSpan(long wholeSeconds, ulong fractionalSecondTicks)
        {
            // The fractional part is in 2^-64 s units. The long overload reinterprets its argument
            // bitwise through unchecked, so -1 arrives here as ulong.MaxValue.
            _precisionTimeValue = new PrecisionTimeValue(wholeSeconds, fractionalSecondTicks);
            // The cache is left at zero so the first ToTimeSpan or ToString call computes it.
            _timeSpan = new TimeSpan();
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PrecisionTimeSpan"/> to a specific number of seconds and fractional ticks.
        /// </summary>
        /// <param name="wholeSeconds">A whole number of seconds.</param>
        /// <param name="fractionalSecondTicks">A fractional number of seconds, expressed in ticks.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PrecisionTimeSpan(long wholeSeconds, long fractionalSecondTicks) : this(wholeSeconds, unchecked((ulong)fractionalSecondTicks))
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PrecisionTimeSpan"/> from a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        public PrecisionTimeSpan(TimeSpan timeSpan)
        {
            // The source TimeSpan is cached directly, so converting back returns the same ticks
            // without recomputing them.
            _precisionTimeValue = new PrecisionTimeValue(timeSpan.Ticks);
            _timeSpan = timeSpan;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PrecisionTimeSpan"/> from a <see cref="double"/> using a measurement of seconds.
        /// </summary>
        /// <param name="seconds">The number of seconds.</param>
        public PrecisionTimeSpan(double seconds)
        {
            // The range check runs before construction, so an out-of-range value fails as
            // ArgumentOutOfRange naming "seconds". Unlike FromSeconds, infinities are not mapped
            // to MaxValue or MinValue here.
            if (PrecisionTimeValue.IsOutOfRange(seconds, long.MinValue))
            {
                throw ExceptionBuilderBase.ArgumentOutOfRange("seconds");
            }

            _precisionTimeValue = new PrecisionTimeValue(seconds, TimeUnit.Seconds, "seconds");
            _timeSpan = new TimeSpan();
        }

        /// <summary>
        /// This deserialization constructor reads only the two value fields, and the TimeSpan cache
        /// is rebuilt on demand.
        /// </summary>
        private PrecisionTimeSpan(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            // The casts unbox, so the stored values must be exactly a long and a ulong, as
            // GetObjectData writes them.
            long w = (long)info.GetValue(WholeSecondsKey, typeof(long));
            ulong f = (ulong)info.GetValue(FractionalSecondTicksKey, typeof(ulong));
            _precisionTimeValue = new PrecisionTimeValue(w, f);
            _timeSpan = new TimeSpan();
        }

        /// <summary>
        /// This constructor leaves the cache empty. MinValue, MaxValue, Create and the arithmetic
        /// operators all build results through it.
        /// </summary>
        internal PrecisionTimeSpan(PrecisionTimeValue precisionTimeValue)
        {
            _precisionTimeValue = precisionTimeValue;
            _timeSpan = new TimeSpan();
        }

        /// <summary>
        /// Converts this object to an existing <see cref="TimeSpan"/>.
        /// </summary>
        /// <returns>The existing time span.</returns>
        public TimeSpan ToTimeSpan()
        {
			// This call is needed because only the TimeSpan-based constructor fills the cache, and
			// every other construction path leaves it at zero.
			CalculateTimeSpan();
            return _timeSpan;
        }

		private void CalculateTimeSpan()
		{
			// Zero ticks doubles as the not-computed marker. A nonzero span shorter than one
			// TimeSpan tick (100 ns) also truncates to 0, so it is recomputed on every call.
			if (_timeSpan.Ticks == 0 && this != Zero)
			{
				// 922337203685.4775808 s is long.MaxValue ticks at 10^7 ticks per second, which is
				// the limit of TimeSpan. WholeSeconds is integral, so 922337203686 or more
				// saturates to TimeSpan.MaxValue instead of reaching the long cast below.
				if (WholeSeconds >= 922337203685.4775808)
				{
					_timeSpan = TimeSpan.MaxValue;
                    return;
                }
				else if (WholeSeconds <= -922337203685.4775808)
				{
					_timeSpan = TimeSpan.MinValue;
					return;
				}
				decimal decimalTicks = PrecisionTimeValue.GetDecimalTicks(_precisionTimeValue);
				// The explicit decimal-to-long cast truncates toward zero, dropping anything below
				// one 100 ns tick. For example, 1.00000015 s is 10000001.5 ticks and becomes
				// 10000001.
				_timeSpan = new TimeSpan((long)decimalTicks);
			}
		}

        internal PrecisionTimeValue GetPrecisionTimeValue()
        {
            return _precisionTimeValue;
        }

        /// <summary>
        /// Constructs a new instance from a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="timeSpan">The time span.</param>
        /// <returns>The new precision time span.</returns>
		public static PrecisionTimeSpan FromTimeSpan(TimeSpan timeSpan)
		{
			return new PrecisionTimeSpan(timeSpan);
		}

        /// <summary>
        /// Constructs a new instance from a specified amount of days.
        /// </summary>
        /// <param name="value">An amount of days.</param>
        /// <returns>A time span equal to the specified amount of days.</returns>
        public static PrecisionTimeSpan FromDays(double value)
        {
            return Create(value, TimeUnit.Days);
        }

        /// <summary>
        /// Constructs a new instance from a specified amount of hours.
        /// </summary>
        /// <param name="value">An amount of hours.</param>
        /// <returns>A time span equal to the specified amount of hours.</returns>
        public static PrecisionTimeSpan FromHours(double value)
        {
            return Create(value, TimeUnit.Hours);
        }

        /// <summary>
        /// Constructs a new instance from a specified amount of minutes.
        /// </summary>
        /// <param name="value">An amount of minutes.</param>
        /// <returns>A time span equal to the specified amount of minutes.</returns>
        public static PrecisionTimeSpan FromMinutes(double value)
        {
            return Create(value, TimeUnit.Minutes);
        }

        /// <summary>
        /// Constructs a new instance from a specified amount of seconds.
        /// </summary>
        /// <param name="value">An amount of whole or fractional seconds.</param>
        /// <returns>A time span equal to the specified amount of seconds.</returns>
        public static PrecisionTimeSpan FromSeconds(double value)
        {
            return Create(value, TimeUnit.Seconds);
        }

        /// <summary>
        /// Constructs a new instance from a specified amount of milliseconds.
        /// </summary>
        /// <param name="value">An amount of milliseconds.</param>
        /// <returns>A time span equal to the specified amount of milliseconds.</returns>
        public static PrecisionTimeSpan FromMilliseconds(double value)
        {
            return Create(value, TimeUnit.Milliseconds);
        }

		/// <summary>
		/// Constructs a new instance from the specified amount of the specified time unit.
		/// </summary>
		/// <param name="value">An amount of the specified time unit.</param>
		/// <param name="timeUnit">The unit of time value.</param>
		/// <returns>A time span equal to the specified amount of ticks.</returns>
		private static PrecisionTimeSpan Create(double value, TimeUnit timeUnit)
		{
			// Infinities saturate to the extreme values instead of failing. NaN has no ordering,
			// so it is rejected.
			if (double.IsPositiveInfinity(value))
			{
				return MaxValue;
			}
			else if (double.IsNegativeInfinity(value))
			{
				return MinValue;
			}
			else if (double.IsNaN(value))
			{
				throw ExceptionBuilderBase.ArgumentOutOfRangeNaN("value");
			}

			var preciseValue = new PrecisionTimeValue(value, timeUnit, "<overflow>");

			return new PrecisionTimeSpan(preciseValue);
		}

        /// <summary>
        /// Gets a whole number of seconds represented by this object.
        /// </summary>
        public long WholeSeconds
        {
            get { return _precisionTimeValue.WholeSeconds; }
        }

        /// <summary>
        /// Gets a number of fractional seconds, expressed in ticks by this object.
        /// </summary>
        [CLSCompliant(false)]
        public ulong FractionalSecondTicks
        {
            get { return _precisionTimeValue.FractionalSecondTicks; }
        }

        /// <summary>
        /// Gets the fractional seconds part represented by this instance.
        /// </summary>
        public double FractionalSeconds
        {
            get { return _precisionTimeValue.FractionalSeconds; }
        }

        /// <summary>
        /// Gets the day component.
        /// </summary>
        public long Days
        {
			get
			{
				// Integer division truncates toward zero. For example, 172800 s gives 2 days,
				// 86399 s gives 0 and -90000 s gives -1.
				return WholeSeconds / 86400L;
			}
        }

        /// <summary>
        /// Gets the hours component.
        /// </summary>
        public int Hours
        {
            get { return _precisionTimeValue.Hours; }
        }

        /// <summary>
        /// Gets the minutes component.
        /// </summary>
        public int Minutes
        {
            get { return _precisionTimeValue.Minutes; }
        }

        /// <summary>
        /// Gets the seconds component.
        /// </summary>
        public int Seconds
        {
            get { return _precisionTimeValue.Seconds; }
        }

        /// <summary>
        /// Gets the milliseconds component.
        /// </summary>
        public int Milliseconds
        {
            get { return _precisionTimeValue.Milliseconds; }
        }

        /// <summary>
        /// Gets the number of days expressed as a value in days.
        /// </summary>
        public double TotalDays
        {
            get { return _precisionTimeValue.GetDoubleByUnits(TimeUnit.Days); }
        }

        /// <summary>
        /// Gets the number of hours expressed as a value in hours.
        /// </summary>
        public double TotalHours
        {
            get { return _precisionTimeValue.GetDoubleByUnits(TimeUnit.Hours); }
        }

        /// <summary>
        /// Gets the number of minutes expressed as a value in minutes.
        /// </summary>
        public double TotalMinutes
        {
            get { return _precisionTimeValue.GetDoubleByUnits(TimeUnit.Minutes); }
        }

        /// <summary>
        /// Gets the number of seconds expressed as a value in seconds.
        /// </summary>
        public double TotalSeconds
        {
            get { return _precisionTimeValue.GetDoubleByUnits(TimeUnit.Seconds); }
        }

        /// <summary>
        /// Gets the number of milliseconds expressed as a value in milliseconds.
        /// </summary>
        public double TotalMilliseconds
        {
            get { return _precisionTimeValue.GetDoubleByUnits(TimeUnit.Milliseconds); }
        }

        /// <summary>
        /// Determines whether this object is equivalent to another.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>If this object is equal to the parameter; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Boxed values of any other type, including TimeSpan, compare unequal.
            if (obj is PrecisionTimeSpan)
            {
                return Equals((PrecisionTimeSpan)obj);
            }

            return false;
        }

        /// <summary>
        /// Determines whether this object is equivalent to another.
        /// </summary>
        /// <param name="other">The object to compare against.</param> 
        /// <returns>If this object is equal to the parameter; otherwise, <c>false</c>.</returns>
        public bool Equals(PrecisionTimeSpan other)
        {
            // Only the stored value is compared, and the TimeSpan cache is ignored. Equality
            // therefore does not depend on whether ToTimeSpan has run, and GetHashCode uses the
            // same field.
            return _precisionTimeValue.Equals(other._precisionTimeValue);
        }

        /// <summary>
        /// Determines whether one <see cref="PrecisionTimeSpan"/> object is equal to another.
        /// </summary>
        /// <param name="t1">The first object to compare.</param>
        /// <param name="t2">The second object to compare.</param>
        /// <returns>If <c>t1</c> is equal to <c>t2</c>, <c>true</c>; otherwise, <c>false</c>.</returns>
        public static bool Equals(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {
            return t1 == t2;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _precisionTimeValue.GetHashCode();
        }

        /// <summary>
        /// Returns the absolute value.
        /// </summary>
        /// <returns>The absolute value.</returns>
        public PrecisionTimeSpan Duration()
        {
            return new PrecisionTimeSpan(_precisionTimeValue.Duration());
        }

        /// <summary>
        /// Returns the negated value.
        /// </summary>
        /// <returns>The negative value.</returns>
        public PrecisionTimeSpan Negate()
        {
            // MinValue is refused before it reaches PrecisionTimeValue.Negate. Unary minus goes
            // through here, so it throws the same InvalidOperationException.
            if (this == MinValue) throw ExceptionBuilderBase.InvalidOperation();

            return new PrecisionTimeSpan(_precisionTimeValue.Negate());
        }

        /// <summary>
        /// Adds a value.
        /// </summary>
        /// <param name="ts">A precision time value.</param>
        /// <returns>The sum of the values.</returns>
        public PrecisionTimeSpan Add(PrecisionTimeSpan ts)
        {
            return this + ts;
        }

        /// <summary>
        /// Subtracts a value.
        /// </summary>
        /// <param name="ts">A precision time value.</param>
        /// <returns>The difference or the values.</returns>
        public PrecisionTimeSpan Subtract(PrecisionTimeSpan ts)
        {
            return this - ts;
        }

        /// <summary> 
        /// Adds two time spans.
        /// </summary>
        /// <param name="t1">The first value.</param>
        /// <param name="t2">The second value.</param>
        /// <returns>The sum of the two time spans.</returns>
        public static PrecisionTimeSpan operator +(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {
			// Add and Subtract delegate to these operators, so both paths pass true for the flag
			// on PrecisionTimeValue's arithmetic.
			var resultWithOverflowCheck = PrecisionTimeValue.Add(t1._precisionTimeValue, t2._precisionTimeValue, true, "<overflow>");
            return new PrecisionTimeSpan(resultWithOverflowCheck);
        }

        /// <summary>
        /// Subtracts two time spans.
        /// </summary>
        /// <param name="t1">The first time span to subtract from.</param>
        /// <param name="t2">The second time span to subtract.</param>
        /// <returns>The subtracted value.</returns>
        public static PrecisionTimeSpan operator -(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {
			var resultWithOverflowCheck = PrecisionTimeValue.Subtract(t1._precisionTimeValue, t2._precisionTimeValue, true, "<overflow>");
            return new PrecisionTimeSpan(resultWithOverflowCheck);
        }

        /// <summary>
        /// Gets the value of the current <see cref="PrecisionTimeSpan"/> structure.
        /// </summary>
        /// <param name="ts">A precision time span structure.</param>
        /// <returns>The value of the current <see cref="PrecisionTimeSpan"/> structure.</returns>
        public static PrecisionTimeSpan operator +(PrecisionTimeSpan ts)
        {
            return ts;
        }

        /// <summary>
        /// Negates the value of the current <see cref="PrecisionTimeSpan"/> structure.
        /// </summary>
        /// <param name="ts">A precision time span structure.</param>
        /// <returns>A <see cref="PrecisionTimeSpan"/> whose value is the negated value of the current <see cref="PrecisionTimeSpan"/> structure.</returns>
        public static PrecisionTimeSpan operator -(PrecisionTimeSpan ts)
        {
            return ts.Negate();
        }

        /// <summary>
        /// Multiplies an instance by a value.
        /// </summary>
        /// <param name="ts">A precision time span structure.</param>
        /// <param name="value">A value.</param>
        /// <returns>The product of the instance and value.</returns>
        public static PrecisionTimeSpan operator *(PrecisionTimeSpan ts, long value)
        {
            return new PrecisionTimeSpan(ts._precisionTimeValue * value);
        }

        /// <summary>
        /// Multiplies an instance by a value.
        /// </summary>
        /// <param name="value">A value.</param>
        /// <returns>The product of the instance and value.</returns>
        public PrecisionTimeSpan Multiply(long value)
        {            
            return this * value;
        }

        /// <summary>
        /// Divides an instance by a value.
        /// </summary>
        /// <param name="ts">A precision time span structure.</param>
        /// <param name="value">A value.</param>
        /// <returns>The division of the instance and value.</returns>
        public static PrecisionTimeSpan operator /(PrecisionTimeSpan ts, long value)
        {            
            return new PrecisionTimeSpan(ts._precisionTimeValue / value);
        }

        /// <summary>
        /// Divides an instance by a value.
        /// </summary>
        /// <param name="value">A value.</param>
        /// <returns>The division of the instance and value.</returns>
        public PrecisionTimeSpan Divide(long value)
        {            
            return this / value;
        }

        /// <summary>
        /// Determines whether two specified instances of <see cref="PrecisionTimeSpan"/> are equal.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns>If two objects are equal, <c>true</c>; otherwise, <c>false</c>.</returns>
        public static bool operator ==(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {
            return t1.Equals(t2);
        }

        /// <summary>
        /// Determines whether two specified instances of <see cref="PrecisionTimeSpan"/> are not equal.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns>If two objects are not equal, <c>true</c>; otherwise, <c>false</c>.</returns>
        public static bool operator !=(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {            
            return !t1.Equals(t2);
        }

        /// <summary>
        /// Determines whether the first precision time span occurs earlier than the second.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns><c>true</c> if t1 is earlier than t2; otherwise, <c>false</c>.</returns>
        public static bool operator <(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {            
            return t1._precisionTimeValue < t2._precisionTimeValue;
        }

        /// <summary>
        /// Determines whether the first precision time span occurs later than the second.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns><c>true</c> if t1 is later than t2; otherwise, <c>false</c>.</returns>
        public static bool operator >(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {            
            return t1._precisionTimeValue > t2._precisionTimeValue;
        }

        /// <summary>
        /// Determines whether the first precision time span occurs earlier than the second.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns><c>true</c> if t1 is earlier than or at the same time as t2; otherwise, <c>false</c>.</returns>
        public static bool operator <=(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {            
            return t1._precisionTimeValue <= t2._precisionTimeValue;
        }

        /// <summary>
        /// Determines whether the first precision time span occurs later than the second.
        /// </summary>
        /// <param name="t1">The first precision time span.</param>
        /// <param name="t2">The second precision time span.</param>
        /// <returns><c>true</c> if t1 is later than or at the same time as t2; otherwise, <c>false</c>.</returns>
        public static bool operator >=(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {            
            return t1._precisionTimeValue >= t2._precisionTimeValue;
        }

        /// <summary>
        /// Compares two instances of <see cref="PrecisionTimeSpan"/>.
        /// </summary>
        /// <param name="t1">The first time span.</param>
        /// <param name="t2">The second time span.</param>
        /// <returns><c>-1</c> if t1 is shorter than t2, <c>0</c> if t1 is equal to t2, <c>1</c> if t1 is longer than t2.</returns>
        public static int Compare(PrecisionTimeSpan t1, PrecisionTimeSpan t2)
        {
            // The result is built from < and > rather than from Equals, so any pair that is
            // ordered neither way reports 0.
            if (t1 < t2) return -1;
            else if (t1 > t2) return 1;
            else return 0;
        }

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
			// Null sorts before every value, following the IComparable convention.
			if (obj == null) return 1;

            // The runtime type must be exactly PrecisionTimeSpan, so a boxed value of any other
            // type throws instead of comparing.
            if (obj.GetType() != typeof (PrecisionTimeSpan))
            {
                throw ExceptionBuilderBase.InvalidArgument("obj");
            }

            var other = (PrecisionTimeSpan)obj;

            return CompareTo(other);
        }

        /// <summary>
        /// Compares the value to another.
        /// </summary>
        /// <param name="other">Another value for comparison.</param>
        /// <returns>-1 if this object is earlier than value, 0 if they are equal, or 1 if this object is later than value.</returns>
        public int CompareTo(PrecisionTimeSpan other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Converts text representation of a time span to the equivalent value.
        /// </summary>
        /// <param name="timeSpan">The string representation of the time span.</param>
        /// <returns>The converted time span.</returns>
        public static PrecisionTimeSpan Parse(string timeSpan)
        {			
            if (timeSpan == null) throw ExceptionBuilderBase.ArgumentNull("timeSpan");
            // An empty string fails here as a format error before it reaches the formatter. The
            // TryParse overloads return false for empty input instead, but still throw on null.
            if (timeSpan.Length == 0) throw ExceptionBuilder.TimeSpanInvalidFormat("timeSpan");

			return PrecisionTimingFormatter.ParseTimeSpan(timeSpan, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts text representation of a time span to the equivalent value using a specified culture-specific format.
        /// </summary>
        /// <param name="timeSpan">The string representation of the time span.</param>
        /// <param name="formatProvider">An object that supplies culture-specific parsing information.</param>
        /// <returns>The converted time span.</returns>
        public static PrecisionTimeSpan Parse(string timeSpan, IFormatProvider formatProvider)
        {
            if (timeSpan == null) throw ExceptionBuilderBase.ArgumentNull("timeSpan");
            if (timeSpan.Length == 0) throw ExceptionBuilder.TimeSpanInvalidFormat("timeSpan");

			return PrecisionTimingFormatter.ParseTimeSpan(timeSpan, formatProvider);
        }

        /// <summary>
        /// Converts text representation of a time span to the equivalent value.
        /// </summary>
        /// <param name="timeSpan">The string representation of the time span.</param>
        /// <param name="result">On return, the converted time span.</param>
        /// <returns>
        /// true if the timeSpan parameter was converted successfully; otherwise, false.
        /// </returns>
        public static bool TryParse(string timeSpan, out PrecisionTimeSpan result)
        {
            if (timeSpan == null) throw ExceptionBuilderBase.ArgumentNull("timeSpan");
            // Empty input yields false with the default value, while null is treated as a caller
            // error and throws.
            if (timeSpan.Length == 0) { result = default(PrecisionTimeSpan); return false; }

			return PrecisionTimingFormatter.TryParseTimeSpan(timeSpan, out result);
        }

        /// <summary>
        /// Converts text representation of a time span to the equivalent value using a specified culture-specific format.
        /// </summary>
        /// <param name="timeSpan">The string representation of the time span.</param>
        /// <param name="formatProvider">An object that supplies culture-specific parsing information.</param>
        /// <param name="result">On return, the converted time span.</param>
        /// <returns>
        /// true if the timeSpan parameter was converted successfully; otherwise, false.
        /// </returns>
        public static bool TryParse(string timeSpan, IFormatProvider formatProvider, out PrecisionTimeSpan result)
        {
            if (timeSpan == null) throw ExceptionBuilderBase.ArgumentNull("timeSpan");
            if (timeSpan.Length == 0) { result = default(PrecisionTimeSpan); return false; }

			return PrecisionTimingFormatter.TryParseTimeSpan(timeSpan, formatProvider, out result);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation, using the current culture-specific format.
        /// </summary>
        public override string ToString()
        {
			// This formats through TimeSpan, so precision below 100 ns is lost and spans beyond
			// TimeSpan's range print as its MaxValue or MinValue. The format-string overloads pass
			// the full value to PrecisionTimingFormatter.
			CalculateTimeSpan();
            return _timeSpan.ToString();
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified culture-specific format.
        /// </summary>
        /// <param name="format">A format string.</param>
        /// <returns>The string representation.</returns>
		public string ToString(string format)
		{
			return PrecisionTimingFormatter.FormatTimeSpan(this, format, CultureInfo.CurrentCulture);
		}

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation using the specified culture-specific format.
        /// </summary>
        /// <param name="format">A format string.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param> 
        /// <returns>The string representation.</returns>
		public string ToString(string format, IFormatProvider provider)
		{
			return PrecisionTimingFormatter.FormatTimeSpan(this, format, provider);
		}

        /// <summary>
        /// Only the two value fields are written, under the same keys the deserialization
        /// constructor reads. The TimeSpan cache is not persisted.
        /// </summary>
        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            info.AddValue(WholeSecondsKey, _precisionTimeValue.WholeSeconds);
            info.AddValue(FractionalSecondTicksKey, _precisionTimeValue.FractionalSecondTicks);
        }
    }
}
