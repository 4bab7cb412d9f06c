using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using NationalInstruments.Restricted;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// A structure with units of seconds, whole and fractional.
	/// </summary>
	internal struct PrecisionTimeValue
	{

		#region Internal Constants

		/// <summary>
		/// The argument name to pass when creating a <see cref="PrecisionTimeValue"/> from input
		/// that results in an overflow during calculations.
		/// </summary>
		public const string OverflowArgumentName = "<overflow>";

		/// <summary>
		/// The number of seconds represented by one fractional seconds tick.
		/// </summary>
		public const double SecondsPerFractionalTick = 5.421010862427522e-20;

		/// <summary>
		/// The number of fractional ticks representing a second.  This is approximated by a <see cref="double"/>     
		/// since the actual literal (18446744073709551616) is larger than ULONG_MAX and cannot be represented.  
		/// This does not affect the precision since the <see cref="PrecisionTimeValue"/> type always stores
		/// the fractional part as an unsigned integer, and only uses the <see cref="double"/> in conversion
		/// operations.
		/// 
        /// This also has to be accurate for comparing to time values in <see cref="PrecisionDateTime"/>.
		/// </summary>
		public const double FractionalTicksPerSecondDouble = 18446744073709551616.0;

        /// <summary>
        /// The number of fractional ticks representing a second, as a decimal.
        /// </summary>
        public const decimal FractionalTicksPerSecondDecimal = 18446744073709551616m;

		/// <summary>
		/// The value this <see cref="PrecisionTimeValue"/> type would have if it contained the
		/// whole seconds portion of the maximum <see cref="DateTime"/> and the maximum
		/// <see cref="UInt64"/> number of fractional seconds ticks.
		/// </summary>
		public static readonly PrecisionTimeValue MaxValue = new PrecisionTimeValue(long.MaxValue, ulong.MaxValue);

		/// <summary>
		/// The value representing absolutely zero time for all precision types.
		/// </summary>
		public static readonly PrecisionTimeValue ZeroValue = new PrecisionTimeValue(0, 0);

		/// <summary>
		/// The value this <see cref="PrecisionTimeValue"/> type would have if it contained the
		/// whole seconds portion of the minimum <see cref="DateTime"/> and the minimum
		/// <see cref="UInt64"/> number of fractional seconds ticks.
		/// </summary>
		public static readonly PrecisionTimeValue MinValue = new PrecisionTimeValue(long.MinValue, 0);
		
		/// <summary>
		/// The number of seconds in 24 hours.
		/// </summary>
		public const long SecondsPerDay = 24*60*60;

		/// <summary>
		/// The number of seconds in one hour.
		/// </summary>
		public const long SecondsPerHour = 60*60;

		/// <summary>
		/// The number of seconds in one minute.
		/// </summary>
		public const long SecondsPerMinute = 60;

		/// <summary>
		/// The number of milliseconds in one second.
		/// </summary>
		public const long MillisecondsPerSecond = 1000;

		// One more than the largest whole seconds value; used to detect saturation.
		private const ulong MaxMemberValue = 9223372036854775808UL;
		#endregion

		/// <summary>
		/// Invariant: the value is _wholeSeconds + _fractionalSecondTicks / 2^64, and the fraction
		/// always adds a non-negative amount. Negative times therefore floor the whole part, so
		/// -0.25 s is stored as (-1, 3 * 2^62), i.e. -1 + 0.75.
		/// </summary>
		private readonly long _wholeSeconds;
		private readonly ulong _fractionalSecondTicks;

		#region Getters and setters

		/// <summary>
		/// The whole portion of the number of seconds represented by this class.  Do not use
		/// the <see cref="DateTime.Second"/> property as this does not return the number of whole seconds.
		/// For example, <see cref="DateTime.Second"/> will return 5 for both 0.5s and 5.5s, while
		/// <see cref="WholeSeconds"/> returns 0 for 0.5s and 5 for 5.5s.
		/// </summary>
		public long WholeSeconds
		{
			get { return _wholeSeconds; }
		}

		/// <summary>
		/// The fractional portion of the number of seconds represented by this class stored in ticks.
		/// </summary>
		public ulong FractionalSecondTicks
		{
			get { return _fractionalSecondTicks; }
		}

		/// <summary>
		/// The fractional portion of the number of seconds represented by this class stored as a
		/// <see cref="Double"/>.  This is normalized to be between 0 and 1.
		/// </summary>
		public double FractionalSeconds
		{
			// One tick is 2^-64 s, so 2^63 ticks gives 0.5. The ulong-to-double conversion keeps
			// only 53 significant bits.
			get { return _fractionalSecondTicks * SecondsPerFractionalTick; }
		}

        #region Individual timespan component accessors, for use in PrecisionDateTime
        
        public int Milliseconds
        {
            get
            {
                // The 5e-8 s nudge lets a fraction held just below a millisecond boundary truncate
                // to the intended count. For example, 0.00299999999 becomes 0.00300004999, giving
                // 3 rather than 2.
                double milliseconds = FractionalSeconds + .00000005;
                return ((int)(milliseconds * MillisecondsPerSecond));
            }
        }
        
        public int Seconds
        {
            get
            {
                // These are clock components. C# % keeps the dividend's sign, so negative whole
                // seconds give zero or negative components. For example, 3725 s yields Hours 1,
                // Minutes 2, Seconds 5.
                return (int) (WholeSeconds % SecondsPerMinute);
            }
        }
        
		public int Minutes
        {
            get
            {
                // SecondsPerMinute (60) also serves as the number of minutes per hour here.
                return (int)((WholeSeconds / SecondsPerMinute) % SecondsPerMinute);
            }
        }

		public int Hours
        {
            get
            {
                // Wraps at 24, so whole days are dropped: 90000 s gives Hours 1.
                return (int)((WholeSeconds / SecondsPerHour) % 24);
            }
        }
        #endregion

		#endregion

		#region Constructor
		/// <summary>
		/// Constructs a new instance of <see cref="PrecisionTimeValue"/> with the specified values.
		/// </summary>
		/// <param name="wholeSeconds">The whole seconds portion of the time.</param>
		/// <param name="fractionalSecondTicks">The fractional seconds portion of the time, stored
		/// as an unsigned integer.  This integer would be divided by <see cref="FractionalTicksPerSecondDouble"/> 
		/// to get the fractional number of seconds.</param>
		public PrecisionTimeValue(long wholeSeconds, ulong fractionalSecondTicks)
		{
			_wholeSeconds = wholeSeconds;
			_fractionalSecondTicks = fractionalSecondTicks;
		}

        /// <summary>
        /// Constructs a PrecisionTimeValue from a number of time units.
        /// </summary>
        /// <param name="value">The floating point number of the time units
        /// represented by this object.</param>
        /// <param name="timeUnit">The units for the value parameter.</param>
        /// <param name="argumentName">The name of the argument that was passed to the PrecisionTimeSpan
        /// constructor.  This is usually "value" or "timeSpan"
        /// </param>
        /// <remarks>
        /// Floating point numbers cannot accurately represent large values and small
        /// fractional parts simultaneously because of rounding issues.  Floating
        /// point numbers inherently include rounding, so integer arithmetic is used
        /// to create the PrecisionTimeValue from the floating point number.  Integers
        /// are always exact.
        /// </remarks>
        public PrecisionTimeValue(
            double value,
            TimeUnit timeUnit,
            string argumentName)
        {
            bool valueWasSaturated = false;
            double seconds = GetSecondsFromTimeUnit(value, timeUnit);
            // This comparison is done in double, where long.MaxValue rounds to 2^63. An input
            // landing exactly there would not fit a long, so it saturates to long.MaxValue with no
            // fraction.
            if (seconds == MaxMemberValue)
            {
                _wholeSeconds = long.MaxValue;
                _fractionalSecondTicks = 0;
                valueWasSaturated = true;
            }

            if (!valueWasSaturated)
            {
                // Flooring rather than truncating keeps the fraction non-negative: -1.25 floors to
                // -2, leaving a fraction of 0.75.
                double wholeSecondAsDouble = Math.Floor(seconds);
                _wholeSeconds = (long)wholeSecondAsDouble;

                // Since we need to do the check *after* the floor operation we also need to
                // check to make sure the converted seconds value is different than our target
                // minimum. If it's not the same this check was likely triggered just by the floor
                // operation.
                if (_wholeSeconds == long.MinValue && wholeSecondAsDouble != long.MinValue)
                {
                    // Passing the OverflowArgumentName constant selects OverflowException instead
                    // of ArgumentOutOfRangeException. The test is by reference, so an equal string
                    // built at runtime does not count.
                    throw object.ReferenceEquals(argumentName, OverflowArgumentName) 
                        ? ExceptionBuilder.Overflow() 
                        : ExceptionBuilderBase.ArgumentOutOfRange(argumentName);
                }

                // Integral inputs store zero ticks and skip the conversion.
                if (wholeSecondAsDouble == seconds)
                {
                    // No work to do with non-fractional number of seconds.
                    _fractionalSecondTicks = 0;
                }
                else
                {
                    double fractionalTimeValue = seconds - wholeSecondAsDouble;
                    // Fractions up to one half are converted directly, rounding up. Larger ones
                    // convert the complement 1 - f with truncation, then wrap it by unsigned
                    // subtraction from 2^64, which again rounds up overall. For example, f = 0.75
                    // has complement 0.25 = 2^62 ticks, and 0 - 2^62 wraps to 3 * 2^62.
                    if (fractionalTimeValue <= .5)
                    {
                        _fractionalSecondTicks = ConvertFractionalToTicks(fractionalTimeValue, true);
                    }
                    else
                    {
                        // Larger fractions are computed from the distance to the next whole second.
                        ulong wrappedTicksRemainder = (ulong)0 - ConvertFractionalToTicks(
                            wholeSecondAsDouble + 1 - seconds, false);
                        _fractionalSecondTicks = wrappedTicksRemainder;
                    }

                    // A tiny negative input such as -1e-30 floors to -1, and its complement rounds
                    // to 0 ticks, which would read as -1 s. Incrementing the whole part restores
                    // 0.
                    if (seconds < 0 && _fractionalSecondTicks == 0)
                    {
                        // Overflow only happens on the maximum value which is handled separately above.
                        _wholeSeconds++;
                    }
                }
            }
        }
        #endregion

		#region private methods

	    // Converts fractional seconds to fractional second ticks. The round parameter selects
	    // rounding up instead of truncation when the value is converted through a decimal.
        private static ulong ConvertFractionalToTicks(double fractionalValue, bool round)
	    {
            // 0.000244140625 == 4503599627370496 / FractionalTicksPerSecondDouble; values up to this
            // are converted directly with double arithmetic.
            if (fractionalValue <= 0.000244140625) 
            {
                // The cast truncates, so adding 0.5 rounds to the nearest tick. At this threshold
                // the product is at most 2^52.
                return (ulong)(fractionalValue * FractionalTicksPerSecondDouble + .5);
            }

            // Callers only pass values up to 0.5, so the product is at most 2^63 and its ceiling
            // or floor fits in a ulong.
            decimal fractionalDecimal = (decimal)fractionalValue * FractionalTicksPerSecondDecimal;

            return (ulong) (round ? Math.Ceiling(fractionalDecimal) : Math.Floor(fractionalDecimal));
	    }   

        // Converts a value in the given time units to seconds.
		private static double GetSecondsFromTimeUnit(double value, TimeUnit timeUnit)
		{
			// The Conditional attribute removes this call outside DEBUG builds.
			PrecisionTimeValue.AssertValidTimeUnits(timeUnit);

			switch (timeUnit)
			{
				case TimeUnit.Days:
					return value * SecondsPerDay;
				case TimeUnit.Hours:
					return value * SecondsPerHour;
				case TimeUnit.Minutes:
					return value * SecondsPerMinute;
				case TimeUnit.Seconds:
					return value;
				case TimeUnit.Milliseconds:
				default:
					return value / MillisecondsPerSecond;
			}
		}
		#endregion

        // Returns the value as a decimal number of 100-nanosecond ticks.
        internal static decimal GetDecimalTicks(PrecisionTimeValue value)
        {
            decimal fractionalDecimalTicks = value.FractionalSecondTicks / FractionalTicksPerSecondDecimal;
            decimal decimalTotal = value.WholeSeconds + fractionalDecimalTicks;
            // This multiplies by 10,000,000 ticks per second, and Math.Round on a decimal sends
            // midpoints to the even neighbour. For example, 1.5 s gives 15,000,000. Even
            // long.MaxValue seconds times 10^7 (about 9.2e25) fits in a decimal.
            return Math.Round(decimalTotal * TimeSpan.TicksPerSecond);
        }

        // Constructs a value from a number of 100-nanosecond ticks.
        public PrecisionTimeValue(long dateTimeTicks)
        {
            // Integer division truncates toward zero, so a negative count leaves a negative
            // remainder. That remainder is moved into the next lower second to keep the fraction
            // non-negative: -5,000,000 ticks (-0.5 s) becomes whole -1 with remainder 5,000,000,
            // i.e. -1 + 0.5.
            _wholeSeconds = dateTimeTicks / TimeSpan.TicksPerSecond;
            long remainder = dateTimeTicks % TimeSpan.TicksPerSecond;

            if (remainder < 0)
            {
                remainder += TimeSpan.TicksPerSecond;
                _wholeSeconds--;
            }

            // 2^64 / 10^7 = 1844674407370.9551616 is exact in decimal. With a remainder of at most
            // 9,999,999, the product stays below 2^64, and the cast truncates it.
            _fractionalSecondTicks = (ulong)((decimal)remainder * (FractionalTicksPerSecondDecimal / TimeSpan.TicksPerSecond));
        }
		/// <summary>
		/// Returns the number of seconds stored in this timestamp as a <see cref="Double"/> in the specified time units.
		/// </summary>
		/// <param name="timeUnit">The time units to get the value in.</param>
		/// <remarks>Floating point numbers lose precision as they transition between small and large numbers.</remarks>
		public Double GetDoubleByUnits(TimeUnit timeUnit)
		{
			// The divisor is the number of seconds in one unit, so 90 s read as minutes is 90 / 60
			// = 1.5.
			double divisor = GetSecondsFromTimeUnit(1, timeUnit);
			double value = _wholeSeconds + FractionalSecondTicks * SecondsPerFractionalTick;

			return value / divisor;
		}

		/// <summary>
		/// Increments the time value based on a float value in the given time units.
		/// </summary>
		/// <param name="value">The delta to add to the current value.</param>
		/// <param name="timeUnit">The time units of the delta.</param>
		public PrecisionTimeValue AddTime(double value, TimeUnit timeUnit)
		{
			// Both steps report errors under the name "value". Because allowNegatives is false, a
			// result below zero throws ArgumentOutOfRangeException.
			PrecisionTimeValue timeSpan = new PrecisionTimeValue(value, timeUnit, "value");
			return Add(this, timeSpan, false, "value");
		}

		#region Public functions
		/// <summary>
		/// Returns the hash code for this <see cref="PrecisionTimeValue"/>.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			return _wholeSeconds.GetHashCode() ^ _fractionalSecondTicks.GetHashCode();
		}

		/// <summary>
		/// Returns an absolute value for this object.
		/// </summary>
		public PrecisionTimeValue Duration()
		{
			// MinValue's magnitude, 2^63 s, cannot be held as a positive value, so it is rejected
			// rather than negated.
			if (this == MinValue)
				throw ExceptionBuilderBase.InvalidOperation();

			// Because the fraction is never negative, the sign of the whole value is the sign of
			// _wholeSeconds.
			return _wholeSeconds < 0 ? Negate() : this;
		}
		#endregion

		// Returns the negated value.
		public PrecisionTimeValue Negate()
		{
            // -(w + f) = (-w - 1) + (1 - f), and 0 - ticks wraps to 2^64 - ticks. For example,
            // 2.25 s = (2, 2^62) becomes (-3, 3 * 2^62) = -2.25 s.
            if (_fractionalSecondTicks != 0)
                return new PrecisionTimeValue(-_wholeSeconds - 1, 0 - _fractionalSecondTicks);

            return new PrecisionTimeValue(-_wholeSeconds, 0);
		}

        // Returns the magnitude of this value as whole seconds and fractional second ticks.
        private void GetMagnitude(out ulong left, out ulong right)
        {
            // Produces the absolute value, split like the stored form but with both parts
            // unsigned. A negative value with a fraction uses the same identity as Negate, so (-1,
            // 3 * 2^62) gives (0, 2^62), i.e. 0.25.
            if (_wholeSeconds >= 0)
            {
                left = (ulong)_wholeSeconds;
                right = _fractionalSecondTicks;
                return;
            }

            // With no fraction, the magnitude is just -_wholeSeconds. For long.MinValue the
            // negation wraps in an unchecked context, and the ulong cast then yields 2^63.
            if (_fractionalSecondTicks == 0)
            {
                // Absolute Value of long.MinValue won't fit in Int64.
                left = (ulong)(0 - _wholeSeconds);
                right = 0;
                return;
            }
            
            left = (ulong)(-_wholeSeconds - 1);
            right = 0 - _fractionalSecondTicks;
        }        

		#region Math functions
		/// <summary>
		/// Adds the right <see cref="PrecisionTimeValue"/> to the left <see cref="PrecisionTimeValue"/> handling
		/// rollover and overflow cases.
		/// </summary>
		/// <param name="left">The left operand for the add operation.</param>
		/// <param name="right">The right operand for the add operation.</param>
		/// <param name="allowNegatives">Allow negative PrecisionTimes to result or give OverflowException if not.</param>
		/// <param name="argumentName">The name of the argument used to store the right-side operand.</param>
		public static PrecisionTimeValue Add(PrecisionTimeValue left, PrecisionTimeValue right, bool allowNegatives, string argumentName)
		{		    
            // Unsigned addition wraps modulo 2^64, and a wrapped sum is smaller than the left
            // operand, which signals a carry of one second. For example, 0.75 + 0.5 wraps to 2^62
            // ticks (0.25) with carry 1.
            ulong ticksSum = left.FractionalSecondTicks + right.FractionalSecondTicks;
            int carry =  (ticksSum < left.FractionalSecondTicks) ? 1 : 0;          
            long wholeSecondsSum = left.WholeSeconds + right.WholeSeconds + carry;

            bool isRightPositive = right.WholeSeconds >= 0;
            // Overflow of the long sum is detected by direction: adding a non-negative right
            // operand must not lower the total, and adding a negative one must not raise it.
            AssertNoOverflow(isRightPositive, wholeSecondsSum, left.WholeSeconds, carry, allowNegatives, argumentName);

            return new PrecisionTimeValue(wholeSecondsSum, ticksSum);
		}

		/// <summary>
		/// Subtracts the right <see cref="PrecisionTimeValue"/> from the left <see cref="PrecisionTimeValue"/>
		/// handling rollover and overflow cases.
		/// </summary>
		/// <param name="left">The left operand for the subtract operation.</param>
		/// <param name="right">The right operand for the subtract operation.</param>
		/// <param name="allowNegatives">Allow negative PrecisionTimes to result or give OverflowException if not.</param>
		/// <param name="argumentName">The name of the argument used to store the right-side operand.</param>
		public static PrecisionTimeValue Subtract(PrecisionTimeValue left, PrecisionTimeValue right, bool allowNegatives, string argumentName)
		{			
            // Unsigned subtraction wraps when the right fraction is larger, and the result then
            // exceeds the left fraction, signalling a borrow. For example, 0.25 - 0.5 wraps to 3 *
            // 2^62 (0.75) with borrow -1.
            ulong ticksDifference = left.FractionalSecondTicks - right.FractionalSecondTicks;
            int borrow = (ticksDifference > left.FractionalSecondTicks) ? -1 : 0;
            long wholeSecondsDifference = left.WholeSeconds - right.WholeSeconds + borrow;

            // Subtracting a negative right operand raises the total, so the direction check is the
            // one addition uses for a non-negative operand.
            bool isRightNegative = right.WholeSeconds < 0;
            AssertNoOverflow(isRightNegative, wholeSecondsDifference, left.WholeSeconds, borrow, allowNegatives, argumentName);

            return new PrecisionTimeValue(wholeSecondsDifference, ticksDifference);
		}

        /// <summary>
        /// Throws when the whole-second result wrapped past the long range. Independently, any
        /// negative whole-second result throws when allowNegatives is false.
        /// </summary>
        private static void AssertNoOverflow(bool isLargeOperandRight, long sumOrDifferenceSeconds, long leftSeconds,
            int carryOrBorrow, bool allowNegatives, string argumentName)
        {
            bool overflowed = isLargeOperandRight
                ? sumOrDifferenceSeconds < leftSeconds || (carryOrBorrow == 1 && sumOrDifferenceSeconds == leftSeconds)
                : sumOrDifferenceSeconds > leftSeconds || (carryOrBorrow == -1 && sumOrDifferenceSeconds == leftSeconds);
            bool incorrectNegativeResult = !allowNegatives && sumOrDifferenceSeconds < 0;
            if (overflowed || incorrectNegativeResult)
            {
                throw object.ReferenceEquals(argumentName, OverflowArgumentName)
                    ? ExceptionBuilder.Overflow()
                    : ExceptionBuilderBase.ArgumentOutOfRange(argumentName);
            }
        }

		/// <summary>
		/// Multiples the left <see cref="PrecisionTimeValue"/> by the right signed integer handling
		/// overflow cases.
		/// </summary>
		/// <param name="multiplicand">
		/// The left operand for the multiplication operation.
		/// </param>
		/// <param name="multiplier">
		/// The right operand for the multiplication operation.
		/// </param>
		public static PrecisionTimeValue operator *(PrecisionTimeValue multiplicand, long multiplier)
		{
			// The sign is handled separately: the magnitudes are multiplied as unsigned values
			// and the result is negated if the signs differ.
            var multiplicandWasPositive = multiplicand.WholeSeconds >= 0;
            var multiplierWasPositive = multiplier >= 0;
			bool signsMatched = multiplicandWasPositive == multiplierWasPositive;

			// Now deal with all numbers simply as positive, so we can work with unsigned longs and simply
			// restore the sign when we're finished.
			ulong multiplicandLeftLong, multiplicandRightLong;
			// The parts are multiplied separately: (W + F/2^64) * M = W*M + F*M/2^64. F*M is a
			// 128-bit product, built below from 32-bit pieces.
			multiplicand.GetMagnitude(out multiplicandLeftLong, out multiplicandRightLong);
			ulong multiplierLong = (ulong)(multiplierWasPositive ? multiplier : -multiplier);

			// Break the fractional part into two 32-bit values.
			uint rightTop, rightBottom;
			ToSeparateInts(multiplicandRightLong, out rightTop, out rightBottom);

			// Break the multiplier down into two 32-bit values.
			uint leftTop, leftBottom;
			ToSeparateInts(multiplierLong, out leftTop, out leftBottom);
			
			uint solution2, solution2a;
			// Schoolbook multiplication in 32-bit digits, carrying each high half into the next
			// step. Afterwards solution3, solution5, solution6 and solution2a hold bits 0-31,
			// 32-63, 64-95 and 96-127 of F*M.
			uint solution3 = Add5(rightBottom, leftBottom, 0, 0, out solution2);
			uint solution4 = Add5(rightBottom, leftTop, solution2, 0, out solution2a);
			uint solution5 = Add5(rightTop, leftBottom, solution4, 0, out solution2);
			uint solution6 = Add5(rightTop, leftTop, solution2, solution2a, out solution2a);
			
			// Assemble the 4 32-bit values into 2 64-bit values.
			ulong solution = Add2(solution5, solution3);
			ulong solution3A = Add2(solution2a, solution6);

            // Checked so that wrap errors are raised as exceptions.
            ulong totalWholeSeconds = checked(multiplicandLeftLong * multiplierLong + solution3A);

            // Check that the product fits into a PrecisionTimeSpan object and throw OverflowException if not.
            if (signsMatched ? totalWholeSeconds > long.MaxValue : totalWholeSeconds > long.MaxValue + 1ul)
            {
                throw ExceptionBuilder.Overflow();
            }

            var retVal = new PrecisionTimeValue((long)totalWholeSeconds, solution);
            return signsMatched ? retVal : retVal.Negate();
		}

        // Splits a 64-bit value into its high (left) and low (right) 32-bit halves.
        private static void ToSeparateInts(ulong value, out uint left, out uint right)
        {
            // The right output takes the low 32 bits and the left output the high 32, so
            // 0x0000000100000002 gives left 1 and right 2.
            right = (uint)value;
            left = (uint) (value >> 32);
        }
        
        // Converts 32 bit numbers to a 64 bit number.
        private static ulong Add2(uint left, uint right)
        {
            return ((ulong)left << 32) + right;
        }

        private static decimal Add2(decimal left, uint right)
        {
            // This is a shift left by 32 bits done in decimal, whose 96-bit mantissa holds values
            // that would overflow a ulong.
            return left * (4294967296) + right;
        }
        
        // Multiplies two 32 bit numbers and adds two more, returning the low 32 bits and
        // passing out the high 32 bits.
        // The largest the result can be is
        // 4,294,967,295 * 4,294,967,295 + 4,294,967,295 + 4,294,967,295 = (0xFFFFFFFF * 0xFFFFFFFF) + 0xFFFFFFFF + 0xFFFFFFFF
        // = 0xFFFFFFFE00000001 + 0xFFFFFFFF + 0xFFFFFFFF = 18,446,744,073,709,551,615 which won't rollover.
        private static uint Add5(uint item1, uint item2, uint item3, uint item4, out uint high)
        {
            ulong parallelDividendLow = ((ulong)item1) * (ulong)item2 + (ulong)item3 + (ulong)item4;
            uint parallelDividendHigh;
            // The low half is returned, and the high half is passed out as the carry for the next
            // digit.
            ToSeparateInts(parallelDividendLow, out high, out parallelDividendHigh);
            return parallelDividendHigh;
        }

		/// <summary>
		/// Divides the left <see cref="PrecisionTimeValue"/> by the right signed integer handling
		/// overflow cases.
		/// </summary>
		/// <param name="dividend">
		/// The left operand for the division operation
		/// </param>
		/// <param name="divisor">
		/// The right operand for the division operation
		/// </param>
		public static PrecisionTimeValue operator/(PrecisionTimeValue dividend, long divisor)
		{
			// The sign is handled separately: the magnitudes are divided as unsigned values
			// and the result is negated if the signs differ.
            var signs = dividend.WholeSeconds >= 0;
            var dividendWasPositive = signs;
            var divisorWasPositive = divisor >= 0;
			bool signsMatched = dividendWasPositive == divisorWasPositive;

			// Now deal with all numbers simply as positive, so we can work with unsigned longs and simply
			// restore the sign when we're finished.
			ulong dividendLeftLong, dividendRightLong;
			dividend.GetMagnitude(out dividendLeftLong, out dividendRightLong);
			// A zero divisor makes the ulong division below throw DivideByZeroException.
			ulong divisorLong = (ulong)(divisorWasPositive ? divisor : -divisor);
			
			// Do the plain arithmetic.
			ulong leftQuotient = dividendLeftLong / divisorLong;
            // Only MinValue divided by -1 can reach 2^63 here. With matching signs that positive
            // result does not fit a long.
            if (signsMatched && leftQuotient == 0x8000000000000000)
            {
                throw ExceptionBuilder.Overflow();
            }
			ulong leftRemainder = dividendLeftLong % divisorLong;

			// Split the fractional part into its high and low 32 bits.
			uint parallelDividendHigh, parallelDividendLow;
			ToSeparateInts(dividendRightLong, out parallelDividendHigh, out parallelDividendLow);

            // The fractional quotient is (R*2^64 + F) / D, where the remainder R < D. It is
            // computed in two 32-bit steps: first R*2^32 plus the high half, then the leftover
            // remainder times 2^32 plus the low half. Because R < 2^63, each dividend stays below
            // 2^95 and fits a decimal.
            decimal parallelDividend = Add2((decimal)leftRemainder, parallelDividendHigh);
			// Decimal division yields a fractional result, and the ulong cast truncates it to the
			// integer quotient. That quotient is below 2^32 because R < D.
			ulong leftPartOfRightQuotient = (ulong)((parallelDividend / divisorLong)) << 32;

			// Carry the remainder into the division of the low 32 bits.
			decimal parallelReduction = parallelDividend % divisorLong;

            decimal wholeRightDividend = Add2(parallelReduction, parallelDividendLow);

            // The final remainder is discarded, so the fraction rounds toward zero in magnitude.
            ulong wholeRightQuotient = (ulong)(wholeRightDividend / divisorLong);
        
			// Join the high and low parts of the fractional quotient.
			ulong wholeFractionalPart = leftPartOfRightQuotient + wholeRightQuotient;

            var retValue = new PrecisionTimeValue((long)leftQuotient, wholeFractionalPart);
            // Negate re-normalises the result so the stored fraction is non-negative again.
            return signsMatched ? retValue : retValue.Negate();
		}

        public override bool Equals(Object obj)
        {
            if (obj is PrecisionTimeValue)
                return Equals((PrecisionTimeValue)obj);

            return false;
        }

        public bool Equals(PrecisionTimeValue other)
        {
            return _wholeSeconds == other._wholeSeconds && _fractionalSecondTicks == other._fractionalSecondTicks;
        }

		/// <summary>
		/// Returns a value specifying whether two <see cref="PrecisionTimeValue"/> 
		/// objects have the same value.
		/// </summary>
		public static bool operator==(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			return t1.Equals(t2);
		}

		/// <summary>
		/// Returns a value specifying whether two <see cref="PrecisionTimeValue"/> 
		/// objects have different values.
		/// </summary>
		public static bool operator!=(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			return !t1.Equals(t2);
		}

		/// <summary>
		/// Indicates whether the whole and fractional seconds of this PrecisionTime
		/// are less than the whole and fractional seconds of another PrecisionTime.
		/// </summary>
		/// <param name="t1">The PrecisionTimeSpan on the left side of the &lt; sign.</param>
		/// <param name="t2">The PrecisionTimeSpan on the right side of the &lt; sign.</param>
		/// <returns>
		/// True if t1 is less than t2, otherwise false.
		/// </returns>
		public static bool operator<(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			// Comparing whole seconds first is valid because the fraction only adds a non-negative
			// amount. For example, -0.25 s, stored as (-1, 3 * 2^62), compares below zero.
			if (t1.WholeSeconds == t2.WholeSeconds)
				return t1.FractionalSecondTicks < t2.FractionalSecondTicks;

			return t1.WholeSeconds < t2.WholeSeconds;
		}

		/// <summary>
		/// Indicates whether the whole and fractional seconds of this PrecisionTime
		/// are greater than the whole and fractional seconds of another PrecisionTime.
		/// </summary>
		/// <param name="t1">The PrecisionTimeSpan on the left side of the &gt; sign.</param>
		/// <param name="t2">The PrecisionTimeSpan on the right side of the &gt; sign.</param>
		/// <returns>
		/// True if t1 is greater than t2, otherwise false.
		/// </returns>
		public static bool operator>(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			if (t1.WholeSeconds == t2.WholeSeconds)
				return t1.FractionalSecondTicks > t2.FractionalSecondTicks;

			return t1.WholeSeconds > t2.WholeSeconds;
		}

		/// <summary>
		/// Indicates whether the whole and fractional seconds of this PrecisionTime
		/// are less than or equal to the whole and fractional seconds of another 
		/// PrecisionTime.
		/// </summary>
		/// <param name="t1">The PrecisionTimeSpan on the left side of the &lt;= sign.</param>
		/// <param name="t2">The PrecisionTimeSpan on the right side of the &lt;= sign.</param>
		/// <returns>
		/// True if t1 is less than or equal to t2, otherwise false.
		/// </returns>
		public static bool operator<=(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			if (t1.WholeSeconds == t2.WholeSeconds)
				return t1.FractionalSecondTicks <= t2.FractionalSecondTicks;

			return t1.WholeSeconds <= t2.WholeSeconds;
		}

		/// <summary>
		/// Indicates whether the whole and fractional seconds of this PrecisionTime
		/// are greater than or equal to the whole and fractional seconds of another 
		/// PrecisionTime.
		/// </summary>
		/// <param name="t1">The PrecisionTimeSpan on the left side of the &gt;= sign.</param>
		/// <param name="t2">The PrecisionTimeSpan on the right side of the &gt;= sign.</param>
		/// <returns>
		/// True if t1 is greater than or equal to t2, otherwise false.
		/// </returns>
		public static bool operator>=(PrecisionTimeValue t1, PrecisionTimeValue t2)
		{
			if (t1.WholeSeconds == t2.WholeSeconds)
				return t1.FractionalSecondTicks >= t2.FractionalSecondTicks;

			return t1.WholeSeconds >= t2.WholeSeconds;
		}

		#endregion

        #region Static helper functions

        /// <summary>
        /// Tests the input seconds value with to see if it is out of range of a precision time value.
        /// </summary>
        /// <param name="seconds">The floating point seconds value from the user.</param>
        /// <param name="minimum">An integer value less than or equal to <c>MaxValue.WholeSeconds</c>
        ///</param>
        /// <remarks>The method is required so that we can unambiguously compare floating point and
        /// integer quantities of seconds.</remarks>
        static public bool IsOutOfRange(double seconds, long minimum)
        {
            // Written with negated comparisons so that NaN, which fails every comparison, counts
            // as out of range. The upper bound 2^63 is inclusive, matching the saturation in the
            // double constructor.
            return !(minimum <= seconds) || !(seconds <= MaxMemberValue);
        }

		/// <summary>
		/// Asserts that a given TimeUnit is a valid time unit.
		/// </summary>
		[Conditional("DEBUG")]
		private static void AssertValidTimeUnits(TimeUnit timeUnit)
		{
			switch (timeUnit)
			{
				case TimeUnit.Years:
				case TimeUnit.Months:
				case TimeUnit.Days:
				case TimeUnit.Hours:
				case TimeUnit.Minutes:
				case TimeUnit.Seconds:
				case TimeUnit.Milliseconds:
					break;
			}
		}

        #endregion
	}
}
