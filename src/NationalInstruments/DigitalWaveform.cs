using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

using NationalInstruments.DataInfrastructure;
using NationalInstruments.Restricted;
using NationalInstruments.Internal;

namespace NationalInstruments
{
	/// <summary>
	/// Represents a set of digital signals acquired or generated in a program as a function of time.
	/// </summary>
	[Serializable]
	public sealed class DigitalWaveform : IServiceProvider, ISerializable, ICloneable
	{
		private const string DigitalDataKey = "DigitalData";
		private const string ExtendedPropertiesKey = "ExtendedProperties";
		private const string TimingKey = "Timing";
		private const string PrecisionTimingKey = "PrecisionTiming";
		private const string IsPrecisionTimingInitializedKey = "IsPrecisionTimingInitialized";
		private const byte AllLinesMask8 = 0xFF;
		private const ushort AllLinesMask16 = 0xFFFF;
		private const uint AllLinesMask32 = 0xFFFFFFFF;
		private const string DefaultWaveformName = "";
		private const string DefaultSignalName = "";
		/// <summary>
		/// New and deserialized instances start dirty, so the first GetSignalNames call reads
		/// NI_LineNames.
		/// </summary>
		private const bool DefaultSignalsDirty = true;
		private static readonly string[] DefaultSignalNames = new string[0];
		/// <summary>
		/// Splits on a comma plus any following whitespace, so both "a, b" and "a,b" yield {"a",
		/// "b"}.
		/// </summary>
		private static readonly Regex SignalStringSplitter = new Regex(",\\s*");

		private DigitalData _digitalData;
		private DigitalWaveformSignalCollection _signals;
		private DigitalWaveformSampleCollection _samples;
		private WaveformTiming _timing;
		private PrecisionWaveformTiming _precisionTiming;
		private bool _isPrecisionTimingInitialized;
		private ExtendedPropertyDictionary _extendedProperties;
		private InternalStorageService _waveformService;
		private string[] _signalNames;
		private bool _signalsDirty;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DigitalWaveform"/> class.
		/// </summary>
		/// <param name="sampleCount">
		/// The number of samples in the waveform.
		/// </param>
		/// <param name="signalCount">
		/// The number of signals in the waveform.
		/// </param>
		public DigitalWaveform(int sampleCount, int signalCount)
		{
			if (sampleCount < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
			}

			if (signalCount < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("signalCount");
			}

			_digitalData = new DigitalData(sampleCount, signalCount);
			_timing = WaveformTiming.Empty;
			_precisionTiming = PrecisionWaveformTiming.Empty;
			_extendedProperties = new ExtendedPropertyDictionary();
			_signalNames = DefaultSignalNames;
			_signalsDirty = DefaultSignalsDirty;
			// These property writes happen before the ValueChanged handler is attached, so they
			// raise no Changed event. OnChanged would otherwise reach _waveformService, which
			// stays null until InitializeComponent runs below.
			PopulateSignalsExtendedProperties(signalCount);

			// Initialize extended property for waveform name.
			ExtendedProperties["NI_ChannelName"] = DefaultWaveformName;

			// At this point we need to add the event.  The waveform cannot be considered fully constructed
			// until the event has been hooked up.  Consider it an error case during construction if the user code
			// causes us to raise these events.
			ExtendedProperties.ValueChanged += OnExtendedPropertiesValueChanged;

			// Runs last, because the collections and the service it builds read the data and
			// properties set above.
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DigitalWaveform"/> class.
		/// </summary>
		/// <param name="sampleCount">
		/// The number of samples in the waveform.
		/// </param>
		/// <param name="signalCount">
		/// The number of signals in the waveform.
		/// </param>
		/// <param name="defaultValue">
		/// All of the samples in the resulting waveform will have this digital state.
		/// </param>
		public DigitalWaveform(int sampleCount, int signalCount, DigitalState defaultValue)
			: this(sampleCount, signalCount)
		{
			// The chained constructor has already allocated the data, so an undefined value, such
			// as a byte cast outside the enum's range, is rejected after allocation and the
			// instance is never returned.
			if (!Enum.IsDefined(typeof(DigitalState), defaultValue))
			{
				throw ExceptionBuilderBase.InvalidEnumArgument("defaultValue", (byte)defaultValue, typeof(DigitalState));
			}

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				for (int signalIndex = 0; signalIndex < signalCount; signalIndex++)
				{
					// Overwrites every cell. With zero samples or zero signals the loop does
					// nothing.
					_digitalData[sampleIndex, signalIndex] = defaultValue;
				}
			}
		}

		/// <summary>
		/// Initializes extended properties collection to store the line names for signal arrays.
		/// </summary>
		internal void PopulateSignalsExtendedProperties(int signalCount)
		{
			// One empty name per signal. With 3 signals the stored string is ", , " (three empty
			// names joined by ", ").
			string[] signalNames = new string[signalCount];

			for (int i = 0; i < signalNames.Length; i++)
			{
				signalNames[i] = DefaultSignalName;
			}

			// Initialize extended property with an array of signal names.
			ExtendedProperties["NI_LineNames"] = JoinSignals(signalNames);
		}

		/// <summary>
		/// The ", " separator must stay compatible with SignalStringSplitter, which splits on a
		/// comma followed by any whitespace.
		/// </summary>
		internal string JoinSignals(string[] signalNames)
		{
			return string.Join(", ", signalNames);
		}

		#endregion Constructors

		#region Methods
		#region Internal Methods

		/// <summary>
		/// Signal names are parsed lazily from the NI_LineNames extended property and cached until
		/// that property changes.
		/// </summary>
		internal string[] GetSignalNames()
		{
			// If the label is outdated, get the new labels.
			if (_signalsDirty)
			{
				RefreshSignals();
			}

			return _signalNames;
		}

		private void RefreshSignals()
		{
			// The flag is cleared first. If NI_LineNames is missing or not a string, the cache
			// becomes an empty array rather than keeping the previous names.
			_signalsDirty = false;
			_signalNames = new string[0];

			string labels = ExtendedProperties["NI_LineNames"] as string;
			if (labels != null)
			{
				// Example: "A, B,C" splits into {"A", "B", "C"}.
				_signalNames = SignalStringSplitter.Split(labels);
			}
		}

		private void OnExtendedPropertiesValueChanged(object sender, ExtendedPropertyChangedEventArgs e)
		{
			// If signal names has changed on extended properties, mark it as dirty to refresh later.
			// Also raise digital waveform changed event. 
			if (e.Key == "NI_LineNames")
			{
				_signalsDirty = true;
				OnChanged(new DigitalWaveformChangedEventArgs(this, DigitalChangeType.Label));
			}
		}

		private void InitializeComponent()
		{
			_signals = new DigitalWaveformSignalCollection(this);
			_samples = new DigitalWaveformSampleCollection(this);

			// We don't reset the waveform service because the user might hold onto
			// this reference and we don't want it to become pointing at us anymore.
			if (_waveformService == null)
			{
				_waveformService = new InternalStorageService(this);
			}
		}

		#region Serialization Helpers

		private DigitalWaveform(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("info");
			}

			// De-serialize all data members for DigitalWaveform instance.
			// If the de-serialization information does not exist,
			// ArgumentException will be thrown by serialization object insted of us.
			_digitalData = (DigitalData)info.GetValue(DigitalDataKey, typeof(DigitalData));
			_timing = (WaveformTiming)info.GetValue(TimingKey, typeof(WaveformTiming));
			_precisionTiming = (PrecisionWaveformTiming)info.GetValue(PrecisionTimingKey, typeof(PrecisionWaveformTiming));
			_isPrecisionTimingInitialized = info.GetBoolean(IsPrecisionTimingInitializedKey);
			_extendedProperties = (ExtendedPropertyDictionary)info.GetValue(ExtendedPropertiesKey, typeof(ExtendedPropertyDictionary));

			// Signal names are not serialized. The cache starts dirty, so it is rebuilt from the
			// restored NI_LineNames property on first use.
			_signalNames = DefaultSignalNames;
			_signalsDirty = DefaultSignalsDirty;

			// At this point we need to add the event.  The waveform cannot be considered fully constructed
			// Until the event has been hooked up.
			ExtendedProperties.ValueChanged += OnExtendedPropertiesValueChanged;

			// _waveformService is always null in this constructor, so a new service with no
			// subscribers is created. Changed subscribers are not carried across serialization.
			InitializeComponent();
		}

		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("info");
			}

			// Serialize all data members for DigitalWaveform instance.
			info.AddValue(DigitalDataKey, _digitalData);
			info.AddValue(TimingKey, _timing);
			info.AddValue(PrecisionTimingKey, _precisionTiming);
			info.AddValue(IsPrecisionTimingInitializedKey, _isPrecisionTimingInitialized);
			// The keys written here must match those read in the deserialization constructor.
			// Signal names, collections and the service are rebuilt on load rather than stored.
			info.AddValue(ExtendedPropertiesKey, _extendedProperties);
		}
		#endregion Serialization Helpers

		#region Clone

		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns>
		/// The cloned digital waveform instance.
		/// </returns>
		public DigitalWaveform Clone()
		{
			// Create a new DigitalData instance with the specified sample and signal counts.
			DigitalWaveform cloned = new DigitalWaveform(Samples.Count, Signals.Count);

			// Copy all data members for DigitalWaveform instance.
			cloned._digitalData = this._digitalData.Clone();
			cloned._timing = this._timing;
			cloned._precisionTiming = this._precisionTiming;
			cloned._isPrecisionTimingInitialized = this._isPrecisionTimingInitialized;
			// The constructor attached its handler to the dictionary that is replaced here. The
			// clone's handler is therefore attached again below; without it, line-name changes on
			// the clone would never mark its names dirty.
			cloned._extendedProperties = this._extendedProperties.Clone();
			// Forces the clone to parse names from its copied properties instead of using the
			// constructor's defaults.
			cloned._signalsDirty = true;
			cloned._extendedProperties.ValueChanged += cloned.OnExtendedPropertiesValueChanged;

			// The clone keeps the service created by its own constructor, so Changed subscribers
			// of this instance are not copied to it.
			return cloned;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion Clone

		/// <summary>
		/// Gets the signal index based on the specified one when flops.
		/// </summary>
		/// <param name="signalIndex">
		/// A <see cref="System.Int32"/> that specifies the index value of the signal.
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/> that at the specified index flop signals.
		/// </returns>
		internal int FlopSignalIndex(int signalIndex)
		{
			return _digitalData.FlopSignalIndex(signalIndex);
		}

		/// <summary>
		/// Raises the Changed event with the provided event data.
		/// </summary>
		/// <param name="e">
		/// The <see cref="NationalInstruments.Restricted.DigitalWaveformChangedEventArgs"/> containing
		/// data about the event.
		/// </param>
		internal void OnChanged(DigitalWaveformChangedEventArgs e)
		{
			// If the event we are raising means the data has changed, give the
			// cached data access below a chance to update itself.  We want to do
			// this *before* we call OnChangedInternal to ensure that our cache is
			// current before any user code runs.
			if ((e.ChangeType & DigitalChangeType.Data) == DigitalChangeType.Data)
			{
				// ChangeType is tested as a bit flag, so a combined change that includes Data also
				// refreshes the cache.
				_digitalData.OnChanged();
			}

			_waveformService.OnChangedInternal(e);
		}
		#endregion Internal Methods
		#endregion

		#region Properties
		#region Internal Properties
		/// <summary>
		/// Gets the internal digital data object referenced by the digital waveform.
		/// </summary>
		internal DigitalData DigitalData
		{
			get
			{
				return _digitalData;
			}
		}

		/// <summary>
		/// Gets the collection stored inside of DigitalData.
		/// </summary>
		internal ICollection DataCollection
		{
			get
			{
				return _digitalData.DataCollection;
			}
		}
		#endregion Internal Properties
		#endregion
		#region Overriden Methods
		/// <summary>
		/// Returns a string that shows the Samples.Count and Signals.Count for this 
		/// DigitalWaveform.
		/// </summary>
		public override string ToString()
		{
			// Invariant culture keeps the counts formatted the same on every machine.
			return string.Format(CultureInfo.InvariantCulture, "{0}: SampleCount={1}, SignalCount={2}",
				GetType().Name,  Samples.Count, Signals.Count);
		}
		#endregion
		#region Static Methods

		/// <overloads>
		/// <summary>
		/// Copies the specified number of states from the source <see cref="DigitalWaveform"/> to the specifed
		/// destination <see cref="DigitalWaveform"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Regardless of whether this instance or the destination waveform is backed by external storage, this
		/// method will copy the specified number of digital states to the destination waveform.  The destination
		/// instance will then reflect the values in this instance that are in the range specified.  The ranges
		/// specified by the user will be bounds checked, and an exception will be thrown if the user requests a
		/// range that does not exist.
		/// </para>
		/// </remarks>
		/// </overloads>
		/// <param name="sourceWaveform">
		/// The source digital waveform from which the data will be copied.
		/// </param>
		/// <param name="destinationWaveform">
		/// The destination digital waveform that will receive the data.
		/// </param>
		/// <param name="sampleCount">
		/// The number of samples in the source digital waveform from which the data should be copied.
		/// </param>
		/// <param name="signalCount">
		/// The number of channels in the source digital waveform from which the data should be copied.
		/// </param>
		public static void CopyStates(DigitalWaveform sourceWaveform, DigitalWaveform destinationWaveform, int sampleCount, int signalCount)
		{
			CopyStates(sourceWaveform, 0, 0, destinationWaveform, 0, 0, sampleCount, signalCount);
		}

		/// <remarks>
		/// <para>
		/// Regardless of whether this instance or the destination waveform is backed by external storage, this
		/// method will copy the specified number of digital states to the destination waveform.  The destination
		/// instance will then reflect the values in this instance that are in the range specified.  The ranges
		/// specified by the user will be bounds checked, and an exception will be thrown if the user requests a
		/// range that does not exist.
		/// </para>
		/// </remarks>
		/// <param name="sourceWaveform">
		/// The source digital waveform from which the data will be copied.
		/// </param>
		/// <param name="sourceSampleIndex">
		/// The sample index within the source digital waveform from which the data should be copied.
		/// </param>
		/// <param name="sourceSignalIndex">
		/// The signal index within the source digital waveform from which the data should be copied.
		/// </param>
		/// <param name="destinationWaveform">
		/// The destination digital waveform that will receive the data.
		/// </param>
		/// <param name="destinationSampleIndex">
		/// The sample index within the destination digital waveform to which the data should be copied.
		/// </param>
		/// <param name="destinationSignalIndex">
		/// The signal index within the destination digital waveform to which the data should be copied.
		/// </param>
		/// <param name="sampleCount">
		/// The number of samples in the source digital waveform from which the data should be copied.
		/// </param>
		/// <param name="signalCount">
		/// The number of channels in the source digital waveform from which the data should be copied.
		/// </param>
		public static void CopyStates(DigitalWaveform sourceWaveform, int sourceSampleIndex, int sourceSignalIndex, DigitalWaveform destinationWaveform, int destinationSampleIndex, int destinationSignalIndex, int sampleCount, int signalCount)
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

			if (sourceSignalIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sourceSignalIndex");
			}

			if (destinationSampleIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("destinationSampleIndex");
			}

			if (destinationSignalIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("destinationSignalIndex");
			}

			if (sampleCount < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
			}

			if (signalCount < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("signalCount");
			}

			// Each range must fit inside its own waveform. Zero counts pass these checks.
			if (sourceSampleIndex + sampleCount > sourceWaveform.Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sourceSampleIndex",
					"sampleCount", "samples", "sourceWaveform");
			}

			if (destinationSampleIndex + sampleCount > destinationWaveform.Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("destinationSampleIndex",
					"sampleCount", "samples", "destinationWaveform");
			}

			if (sourceSignalIndex + signalCount > sourceWaveform.Signals.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sourceSignalIndex",
					"signalCount", "signals", "sourceWaveform");
			}

			if (destinationSignalIndex + signalCount > destinationWaveform.Signals.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("destinationSignalIndex",
					"signalCount", "signals", "destinationWaveform");
			}

			// No Changed event is raised on the destination here.
			DigitalData.Copy(sourceWaveform._digitalData, sourceSampleIndex, sourceSignalIndex, destinationWaveform._digitalData, destinationSampleIndex, destinationSignalIndex, sampleCount, signalCount);
		}

		/// <summary>
		/// Compares this instance to the provided expectedWaveform instance.
		/// </summary>
		/// <remarks>
		/// If the sample counts between the two instances are not equal then the test will be performed 
		/// only on the overlapping regions of the waveforms.
		/// </remarks>
		/// <param name="expectedWaveform">
		/// The digital waveform containing the expected data.
		/// </param>
		/// <returns>
		/// A digital waveform testing result instance that contains the comparison
		/// results of the two waveforms.
		/// </returns>
		public DigitalWaveformTestResult Test(DigitalWaveform expectedWaveform)
		{
			if (expectedWaveform == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("expectedWaveform");
			}

			// Compares only the overlap starting at sample 0. With 10 samples here and 7 expected,
			// samples 0 through 6 are compared.
			int sampleCountToTest = (Samples.Count < expectedWaveform.Samples.Count) ?
				Samples.Count : expectedWaveform.Samples.Count;

			return Test(0, expectedWaveform, 0, sampleCountToTest);
		}

		/// <overloads>
		/// <summary>
		/// Compares the test data in this waveform instance to the expected state data.
		/// </summary>
		/// </overloads>
		/// <param name="startSample">
		/// The starting sample for the test .
		/// </param>
		/// <param name="expectedWaveform">
		/// The digital waveform containing the expected data.
		/// </param>
		/// <param name="expectedStartSample">
		/// Index of the first sample in the waveform to compare to.  .
		/// </param>
		/// <param name="sampleCount">
		/// The number of samples to compare in both waveforms.  
		/// </param>
		/// <returns>
		/// A digital waveform test results instance that contains the comparision results of the two waveforms.
		/// </returns>
		public DigitalWaveformTestResult Test(int startSample, DigitalWaveform expectedWaveform, int expectedStartSample, int sampleCount)
		{
			if (expectedWaveform == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("expectedWaveform");
			}

			if (startSample < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("startSample");
			}

			if (expectedStartSample < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("expectedStartSample");
			}

			if (sampleCount < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleCount");
			}

			// Signals are matched by index, so both waveforms need the same signal count. Sample
			// counts may differ as long as both ranges fit.
			if (Signals.Count != expectedWaveform.Signals.Count)
			{
				throw ExceptionBuilder.SignalCountNotEqual();
			}

			if (startSample + sampleCount > Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("startSample",
					"sampleCount", "samples", "this waveform");
			}

			if (expectedStartSample + sampleCount > expectedWaveform.Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("expectedStartSample",
					"sampleCount", "samples", "expectedWaveform");
			}

			List<DigitalWaveformFailure> failedStates = new List<DigitalWaveformFailure>();

			//Compare the digital states in this waveform to those in the provided waveform starting at the specified expectedStartSample.
			for (int i = 0; i < sampleCount; i++)
			{
				for (int j = 0; j < Signals.Count; j++)
				{
					// startSample and expectedStartSample are advanced after each row, so here
					// they hold the current sample positions, which are what a failure records.
					DigitalState state = Samples[startSample].States[j];
					DigitalState expectedDigitalState = expectedWaveform.Samples[expectedStartSample].States[j];
					// A true result from DigitalStateUtility.Test is recorded as a failure for
					// that sample pair and signal.
					if (DigitalStateUtility.Test(state, expectedDigitalState))
					{
						DigitalWaveformFailure failure = new DigitalWaveformFailure(
							startSample, expectedStartSample, j, state, expectedDigitalState);

						failedStates.Add(failure);
					}
				}

				startSample++;
				expectedStartSample++;
			}

			// With sampleCount 0 the result holds no failures.
			return new DigitalWaveformTestResult(failedStates.ToArray());
		}
		#endregion

		#region Create from ports

		#region Byte
		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(byte[,] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int sampleCount = samples.GetLength(0);
			byte[] masks = new byte[sampleCount];
			for (int i = 0; i < masks.Length; i++)
			{
				masks[i] = AllLinesMask8;
			}

			return FromPorts(samples, masks);
		}

		/// <remarks>
		/// The returned digital waveforms contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <param name="masks">
		/// An array of signal masks to apply to each waveform.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(byte[,] samples, byte[] masks)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			if (masks == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("masks");
			}

			int sampleCount = samples.GetLength(0);
			int signalCount = samples.GetLength(1);
			// One mask is needed per row; masks[i] selects the lines of the waveform built from
			// row i.
			if (sampleCount != masks.Length)
			{
				throw ExceptionBuilder.WaveformMaskNotEqual();
			}

			// Each row of the input becomes its own waveform. Dimension 0 is the number of
			// waveforms, and dimension 1 becomes each waveform's sample count. The row buffer is
			// reused because FromPortHelper reads every value into a new waveform before the next
			// row overwrites it.
			DigitalWaveform[] result = new DigitalWaveform[sampleCount];
			byte[] oneSample = new byte[signalCount];

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				// BlockCopy counts in bytes, and a rectangular array is laid out row by row, so
				// row sampleIndex starts at sampleIndex*signalCount elements. Example: for a
				// byte[3,4], row 2 starts at byte offset 8 and is 4 bytes long.
				Buffer.BlockCopy(samples, sampleIndex * signalCount * Marshal.SizeOf(typeof(byte)), oneSample, 0, signalCount * Marshal.SizeOf(typeof(byte)));

				result[sampleIndex] = FromPort(oneSample, masks[sampleIndex]);
			}

			return result;
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(byte[] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			return FromPort(samples, AllLinesMask8);
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source and mask.
		/// </summary>
		/// <remarks>
		/// The returned digital waveform contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <param name="mask">
		/// A signal mask to apply to the waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(byte[] samples, byte mask)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(mask, Marshal.SizeOf(typeof(byte)));

			return FromPortHelper(samples, indices);
		}
		#endregion Byte

		#region Short
		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(short[,] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int sampleCount = samples.GetLength(0);
			short[] masks = new short[sampleCount];
			for (int i = 0; i < masks.Length; i++)
			{
				// 0xFFFF becomes -1 as a short, which still selects all 16 lines.
				masks[i] = unchecked((short)AllLinesMask16);
			}

			return FromPorts(samples, masks);
		}

		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <remarks>
		/// The returned digital waveforms contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <param name="masks">
		/// An array of signal masks to apply to each waveform.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(short[,] samples, short[] masks)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			if (masks == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("masks");
			}

			int sampleCount = samples.GetLength(0);
			int signalCount = samples.GetLength(1);
			if (sampleCount != masks.Length)
			{
				throw ExceptionBuilder.WaveformMaskNotEqual();
			}

			DigitalWaveform[] result = new DigitalWaveform[sampleCount];
			short[] oneSample = new short[signalCount];

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				// Offsets here are in bytes. For a short[3,4], row 2 starts at 2*4*2 = 16 bytes
				// and spans 8 bytes.
				Buffer.BlockCopy(samples, sampleIndex * signalCount * Marshal.SizeOf(typeof(short)), oneSample, 0, signalCount * Marshal.SizeOf(typeof(short)));

				result[sampleIndex] = FromPort(oneSample, masks[sampleIndex]);
			}

			return result;
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(short[] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(AllLinesMask16, Marshal.SizeOf(typeof(ushort)));

			return FromPortHelper(samples, indices);
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <remarks>
		/// The returned digital waveform contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <param name="mask">
		/// A signal mask to apply to the waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(short[] samples, short mask)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			// Casting a negative short to uint sign-extends it, so -1 becomes 0xFFFFFFFF.
			// GetIndices scans only the low 16 bits here, so the extra high bits add no signals.
			int[] indices = GetIndices(unchecked((uint)mask), Marshal.SizeOf(typeof(ushort)));

			return FromPortHelper(samples, indices);
		}
		#endregion Short

		#region UShort
		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform[] FromPorts(ushort[,] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int sampleCount = samples.GetLength(0);
			ushort[] masks = new ushort[sampleCount];
			for (int i = 0; i < masks.Length; i++)
			{
				masks[i] = AllLinesMask16;
			}

			return FromPorts(samples, masks);
		}

		/// <remarks>
		/// The returned digital waveforms contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <param name="masks">
		/// An array of signal masks to apply to each waveform.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform[] FromPorts(ushort[,] samples, ushort[] masks)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			if (masks == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("masks");
			}

			int sampleCount = samples.GetLength(0);
			int signalCount = samples.GetLength(1);
			if (sampleCount != masks.Length)
			{
				throw ExceptionBuilder.WaveformMaskNotEqual();
			}

			DigitalWaveform[] result = new DigitalWaveform[sampleCount];
			ushort[] oneSample = new ushort[signalCount];

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				Buffer.BlockCopy(samples, sampleIndex * signalCount * Marshal.SizeOf(typeof(ushort)), oneSample, 0, signalCount * Marshal.SizeOf(typeof(ushort)));

				result[sampleIndex] = FromPort(oneSample, masks[sampleIndex]);
			}

			return result;
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform FromPort(ushort[] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			return FromPort(samples, AllLinesMask16);
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <remarks>
		/// The returned digital waveform contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <param name="mask">
		/// A signal mask to apply to the waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform FromPort(ushort[] samples, ushort mask)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(mask, Marshal.SizeOf(typeof(ushort)));

			return FromPortHelper(samples, indices);
		}
		#endregion UShort

		#region Int
		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(int[,] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int sampleCount = samples.GetLength(0);
			int[] masks = new int[sampleCount];
			for (int i = 0; i < masks.Length; i++)
			{
				// 0xFFFFFFFF does not fit in an int without unchecked. It becomes -1, which still
				// selects all 32 lines.
				masks[i] = unchecked((int)AllLinesMask32);
			}

			return FromPorts(samples, masks);
		}

		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <remarks>
		/// The returned digital waveforms contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <param name="masks">
		/// An array of signal masks to apply to each waveform.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		public static DigitalWaveform[] FromPorts(int[,] samples, int[] masks)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			if (masks == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("masks");
			}

			int sampleCount = samples.GetLength(0);
			int signalCount = samples.GetLength(1);
			if (sampleCount != masks.Length)
			{
				throw ExceptionBuilder.WaveformMaskNotEqual();
			}

			DigitalWaveform[] result = new DigitalWaveform[sampleCount];
			int[] oneSample = new int[signalCount];

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				// Offsets here are in bytes. For an int[2,5], row 1 starts at 1*5*4 = 20 bytes and
				// spans 20 bytes.
				Buffer.BlockCopy(samples, sampleIndex * signalCount * Marshal.SizeOf(typeof(int)), oneSample, 0, signalCount * Marshal.SizeOf(typeof(int)));

				result[sampleIndex] = FromPort(oneSample, masks[sampleIndex]);
			}

			return result;
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(int[] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(AllLinesMask32, Marshal.SizeOf(typeof(uint)));

			return FromPortHelper(samples, indices);
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <remarks>
		/// The returned digital waveform contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <param name="mask">
		/// A signal mask to apply to the waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		public static DigitalWaveform FromPort(int[] samples, int mask)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(unchecked((uint)mask), Marshal.SizeOf(typeof(uint)));

			return FromPortHelper(samples, indices);
		}
		#endregion Int

		#region UInt
		/// <summary>
		/// Creates an array of digital waveforms from the specified source at each sample.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform[] FromPorts(uint[,] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int sampleCount = samples.GetLength(0);
			uint[] masks = new uint[sampleCount];
			for (int i = 0; i < masks.Length; i++)
			{
				masks[i] = AllLinesMask32;
			}

			return FromPorts(samples, masks);
		}

		/// <remarks>
		/// The returned digital waveforms contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the array of digital waveforms.
		/// </param>
		/// <param name="masks">
		/// An array of signal masks to apply to each waveform.
		/// </param>
		/// <returns>
		/// An array of digital waveform instances.
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform[] FromPorts(uint[,] samples, uint[] masks)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			if (masks == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("masks");
			}

			int sampleCount = samples.GetLength(0);
			int signalCount = samples.GetLength(1);
			if (sampleCount != masks.Length)
			{
				throw ExceptionBuilder.WaveformMaskNotEqual();
			}

			DigitalWaveform[] result = new DigitalWaveform[sampleCount];
			uint[] oneSample = new uint[signalCount];

			for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
			{
				Buffer.BlockCopy(samples, sampleIndex * signalCount * Marshal.SizeOf(typeof(uint)), oneSample, 0, signalCount * Marshal.SizeOf(typeof(uint)));

				result[sampleIndex] = FromPort(oneSample, masks[sampleIndex]);
			}

			return result;
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform FromPort(uint[] samples)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			return FromPort(samples, AllLinesMask32);
		}

		/// <summary>
		/// Creates a digital waveform instance from the specified source.
		/// </summary>
		/// <remarks>
		/// The returned digital waveform contains only those signals for which the specified mask has a one.
		/// </remarks>
		/// <param name="samples">
		/// The digital samples from which to create the digital waveform.
		/// </param>
		/// <param name="mask">
		/// A signal mask to apply to the waveform.
		/// </param>
		/// <returns>
		/// A digital waveform instance. 
		/// </returns>
		[CLSCompliant(false)]
		public static DigitalWaveform FromPort(uint[] samples, uint mask)
		{
			if (samples == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("samples");
			}

			int[] indices = GetIndices(mask, Marshal.SizeOf(typeof(uint)));

			return FromPortHelper(samples, indices);
		}
		#endregion UInt

		/// <summary>
		/// Returns, in ascending order, the bit positions set in the low typeSize*8 bits of mask.
		/// Example: mask 0x05 with typeSize 1 gives {0, 2}. A zero mask gives an empty array, which
		/// produces a waveform with no signals.
		/// </summary>
		private static int[] GetIndices(uint mask, int typeSize)
		{
			List<int> indices = new List<int>();
			int signalCount = typeSize * 8; // 8-bit per byte

			// Fill an array with indices of the set bits that represent the
			// resulting array signal channels.
			for (int i = 0; i < signalCount; i++)
			{
				if (((mask >> i) & 0x01) == 0x01)
				{
					indices.Add(i);
				}
			}

			return indices.ToArray();
		}

		private static DigitalWaveform FromPortHelper(Array samples, int[] indices)
		{
			// Create a waveform that can hold desired values.
			DigitalWaveform result = new DigitalWaveform(samples.Length, indices.Length);

			for (int channelIndex = 0; channelIndex < result.Signals.Count; channelIndex++)
			{
				// Create a bit mask to check specific bit in the port.
				long mask = (long)1 << indices[channelIndex];

				// Check a bit at indices[channelIndex] for each sample, we don't need to check
				// other bits because the loop iterates exactly number of Signals.Count (== indices.Length) times. 
				for (int sampleIndex = 0; sampleIndex < result.Samples.Count; sampleIndex++)
				{
					// Each port value is widened to long so one bit test serves byte, short,
					// ushort, int and uint ports alike. Signed values sign-extend, so a short of
					// -1 becomes a long with every bit set and reads as all lines high.
					long sample = (long)DataConverter.Convert(samples.GetValue(sampleIndex), typeof(long));

					// A line is ForceUp only when its bit is set. Example: indices {0, 2} with
					// port value 5 (binary 101) give ForceUp on both signals, while value 4
					// (binary 100) gives ForceDown on signal 0 and ForceUp on signal 1.
					if (((mask & sample) == mask))
					{
						result.Samples[sampleIndex].States[channelIndex] = DigitalState.ForceUp;
					}
					else
					{
						result.Samples[sampleIndex].States[channelIndex] = DigitalState.ForceDown;
					}
				}
			}

			return result;
		}
		#endregion

		#region Public Properties
		#region Signals

		/// <summary>
		/// Gets a collection of digital signals belonging to this instance.
		/// </summary>
		public DigitalWaveformSignalCollection Signals
		{
			get { return _signals; }
		}
		#endregion Signals
		#region Samples

		/// <summary>
		/// Gets a collection of the digital samples from all the signals belonging to the same time step.
		/// </summary>
		public DigitalWaveformSampleCollection Samples
		{
			get { return _samples; }
		}
		#endregion Samples
		#region Timing

		/// <summary>
		/// Gets or sets the timing details for this instance.
		/// </summary>
		public WaveformTiming Timing
		{
			get
			{
				// If we have precision timing, but no timing value, we need to
				// initialize it.
				if ((_timing.IsEmpty()) && (!_precisionTiming.IsEmpty()))
				{
					// Regular timing is derived from precision timing on first read and then
					// cached. SetPrecisionTiming empties _timing, so a previously cached value is
					// not returned after precision timing changes.
					_timing = _precisionTiming.ToWaveformTiming();
				}

				return _timing;
			}

			set
			{
				if (value == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("value");
				}

				SetTiming(value, true);
			}
		}

		internal void SetTiming(WaveformTiming timing, bool raiseChangedEvent)
		{
			// Validation comes before any assignment, so a rejected value leaves both timing
			// fields unchanged.
			if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
			{
				throw ExceptionBuilder.IrregularTimingNotSupported();
			}

			// Timestamps must be valid for every current sample, using the sample count at the
			// time of the call.
			if (!WaveformUtility.AllTimeStampsValid(timing, Samples.Count))
			{
				throw ExceptionBuilder.SampleTimeStampOverflow();
			}   

			// Only change the values and throw event if we really need to.
			if (!_timing.Equals(timing))
			{
				// An equal value changes nothing and raises no event.
				this._timing = timing;

				// We're no longer initialized, so make sure we kill any pre-existing
				// precision timing values and flags.
				this._precisionTiming = PrecisionWaveformTiming.Empty;
				// Regular timing becomes the only stored source, and precision timing is derived
				// from it again on the next read.
				this._isPrecisionTimingInitialized = false;

				// The no-event path is taken by SetTimingNoChangedEvent.
				if (raiseChangedEvent)
				{
					OnChanged(new DigitalWaveformChangedEventArgs(this, DigitalChangeType.Timing));
				}
			}
		}

		#endregion Timing
		#region Precision Timing

		/// <summary>
		/// Gets or sets precision timing information for this instance.
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// <para>
		/// The <paramref name="value"/> has a <see cref="PrecisionWaveformTiming.SampleIntervalMode"/>
		/// property value of <see cref="WaveformSampleIntervalMode.Irregular"/>.
		/// </para>
		/// <para>
		/// -or-
		/// </para>
		/// <para>
		/// The <paramref name="value"/> has a <see cref="PrecisionWaveformTiming.StartTime"/> value with a
		/// date greated than <see cref="DateTime.MaxValue"/> when added to itself and multiplied
		/// by the number of points in the waveform.
		/// </para>
		/// </exception>
		public PrecisionWaveformTiming PrecisionTiming
		{
			get
			{
				// If we have regular timing, but no precision timing, we need to
				// initialize it.
				if ((_precisionTiming.IsEmpty()) && (!_timing.IsEmpty()))
				{
					// Reading PrecisionTiming marks it initialized even when it was only derived
					// from regular timing. IsPrecisionTimingInitialized therefore reports that
					// precision timing was requested or set.
					_precisionTiming = PrecisionWaveformTiming.FromWaveformTiming(_timing);
					_isPrecisionTimingInitialized = true;
				}

				return _precisionTiming;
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
			// Validation comes before any assignment, so a rejected value leaves both timing
			// fields unchanged.
			if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Irregular)
			{
				throw ExceptionBuilder.IrregularTimingNotSupported();
			}

			if (!timing.AllTimeStampsValid(Samples.Count))
			{
				throw ExceptionBuilder.SampleTimeStampOverflow();
			}

			// Only change the values and throw event if we really need to.
			if (!_precisionTiming.Equals(timing))
			{
				this._precisionTiming = timing;
				// Precision timing becomes the only stored source, and regular timing is derived
				// from it on the next read of Timing.
				this._isPrecisionTimingInitialized = true;

				// Null our regular timing.
				this._timing = WaveformTiming.Empty;

				if (raiseChangedEvent)
				{
					OnChanged(new DigitalWaveformChangedEventArgs(this, DigitalChangeType.Timing));
				}
			}
		}
		#endregion Precision Timing
		#region IsPrecisionTimingInitialized

		/// <summary>
		/// Gets a value indicating whether precision timing information has been 
		/// requested and initialized for this instance.
		/// </summary>
		public bool IsPrecisionTimingInitialized
		{
			get { return _isPrecisionTimingInitialized; }
		}

		#endregion IsPrecisionTimingInitialized
		#region TimeStamps

		/// <summary>
		/// Generate timestamps based on the timing and number of samples in this waveform.
		/// </summary>
		/// <returns>
		/// Timestamps corresponding to the stored regularly spaced waveform samples.
		/// </returns>
		public DateTime[] GetTimeStamps()
		{
			// Timestamps are generated only for regular timing that has a start timestamp. Other
			// timing throws before any argument is checked.
			if (Timing.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!Timing.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			return Timing.GetTimeStamps(Samples.Count);
		}

		/// <summary>
		/// Generate precision timestamps based on the timing and number of samples in this waveform.
		/// </summary>
		/// <returns>
		/// Precision timestamps corresponding to the stored regularly spaced waveform samples.
		/// </returns>
		public PrecisionDateTime[] GetPrecisionTimeStamps()
		{
			if (PrecisionTiming.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!PrecisionTiming.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			return PrecisionTiming.GetTimeStamps(Samples.Count);
		}
		#endregion TimeStamps
		#region Buffers

		/// <summary>
		/// Returns an indexed view over the waveform data.
		/// </summary>
		/// <param name="copy">
		/// Specifies whether to return the actual buffer or a copy of the waveform data.
		/// </param>
		/// <returns>
		/// If <paramref name="copy"/> is true, then a copy of the waveform
		/// data will be returned.  The user will be free to make modifications
		/// to the buffer without changing the waveform.
		/// </returns>
		public Buffer<DigitalSample> GetBuffer(bool copy)
		{
			return _digitalData.CreateBuffer(copy, ExtendedProperties);
		}

		/// <summary>
		/// Returns an indexed view over the waveform data.
		/// </summary>
		/// <returns>
		/// A <see cref="WritableBuffer{T}"/> object that refers to the same waveform data.
		/// </returns>
		public WritableBuffer<DigitalSample> GetWritableBuffer()
		{
			return _digitalData.CreateWritableBuffer(ExtendedProperties);
		}

		/// <summary>
		/// Returns an indexed view over the waveform timing.
		/// </summary>
		/// <returns>
		/// A <see cref="Buffer{T}"/> object that refers to the same waveform data.
		/// </returns>
		public Buffer<DateTime> GetTimeStampBuffer()
		{
			return Timing.GetBuffer(Samples.Count);
		}

		/// <summary>
		/// Returns an indexed view over the waveform timing.
		/// </summary>
		/// <returns>
		/// A <see cref="Buffer{T}"/> object that refers to the same waveform data.
		/// </returns>
		public Buffer<PrecisionDateTime> GetPrecisionTimeStampBuffer()
		{
			return PrecisionTiming.GetBuffer(Samples.Count);
		}
		#endregion Buffers
		#endregion Public Properties

		#region Public Indexers

		/// <overloads>
		/// <summary>
		/// Gets the specified number of timestamps from this waveform instance.
		/// </summary>
		/// </overloads>
		/// <param name="sampleIndex">
		/// The index of the first value to retrieve.
		/// </param>
		/// <param name="count">
		/// The number of timestamps to retrieve.
		/// </param>
		/// <returns>
		/// An array with the specified timestamps.
		/// </returns>
		public DateTime[] GetTimeStamps(
			int sampleIndex,
			int count)
		{
			if (Timing.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!Timing.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			if (count < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("count");
			}

			if (sampleIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
			}

			// The whole range must lie inside the waveform. count 0 with sampleIndex equal to
			// Samples.Count passes this check.
			if (sampleIndex + count > Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex",
					"count", "samples", "this waveform");
			}

			return Timing.GetTimeStamps(sampleIndex, count);
		}

		/// <summary>
		/// Gets the specified number of precision timestamps from this waveform instance.
		/// </summary>
		/// <param name="sampleIndex">
		/// The sample index at which to begin copying the values.
		/// </param>
		/// <param name="count">
		/// The number of samples to retrieve.
		/// </param>
		/// <returns>
		/// An array with the specified precision timestamps.
		/// </returns>
		public PrecisionDateTime[] GetPrecisionTimeStamps(
			int sampleIndex,
			int count)
		{
			if (PrecisionTiming.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!PrecisionTiming.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			if (count < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("count");
			}

			if (sampleIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
			}

			if (sampleIndex + count > Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex",
					"count", "samples", "this waveform");
			}

			return PrecisionTiming.GetTimeStamps(sampleIndex, count);
		}

		public void GetTimeStamps(
			int sampleIndex,
			int count,
			DateTime[] buffer,
			int arrayIndex)
		{
			if (buffer == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("buffer");
			}

			if (Timing.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!Timing.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			if (count < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("count");
			}

			if (sampleIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
			}

			if (sampleIndex + count > Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex",
					"count", "samples", "this waveform");
			}

			Timing.GetTimeStamps(sampleIndex, count, buffer, arrayIndex);
		}

		/// <summary>
		/// Gets the specified number of precision timestamps from this waveform instance.
		/// </summary>
		/// <param name="sampleIndex">
		/// The sample index at which to begin copying the values.
		/// </param>
		/// <param name="count">
		/// The number of samples to retrieve.
		/// </param>
		public void GetPrecisionTimeStamps(
			int sampleIndex,
			int count,
			PrecisionDateTime[] buffer,
			int arrayIndex)
		{
			if (buffer == null)
			{
				throw ExceptionBuilderBase.ArgumentNull("buffer");
			}

			if (PrecisionTiming.SampleIntervalMode != WaveformSampleIntervalMode.Regular ||
				!PrecisionTiming.HasTimeStamp)
			{
				throw ExceptionBuilder.CannotGenerateDigitalTimeStamps();
			}

			if (count < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("count");
			}

			if (sampleIndex < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
			}

			if (sampleIndex + count > Samples.Count)
			{
				throw ExceptionBuilder.ArrayCapacityOverflow("sampleIndex",
					"count", "samples", "this waveform");
			}

			PrecisionTiming.GetTimeStamps(sampleIndex, count, buffer, arrayIndex);
		}
		#endregion

		#region Well-known properties
		#region ExtendedProperties

		/// <summary>
		/// Gets a set of name-value pairs that can be used to store custom information.
		/// </summary>
		public ExtendedPropertyDictionary ExtendedProperties
		{
			get { return _extendedProperties; }
		}
		#endregion ExtendedProperties
		#region ChannelName

		/// <summary>
		/// Represents the name of the signal associated with the waveform.
		/// </summary>
		public string ChannelName
		{
			// A missing or non-string value reads as an empty string.
			get
			{
				// This should always be a string.  Xml serializable can sometimes be funky.
				return ExtendedProperties["NI_ChannelName"] as string ?? "";
			}

			set
			{
				if (value == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("value");
				}

				string originalName = ChannelName;
				// Setting the current name again writes nothing and raises no event.
				if (originalName != value)
				{
					ExtendedProperties["NI_ChannelName"] = value;
					OnChanged(new DigitalWaveformChangedEventArgs(this, DigitalChangeType.Label));
				}
			}
		}
		#endregion ChannelName
		#endregion Well-known properties

		#region IService Impementation

		object IServiceProvider.GetService(Type service)
		{
			// Only IDigitalWaveformService is served; any other type returns null.
			if (service == typeof(IDigitalWaveformService))
			{
				return _waveformService;
			}

			return null;
		}
		#endregion

		#region InternalStorageService
		/// <summary>
		/// Implements IDigitalWaveformService for one waveform and holds its Changed subscribers.
		/// InitializeComponent creates it only once, so reloading data keeps the same instance and
		/// its subscribers.
		/// </summary>
		private sealed class InternalStorageService : IDigitalWaveformService
		{
			private readonly DigitalWaveform _waveform;
			private DigitalWaveformChangedEventHandler _handler;

			public InternalStorageService(DigitalWaveform waveform)
			{
				_waveform = waveform;
			}

			#region Public Events
			public event DigitalWaveformChangedEventHandler Changed
			{
				// Lock-free add: the combined delegate is published only if _handler still equals
				// the value it was built from. Otherwise another thread changed it, and the loop
				// retries with the newer value.
				add
				{
					DigitalWaveformChangedEventHandler prior;
					DigitalWaveformChangedEventHandler current = _handler;

					do
					{
						prior = current;
						DigitalWaveformChangedEventHandler combined = (DigitalWaveformChangedEventHandler)Delegate.Combine(prior, value);
						current = Interlocked.CompareExchange(ref _handler, combined, prior);
					} while (current != prior);
				}

				// Same compare-and-swap retry as add, using Delegate.Remove.
				remove
				{
					DigitalWaveformChangedEventHandler prior;
					DigitalWaveformChangedEventHandler current = _handler;

					do
					{
						prior = current;
						DigitalWaveformChangedEventHandler combined = (DigitalWaveformChangedEventHandler)Delegate.Remove(prior, value);
						current = Interlocked.CompareExchange(ref _handler, combined, prior);
					} while (current != prior);
				}
			}
			#endregion Public Events

			#region Public Methods
			public void OnChanged(DigitalWaveformChangedEventArgs e)
			{
				if (e == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("e");
				}

				// Routes through the waveform, so Data changes refresh the cached data before
				// subscribers run.
				_waveform.OnChanged(e);
			}

			/// <remarks>
			/// This will set timing to <see cref="WaveformTiming.Empty"/> and
			/// <see cref="PrecisionTiming"/> to <see cref="PrecisionWaveformTiming.Empty"/> as well.
			/// </remarks>
			/// <exception cref="ArgumentNullException">
			/// <para>
			/// <paramref name="data"/> is null
			/// </para>
			/// </exception>
			public void LoadData(DigitalState[,] data)
			{
				LoadData(data, true);
			}

			/// <remarks>
			/// This will set timing to <see cref="WaveformTiming.Empty"/> and
			/// <see cref="PrecisionTiming"/> to <see cref="PrecisionWaveformTiming.Empty"/> as well.
			/// </remarks>
			/// <exception cref="ArgumentNullException">
			/// <para>
			/// <paramref name="data"/> is null
			/// </para>
			/// </exception>
			public void LoadDataNoChangedEvent(DigitalState[,] data)
			{
				LoadData(data, false);
			}

			/// <summary>
			/// Loads the data into the specified signal and optionally raises a changed event.
			/// This will set timing to <see cref="WaveformTiming.Empty"/> and
			/// <see cref="PrecisionTiming"/> to <see cref="PrecisionWaveformTiming.Empty"/> as well.
			/// </summary>
			/// <param name="data">
			/// A two-dimensional array indicating the new data for the waveform.  The first dimension is the
			/// sample index, the second dimension is the signal index.
			/// </param>
			/// <param name="raiseChangedEvent">
			/// true to raise the data changed event after loading the data; false otherwise.
			/// </param>
			/// <exception cref="ArgumentNullException">
			/// <para>
			/// <paramref name="data"/> is null
			/// </para>
			/// </exception>
			private void LoadData(DigitalState[,] data, bool raiseChangedEvent)
			{
				if (data == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("data");
				}

				_waveform._digitalData.LoadData(data);

				// We need to check if the waveform chunking has changed to validate
				// timing information requests.
				_waveform.InitializeComponent();

				// Only raise event if it is requested by the user.
				if (raiseChangedEvent)
				{
					// The range covers samples 0 up to Samples.Count as measured after the load.
					_waveform.OnChanged(new DigitalWaveformChangedEventArgs(_waveform, 0, _waveform.Samples.Count, DigitalChangeType.Data));
				}
			}

			/// <summary>
			/// Sets the new timing information for this measurement without raising additional events
			/// or marking anything as dirty.  This is used by the core device library.
			/// </summary>
			public void SetTimingNoChangedEvent(WaveformTiming timing)
			{
				_waveform.SetTiming(timing, false);
			}

			/// <summary>
			/// Sets the new timing information for this measurement without raising additional events
			/// or marking anything as dirty.  This is used by the core device library.
			/// </summary>
			public void SetTimingNoChangedEvent(PrecisionWaveformTiming timing)
			{
				_waveform.SetPrecisionTiming(timing, false);
			}

			public DigitalState[,] GetData()
			{
				return _waveform._digitalData.GetData();
			}

			public void InvalidateData()
			{
				// Refreshes cached data access without raising Changed.
				_waveform._digitalData.OnChanged();
			}

			#endregion Public Methods

			#region Internal Methods
			internal void OnChangedInternal(DigitalWaveformChangedEventArgs e)
			{
				if (e == null)
				{
					throw ExceptionBuilderBase.ArgumentNull("e");
				}

				// Copying to a local means a concurrent removal of the last handler cannot null
				// the field between the check and the call.
				DigitalWaveformChangedEventHandler handler = _handler;
				if (handler != null)
				{
					// Subscribers receive the service, not the waveform, as sender.
					handler(this, e);
				}
			}
			#endregion Internal Methods
		}
		#endregion InternalStorageService
	}
}
