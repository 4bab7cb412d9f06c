using System;
using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Xml.Serialization;

using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Contains multiple waveform samples consisting of times and values as well as associated
    /// properties.
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    [Serializable()]
    [DebuggerDisplay("Samples={SampleCount}")]
    public sealed class ComplexWaveform<TData> : ICloneable, ISerializable, IServiceProvider
    {
        #region Fields

        /// <summary>
        /// Serialization key for the complex data.
        /// </summary>
        private const string ComplexDataKey = "ComplexData";

        /// <summary>
        /// Serialization key for the property manager.
        /// </summary>
        private const string PropertyManagerKey = "PropertyManager";

        private AnalogData<TData> _complexData;
        private int _capacity;

        private ComplexWaveformSampleCollection<TData> _samples;

        private InternalStorageService _storageService;

        private AnalogWaveformPropertyManager _propertyManager;
        #endregion

        private static TData[] EmptyData
        {
            get { return EnumerableExtensions.EmptyArray<TData>(); }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of ComplexWaveform.
        /// </summary>
        /// <param name="sampleCount">The number of samples to allocate data for.</param>
        public ComplexWaveform(int sampleCount)
        {
            // The type check runs first in every public constructor, so no waveform exists for an
            // unsupported sample type.
            if (!WaveformUtility.IsValidComplexSampleType(typeof(TData)))
            {
                throw ExceptionBuilder.InvalidComplexWaveformType("TData", typeof(TData).ToString());
            }

            if (sampleCount < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }

            _complexData = new AnalogData<TData>(sampleCount);
            _capacity = sampleCount;
            ResetProperties();
        }

        /// <summary>
        /// Initializes a new instance of ComplexWaveform.
        /// </summary>
        /// <param name="sampleCount">The number of samples to allocate data for.</param>
        /// <param name="capacity">The capacity of the waveform.</param>
        public ComplexWaveform(int sampleCount, int capacity)
        {
            if (!WaveformUtility.IsValidComplexSampleType(typeof(TData)))
            {
                throw ExceptionBuilder.InvalidComplexWaveformType("TData", typeof(TData).ToString());
            }

            if (sampleCount < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }

            if (capacity < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("capacity");
            }

            // Capacity must hold at least sampleCount samples. Equal values are allowed.
            if (capacity < sampleCount)
            {
                throw ExceptionBuilder.CapacityLessThanNumberOfSamples("capacity");
            }

            _complexData = new AnalogData<TData>(sampleCount, capacity);
            _capacity = capacity;
            ResetProperties();
        }

        /// <summary>
        /// Initializes a new instance of ComplexWaveform.
        /// </summary>
        internal ComplexWaveform(TData[] array)
        {
            if (!WaveformUtility.IsValidComplexSampleType(typeof(TData)))
            {
                throw ExceptionBuilder.InvalidComplexWaveformType("TData", typeof(TData).ToString());
            }

            // Capacity equals the array length, so a later append must grow the storage.
            WaveformUtility.VerifyArray1D(array);
            _complexData = new AnalogData<TData>(array, 0, array.Length);
            _capacity = array.Length;
            ResetProperties();
        }

        /// <summary>
        /// Gives the waveform a fresh property manager; every constructor calls this.
        /// </summary>
        internal void ResetProperties()
        {
            _propertyManager = new AnalogWaveformPropertyManager();
        }

        /// <summary>
        /// Deserializes new instances of ComplexWaveform from a file or stream.
        /// </summary>
        private ComplexWaveform(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("info");
            }

            // Capacity is not serialized; it is restored as the sample count. Samples and the
            // storage service stay null and are rebuilt on first use.
            _complexData = (AnalogData<TData>)info.GetValue(ComplexDataKey, typeof(AnalogData<TData>));
            _capacity = _complexData.SampleCount;
            _propertyManager = (AnalogWaveformPropertyManager)info.GetValue(PropertyManagerKey, typeof(AnalogWaveformPropertyManager));
        }

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("info");
            }

            // Only the data and the property manager are written. Capacity and event subscribers
            // are not part of the serialized state.
            info.AddValue(ComplexDataKey, _complexData);
            info.AddValue(PropertyManagerKey, _propertyManager);
        }

        #endregion Constructors

        #region Properties

        internal AnalogData<TData> ComplexData
        {
            get
            {
                return _complexData;
            }
            private set
            {
                if (value == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("value");
                }

                // The old data is marked as changed before it is replaced. ResetCollections then
                // forces Samples to be rebuilt over the new data.
                _complexData.OnChanged();

                _complexData = value;
                ResetCollections();
            }
        }

        /// <summary>
        /// Gets the sample array.
        /// </summary>
        public ComplexWaveformSampleCollection<TData> Samples
        {
            // It has to be readonly, in order to make changes within the Sample struct.
            get
            {
                // Built lazily. Replacing or appending data sets it back to null, so the next
                // access wraps the current data.
                if (_samples == null)
                {
                    _samples = new ComplexWaveformSampleCollection<TData>(this);
                }

                return _samples;
            }
        }

        /// <summary>
        /// Gets the number of samples in the waveform.
        /// </summary>
        public int SampleCount
        {
            get { return _complexData.SampleCount; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a waveform has a Scale applied, and if so, what
        /// type of Scale.
        /// </summary>
        public ComplexWaveformScaleMode ScaleMode
        {
            get
            {
                return _propertyManager.ComplexScaleMode;
            }
            set
            {
                if (value == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("value");
                }

                _propertyManager.ComplexScaleMode = value;
            }
        }

        /// <summary>
        /// Gets the type of the sample data.
        /// </summary>
        public Type DataType
        {
            get { return typeof(TData); }
        }

        /// <summary>
        /// Gets or sets the name of the waveform.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return _propertyManager.ChannelName;
            }
            set
            {
                if (value == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("value");
                }

                // The Label event is raised only when the name actually changes. UnitDescription,
                // by contrast, never raises an event.
                if (!_propertyManager.ChannelName.Equals(value))
                {
                    _propertyManager.ChannelName = value;
                    OnChanged(new WaveformChangedEventArgs<TData>(this, Restricted.WaveformChangeType.Label));
                }
            }
        }

        /// <summary>
        /// Gets or sets a description of the y-axis units.
        /// </summary>
        public string UnitDescription
        {
            get
            {
                return _propertyManager.UnitDescription;
            }
            set
            {
                if (value == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("value");
                }

                _propertyManager.UnitDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents time information in timestamp format.
        /// </summary>
        public PrecisionWaveformTiming PrecisionTiming
        {
            get
            {
                return _propertyManager.PrecisionTiming;
            }
            set
            {
                if (value == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("value");
                }

                SetPrecisionTiming(value, true);
            }
        }

        internal void SetPrecisionTiming(PrecisionWaveformTiming timing, bool raiseChangedEvent)
        {
            // Time stamps must stay valid for every current sample, and irregular timing needs
            // exactly one time stamp per sample. For example, 5 samples with 4 irregular time
            // stamps is rejected.
            if (!timing.AllTimeStampsValid(SampleCount))
            {
                throw ExceptionBuilder.SampleTimeStampOverflow();
            }

            // Verify time stamp length matches sample count if irregular
            if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular &&
                timing.IrregularTimeStampCount != SampleCount)
            {
                throw ExceptionBuilder.InvalidIrregularTimeStampLength();
            }

            // Timing equal to the current value is neither stored nor announced. When
            // raiseChangedEvent is false, the timing is stored without an event; the storage
            // service uses this.
            if (!_propertyManager.PrecisionTiming.Equals(timing))
            {
                _propertyManager.PrecisionTiming = timing;

                if (raiseChangedEvent)
                {
                    OnChanged(new WaveformChangedEventArgs<TData>(this, Restricted.WaveformChangeType.Timing));
                }
            }
        }

        /// <summary>
        /// Gets the extended properties currently associated with this waveform.
        /// </summary>
        public ExtendedPropertyDictionary ExtendedProperties
        {
            get
            {
                return _propertyManager.ExtendedProperties;
            }
        }
        #endregion

        #region Private Helper

        private void ResetCollections()
        {
            _samples = null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates a waveform from a copy of a 1D array of samples.
        /// </summary>
        /// <param name="array">The samples.</param>
        /// <returns>A new waveform holding a copy of the samples.</returns>
        public static ComplexWaveform<TData> FromArray1D(TData[] array)
        {
            if (array == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("array");
            }

            // The internal constructor is handed the copy, not the caller's array.
            TData[] copy = new TData[array.Length];
            Array.Copy(array, copy, array.Length);
            return new ComplexWaveform<TData>(copy);
        }

        /// <summary>
        /// Creates one waveform for each row of a 2D array of samples.
        /// </summary>
        /// <param name="array">The samples, one row per waveform.</param>
        /// <returns>The new waveforms.</returns>
        public static ComplexWaveform<TData>[] FromArray2D(TData[,] array)
        {
            if (array == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("array");
            }

            // Each row becomes one waveform of columnCount samples. Zero rows give an empty array,
            // and zero columns give empty waveforms.
            int rowCount = array.GetLength(0);
            int columnCount = array.GetLength(1);
            ComplexWaveform<TData>[] waveforms = new ComplexWaveform<TData>[rowCount];

            for (int row = 0; row < rowCount; row++)
            {
                TData[] rowData = new TData[columnCount];
                for (int column = 0; column < columnCount; column++)
                {
                    rowData[column] = array[row, column];
                }

                waveforms[row] = new ComplexWaveform<TData>(rowData);
            }

            return waveforms;
        }

        #region Sample Transfer

        /// <summary>
        /// Copies all samples between two waveforms.
        /// </summary>
        /// <param name="sourceWaveform">The source waveform.</param>
        /// <param name="destinationWaveform">The destination waveform.</param>
        /// <param name="sampleCount">The number of samples to copy.</param>
        public static void CopySamples(ComplexWaveform<TData> sourceWaveform, ComplexWaveform<TData> destinationWaveform, int sampleCount)
        {
            CopySamples(sourceWaveform, 0, destinationWaveform, 0, sampleCount);
        }

        /// <summary>
        /// Copies a range of samples between two waveforms.
        /// </summary>
        /// <param name="sourceWaveform">The source waveform.</param>
        /// <param name="sourceSampleIndex">The index of the first sample in the source waveform.</param>
        /// <param name="destinationWaveform">The destination waveform.</param>
        /// <param name="destinationSampleIndex">The index of the first sample in the destination waveform.</param>
        /// <param name="sampleCount">The number of samples to copy.</param>
        public static void CopySamples(ComplexWaveform<TData> sourceWaveform, int sourceSampleIndex, ComplexWaveform<TData> destinationWaveform, int destinationSampleIndex, int sampleCount)
        {
            if (sourceWaveform == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("sourceWaveform");
            }

            if (destinationWaveform == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("destinationWaveform");
            }

            if (sourceSampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sourceSampleIndex");
            }

            if (destinationSampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("destinationSampleIndex");
            }

            if (sampleCount < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }

            // Both ranges must lie inside the current sample counts. Copying never grows the
            // destination.
            if (sourceSampleIndex + sampleCount > sourceWaveform.SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("sourceSampleIndex", "sampleCount", "samples", "sourceWaveform");
            }

            if (destinationSampleIndex + sampleCount > destinationWaveform.SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("destinationSampleIndex", "sampleCount", "samples", "destinationWaveform");
            }

            AnalogData<TData>.Copy(sourceWaveform._complexData, sourceSampleIndex, destinationWaveform._complexData, destinationSampleIndex, sampleCount);
            // Only the destination is notified, and only when at least one sample was copied.
            if (sampleCount > 0)
            {
                destinationWaveform.OnChanged(new WaveformChangedEventArgs<TData>(destinationWaveform, destinationSampleIndex, sampleCount));
            }
        }

        /// <summary>
        /// Gets a copy of the sample data as a 1D array.
        /// </summary>
        /// <returns>A copy of the sample data as a 1D array.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData(int, int)"/>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData(int, int, TData[], int)"/>
        public TData[] GetRawData()
        {
            return GetRawData(0, _complexData.SampleCount);
        }

        /// <summary>
        /// Gets a copy of the range of the waveform's sample data specified by <i>sampleIndex</i>
        /// and <i>count</i> as a 1D array.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the data.</param>
        /// <param name="count">The number of samples.</param>
        /// <returns>A copy of sample data as a 1D array starting at
        /// <i>sampleIndex</i> and plus <i>count</i> - 1.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData()"/>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData(int, int, TData[], int)"/>
        public TData[] GetRawData(int sampleIndex, int count)
        {
            if (sampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }

            if (count < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("count");
            }

            if (sampleIndex + count > SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples");
            }

            // A count of 0 returns an empty array.
            AnalogData<TData> result = new AnalogData<TData>(count);
            AnalogData<TData>.Copy(_complexData, sampleIndex, result, 0, result.SampleCount);
            return result.GetData();
        }

        /// <summary>
        /// Copies the range of the waveform's sample data specified by <i>sampleIndex</i> and
        /// <i>count</i> to the <i>buffer</i> starting at the <i>arrayIndex</i>.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the data to get.</param>
        /// <param name="count">The number of samples to get.</param>
        /// <param name="buffer">The destination buffer.</param>
        /// <param name="arrayIndex">The index in buffer at which copying begins.</param>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData()"/>
        /// <seealso cref="ComplexWaveform{TData}.GetRawData(int, int)"/>
        public void GetRawData(int sampleIndex, int count, TData[] buffer, int arrayIndex)
        {
            if (buffer == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("buffer");
            }

            if (sampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }

            if (count < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("count");
            }

            if (arrayIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("arrayIndex");
            }

            if (sampleIndex + count > SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples");
            }

            if (arrayIndex + count > buffer.Length)
            {
                throw ExceptionBuilder.BufferOverflow("arrayIndex", "count", "buffer");
            }

            // The whole buffer is wrapped starting at 0, so arrayIndex is a direct offset into
            // buffer.
            AnalogData<TData> result = new AnalogData<TData>(buffer, 0, buffer.Length);
            AnalogData<TData>.Copy(_complexData, sampleIndex, result, arrayIndex, count);
        }

        /// <summary>
        /// Gets a copy of the sample data scaled as a 1D array.
        /// </summary>
        /// <returns>A copy of sample data scaled as a 1D array.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData(int, int, ComplexDouble[], int)"/>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData(int, int)"/>
        public ComplexDouble[] GetScaledData()
        {
            return ScaleMode.GetScaledData(this);
        }

        /// <summary>
        /// Gets a copy of the sample data scaled specified by *<i>sampleIndex</i> and
        /// <i>count</i> as a 1D array.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the data.</param>
        /// <param name="count">The number of samples.</param>
        /// <returns>A copy of sample data scaled as a 1D array starting at
        /// <i>sampleIndex</i> and plus <i>count</i> - 1.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData(int, int, ComplexDouble[], int)"/>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData()"/>
        public ComplexDouble[] GetScaledData(int sampleIndex, int count)
        {
            return ScaleMode.GetScaledData(this, sampleIndex, count);
        }

        /// <summary>
        /// Copies the range of the waveform's sample data specified by <i>sampleIndex</i> and
        /// <i>count</i> to the <i>buffer</i> starting at the <i>arrayIndex</i>.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the data to get.</param>
        /// <param name="count">The number of samples to get.</param>
        /// <param name="buffer">The destination buffer.</param>
        /// <param name="arrayIndex">The index in buffer at which copying begins.</param>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData()"/>
        /// <seealso cref="ComplexWaveform{TData}.GetScaledData(int, int)"/>
        public void GetScaledData(int sampleIndex, int count, ComplexDouble[] buffer, int arrayIndex)
        {
            ScaleMode.GetScaledData(this, sampleIndex, count, buffer, arrayIndex);
        }
        #endregion Sample Transfer

        /// <summary>
        /// Clones a waveform.
        /// </summary>
        /// <returns>A deep copy of the waveform.</returns>
		public ComplexWaveform<TData> Clone()
        {
            // The data and properties are replaced by clones. Capacity is trimmed to the sample
            // count, and no subscribers are carried over because the storage service starts out
            // null.
            ComplexWaveform<TData> result = new ComplexWaveform<TData>(SampleCount);
            result._complexData = _complexData.Clone();
            result._propertyManager = _propertyManager.Clone();
            result._capacity = result._complexData.SampleCount;
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region Timing Information
        /// <summary>
        /// Gets all timestamps of the waveform.
        /// </summary>
        /// <returns>A copy of the timestamps.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps(int, int)"/>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps(int, int, PrecisionDateTime[], int)"/>
        public PrecisionDateTime[] GetPrecisionTimeStamps()
        {
            return PrecisionTiming.GetTimeStamps(SampleCount);
        }


        /// <summary>
        /// Gets a copy of the timestamps specified by by <i>sampleIndex</i> and <i>count</i> as a
        /// 1D array.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the timestamps.</param>
        /// <param name="count">The number of timestamps.</param>
        /// <returns>A copy of the timestamps starting at <i>sampleIndex</i> and plus
        /// <i>count</i> -1.</returns>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps()"/>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps(int, int, PrecisionDateTime[], int)"/>
        public PrecisionDateTime[] GetPrecisionTimeStamps(int sampleIndex, int count)
        {
            // The range is checked against SampleCount, not against the number of stored time
            // stamps.
            if (count < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("count");
            }

            if (sampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }

            if ((sampleIndex + count) > SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");
            }

            return PrecisionTiming.GetTimeStamps(sampleIndex, count);
        }

        /// <summary>
        /// Copies the range of the waveform's timestamp data specified by
        /// <i>sampleIndex</i> and <i>count</i> to the <i>buffer</i> starting at the
        /// <i>arrayIndex</i>.
        /// </summary>
        /// <param name="sampleIndex">The starting index of the timestamps to get.</param>
        /// <param name="count">The number of samples to get.</param>
        /// <param name="buffer">The destination buffer.</param>
        /// <param name="arrayIndex">The index in buffer at which copying begins.</param>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps()"/>
        /// <seealso cref="ComplexWaveform{TData}.GetPrecisionTimeStamps(int, int)"/>
        public void GetPrecisionTimeStamps(int sampleIndex, int count, PrecisionDateTime[] buffer, int arrayIndex)
        {
            if (buffer == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("buffer");
            }

            if (count < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("count");
            }

            if (sampleIndex < 0)
            {
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }

            if ((sampleIndex + count) > SampleCount)
            {
                throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");
            }

            PrecisionTiming.GetTimeStamps(sampleIndex, count, buffer, arrayIndex);
        }
        #endregion

        /// <summary>
        /// Gets the underlying buffer used by analog waveforms to store data.
        /// </summary>
        /// <param name="copy">Specifies whether to interpret the <paramref name="copy"/> parameter.</param>
        /// <returns>The buffer specific to analog waveforms.</returns>
        public NationalInstruments.DataInfrastructure.Buffer<TData> GetBuffer(bool copy)
        {
            // The unit description and extended properties are passed along with the samples.
            return _complexData.CreateBuffer(copy, UnitDescription, ExtendedProperties);
        }

        /// <summary>
        /// Gets the underlying writable buffer used by analog waveforms to store data.
        /// </summary>
        /// <returns>The writable buffer specific to analog waveforms.</returns>
        public NationalInstruments.DataInfrastructure.WritableBuffer<TData> GetWritableBuffer()
        {
            return _complexData.CreateWritableBuffer(UnitDescription, ExtendedProperties);
        }

        /// <summary>
        /// Gets the timestamps as a NationalInstruments.DataInfrastructure.Buffer.
        /// </summary>
        /// <returns>The timestamps as a NationalInstruments.DataInfrastructure.Buffer.</returns>
        public NationalInstruments.DataInfrastructure.Buffer<PrecisionDateTime> GetPrecisionTimeStampBuffer()
        {
            return PrecisionTiming.GetBuffer(SampleCount);
        }

        #endregion Static Methods

        #region Waveform capacity and data appending

        /// <summary>
        /// Gets or sets the waveform capacity.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// The value of an assignment to Capacity is less than zero.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The value of an assignment to Capacity is less than the number of samples in the waveform.
        /// </exception>
        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                if (value < 0)
                {
                    throw ExceptionBuilder.ArgumentLessThanZero("value");
                }

                if (value < SampleCount)
                {
                    throw ExceptionBuilder.CapacityLessThanNumberOfSamples("value");
                }

                if (value != _capacity)
                {
                    // A new array of the requested capacity holds the current samples from index
                    // 0. For example, 10 samples with a new capacity of 16 gives a 16-element
                    // array whose first 10 elements are the samples. Capacity may shrink, but
                    // never below SampleCount.
                    AnalogData<TData> newData = new AnalogData<TData>(new TData[value], 0, _complexData.SampleCount);
                    AnalogData<TData>.Copy(_complexData, 0, newData, 0, _complexData.SampleCount);
                    // Assigning through ComplexData marks the old data as changed and drops the
                    // cached Samples collection, which would otherwise still point at the old
                    // data.
                    ComplexData = newData;
                    _capacity = value;
                }
            }
        }

        /// <summary>
        /// Appends waveform data to the end of waveforms without changing the waveforms in memory.
        /// </summary>
        /// <remarks>
        /// The data in <paramref name="data"/> is assumed to have the same subtype as items in
        /// the waveform and have the same timing information as the waveform. This method does
        /// no check to ensure the waveforms are of the same subtype. The timestamps are
        /// calculated based on characteristics of the waveform timing. Waveform data is
        /// automatically increased as needed.
        /// </remarks>
        /// <param name="data">The waveform data to append.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The waveform parameter is a null reference (<see langword="null"/> in C#)
        /// </exception>
        public void Append(TData[] data)
        {
            if (data == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("data");
            }

            if (data.Length > 0)
            {
                // Appending raw samples has no time stamps to go with them, so irregular timing is
                // rejected. An empty array returns before this check and never throws.
                if (PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
                {
                    throw ExceptionBuilder.TimingMustBeRegularOrNoneForAppend();
                }

                PrepareAppendCapacity(data.Length);
                AppendNoCapacityCheck(data);
                // SampleCount has already grown, so SampleCount - data.Length is the old count,
                // which is where the new range starts.
                OnChanged(new WaveformChangedEventArgs<TData>(this, SampleCount - data.Length, data.Length));
            }
        }

        private void AppendNoCapacityCheck(TData[] data)
        {
            AppendNoCapacityCheck(data, 0, data.Length);
        }

        private void AppendNoCapacityCheck(TData[] data, int startIndex, int count)
        {
            _complexData.Append(data, startIndex, count);
            // The cached Samples collection is dropped without going through the ComplexData
            // setter. The callers raise OnChanged themselves once they have finished.
            _samples = null;
        }

        private void PrepareAppendCapacity(int numberOfSamples)
        {
            try
            {
                // Checked addition turns an int overflow into NotEnoughWaveformCapacity instead of
                // a wrapped, negative capacity. Growth is to the exact size needed: 10 samples
                // with capacity 10, appending 3, gives capacity 13.
                int newCapacity = checked(SampleCount + numberOfSamples);
                if (newCapacity > _capacity)
                {
                    Capacity = newCapacity;
                }
            }
            catch (OverflowException)
            {
                throw ExceptionBuilder.NotEnoughWaveformCapacity();
            }
        }

        /// <summary>
        /// Appends waveform data to the end of waveforms without changing the waveforms in memory.
        /// </summary>
        /// <remarks>
        /// To append data to a waveform, the data must have the same subtype as items in the
        /// waveform, and the timestamps passed to the method must correspond to the data. This method does no
        /// check to ensure the waveforms are of the same subtype or that the timestamps only increase. Waveform
        /// data is automatically increased as needed.
        /// </remarks>
        /// <param name="data">The waveform data to append.</param>
        /// <param name="timeStamps">The waveform time stamps to associate with the appended waveforms</param>
        /// <exception cref="System.ArgumentNullException">
        /// The waveform parameter is a null reference (<see langword="null"/> in C#)
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The waveform is not configured for irregular timing. Use <see
        /// cref="PrecisionWaveformTiming.CreateWithIrregularInterval(PrecisionDateTime[])"/> to create a
        /// waveform configured for irregular timing.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="data"/> and <paramref name="timeStamps"/> do not have the same sample count.
        /// </exception>
        public void Append(TData[] data, PrecisionDateTime[] timeStamps)
        {
            if (data == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("data");
            }
            if (timeStamps == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("timeStamps");
            }
            // These checks run even for empty arrays. Mismatched lengths or non-irregular timing
            // throw even when nothing would be appended.
            if (data.Length != timeStamps.Length)
            {
                throw ExceptionBuilder.ArrayLengthsNotEqual();
            }
            if (PrecisionTiming.SampleIntervalMode != WaveformSampleIntervalMode.Irregular)
            {
                throw ExceptionBuilder.TimingMustBeIrregular();
            }

            if (data.Length > 0)
            {
                // Capacity is prepared first, then the timing is extended, then the data. The
                // event flags both Data and Timing.
                PrepareAppendCapacity(data.Length);
                // associate timestamps with dt if sample interval mode is irregular.
                PrecisionWaveformTiming newTiming = PrecisionWaveformTiming.CreateWithIrregularInterval(timeStamps);

                _propertyManager.AppendPrecisionTiming(newTiming);

                AppendNoCapacityCheck(data);
                OnChanged(new WaveformChangedEventArgs<TData>(this, SampleCount - data.Length, data.Length, Restricted.WaveformChangeType.Data | Restricted.WaveformChangeType.Timing));
            }
        }

        /// <summary>
        /// Appends waveform data to the end of waveforms without changing the waveforms in memory.
        /// </summary>
        /// <remarks>
        /// To append data to a waveform, the subtype of the items in the
        /// waveform must match and the waveform timings must be the same. This method does no
        /// check to ensure the waveforms are of the same subtype. Waveform data is
        /// automatically increased as needed.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// The waveform parameter is a null reference (<see langword="null"/> in C#)
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The timing does not match. The timing must not contain irregular intervals and
        /// the timings must be identical.
        /// </exception>
        /// <param name="waveform">The waveform to append.</param>
        public void Append(ComplexWaveform<TData> waveform)
        {
            if (waveform == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("waveform");
            }

            // A single waveform goes through the same validate-then-change path as the array
            // overload.
            ComplexWaveform<TData>[] waveforms = { waveform };
            AppendNoCapacityCheck(waveforms);
        }


        /// <summary>
        /// Appends waveform data to the end of waveforms without changing the waveforms in memory.
        /// </summary>
        /// <remarks>
        /// To append data to a waveform, the subtype of the items in the
        /// waveform must match and the waveform timings must be the same. This method does no
        /// check to ensure the waveforms are of the same subtype. Waveform data is
        /// automatically increased as needed.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">
        /// The waveform parameter is a null reference (<see langword="null"/> in C#)
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// One or more timings do not match. All timings must not contain irregular intervals and
        /// the timings must be identical.
        /// </exception>
        /// <param name="waveforms">The waveform to append.</param>
        public void Append(ComplexWaveform<TData>[] waveforms)
        {
            if (waveforms == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("waveforms");
            }

            for (int i = 0; i < waveforms.Length; i++)
            {
                // Every element is checked for null before any change is made.
                if (waveforms[i] == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("waveforms");
                }
            }

            AppendNoCapacityCheck(waveforms);
        }


        private void AppendNoCapacityCheck(ComplexWaveform<TData>[] waveforms)
        {
            //
            // We need to make sure that all waveforms are valid before we can change the
            // original waveform.  So first, sum up all of the sample counts by first
            // verifying the timing and then concatinating the timestamps.
            //

            int originalSampleCount = SampleCount;
            int newSampleCount = SampleCount;
            // The counts are captured before any append. If this waveform appears in the array,
            // its own growth during the second pass cannot change how many samples are taken from
            // it.
            int[] waveformSampleCounts = new int[waveforms.Length];

            // First pass: total the counts and verify every timing before anything is changed, so
            // a bad waveform in the array leaves this waveform untouched.
            for (int i = 0; i < waveforms.Length; ++i)
            {
                ComplexWaveform<TData> waveform = waveforms[i];
                waveformSampleCounts[i] = waveform.SampleCount;
                newSampleCount += waveformSampleCounts[i];

                // The sum is computed without overflow checking, so a total past int.MaxValue
                // wraps negative. Because every count is zero or more, a wrapped total is the only
                // way it can fall below the original count. For example, 2,000,000,000 plus
                // 200,000,000 wraps to a negative value and is rejected here.
                if (newSampleCount < originalSampleCount)
                {
                    throw ExceptionBuilder.NotEnoughWaveformCapacity();
                }
            }

            // The timing check is given the final total, so a regular timing is validated for
            // every sample the waveform will hold after the append.
            VerifyTiming(waveforms, newSampleCount);

            //
            // Ok. At this point the timings have been verified. So it is now safe to
            // change the original waveform.
            //

            int sampleCountDelta = newSampleCount - originalSampleCount;
            // Capacity grows once, for the whole batch, before any data is appended.
            PrepareAppendCapacity(sampleCountDelta);

            bool anyIrregularAppended = false;

            for (int i = 0; i < waveforms.Length; ++i)
            {
                ComplexWaveform<TData> waveform = waveforms[i];
                int waveformSampleCount = waveformSampleCounts[i];

                if (waveformSampleCount > 0)
                {
                    // If anyone has irregular timing, has to have all of them.
                    if (waveform.PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
                    {
                        _propertyManager.AppendPrecisionTiming(waveform.PrecisionTiming);
                        anyIrregularAppended = true;
                    }

                    AnalogData<TData> inputCompleData = waveform.ComplexData;
                    AppendNoCapacityCheck(inputCompleData.GetData(), inputCompleData.StartIndex, waveformSampleCount);
                }

                // Extended properties are merged even from empty waveforms.
                ExtendedProperties.Merge(waveform.ExtendedProperties);
            }

            // No event is raised when nothing was appended. The event covers the range starting at
            // the old end, and the Timing flag is added only when irregular time stamps were
            // appended.
            if (sampleCountDelta > 0)
            {
                WaveformChangeType changeType = WaveformChangeType.Data;
                if (anyIrregularAppended) changeType |= WaveformChangeType.Timing;
                OnChanged(new WaveformChangedEventArgs<TData>(this, originalSampleCount, sampleCountDelta, changeType));
            }
        }

        private void VerifyTiming(ComplexWaveform<TData>[] waveforms, int totalSampleCount)
        {
            foreach (ComplexWaveform<TData> waveform in waveforms)
            {
                VerifyTiming(waveform, totalSampleCount);
            }
        }

        private void VerifyTiming(ComplexWaveform<TData> waveform, int totalSampleCount)
        {
            PrecisionWaveformTiming timingInfo = PrecisionTiming;

            bool isIrregular = timingInfo.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;
            bool isWaveformIrregular = waveform.PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;

            // This waveform and the appended one must agree on whether timing is irregular. An
            // irregular part cannot be joined to regular or None timing, or the other way round.
            if (isIrregular != isWaveformIrregular)
            {
                throw ExceptionBuilder.WaveformTimingDoesNotMatch("waveform");
            }

            if (isIrregular)
            {
                // Irregular time stamps are checked against this waveform's existing time stamps.
                // Regular or None timing is instead checked to still produce valid time stamps for
                // the combined sample count.
                timingInfo.VerifyAppendedTiming(waveform.PrecisionTiming);
            }
            else if (!timingInfo.AllTimeStampsValid(totalSampleCount))
            {
                throw ExceptionBuilder.SampleTimeStampOverflow();
            }
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            return "{0}: SampleCount={1}".FormatWithCurrentCulture(GetType().GetDisplayName(), SampleCount);
        }

        #region Internal IWaveformStorageService Stuff

        internal void OnChanged(WaveformChangedEventArgs<TData> e)
        {
            // Only a change that includes Data invalidates the stored data. Label and Timing
            // changes are forwarded to subscribers without touching the data.
            if ((e.ChangeType & Restricted.WaveformChangeType.Data) == Restricted.WaveformChangeType.Data)
            {
                _complexData.OnChanged();
            }

            // The storage service is created lazily, so the first change raised creates it.
            StorageService.OnChangedInternal(e);
        }

        private InternalStorageService StorageService
        {
            get
            {
                if (_storageService == null)
                {
                    _storageService = new InternalStorageService(this);
                }

                return _storageService;
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Only the two storage service interfaces are provided. Any other service type returns
            // null.
            if ((serviceType == typeof(IComplexWaveformService<TData[]>) ||
                 serviceType == typeof(IComplexWaveformService2<TData>)))
            {
                return StorageService;
            }
            return null;
        }


        private AnalogWaveform<double> CreateDoubleWaveform(double[] data)
        {
            // The new waveform takes the timing, unit description and channel name. Scale mode and
            // extended properties are not copied.
            AnalogWaveform<double> analogWfm = new AnalogWaveform<double>(data);
            analogWfm.PrecisionTiming = this.PrecisionTiming;
            analogWfm.UnitDescription = this.UnitDescription;
            analogWfm.ChannelName = this.ChannelName;
            return analogWfm;
        }

        #region Conversion of ComplexWaveforms to Real Analog Waveforms
        /// <summary>
        /// Get the real component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>Array of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Array conversion is not supported for waveforms of this type.
        /// </exception>
        public double[] GetRealDataArray(bool applyScaling)
        {
            double[] result = null;
            // The scaled path converts every sample to ComplexDouble through ScaleMode. The
            // unscaled path reads the stored components directly.
            if (applyScaling)
            {
                ComplexDouble[] scaledData = this.GetScaledData();
                result = new double[scaledData.Length];
                for (int i = 0; i < scaledData.Length; ++i)
                {
                    result[i] = scaledData[i].Real;
                }
            }
            else
            {
                // Dispatch compares typeof(TData) so that each `as` cast matches the stored type
                // exactly. ComplexInt16 components widen to double.
                if (typeof(TData) == typeof(ComplexDouble))
                {
                    AnalogData<ComplexDouble> data = _complexData as AnalogData<ComplexDouble>;
                    result = new double[data.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Real;
                    }
                }
                else if (typeof(TData) == typeof(ComplexInt16))
                {
                    AnalogData<ComplexInt16> data = _complexData as AnalogData<ComplexInt16>;
                    result = new double[data.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Real;
                    }
                }
                else if (typeof(TData) == typeof(ComplexSingle))
                {
                    AnalogData<ComplexSingle> data = _complexData as AnalogData<ComplexSingle>;
                    result = new double[data.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Real;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get the real component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>An analog waveform of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Waveform conversion is not supported for waveforms of this type.
        /// </exception>
        public AnalogWaveform<double> GetRealDataWaveform(bool applyScaling)
        {
            var wfm = GetRealDataArray(applyScaling);
            return this.CreateDoubleWaveform(wfm);
        }


        /// <summary>
        /// Get the imaginary component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>Array of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Array conversion is not supported for waveforms of this type.
        /// </exception>
        public double[] GetImaginaryDataArray(bool applyScaling)
        {
            double[] result = null;
            if (applyScaling)
            {
                ComplexDouble[] scaledData = this.GetScaledData();
                result = new double[scaledData.Length];
                for (int i = 0; i < scaledData.Length; ++i)
                {
                    result[i] = scaledData[i].Imaginary;
                }
            }
            else
            {
                if (typeof(TData) == typeof(ComplexDouble))
                {
                    AnalogData<ComplexDouble> data = _complexData as AnalogData<ComplexDouble>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Imaginary;
                    }
                }
                else if (typeof(TData) == typeof(ComplexInt16))
                {
                    AnalogData<ComplexInt16> data = _complexData as AnalogData<ComplexInt16>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Imaginary;
                    }
                }
                else if (typeof(TData) == typeof(ComplexSingle))
                {
                    AnalogData<ComplexSingle> data = _complexData as AnalogData<ComplexSingle>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Imaginary;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get the imaginary component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>An analog waveform of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Waveform conversion is not supported for waveforms of this type.
        /// </exception>
        public AnalogWaveform<double> GetImaginaryDataWaveform(bool applyScaling)
        {
            var wfm = GetImaginaryDataArray(applyScaling);
            return this.CreateDoubleWaveform(wfm);
        }

        /// <summary>
        /// Get the magnitude component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>Array of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Array conversion is not supported for waveforms of this type.
        /// </exception>
        public double[] GetMagnitudeDataArray(bool applyScaling)
        {
            // ComplexInt16 is rejected before applyScaling is looked at, so asking for scaled data
            // does not bypass the rule.
            if (typeof(TData) == typeof(ComplexInt16)) 
            {
                throw ExceptionBuilder.ComplexInt16PolarValuesNotSupported();
            }

            double[] result = null;
            if (applyScaling)
            {
                ComplexDouble[] scaledData = this.GetScaledData();
                result = new double[scaledData.Length];
                for (int i = 0; i < scaledData.Length; ++i)
                {
                    result[i] = scaledData[i].Magnitude;
                }
            }
            else
            {
                if (typeof(TData) == typeof(ComplexDouble))
                {
                    AnalogData<ComplexDouble> data = _complexData as AnalogData<ComplexDouble>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Magnitude;
                    }
                }
                else if (typeof(TData) == typeof(ComplexSingle))
                {
                    AnalogData<ComplexSingle> data = _complexData as AnalogData<ComplexSingle>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Magnitude;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get the magnitude component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>An analog waveform of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Waveform conversion is not supported for waveforms of this type.
        /// </exception>
        public AnalogWaveform<double> GetMagnitudeDataWaveform(bool applyScaling)
        {
            var wfm = GetMagnitudeDataArray(applyScaling);
            return this.CreateDoubleWaveform(wfm);
        }


        /// <summary>
        /// Get the phase component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>Array of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Array conversion is not supported for waveforms of this type.
        /// </exception>
        public double[] GetPhaseDataArray(bool applyScaling)
        {
            // As with magnitude, ComplexInt16 is rejected whether or not scaling is asked for.
            if (typeof(TData) == typeof(ComplexInt16))
            {
                throw ExceptionBuilder.ComplexInt16PolarValuesNotSupported();
            }

            double[] result = null;
            if (applyScaling)
            {
                ComplexDouble[] scaledData = this.GetScaledData();
                result = new double[scaledData.Length];
                for (int i = 0; i < scaledData.Length; ++i)
                {
                    result[i] = scaledData[i].Phase;
                }
            }
            else
            {
                if (typeof(TData) == typeof(ComplexDouble))
                {
                    AnalogData<ComplexDouble> data = _complexData as AnalogData<ComplexDouble>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Phase;
                    }
                }
                else if (typeof(TData) == typeof(ComplexSingle))
                {
                    AnalogData<ComplexSingle> data = _complexData as AnalogData<ComplexSingle>;
                    result = new double[_complexData.SampleCount];
                    for (int i = 0; i < result.Length; ++i)
                    {
                        result[i] = data[i].Phase;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get the phase component of the complex waveform.
        /// </summary>
        /// <param name="applyScaling">Specifies whether to apply scaling.</param>
        /// <returns>An analog waveform of type double</returns>
        /// <exception cref="System.ArgumentException">
        /// Waveform conversion is not supported for waveforms of this type.
        /// </exception>
        public AnalogWaveform<double> GetPhaseDataWaveform(bool applyScaling)
        {
            var wfm = GetPhaseDataArray(applyScaling);
            return this.CreateDoubleWaveform(wfm);
        }
        #endregion
        #region Private helper classes
        private class InternalStorageService : IComplexWaveformService2<TData>, IComplexWaveformService<TData[]>
        {
            private readonly ComplexWaveform<TData> _waveform;

            public InternalStorageService(ComplexWaveform<TData> waveform)
            {
                _waveform = waveform;
            }

            #region IComplexWaveformService Members

            public void LoadData(TData[] data)
            {
                // A null array gets a length of 0 here only so the call can be built. The inner
                // LoadData still throws ArgumentNull for it.
                LoadData(data, 0, (data ?? ComplexWaveform<TData>.EmptyData).Length);
            }

            public void LoadData(TData[] data, int sampleIndex, int sampleCount)
            {
                LoadData(data, sampleIndex, sampleCount, true);
            }

            public void LoadDataNoChangedEvent(TData[] data)
            {
                LoadDataNoChangedEvent(data, 0, (data ?? ComplexWaveform<TData>.EmptyData).Length);
            }

            public void LoadDataNoChangedEvent(TData[] data, int sampleIndex, int sampleCount)
            {
                LoadData(data, sampleIndex, sampleCount, false);
            }

            private void LoadData(TData[] data, int sampleIndex, int sampleCount, bool raiseChangedEvent)
            {
                if (data == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("data");
                }

                if (sampleIndex < 0)
                {
                    throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
                }

                if (sampleCount < 0)
                {
                    throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
                }

                if (sampleIndex + sampleCount > data.Length)
                {
                    throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "sampleCount", "samples", "data");
                }

                // The ComplexData setter marks the old data as changed and drops Samples.
                _waveform.ComplexData = new AnalogData<TData>(data, sampleIndex, sampleCount);
                // Capacity becomes exactly the loaded sample count, even when the supplied array
                // is longer.
                _waveform._capacity = sampleCount;
                if (raiseChangedEvent == true)
                {
                    // With one notify, the whole array is replaced with the new one.
                    // -> It doesn't matter where the new elements were copied to.
                    _waveform.OnChanged(new WaveformChangedEventArgs<TData>(_waveform, 0, sampleCount));
                }
            }

            public void SetTimingNoChangedEvent(PrecisionWaveformTiming timing)
            {
                _waveform.SetPrecisionTiming(timing, false);
            }

            public ArraySegment<TData> RequestBuffer(int requestedSize)
            {
                // When capacity is too small, a fresh array of exactly requestedSize is allocated,
                // and the previous samples are not carried over. Otherwise the existing array is
                // reused with a new window from the same start index. For example, capacity 100
                // with 40 samples and a request for 60 gives the same array viewed as 60 samples.
                // No changed event is raised here.
                if (_waveform._capacity < requestedSize)
                {
                    _waveform._capacity = requestedSize;
                    _waveform.ComplexData = new AnalogData<TData>(new TData[requestedSize], 0, requestedSize);
                }
                else
                {
                    if (requestedSize != _waveform.ComplexData.SampleCount)
                    {
                        _waveform.ComplexData =
                            new AnalogData<TData>(_waveform.ComplexData.GetData(), _waveform.ComplexData.StartIndex,
                                                  requestedSize);
                    }
                }

                return GetBuffer();
            }


            public ArraySegment<TData> GetBuffer()
            {
                // The segment exposes the live storage, so writes through it change the waveform
                // directly. Callers announce such writes through OnChanged or InvalidateData.
                return new ArraySegment<TData>(_waveform.ComplexData.GetData(), _waveform.ComplexData.StartIndex,
                                               _waveform.ComplexData.SampleCount);
            }

            public int Capacity
            {
                get { return _waveform._capacity; }
            }

            #endregion

            /// <summary>
            /// An event that is raised after an operation has updated values in the
            /// waveform (delete/insert/...)
            /// </summary>
            /// <remarks>
            /// This is basically an internal version of WaveformChanged. This is necessary since
            /// this type is internal, and thus can only have an internal event. That event
            /// needs to get translated to a public type so product teams can listen to the waveform
            /// changed events, even if they are not using this class directly.</remarks>
            public event EventHandler<WaveformChangedEventArgs<TData>> Changed
            {
                add
                {
                    EventHandler<WaveformChangedEventArgs<TData>> oldValue;
                    EventHandler<WaveformChangedEventArgs<TData>> invocationList = _changed;
                    // Lock-free add: if another thread changed _changed between the read and the
                    // exchange, the loop retries with the newer list, so no handler is lost.
                    do
                    {
                        oldValue = invocationList;
                        EventHandler<WaveformChangedEventArgs<TData>> newValue = (EventHandler<WaveformChangedEventArgs<TData>>)Delegate.Combine(oldValue, value);
                        invocationList = Interlocked.CompareExchange(ref _changed, newValue, oldValue);
                    } while (invocationList != oldValue);
                }
                remove
                {
                    EventHandler<WaveformChangedEventArgs<TData>> oldValue;
                    EventHandler<WaveformChangedEventArgs<TData>> invocationList = _changed;
                    // Removal uses the same compare-exchange retry as add.
                    do
                    {
                        oldValue = invocationList;
                        EventHandler<WaveformChangedEventArgs<TData>> newValue = (EventHandler<WaveformChangedEventArgs<TData>>)Delegate.Remove(oldValue, value);
                        invocationList = Interlocked.CompareExchange(ref _changed, newValue, oldValue);
                    } while (invocationList != oldValue);
                }
            }

            private EventHandler<WaveformChangedEventArgs<TData>> _changed;

            #region IWaveformStorageService Members

            public void OnChanged(int sampleIndex, int sampleCount, Restricted.WaveformChangeType changeType)
            {
                WaveformChangedEventArgs<TData> args = new WaveformChangedEventArgs<TData>(_waveform, sampleIndex, sampleCount, changeType);
                OnChanged(args);
            }

            public void OnChanged(WaveformChangedEventArgs<TData> e)
            {
                if (e == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("e");
                }
                // Routed through the waveform so a Data change invalidates the stored data before
                // subscribers are notified.
                _waveform.OnChanged(e);
            }

            public void OnChangedInternal(WaveformChangedEventArgs<TData> e)
            {
                if (e == null)
                {
                    throw ExceptionBuilderBase.ArgumentNull("e");
                }
                if (_changed != null)
                {
                    // Subscribers receive the storage service, not the waveform, as the sender.
                    _changed(this, e);
                }
            }

            /// <summary>
            /// Notification that external data has been updated and that
            /// the waveform must receive a new analog data instance.
            /// </summary>
            public void InvalidateData()
            {
                // Marks the data as changed without raising any event.
                _waveform._complexData.OnChanged();
            }

            #endregion
        }
        #endregion
    }
    #endregion
}
