using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Security;

using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Represents time-related information for a waveform.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(WaveformTimingConverter))]
    public sealed class WaveformTiming : System.Runtime.Serialization.ISerializable, IEquatable<WaveformTiming>
    {
        #region WaveformTiming

        /// <summary>
        /// Represents an empty <see cref="WaveformTiming"/> object.
        /// </summary>
        public static readonly WaveformTiming Empty = Create(false, DefaultTimeStamp, DefaultTimeOffset);
        /// <summary>
        /// One pool is shared by all instances and is used by GetBuffer to wrap irregular stamp
        /// arrays.
        /// </summary>
        private static readonly ArrayBufferPool ArrayBufferPool = new ArrayBufferPool();

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with no sample interval from the specified time stamp.
        /// </summary>
        /// <param name="timeStamp">
        /// A <see cref="System.DateTime"/> that represents the absolute time to assign to the first sample in the waveform.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithNoInterval(DateTime timeStamp) => Create(true, timeStamp, DefaultTimeOffset);

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with no sample interval from the specified time offset.
        /// </summary>
        /// <param name="timeOffset">
        /// A <see cref="System.TimeSpan"/> that represents a relative time that a waveform is offset from the time stamp for the first sample.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithNoInterval(TimeSpan timeOffset) => Create(false, DefaultTimeStamp, timeOffset);

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with no sample interval from the specified time stamp
        /// and time offset.
        /// </summary>
        /// <param name="timeStamp">
        /// A <see cref="System.DateTime"/> that represents the absolute time to assign to the first sample in the waveform.
        /// </param>
        /// <param name="timeOffset">
        /// A <see cref="System.TimeSpan"/> that respresents a relative time that a waveform is offset from the specified
        /// time stamp.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithNoInterval(DateTime timeStamp, TimeSpan timeOffset)
        {
            // This keeps StartTime = TimeStamp + TimeOffset within the DateTime range. Overloads
            // that take only a stamp use a zero offset and skip the check.
            if (!IsSafeStartTime(timeStamp, timeOffset))
                throw ExceptionBuilder.InvalidStartTime();

            return Create(true, timeStamp, timeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with a regular sample interval.
        /// </summary>
        /// <param name="sampleInterval">
        /// A <see cref="System.TimeSpan"/> that represents the time difference between two points in the waveform.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithRegularInterval(TimeSpan sampleInterval)
            => Create(false, sampleInterval, DefaultTimeStamp, DefaultTimeOffset);

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with a regular sample interval
        /// and time offset from time <see cref="System.DateTime.MinValue"/>.
        /// </summary>
        /// <param name="sampleInterval">
        /// A <see cref="System.TimeSpan"/> that represents the time difference between two points
        /// in the waveform.
        /// </param>
        /// <param name="timeOffset">
        /// A <see cref="System.TimeSpan"/> that represents a relative time that a waveform is offset from time
        /// <see cref="System.DateTime.MinValue"/>.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithRegularInterval(TimeSpan sampleInterval, TimeSpan timeOffset)
            => Create(false, sampleInterval, DefaultTimeStamp, timeOffset);

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with a regular sample interval
        /// and time stamp.
        /// </summary>
        /// <param name="sampleInterval">
        /// A <see cref="System.TimeSpan"/> that represents the time difference between two points
        /// in the waveform.
        /// </param>
        /// <param name="timeStamp">
        /// A <see cref="System.DateTime"/> that represents the absolute time to assign to the first sample in the waveform.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithRegularInterval(TimeSpan sampleInterval, DateTime timeStamp)
            => Create(true, sampleInterval, timeStamp, DefaultTimeOffset);

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with a regular sample interval,
        /// time stamp, and time offset.
        /// </summary>
        /// <param name="sampleInterval">
        /// A <see cref="System.TimeSpan"/> that represents the time difference between two points
        /// in the waveform.
        /// </param>
        /// <param name="timeStamp">
        /// A <see cref="System.DateTime"/> that represents the absolute time to assign to the first sample in the waveform.
        /// </param>
        /// <param name="timeOffset">
        /// A <see cref="System.TimeSpan"/> that represents a relative time that a waveform is offset from the specified
        /// time stamp.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithRegularInterval(TimeSpan sampleInterval, DateTime timeStamp, TimeSpan timeOffset)
        {
            if (!IsSafeStartTime(timeStamp, timeOffset))
                throw ExceptionBuilder.InvalidStartTime();

            return Create(true, sampleInterval, timeStamp, timeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="WaveformTiming"/> object with an irregular sample interval using the
        /// specified array of time stamps.
        /// </summary>
        /// <param name="timeStamps">
        /// An array of <see cref="DateTime"/> values, which represent the absolute times of the first
        /// and all subsequent samples in the waveform.
        /// </param>
        /// <returns>A new <see cref="WaveformTiming"/> instance.</returns>
        public static WaveformTiming CreateWithIrregularInterval(DateTime[] timeStamps)
        {
            if (timeStamps == null)
                throw ExceptionBuilderBase.ArgumentNull("timeStamps");

            if (!AreOrdered(timeStamps))
                throw ExceptionBuilder.Unordered("timeStamps");

            var cachedTimeStamps = new DateTime[timeStamps.Length];
            // The caller's array is copied after the order check, so later changes by the caller
            // cannot reach this immutable instance.
            Array.Copy(timeStamps, cachedTimeStamps, timeStamps.Length);

            return CreateIrregular(cachedTimeStamps);
        }

        private static WaveformTiming CreateIrregular(DateTime[] timeStamps)
        {
            // Irregular timings never carry a time stamp, offset or interval; all timing comes
            // from the array, which must already be ordered and owned by this instance.
            return new WaveformTiming(false, DefaultTimeStamp, DefaultTimeOffset, DefaultSampleInterval, timeStamps, WaveformSampleIntervalMode.Irregular);
        }

        private static WaveformTiming Create(bool hasTimeStamp, DateTime timeStamp, TimeSpan timeOffset)
        {
            return new WaveformTiming(hasTimeStamp, timeStamp, timeOffset, DefaultSampleInterval, DefaultTimeStamps, WaveformSampleIntervalMode.None);
        }

        private static WaveformTiming Create(bool hasTimeStamp, TimeSpan sampleInterval, DateTime timeStamp, TimeSpan timeOffset)
        {
            return new WaveformTiming(hasTimeStamp, timeStamp, timeOffset, sampleInterval, DefaultTimeStamps, WaveformSampleIntervalMode.Regular);
        }

        private static bool IsSafeStartTime(DateTime timeStamp, TimeSpan timeOffset)
        {
            // DateTime subtraction uses ticks only and ignores Kind. Example: for a stamp 10 ticks
            // after MinValue, the offset must lie between -10 ticks and (MaxValue.Ticks -
            // MinValue.Ticks - 10) ticks. Within that range TimeStamp + TimeOffset cannot throw.
            var earliestTimeOffset = DateTime.MinValue - timeStamp;
            var latestTimeOffset = DateTime.MaxValue - timeStamp;

            return timeOffset >= earliestTimeOffset && timeOffset <= latestTimeOffset;
        }

        private static bool AreOrdered(DateTime[] timeStamps)
        {
            int order = 0;
            for (int i = 1; i < timeStamps.Length; i++)
            {
                // Equal neighbours give null and count as 0, so runs of duplicates never decide or
                // break the direction. The first unequal pair fixes the direction, and every later
                // unequal pair must match it. Example: [1,1,2,3] and [3,2,2,1] pass, [1,2,1]
                // fails. Empty and one-element arrays always pass.
                var relativeOrder = GetRelativeOrder(timeStamps[i - 1], timeStamps[i]) ?? 0;
                if (relativeOrder != 0)
                {
                    if (order == 0)
                        order = relativeOrder;
                    else if (relativeOrder != order)
                        return false;
                }
            }

            return true;
        }

        private static int? GetRelativeOrder(DateTime time0, DateTime time1)
        {
            var order = time0.CompareTo(time1);
            // CompareTo only promises a sign, so Math.Sign normalises it to -1 or +1. Null marks a
            // tie so callers can tell it apart from either direction. Ascending stamps give -1.
            return order == 0 ? (int?)null : Math.Sign(order);
        }

        // Shared empty array, so we have only
        // one instance (for memory efficiency).
        private static DateTime[] DefaultTimeStamps
            => _defaultTimeStamps ?? (_defaultTimeStamps = new DateTime[0]);

        /// <summary>
        /// Lazily filled without locking. A race can allocate more than one empty array, and every
        /// one of them is still empty.
        /// </summary>
        private static DateTime[] _defaultTimeStamps;

        /// <summary>
        /// The arguments are read in the order the private constructor takes them. Every value
        /// comes from the stored entries as is, including the stamp array.
        /// </summary>
        private WaveformTiming(SerializationInfo info, StreamingContext context)
            : this(
                info.GetBoolean(HasTimeStampKey),
                info.GetSerializedValue<DateTime>(TimeStampKey),
                info.GetSerializedValue<TimeSpan>(TimeOffsetKey),
                info.GetSerializedValue<TimeSpan>(SampleIntervalKey),
                info.GetSerializedValue<DateTime[]>(TimeStampsKey),
                info.GetSerializedValue<WaveformSampleIntervalMode>(SampleIntervalModeKey))
        { }

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull("info");

            // Raw fields are written instead of TimeStamp and SampleInterval because those getters
            // throw when there is no time stamp or the mode isn't Regular. The key strings name
            // entries in already serialized data, so they must stay unchanged.
            info.AddValue(HasTimeStampKey, HasTimeStamp);
            info.AddValue(TimeStampKey, RawTimeStamp);
            info.AddValue(TimeOffsetKey, TimeOffset);
            info.AddValue(SampleIntervalKey, RawSampleInterval);
            info.AddValue(TimeStampsKey, TimeStamps);
            info.AddValue(SampleIntervalModeKey, SampleIntervalMode);
        }

        private const string HasTimeStampKey = "HasTimeStamp";
        private const string TimeStampKey = "TimeStamp";
        private const string TimeOffsetKey = "TimeOffset";
        private const string SampleIntervalKey = "SampleInterval";
        private const string TimeStampsKey = "TimeStamps";
        private const string SampleIntervalModeKey = "SampleIntervalMode";
        private const WaveformSampleIntervalMode DefaultSampleIntervalMode = WaveformSampleIntervalMode.None;

        #endregion // WaveformTiming

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the <see cref="WaveformTiming"/> object
        /// includes a valid time stamp.
        /// </summary>
        /// <value>
        /// <c>true</c> if the <see cref="WaveformTiming"/> object includes a valid time stamp;
        /// otherwise <c>false</c>.
        /// </value>
        public bool HasTimeStamp { get; }

        /// <summary>
        /// Gets the time stamp that corresponds to when the first sample was acquired.
        /// </summary>
        /// <value>
        /// A <see cref="System.DateTime"/> value that indicates the actual time when the first sample
        /// was acquired.
        /// </value>
        public DateTime TimeStamp
        {
            get
            {
                // Instances made without a stamp hold DateTime.MinValue internally; this getter
                // throws rather than exposing it. StartTime depends on this getter, so it throws
                // too.
                if (!HasTimeStamp)
                    throw ExceptionBuilder.NoTimeStamp();

                return RawTimeStamp;
            }
        }

        /// <summary>
        /// Gets the time that corresponds to when the first sample should be considered to be taken.
        /// </summary>
        /// <value>
        /// A <see cref="System.DateTime"/> value that indicates the time to assign to the first sample in the Waveform.
        /// </value>
        public DateTime StartTime => TimeStamp + TimeOffset;

        /// <summary>
        /// Gets the time offset from the time stamp to when the first sample should be considered to be taken.
        /// </summary>
        /// <value>
        /// A <see cref="System.TimeSpan"/> value that indicates a relative time that a waveform is offset from the
        /// time stamp.
        /// </value>
        public TimeSpan TimeOffset { get; }

        /// <summary>
        /// Gets the regular sample interval in relative time.
        /// </summary>
        /// <value>
        /// A <see cref="System.TimeSpan"/> value that indicates the time difference between two points in the waveform.
        /// </value>
        public TimeSpan SampleInterval
        {
            get
            {
                // Irregular and None modes keep a zero interval internally, but reading it through
                // here throws instead of returning that zero.
                if (SampleIntervalMode != WaveformSampleIntervalMode.Regular)
                    throw ExceptionBuilder.NoSampleInterval();

                return RawSampleInterval;
            }
        }

        /// <summary>
        /// Gets the sample time stamps of the waveform.
        /// </summary>
        /// <param name="count">
        /// The number of time stamps to read.
        /// </param>
        /// <returns>
        /// The sample time stamps of the waveform.
        /// </returns>
        /// <exception cref="ArgumentLessThanZeroException">
        /// <paramref name="count"/> is less than zero.
        /// </exception>
        /// <exception cref="ArgumentGreaterThanLengthException">
        /// <paramref name="count"/> is greater than
        /// the number of irregularly-spaced time stamps.
        /// </exception>
        /// <exception cref="CannotGenerateTimeStampsException">
        /// The <see cref="WaveformTiming"/> object does not have regularly-spaced time stamps.
        /// </exception>
        public DateTime[] GetTimeStamps(int count)
        {
            var result = new DateTime[0];
            // The mode is checked before the arguments, so a timing that can't give stamps throws
            // this even when count is negative. Regular mode also needs a time stamp, because the
            // stamps start at StartTime.
            if (!(SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp) &&
                SampleIntervalMode != WaveformSampleIntervalMode.Irregular)
            {
                throw ExceptionBuilder.CannotGenerateTimeStamps();
            }

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(count));

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                // The check covers the last stamp requested, so the array is never partly filled
                // and then failed.
                if (!CanGenerateRegularTimeStampArray(0, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                result = GenerateRegularTimeStampArray(0, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                // count may equal the number of stored stamps; the first count stamps are copied
                // out.
                if (count > TimeStamps.Length)
                    throw ExceptionBuilder.ArgumentGreaterThanLength(nameof(count));

                result = new DateTime[count];
                Array.Copy(TimeStamps, 0, result, 0, result.Length);
            }

            return result;
        }

        /// <summary>
        /// Gets the sample time stamps of the waveform.
        /// </summary>
        /// <param name="sampleIndex">
        /// The sample index to begin getting time stamps from.
        /// </param>
        /// <param name="count">
        /// The number of time stamps to read.
        /// </param>
        /// <returns>
        /// The sample time stamps of the waveform.
        /// </returns>
        /// <exception cref="ArgumentLessThanZeroException">
        /// <paramref name="sampleIndex"/> is negative.
        /// <para>- or -</para>
        /// <paramref name="count"/> is less than zero.
        /// </exception>
        /// <exception cref="ArrayCapacityOverflowException">
        /// <paramref name="count"/> and <paramref name="sampleIndex"/>
        /// when summed together is greater than the number of irregularly-spaced time stamps.
        /// </exception>
        /// <exception cref="CannotGenerateTimeStampsException">
        /// The <see cref="WaveformTiming"/> object does not have regularly-spaced time stamps.
        /// </exception>
        public DateTime[] GetTimeStamps(int sampleIndex, int count)
        {
            var result = new DateTime[0];
            if (!(SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp) &&
                SampleIntervalMode != WaveformSampleIntervalMode.Irregular)
            {
                throw ExceptionBuilder.CannotGenerateTimeStamps();
            }

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(count));

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(sampleIndex));

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                if (!CanGenerateRegularTimeStampArray(sampleIndex, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                result = GenerateRegularTimeStampArray(sampleIndex, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                // The requested range must lie within the stored stamps. Example: with 5 stamps,
                // sampleIndex 3 and count 2 is allowed, but count 3 is not.
                if (sampleIndex + count > TimeStamps.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow(nameof(sampleIndex), nameof(count), "time stamps");

                result = new DateTime[count];
                Array.Copy(TimeStamps, sampleIndex, result, 0, result.Length);
            }

            return result;
        }

        /// <summary>
        /// Gets the sample time stamps of the waveform.
        /// </summary>
        /// <param name="sampleIndex">
        /// The sample index to begin getting time stamps from.
        /// </param>
        /// <param name="count">
        /// The number of time stamps to read.
        /// </param>
        /// <param name="buffer">
        /// The array to read the time stamps into.
        /// </param>
        /// <param name="arrayIndex">
        /// The index within <paramref name="buffer"/> to write
        /// the first time stamp to.
        /// </param>
        /// <exception cref="ArgumentLessThanZeroException">
        /// <paramref name="sampleIndex"/> is negative.
        /// <para>- or -</para>
        /// <paramref name="count"/> is less than zero.
        /// <para>- or -</para>
        /// <paramref name="arrayIndex"/> is negative.
        /// </exception>
        /// <exception cref="ArrayCapacityOverflowException">
        /// <paramref name="count"/> and <paramref name="sampleIndex"/>
        /// when summed together is greater than the number of irregularly-spaced time stamps.
        /// </exception>
        /// <exception cref="BufferOverflowException">
        /// <paramref name="count"/> and <paramref name="arrayIndex"/> when summed together
        /// is greater than the length of <paramref name="buffer"/>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="buffer"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="CannotGenerateTimeStampsException">
        /// The <see cref="WaveformTiming"/> object does not have regularly-spaced time stamps.
        /// </exception>
        public void GetTimeStamps(int sampleIndex, int count, DateTime[] buffer, int arrayIndex)
        {
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(buffer));

            if (!(SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp) &&
                SampleIntervalMode != WaveformSampleIntervalMode.Irregular)
            {
                throw ExceptionBuilder.CannotGenerateTimeStamps();
            }

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(count));

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(sampleIndex));

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                if (!CanGenerateRegularTimeStampArray(sampleIndex, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                var tempTimestampArray = GenerateRegularTimeStampArray(sampleIndex, count);
                // In this branch arrayIndex is checked only after the stamps are generated. If any
                // check here throws, buffer is left untouched.
                if (arrayIndex < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero(nameof(arrayIndex));

                if (arrayIndex + count > buffer.Length)
                    throw ExceptionBuilder.BufferOverflow(nameof(arrayIndex), nameof(count), nameof(buffer));

                Array.Copy(tempTimestampArray, 0, buffer, arrayIndex, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                // Irregular stamps are copied straight into buffer from index sampleIndex, after
                // all three range checks pass.
                if (sampleIndex + count > TimeStamps.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow(nameof(sampleIndex), nameof(count), "time stamps");

                if (arrayIndex < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero(nameof(arrayIndex));

                if (arrayIndex + count > buffer.Length)
                    throw ExceptionBuilder.BufferOverflow(nameof(arrayIndex), nameof(count), nameof(buffer));

                Array.Copy(TimeStamps, sampleIndex, buffer, arrayIndex, count);
            }
        }

        /// <summary>
        /// Gets the sample time stamps of the waveform.
        /// </summary>
        /// <param name="count">
        /// The number of time stamps to read.
        /// </param>
        /// <returns>
        /// The sample time stamps of the waveform.
        /// </returns>
        /// <exception cref="ArgumentLessThanZeroException">
        /// <paramref name="count"/> is less than zero.
        /// </exception>
        public Buffer<DateTime> GetBuffer(int count)
        {
            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(count));

            // StartTime reads TimeStamp, which throws without a time stamp, so the Regular branch
            // is only taken when HasTimeStamp is true.
            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                return SequenceBufferPool.CreateIntervalBuffer(
                    count,
                    Unit.None,
                    StartTime,
                    SampleInterval);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                if (count > TimeStamps.Length)
                    throw ExceptionBuilder.ArgumentGreaterThanLength(nameof(count));

                using (var wrapper = ArrayBufferPool.GetBuffer(
                    TimeStamps,
                    Unit.None))
                {
                    return wrapper.Slice(0, count);
                }
            }
            else
            {
                throw ExceptionBuilder.CannotGenerateTimeStamps();
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this <see cref="WaveformTiming"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this <see cref="WaveformTiming"/>.
        /// </returns>
        public override string ToString()
        {
            // SampleInterval is read only in Regular mode, where its getter does not throw.
            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}: SampleIntervalMode={1}, SampleInterval={2}",
                    GetType().Name,
                    SampleIntervalMode,
                    SampleInterval);
            }
            else
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}: SampleIntervalMode={1}",
                    GetType().Name,
                    SampleIntervalMode);
            }
        }

        private static DateTime DefaultTimeStamp => DateTime.MinValue;
        private static TimeSpan DefaultTimeOffset => TimeSpan.Zero;
        private static TimeSpan DefaultSampleInterval => TimeSpan.Zero;

        #endregion // Properties

        #region Internal members

        private readonly DateTime RawTimeStamp;
        private readonly TimeSpan RawSampleInterval;
        private readonly DateTime[] TimeStamps;

        /// <summary>
        /// Zero in every mode except Irregular, because the other modes hold the shared empty
        /// array.
        /// </summary>
        internal int IrregularTimeStampCount => TimeStamps.Length;

        /// <summary>
        /// Indicates whether the <see cref="WaveformTiming"/> object holds only
        /// default timing values.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="WaveformTiming"/> object has no time stamp, offset,
        /// sample interval or irregular time stamps and no sample interval mode; otherwise <c>false</c>.
        /// </returns>
        internal bool IsEmpty() =>
            !(HasTimeStamp ||
            RawTimeStamp != DefaultTimeStamp ||
            TimeOffset != DefaultTimeOffset ||
            RawSampleInterval != DefaultSampleInterval ||
            TimeStamps.Length != 0 ||
            SampleIntervalMode != WaveformSampleIntervalMode.None);

        private bool IrregularTimestampsEqual(WaveformTiming timing)
        {
            // The loop stops at the first differing stamp. Empty arrays compare equal, which
            // covers every mode other than Irregular.
            bool equal = TimeStamps.Length == timing.TimeStamps.Length;
            for (int i = 0; equal && (i < TimeStamps.Length); equal = TimeStamps[i].Equals(timing.TimeStamps[i]), i++) { }
            return equal;
        }

        /// <summary>
        /// Other modes hold an empty array, so any index throws here.
        /// </summary>
        internal DateTime GetIrregularTimeStamp(int sampleIndex) => TimeStamps[sampleIndex];

        /// <summary>
        /// Raises an exception if the two <see cref="TimeStamps"/> arrays cannot be considered
        /// to be in ascending or descending order relative to each other, where <paramref name="timing"/>
        /// is the appended timing.
        /// </summary>
        /// <param name="timing"></param>
        internal void VerifyAppendedTiming(WaveformTiming timing)
        {
            // If either side has no irregular stamps there is no direction to compare, whatever
            // the modes are.
            if (TimeStamps.Length == 0 || timing.TimeStamps.Length == 0)
                return;

            var earlyStart = TimeStamps[0];
            var earlyEnd = TimeStamps[TimeStamps.Length - 1];
            var lateStart = timing.TimeStamps[0];
            var lateEnd = timing.TimeStamps[timing.TimeStamps.Length - 1];

            var earlyOrder = GetRelativeOrder(earlyStart, earlyEnd);
            var lateOrder = GetRelativeOrder(lateStart, lateEnd);
            // Only the first and last stamp of each array are compared, so this checks direction
            // at the ends and across the join, not every pair. Ties fall back from the join to the
            // earlier array's direction, then to the later one's, then to 0. Example: early [1,2]
            // and late [3,4] give -1, -1 and -1, so the append passes. Early [5] and late [3,4]
            // give a null early order, -1 for the late array and +1 at the join, so it throws.
            // Early [2,2] and late [2] give 0 everywhere and pass.
            var boundaryOrder = GetRelativeOrder(earlyEnd, lateStart) ?? earlyOrder ?? lateOrder ?? 0;

            int order = earlyOrder ?? boundaryOrder;
            int lateSampleOrder = lateOrder ?? boundaryOrder;

            if (order != lateSampleOrder || order != boundaryOrder)
                throw ExceptionBuilder.Unordered("time stamps");
        }

        internal WaveformTiming AppendTiming(WaveformTiming timing)
        {
            VerifyAppendedTiming(timing);

            // When this timing holds no irregular stamps, the appended timing is returned
            // unchanged, whatever its mode. When the appended one holds none, this instance is
            // returned. Both stay immutable, so sharing the instance is fine.
            if (TimeStamps.Length == 0)
                return timing;
            if (timing.TimeStamps.Length <= 0)
                return this;

            // A fresh array is built so neither source's stamps are shared with the result. Stamps
            // of this instance come first, followed by the appended ones.
            var newTimings = new DateTime[TimeStamps.Length + timing.TimeStamps.Length];
            Array.Copy(TimeStamps, newTimings, TimeStamps.Length);
            Array.Copy(
                timing.TimeStamps,
                0,
                newTimings,
                TimeStamps.Length,
                timing.TimeStamps.Length);

            return WaveformTiming.CreateIrregular(newTimings);
        }

        private bool CanGenerateRegularTimeStampArray(int sampleIndex, int count)
        {
            // This is a check to make sure the resulting array can actually be generated. 
            // It's possible that the start time will be good, but the sample index
            // and sample count put us beyond the size of a DateTime. This will
            // create all sorts of havoc, so we report failure instead.
            try
            {
                int iMax = count - 1;  // iMax is the largest index into the array being passed out.
                // checked() turns long overflow into an OverflowException, which the catch maps to
                // false. Example: start ticks T, interval 10 ticks, sampleIndex 5, count 3 checks
                // T + 50 + 20 <= DateTime.MaxValue.Ticks. With count 0, iMax is -1, so the check
                // runs on the tick one interval before the first requested sample.
                return checked((StartTime.Ticks + (SampleInterval.Ticks * sampleIndex)) + (SampleInterval.Ticks * iMax)) <= DateTime.MaxValue.Ticks;
            }
            catch
            {
                return false;
            }
        }

        private DateTime[] GenerateRegularTimeStampArray(int sampleIndex, int count)
        {
            var result = new DateTime[count];

            // Only the first stamp is built by multiplication; the rest are built by adding the
            // interval, and StartTime's Kind is kept. Example: start ticks 1000, interval 10,
            // sampleIndex 3, count 3 gives 1030, 1040, 1050. Callers must run
            // CanGenerateRegularTimeStampArray first so these ticks stay inside the DateTime
            // range.
            var offsetTime = new DateTime(StartTime.Ticks + (SampleInterval.Ticks * sampleIndex), StartTime.Kind);

            for (int i = 0; i < count; i++)
            {
                if (i != 0)
                    offsetTime += SampleInterval;

                result[i] = offsetTime;
            }

            return result;
        }

        #endregion // Internal members

        #region Constructors

        /// <summary>
        /// The stamp array is kept by reference. Callers pass an array nobody else writes to: a
        /// copy, a freshly built array, or the shared empty one.
        /// </summary>
        private WaveformTiming(bool hasTimeStamp, DateTime timeStamp, TimeSpan timeOffset, TimeSpan sampleInterval, DateTime[] timeStamps, WaveformSampleIntervalMode sampleIntervalMode)
        {
            HasTimeStamp = hasTimeStamp;
            RawTimeStamp = timeStamp;
            TimeOffset = timeOffset;
            RawSampleInterval = sampleInterval;
            TimeStamps = timeStamps;
            SampleIntervalMode = sampleIntervalMode;
        }

        #endregion // Constructors

        #region Equatable

        /// <summary>
        /// Gets the interval between samples of a waveform.
        /// </summary>
        /// <value>
        /// Indicates what the sample interval mode is for the <see cref="WaveformTiming"/>.
        /// Either the waveform has a regular sample interval that can be obtained through <see cref="SampleInterval"/>,
        /// or an irregular sample interval that can be obtained through <see cref="GetTimeStamps(int, int)"/>,
        /// or there is no sample interval because there is only one sample.
        /// </value>
        public WaveformSampleIntervalMode SampleIntervalMode { get; }

        /// <summary>
        /// Determines whether the specified <see cref="WaveformTiming"/> is equal to this <see cref="WaveformTiming"/>.
        /// </summary>
        /// <param name="other">The <see cref="WaveformTiming"/> to compare with this <see cref="WaveformTiming"/>.</param>
        /// <returns><c>true</c> if the two <see cref="WaveformTiming"/> objects are equal; otherwise, <c>false</c>.</returns>
        public bool Equals(WaveformTiming other) =>
            !ReferenceEquals(other, null) &&
            EqualityComparer<DateTime>.Default.Equals(RawTimeStamp, other.RawTimeStamp) &&
            EqualityComparer<TimeSpan>.Default.Equals(TimeOffset, other.TimeOffset) &&
            EqualityComparer<TimeSpan>.Default.Equals(RawSampleInterval, other.RawSampleInterval) &&
            EqualityComparer<WaveformSampleIntervalMode>.Default.Equals(SampleIntervalMode, other.SampleIntervalMode) &&
            IrregularTimestampsEqual(other);

        /// <summary>
        /// Determines whether the provided object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is a <see cref="WaveformTiming" /> that is equal to this instance; otherwise, <c>false</c>.</returns>
        public sealed override bool Equals(object obj) => Equals(obj as WaveformTiming);

        /// <summary>
        /// Returns a hash code for this <see cref="WaveformTiming"/>.
        /// </summary>
        /// <returns>
        /// A hash code for this <see cref="WaveformTiming"/>, suitable for use in hashing
        /// algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = EqualityComparer<DateTime>.Default.GetHashCode(RawTimeStamp);
            // Each step computes hash * 33 XOR the next field's hash. HasTimeStamp and the
            // irregular stamps are left out. Equal objects still hash alike because Equals
            // compares every field that is hashed here.
            hash = ((hash << 5) + hash) ^ EqualityComparer<TimeSpan>.Default.GetHashCode(TimeOffset);
            hash = ((hash << 5) + hash) ^ EqualityComparer<TimeSpan>.Default.GetHashCode(RawSampleInterval);
            hash = ((hash << 5) + hash) ^ EqualityComparer<WaveformSampleIntervalMode>.Default.GetHashCode(SampleIntervalMode);
            return hash;
        }

        #endregion
    }
}
