using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Primitives;
 
namespace NationalInstruments
{
    /// <summary>
    /// Represents the timing information, including timestamps, sample intervals, and time offsets about a waveform using attoseconds precision.
    /// This class is immutable.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    /// <seealso cref="NationalInstruments.Waveform{T}"/>
    /// <altmember cref="NationalInstruments.WaveformTiming"/>
    [Serializable]
    [TypeConverter(typeof(PrecisionWaveformTimingConverter))]
    public sealed class PrecisionWaveformTiming : ISerializable, IEquatable<PrecisionWaveformTiming>
    {
        /// <summary>
        /// A static, thread-safe instance that has the no interval, no timestamps and a time offset of 0.
        /// </summary>
        public static readonly PrecisionWaveformTiming Empty = CreateParameterless(false, DefaultTimeStamp, DefaultTimeOffset);
        private static readonly ArrayBufferPool ArrayBufferPool = new ArrayBufferPool();
        private const string HasTimeStampKey = "HasTimeStamp";
        private const string TimeStampKey = "TimeStamp";
        private const string TimeOffsetKey = "TimeOffset";
        private const string SampleIntervalKey = "SampleInterval";
        private const string TimeStampsKey = "TimeStamps";
        private const string SampleIntervalModeKey = "SampleIntervalMode";
        private const WaveformSampleIntervalMode DefaultSampleIntervalMode = WaveformSampleIntervalMode.None;
        private static PrecisionDateTime[] _defaultTimeStamps;

        private static PrecisionDateTime DefaultTimeStamp
        {
            get { return PrecisionDateTime.MinValue; }
        }

        private static PrecisionTimeSpan DefaultTimeOffset
        {
            get { return PrecisionTimeSpan.Zero; }
        }

        private static PrecisionTimeSpan DefaultSampleInterval
        {
            get { return PrecisionTimeSpan.Zero; }
        }

        private static PrecisionDateTime[] DefaultTimeStamps
        {
            get { return _defaultTimeStamps ?? (_defaultTimeStamps = new PrecisionDateTime[0]); }
        }

        private PrecisionWaveformTiming(SerializationInfo info, StreamingContext context)
            : this(
                    info.GetBoolean(HasTimeStampKey),
                    info.GetSerializedValue<PrecisionDateTime>(TimeStampKey),
                    info.GetSerializedValue<PrecisionTimeSpan>(TimeOffsetKey),
                    info.GetSerializedValue<PrecisionTimeSpan>(SampleIntervalKey),
                    info.GetSerializedValue<PrecisionDateTime[]>(TimeStampsKey),
                    info.GetSerializedValue<WaveformSampleIntervalMode>(SampleIntervalModeKey))
        {
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a timestamp and no time offset or sample interval.
        /// </summary>
        /// <param name="timeStamp">The timestamp indicating when the waveform starts.</param>
        /// <returns>A waveform timing instance using the specified timestamp as the start time.</returns>
        public static PrecisionWaveformTiming CreateWithNoInterval(PrecisionDateTime timeStamp)
        {
            return CreateParameterless(true, timeStamp, DefaultTimeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a time offset and no timestamp or sample interval.
        /// </summary>
        /// <param name="timeOffset">The time offset of the waveform start time relative to the timestamp of its input source.</param>
        /// <returns>A waveform timing instance using the specified start time.</returns>
        public static PrecisionWaveformTiming CreateWithNoInterval(PrecisionTimeSpan timeOffset)
        {
            return CreateParameterless(false, DefaultTimeStamp, timeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a timestamp, and time offset and no sample interval.
        /// </summary>
        /// <param name="timeStamp">The timestamp indicating when the waveform starts.</param>
        /// <param name="timeOffset">The time offset of the waveform start time relative to the timestamp of its input source.</param>
        /// <returns>A waveform timing instance using the specified timestamp and time offset.</returns>
        /// <exception cref="System.ArgumentException">The time offset overflows the right side of a <see cref="NationalInstruments.PrecisionDateTime"/> when added to the left side.</exception>
        public static PrecisionWaveformTiming CreateWithNoInterval(PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset)
        {
            if (!VerifyTimeParamsAreWithinBounds(timeStamp, timeOffset))
                throw ExceptionBuilder.InvalidStartTime();

            return CreateParameterless(true, timeStamp, timeOffset);
        }

        private static bool VerifyTimeParamsAreWithinBounds(PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset)
        {
            PrecisionTimeSpan negativeOverflowBoundary = PrecisionDateTime.MinValue - timeStamp;
            PrecisionTimeSpan positiveOverflowBoundary = PrecisionDateTime.MaxValue - timeStamp;

            return timeOffset >= negativeOverflowBoundary && timeOffset <= positiveOverflowBoundary;
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a sample interval and no timestamp or time offset.
        /// </summary>
        /// <param name="sampleInterval">The sample interval of waveform samples.</param>
        /// <returns>A waveform timing instance using the specified sample interval.</returns>
        public static PrecisionWaveformTiming CreateWithRegularInterval(PrecisionTimeSpan sampleInterval)
        {
            return CreateParameter(false, sampleInterval, DefaultTimeStamp, DefaultTimeOffset);
        }

       /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a sample interval and time offset and no timestamp
        /// </summary>
        /// <param name="sampleInterval">The sample interval to use.</param>
        /// <param name="timeOffset">The time offset to use.</param>
        /// <returns>A waveform timing instance using the specified sample interval and time offset</returns>
        public static PrecisionWaveformTiming CreateWithRegularInterval(PrecisionTimeSpan sampleInterval, PrecisionTimeSpan timeOffset)
        {
            return CreateParameter(false, sampleInterval, DefaultTimeStamp, timeOffset);     
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with a sample interval and timestamp and an optional time offset.
        /// The time offset defaults to <see cref="System.TimeSpan.Zero"/> if it is not explicitly specified.
        /// </summary>
        /// <param name="sampleInterval">The sample interval to use.</param>
        /// <param name="timeStamp">The timestamp to use.</param>
        /// <returns>A waveform timing instance using the specified sample interval and timestamp.</returns>
        public static PrecisionWaveformTiming CreateWithRegularInterval(PrecisionTimeSpan sampleInterval, PrecisionDateTime timeStamp)
        {
            return CreateParameter(true, sampleInterval, timeStamp, DefaultTimeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with the specified sample interval, time stamp, and time offset.
        /// </summary>
        /// <param name="sampleInterval">The time period between a pair of samples in the waveform.</param>
        /// <param name="timeStamp">The timestamp for the start time.</param>
        /// <param name="timeOffset">The time offset of the waveform start time relative to the timestamp of its input source.</param>
        /// <returns>A waveform timing instance using the specified sample interval, start time and time offset.</returns>
        /// <exception cref="System.ArgumentException">The time offset overflows the right side of a <see cref="NationalInstruments.PrecisionDateTime"/> when added to the left side.</exception>
        public static PrecisionWaveformTiming CreateWithRegularInterval(PrecisionTimeSpan sampleInterval, PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset)
        {
            if (!VerifyTimeParamsAreWithinBounds(timeStamp, timeOffset))
                throw ExceptionBuilder.InvalidStartTime();

            return CreateParameter(true, sampleInterval, timeStamp, timeOffset);
        }

        /// <summary>
        /// Creates a new <see cref="PrecisionWaveformTiming"/> with an array of irregularly spaced timestamps and no time offset or sample interval
        /// </summary>
        /// <param name="timeStamps">An array of  <see cref="PrecisionDateTime"/> based timestamps for each sample.</param>
        /// <returns>A waveform timing instance using the specified array of irregular timestamps.</returns>
        public static PrecisionWaveformTiming CreateWithIrregularInterval(PrecisionDateTime[] timeStamps)
        {
            if (timeStamps == null)
                throw ExceptionBuilderBase.ArgumentNull("timeStamps");
            
            if(!VerifyAllTimeStampsAreEqualOrIncreasing(timeStamps))
                throw ExceptionBuilder.Unordered("timeStamps");
            
            PrecisionDateTime[] timeStampCopy = new PrecisionDateTime[timeStamps.Length];
            Array.Copy(timeStamps, timeStampCopy, timeStamps.Length);

            return CreateIrregularWithTimeStamps(timeStampCopy);
        }

        /// <summary>
        /// Gets the timestamp indicating the start time of the associated acquisition.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Instance hasn't been initialized with a timestamp.</exception>
        public PrecisionDateTime TimeStamp
        {
            get
            {
                if (!HasTimeStamp)
                    throw ExceptionBuilder.NoTimeStamp();

                return RawTimeStamp;
            }
        }

        /// <summary>
        /// Gets a value indicating the precise offset between the start time of the associated acquisition and the <see cref="TimeStamp"/> value.
        /// </summary>
        public PrecisionTimeSpan TimeOffset { get; }

        /// <summary>
        /// Gets the precision date time based start time, which is the timestamp plus the time offset.
        /// </summary>
        public PrecisionDateTime StartTime
        {
            get { return TimeStamp + TimeOffset; }
        }

        /// <summary>
        /// Gets the sampling period of samples in a waveform. This value can be used in an arithmetic operation with a timestamp,
        /// such as StartTime, to determine the end time of the last sample in the waveform.
        /// </summary>
        public PrecisionTimeSpan SampleInterval
        {
            get {
                if (SampleIntervalMode != WaveformSampleIntervalMode.Regular)
                    throw ExceptionBuilder.NoSampleInterval();

                return RawSampleInterval;
            }
        }

        /// <summary>
        /// Gets the value of the <see cref="WaveformSampleIntervalMode"/> enum that represents this waveform timing's sample interval mode.
        /// </summary>
        public WaveformSampleIntervalMode SampleIntervalMode { get; }

        /// <summary>
        /// Gets a sequence of timestamps based on the values and characteristics of this instance starting at sample index 0.
        /// </summary>
        /// <param name="count">The number of timestamps.</param>
        /// <returns>An array of timestamps whose length equals <paramref name="count"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <para>The <see cref="HasTimeStamp"/> property is false and the <see cref="SampleIntervalMode"/> is not <see cref="WaveformSampleIntervalMode.Irregular"/>.
        /// In this situation, the values of this instance contain insufficient information to generate timestamps.</para>
        /// <para>- or -</para> 
        /// <para>
        /// The type of timing is irregular and <paramref name="count"/> is greater than
        /// the length of <see cref="PrecisionWaveformTiming.TimeStamps"/>.
        /// </para>
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="count"/> is less than zero.</exception>
        public PrecisionDateTime[] GetTimeStamps(int count)
        {
            PrecisionDateTime[] tempArray = new PrecisionDateTime[0];

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp ||
                SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
                ; // These sample interval modes support generating timestamps
            else
                throw ExceptionBuilder.CannotGenerateTimeStamps();

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                if (!AllTimeStampsValid(0, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                tempArray = CreateRegularTimeStampBufferUnsafe(0, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                if(count > TimeStamps.Length)    
                    throw ExceptionBuilder.ArgumentGreaterThanLength("count");

                tempArray = new PrecisionDateTime[count];
                Array.Copy(TimeStamps, 0, tempArray, 0, tempArray.Length);
            }
            return tempArray;
        }

        /// <summary>
        /// Gets a sequence of timestamps by generating them based on the values and characteristics of this instance starting at the index specified by <paramref name="sampleIndex"/>.
        /// </summary>
        /// <param name="sampleIndex">The index of the first sample in this waveform that corresponds to the first timestamp to generate.
        /// The absolute value of <paramref name="sampleIndex"/> is not necessarily meaningful. Rather, it is considered to be a relative value.
        /// Only the difference between the timestamps of two samples is relevant.</param>
        /// <param name="count">The number of timestamps.</param>
        /// <returns>An array of timestamps whose length equals <paramref name="count"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <para>The <see cref="PrecisionWaveformTiming.HasTimeStamp"/> property is false and the <see cref="PrecisionWaveformTiming.SampleIntervalMode"/> is not <see cref="WaveformSampleIntervalMode.Irregular"/>.
        /// In this situation, the values of this instance contain insufficient information to generate timestamps.</para>
        /// <para>- or - </para>
        /// <para>The type of timing is irregular and<paramref name="sampleIndex"/>  plus <paramref name="count"/> is greater than the length of <see cref="PrecisionWaveformTiming.TimeStamps"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="count"/> is less than zero.</para>
        /// <para>- or - </para>
        /// <para>
        /// <paramref name="sampleIndex"/> is less than zero.
        /// </para>
        /// </exception>
        public PrecisionDateTime[] GetTimeStamps(int sampleIndex, int count)
        {
            PrecisionDateTime[] tempArray = new PrecisionDateTime[0];

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp ||
                SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
                ; // These sample interval modes support generating timestamps
            else
                throw ExceptionBuilder.CannotGenerateTimeStamps();

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                if (!AllTimeStampsValid(sampleIndex, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                tempArray = CreateRegularTimeStampBufferUnsafe(sampleIndex, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                if(sampleIndex + count > TimeStamps.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count","time stamps");
                
                tempArray = new PrecisionDateTime[count];
                Array.Copy(TimeStamps, sampleIndex, tempArray, 0, tempArray.Length);
            }
            return tempArray;
        }

        /// <summary>
        /// Computes a sequence of timestamps based on the values and characteristics of this instance that are copied
        /// to a user provided buffer.
        /// </summary>
        /// <param name="sampleIndex">The index of the first sample in this waveform that corresponds to the first timestamp to generate.
        /// The absolute value of <paramref name="sampleIndex"/> is not necessarily meaningful. Rather, it is considered to be a relative value.
        /// Only the difference between the timestamps of two samples is relevant.</param>
        /// <param name="count">The number of timestamps.</param>
        /// <param name="buffer">The user provided buffer in which to store the computed timestamps.</param>
        /// <param name="arrayIndex">The index into <paramref name="buffer"/> at which to start writing the computed timestamps.</param>
        /// <exception cref="System.ArgumentException">
        /// <para>The <see cref="PrecisionWaveformTiming.HasTimeStamp"/> property is false and the <see cref="PrecisionWaveformTiming.SampleIntervalMode"/> is not <see cref="WaveformSampleIntervalMode.Irregular"/>.
        /// In this situation, the values of this instance contain insufficient information to generate timestamps.</para>
        /// <para>- or -</para> 
        /// <para>The time difference between the timestamps of any pair of consecutive samples is either greater than <see cref="PrecisionTimeSpan.MaxValue"/>
        /// or less than <see cref="PrecisionTimeSpan.MinValue"/>.</para>
        /// <para>- or -</para>
        /// <para>The type of timing is irregular and <paramref name="sampleIndex"/>  plus <paramref name="count"/> is greater than the length of <see cref="PrecisionWaveformTiming.TimeStamps"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para><paramref name="count"/> is less than zero.</para>
        /// <para>- or - </para>
        /// <para>
        /// <paramref name="sampleIndex"/> is less than zero.
        /// </para>
        /// <para>- or -</para>
        /// <para><paramref name="arrayIndex"/> is less than zero.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="arrayIndex"/> is equal to or greater than the length of <paramref name="buffer"/>.</para>
        /// <para>- or -</para>
        /// <para>The sum of <paramref name="arrayIndex"/> and <paramref name="count"/> is greater than the length of <paramref name="buffer"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is null.</exception>
        public void GetTimeStamps(int sampleIndex, int count, PrecisionDateTime[] buffer, int arrayIndex)
        {
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull("buffer");

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp ||
                SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
                ; // These sample interval modes support generating timestamps
            else
                throw ExceptionBuilder.CannotGenerateTimeStamps();

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                if (!AllTimeStampsValid(sampleIndex, count))
                    throw ExceptionBuilder.SampleTimeStampOverflow();

                PrecisionDateTime[] temp = CreateRegularTimeStampBufferUnsafe(sampleIndex, count);
              
                if (arrayIndex < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero("arrayIndex");
                
                if (arrayIndex + count > buffer.Length)
                    throw ExceptionBuilder.BufferOverflow("arrayIndex", "count", "buffer");

                Array.Copy(temp, 0, buffer, arrayIndex, count);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                if (sampleIndex + count > TimeStamps.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "time stamps");

                if (arrayIndex < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero("arrayIndex");

                if (arrayIndex + count > buffer.Length)
                    throw ExceptionBuilder.BufferOverflow("arrayIndex", "count", "buffer");

                Array.Copy(TimeStamps, sampleIndex, buffer, arrayIndex, count);

            }
        }

        /// <summary>
        /// Gets an appropriate buffer containing the first <paramref name="count"/> timestamps, based on the values and characteristics of this instance.
        /// </summary>
        /// <param name="count">The number of timestamps to put in the buffer.</param>
        /// <exception cref="System.ArgumentException">
        /// <para>The <see cref="PrecisionWaveformTiming.HasTimeStamp"/> property is false and the <see cref="PrecisionWaveformTiming.SampleIntervalMode"/> is not <see cref="WaveformSampleIntervalMode.Irregular"/>.
        /// In this situation, the values of this instance contain insufficient information to generate timestamps.</para>
        /// <para>- or -</para>
        /// <para>The type of timing is irregular and <paramref name="count"/> is greater than the length of <see cref="PrecisionWaveformTiming.TimeStamps"/>.</para>
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="count"/> is less than zero.
        /// </exception>
        public Buffer<PrecisionDateTime> GetBuffer(int count)
        {
            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (SampleIntervalMode == WaveformSampleIntervalMode.Regular && HasTimeStamp)
            {
                return SequenceBufferPool.CreateIntervalBuffer(count, Unit.None, StartTime, SampleInterval);
            }
            else if (SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
            {
                if (count > TimeStamps.Length)
                    throw ExceptionBuilder.ArgumentGreaterThanLength("count");

                using (var pooledBuffer = ArrayBufferPool.GetBuffer(TimeStamps, Unit.None))
                {
                    return pooledBuffer.Slice(0, count);
                }
            }
            else
                throw ExceptionBuilder.CannotGenerateTimeStamps();
        }

        /// <summary>
        /// Creates a new instance of <see cref="PrecisionWaveformTiming"/> from an existing WaveformTiming instance.
        /// </summary>
        /// <param name="timing">The WaveformTiming instance to initialize the new instance with.</param>
        /// <returns>A newly created PrecisionWaveformTiming instance.</returns>
        public static PrecisionWaveformTiming FromWaveformTiming(WaveformTiming timing)
        {
            if (timing == null)
                throw ExceptionBuilderBase.ArgumentNull("timing");

            if (timing.IsEmpty())
                return Empty;

            PrecisionDateTime ts = timing.HasTimeStamp ?
                new PrecisionDateTime(timing.TimeStamp) : DefaultTimeStamp;

            PrecisionTimeSpan offset = new PrecisionTimeSpan(timing.TimeOffset);

            PrecisionTimeSpan sampleInterval = 
                timing.SampleIntervalMode == WaveformSampleIntervalMode.Regular ? new PrecisionTimeSpan(timing.SampleInterval) :
                                                                                  DefaultSampleInterval;

            int irregularTimestampCount = timing.IrregularTimeStampCount;
            PrecisionDateTime[] irregularTimeStamps = new PrecisionDateTime[irregularTimestampCount];
            for(int index = 0; index < irregularTimestampCount; index++)
                irregularTimeStamps[index] = new PrecisionDateTime(timing.GetIrregularTimeStamp(index));

            return new PrecisionWaveformTiming(timing.HasTimeStamp, ts, offset, sampleInterval, irregularTimeStamps, timing.SampleIntervalMode);
        }

        internal int IrregularTimeStampCount
        {
            get { return TimeStamps.Length; }
        }

        internal bool IsEmpty()
        {
            return !HasTimeStamp &&
                    RawTimeStamp == DefaultTimeStamp &&
                    TimeOffset == DefaultTimeOffset &&
                    RawSampleInterval == DefaultSampleInterval &&
                    TimeStamps.Length == 0 && 
                    SampleIntervalMode == WaveformSampleIntervalMode.None;
        }

        private bool AreIrregularTimeStampsEqual(PrecisionWaveformTiming other)
        {
            bool timeStampsEqual = TimeStamps.Length == other.TimeStamps.Length;
            for (int index = 0; timeStampsEqual && index < TimeStamps.Length; index++)
                timeStampsEqual = TimeStamps[index].Equals(other.TimeStamps[index]);

            return timeStampsEqual;
        }

        internal PrecisionDateTime GetIrregularTimeStamp(int sampleIndex)
        {
            return TimeStamps[sampleIndex];
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="other">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <see lang=" "/>false.
        /// </returns>
        public bool Equals(PrecisionWaveformTiming other)
        {
            return !ReferenceEquals(other, null) &&
                EqualityComparer<PrecisionDateTime>.Default.Equals(RawTimeStamp, other.RawTimeStamp) &&
                EqualityComparer<PrecisionTimeSpan>.Default.Equals(TimeOffset, other.TimeOffset) &&
                EqualityComparer<PrecisionTimeSpan>.Default.Equals(RawSampleInterval, other.RawSampleInterval) &&
                EqualityComparer<WaveformSampleIntervalMode>.Default.Equals(SampleIntervalMode, other.SampleIntervalMode) &&
                   other.AreIrregularTimeStampsEqual(this);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override sealed bool Equals(object obj)
        {
            return Equals(obj as PrecisionWaveformTiming);
        }
        
        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = EqualityComparer<PrecisionDateTime>.Default.GetHashCode(RawTimeStamp);
            hash = ((hash << 5) + hash) ^ EqualityComparer<PrecisionTimeSpan>.Default.GetHashCode(TimeOffset);
            hash = ((hash << 5) + hash) ^ EqualityComparer<PrecisionTimeSpan>.Default.GetHashCode(RawSampleInterval);
            hash = ((hash << 5) + hash) ^ EqualityComparer<WaveformSampleIntervalMode>.Default.GetHashCode(SampleIntervalMode);

            return hash;
        }

        /// <summary>
        /// Converts the current <see cref="PrecisionWaveformTiming"/> instance to its equivalent WaveformTiming.
        /// </summary>
        public WaveformTiming ToWaveformTiming()
        {
            if (IsEmpty())
                return WaveformTiming.Empty;

            switch (SampleIntervalMode)
            {
                case WaveformSampleIntervalMode.Regular:
                    return HasTimeStamp
                        ? WaveformTiming.CreateWithRegularInterval(SampleInterval.ToTimeSpan(), TimeStamp.ToDateTime(), TimeOffset.ToTimeSpan())
                        : WaveformTiming.CreateWithRegularInterval(SampleInterval.ToTimeSpan(), TimeOffset.ToTimeSpan());

                case WaveformSampleIntervalMode.Irregular:
                    var timeStamps = new DateTime[TimeStamps.Length];
                    for (int i = 0; i < TimeStamps.Length; i++)
                        timeStamps[i] = TimeStamps[i].ToDateTime();

                    return WaveformTiming.CreateWithIrregularInterval(timeStamps);

                case WaveformSampleIntervalMode.None:
                    return HasTimeStamp
                        ? WaveformTiming.CreateWithNoInterval(TimeStamp.ToDateTime(), TimeOffset.ToTimeSpan())
                        : WaveformTiming.CreateWithNoInterval(TimeOffset.ToTimeSpan());
            }

            return WaveformTiming.Empty;
        }

        /// <summary>
        /// Returns the type name of this instance along with its sample interval mode and, for regular timing, its sample interval.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> describing this instance.
        /// </returns>
        public override string ToString()
        {
            return SampleIntervalMode == WaveformSampleIntervalMode.Regular
                ? string.Format(CultureInfo.InvariantCulture, "{0}: SampleIntervalMode={1}, SampleInterval={2}", GetType().Name, SampleIntervalMode, SampleInterval)
                : string.Format(CultureInfo.InvariantCulture, "{0}: SampleIntervalMode={1}", GetType().Name, SampleIntervalMode);
        }

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull("info");

            info.AddValue(HasTimeStampKey, HasTimeStamp);
            info.AddValue(TimeStampKey, RawTimeStamp);
            info.AddValue(TimeOffsetKey, TimeOffset);
            info.AddValue(SampleIntervalKey, RawSampleInterval);
            info.AddValue(TimeStampsKey, TimeStamps);
            info.AddValue(SampleIntervalModeKey, SampleIntervalMode);
        }

        //These create functions reduce duplicate code in the constructor. The overload set is
        //complex but the actual constructor calls are fairly readable.
        private static PrecisionWaveformTiming CreateParameterless(bool hasTimeStamp,
            PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset)
        {
            return new PrecisionWaveformTiming(hasTimeStamp, timeStamp, timeOffset,
                DefaultSampleInterval, DefaultTimeStamps, WaveformSampleIntervalMode.None);
        }

        private static PrecisionWaveformTiming CreateParameter(bool hasTimeStamp, PrecisionTimeSpan sampleInterval,
            PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset)
        {
            return new PrecisionWaveformTiming(hasTimeStamp, timeStamp, timeOffset,
             sampleInterval, DefaultTimeStamps, WaveformSampleIntervalMode.Regular);
        }

        private static PrecisionWaveformTiming CreateIrregularWithTimeStamps(PrecisionDateTime[] timeStamps)
        {
            return new PrecisionWaveformTiming(false, DefaultTimeStamp, DefaultTimeOffset,
                DefaultSampleInterval, timeStamps, WaveformSampleIntervalMode.Irregular);
        }

        private static bool VerifyAllTimeStampsAreEqualOrIncreasing(PrecisionDateTime[] timeStamps)
        {
            int direction = 0;
            for(int index = 1; index < timeStamps.Length; index++)
            {
                int? previousDelta = GetTimeStampDeltaSign(timeStamps[index - 1], timeStamps[index]);
                int delta = previousDelta ?? 0;

                if(delta != 0)
                {
                    if (direction == 0)
                        direction = delta;
                    else
                    {
                        if (delta != direction)
                            return false;
                    }
                }
            }
            return true;
        }

        private static int? GetTimeStampDeltaSign(PrecisionDateTime before, PrecisionDateTime after)
        {
            int delta = before.CompareTo(after);
            return (delta == 0) ? null : (int?)Math.Sign(delta);
        }

        internal void VerifyAppendedTiming(PrecisionWaveformTiming timing)
        {
            if (TimeStamps.Length == 0 || timing.TimeStamps.Length == 0)
                return;

            PrecisionDateTime firstThisCaseSample = TimeStamps[0];
            PrecisionDateTime lastThisCaseSample = TimeStamps[TimeStamps.Length - 1];
            PrecisionDateTime firstOtherCaseSample = timing.TimeStamps[0];
            PrecisionDateTime lastOtherCaseSample = timing.TimeStamps[timing.TimeStamps.Length - 1];

            int? thisCaseDirection = GetTimeStampDeltaSign(firstThisCaseSample, lastThisCaseSample);
            int? otherCaseDirection = GetTimeStampDeltaSign(firstOtherCaseSample, lastOtherCaseSample);
            int? crossoverDirection = GetTimeStampDeltaSign(lastThisCaseSample, firstOtherCaseSample)
                                        ?? thisCaseDirection ?? otherCaseDirection;

            int defaultedCrossoverDirection = crossoverDirection ?? 0;

            int defaultedThisCaseDirection = thisCaseDirection ?? defaultedCrossoverDirection;
            int defaultedOtherCaseDirection = otherCaseDirection ?? defaultedCrossoverDirection;

            if (defaultedThisCaseDirection != defaultedOtherCaseDirection || defaultedThisCaseDirection != defaultedCrossoverDirection)
                throw ExceptionBuilder.Unordered("time stamps");
        }

        internal PrecisionWaveformTiming AppendTiming(PrecisionWaveformTiming timing)
        {
            VerifyAppendedTiming(timing);

            if (TimeStamps.Length == 0)
                return timing;
            
            if (timing.TimeStamps.Length <= 0)
                return this;

            PrecisionDateTime[] updatedTimeStamps = new PrecisionDateTime[this.TimeStamps.Length + timing.TimeStamps.Length];

            Array.Copy(TimeStamps, updatedTimeStamps, TimeStamps.Length);
            Array.Copy(timing.TimeStamps, 0, updatedTimeStamps, TimeStamps.Length, timing.TimeStamps.Length);

            var newDomainWaveformTiming = CreateIrregularWithTimeStamps(updatedTimeStamps);
            return newDomainWaveformTiming;

        }

        internal bool AllTimeStampsValid(int sampleCount)
        {
            if (HasTimeStamp && SampleIntervalMode == WaveformSampleIntervalMode.Regular)
                return AllTimeStampsValid(0, sampleCount);

            return true;
        }

        private bool AllTimeStampsValid(int sampleIndex, int count)
        {          
            try
            {
                int localCount = Math.Max(0, count - 1);
                PrecisionTimeSpan sampleIntervalOffset = SampleInterval * sampleIndex;
                PrecisionTimeSpan lastSampleOffsetFromStart = SampleInterval * localCount;

                // Can the time from StartTime to the last sample be represented by a PrecisionDateTime?
                PrecisionDateTime lastSampleTime = StartTime + sampleIntervalOffset + lastSampleOffsetFromStart;

                return lastSampleTime <= PrecisionDateTime.MaxValue;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private PrecisionDateTime[] CreateRegularTimeStampBufferUnsafe(int sampleIndex, int count)
        {
            // We want to compensate for the fact that
            //       everywhere else in our framework, we always
            //       measure a sample time from its beginning edge.
            //       We are intentionally choosing NOT to special-case
            //       the sampleIndex == 0 because that introduces
            //       a discontinuity in timestamps at the beginning
            //       of our waveform. Therefore, regardless of the
            //       starting edge's calculation time, we consistently
            //       pick the sample's location using its beginning edge.
            //
            //         Edge1--------Chrono1,Edge2-----Chrono2
            //         |                      |
            //         |                      |
            //         V                      V
            //         ----------------------- - - - -- -   -
            //          Sample zero               Sample One ...
            PrecisionDateTime[] timeStamps = new PrecisionDateTime[count];
            PrecisionTimeSpan startingSampleDelta = SampleInterval * sampleIndex;
            PrecisionDateTime startingEdge = StartTime + startingSampleDelta;
            for (int index = 0; index < count; index++)
            {
                if (index != 0)
                    startingEdge += SampleInterval;

                timeStamps[index] = startingEdge;
            }

            return timeStamps;
        }

        private PrecisionWaveformTiming(bool hasTimeStamp, PrecisionDateTime timeStamp, PrecisionTimeSpan timeOffset, PrecisionTimeSpan sampleInterval, PrecisionDateTime[] timeStamps, WaveformSampleIntervalMode sampleIntervalMode)
        {
            HasTimeStamp = hasTimeStamp;
            RawTimeStamp = timeStamp;
            TimeOffset = timeOffset;
            RawSampleInterval = sampleInterval;
            TimeStamps = timeStamps;
            SampleIntervalMode = sampleIntervalMode;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="PrecisionWaveformTiming"/> object is initialized
        /// with a timestamp.
        /// </summary>
        public bool HasTimeStamp { get; }

        private PrecisionDateTime RawTimeStamp { get; }

        private PrecisionTimeSpan RawSampleInterval { get; }

        private PrecisionDateTime[] TimeStamps { get; }
    }
}
