using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
	/// <summary>Represents an analog data with one dimension.</summary>
	/// <typeparam name="TData">The type of data the waveform manages.</typeparam>
	[Serializable]
	[DebuggerDisplay("Samples={SampleCount}")]
	public sealed class AnalogWaveform<TData> : IServiceProvider, ICloneable, ISerializable
	{
	    #region Initialization

	    /// <summary>
	    /// Initializes a new instance holding the specified number of samples.
	    /// </summary>
	    /// <param name="sampleCount">The number of samples to allocate.</param>
	    /// <exception cref="ArgumentException">The type TData is not a valid AnalogWaveform type.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">SampleCount is less than zero.</exception>
	    public AnalogWaveform(int sampleCount)
	    {
	        if (!WaveformUtility.IsValidSampleType(typeof(TData)))
	        {
	            throw ExceptionBuilder.InvalidAnalogWaveformType("TData", this.DataType.ToString());
	        }

	        if (sampleCount < 0)
	        {
	            throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
	        }

	        // Capacity starts equal to the sample count, so the first Append reallocates.
	        _analogData = new AnalogData<TData>(sampleCount);
	        _capacity = sampleCount;
	        ResetProperties();
	    }

	    /// <summary>
	    /// Initializes a new instance holding samples and capacity
	    /// </summary>
	    /// <param name="sampleCount">The number of samples to allocate.</param>
	    /// <param name="capacity">The capacity to allocate.</param>
	    /// <exception cref="ArgumentException">The type TData is not a valid AnalogWaveform type.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">SampleCount or capacity is less than zero.</exception>
	    /// <exception cref="ArgumentException">Capacity is less than the sample count.</exception>
	    public AnalogWaveform(int sampleCount, int capacity)
	    {
	        if (!WaveformUtility.IsValidSampleType(typeof(TData)))
	        {
	            throw ExceptionBuilder.InvalidAnalogWaveformType("TData", this.DataType.ToString());
	        }

	        if (sampleCount < 0)
	        {
	            throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
	        }

	        if (capacity < 0)
	        {
	            throw ExceptionBuilder.ArgumentLessThanZero("capacity");
	        }

	        // Capacity must hold at least the initial samples. Equal values are allowed.
	        if (capacity < sampleCount)
	        {
	            throw ExceptionBuilder.CapacityLessThanNumberOfSamples("capacity");
	        }

	        _analogData = new AnalogData<TData>(sampleCount, capacity);
	        _capacity = capacity;
	        ResetProperties();
	    }

	    /// <summary>
	    /// Initializes a new instance with an array of data
	    /// </summary>
	    /// <param name="array">The underlying array of data.</param>
	    internal AnalogWaveform(TData[] array)
	    {
	        if (!WaveformUtility.IsValidSampleType(typeof(TData)))
	        {
	            throw ExceptionBuilder.InvalidAnalogWaveformType("TData", this.DataType.ToString());
	        }

	        WaveformUtility.VerifyArray1D(array);
	        // The whole array is taken as the sample data, so sample count and capacity both equal
	        // its length.
	        _analogData = new AnalogData<TData>(array, 0, array.Length);
	        _capacity = array.Length;
	        ResetProperties();
	    }

	    /// <summary>
	    /// Every constructor finishes by installing a fresh property manager. The properties
	    /// therefore start at their defaults regardless of the data passed in.
	    /// </summary>
	    internal void ResetProperties()
	    {
	        _propertyManager = new AnalogWaveformPropertyManager();
	    }

	    #endregion

	    #region Serialization

	    private AnalogWaveform(SerializationInfo info, StreamingContext context)
	    {
	        if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");
	        _analogData = (AnalogData<TData>)info.GetValue(AnalogDataKey, typeof(AnalogData<TData>));
	        // Capacity is not serialized, so after deserialization it equals the sample count.
	        _capacity = _analogData.SampleCount;
	        _propertyManager = (AnalogWaveformPropertyManager)info.GetValue(PropertyManagerKey, typeof(AnalogWaveformPropertyManager));
	    }

	    [SecurityCritical]
	    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	    {
	        if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");
	        info.AddValue(AnalogDataKey, _analogData);
	        info.AddValue(PropertyManagerKey, _propertyManager);
	    }

	    #endregion

	    #region Members

	    #region Data

	    /// <summary>
	    /// These keys are the names in the serialized stream. Renaming them stops existing streams
	    /// from deserializing.
	    /// </summary>
	    private const string AnalogDataKey = "AnalogData", PropertyManagerKey = "PropertyManager";
	    private AnalogData<TData> _analogData;
	    private int _capacity;
	    private AnalogWaveformSampleCollection<TData> _samples;
	    private InternalStorageService _storageService;
	    private AnalogWaveformPropertyManager _propertyManager;

	    internal AnalogData<TData> AnalogData
	    {
	        get { return _analogData; }
	        // The outgoing data is notified before it is replaced. The cached Samples collection
	        // is then dropped, so the next access wraps the new data instead of the old.
	        private set
	        {
	            if (value == null) throw ExceptionBuilderBase.ArgumentNull("value");
	            // The outgoing data, not the incoming value, receives this notification.
	            _analogData.OnChanged();
	            _analogData = value;
	            ResetCollections();
	        }
	    }

	    private static TData[] EmptyData
	    {
	        get { return EnumerableExtensions.EmptyArray<TData>(); }
	    }

	    #endregion

	    #region IAnalogWaveform

	    #region Properties

	    #region Data Properties

	    /// <summary>
	    /// Gets the collection of analog waveform samples.
	    /// </summary>
	    public AnalogWaveformSampleCollection<TData> Samples
	    {
	        get
	        {
	            // The collection is built lazily. ResetCollections and InternalAppend clear the
	            // cache, so it is rebuilt over the current data.
	            if (_samples == null) _samples = new AnalogWaveformSampleCollection<TData>(this);
	            return _samples;
	        }
	    }

	    /// <summary> Gets the total number of samples in the waveform.</summary>
	    /// <returns>Value of the <see cref="SampleCount"/> property.</returns>
	    public int SampleCount
	    {
	        get { return _analogData.SampleCount; }
	    }

	    /// <summary>
	    /// Gets or sets the <see cref="WaveformScaleMode"/> object that determines how samples in the waveform are 
	    /// scaled when <see cref="GetScaledData()"/> or some overloaded methods are called to retrieve the samples.
	    /// </summary>
	    public WaveformScaleMode ScaleMode
	    {
	        get { return _propertyManager.ScaleMode; }
	        set
	        {
	            if (value == null) throw ExceptionBuilderBase.ArgumentNull("value");
	            // Changing the scale mode raises no event.
	            _propertyManager.ScaleMode = value;
	        }
	    }

	    /// <summary>
	    /// Gets the type of data stored in the waveform.
	    /// </summary>
	    public Type DataType
	    {
	        get { return typeof(TData); }
	    }

	    #endregion

	    #region Extended Properties

	    /// <summary>Gets or sets the waveform Channel Name. This is a user-defined string meant to represent the waveform.</summary>
	    /// <value>Must be a non null string (defaults to an empty string)</value>
	    public string ChannelName
	    {
	        get { return _propertyManager.ChannelName; }
	        set
	        {
	            if (value == null) throw ExceptionBuilderBase.ArgumentNull("value");
	            // The event is raised only when the name actually changes. ScaleMode and
	            // UnitDescription setters raise no event at all.
	            if (!_propertyManager.ChannelName.Equals(value))
	            {
	                _propertyManager.ChannelName = value;
	                OnChanged(new WaveformChangedEventArgs<TData>(this, WaveformChangeType.Label));
	            }
	        }
	    }

	    #endregion

	    #region SignalExtensions

	    /// <summary>
	    /// Gets or sets the proper amplitude unit or engineering unit of the waveform (like Volts).
	    /// </summary>
	    public string UnitDescription
	    {
	        get { return _propertyManager.UnitDescription; }
	        set
	        {
	            // No event is raised for a unit change.
	            if (value == null) throw NationalInstruments.Restricted.ExceptionBuilderBase.ArgumentNull("value");
	            _propertyManager.UnitDescription = value;
	        }
	    }

	    #endregion

	    #region Timing

	    /// <summary>Gets or sets the timing information of the waveform.</summary>
	    ///<remarks>
	    ///Setting this property to a value that does not equal the previous value raises the Changed event with the <see cref="WaveformChangeType.Timing"/> flag set.
	    ///</remarks>
	    public WaveformTiming Timing
	    {
	        get { return _propertyManager.Timing; }
	        set
	        {
	            if (value == null) throw ExceptionBuilderBase.ArgumentNull("value");
	            SetTiming(value, true);
	        }
	    }

	    internal void SetTiming(WaveformTiming timing, bool raiseChangedEvent)
	    {
	        // Both checks run before assignment, so a rejected timing leaves the previous timing
	        // in place. Irregular timing needs exactly one timestamp per sample. Example: 50
	        // samples need 50 timestamps.
	        if (!WaveformUtility.AllTimeStampsValid(timing, this.SampleCount)) throw ExceptionBuilder.SampleTimeStampOverflow();
	        if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular && timing.IrregularTimeStampCount != this.SampleCount)
	        {
	            throw ExceptionBuilder.InvalidIrregularTimeStampLength();
	        }
	        // Assigning an equal timing raises no event.
	        if (!_propertyManager.Timing.Equals(timing))
	        {
	            _propertyManager.Timing = timing;
	            if (raiseChangedEvent)
	            {
	                OnChanged(new WaveformChangedEventArgs<TData>(this, WaveformChangeType.Timing));
	            }
	        }
	    }

	    /// <summary>
	    /// Gets or sets the timing information of the waveform, with precision down to the attosecond.
	    /// </summary>
	    ///<remarks>
	    ///Setting this property to a value that does not equal the previous value raises the Changed event with the <see cref="WaveformChangeType.Timing"/> flag set.
	    ///</remarks>
	    public PrecisionWaveformTiming PrecisionTiming
	    {
	        get { return _propertyManager.PrecisionTiming; }
	        set
	        {
	            if (value == null) throw ExceptionBuilderBase.ArgumentNull("value");
	            SetPrecisionTiming(value, true);
	        }
	    }

	    internal void SetPrecisionTiming(PrecisionWaveformTiming timing, bool raiseChangedEvent)
	    {
	        // Same validation as SetTiming, applied to the precision timing.
	        if (!timing.AllTimeStampsValid(this.SampleCount)) throw ExceptionBuilder.SampleTimeStampOverflow();
	        if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular && timing.IrregularTimeStampCount != this.SampleCount)
	        {
	            throw ExceptionBuilder.InvalidIrregularTimeStampLength();
	        }
	        if (!_propertyManager.PrecisionTiming.Equals(timing))
	        {
	            _propertyManager.PrecisionTiming = timing;
	            if (raiseChangedEvent)
	            {
	                OnChanged(new WaveformChangedEventArgs<TData>(this, WaveformChangeType.Timing));
	            }
	        }
	    }

	    /// <summary>
	    /// Gets whether or not the <see cref="PrecisionTiming"/> property has been 
	    /// initialized for this waveform.
	    /// </summary>
	    public bool IsPrecisionTimingInitialized
	    {
	        // Decides whether Append checks precision timing or DateTime timing.
	        get { return _propertyManager.IsPrecisionTimingInitialized; }
	    }

	    #endregion

	    #region ExtendedProperties

	    /// <summary>Gets a collection of extended properties for the waveform.</summary>
	    /// <value>
	    /// Value is a non-null instance of <see cref="ExtendedPropertyDictionary"/> (default is an
	    /// empty dictionary)
	    /// </value>
	    public ExtendedPropertyDictionary ExtendedProperties
	    {
	        get { return _propertyManager.ExtendedProperties; }
	    }

	    #endregion

	    #endregion

	    private void ResetCollections()
	    {
	        _samples = null;
	    }

	    #endregion

	    #endregion

	    #region Methods

	    #region Data Creation Methods

	    /// <summary>
	    /// Initialize a waveform with the specified <paramref name="array"/>
	    /// </summary>
	    /// <param name="array">The array of analog data.</param>
	    /// <returns>A new analog waveform.</returns>
	    /// <exception cref="ArgumentException">The type TData is not a valid AnalogWaveform type.</exception>
	    /// <exception cref="ArgumentNullException">The <paramref name="array"/> parameter is null.</exception>
	    public static AnalogWaveform<TData> FromArray1D(TData[] array)
	    {
	        if (array == null) throw ExceptionBuilderBase.ArgumentNull("array");

	        // The caller's array is copied first, so the waveform is handed its own array rather
	        // than the one passed in.
	        TData[] newWaveformData = new TData[array.Length];
	        Array.Copy(array, newWaveformData, array.Length);

	        return new AnalogWaveform<TData>(newWaveformData);
	    }

	    /// <summary>
	    /// Initialize a collection of waveforms with the specified <paramref name="array"/>
	    /// </summary>
	    /// <param name="array">The jagged array of analog data.</param>
	    /// <returns>An array of analog waveforms.</returns>
	    /// <exception cref="ArgumentException">The type TData is not a valid AnalogWaveform type.</exception>
	    /// <exception cref="ArgumentNullException">The <paramref name="array"/> parameter is null.</exception>
	    public static AnalogWaveform<TData>[] FromArray2D(TData[,] array)
	    {
	        if (array == null) throw ExceptionBuilderBase.ArgumentNull("array");
	        int rowCount = array.GetLength(0);
	        int columnCount = array.GetLength(1);
	        AnalogWaveform<TData>[] newWaveforms = new AnalogWaveform<TData>[rowCount];
	        // Each row becomes one waveform. Example: a 3 by 4 array gives 3 waveforms of 4
	        // samples each, with row i taken from array[i, 0..3].
	        for (int i = 0; i < rowCount; i++)
	        {
	            TData[] newWaveformData = new TData[columnCount];
	            for (int j = 0; j < columnCount; j++)
	            {
	                newWaveformData[j] = array[i, j];
	            }
	            newWaveforms[i] = new AnalogWaveform<TData>(newWaveformData);
	        }
	        return newWaveforms;
	    }

	    #endregion

	    #region Data Copy and Retrieval Methods

	    /// <summary>
	    /// Copies the specified number of samples from the specified <paramref name="sourceWaveform"/> to another
	    /// <paramref name="destinationWaveform"/>. Note that timing information of the source waveform is not
	    /// copied to the destination waveform.
	    /// </summary>
	    /// <param name="sourceWaveform">The waveform to copy from.</param>
	    /// <param name="destinationWaveform">The waveform to copy to.</param>
	    /// <param name="sampleCount">The number of samples to copy.</param>
	    /// <exception cref="ArgumentNullException">A parameter is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">sampleCount is less than zero.</exception>
	    /// <exception cref="ArgumentException">sampleCount is greater than the sample count of the 
	    /// source or destination waveform.</exception>
	    public static void CopySamples(AnalogWaveform<TData> sourceWaveform, AnalogWaveform<TData> destinationWaveform, int sampleCount)
	    {
	        CopySamples(sourceWaveform, 0, destinationWaveform, 0, sampleCount);
	    }

	    /// <summary>
	    /// Copies the specified number of samples from the specified <paramref name="sourceWaveform"/> to another
	    /// <paramref name="destinationWaveform"/>. Note that timing information of the source waveform is not
	    /// copied to the destination waveform.
	    /// </summary>
	    /// <param name="sourceWaveform">The waveform to copy from.</param>
	    /// <param name="sourceSampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="destinationWaveform">The waveform to copy to.</param>
	    /// <param name="destinationSampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="sampleCount">The number of samples to copy.</param>
	    /// <exception cref="ArgumentNullException">A parameter is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">sourceSampleIndex, destinationSampleIndex, or sampleCount is less than zero.</exception>
	    /// <exception cref="ArgumentException">(sourceSampleIndex + sampleCount) is greater than the sample
	    /// count of the source waveform - or - (destinationSampleIndex + sampleCount) is greater than the
	    /// sample count of the destination waveform</exception>
	    public static void CopySamples(AnalogWaveform<TData> sourceWaveform, int sourceSampleIndex, AnalogWaveform<TData> destinationWaveform, int destinationSampleIndex, int sampleCount)
	    {
	        if (sourceWaveform == null) throw ExceptionBuilderBase.ArgumentNull("sourceWaveform");
	        if (destinationWaveform == null) throw ExceptionBuilderBase.ArgumentNull("destinationWaveform");
	        if (sourceSampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sourceSampleIndex");
	        if (destinationSampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("destinationSampleIndex");
	        if (sampleCount < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
	        if (sourceSampleIndex + sampleCount > sourceWaveform.SampleCount)
	        {
	            throw ExceptionBuilder.ArrayCapacityOverflow("sourceSampleIndex", "sampleCount", "samples", "sourceWaveform");
	        }
	        if (destinationSampleIndex + sampleCount > destinationWaveform.SampleCount)
	        {
	            throw ExceptionBuilder.ArrayCapacityOverflow("destinationSampleIndex", "sampleCount", "samples", "destinationWaveform");
	        }

	        AnalogData<TData>.Copy(sourceWaveform._analogData, sourceSampleIndex, destinationWaveform._analogData, destinationSampleIndex, sampleCount);
	        // A zero-length copy raises no event. Only the destination waveform is notified.
	        if (sampleCount > 0) destinationWaveform.OnChanged(new WaveformChangedEventArgs<TData>(destinationWaveform, destinationSampleIndex, sampleCount));
	    }

	    /// <summary>
	    ///  Retrieves the underlying packed data.
	    /// </summary>
	    /// <returns>An array containing the packed data of the waveform.</returns>
	    public TData[] GetRawData()
	    {
	        // The samples go into a newly allocated AnalogData, so the returned array is separate
	        // from the waveform's storage.
	        var copy = new AnalogData<TData>(_analogData.SampleCount);
	        AnalogData<TData>.Copy(_analogData, copy, copy.SampleCount);
	        return copy.GetData();
	    }

	    /// <summary>
	    /// Copies the specified number of samples from the waveform with the specified starting index
	    /// to an array.
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="count">The number of samples to copy.</param>
	    /// <returns>An array containing the packed data of the waveform.</returns>
	    /// <exception cref="ArgumentOutOfRangeException">Values of the sampleIndex or count control are negative.</exception>
	    /// <exception cref="ArgumentException">The number of samples exceeds the size of the waveform.</exception>
	    public TData[] GetRawData(int sampleIndex, int count)
	    {
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples");
	        var copy = new AnalogData<TData>(count);
	        AnalogData<TData>.Copy(_analogData, sampleIndex, copy, 0, copy.SampleCount);
	        return copy.GetData();
	    }

	    /// <summary>
	    /// Copies the specified number of samples from the waveform with the specified starting index
	    /// to an array (that starts at the beginning of the array).
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="count">The number of samples to copy.</param>
	    /// <param name="buffer">The array onto which to copy the samples.</param>
	    /// <param name="arrayIndex">The 0-based index of the position at which to start the copy.</param>
	    /// <exception cref="ArgumentNullException">The buffer is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">Values of the sampleIndex, count or arrayIndex control are negative.</exception>
	    /// <exception cref="ArgumentException">The number of samples exceeds the size of the waveform.</exception>
	    /// <exception cref="ArgumentException">The array index exceeds the capacity of the specified buffer.</exception>
	    public void GetRawData(int sampleIndex, int count, TData[] buffer, int arrayIndex)
	    {
	        if (buffer == null) throw ExceptionBuilderBase.ArgumentNull("buffer");
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (arrayIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("arrayIndex");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples");
	        if (arrayIndex + count > buffer.Length) throw ExceptionBuilder.BufferOverflow("arrayIndex", "count", "buffer");

	        // The caller's whole buffer is wrapped so the copy lands at arrayIndex within it. The
	        // range was bounded by the checks above.
	        var copy = new AnalogData<TData>(buffer, 0, buffer.Length);
	        AnalogData<TData>.Copy(_analogData, sampleIndex, copy, arrayIndex, count);
	    }

	    #endregion

	    #region Scaled Data Retrieval Methods

	    /// <summary>
	    /// Retrieves the scaled (double) data specified by the <see cref="ScaleMode"/> property.
	    /// </summary>
	    public double[] GetScaledData()
	    {
	        return ScaleMode.GetScaledData(this);
	    }

	    /// <summary>
	    /// Retrieves the scaled (double) data specified by the <see cref="ScaleMode"/> property. and
	    /// specified sample range.
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="count">The number of samples to copy.</param>
	    public double[] GetScaledData(int sampleIndex, int count)
	    {
	        return ScaleMode.GetScaledData(this, sampleIndex, count);
	    }

	    /// <summary>
	    /// Copies the specified number of samples from the waveform with the specified starting index
	    /// to an array (that starts at the beginning of the array).
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which sample copying begins.</param>
	    /// <param name="count">The number of samples to copy.</param>
	    /// <param name="buffer">The array onto which to copy the samples.</param>
	    /// <param name="arrayIndex">The 0-based index of the position at which to start the copy.</param>
	    /// <exception cref="ArgumentNullException">The buffer is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">Values of the sampleIndex, count or arrayIndex control are negative.</exception>
	    /// <exception cref="ArgumentException">The number of samples exceeds the size of the waveform.</exception>
	    /// <exception cref="ArgumentException">The array index exceeds the capacity of the specified buffer.</exception>
	    public void GetScaledData(int sampleIndex, int count, double[] buffer, int arrayIndex)
	    {
	        ScaleMode.GetScaledData(this, sampleIndex, count, buffer, arrayIndex);
	    }

	    #endregion

	    #region Copy/Clone

	    /// <summary> Duplicates an existing analog waveform object.</summary>
	    /// <returns>A copy of the given waveform.</returns>
	    public AnalogWaveform<TData> Clone()
	    {
	        // The sample count passed here only satisfies the constructor. The data and property
	        // manager are replaced right after with clones of this waveform's.
	        var retWav = new AnalogWaveform<TData>(this.SampleCount);
	        retWav._analogData = this._analogData.Clone();
	        retWav._propertyManager = this._propertyManager.Clone();
	        // The clone's capacity equals its sample count, even when this waveform's capacity is
	        // larger. Changed subscribers are not carried over, because the clone starts without a
	        // storage service.
	        retWav._capacity = retWav._analogData.SampleCount;
	        return retWav;
	    }

	    object ICloneable.Clone()
	    {
	        return Clone();
	    }

	    #endregion

	    #region Timing Retrieval Methods

	    /// <summary>
	    /// Retrieves the timestamps of all the samples in the underlying waveform.
	    /// </summary>
	    /// <returns>The timestamps of the waveform or <see langword="null"/> if no timing has been
	    /// set.</returns>
	    /// <remarks>
	    /// Timestamps, by default, take the form of <see cref="System.DateTime"/>; however, precision
	    /// timing has been initialized, then the timestamps are <see cref="PrecisionDateTime"/>. To
	    /// get precision timestamps manually, use <see cref="GetPrecisionTimeStamps()"/>.
	    /// </remarks>
	    /// <seealso cref="GetPrecisionTimeStamps()"/>
	    public DateTime[] GetTimeStamps()
	    {
	        return this.Timing.GetTimeStamps(this.SampleCount);
	    }

	    /// <summary>
	    /// Retrieves the precision timestamps of all the samples in the underlying waveform.
	    /// </summary>
	    /// <returns>The precision timestamps of the waveform or an empty array if no timing has been
	    /// set.</returns>
	    public PrecisionDateTime[] GetPrecisionTimeStamps()
	    {
	        return this.PrecisionTiming.GetTimeStamps(this.SampleCount);
	    }

	    /// <summary>
	    /// Retrieves the timestamps of the specified number of samples in the underlying waveform, starting with the
	    /// sample at the specified index.
	    /// </summary>
	    /// <param name="sampleIndex">The index of the first sample timestamp to retrieve.</param>
	    /// <param name="count">The number of sample timestamps to retrieve.</param>
	    /// <returns>The timestamps of the waveform.</returns>
	    /// <exception cref="ArgumentOutOfRangeException">The sampleIndex or count is less than zero.</exception>
	    /// <exception cref="ArgumentException">The sum of the sampleIndex and count is greater than the waveform's total sample count.</exception>
	    /// <remarks>
	    /// Timestamps, by default, take the form of <see cref="System.DateTime"/>; however, precision
	    /// timing has been initialized, then the timestamps are <see cref="PrecisionDateTime"/>. To
	    /// get precision timestamps manually, use <see cref="GetPrecisionTimeStamps(int, int)"/>.
	    /// </remarks>
	    /// <seealso cref="GetPrecisionTimeStamps(int, int)"/>
	    public DateTime[] GetTimeStamps(int sampleIndex, int count)
	    {
	        // Count is checked before sampleIndex. When both are negative, the exception names
	        // count.
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");

	        return this.Timing.GetTimeStamps(sampleIndex, count);
	    }

	    /// <summary>
	    /// Retrieves the precision timestamps of the specified number of samples in the underlying waveform, starting with the
	    /// sample at the specified index.
	    /// </summary>
	    /// <param name="sampleIndex">The index of the first sample timestamp to retrieve.</param>
	    /// <param name="count">The number of sample timestamps to retrieve.</param>
	    /// <returns>The precision timestamps of the waveform.</returns>
	    /// <exception cref="ArgumentOutOfRangeException">The sampleIndex or count is less than zero.</exception>
	    /// <exception cref="ArgumentException">The sum of the sampleIndex and count is greater than the waveform's total sample count.</exception>
	    public PrecisionDateTime[] GetPrecisionTimeStamps(int sampleIndex, int count)
	    {
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");

	        return this.PrecisionTiming.GetTimeStamps(sampleIndex, count);
	    }

	    /// <summary>
	    /// Copies the timestamps of the waveform with the specified starting index
	    /// to an array (that starts at the beginning of the array).
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which timestamp copying begins.</param>
	    /// <param name="count">The number of timestamps to copy.</param>
	    /// <param name="buffer">The array onto which to copy the samples.</param>
	    /// <param name="arrayIndex">The 0-based index of the position at which to start the copy.</param>
	    /// <exception cref="ArgumentNullException">The array parameter is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">Values of the sampleIndex, count or arrayIndex control are negative.</exception>
	    /// <exception cref="ArgumentException">The number of samples exceeds the size of the waveform.</exception>
	    /// <exception cref="ArgumentException">The array index exceeds the capacity of the specified buffer.</exception>
	    /// <remarks>
	    /// Timestamps, by default, take the form of <see cref="System.DateTime"/>; however, precision
	    /// timing has been initialized, then the timestamps are <see cref="PrecisionDateTime"/>.
	    /// To copy precision timestamps manually to an array of PrecisionDateTimes, use <see cref="GetPrecisionTimeStamps(int, int, PrecisionDateTime[], int)"/>.
	    /// </remarks>
	    public void GetTimeStamps(int sampleIndex, int count, System.DateTime[] buffer, int arrayIndex)
	    {
	        if (buffer == null) throw ExceptionBuilderBase.ArgumentNull("buffer");
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");

	        Timing.GetTimeStamps(sampleIndex, count, buffer, arrayIndex);
	    }

	    /// <summary>
	    /// Copies the precision timestamps of the waveform with the specified starting index
	    /// to an array (that starts at the beginning of the array).
	    /// </summary>
	    /// <param name="sampleIndex">The 0-based index from which timestamp copying begins.</param>
	    /// <param name="count">The number of timestamps to copy.</param>
	    /// <param name="buffer">The array onto which to copy the samples.</param>
	    /// <param name="arrayIndex">The 0-based index of the position at which to start the copy.</param>
	    /// <exception cref="ArgumentNullException">The array parameter is null.</exception>
	    /// <exception cref="ArgumentOutOfRangeException">Values of the sampleIndex, count or arrayIndex control are negative.</exception>
	    /// <exception cref="ArgumentException">The number of samples exceeds the size of the waveform.</exception>
	    /// <exception cref="ArgumentException">The array index exceeds the capacity of the specified buffer.</exception>
	    public void GetPrecisionTimeStamps(int sampleIndex, int count, PrecisionDateTime[] buffer, int arrayIndex)
	    {
	        if (buffer == null) throw ExceptionBuilderBase.ArgumentNull("buffer");
	        if (count < 0) throw ExceptionBuilder.ArgumentLessThanZero("count");
	        if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	        if (sampleIndex + count > this.SampleCount) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "count", "samples", "this waveform");

	        PrecisionTiming.GetTimeStamps(sampleIndex, count, buffer, arrayIndex);
	    }

	    #endregion

	    #region Internally Shared Buffer Methods

	    /// <summary>
	    /// Creates a new buffer representing the data of the waveform.
	    /// </summary>
	    /// <param name="copy">Specifies whether a new underlying buffer is created, or whether the
	    /// shared internal data is referenced.</param>
	    /// <returns>A buffer referencing the data contained in the waveform.</returns>
	    public Buffer<TData> GetBuffer(bool copy)
	    {
	        // With copy false, the returned buffer references the waveform's shared data rather
	        // than a snapshot.
	        return _analogData.CreateBuffer(copy, UnitDescription, ExtendedProperties);
	    }

	    /// <summary>
	    /// Creates a new writable buffer representing the data of the waveform. This is always a one-dimensional,
	    /// writable buffer array.
	    /// </summary>
	    /// <returns>A writable buffer referencing the data contained in the waveform.</returns>
	    public WritableBuffer<TData> GetWritableBuffer()
	    {
	        return _analogData.CreateWritableBuffer(UnitDescription, ExtendedProperties);
	    }

	    /// <summary>
	    /// Creates a new buffer representing the timestamps of the waveform.
	    /// </summary>
	    /// <returns>A buffer referencing the timestamps contained in the waveform.
	    /// Note that is copies the waveform's internal timestamps when returning.</returns>
	    public Buffer<System.DateTime> GetTimeStampBuffer()
	    {
	        return Timing.GetBuffer(this.SampleCount);
	    }

	    /// <summary>
	    /// Creates a new buffer representing the timestamps of the waveform.
	    /// </summary>
	    /// <returns>A buffer referencing the timestamps contained in the waveform.
	    /// Note that is copies the waveform's internal timestamps when returning.</returns>
	    public Buffer<PrecisionDateTime> GetPrecisionTimeStampBuffer()
	    {
	        return PrecisionTiming.GetBuffer(this.SampleCount);
	    }

	    #endregion

	    #region Capacity/Append Methods

	    /// <summary>
	    /// Gets or sets the maximum number of samples the waveform can dynamically allocate space for.
	    /// </summary>
	    /// <exception cref="ArgumentOutOfRangeException">The capacity is less than zero.</exception>
	    /// <exception cref="ArgumentException">The capacity is not at least the sample count.</exception>
	    /// <remarks><para>
	    /// Setting the capacity requires a realloc which will likely de-allocate the original data and allocate
	    /// a new array. Applications desiring maximum performance can avoid reallocs by setting the capacity to
	    /// the maximum size.
	    /// </para></remarks>
	    public int Capacity
	    {
	        get
	        {
	            return _capacity;
	        }
	        set
	        {
	            if (value < 0) throw ExceptionBuilder.ArgumentLessThanZero("value");
	            if (value < this.SampleCount)
	            {
	                throw ExceptionBuilder.CapacityLessThanNumberOfSamples("value");
	            }
	            // Setting the current value again skips the reallocation entirely.
	            if (value != _capacity)
	            {
	                // begin transaction
	                var tmp = new AnalogData<TData>(new TData[value], 0, _analogData.SampleCount);
	                AnalogData<TData>.Copy(_analogData, 0, tmp, 0, _analogData.SampleCount);

	                // commit transaction
	                this.AnalogData = tmp;

	                // Capacity is recorded only after the copy and swap succeed. An allocation
	                // failure leaves both the data and the capacity as they were.
	                _capacity = value;
	            }
	        }
	    }

	    /// <summary>
	    /// Appends a set of data to the waveform.
	    /// </summary>
	    /// <param name="data">A set of data to append.</param>
	    /// <exception cref="ArgumentNullException">The specified data is null.</exception>
	    /// <exception cref="ArgumentException">There is insufficient capacity in a fully initialized waveform to add all the data. 
	    /// - or - <see cref="PrecisionTiming"/> does not have a <see cref="WaveformSampleIntervalMode"/> of
	    /// <see cref="WaveformSampleIntervalMode.Regular"/> or <see cref="WaveformSampleIntervalMode.None"/>.
	    /// - or - <see cref="Timing"/> does not have a <see cref="WaveformSampleIntervalMode"/> of
	    /// <see cref="WaveformSampleIntervalMode.Regular"/> or <see cref="WaveformSampleIntervalMode.None"/>.</exception>
	    /// <remarks>
	    /// The waveform automatically resizes to fit the appended data. Some algorithms may perform better if
	    /// the waveform is pre-sized by setting the <see cref="Capacity"/> property.
	    /// </remarks>
	    public void Append(TData[] data)
	    {
	        if (data == null) throw ExceptionBuilderBase.ArgumentNull("data");
	        if (data.Length > 0)
	        {
	            // Append without timestamps is rejected for irregular timing, because the new
	            // samples would have no timestamps. Once precision timing is initialized, only its
	            // mode is checked; otherwise the DateTime timing is checked.
	            if (IsPrecisionTimingInitialized)
	            {
	                if (PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular) throw ExceptionBuilder.TimingMustBeRegularOrNoneForAppend();
	            }
	            else if (Timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
	            {
	                throw ExceptionBuilder.TimingMustBeRegularOrNoneForAppend();
	            }

	            // Validation happens before this point, and capacity grows before the append. The
	            // append itself then never runs out of room.
	            InternalIncreaseCapacity(data.Length);
	            InternalAppend(data);
	            // SampleCount already includes the new samples here. Example: 100 samples plus 20
	            // appended reports index 100, count 20.
	            OnChanged(new WaveformChangedEventArgs<TData>(this, SampleCount - data.Length, data.Length));
	        }
	    }

	    private void InternalAppend(TData[] data)
	    {
	        InternalAppend(data, 0, data.Length);
	    }

	    private void InternalAppend(TData[] data, int start, int count)
	    {
	        _analogData.Append(data, start, count);
	        // Clears the cached Samples collection so it reflects the new sample count on next
	        // access.
	        _samples = null;
	    }

	    private void InternalIncreaseCapacity(int additionalSamples)
	    {
	        try
	        {
	            // Growth is exact, not geometric. Example: with 100 samples and capacity 100,
	            // appending 1 sample reallocates to capacity 101, and appending 1 more reallocates
	            // again to 102. A sum past int.MaxValue surfaces as NotEnoughWaveformCapacity
	            // rather than OverflowException.
	            int newCapacity = checked(this.SampleCount + additionalSamples);
	            // Capacity only grows here. Existing spare capacity is used without reallocating.
	            if (newCapacity > this._capacity)
	            {
	                // this is the place where we auto resize - because we cannot
	                // know the max capacity in a PDT. Waveforms which require
	                // speed should specify the capacity during construction.
	                Capacity = newCapacity;
	            }
	        }
	        catch (OverflowException)
	        {
	            // An int overflow of the new count is reported as a capacity error.
	            throw ExceptionBuilder.NotEnoughWaveformCapacity();
	        }
	    }

	    /// <summary>
	    /// Appends a set of data to the waveform
	    /// </summary>
	    /// <param name="data">A set of data to append.</param>
	    /// <param name="timeStamps">The corresponding set of timing information for the data to append</param>
	    /// <exception cref="ArgumentException">The arrays are not of the same length.</exception>
	    /// <exception cref="ArgumentNullException">The specified arrays are null.</exception>
	    /// <exception cref="ArgumentException">The sample interval mode of the current timing is not irregular.</exception>
	    public void Append(TData[] data, PrecisionDateTime[] timeStamps)
	    {
	        if (data == null) throw ExceptionBuilderBase.ArgumentNull("data");
	        if (timeStamps == null) throw ExceptionBuilderBase.ArgumentNull("timeStamps");
	        if (data.Length != timeStamps.Length) throw ExceptionBuilder.ArrayLengthsNotEqual();
	        // This overload requires irregular precision timing. The DateTime overload checks
	        // Timing instead.
	        if (PrecisionTiming.SampleIntervalMode != WaveformSampleIntervalMode.Irregular) throw ExceptionBuilder.TimingMustBeIrregular();

	        if (data.Length > 0)
	        {
	            // Order: capacity, then timing, then data. Timing is extended before the samples,
	            // so both describe the same count by the time Changed is raised.
	            InternalIncreaseCapacity(data.Length);
	            var newTimeStamps = PrecisionWaveformTiming.CreateWithIrregularInterval(timeStamps);
	            _propertyManager.AppendPrecisionTiming(newTimeStamps);
	            InternalAppend(data);
	            OnChanged(new WaveformChangedEventArgs<TData>(this, this.SampleCount - data.Length, data.Length, WaveformChangeType.Data | WaveformChangeType.Timing));
	        }
	    }

	    /// <summary>
	    /// Appends a set of data to the waveform
	    /// </summary>
	    /// <param name="data">An array of the data to append.</param>
	    /// <param name="timeStamps">An array of the corresponding timing information for the data to append.</param>
	    /// <exception cref="ArgumentException">The arrays are not of the same length.</exception>
	    /// <exception cref="ArgumentNullException">Either array is null.</exception>
	    /// <exception cref="ArgumentException">The sample interval mode of the current timing is not irregular.</exception>
	    public void Append(TData[] data, DateTime[] timeStamps)
	    {
	        if (data == null) throw ExceptionBuilderBase.ArgumentNull("data");
	        if (timeStamps == null) throw ExceptionBuilderBase.ArgumentNull("timeStamps");
	        if (data.Length != timeStamps.Length) throw ExceptionBuilder.ArrayLengthsNotEqual();
	        if (Timing.SampleIntervalMode != WaveformSampleIntervalMode.Irregular) throw ExceptionBuilder.TimingMustBeIrregular();

	        if (data.Length > 0)
	        {
	            InternalIncreaseCapacity(data.Length);
	            // The new timestamps are wrapped as irregular timing, so they can be appended to
	            // the existing irregular timing.
	            WaveformTiming newTiming = WaveformTiming.CreateWithIrregularInterval(timeStamps);
	            _propertyManager.AppendTiming(newTiming);
	            InternalAppend(data);
	            OnChanged(new WaveformChangedEventArgs<TData>(this, this.SampleCount - data.Length, data.Length, WaveformChangeType.Data | WaveformChangeType.Timing));
	        }
	    }

	    /// <summary>
	    /// Appends the specified <see cref="AnalogWaveform{TData}"/> data to the waveform.
	    /// </summary>
	    /// <param name="waveform">A waveform whose data is appended to the waveform.</param>
	    /// <exception cref="ArgumentNullException">The waveform is null.</exception>
	    /// <remarks>
	    /// If the timing is not initialized, the timing is automatically initialized to the first waveform and the
	    /// timing of the appended waveform is verified when subsequent waveforms are appended. Thus, it is possible
	    /// to arbitrarily collapse a time-spanned waveform with no timing into a single waveform.
	    /// </remarks>
	    public void Append(AnalogWaveform<TData> waveform)
	    {
	        if (waveform == null) throw ExceptionBuilderBase.ArgumentNull("waveform");
	        AppendWaveforms(new[] {waveform});
	    }

	    /// <summary>
	    /// Appends the specified <see cref="AnalogWaveform{TData}"/> data to the waveform. 
	    /// </summary>
	    /// <param name="waveforms">An array of AnalogWaveforms to be appended to the waveform.</param>
	    /// <exception cref="ArgumentNullException">The array or any item in the array is null.</exception>
	    /// <remarks>
	    /// If possible, it is preferred to call this multiple overload for efficiency. If the timing is
	    /// not initialized, the timing is automatically initialized to the first waveform and the
	    /// timing of the appended waveforms is verified when subsequent waveforms are appended; however,
	    /// it is not possible to verify if the first appended waveform is valid with respect to previous
	    /// waveforms (since there are none). However, subsequent appended waveforms as part of the collection
	    /// are verified against the first waveform.
	    /// </remarks>
	    public void Append(AnalogWaveform<TData>[] waveforms)
	    {
	        if (waveforms == null) throw ExceptionBuilderBase.ArgumentNull("waveforms");
	        for (int i = 0; i < waveforms.Length; i++)
	        {
	            if (waveforms[i]== null) throw ExceptionBuilderBase.ArgumentNull("waveforms");
	        }

	        AppendWaveforms(waveforms);
	    }

	    private void AppendWaveforms(AnalogWaveform<TData>[] waveforms)
	    {
	        // The int running total is compared after every addition so the first wrap past
	        // int.MaxValue is caught. In an unchecked context the wrapped sum is negative, which
	        // falls below the starting count. The check runs before any later addition could bring
	        // the total back up.
	        int startingAppendIndex = this.SampleCount;
	        int totalSampleCount = this.SampleCount;
	        int[] waveformSampleCounts = new int[waveforms.Length];

	        int i;
	        for (i = 0; i < waveforms.Length; i++)
	        {
	            AnalogWaveform<TData> wf = waveforms[i];
	            waveformSampleCounts[i] = wf.SampleCount;
	            totalSampleCount += waveformSampleCounts[i];
	            // Throws before any state is changed, so an oversized batch leaves this waveform
	            // untouched.
	            if (totalSampleCount < startingAppendIndex) throw ExceptionBuilder.NotEnoughWaveformCapacity();
	        }

	        // All timing checks run before capacity, timing or data are touched, so a mismatch
	        // leaves this waveform unchanged. The count passed is the total after appending, not
	        // the number of appended samples.
	        VerifyTiming(waveforms, totalSampleCount);

	        // Example: 100 existing samples plus waveforms of 30 and 20 give a total of 150 and 50
	        // new samples.
	        int newSampleCount = totalSampleCount - startingAppendIndex;
	        InternalIncreaseCapacity(newSampleCount);

	        bool timingChanged = false;
	        for (int j = 0; j < waveforms.Length; j++)
	        {
	            AnalogWaveform<TData> wf = waveforms[j];
	            int sampleCount = waveformSampleCounts[j];
	            if (sampleCount > 0)
	            {
	                // Irregular timing of each appended waveform is appended to this waveform's
	                // timing. Regular or absent timing needs nothing appended, because it extends
	                // to the new samples implicitly.
	                if (IsPrecisionTimingInitialized && wf.PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
	                {
	                    _propertyManager.AppendPrecisionTiming(wf.PrecisionTiming);
	                    timingChanged = true;
	                }
	                else if (wf.Timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
	                {
	                    _propertyManager.AppendTiming(wf.Timing);
	                    timingChanged = true;
	                }
	                // Sample counts were captured before anything was appended. If this waveform
	                // appears in the list, it contributes only the samples it had before the call,
	                // not the ones added during the loop. Reading starts at the source's
	                // StartIndex because its data may not begin at index 0 of the array.
	                InternalAppend(wf.AnalogData.GetData(), wf.AnalogData.StartIndex, sampleCount);
	            }
	            // Extended properties are merged even from waveforms with no samples.
	            this.ExtendedProperties.Merge(wf.ExtendedProperties);
	        }

	        // No event is raised when no samples were added, even if extended properties were
	        // merged.
	        if (newSampleCount > 0)
	        {
	             WaveformChangeType changeType = WaveformChangeType.Data;
	            if (timingChanged)
	                changeType |= WaveformChangeType.Timing;
	            OnChanged(new WaveformChangedEventArgs<TData>(this, startingAppendIndex, newSampleCount, changeType));
	        }
	    }

	    /// <summary>
	    /// Every waveform is checked against this waveform's timing, not against the others in the
	    /// array.
	    /// </summary>
	    private void VerifyTiming(AnalogWaveform<TData>[] waveforms, int appendedSampleCount)
	    {
	        foreach (AnalogWaveform<TData> wf in waveforms)
	        {
	            if (IsPrecisionTimingInitialized)
	            {
	                VerifyPrecisionTimingWithEnoughCapacity(wf, appendedSampleCount);
	            }
	            else
	            {
	                VerifyTimingWithEnoughCapacity(wf, appendedSampleCount);
	            }
	        }
	    }

	    /// <summary>
	    /// Checks one waveform being appended against this waveform's precision timing.
	    /// </summary>
	    private void VerifyPrecisionTimingWithEnoughCapacity(AnalogWaveform<TData> wf, int totalSampleCount)
	    {
	        var thisTiming = PrecisionTiming;
	        bool hasIrregularTiming = thisTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;
	        bool wfHasIrregularTiming = wf.PrecisionTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;
	        // Irregular timing can only be joined with irregular timing. A regular waveform onto
	        // an irregular one, or the reverse, is rejected.
	        if (hasIrregularTiming != wfHasIrregularTiming)
	        {
	            throw ExceptionBuilder.WaveformTimingDoesNotMatch("waveform");
	        }

	        if (hasIrregularTiming)
	        {
	            thisTiming.VerifyAppendedTiming(wf.PrecisionTiming);
	        }
	        else
	        {
	            // For regular or absent timing, this checks that timestamps for every sample in
	            // the enlarged waveform stay within the representable range.
	            if (!thisTiming.AllTimeStampsValid(totalSampleCount))
	            {
	                throw ExceptionBuilder.SampleTimeStampOverflow();
	            }
	        }
	    }

	    /// <summary>
	    /// Checks one waveform being appended against this waveform's DateTime timing.
	    /// </summary>
	    private void VerifyTimingWithEnoughCapacity(AnalogWaveform<TData> wf, int totalSampleCount)
	    {
	        var thisTiming = Timing;
	        bool hasIrregularTiming = thisTiming.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;
	        bool wfHasIrregularTiming = wf.Timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular;
	        // Same rules as the precision check, applied to the DateTime timing.
	        if (hasIrregularTiming != wfHasIrregularTiming)
	        {
	            throw ExceptionBuilder.WaveformTimingDoesNotMatch("waveform");
	        }

	        if (hasIrregularTiming)
	        {
	            thisTiming.VerifyAppendedTiming(wf.Timing);
	        }
	        else
	        {
	            if (!WaveformUtility.AllTimeStampsValid(thisTiming, totalSampleCount))
	            {
	                throw ExceptionBuilder.SampleTimeStampOverflow();
	            }
	        }
	    }

	    #endregion

	    #region Miscellaneous overrides

	    /// <summary>
	    /// Returns a string that represents the current object.
	    /// </summary>
	    /// <returns>A string that represents the current object.</returns>
	    public override string ToString()
	    {
	        // The type's display name is followed by the current sample count, formatted with the
	        // current culture.
	        return CommonExtensions.FormatWithCurrentCulture("{0}: SampleCount={1}", this.GetType().GetDisplayName(), SampleCount);
	    }

	    #endregion

	    #endregion

	    #region Events and handling/dispatching

	    internal void OnChanged(WaveformChangedEventArgs<TData> e)
	    {
	        // A data change first marks the stored data as changed, then subscribers are notified.
	        // Timing-only or label-only changes skip the data step.
	        if ((e.ChangeType & WaveformChangeType.Data) == WaveformChangeType.Data)
	        {
	            _analogData.OnChanged();
	        }
	        // The storage service is created on first use, even when nobody has subscribed.
	        StorageService.OnChangedInternal(e);
	    }

	    private InternalStorageService StorageService
	    {
	        get
	        {
	            // Created once and reused, so subscribers registered through it stay attached to
	            // this waveform.
	            if (_storageService == null) _storageService = new InternalStorageService(this);
	            return _storageService;
	        }
	    }

	    object IServiceProvider.GetService(Type serviceType)
	    {
	        // Both service interfaces resolve to the same storage object. Any other type yields
	        // null.
	        if (serviceType == typeof(IAnalogWaveformService<TData[]>) || serviceType == typeof(IAnalogWaveformService2<TData>)) return StorageService;
	        else return null;
	    }

	    /// <summary>
	    /// The storage service shares this waveform's data and capacity. Loading and requesting
	    /// buffers go through it to replace the storage in place. It also carries the Changed event
	    /// that the waveform raises.
	    /// </summary>
	    private class InternalStorageService : IAnalogWaveformService2<TData>, IAnalogWaveformService<TData[]>
	    {
	        private readonly AnalogWaveform<TData> _wf;
	        private EventHandler<WaveformChangedEventArgs<TData>> _handler;

	        public InternalStorageService(AnalogWaveform<TData> waveform)
	        {
	            // The service keeps a reference to its waveform and reads its fields directly
	            // rather than through public setters.
	            _wf = waveform;
	        }

	        public void LoadData(TData[] data)
	        {
	            // Null is swapped for an empty array only to read a length. The null data still
	            // reaches the four-argument overload, which throws ArgumentNullException instead
	            // of a NullReferenceException.
	            LoadData(data, 0, (data ?? EmptyData).Length);
	        }

	        public void LoadData(TData[] data, int sampleIndex, int sampleCount)
	        {
	            LoadData(data, sampleIndex, sampleCount, true);
	        }

	        public void LoadDataNoChangedEvent(TData[] data)
	        {
	            // Same null handling as LoadData, so a null array fails in the shared overload
	            // with ArgumentNullException.
	            LoadDataNoChangedEvent(data, 0, (data ?? EmptyData).Length);
	        }

	        public void LoadDataNoChangedEvent(TData[] data, int sampleIndex, int sampleCount)
	        {
	            LoadData(data, sampleIndex, sampleCount, false);
	        }

	        private void LoadData(TData[] data, int sampleIndex, int sampleCount, bool InvokeChangedEvent)
	        {
	            if (data == null) throw ExceptionBuilderBase.ArgumentNull("data");
	            if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
	            if (sampleCount < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
	            if (sampleIndex + sampleCount > data.Length) throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex", "sampleCount", "samples", "data");

	            // The waveform now uses the given range of data as its storage. Capacity becomes
	            // the loaded sample count, not data.Length. Example: loading index 5, count 10
	            // from a 100-element array gives capacity 10.
	            _wf.AnalogData = new AnalogData<TData>(data, sampleIndex, sampleCount);
	            // Capacity is set after the storage swap, matching the loaded range length.
	            _wf._capacity = sampleCount;
	            // The event covers the whole new range from index 0, because all previous samples
	            // were replaced.
	            if (InvokeChangedEvent) _wf.OnChanged(new WaveformChangedEventArgs<TData>(_wf, 0, sampleCount));
	        }

	        public void SetTimingNoChangedEvent(WaveformTiming timing)
	        {
	            // Runs the same validation as the Timing setter but suppresses the Changed event.
	            _wf.SetTiming(timing, false);
	        }

	        public void SetTimingNoChangedEvent(PrecisionWaveformTiming timing)
	        {
	            // Runs the same validation as the PrecisionTiming setter but suppresses the
	            // Changed event.
	            _wf.SetPrecisionTiming(timing, false);
	        }

	        public ArraySegment<TData> RequestBuffer(int requestedSize)
	        {
	            // A request above capacity allocates a new array of exactly that size, and the old
	            // samples are not carried over. A request within capacity reuses the current array
	            // and StartIndex and only changes the sample count. No Changed event is raised
	            // here; the caller reports the change through OnChanged.
	            if (_wf._capacity < requestedSize)
	            {
	                // Capacity is updated before the new storage is installed. Capacity reports
	                // the requested size from then on.
	                _wf._capacity = requestedSize;
	                _wf.AnalogData = new AnalogData<TData>(new TData[requestedSize], 0, requestedSize);
	            }
	            else if (requestedSize != _wf.AnalogData.SampleCount)
	            {
	                // The same array and StartIndex are kept, and only the reported sample count
	                // changes.
	                _wf.AnalogData = new AnalogData<TData>(_wf.AnalogData.GetData(), _wf.AnalogData.StartIndex, requestedSize);
	            }
	            return GetBuffer();
	        }

	        public ArraySegment<TData> GetBuffer()
	        {
	            // The segment is built from the array returned by GetData, offset by StartIndex,
	            // and covering exactly SampleCount elements.
	            return new ArraySegment<TData>(_wf.AnalogData.GetData(), _wf.AnalogData.StartIndex, _wf.AnalogData.SampleCount);
	        }

	        public int Capacity
	        {
	            get { return _wf._capacity; }
	        }

	        #region Internally shared events

	        public event EventHandler<WaveformChangedEventArgs<TData>> Changed
	        {
	            // Lock-free add. If another thread replaced _handler between the read and the
	            // CompareExchange, the exchange returns that newer delegate. The loop then
	            // combines again against it, so no concurrent subscription is lost.
	            add 
	            {
	                EventHandler<WaveformChangedEventArgs<TData>> current = _handler;
	                EventHandler<WaveformChangedEventArgs<TData>> previous;
	                do
	                {
	                    previous = current;
	                    EventHandler<WaveformChangedEventArgs<TData>> next = (EventHandler<WaveformChangedEventArgs<TData>>)Delegate.Combine(previous, value);
	                    current = Interlocked.CompareExchange(ref _handler, next, previous);
	                }
	                while (current != previous);
	            }

	            // Lock-free remove, with the same retry rule as add. Removing a handler that was
	            // never added leaves the delegate unchanged and ends the loop on the first pass.
	            remove
	            {
	                EventHandler<WaveformChangedEventArgs<TData>> current = _handler;
	                EventHandler<WaveformChangedEventArgs<TData>> previous;
	                do
	                {
	                    previous = current;
	                    EventHandler<WaveformChangedEventArgs<TData>> next = (EventHandler<WaveformChangedEventArgs<TData>>)Delegate.Remove(previous, value);
	                    current = Interlocked.CompareExchange(ref _handler, next, previous);
	                }
	                while (current != previous);
	            }
	        }

	        public void OnChanged(int sampleIndex, int sampleCount, WaveformChangeType changeType)
	        {
	            // The event args are bound to this service's waveform, not to the caller.
	            var eventArgs = new WaveformChangedEventArgs<TData>(_wf, sampleIndex, sampleCount, changeType);
	            OnChanged(eventArgs);
	        }

	        /// <summary>
	        /// Goes through the waveform's OnChanged, so Data changes also mark the stored data as
	        /// changed before subscribers are notified.
	        /// </summary>
	        public void OnChanged(WaveformChangedEventArgs<TData> e)
	        {
	            if (e == null) throw ExceptionBuilderBase.ArgumentNull("e");
	            _wf.OnChanged(e);
	        }

	        /// <summary>
	        /// Called by the waveform after its own bookkeeping, so the event is raised directly
	        /// here. With no subscribers nothing happens.
	        /// </summary>
	        public void OnChangedInternal(WaveformChangedEventArgs<TData> e)
	        {
	            if (e == null) throw ExceptionBuilderBase.ArgumentNull("e");
	            if (_handler != null)
	                _handler(this, e);
	        }

	        public void InvalidateData()
	        {
	            // The data is marked as changed without raising Changed.
	            _wf._analogData.OnChanged();
	        }

	        #endregion
	    }

	    #endregion
	}
}
