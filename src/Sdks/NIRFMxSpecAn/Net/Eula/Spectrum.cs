using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace NationalInstruments
{
    /// <summary>
    /// Represents a spectrum as an array of samples and information about the spectrum.
    /// </summary>
    /// <typeparam name="TData">The type of the spectrum samples.</typeparam>
    [Serializable]
    [DebuggerDisplay("Samples={SampleCount}")]
    public sealed class Spectrum<TData> : IServiceProvider, ICloneable, ISerializable
    {
        #region Private Member Variables

        /// <summary>
        /// These names are the serialization keys. Changing one makes previously serialized spectra
        /// unreadable.
        /// </summary>
        private const string AnalogDataKey = "AnalogData";
        private const string ExtendedPropertiesKey = "ExtendedProperties";
        private const string CapacityKey = "Capacity";
        private const string StartFrequencyKey = "StartFrequency";
        private const string FrequencyIncrementKey = "FrequencyIncrement";

        private const string DefaultPropertyChannelName = "";
        private const string DefaultPropertyUnitDescription = "";

        private AnalogData<TData> _analogData;
        private int _capacity;
        private double _startFrequency;
        private double _frequencyIncrement;

        private InternalStorageService _storageService;
        private ExtendedPropertyDictionary _extendedProperties;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Spectrum class with the given sample count.
        /// </summary>
        /// <param name="sampleCount">The number of samples in the spectrum.</param>
        public Spectrum(int sampleCount)
        {
            // Ensure the specified sample type has a supported marshaling algorithm.
            if (!WaveformUtility.IsValidSpectrumSampleType(typeof(TData)))
                throw ExceptionBuilder.InvalidSpectrumType("TData", typeof(TData).ToString());

            // Verify the sample count is valid.
            if (sampleCount < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");

            _analogData = new AnalogData<TData>(sampleCount);
            _capacity = sampleCount;
            ResetProperties();
        }

        /// <summary>
        /// Initializes a new instance of the Spectrum class with the given sample count
        /// and capacity.
        /// </summary>
        /// <param name="sampleCount">The number of samples in the spectrum.</param>
        /// <param name="capacity">The capacity of the wavefrom, in samples.</param>
        public Spectrum(int sampleCount, int capacity)
        {
            // Ensure the specified sample type has a supported marshaling algorithm.
            if (!WaveformUtility.IsValidSpectrumSampleType(typeof(TData)))
                throw ExceptionBuilder.InvalidSpectrumType("TData", typeof(TData).ToString());

            // Validate the sample count and capacity.
            if (sampleCount < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            // Both counts must be non-negative and capacity at least sampleCount. For example, (5,
            // 3) throws, while (5, 5) is allowed.
            if (capacity < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("capacity");
            if (capacity < sampleCount)
                throw ExceptionBuilder.CapacityLessThanNumberOfSpectrumSamples("capacity");

            _analogData = new AnalogData<TData>(sampleCount, capacity);
            _capacity = capacity;
            ResetProperties();
        }

        internal Spectrum(TData[] array)
        {
            // Ensure the specified sample type has a supported marshaling algorithm.
            if (!WaveformUtility.IsValidSpectrumSampleType(typeof(TData)))
                throw ExceptionBuilder.InvalidSpectrumType("TData", typeof(TData).ToString());

            // The array is verified before its Length is read.
            WaveformUtility.VerifyArray1D(array);
            _analogData = new AnalogData<TData>(array, 0, array.Length);
            _capacity = array.Length;

            ResetProperties();
        }

        internal void ResetProperties()
        {
            _startFrequency = 0.0;
            _frequencyIncrement = 0.0;
            InitDefaultProperties();
        }

        private void InitDefaultProperties()
        {
            // A new dictionary replaces any existing one, so every extended property set earlier
            // is discarded.
            _extendedProperties = new ExtendedPropertyDictionary
            {
                { "NI_ChannelName", DefaultPropertyChannelName},
                { "NI_UnitDescription", DefaultPropertyUnitDescription}
            };
        }

        /// <summary>
        /// Initializes a new instance of the Spectrum class during serialization or deserialization.
        /// </summary>
        private Spectrum(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilder.ArgumentNull("info");

            _analogData = (AnalogData<TData>)info.GetValue(AnalogDataKey, typeof(AnalogData<TData>));
            // Capacity is taken from the restored sample count, so after a round trip Capacity
            // equals SampleCount. The value stored under CapacityKey is not read back here.
            _capacity = _analogData.SampleCount;
            _startFrequency = info.GetDouble(StartFrequencyKey);
            _frequencyIncrement = info.GetDouble(FrequencyIncrementKey);

            // A missing dictionary is replaced with an empty one, so ExtendedProperties is never
            // null after deserialization. The two default keys that ResetProperties adds are not
            // added here.
            _extendedProperties = (ExtendedPropertyDictionary)info.GetValue(ExtendedPropertiesKey, typeof(ExtendedPropertyDictionary)) ?? new ExtendedPropertyDictionary();
        }

        #endregion

        #region ISerializable Methods

        /// <summary>
        /// Gets the object data for serialization.
        /// </summary>
        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilder.ArgumentNull("info");

            info.AddValue(AnalogDataKey, _analogData);
            info.AddValue(CapacityKey, _capacity);
            info.AddValue(StartFrequencyKey, _startFrequency);
            info.AddValue(FrequencyIncrementKey, _frequencyIncrement);
            info.AddValue(ExtendedPropertiesKey, _extendedProperties);
        }

        #endregion

        #region Internal Public Properties

        internal AnalogData<TData> AnalogData
        {
            get { return _analogData; }
            private set
            {
                if (value == null)
                    throw ExceptionBuilder.ArgumentNull("value");

                // The outgoing instance is notified while it is still reachable; after the
                // assignment it no longer can be from here. Constructors, Clone and the
                // deserializing constructor write _analogData directly and skip this notification.
                _analogData.OnChanged();
                _analogData = value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the buffer of samples in the <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <remarks>
        /// Modification of the samples in the <see cref="NationalInstruments.DataInfrastructure.Buffer{TData}"/> is prohibeted.
        /// </remarks>
        public DataInfrastructure.Buffer<TData> Samples
        {
            // This returns the shared, non-copied buffer.
            get { return GetBuffer(false); }
        }

        /// <summary>
        /// Gets the number of samples in the <see cref="Spectrum{TData}"/>.
        /// </summary>
        public int SampleCount
        {
            get { return _analogData.SampleCount; }
        }

        /// <summary>
        /// Gets the type of the data in the spectrum.
        /// </summary>
        public Type DataType
        {
            get { return typeof(TData); }
        }

        /// <summary>
        /// Gets or sets the channel name for this <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <remarks>
        /// The channel name is typically set by instruments, but may be set manually if desired.
        /// </remarks>
        public string ChannelName
        {
            get
            {
                return WaveformUtility.GetExtendedStringProperty(
                    ExtendedProperties, "NI_ChannelName");
            }
            set
            {
                if (value == null)
                    throw ExceptionBuilder.ArgumentNull("value");

                // A Label change event is raised only when the name actually differs. Setting the
                // same name is silent.
                if (!ChannelName.Equals(value))
                {
                    WaveformUtility.SetExtendedStringProperty(
                        ExtendedProperties, "NI_ChannelName", value, DefaultPropertyChannelName);
                    OnChanged(new SpectrumChangedEventArgs<TData>(this, SpectrumChangeType.Label));
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit description for this <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <remarks>
        /// The unit description is typically set by instruments, but may be set manually if desired.
        /// </remarks>
        public string UnitDescription
        {
            get
            {
                return WaveformUtility.GetExtendedStringProperty(
                    ExtendedProperties, "NI_UnitDescription");
            }
            set
            {
                if (value == null)
                    throw ExceptionBuilder.ArgumentNull("value");

                // Unlike ChannelName, this setter raises no changed event.
                WaveformUtility.SetExtendedStringProperty(
                    ExtendedProperties, "NI_UnitDescription", value, DefaultPropertyUnitDescription);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new instance of the <see cref="Spectrum{TData}"/> from one dimensional array.
        /// </summary>
        /// <param name="array">The one dimensional array to use as the spectrum's samples.</param>
        public static Spectrum<TData> FromArray1D(TData[] array)
        {
            if (array == null)
                throw ExceptionBuilder.ArgumentNull("array");

            // The copy means the caller's array itself is never handed to the internal
            // constructor.
            var copy = new TData[array.Length];
            System.Array.Copy(array, copy, array.Length);

            return new Spectrum<TData>(copy);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Spectrum{T}"/> from two dimensional array.
        /// </summary>
        /// <param name="array">The two dimensional array to use as the spectrum's samples.</param>
        /// <returns>Returns a array of spectrums.</returns>
        public static Spectrum<TData>[] FromArray2D(TData[,] array)
        {
            if (array == null)
                throw ExceptionBuilder.ArgumentNull("array");

            int rows = array.GetLength(0);
            int cols = array.GetLength(1);

            var spectrums = new Spectrum<TData>[rows];

            for (int i = 0; i < rows; i++)
            {
                // Each row gets its own array. A 0-row input returns an empty array, and 0 columns
                // give empty spectra.
                var row = new TData[cols];

                for (int j = 0; j < cols; j++)
                    row[j] = array[i, j];

                spectrums[i] = new Spectrum<TData>(row);
            }

            return spectrums;
        }

        /// <summary>
        /// Copies the spectrum samples from the source to the destination.
        /// </summary>
        /// <param name="source">The source spectrum.</param>
        /// <param name="destination">The destination spectrum.</param>
        /// <param name="sampleCount">The number of samples to copy from the source.</param>
        public static void CopySamples(Spectrum<TData> source, Spectrum<TData> destination, int sampleCount)
        {
            CopySamples(source, 0, destination, 0, sampleCount);
        }

        /// <summary>
        /// Copies the spectrum samples from the source starting at the specified source 
        /// index to the destination writing starting at the destination index.
        /// </summary>
        /// <param name="source">The source spectrum.</param>
        /// <param name="sourceSampleIndex">The index of the source spectrum to begin copying from.</param>
        /// <param name="destination">The destination spectrum.</param>
        /// <param name="destinationSampleIndex">The index of the destination spectrum to begin writing to.</param>
        /// <param name="sampleCount">The number of samples to copy from the source.</param>
        public static void CopySamples(Spectrum<TData> source, int sourceSampleIndex,
                                       Spectrum<TData> destination, int destinationSampleIndex, int sampleCount)
        {

            if (source == null)
                throw ExceptionBuilder.ArgumentNull("source");

            if (destination == null)
                throw ExceptionBuilder.ArgumentNull("destination");

            if (sourceSampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sourceSampleIndex");

            if (destinationSampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("destinationSampleIndex");

            if (sampleCount < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");

            // Ranges are checked against SampleCount, not Capacity, so unused capacity cannot be
            // written through this method.
            if (sourceSampleIndex + sampleCount > source.SampleCount)
                throw ExceptionBuilder.ArrayCapacityOverflow(
                    "sourceSampleIndex", "sampleCount", "samples", "source");

            if (destinationSampleIndex + sampleCount > destination.SampleCount)
                throw ExceptionBuilder.ArrayCapacityOverflow(
                    "destinationSampleIndex", "sampleCount", "samples", "destination");

            AnalogData<TData>.Copy(source._analogData, sourceSampleIndex,
                                   destination._analogData, destinationSampleIndex, sampleCount);
            // Copy still runs for a zero count, but no event is raised when nothing changed.
            if (sampleCount > 0)
                destination.OnChanged(new SpectrumChangedEventArgs<TData>(destination, destinationSampleIndex, sampleCount));
        }

        /// <summary>
        /// Gets the spectrum samples as a one dimensional array.
        /// </summary>
        /// <returns>An array of the spectrum's samples.</returns>
        public TData[] GetData()
        {
            // Samples are copied into a new AnalogData sized to SampleCount, rather than exposing
            // the backing array.
            AnalogData<TData> ad = new AnalogData<TData>(_analogData.SampleCount);
            AnalogData<TData>.Copy(_analogData, ad, ad.SampleCount);
            return ad.GetData();
        }

        /// <summary>
        /// Gets a given number of the spectrum samples starting at the specified index, as a one dimensional array.
        /// </summary>
        /// <param name="sampleIndex">The zero-based inclusive beginning sample index.</param>
        /// <param name="count">The number of samples to return.</param>
        /// <returns>An array of the spectrum's samples.</returns>
        public TData[] GetData(int sampleIndex, int count)
        {
            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (sampleIndex + count > SampleCount)
                throw ExceptionBuilder.ArrayCapacityOverflow(
                    "sampleIndex", "count", "samples");

            AnalogData<TData> ad = new AnalogData<TData>(count);
            AnalogData<TData>.Copy(_analogData, sampleIndex, ad, 0, ad.SampleCount);

            return ad.GetData();
        }

        /// <summary>
        /// Gets a given number of the spectrum samples starting at the specified index, as a one dimensional array.
        /// </summary>
        /// <param name="sampleIndex">The zero-based inclusive beginning sample index.</param>
        /// <param name="count">The number of samples to return.</param>
        /// <param name="buffer">The array to copy the samples into.</param>
        /// <param name="arrayIndex">The zero-based starting position of the destination array.</param>
        public void GetData(int sampleIndex, int count, TData[] buffer, int arrayIndex)
        {
            if (buffer == null)
                throw ExceptionBuilder.ArgumentNull("buffer");

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("count");

            if (arrayIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("arrayIndex");

            if (sampleIndex + count > SampleCount)
                throw ExceptionBuilder.ArrayCapacityOverflow(
                    "sampleIndex", "count", "samples");

            if (arrayIndex + count > buffer.Length)
                throw ExceptionBuilder.BufferOverflow(
                    "arrayIndex", "count", "buffer");

            // The caller's whole array is wrapped so that Copy can write starting at arrayIndex.
            // No event is raised because the spectrum is only read.
            AnalogData<TData> ad = new AnalogData<TData>(buffer, 0, buffer.Length);
            AnalogData<TData>.Copy(_analogData, sampleIndex, ad, arrayIndex, count);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones the instance of <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <returns><see cref="Spectrum{TData}"/> clone</returns>
        public Spectrum<TData> Clone()
        {
            // Construct
            Spectrum<TData> spectrum = new Spectrum<TData>(SampleCount);

            // Copy fields
            spectrum._analogData = _analogData.Clone();
            // The clone gets its own dictionary object, replacing the one its constructor created.
            spectrum._extendedProperties = _extendedProperties.Clone();
            // The clone's capacity is its sample count, not the source's Capacity.
            spectrum._capacity = spectrum._analogData.SampleCount;
            spectrum._startFrequency = _startFrequency;
            spectrum._frequencyIncrement = _frequencyIncrement;

            return spectrum;
        }

        /// <summary>
        /// This is the explicit interface form, delegating to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        { return Clone(); }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the collection of extended properties for the <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <remarks>
        /// Extended properties provide a way to specify information that cannot 
        /// be specified with the strongly-typed properties off the specific spectrum type.
        /// </remarks>
        public ExtendedPropertyDictionary ExtendedProperties
        {
            get { return _extendedProperties; }
        }

        /// <summary>
        /// Gets the buffer of samples for the <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <param name="copy">A value indicating whether or not to 
        /// return a reference or a copy of the samples.</param>
        /// <remarks>
        /// Modification of the samples in the <see cref="NationalInstruments.DataInfrastructure.Buffer{TData}"/> is prohibeted.
        /// </remarks>
        /// <returns>A <see cref="NationalInstruments.DataInfrastructure.Buffer{TData}"/> containing the spectrum's information.</returns>
        public DataInfrastructure.Buffer<TData> GetBuffer(bool copy)
        {
            // The buffer carries the current unit description and extended properties along with
            // the samples.
            return _analogData.CreateBuffer(copy, UnitDescription, ExtendedProperties);
        }

        /// <summary>
        /// Gets the buffer of samples for the <see cref="Spectrum{TData}"/>.
        /// </summary>
        /// <remarks>
        /// Modification of the samples in the <see cref="NationalInstruments.DataInfrastructure.Buffer{TData}"/> is permitted.
        /// </remarks>
        /// <returns>A <see cref="NationalInstruments.DataInfrastructure.WritableBuffer{TData}"/> containing the Spectrum's information.</returns>
        public NationalInstruments.DataInfrastructure.WritableBuffer<TData> GetWritableBuffer()
        {
            return _analogData.CreateWritableBuffer(UnitDescription, ExtendedProperties);
        }

        /// <summary>
        /// Gets and sets the allocated capacity of the spectrum's sample array.
        /// </summary>
        /// <remarks>
        /// The Append method used to add data to a <see cref="Spectrum{TData}"/>. If the capacity
        /// of the array is not large enough to accept the new sample, automatic re-allocation occurs, which consumes processor time.
        /// Specifying Capacity helps to limit the number of allocations needed
        /// by the repeated calls to Append.
        /// </remarks>
        public int Capacity
        {
            get { return _capacity; }
            set
            {
                if (value < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero("value");

                if (value < SampleCount)
                    throw ExceptionBuilder.CapacityLessThanNumberOfSpectrumSamples("value");

                // Setting the current capacity again is a no-op and allocates nothing. No changed
                // event is raised either way.
                if (value != _capacity)
                {
                    // The new array is allocated at the full capacity, while the view covers only
                    // the existing samples. For example, 10 samples and a Capacity of 32 give a
                    // 32-slot array holding 10 samples.
                    AnalogData<TData> ad = new AnalogData<TData>(
                        new TData[value], 0, _analogData.SampleCount);

                    AnalogData<TData>.Copy(_analogData, 0, ad, 0, _analogData.SampleCount);
                    // This assigns through the property so that the outgoing AnalogData gets its
                    // OnChanged call before it is dropped.
                    AnalogData = ad;
                    _capacity = value;
                }
            }
        }

        /// <summary>
        /// Appends the spectrum with the specified array.
        /// </summary>
        /// <param name="data">A one dimensional array with samples.</param>
        public void Append(TData[] data)
        {
            if (data == null)
                throw ExceptionBuilder.ArgumentNull("data");

            if (data.Length > 0)
            {
                int writeSize = data.Length;

                // Capacity must be ensured before AppendSamples, which writes without growing.
                EnsureCapacity(writeSize);
                AppendSamples(data);
                // The start index is computed after the append. For example, 10 samples plus 4
                // appended report index 10 and count 4.
                OnChanged(new SpectrumChangedEventArgs<TData>(this, SampleCount - writeSize, writeSize));
            }
        }

        private void AppendSamples(TData[] data)
        {
            AppendSamples(data, 0, data.Length);
        }

        /// <summary>
        /// Internal append doesn't modify the Start or Dt of a waveform.  It doesn't ensure capacity either.
        /// </summary>
        private void AppendSamples(TData[] data, int startIndex, int sampleCount)
        {
            _analogData.Append(data, startIndex, sampleCount);
        }

        private void EnsureCapacity(int samplesToAppend)
        {
            try
            {
                // The sum is checked so that an overflow becomes NotEnoughSpectrumCapacity rather
                // than a negative size. Growth is to exactly the needed size, with no extra room.
                // For example, 10 samples with Capacity 12 plus 5 appended sets Capacity to 15.
                // Repeated appends therefore reallocate each time unless Capacity was raised
                // beforehand.
                if (checked(SampleCount + samplesToAppend) > _capacity)
                    Capacity = checked(SampleCount + samplesToAppend);
            }
            catch (OverflowException)
            {
                // Not enough capacity
                throw ExceptionBuilder.NotEnoughSpectrumCapacity();
            }
        }

        /// <summary>
        /// Appends the spectrum spectrun with another spectrum.
        /// </summary>
        /// <param name="spectrum">A spectrum object.</param>
        public void Append(Spectrum<TData> spectrum)
        {
            if (spectrum == null)
                throw ExceptionBuilder.ArgumentNull("spectrum");

            // Call the multiple wave method to do the append.
            AppendSpectrums(new Spectrum<TData>[]
                                 {
                                     spectrum
                                 });
        }

        /// <summary>
        /// Appends the spectrum with an array of spectrums.  The spectrums are
        /// appended in the order in which they appear in the array.
        /// </summary>
        /// <param name="spectrums">An array of Spectrums.</param>
        public void Append(Spectrum<TData>[] spectrums)
        {
            if (spectrums == null)
                throw ExceptionBuilder.ArgumentNull("spectrums");

            for (int i = 0; i < spectrums.Length; i++)
                if (spectrums[i] == null)
                    throw ExceptionBuilder.ArgumentNull("spectrums");

            AppendSpectrums(spectrums);
        }

        private void AppendSpectrums(Spectrum<TData>[] spectrums)
        {
            // Counts are captured before anything is written, and capacity is grown once for the
            // total. That way a failure from a too-large total leaves this spectrum unchanged.
            int preSpectrumSampleCount = SampleCount;
            int runningCount = SampleCount;
            int[] sampleCounts = new int[spectrums.Length];

            // Pre-determine how many samples will be added.
            for (int i = 0; i < spectrums.Length; i++)
            {
                Spectrum<TData> spectrum = spectrums[i];
                sampleCounts[i] = spectrum.SampleCount;

                runningCount += sampleCounts[i];

                // Fail if the sum ever wraps.
                if (runningCount < preSpectrumSampleCount)
                    throw ExceptionBuilder.NotEnoughWaveformCapacity();
            }

            int totalToWrite = runningCount - preSpectrumSampleCount;
            // AppendSamples does not grow storage, so the whole total must fit before the copy
            // loop starts.
            EnsureCapacity(totalToWrite);

            for (int i = 0; i < spectrums.Length; i++)
            {
                Spectrum<TData> spectrum = spectrums[i];

                int sampleCount = sampleCounts[i];
                if (sampleCount > 0)
                    AppendSamples(spectrum.AnalogData.GetData(), spectrum.AnalogData.StartIndex, sampleCount);

                // append extended properties
                ExtendedProperties.Merge(spectrum.ExtendedProperties);
            }

            // Raise event only if it changed
            if (totalToWrite > 0)
                OnChanged(new SpectrumChangedEventArgs<TData>(this, preSpectrumSampleCount, totalToWrite));
        }

        /// <summary>
        /// Gets or sets the start frequency of the spectrum is the first x axis coordinate on
        /// which the spectrum was acquired or generated.
        /// </summary>
        public double StartFrequency
        {
            get { return _startFrequency; }
            set { SetStartFrequency(value, true); }
        }

        internal void SetStartFrequency(double startFrequency, bool raiseChangedEvent)
        {
            // Infinity and NaN are rejected, while negative start frequencies are allowed.
            // Assigning the current value raises no event.
            if (double.IsInfinity(startFrequency))
                throw ExceptionBuilder.ArgumentOutOfRangeInfinity("value");
            else if (double.IsNaN(startFrequency))
                throw ExceptionBuilder.ArgumentOutOfRangeNaN("value");
            else if (!_startFrequency.Equals(startFrequency))
            {
                _startFrequency = startFrequency;

                if (raiseChangedEvent)
                    OnChanged(new SpectrumChangedEventArgs<TData>(this, 
                        SpectrumChangeType.Frequency));
            }
        }

        /// <summary>
        /// Gets or sets the frequency Increment is the spacing between frequency bins of the spectrum.
        /// </summary>
        public double FrequencyIncrement
        {
            get { return _frequencyIncrement; }
            set { SetFrequencyIncrement(value, true); }
        }

        internal void SetFrequencyIncrement(double frequencyIncrement, bool raiseChangedEvent)
        {
            if (double.IsInfinity(frequencyIncrement))
                throw ExceptionBuilder.ArgumentOutOfRangeInfinity("value");
            else if (double.IsNaN(frequencyIncrement))
                throw ExceptionBuilder.ArgumentOutOfRangeNaN("value");
            else if (frequencyIncrement < 0)
                throw ExceptionBuilder.ArgumentLessThanZero("value");
            else if (!_frequencyIncrement.Equals(frequencyIncrement))
            {
                _frequencyIncrement = frequencyIncrement;

                if (raiseChangedEvent)
                    OnChanged(new SpectrumChangedEventArgs<TData>(this,
                        SpectrumChangeType.Frequency));
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this <see cref="Spectrum{TData}"/>.
        /// </summary>
        public override string ToString()
        {
            string name = GetType().Name;
            string fullname = GetType().ToString();
            // This appends the generic argument part. For example, Spectrum<double> with 5 samples
            // gives "Spectrum`1[System.Double]: SampleCount=5".
            if (fullname.Contains("["))
                name += fullname.Substring(fullname.IndexOf("[", StringComparison.Ordinal));

            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0}: SampleCount={1}",
                name,
                SampleCount
           );
        }

        #endregion

        #region Private methods

        internal void OnChanged(SpectrumChangedEventArgs<TData> e)
        {
            // Only changes flagged as Data notify the AnalogData. Label and Frequency changes skip
            // it.
            if ((e.ChangeType & SpectrumChangeType.Data) == SpectrumChangeType.Data)
                _analogData.OnChanged();

            // Always call the storage service even if there are no listeners to
            // allow the storage service to implement caching.
            StorageService.OnChangedInternal(e);
        }

        InternalStorageService StorageService
        {
            get
            {
                // The service is created on first use, either when a change is raised or when
                // GetService is called.
                if (_storageService == null)
                    _storageService = new InternalStorageService(this);

                return _storageService;
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Only ISpectrumService<TData> is served; any other type yields null.
            if (serviceType == typeof(ISpectrumService<TData>))
            {
                return StorageService;
            }

            return null;
        }

        #endregion

        #region Internal Storage Implementation

        class InternalStorageService : ISpectrumService<TData>
        {
            readonly Spectrum<TData> _spectrum;

            public InternalStorageService(Spectrum<TData> spectrum)
            {
                _spectrum = spectrum;
            }

            #region ISpectrumService<TData> Members

            public void LoadData(TData[] data)
            { LoadData(data, 0, (data ?? EmptyData).Length); }

            public void LoadData(TData[] data, int sampleIndex, int sampleCount)
            { LoadDataInternal(data, sampleIndex, sampleCount, true); }

            public void LoadDataNoChangedEvent(TData[] data)
            { LoadDataNoChangedEvent(data, 0, (data ?? EmptyData).Length); }

            public void LoadDataNoChangedEvent(TData[] data, int sampleIndex, int sampleCount)
            { LoadDataInternal(data, sampleIndex, sampleCount, false); }

            void LoadDataInternal(TData[] data, int sampleIndex, int sampleCount, bool raiseChangedEvent)
            {
                if (data == null)
                    throw ExceptionBuilder.ArgumentNull("data");

                if (sampleIndex < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");

                if (sampleCount < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");

                if (sampleIndex + sampleCount > data.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "sampleCount",
                        "samples", "data");

                // The caller's array becomes the backing storage through the property, so the old
                // data is notified. Capacity is set to sampleCount even when data is longer.
                _spectrum.AnalogData = new AnalogData<TData>(data, sampleIndex, sampleCount);
                _spectrum._capacity = sampleCount;

                if (raiseChangedEvent)
                    _spectrum.OnChanged(new SpectrumChangedEventArgs<TData>(
                        _spectrum, 0, sampleCount));
            }

            public void SetStartFrequencyNoChangedEvent(double startFrequency)
            { _spectrum.SetStartFrequency(startFrequency, false); }

            public void SetFrequencyIncrementNoChangedEvent(double frequencyIncrement)
            { _spectrum.SetFrequencyIncrement(frequencyIncrement, false); }

            public ArraySegment<TData> RequestBuffer(int requestedSize)
            {
                // When growing, a new array of exactly requestedSize is allocated and existing
                // samples are not copied into it. For example, a Capacity of 100 and a request of
                // 200 give a fresh 200-slot array.
                if (_spectrum._capacity < requestedSize)
                {
                    _spectrum._capacity = requestedSize;
                    _spectrum.AnalogData = new AnalogData<TData>(new TData[requestedSize], 0, requestedSize);
                }
                else if (requestedSize != _spectrum.AnalogData.SampleCount)
                {
                    _spectrum.AnalogData = new AnalogData<TData>(_spectrum.AnalogData.GetData(), _spectrum.AnalogData.StartIndex, requestedSize);
                }
                return GetBuffer();
            }

            public ArraySegment<TData> GetBuffer()
            { return new ArraySegment<TData>(_spectrum.AnalogData.GetData(), _spectrum.AnalogData.StartIndex, _spectrum.AnalogData.SampleCount); }

            public int Capacity
            { get { return _spectrum._capacity; } }

            public event EventHandler<SpectrumChangedEventArgs<TData>> Changed;

            public void OnChanged(int sampleIndex, int sampleCount, SpectrumChangeType changeType)
            {
                SpectrumChangedEventArgs<TData> e = new SpectrumChangedEventArgs<TData>(
                    _spectrum, sampleIndex, sampleCount, changeType);
                OnChanged(e);
            }

            public void OnChanged(SpectrumChangedEventArgs<TData> e)
            {
                if (e == null)
                    throw ExceptionBuilder.ArgumentNull("e");

                _spectrum.OnChanged(e);
            }

            public void OnChangedInternal(SpectrumChangedEventArgs<TData> e)
            {
                if (e == null)
                    throw ExceptionBuilder.ArgumentNull("e");

                // The sender passed to handlers is this service, not the spectrum.
                if (Changed != null)
                    Changed(this, e);
            }

            /// <summary>
            /// This notifies the AnalogData without raising Changed.
            /// </summary>
            public void InvalidateData() => _spectrum._analogData.OnChanged();

            #endregion
        }

        /// <summary>
        /// Used only to supply a zero length when a null array is passed to LoadData.
        /// </summary>
        static TData[] EmptyData
        { get { return EnumerableExtensions.EmptyArray<TData>(); } }

        #endregion
    }
}
