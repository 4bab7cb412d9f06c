using System;

namespace NationalInstruments
{
	/// <summary>
	/// Represents a PrecisionDateTime.
	/// </summary>
	[System.Serializable]
	[System.ComponentModel.TypeConverter(typeof(NationalInstruments.Internal.PrecisionDateTimeConverter))]
	public struct PrecisionDateTime : System.Runtime.Serialization.ISerializable, //
		System.IComparable, System.IFormattable, System.IConvertible, //
		System.IComparable<PrecisionDateTime>, System.IEquatable<PrecisionDateTime>, //
		System.IServiceProvider //
	{
		#region Fields

		/// <summary>
		/// The serialization key for the whole seconds.
		/// </summary>
		private const string WholeSecondsKey = "WholeSeconds";

		/// <summary>
		/// The serialization key for the fractional second ticks.
		/// </summary>
		private const string FractionalSecondTicksKey = "FractionalSecondTicks";

		/// <summary>
		/// The serialization key for the kind.
		/// </summary>
		private const string KindKey = "Kind";

		/// <summary>
		/// The largest supported year.
		/// </summary>
		private const long MaxYear = 292277024627L;

		/// <summary>
		/// Indicates that negative results are not allowed.
		/// </summary>
		private const bool AllowNegativesFalse = false;

		/// <summary>
		/// The time value in whole seconds and fractional second ticks.
		/// </summary>
		private readonly Internal.PrecisionTimeValue _precisionTimeValue;

		/// <summary>
		/// The <see cref="System.DateTime"/> that carries the kind and, once computed, the equivalent date and time.
		/// </summary>
		private System.DateTime _dateTime;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to a
		/// specified number of whole seconds and fractional second ticks with <see cref="DateTimeKind.Unspecified"/>
		/// as the kind.
		/// </summary>
		/// <param name="wholeSeconds">The whole seconds.</param>
		/// <param name="fractionalSecondTicks">The fractional second ticks.</param>
		[System.CLSCompliant(false)]
		public PrecisionDateTime(long wholeSeconds, ulong fractionalSecondTicks)
		{
			// Whole seconds count from 1/1/0001 and may not be negative. Fractional ticks can be
			// any ulong, in units of 2^-64 s as given by SecondsPerFractionalTicks, so 2^63 ticks
			// is half a second.
			if (wholeSeconds < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("wholeSeconds");

			_precisionTimeValue = new Internal.PrecisionTimeValue(wholeSeconds, fractionalSecondTicks);
			// The placeholder DateTime carries only the kind. Its zero ticks mark the equivalent
			// DateTime as not yet computed.
			_dateTime = DefaultDateTimeUnspecified;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to a
		/// specified number of whole seconds, fractional second ticks, and <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="wholeSeconds">The whole seconds.</param>
		/// <param name="fractionalSecondTicks">The fractional second ticks.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		[System.CLSCompliant(false)]
		public PrecisionDateTime(long wholeSeconds, ulong fractionalSecondTicks, DateTimeKind kind)
		{
			if (wholeSeconds < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("wholeSeconds");
			// Undefined kinds would silently become Unspecified in GetDefaultDateTime, so they are
			// rejected before that.
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			_precisionTimeValue = new Internal.PrecisionTimeValue(wholeSeconds, fractionalSecondTicks);
			_dateTime = GetDefaultDateTime(kind);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to a
		/// specified number of whole seconds and fractional second ticks with <see cref="DateTimeKind.Unspecified"/>
		/// as the kind.
		/// </summary>
		/// <param name="wholeSeconds">The whole seconds.</param>
		/// <param name="fractionalSecondTicks">The fractional second ticks.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PrecisionDateTime(long wholeSeconds, long fractionalSecondTicks)
		{
			if (wholeSeconds < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("wholeSeconds");

			_precisionTimeValue = new Internal.PrecisionTimeValue(wholeSeconds, (ulong)fractionalSecondTicks);
			_dateTime = DefaultDateTimeUnspecified;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to a
		/// specified number of whole seconds, fractional second ticks, and <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="wholeSeconds">The whole seconds.</param>
		/// <param name="fractionalSecondTicks">The fractional second ticks.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PrecisionDateTime(long wholeSeconds, long fractionalSecondTicks, DateTimeKind kind)
		{
			if (wholeSeconds < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("wholeSeconds");
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			_precisionTimeValue = new Internal.PrecisionTimeValue(wholeSeconds, (ulong)fractionalSecondTicks);
			_dateTime = GetDefaultDateTime(kind);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to the specified date and time.
		/// </summary>
		/// <param name="dateTime">The date and time.</param>
		public PrecisionDateTime(System.DateTime dateTime)
		{
			// The DateTime is kept as the cache together with its kind, so no later conversion is
			// needed.
			_precisionTimeValue = new Internal.PrecisionTimeValue(dateTime.Ticks);
			_dateTime = dateTime;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to the specified double precision number of seconds
		/// starting from an epoch determined by <see cref="System.DateTimeKind.Unspecified"/>.
		/// </summary>
		/// <param name="seconds">The seconds.</param>
		public PrecisionDateTime(double seconds)
		{
			if (Internal.PrecisionTimeValue.IsOutOfRange(seconds, 0L)) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("seconds");

			_precisionTimeValue = new Internal.PrecisionTimeValue(seconds, Internal.TimeUnit.Seconds, "seconds");
			_dateTime = DefaultDateTimeUnspecified;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure to the specified double precision number of seconds
		/// and <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="seconds">The seconds.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		public PrecisionDateTime(double seconds, DateTimeKind kind)
		{
			if (Internal.PrecisionTimeValue.IsOutOfRange(seconds, 0L)) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("seconds");
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			_precisionTimeValue = new Internal.PrecisionTimeValue(seconds, Internal.TimeUnit.Seconds, "seconds");
			_dateTime = GetDefaultDateTime(kind);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrecisionDateTime"/> structure
		/// from serialized data.
		/// </summary>
		/// <param name="info">The object that contains the data to deserialize the <see cref="PrecisionDateTime"/>.</param>
		/// <param name="context">The serialization destination.</param>
		private PrecisionDateTime(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Key names and value types must match those written in GetObjectData.
			if (info == null) throw Restricted.ExceptionBuilderBase.ArgumentNull("info");

			var wholeSeconds = (long)info.GetValue(WholeSecondsKey, typeof(long));
			var fractionalSecondTicks = (ulong)info.GetValue(FractionalSecondTicksKey, typeof(ulong));
			_precisionTimeValue = new Internal.PrecisionTimeValue(wholeSeconds, fractionalSecondTicks);

			// The kind is not validated here; any value other than Utc or Local becomes
			// Unspecified through GetDefaultDateTime. The DateTime itself is rebuilt on first use.
			var kind = (System.DateTimeKind)info.GetValue(KindKey, typeof(System.DateTimeKind));
			_dateTime = GetDefaultDateTime(kind);
		}

		/// <summary>
		/// Internal constructor for converting between <see cref="PrecisionDateTime"/> representations.
		/// </summary>
		/// <param name="precisionTimeValue">The precision time.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		internal PrecisionDateTime(Internal.PrecisionTimeValue precisionTimeValue, DateTimeKind kind)
		{
			// No range check is made on the time value. The kind still goes through
			// GetDefaultDateTime, so an undefined kind becomes Unspecified.
			_precisionTimeValue = precisionTimeValue;
			_dateTime = GetDefaultDateTime(kind);
		}

		/// <summary>
		/// Gets a default <see cref="System.DateTime"/> of the given <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="dateTimeKind">The kind.</param>
		/// <returns>A default <see cref="System.DateTime"/> of the given <see cref="DateTimeKind"/>.</returns>
		private static System.DateTime GetDefaultDateTime(DateTimeKind dateTimeKind)
		{
			// These are shared placeholders with zero ticks. EnsureDateTimeIsComputed treats Ticks
			// == 0 as "not yet computed", so they must keep zero ticks.
			switch (dateTimeKind)
			{
				case DateTimeKind.Utc:
					return DefaultDateTimeUtc;
				case DateTimeKind.Local:
					return DefaultDateTimeLocal;
				case DateTimeKind.Unspecified:
				default:
					return DefaultDateTimeUnspecified;
			}
		}

		/// <summary>
		/// Represents the difference of seconds between the LabVIEW epoch and the .NET Framework epoch (1904-1-1 00:00:00).
		/// </summary>
		private static readonly System.TimeSpan LabViewEpochOffset = new System.DateTime(1904, 1, 1) - DefaultDateTimeUnspecified;

		/// <summary>
		/// Creates a new instance of a <see cref="PrecisionDateTime"/> structure representing the
		/// given LabVIEW timestamp value(<see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Local"/>).
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> structure.</returns>
		/// <remarks>LabVIEW timestamps are by definition local times.</remarks>
		[System.CLSCompliant(false)]
		public static PrecisionDateTime FromLabViewTime(long wholeSeconds, ulong fractionalSecondTicks)
		{
			// LabVIEW overloads without a kind default to Local.
			return FromLabViewTime(wholeSeconds, fractionalSecondTicks, DateTimeKind.Local);
		}

		/// <summary>
		/// Creates a new instance of a <see cref="PrecisionDateTime"/> structure representing the
		/// given LabVIEW timestamp value and <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> structure.</returns>
		[System.CLSCompliant(false)]
		public static PrecisionDateTime FromLabViewTime(long wholeSeconds, ulong fractionalSecondTicks, DateTimeKind kind)
		{
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			// Static fields are initialized in textual order, so DefaultDateTimeUnspecified may
			// still be default(DateTime) when the epoch offsets are built. Both have zero ticks,
			// so the offset comes out the same either way.
			var timeSinceLabViewEpoch = LabViewEpochOffset;
			// The offset is a whole number of days, so truncating TotalSeconds loses nothing.
			var secondsSinceLabViewEpoch = (long)System.Math.Truncate(timeSinceLabViewEpoch.TotalSeconds);
			// The overflow test is written as a subtraction so the test itself cannot overflow.
			// Negative wholeSeconds pass it, and the constructor then rejects any sum below zero.
			if (long.MaxValue - secondsSinceLabViewEpoch < wholeSeconds) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("wholeSeconds");

			var newWholeSeconds = wholeSeconds + secondsSinceLabViewEpoch;
			return new PrecisionDateTime(newWholeSeconds, fractionalSecondTicks, kind);
		}

		/// <summary>
		/// Creates a new instance of a <see cref="PrecisionDateTime"/> structure representing the
		/// given LabVIEW timestamp value(<see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Local"/>).
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> structure.</returns>
		/// <remarks>LabVIEW timestamps are by definition local times.</remarks>
		public static PrecisionDateTime FromLabViewTime(long wholeSeconds, long fractionalSecondTicks)
		{
			// Rejected here because the cast to ulong below would turn a negative count into a
			// huge positive one.
			if (fractionalSecondTicks < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("fractionalSecondTicks");

			return FromLabViewTime(wholeSeconds, (ulong)fractionalSecondTicks);
		}

		/// <summary>
		/// Creates a new instance of a <see cref="PrecisionDateTime"/> structure representing the
		/// given LabVIEW timestamp value and <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <param name="kind">One of the <see cref="DateTimeKind"/> values.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> structure.</returns>
		public static PrecisionDateTime FromLabViewTime(long wholeSeconds, long fractionalSecondTicks, DateTimeKind kind)
		{
			if (fractionalSecondTicks < 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("fractionalSecondTicks");
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			return FromLabViewTime(wholeSeconds, (ulong)fractionalSecondTicks, kind);
		}

		/// <summary>
		/// Represents the difference between the .NET epoch (1/1/0001 12:00:00 AM)
		/// and the Win32 FILETIME epoch (1601).
		/// </summary>
		private static readonly System.TimeSpan FileTimeEpochOffset = new System.DateTime(1601, 1, 1) - DefaultDateTimeUnspecified;

		/// <summary>
		/// Creates a new PrecisionDateTime for the windows filetime epoch with a <see cref="DateTimeKind"/> of <see cref="DateTimeKind.Local"/>.
		/// </summary>
		/// <param name="fileTime"></param>
		/// <returns></returns>
		public static PrecisionDateTime FromFileTime(long fileTime)
		{
			return FromFileTime(fileTime, DateTimeKind.Local);
		}

		/// <summary>
		/// Creates a new PrecisionDateTime for the windows filetime epoch.
		/// </summary>
		/// <param name="fileTime"></param>
		/// <param name="kind"></param>
		/// <returns></returns>
		public static PrecisionDateTime FromFileTime(long fileTime, DateTimeKind kind)
		{
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));
			// File time counts 100 ns intervals, the same unit as DateTime ticks, so the offset is
			// added in ticks. A negative fileTime is accepted by this test, but the DateTime
			// constructor rejects a sum below zero or above DateTime.MaxValue.
			if (long.MaxValue - FileTimeEpochOffset.Ticks < fileTime) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("fileTime");

			var adjustedFileTime = fileTime + FileTimeEpochOffset.Ticks;
			var dateTime = new System.DateTime(adjustedFileTime, kind);
			// Built through the DateTime constructor, so the DateTime is cached at once and the
			// value carries only 100 ns precision.
			return new PrecisionDateTime(dateTime);
		}

		/// <summary>
		/// Represents the difference between the .NET epoch (1/1/0001 12:00:00 AM)
		/// and the Unix time epoch (1970).
		/// </summary>
		private static readonly System.TimeSpan CTimeEpochOffset = new System.DateTime(1970, 1, 1) - DefaultDateTimeUnspecified;

		/// <summary>
		/// Creates a new PrecisionDateTime for the unix time epoch with a <see cref="DateTimeKind"/> of <see cref="DateTimeKind.Local"/>.
		/// </summary>
		/// <param name="seconds"></param>
		/// <returns></returns>
		public static PrecisionDateTime FromCTime(long seconds)
		{
			return FromCTime(seconds, DateTimeKind.Local);
		}

		/// <summary>
		/// Creates a new PrecisionDateTime for the unix time epoch.
		/// </summary>
		/// <param name="seconds"></param>
		/// <param name="kind"></param>
		/// <returns></returns>
		public static PrecisionDateTime FromCTime(long seconds, DateTimeKind kind)
		{
			if (!IsValidKind(kind)) throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("kind", (int)kind, typeof(DateTimeKind));

			var timeSinceCTimeEpoch = CTimeEpochOffset;
			var secondsSinceCTimeEpoch = (long)System.Math.Truncate(timeSinceCTimeEpoch.TotalSeconds);
			// Negative seconds (times before 1970) are allowed down to minus the offset; below
			// that the constructor rejects the sum.
			if (long.MaxValue - secondsSinceCTimeEpoch < seconds) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("seconds");

			var adjustedSeconds = seconds + secondsSinceCTimeEpoch;
			// Unix time has whole seconds only, so fractional ticks are zero.
			return new PrecisionDateTime(adjustedSeconds, 0, kind);
		}

		/// <summary>
		/// Converts the specified <see cref="System.DateTime"/> structure as a <see cref="PrecisionDateTime"/> structure.
		/// </summary>
		/// <param name="dateTime">The <see cref="System.DateTime"/>.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> structure.</returns>
		public static PrecisionDateTime FromDateTime(System.DateTime dateTime)
		{
			return new PrecisionDateTime(dateTime);
		}

		#endregion

		#region Conversion

		/// <summary>
		/// Converts the PrecisionDateTime to a LabVIEW timestamp value.
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <remarks>LabVIEW timestamps are by definition local times.</remarks>
		public void ToLabViewTime(out long wholeSeconds, out long fractionalSecondTicks)
		{
			ulong fractionalSecondTicksUnsigned;
			ToLabViewTime(out wholeSeconds, out fractionalSecondTicksUnsigned);
			fractionalSecondTicks = (long)fractionalSecondTicksUnsigned;
		}

		/// <summary>
		/// Converts the PrecisionDateTime to a LabVIEW timestamp value.
		/// </summary>
		/// <param name="wholeSeconds">The LabVIEW value for the number of whole seconds.</param>
		/// <param name="fractionalSecondTicks">The number of fractional second ticks.</param>
		/// <remarks>LabVIEW timestamps are by definition local times.</remarks>
		[System.CLSCompliant(false)]
		public void ToLabViewTime(out long wholeSeconds, out ulong fractionalSecondTicks)
		{
			// Inverse of FromLabViewTime: the same truncated offset is subtracted. Fractional
			// ticks carry over unchanged because every epoch starts on a whole second. Times
			// before 1904 give negative whole seconds.
			wholeSeconds = _precisionTimeValue.WholeSeconds - (long)System.Math.Truncate(LabViewEpochOffset.TotalSeconds);
			fractionalSecondTicks = _precisionTimeValue.FractionalSecondTicks;
		}

		/// <summary>
		/// Returns a 64-bit Coordinated Universal Time (UTC) file time equivalent to this <see cref="PrecisionDateTime"/> structure.
		/// </summary>
		/// <returns>The equivalent 64-bit Coordinated Universal Time (UTC) file time.</returns>
		public long ToFileTime()
		{
			// subtract the offset to the windows epoch.
			PrecisionDateTime adjustedDateTime = this - new PrecisionTimeSpan(FileTimeEpochOffset);

			// Decimal holds tick counts beyond long without overflow. It is compared with
			// long.MaxValue first so that decimal.ToInt64 never throws OverflowException here.
			decimal decimalTicks = Internal.PrecisionTimeValue.GetDecimalTicks(adjustedDateTime._precisionTimeValue);
			if (decimalTicks > long.MaxValue) throw Restricted.ExceptionBuilderBase.InvalidOperation(decimalTicks + " is too many ticks for Int64 to represent.");
			return decimal.ToInt64(decimalTicks);
		}

		/// <summary>
		/// Returns a Unix time equivalent to this <see cref="PrecisionDateTime"/> structure.
		/// </summary>
		/// <returns>The equivalent Unix time.</returns>
		public long ToCTime()
		{
			// subtract the offset to the Unix epoch.
			return _precisionTimeValue.WholeSeconds - (long)System.Math.Truncate(CTimeEpochOffset.TotalSeconds);
		}

		/// <summary>
		/// Converts the <see cref="PrecisionDateTime"/> to a <see cref="System.DateTime"/>.
		/// </summary>
		/// <returns>A <see cref="System.DateTime"/>.</returns>
		public System.DateTime ToDateTime()
		{
			// The DateTime is filled in on first use. Only values built from a System.DateTime
			// start with it already cached.
			EnsureDateTimeIsComputed();
			return _dateTime;
		}

		/// <summary>
		/// Determines whether the PrecisionDateTime has a computed DateTime. If not, it computes it.
		/// A PrecisionDateTime can come into exsistance without having to compute a DateTime under circumstances
		/// where there is not enough performace differenence to warrant premature computing.
		/// </summary>
		private void EnsureDateTimeIsComputed()
		{
			// Ensure that the _dateTime is computed if using the default value:
			//   _dateTime.Ticks == 0
			// PrecisionDateTimes can come into exsistance without having to compute a DateTime.
			// This is because there is no performace difference with just a cast until ToDateTime() is called.
			if (_dateTime.Ticks == 0)
			{
				// A zero time value already matches the tick-0 placeholder, so only nonzero values
				// are converted. The result is stored in _dateTime; because this is a struct, the
				// cache lives only in the copy the call runs on.
				if(this.WholeSeconds != 0 || this.FractionalSecondTicks != 0)
				{
					decimal decimalTicks = Internal.PrecisionTimeValue.GetDecimalTicks(_precisionTimeValue);
					// Tick counts at or beyond DateTime.MaxValue are clamped to DateTime.MaxValue
					// rather than converted. Times past year 9999 therefore format and convert as
					// the largest DateTime, and the kind comes from the placeholder.
					_dateTime = decimalTicks < System.DateTime.MaxValue.Ticks ?
									new System.DateTime(decimal.ToInt64(decimalTicks), this.Kind) :
									new System.DateTime(System.DateTime.MaxValue.Ticks, this.Kind);
				}
			}
		}

		#endregion

		#region Conversion to other DateTimeKind

		/// <summary>
		/// Gets a copy of this PrecisionDateTime, but in local time with <see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Local"/>.
		/// If this instance is already <see cref="DateTimeKind.Local"/>, this instance will be returned.
		/// </summary>
		/// <returns>A <see cref="PrecisionDateTime"/> with the <see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Local"/>.</returns>
		public PrecisionDateTime ToLocalTime()
		{
			return ToDateTimeKind(DateTimeKind.Local);
		}

		/// <summary>
		/// Gets a copy of this PrecisionDateTime, but in Coordinated Universal Time
		/// with <see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Utc"/>.
		/// If this instance is already <see cref="DateTimeKind.Utc"/>, this instance will be returned.
		/// </summary>
		/// <returns>A <see cref="PrecisionDateTime"/> with the <see cref="DateTimeKind"/> set to <see cref="DateTimeKind.Utc"/>.</returns>
		public PrecisionDateTime ToUniversalTime()
		{
			return ToDateTimeKind(DateTimeKind.Utc);
		}

		/// <summary>
		/// Converts the specified the absolute date to a time defined by the time zone.
		/// </summary>
		/// <param name="newKind">The kind to convert to.</param>
		/// <returns>A new <see cref="PrecisionDateTime"/> representing the new time.</returns>
		internal PrecisionDateTime ToDateTimeKind(DateTimeKind newKind)
		{
			// Uses the machine's local zone at the time of the call.
			return ToDateTimeKind(newKind, System.TimeZoneInfo.Local);
		}

		/// <summary>
		/// Converts the specified the absolute date to a time defined by the time zone.
		/// </summary>
		/// <param name="newKind">The kind to convert to.</param>
		/// <param name="timeZone">The time zone to convert with respect to.</param>
		/// <returns>A new <see cref="PrecisionDateTime"/> representing the new time.</returns>
		/// <remarks>
		/// <para>The days field is not modified in the result.</para>
		/// <para>Uses the <see cref="DateTimeKind"/> property of the <see cref="PrecisionDateTime"/> to determine the input and result
		/// so it does not matter which class method is called.</para>
		/// </remarks>
		internal PrecisionDateTime ToDateTimeKind(DateTimeKind newKind, System.TimeZoneInfo timeZone)
		{
			// A matching kind returns this unchanged, including any cached DateTime. Any differing
			// kind, Unspecified included, goes through the time zone conversion.
			if (Kind == newKind)
				return this;

			// DateTime values outside this range would cause exceptions if we converted to local/UTC
			var dateTime = ToDateTime();
			// Only the UTC offset is used from this conversion. A date too near either end of
			// DateTime is therefore moved to year 2 or 9998 with the same month and day, where the
			// 25-hour margin leaves room for any offset.
			if (dateTime < NearDateTimeMin)
				dateTime = new System.DateTime(2, dateTime.Month, dateTime.Day);
			else if(dateTime > NearDateTimeMax)
				dateTime = new System.DateTime(9998, Month, Day);

			System.DateTime convertedDateTime = newKind == DateTimeKind.Utc ? System.TimeZoneInfo.ConvertTimeToUtc(dateTime, timeZone) : System.TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZone);
			// The offset is applied to the full-precision value rather than taking
			// convertedDateTime itself. This keeps fractional ticks finer than 100 ns and keeps
			// years beyond 9999.
			PrecisionTimeSpan difference = new PrecisionTimeSpan(convertedDateTime - dateTime);

			// If this.Add difference is already at max value then we don't need to do the expensive math.
			if (difference.WholeSeconds > 0 && PrecisionDateTime.MaxValue - this < difference)
				return new PrecisionDateTime(PrecisionDateTime.MaxValue._precisionTimeValue, newKind);

			// Negatives are allowed here so that a negative offset near MinValue yields a value
			// the next test can catch and saturate to MinValue.
			var result = Internal.PrecisionTimeValue.Add(_precisionTimeValue, difference.GetPrecisionTimeValue(), true, "<overflow>");
			if (result < Internal.PrecisionTimeValue.ZeroValue)
				return new PrecisionDateTime(PrecisionDateTime.MinValue._precisionTimeValue, newKind);

			return new PrecisionDateTime(result, newKind);
		}

		#endregion

		#region Public Instance Properties

		/// <summary>
		/// Gets the whole number of seconds since the unspecified, UTC, or local epoch.
		/// </summary>
		public long WholeSeconds { get { return _precisionTimeValue.WholeSeconds; } }

		/// <summary>
		/// Gets or sets double precision number of seconds including fractional seconds.
		/// Converting this value to string yields the value as roundtrip or the "o" format.
		/// </summary>
		public double FractionalSeconds { get { return _precisionTimeValue.FractionalSeconds; } }

		/// <summary>
		/// Gets the unsigned 64-bit integer which represents the number of fractional second ticks.
		/// Converting this value to a string yields the value with ticks padded with leading
		/// zeros as needed.
		/// </summary>
		[System.CLSCompliant(false)]
		public ulong FractionalSecondTicks { get { return _precisionTimeValue.FractionalSecondTicks; } }

		/// <summary>
		/// Gets the integer millisecond element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Millisecond { get { return _precisionTimeValue.Milliseconds; } }

		/// <summary>
		/// Gets the integer second element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Second { get { return _precisionTimeValue.Seconds; } }

		/// <summary>
		/// Gets the integer minute element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Minute { get { return _precisionTimeValue.Minutes; } }

		/// <summary>
		/// Gets the integer hour element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Hour { get { return _precisionTimeValue.Hours; } }

		/// <summary>
		/// Gets the integer day element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Day { get { return (int)GetTime(Internal.TimeUnit.Days); } }

		/// <summary>
		/// Gets the integer month element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public int Month { get { return (int)GetTime(Internal.TimeUnit.Months); } }

		/// <summary>
		/// Gets the integer year element of time represented by this <see cref="PrecisionDateTime"/>.
		/// The value is limited to int.MaxValue however it is typically within the first few centuries.
		/// </summary>
		public int Year { get { return (int)System.Math.Min(int.MaxValue, YearLong); } }

		/// <summary>
		/// Gets the year element of time represented by this <see cref="PrecisionDateTime"/>.
		/// </summary>
		public long YearLong { get { return GetTime(Internal.TimeUnit.Years); } }

		/// <summary>
		/// Gets the <see cref="System.DateTimeKind"/>, a value indicating if the <see cref="PrecisionDateTime"/>
		/// represents a local time, a Coordinated Universal Time (UTC), or is time not specified as
		/// either local or UTC.
		/// </summary>
		public DateTimeKind Kind { get { return _dateTime.Kind; } }

		/// <summary>
		/// Gets a new instance of a <see cref="PrecisionDateTime"/> structure using the same
		/// <see cref="DateTimeKind"/> as the instance on which this method was called and sets
		/// the <see cref="PrecisionDateTime.TimeOfDay"/> to zero (00:00:00:0000).
		/// </summary>
		public PrecisionDateTime Date { get { return new PrecisionDateTime(WholeSeconds - (WholeSeconds % SecondsPerDay), 0, Kind); } }

		/// <summary>
		/// Gets a <see cref="PrecisionTimeSpan"/> of the current time since midnight 00:00:00.0000.
		/// </summary>
		public PrecisionTimeSpan TimeOfDay { get { return this - Date; } }

		/// <summary>
		/// Gets a <see cref="DayOfWeek"/> of the current <see cref="PrecisionDateTime"/>.
		/// </summary>
		public System.DayOfWeek DayOfWeek
		{
			get
			{
				// The value must be typed as a long for the modulo to return a result consistent with the
				// integral type, int. The actual value cannot exceed because wholeSeconds can not
				// reach near long.MaxValue. In addition, we add one because 1/1/0001 is a Monday.

				long dayOfWeek = (WholeSeconds / SecondsPerDay + 1) % 7;
				// DayOfWeek counts Sunday as 0, so day 0 (a Monday) maps to 1. Example:
				// WholeSeconds 518400 is day 6, and (6 + 1) % 7 = 0, a Sunday.
				return (System.DayOfWeek)(int)dayOfWeek;
			}
		}

		/// <summary>
		/// Gets the day of the year represented by this instance.
		/// </summary>
		public int DayOfYear
		{
			get
			{
				long lYear;
				int month;
				int lDay;
				int yearday;
				TimeOfYear(out lYear, out month, out lDay, out yearday);
				// Yearday is 1-based: Jan 1 is 1, and Dec 31 of a leap year is 366.
				return yearday;
			}
		}

		/// <summary>
		/// Gets a <see cref="PrecisionDateTime"/> set to the current date and time.
		/// </summary>
		public static PrecisionDateTime Now { get { return new PrecisionDateTime(System.DateTime.Now); } }

		/// <summary>
		/// Gets a new instance of a <see cref="PrecisionDateTime"/> set to the current date and time.
		/// </summary>
		public static PrecisionDateTime UtcNow { get { return new PrecisionDateTime(System.DateTime.UtcNow); } }

		/// <summary>
		/// Gets a new instance of a <see cref="PrecisionDateTime"/> set to the current date and time.
		/// </summary>
		public static PrecisionDateTime Today { get { return new PrecisionDateTime(System.DateTime.Today); } }

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Computes the number of days in <paramref name="month"/> for the given <paramref name="year"/>.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <param name="month">The month.</param>
		/// <returns>The number of days in <paramref name="month"/> for the given <paramref name="year"/>.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="year"/> is less than or equal to 0.
		/// <para>-or-</para>
		/// <paramref name="month"/> is less than 1 or greater than 12.
		/// </exception>
		/// <exception cref="System.ArgumentException">Invalid month.</exception>
		public static int DaysInMonth(int year, int month)
		{
			return DaysInMonth((long)year, month);
		}

		/// <summary>
		/// Computes the number of days in <paramref name="month"/> for the given <paramref name="year"/>.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <param name="month">The month.</param>
		/// <returns>The number of days in <paramref name="month"/> for the given <paramref name="year"/>.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="year"/> is less than or equal to 0.
		/// <para>-or-</para>
		/// <paramref name="month"/> is less than 1 or greater than 12.
		/// </exception>
		/// <exception cref="System.ArgumentException">Invalid month.</exception>
		private static int DaysInMonth(long year, int month)
		{
			if (year <= 0) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("year");
			// Months index the tables from 1 to 12; index 0 holds the zero start.
			if (month < 1 || month > 12) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("month");

			int[] days = IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
			// The tables are cumulative, so the length of a month is the difference of neighbours.
			// Example: February in a leap year is 60 - 31 = 29.
			return days[month] - days[month - 1];
		}

		/// <summary>
		/// Indicates whether the specified year is a leap year.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <returns>True if the year is a leap year; otherwise, false.</returns>
		private static bool IsLeapYear(long year)
		{
			// Gregorian rule: 1900 is a common year, while 2000 and 2004 are leap years.
			return year % 4 == 0 && (year % 100 != 0 || year % 400 == 0);
		}

		/// <summary>
		/// Computes the time of year from the whole seconds.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <param name="month">The month.</param>
		/// <param name="day">The day.</param>
		/// <param name="yearday">The day of the year.</param>
		private void TimeOfYear(out long year, out int month, out int day, out int yearday)
		{
			Internal.PrecisionTimeValue precisionTimeValue = _precisionTimeValue;
			// Integer division drops the time of day, so days is the count of whole days since
			// 1/1/0001 (for non-negative seconds).
			long days = precisionTimeValue.WholeSeconds / SecondsPerDay;
			// Days are split into Gregorian cycles: 146097 days per 400 years, 36524 per 100
			// years, 1461 per 4 years and 365 per plain year. Each quotient counts completed
			// cycles since 1/1/0001, so the year is one more than the completed years.
			long num400Years = days / 146097;
			days -= num400Years * 146097;
			long num100Years = days / 36524;
			// Only the last day of a 400-year cycle (Dec 31 of a year divisible by 400) gives a
			// quotient of 4. Clamping to 3 keeps that day in the fourth century of the cycle
			// instead of starting a fifth.
			if (num100Years == 4) num100Years = 3;
			days -= num100Years * 36524;
			long num4Years = days / 1461;
			days -= num4Years * 1461;
			long numYears = days / 365;
			// Only Dec 31 of the leap year that closes a 4-year block gives 4, and clamping keeps
			// it as day 366 of the fourth year. Example: days 1460 gives num4Years 0, numYears 4
			// clamped to 3, year 4, remaining days 365, yearday 366.
			if (numYears == 4) numYears = 3;
			year = num400Years * 400 + num100Years * 100 + num4Years * 4 + numYears + 1;
			days -= numYears * 365;
			// Remaining days are zero-based, so Jan 1 is yearday 1 and Dec 31 of a leap year is
			// 366.
			yearday = (int)days + 1;
			// The fourth year of a 4-year block is leap, except the century year. num4Years 24 is
			// the last block of a century, and its century year is leap only in the fourth century
			// of the 400-year cycle (num100Years 3).
			int[] daysToMonth = numYears == 3 && (num4Years != 24 || num100Years == 3) ? DaysToMonth366 : DaysToMonth365;
			// Starting at days / 64 skips months the day cannot fall in. No month has 64 days, so
			// the guess never passes the answer and the loop only walks forward. Example: days 59
			// in a common year starts at 0 and stops at index 3, which is March.
			long tempMonth = days >> 6;
			while (days >= daysToMonth[tempMonth]) tempMonth++;
			month = (int)tempMonth;
			// Day is the offset past the start of the month plus one. For days 59 in a common
			// year, daysToMonth[2] is 59, giving March 1.
			day = (int)(days - daysToMonth[tempMonth - 1] + 1);
		}

		/// <summary>
		/// Computes the indicated time unit of the year from the whole seconds.
		/// </summary>
		/// <param name="timeUnit">The time unit to compute.</param>
		/// <remarks>
		/// The reason we compute all three values here is because the calls to AddMonths
		/// and AddYears use all three so it is computationally wasteful to only compute
		/// one value.
		/// </remarks>
		private long GetTime(Internal.TimeUnit timeUnit)
		{
			long year;
			int month;
			int day;
			int yearday;

			// All fields come from a single pass, and the switch only picks one. Any unit other
			// than years or months returns the day.
			TimeOfYear(out year, out month, out day, out yearday);

			switch (timeUnit)
			{
				case Internal.TimeUnit.Years:
					return year;
				case Internal.TimeUnit.Months:
					return month;
				case Internal.TimeUnit.Days:
				default:
					return day;
			}
		}

		/// <summary>
		/// Gets the number of seconds that elapse from midnight to midnight
		/// for each day since the epoch.
		/// </summary>
		private const long SecondsPerDay = 86400L;

		/// <summary>
		/// Computes the number of whole seconds from the epoch to the start of the specified
		/// year, month, and day.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <param name="month">The month.</param>
		/// <param name="day">The day.</param>
		/// <returns>The number of whole seconds.</returns>
		private static long DaysToWholeSeconds(long year, int month, int day)
		{
			// The table is picked by the target year, so months after February include Feb 29 only
			// in leap years.
			int[] days = IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
			long temp = year - 1;
			// Counts days before the given year (365 per year plus Gregorian leap days), then days
			// before the month, then days before the day. Example: year 2, month 1, day 1 gives
			// 365 days, 31536000 seconds; year 1, month 3, day 1 gives 59 days.
			long totalDays = temp * 365 + temp / 4 - temp / 100 + temp / 400 + days[month - 1] + day - 1;
			return totalDays * SecondsPerDay;
		}

		/// <summary>
		/// Increments current value the provided value.
		/// </summary>
		/// <param name="value">The number of years to increment.</param>
		public PrecisionDateTime AddYears(int value)
		{
			// Multiplying by 12L widens before the multiply, so int.MaxValue years cannot wrap
			// around before the year range check in AddMonths.
			long totalMonths = value * 12L;
			return AddMonths(totalMonths);
		}

		/// <summary>
		/// Increments current value the provided value.
		/// </summary>
		/// <param name="value">The number of months to increment.</param>
		public PrecisionDateTime AddMonths(int value)
		{
			return AddMonths((long)value);
		}

		/// <summary>
		/// Works on calendar fields rather than seconds. It reads year, month and day, moves the
		/// month, clamps the day, then rebuilds whole seconds; the kind is kept.
		/// </summary>
		private PrecisionDateTime AddMonths(long value)
		{
			long lYear;
			int lMonth;
			int lDay;
			int lYearday;
			TimeOfYear(out lYear, out lMonth, out lDay, out lYearday);
			// tempMonth is the zero-based month count from January of lYear after the shift. It is
			// negative when moving back past January.
			long tempMonth = lMonth - 1 + value;
			bool positive = tempMonth >= 0;
			// ? remainder is positive, : remainder is positive if you add 12 to it
			var month = positive ? (int)(tempMonth % 12) + 1 : 12 + (int)((tempMonth + 1) % 12);
			// Subtracting 11 makes the division round toward minus infinity for negative counts.
			// Example: tempMonth -2 gives (-13) / 12 = -1, November of the previous year.
			// tempMonth -12 gives (-23) / 12 = -1 with month 1, January of the previous year.
			long year = positive ? lYear + tempMonth / 12 : lYear + (tempMonth - 11) / 12;
			// The year is checked before DaysInMonth, so an out-of-range result is reported
			// against "value" and not against "year".
			if (year < 1 || year > MaxYear) throw Restricted.ExceptionBuilderBase.ArgumentOutOfRange("value");
			int lastDayInMonth = DaysInMonth(year, month);
			// The day is clamped to the last day of the target month. Example: Jan 31 plus one
			// month gives Feb 28, or Feb 29 in a leap year.
			var day = lDay > lastDayInMonth ? lastDayInMonth : lDay;
			long wholeSecondsOfMonth = DaysToWholeSeconds(year, month, day);
			// Take the whole number of days into account, but don't try to bring in the times of day.
			var precValue = _precisionTimeValue;
			// Adds back the time of day of the original value. Fractional ticks are passed through
			// unchanged on the next line.
			long wholeSecondsWithNoPartialDay = wholeSecondsOfMonth + precValue.WholeSeconds % SecondsPerDay;
			return new PrecisionDateTime(wholeSecondsWithNoPartialDay, _precisionTimeValue.FractionalSecondTicks, Kind);
		}

		/// <summary>
		/// Adds the specified number of days, up to Int64 max.
		/// </summary>
		/// <param name="value">The number of days to add.</param>
		/// <returns>A <see cref="PrecisionDateTime"/>.</returns>
		public PrecisionDateTime AddDays(double value)
		{
			Internal.PrecisionTimeValue timeValue = _precisionTimeValue;
			// AddTime handles the double conversion and its range; the kind of this value is kept.
			Internal.PrecisionTimeValue result = timeValue.AddTime(value, Internal.TimeUnit.Days);
			return new PrecisionDateTime(result, Kind);
		}

		/// <summary>
		/// Adds the specified number of hours, up to Int64 max.
		/// </summary>
		public PrecisionDateTime AddHours(double value)
		{
			Internal.PrecisionTimeValue timeValue = _precisionTimeValue;
			Internal.PrecisionTimeValue result = timeValue.AddTime(value, Internal.TimeUnit.Hours);
			return new PrecisionDateTime(result, Kind);
		}

		/// <summary>
		/// Adds the specified number of minutes, up to Int64 max.
		/// </summary>
		public PrecisionDateTime AddMinutes(double value)
		{
			Internal.PrecisionTimeValue timeValue = _precisionTimeValue;
			Internal.PrecisionTimeValue result = timeValue.AddTime(value, Internal.TimeUnit.Minutes);
			return new PrecisionDateTime(result, Kind);
		}

		/// <summary>
		/// Adds the specified number of seconds, defaulted to int64 max.
		/// </summary>
		public PrecisionDateTime AddSeconds(double value)
		{
			Internal.PrecisionTimeValue timeValue = _precisionTimeValue;
			Internal.PrecisionTimeValue result = timeValue.AddTime(value, Internal.TimeUnit.Seconds);
			return new PrecisionDateTime(result, Kind);
		}

		/// <summary>
		/// Adds the specified number of milliseconds, up to Int64 max milliseconds.
		/// </summary>
		public PrecisionDateTime AddMilliseconds(double value)
		{
			Internal.PrecisionTimeValue timeValue = _precisionTimeValue;
			Internal.PrecisionTimeValue result = timeValue.AddTime(value, Internal.TimeUnit.Milliseconds);
			return new PrecisionDateTime(result, Kind);
		}

		/// <summary>
		/// Creates a new utc, local, or unspecified, time from the specified value.
		/// Overflow of the seconds value is defined as wrapping such that the seconds value is truncated to
		/// an unsigned 64-bit integer.
		/// </summary>
		/// <param name="value">The date and time value to resolve.</param>
		/// <param name="kind">The <see cref="DateTimeKind"/> of the specified time.</param>
		/// <returns>A new instance of a <see cref="PrecisionDateTime"/> structure with the specified <see cref="DateTimeKind"/>.</returns>
		public static PrecisionDateTime SpecifyKind(PrecisionDateTime value, DateTimeKind kind)
		{
			// The kind is replaced without shifting the time value, unlike ToLocalTime and
			// ToUniversalTime, and the cached DateTime is dropped.
			return new PrecisionDateTime(value._precisionTimeValue, kind);
		}

		#endregion

		#region Public Overridden Methods

		/// <summary>
		/// Tests whether the given <see cref="object"/> equals the current <see cref="PrecisionDateTime"/>.
		/// </summary>
		/// <param name="obj">An <see cref="object"/>.</param>
		/// <returns>
		/// <c>true</c> if obj is equal to this <see cref="PrecisionDateTime"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return obj is PrecisionDateTime && Equals((PrecisionDateTime)obj);
		}

		/// <summary>
		/// Tests whether the two <see cref="PrecisionDateTime"/> values are equal.
		/// </summary>
		/// <param name="other">A <see cref="PrecisionDateTime"/>.</param>
		/// <returns>
		/// <c>true</c> if the two <see cref="PrecisionDateTime"/> structures are equal; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(PrecisionDateTime other)
		{
			// The time values are compared first; kind only decides the result when they match.
			var equal = _precisionTimeValue.Equals(other._precisionTimeValue);
			if (equal)
			{ 
				// Kind comparison rules:
				//	 Unspecified == <any kind>
				//	 Utc         == Utc
				//	 Local       == Local 
				//   Utc         != Local

				var thisKind = Kind;
				var otherKind = other.Kind;
				// Unspecified matches any kind, so this equality is not transitive. A Utc and a
				// Local value with the same time each equal an Unspecified one, but not each
				// other.
				equal = thisKind == otherKind ||
					   thisKind == DateTimeKind.Unspecified ||
						otherKind == DateTimeKind.Unspecified;
			}
			return equal;
		}

		/// <summary>
		/// Tests whether the two <see cref="PrecisionDateTime"/> instances are equal.
		/// </summary>
		/// <param name="t1">A <see cref="PrecisionDateTime"/> to test.</param>
		/// <param name="t2">A <see cref="PrecisionDateTime"/> to test.</param>
		/// <returns><c>true</c> if t1 is equal to t2; otherwise, <c>false</c>.</returns>
		public static bool Equals(PrecisionDateTime t1, PrecisionDateTime t2)
		{
			return t1 == t2;
		}

		/// <summary>
		/// Returns a hash code value for the <see cref="PrecisionDateTime"/>.
		/// </summary>
		/// <returns>32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// Only the time value is hashed. Kind must stay out because Unspecified compares equal
			// to both Utc and Local.
			return _precisionTimeValue.GetHashCode();
		}

		#endregion

		#region Public Instance Methods

		/// <summary>
		/// Returns the <see cref="TypeCode"/> for value type <see cref="PrecisionDateTime"/>.
		/// </summary>
		/// <returns>The enumerated constant, <see cref="TypeCode.DateTime"/></returns>
		public System.TypeCode GetTypeCode() => System.TypeCode.DateTime;

		/// <summary>
		/// Creates a new PrecisionDateTime which is set to the date and time specified by the current value
		/// and the provided <see cref="PrecisionTimeSpan"/>.
		/// </summary>
		/// <param name="value">The <see cref="PrecisionTimeSpan"/> to evaluate.</param>
		public PrecisionDateTime Add(PrecisionTimeSpan value)
		{
			// Date results may not go below zero. Subtracting two dates passes true instead,
			// because a span may be negative.
			var other = Internal.PrecisionTimeValue.Add(_precisionTimeValue, value.GetPrecisionTimeValue(), AllowNegativesFalse, "value");
			return new PrecisionDateTime(other, Kind);
		}

		/// <summary>
		/// Returns a <see cref="PrecisionTimeSpan"/> that results from subracting the specified PrecisionDateTime
		/// from the current PrecisionDateTime.
		/// </summary>
		/// <param name="value">The value to subtract.</param>
		/// <returns>A <see cref="PrecisionTimeSpan"/>.</returns>
		public PrecisionTimeSpan Subtract(PrecisionDateTime value)
		{
			// Negatives are allowed because an earlier value minus a later one is a negative span.
			var result = Internal.PrecisionTimeValue.Subtract(_precisionTimeValue, value._precisionTimeValue, true, "value");
			return new PrecisionTimeSpan(result);
		}

		/// <summary>
		/// Returns a PrecisionDateTime that results from subracting the specified PrecisionDateTime
		/// from the current PrecisionDateTime.
		/// </summary>
		/// <param name="value">The value to subtract.</param>
		/// <returns>A <see cref="PrecisionTimeSpan"/>.</returns>
		public PrecisionDateTime Subtract(PrecisionTimeSpan value)
		{
			var other = Internal.PrecisionTimeValue.Subtract(_precisionTimeValue, value.GetPrecisionTimeValue(), AllowNegativesFalse, "value");
			return new PrecisionDateTime(other, Kind);
		}

		#endregion

		#region Public Operators

		/// <summary>
		/// Adds the <see cref="PrecisionTimeSpan"/> to the <see cref="PrecisionDateTime"/>.
		/// </summary>
		/// <param name="precisionDateTime">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionTimeSpan">A <see cref="PrecisionTimeSpan"/>.</param>
		public static PrecisionDateTime operator +(PrecisionDateTime precisionDateTime, PrecisionTimeSpan precisionTimeSpan)
		{
			var value = Internal.PrecisionTimeValue.Add(precisionDateTime._precisionTimeValue, precisionTimeSpan.GetPrecisionTimeValue(), AllowNegativesFalse, "precisionTimeSpan");
			return new PrecisionDateTime(value, precisionDateTime.Kind);
		}

		/// <summary>
		/// Subtracts precisionDateTime1 from precisionDateTime2.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/> to subtract from.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/> to subtract.</param>
		public static PrecisionTimeSpan operator -(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2)
		{
			var value = Internal.PrecisionTimeValue.Subtract(precisionDateTime1._precisionTimeValue, precisionDateTime2._precisionTimeValue, true, "precisionDateTime2");
			return new PrecisionTimeSpan(value);
		}

		/// <summary>
		/// Subtracts precisionTimeSpan from precisionDateTime.
		/// </summary>
		/// <param name="precisionDateTime">A <see cref="PrecisionDateTime"/> to subtract from.</param>
		/// <param name="precisionTimeSpan">A <see cref="PrecisionDateTime"/> to subtract.</param>
		public static PrecisionDateTime operator -(PrecisionDateTime precisionDateTime, PrecisionTimeSpan precisionTimeSpan)
		{
			var value = Internal.PrecisionTimeValue.Subtract(precisionDateTime._precisionTimeValue, precisionTimeSpan.GetPrecisionTimeValue(), AllowNegativesFalse, "precisionTimeSpan");
			return new PrecisionDateTime(value, precisionDateTime.Kind);
		}

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether the two specified <see cref="PrecisionDateTime"/>
		/// structures are equal.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		public static bool operator ==(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => precisionDateTime1.Equals(precisionDateTime2);

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether precisionDateTime1 is later
		/// than precisionDateTime2.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		public static bool operator >(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => precisionDateTime1._precisionTimeValue > precisionDateTime2._precisionTimeValue;

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether precisionDateTime1 represents
		/// the same or later precision DateTime than precisionDateTime2.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		public static bool operator >=(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => precisionDateTime1._precisionTimeValue >= precisionDateTime2._precisionTimeValue;

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether the two specified <see cref="PrecisionDateTime"/>
		/// structures are not equal.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		/// <remarks>
		/// Returns true when <paramref name="precisionDateTime1"/> is not equal to
		/// <paramref name="precisionDateTime2"/>.
		/// </remarks>
		public static bool operator !=(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => !precisionDateTime1.Equals(precisionDateTime2);

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether precisionDateTime1 is earlier
		/// than precisionDateTime2.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		public static bool operator <(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => precisionDateTime1._precisionTimeValue < precisionDateTime2._precisionTimeValue;

		/// <summary>
		/// Returns a <see cref="bool"/> indicating whether precisionDateTime1 is earlier
		/// than or the same as precisionDateTime2.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		public static bool operator <=(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) => precisionDateTime1._precisionTimeValue <= precisionDateTime2._precisionTimeValue;

		/// <summary>
		/// Compares two instances of a <see cref="PrecisionDateTime"/>.
		/// </summary>
		/// <param name="precisionDateTime1">A <see cref="PrecisionDateTime"/>.</param>
		/// <param name="precisionDateTime2">A <see cref="PrecisionDateTime"/>.</param>
		/// <returns>
		/// A signed number indicating the relative values of precisionDateTime1 and precisionDateTime2.
		/// </returns>
		public static int Compare(PrecisionDateTime precisionDateTime1, PrecisionDateTime precisionDateTime2) {
			// Ordering ignores kind entirely, so Compare can return 0 for a Utc and a Local value
			// that == reports as unequal.
			if (precisionDateTime1 < precisionDateTime2) return -1;
			if (precisionDateTime1 > precisionDateTime2) return 1;
			return 0;
		}

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="obj">An <see cref="object"/> to compare to this <see cref="PrecisionDateTime"/>.</param>
		/// <returns>
		/// A signed number indicating the relative values of this <see cref="PrecisionDateTime"/> and obj.
		/// </returns>
		public int CompareTo(object obj)
		{
			// Null sorts before every value. Any other type, System.DateTime included, throws
			// rather than being converted.
			if (obj == null) return 1;
			if (obj.GetType() != typeof(PrecisionDateTime)) throw Restricted.ExceptionBuilderBase.InvalidArgument("obj");
			var pdt = (PrecisionDateTime)obj;
			return CompareTo(pdt);
		}

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="other">The other <see cref="PrecisionDateTime"/> to compare with.</param>
		/// <returns>
		/// A signed number indicating the relative values of this <see cref="PrecisionDateTime"/>
		/// and other.
		/// </returns>
		public int CompareTo(PrecisionDateTime other) => Compare(this, other);

		#endregion

		#region Public Instance Methods - GetDateTimeFormats

		/// <summary>
		/// Converts the value of this instance to all the string representations supported by the standard date and time format specifiers.
		/// </summary>
		/// <returns>A string array of the representations.</returns>
		public string[] GetDateTimeFormats()
		{
			// Uses the cached DateTime, so these formats carry the same clamp and precision limits
			// as ToDateTime.
			EnsureDateTimeIsComputed();
			return _dateTime.GetDateTimeFormats();
		}

		/// <summary>
		/// Converts the value of this instance to all the string representations supported by the specified standard date and time format specifier.
		/// </summary>
		/// <param name="format">A standard date and time format string.</param>
		/// <returns>A string array of the representations.</returns>
		public string[] GetDateTimeFormats(char format)
		{
			EnsureDateTimeIsComputed();
			return _dateTime.GetDateTimeFormats(format);
		}

		/// <summary>
		/// Converts the value of this instance to all the string representations supported by the standard date and time format
		/// specifiers and the specified culture-specific formatting information.
		/// </summary>
		/// <param name="provider">An object that supplies culture-specific formatting information.</param>
		/// <returns>A string array of the representations.</returns>
		public string[] GetDateTimeFormats(IFormatProvider provider)
		{
			EnsureDateTimeIsComputed();
			return _dateTime.GetDateTimeFormats(provider);
		}

		/// <summary>
		/// Converts the value of this instance to all the string representations supported by the specified standard date and time
		/// format specifier and culture-specific formatting information.
		/// </summary>
		/// <param name="format">A standard date and time format string.</param>
		/// <param name="provider">An object that supplies culture-specific formatting information.</param>
		/// <returns>A string array of the representations.</returns>
		public string[] GetDateTimeFormats(char format, IFormatProvider provider)
		{
			EnsureDateTimeIsComputed();
			return _dateTime.GetDateTimeFormats(format, provider);
		}

		#endregion

		#region Static Parse Methods - Convert String to PrecisionDateTime

		/// <summary>
		/// Converts the string representation of a date and time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the conventions of the current culture. The specified time of day is assumed to
		/// be in the current time zone.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to parse.</param>
		/// <returns>A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime.</returns>
		/// <exception cref="FormatException">dateTime does not contain a valid string representation of a date and time.</exception>
		public static PrecisionDateTime Parse(string dateTime)
		{
			if (dateTime == null) throw Restricted.ExceptionBuilderBase.ArgumentNull("dateTime");
			// Empty input is reported as a format error, while null is reported as a missing
			// argument.
			if (dateTime.Length == 0) throw Internal.ExceptionBuilder.DateTimeInvalidFormat("dateTime");
			// This overload fixes the current culture and AllowWhiteSpaces; the provider-only
			// overload passes no styles.
			return Internal.PrecisionTimingFormatter.ParseDateTime(dateTime, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
		}

		/// <summary>
		/// Converts the string representation of a date and time to its <see cref="PrecisionDateTime"/> equivalent
		/// using the specified culture-specific format information and formatting style. The string may contain
		/// a fractional second expressed in terms of milliseconds, microseconds, and/or nanoseconds.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to parse.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <returns>
		/// A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime as specified
		/// by provider.
		/// </returns>
		/// <exception cref="FormatException">dateTime does not contain a valid string representation of a date and time.</exception>
		public static PrecisionDateTime Parse(string dateTime, IFormatProvider provider)
		{
			if (dateTime == null) throw Restricted.ExceptionBuilderBase.ArgumentNull("dateTime");
			if (dateTime.Length == 0) throw Internal.ExceptionBuilder.DateTimeInvalidFormat("dateTime");
			return Internal.PrecisionTimingFormatter.ParseDateTime(dateTime, provider);
		}

		/// <summary>
		/// Converts the string representation of a date and time to its <see cref="PrecisionDateTime"/> equivalent
		/// using the specified culture-specific format information and formatting style. The string may contain
		/// a fractional second expressed in terms of milliseconds, microseconds, and/or nanoseconds.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to parse.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="styles">A bitwise combination of enumeration values that defines how to interpret</param>
		/// <returns>
		/// A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime, as specified
		/// by provider and styles.
		/// </returns>
		/// <exception cref="FormatException">dateTime does not contain a valid string representation of a date and time.</exception>
		public static PrecisionDateTime Parse(string dateTime, IFormatProvider provider, System.Globalization.DateTimeStyles styles)
		{
			if (dateTime == null) throw Restricted.ExceptionBuilderBase.ArgumentNull("dateTime");
			if (dateTime.Length == 0) throw Internal.ExceptionBuilder.DateTimeInvalidFormat("dateTime");
			return Internal.PrecisionTimingFormatter.ParseDateTime(dateTime, provider, styles);
		}

		/// <summary>
		/// Converts the specified span of characters that represent a time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified format, culture-specific format information, and style.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to convert.</param>
		/// <param name="format">A format specifier that defines the required format of dateTime.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <returns>
		/// A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime, as specified
		/// by format, provider, and style.
		/// </returns>
		public static PrecisionDateTime ParseExact(string dateTime, string format, IFormatProvider provider)
		{
			// The comparison is ordinal and exact, so only lowercase "o" uses the full-precision
			// parser. "O" and every other format go to DateTime.ParseExact and are limited to 100
			// ns and DateTime's year range.
			return Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format) ?
				Parse(dateTime, provider) :
				new PrecisionDateTime(System.DateTime.ParseExact(dateTime, format, provider));
		}

		/// <summary>
		/// Converts the specified span of characters that represent a time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified format, culture-specific format information, and style.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to convert.</param>
		/// <param name="format">A format specifier that defines the required format of dateTime.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="style">
		/// A bitwise combination of enumeration values that indicate the permitted format of dateTime.
		/// </param>
		/// <returns>
		/// A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime, as specified
		/// by format, provider, and style.
		/// </returns>
		public static PrecisionDateTime ParseExact(string dateTime, string format, IFormatProvider provider, System.Globalization.DateTimeStyles style)
		{
			return Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format) ?
				Parse(dateTime, provider, style) :
				new PrecisionDateTime(System.DateTime.ParseExact(dateTime, format, provider, style));
		}

		/// <summary>
		/// Converts the specified span of characters that represent a time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified format, culture-specific format information, and style.
		/// </summary>
		/// <param name="dateTime">A string that contains the date and time to convert.</param>
		/// <param name="formats">A format specifier that defines the required format of dateTime.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="style">
		/// A bitwise combination of enumeration values that indicate the permitted format of dateTime.
		/// </param>
		/// <returns>
		/// A <see cref="PrecisionDateTime"/> equivalent to the date and time contained in dateTime, as specified
		/// by format, provider, and style.
		/// </returns>
		public static PrecisionDateTime ParseExact(string dateTime, string[] formats, IFormatProvider provider, System.Globalization.DateTimeStyles style)
		{
			// If "o" is listed but the custom parse fails, the whole list (including "o") is
			// retried by DateTime.ParseExact, and its exception reports the failure.
			var isRountTrip = IsRoundTrip(formats);

			// Use custom parsing for RoundTripFormat rather than the standard formatting
			if (isRountTrip && TryParse(dateTime, provider, style, out var result)) return result;

			return new PrecisionDateTime(System.DateTime.ParseExact(dateTime, formats, provider, style));
		}

		#endregion

		#region Static TryParse Methods - Convert String to PrecisionDateTime

		/// <summary>
		/// Converts the specified string representation of a date and time to its <see cref="PrecisionDateTime"/>
		/// equivalent and returns a value that indicates whether the conversion succeeded.
		/// </summary>
		/// <param name="dateTime">A string containing a date and time to convert.</param>
		/// <param name="result">
		/// When this method returns, contains the <see cref="PrecisionDateTime"/> value equivalent to the date
		/// and time contained in dateTime, if the conversion succeeded, 
		/// or <see cref="PrecisionDateTime.MinValue"/> if the conversion failed.
		/// This parameter is passed uninitialized.
		/// </param>
		/// <returns>true if the dateTime parameter was converted successfully; otherwise, false.</returns>
		public static bool TryParse(string dateTime, out PrecisionDateTime result)
		{
			// Null and empty input return false without reaching the formatter.
			if (String.IsNullOrEmpty(dateTime))
			{
				result = default;
				return false;
			}
			return Internal.PrecisionTimingFormatter.TryParseDateTime(dateTime, out result);
		}

		/// <summary>
		/// Converts the specified string representation of a date and time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified culture-specific format information and formatting style, and returns a
		/// value that indicates whether the conversion succeeded.
		/// </summary>
		/// <param name="dateTime">A string containing a date and time to convert.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="styles">
		/// A bitwise combination of enumeration values that indicate the permitted format of dateTime.
		/// </param>
		/// <param name="result">
		/// When this method returns, contains the <see cref="PrecisionDateTime"/> value equivalent to the date and
		/// time contained in dateTime, if the conversion succeeded, 
		/// or <see cref="PrecisionDateTime.MinValue"/> if the conversion failed.
		/// This parameter is passed uninitialized.
		/// </param>
		/// <returns>true if the dateTime parameter was converted successfully; otherwise, false.</returns>
		public static bool TryParse(string dateTime, IFormatProvider provider, System.Globalization.DateTimeStyles styles, out PrecisionDateTime result)
		{
			if (String.IsNullOrEmpty(dateTime))
			{
				result = default;
				return false;
			}
			return Internal.PrecisionTimingFormatter.TryParseDateTime(dateTime, provider, styles, out result);
		}

		/// <summary>
		/// Converts the specified string representation of a date and time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified format, culture-specific format information, and style. The format of
		/// the string representation must match the specified format exactly or an exception is thrown.
		/// </summary>
		/// <param name="dateTime">A string containing a date and time to convert.</param>
		/// <param name="format">
		/// A format specifier that defines the required format of dateTime.
		/// </param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="styles">
		/// A bitwise combination of one or more enumeration values that indicate the permitted format of dateTime.
		/// </param>
		/// <param name="result">
		/// When this method returns, contains the <see cref="PrecisionDateTime"/> value equivalent to the date and
		/// time contained in dateTime, if the conversion succeeded,
		/// or <see cref="PrecisionDateTime.MinValue"/> if the conversion failed.
		/// This parameter is passed uninitialized.
		/// </param>
		/// <returns>true if the dateTime parameter was converted successfully; otherwise, false.</returns>
		public static bool TryParseExact(string dateTime, string format, IFormatProvider provider, System.Globalization.DateTimeStyles styles, out PrecisionDateTime result)
		{
			if (Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format))
				return TryParse(dateTime, provider, styles, out result);

			// On failure the result is MinValue, as the documentation of this overload states.
			var success = System.DateTime.TryParseExact(dateTime, format, provider, styles, out var dateTimeResult);
			result = success ? new PrecisionDateTime(dateTimeResult) : MinValue;
			return success;
		}

		/// <summary>
		/// Converts the specified string representation of a date and time to its <see cref="PrecisionDateTime"/>
		/// equivalent using the specified format, culture-specific format information, and style. The format of
		/// the string representation must match the specified format exactly. The method returns a value that
		/// indicates whether the conversion succeeded.
		/// </summary>
		/// <param name="dateTime">A string containing a date and time to convert.</param>
		/// <param name="formats">An array of allowable formats of dateTime.</param>
		/// <param name="provider">An object that supplies culture-specific format information about dateTime.</param>
		/// <param name="styles">
		/// A bitwise combination of one or more enumeration values that indicate the permitted format of dateTime.
		/// </param>
		/// <param name="result">
		/// When this method returns, contains the <see cref="PrecisionDateTime"/> value equivalent to the date and
		/// time contained in dateTime, if the conversion succeeded,
		/// or <see cref="PrecisionDateTime.MinValue"/> if the conversion failed.
		/// This parameter is passed uninitialized.
		/// </param>
		/// <returns>true if the dateTime parameter was converted successfully; otherwise, false.</returns>
		public static bool TryParseExact(string dateTime, string[] formats, IFormatProvider provider, System.Globalization.DateTimeStyles styles, out PrecisionDateTime result)
		{
			bool isRoundTrip = IsRoundTrip(formats);

			bool success = false;
			result = MinValue;

			// Use custom parsing for DateTimeRoundTrip rather than the standard formatting
			if (isRoundTrip)
				success = TryParse(dateTime, provider, styles, out result);

			// DateTime.TryParseExact runs only when the round-trip parse was skipped or failed, so
			// a round-trip match always wins.
			if (!success)
			{
				success = System.DateTime.TryParseExact(dateTime, formats, provider, styles, out var dateTimeResult);

				if (success)
					result = new PrecisionDateTime(dateTimeResult);
			}
			return success;
		}

		/// <summary>
		/// Determines whether the specified formats collection contains the roudtrip format.
		/// </summary>
		/// <param name="formats">The formats.</param>
		/// <returns><c>true</c> if roundtrip format is in the collection of formats; otherwise, <c>false</c>.</returns>
		private static bool IsRoundTrip(string[] formats)
		{
			// Null formats count as having no round-trip format, leaving null handling to
			// DateTime.ParseExact or TryParseExact.
			bool isRoundTrip = formats != null && System.Array.Exists(formats, format => Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format));
			return isRoundTrip;
		}

		/// <summary>
		/// Determines whether the specified value is a defined <see cref="DateTimeKind"/>.
		/// </summary>
		/// <param name="kind">The kind.</param>
		/// <returns><c>true</c> if the kind is valid; otherwise, <c>false</c>.</returns>
		private static bool IsValidKind(DateTimeKind kind)
		{
			// Integer casts outside the enum, such as (DateTimeKind)5, are rejected.
			switch (kind)
			{
				case DateTimeKind.Unspecified:
				case DateTimeKind.Utc:
				case DateTimeKind.Local:
					return true;
				default:
					return false;
			}
		}

		#endregion

		#region Public Instance Methods - ToString, ToLongDateString, ToLongTimeString, ToShortDateString, ToShortTimeString

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent long date string representation.
		/// </summary>
		/// <returns> A string that contains the long date string representation of the current <see cref="PrecisionDateTime"/> object.</returns>
		public string ToLongDateString()
		{
			EnsureDateTimeIsComputed();
			return _dateTime.ToLongDateString();
		}

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent long time string representation.
		/// </summary>
		/// <returns> A string that contains the long time string representation of the current <see cref="PrecisionDateTime"/> object.</returns>
		public string ToLongTimeString()
		{
			EnsureDateTimeIsComputed();
			return _dateTime.ToLongTimeString();
		}

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent short date string representation.
		/// </summary>
		/// <returns> A string that contains the short date string representation of the current <see cref="PrecisionDateTime"/> object.</returns>
		public string ToShortDateString()
		{
			EnsureDateTimeIsComputed();
			return _dateTime.ToShortDateString();
		}

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent short time string representation.
		/// </summary>
		/// <returns> A string that contains the short time string representation of the current <see cref="PrecisionDateTime"/> object.</returns>
		public string ToShortTimeString()
		{
			EnsureDateTimeIsComputed();
			return _dateTime.ToShortTimeString();
		}

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent string representation.
		/// </summary>
		/// <returns>A string that contains the long date and long time string representation of the current DateTime object.</returns>
		public override string ToString()
		{
			// All other strings come from the cached DateTime. They show at most 100 ns precision
			// and clamp at DateTime.MaxValue.
			EnsureDateTimeIsComputed();
			return _dateTime.ToString();
		}

		/// <summary>
		/// Converts the value of the current <see cref="PrecisionDateTime"/> object to its equivalent string representation using the formatting conventions of the
		/// specified provider.
		/// </summary>
		/// <param name="provider">An object that supplies culture-specific formatting information.</param>
		/// <returns>A string whose value is the same as the object returned by the ToString() method, but which is formatted using the formatting conventions of the
		/// current culture as defined by the provider parameter.</returns>
		/// <exception cref="FormatException">
		/// provider does not implement the ICustomFormatter or IFormatProvider interface, or
		/// the specified date format is invalid.
		/// </exception>
		/// <exception cref="FormatException">The length of format is one and it is not one of the format specifier characters defined for
		/// DateTimeFormatInfo, or the format string does not contain a valid custom format patter.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">The year is outside the range allowed by the calendar defined by the formatproperty of the DateTimeFormatInfo
		/// object returned by the GetFormat method of provider.
		/// </exception>
		public string ToString(IFormatProvider provider)
		{
			EnsureDateTimeIsComputed();
			return _dateTime.ToString(provider);
		}

		/// <summary>
		/// Converts value of the current <see cref="PrecisionDateTime"/> object to its equivalent string representation using the specified format.
		/// </summary>
		/// <param name="format">A date and time format string.</param>
		/// <returns>A string representation of value of the current DateTime object as specified by format.</returns>
		/// <exception cref="FormatException">
		/// The length of format is one and it is not one of the format specifier characters defined for
		/// DateTimeFormatInfo, or the format string does not contain a valid custom format pattern. -or- The formatting operation does not support the specified format.
		/// </exception>
		public string ToString(string format)
		{
			// "o" goes to the custom formatter, which reads this value rather than the DateTime
			// cache, so it keeps full precision and years past 9999.
			return Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format) ?
				Internal.PrecisionTimingFormatter.FormatDateTimeRoundTrip(this) :
				ToString(format, System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts value of the current <see cref="PrecisionDateTime"/> object to its equivalent string representation using the specified format.
		/// </summary>
		/// <param name="format">A date and time format string.</param>
		/// <param name="formatProvider">An object that supplies culture-specific formatting information about value.</param>
		/// <returns>A string representation of value of the current DateTime object as specified by format.</returns>
		/// <exception cref="FormatException">
		/// The length of format is one and it is not one of the format specifier characters defined for
		/// DateTimeFormatInfo, or the format string does not contain a valid custom format pattern. -or- The formatting operation does not support the specified format.
		/// </exception>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// Checked before EnsureDateTimeIsComputed, so round-trip formatting never needs the
			// DateTime.
			if (Restricted.CommonExtensions.OrdinalEqual(RoundTripFormat, format))
				return Internal.PrecisionTimingFormatter.FormatDateTimeRoundTrip(this);

			EnsureDateTimeIsComputed();
			return _dateTime.ToString(format, formatProvider);
		}

		#endregion

		#region Interface Implementations

		/// <summary>
		/// Populates a <see cref="System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize this instance.
		/// </summary>
		/// <param name="info">The object to populate with data.</param>
		/// <param name="context">The serialization destination.</param>
		[System.Security.SecurityCritical]
		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			if (info == null) throw Restricted.ExceptionBuilderBase.ArgumentNull("info");

			// Exactly the three values read by the deserializing constructor are written. The
			// cached DateTime is not stored.
			info.AddValue(WholeSecondsKey, _precisionTimeValue.WholeSeconds);
			info.AddValue(FractionalSecondTicksKey, _precisionTimeValue.FractionalSecondTicks);
			info.AddValue(KindKey, Kind);
		}

		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			// All numeric, char and bool conversions throw InvalidCast; only DateTime conversion
			// is supported.
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(bool));
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(byte));
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(char));
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(decimal));
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(double));
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(short));
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(int));
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(long));
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(sbyte));
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(float));
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(ushort));
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(uint));
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), typeof(ulong));
		}

		System.DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			return ToDateTime();
		}

		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			// Only System.DateTime and PrecisionDateTime are supported targets. The DateTime goes
			// through ToDateTime and so carries the same clamp.
			if (conversionType == typeof(System.DateTime)) return ((IConvertible)this).ToDateTime(provider);
			if (conversionType == typeof(PrecisionDateTime)) return this;
			throw Internal.ExceptionBuilder.InvalidCast(typeof(PrecisionDateTime), conversionType);
		}

		/// <summary>
		/// Gets the service object of the specified type.
		/// </summary>
		/// <param name="serviceType">The type of service object to get.</param>
		/// <returns>An <see cref="InternalStorageService"/> for <see cref="Restricted.IPrecisionDateTimeService"/>; otherwise, <c>null</c>.</returns>
		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType != typeof(Restricted.IPrecisionDateTimeService)) return null;
			// Each call returns a new service over a copy of this struct, so later changes to the
			// caller's variable are not seen through it.
			return new InternalStorageService(this);
		}

		#endregion

		#region Static Helper Routines

		/// <summary>
		/// The "o" format calls the formatting routines on <see cref="PrecisionDateTime"/> as this
		/// class is what defines the format methods of this structure.
		/// </summary>
		private const string RoundTripFormat = "o";

		/// <summary>
		/// Gets the system <see cref="System.DateTime"/> with <see cref="System.DateTimeKind"/> set to <see cref="System.DateTimeKind.Unspecified"/>.
		/// </summary>
		private static readonly System.DateTime DefaultDateTimeUnspecified = new System.DateTime(0, System.DateTimeKind.Unspecified);

		/// <summary>
		/// Gets the system <see cref="System.DateTime"/> with <see cref="System.DateTimeKind"/> set to <see cref="System.DateTimeKind.Utc"/>.
		/// </summary>
		private static readonly System.DateTime DefaultDateTimeUtc = new System.DateTime(0, System.DateTimeKind.Utc);

		/// <summary>
		/// Gets the system <see cref="System.DateTime"/> with <see cref="System.DateTimeKind"/> set to <see cref="System.DateTimeKind.Local"/>.
		/// </summary>
		private static readonly System.DateTime DefaultDateTimeLocal = new System.DateTime(0, System.DateTimeKind.Local);

		/// <summary>
		/// Contains the number of days to the first day of the month; for non-leap years
		/// </summary>
		private static readonly int[] DaysToMonth365 = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

		/// <summary>
		/// Contains the number of days to the first day of the month; for leap years
		/// </summary>
		private static readonly int[] DaysToMonth366 = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

		/// <summary>
		/// Represents a <see cref="InternalStorageService"/> used to get and set
		/// PrecisionDateTime with respect to the internal time storage format which is defined in seconds
		/// and fractional seconds ticks.
		/// </summary>
		private class InternalStorageService : Restricted.IPrecisionDateTimeService
		{
			/// <summary>
			/// The <see cref="PrecisionDateTime"/>.
			/// </summary>
			private PrecisionDateTime _precisionDateTime;

			/// <summary>
			/// Initializes a new instance of the <see cref="InternalStorageService"/> class.
			/// </summary>
			/// <param name="precisionDateTime">The precision date time.</param>
			public InternalStorageService(PrecisionDateTime precisionDateTime)
			{
				// The struct is copied in, so the service works on a snapshot of the value.
				_precisionDateTime = precisionDateTime;
			}

			/// <summary>
			/// Gets the whole seconds of a <see cref="PrecisionDateTime"/>.
			/// </summary>
			/// <param name="epoch">A <see cref="Restricted.PrecisionDateTimeEpoch"/> value.</param>
			/// <returns>Number of whole seconds starting from the epoch.</returns>
			/// <exception cref="ArgumentOutOfRangeException">
			/// If epoch is invalid as per <see cref="IsValidEpoch"/>.
			/// </exception>
			public long GetWholeSecondsByEpoch(Restricted.PrecisionDateTimeEpoch epoch)
			{
				switch (epoch)
				{
					case Restricted.PrecisionDateTimeEpoch.CTimeEpoch:
						return _precisionDateTime.ToCTime();
					case Restricted.PrecisionDateTimeEpoch.FileTimeEpoch:
						long fileTime = _precisionDateTime.ToFileTime();
						// File time counts 100 ns ticks, 10,000,000 per second; the division drops
						// the sub-second part.
						return fileTime / 10000000;
					case Restricted.PrecisionDateTimeEpoch.LabViewEpoch:
						// Only whole seconds are returned; the fractional ticks are the same in
						// every epoch and come from GetFractionalSecondTicksByEpoch.
						_precisionDateTime.ToLabViewTime(out long labViewWholeSeconds, out ulong fractionalSecondTicks);
						return labViewWholeSeconds;
					case Restricted.PrecisionDateTimeEpoch.DotNetEpoch:
						return _precisionDateTime.WholeSeconds;
					default:
						throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("epoch", (int)epoch, typeof(Restricted.PrecisionDateTimeEpoch));
				}
			}

			/// <summary>
			/// Gets the fractional second ticks of a <see cref="PrecisionDateTime"/>.
			/// </summary>
			/// <param name="epoch">A <see cref="Restricted.PrecisionDateTimeEpoch"/> value.</param>
			/// <returns>Number of fractional second ticks starting from the epoch.</returns>
			/// <exception cref="ArgumentOutOfRangeException">
			/// If epoch is invalid as per <see cref="IsValidEpoch"/>.
			/// </exception>
			public ulong GetFractionalSecondTicksByEpoch(Restricted.PrecisionDateTimeEpoch epoch)
			{
				// The epoch is validated even though the result does not depend on it, so an
				// unknown epoch fails the same way as in GetWholeSecondsByEpoch.
				if (!IsValidEpoch(epoch))
					throw Restricted.ExceptionBuilderBase.InvalidEnumArgument("epoch", (int)epoch, typeof(Restricted.PrecisionDateTimeEpoch));

				// FractionalSecondTicks are epoch independent
				return _precisionDateTime.FractionalSecondTicks;
			}

			/// <summary>
			/// Ges if a <see cref="Restricted.PrecisionDateTimeEpoch"/> enum value is valid.
			/// </summary>
			/// <param name="epoch">A <see cref="Restricted.PrecisionDateTimeEpoch"/> value.</param>
			/// <returns>true if epoch is valid; otherwise, false.</returns>
			private static bool IsValidEpoch(Restricted.PrecisionDateTimeEpoch epoch)
			{
				switch (epoch)
				{
					case Restricted.PrecisionDateTimeEpoch.DotNetEpoch:
					case Restricted.PrecisionDateTimeEpoch.CTimeEpoch:
					case Restricted.PrecisionDateTimeEpoch.LabViewEpoch:
					case Restricted.PrecisionDateTimeEpoch.FileTimeEpoch:
						return true;
				}
				return false;
			}
		}

		#endregion

		#region Public Static Read-only Fields

		/// <summary>Represents the maximum time.  This field is read-only.</summary>
		public static readonly PrecisionDateTime MaxValue = new PrecisionDateTime(Internal.PrecisionTimeValue.MaxValue, DateTimeKind.Unspecified);

		/// <summary>Represents the minimum time.  This field is read-only.</summary>
		public static readonly PrecisionDateTime MinValue = new PrecisionDateTime(Internal.PrecisionTimeValue.ZeroValue, DateTimeKind.Unspecified);

		/// <summary>
		/// Represents the precision of the time, which is determined by the <see cref="PrecisionDateTime"/>
		/// structure. The unit for this value is in seconds. This field is read-only.
		/// </summary>
		public static readonly double SecondsPerFractionalTicks = 1.0 / (1UL << 32) / (1UL << 32);

		#endregion

		#region Private Static Fields

		/// <summary>
		/// System.DateTime allows for dates with years between 1 and 9999.
		/// When converting within "days" of the boundary, we may exceed these limits
		/// as we convert to UTC/Local.  The "24 hours" is not strictly the maximum needed
		/// value, but it is certainly sufficient anywhere in the world.
		/// </summary>
		private static readonly System.DateTime NearDateTimeMin = System.DateTime.MinValue + System.TimeSpan.FromHours(24 + 1);

		/// <summary>
		/// System.DateTime allows for dates with years between 1 and 9999.
		/// When converting within "days" of the boundary, we may exceed these limits
		/// as we convert to UTC/Local.  The "24 hours" is not strictly the maximum needed
		/// value, but it is certainly sufficient anywhere in the world.
		/// </summary>
		private static readonly System.DateTime NearDateTimeMax = System.DateTime.MaxValue - System.TimeSpan.FromHours(24 + 1);

		#endregion
	}
}
