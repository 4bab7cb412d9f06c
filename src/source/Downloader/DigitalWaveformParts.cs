/*
 * Gives per-sample and per-signal views of a digital waveform's state table, along with
 * serializable records of comparison failures and a test result that holds them. Each sample or
 * signal wrapper owns a DigitalStateCollection built from its owner waveform and its index. The
 * two collections create these wrappers on first access and cache them. Signal names live in the
 * owner's ExtendedProperties under "NI_LineNames" as one joined string, which is split and
 * rejoined through owner helpers. Signal indexes pass through FlopSignalIndex before they address
 * that name list.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments;
using NationalInstruments.Internal;
namespace NationalInstruments
{
	/// <summary>
	/// One mismatch found when testing a waveform: the sample and expected sample positions, the
	/// signal, and the actual and expected states. Custom serialization stores each field under a
	/// named key.
	/// </summary>
	[Serializable]
	public class DigitalWaveformFailure : ISerializable
	{
		/// <summary>
		/// These key strings must stay identical between the deserialization constructor and
		/// GetObjectData. Renaming one makes stored data unreadable.
		/// </summary>
		private const string SampleIndexKey = "SampleIndex";

		private const string ExpectedSampleIndexKey = "ExpectedSampleIndex";

		private const string SignalIndexKey = "SignalIndex";

		private const string ActualStateKey = "ActualState";

		private const string ExpectedStateKey = "ExpectedState";

		private int _sampleIndex;

		private int _expectedSampleIndex;

		private int _signalIndex;

		private DigitalState _actualState;

		private DigitalState _expectedState;

		public int SampleIndex => _sampleIndex;

		public int ExpectedSampleIndex => _expectedSampleIndex;

		public int SignalIndex => _signalIndex;

		public DigitalState ActualState => _actualState;

		public DigitalState ExpectedState => _expectedState;

		/// <summary>
		/// Internal, so only this assembly produces failure records.
		/// </summary>
		internal DigitalWaveformFailure(int sampleIndex, int expectedSampleIndex, int signalIndex, DigitalState actualState, DigitalState expectedState)
		{
			_sampleIndex = sampleIndex;
			_expectedSampleIndex = expectedSampleIndex;
			_signalIndex = signalIndex;
			_actualState = actualState;
			_expectedState = expectedState;
		}

		/// <summary>
		/// Deserialization constructor. It reads each field by key, and GetValue with
		/// typeof(DigitalState) recovers the enum values written by AddValue.
		/// </summary>
		protected DigitalWaveformFailure(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("info");
			}
			_sampleIndex = info.GetInt32(SampleIndexKey);
			_expectedSampleIndex = info.GetInt32(ExpectedSampleIndexKey);
			_signalIndex = info.GetInt32(SignalIndexKey);
			_actualState = (DigitalState)info.GetValue(ActualStateKey, typeof(DigitalState));
			_expectedState = (DigitalState)info.GetValue(ExpectedStateKey, typeof(DigitalState));
		}

		/// <summary>
		/// Virtual, so a derived class can add its own keys after calling this base version.
		/// </summary>
		[SecurityCritical]
		protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("info");
			}
			info.AddValue(SampleIndexKey, _sampleIndex);
			info.AddValue(ExpectedSampleIndexKey, _expectedSampleIndex);
			info.AddValue(SignalIndexKey, _signalIndex);
			info.AddValue(ActualStateKey, _actualState);
			info.AddValue(ExpectedStateKey, _expectedState);
		}

		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}
	}
	/// <summary>
	/// A view of one sample position across every signal of its owner waveform. Its States
	/// collection is bound to the owner and the sample index.
	/// </summary>
	public class DigitalWaveformSample
	{
		/// <summary>
		/// The number of bits in a long (8 bytes × 8 = 64). It is the most signals TryConvert can
		/// pack into one bus value.
		/// </summary>
		private static readonly int int64Size = Marshal.SizeOf(typeof(long)) * 8;

		private readonly DigitalStateCollection states;

		private readonly DigitalWaveform owner;

		private readonly int sampleIndex;

		public DigitalWaveform Owner => owner;

		/// <summary>
		/// A timestamp is only available when the owner's timing has one and uses regular
		/// intervals, because the time is derived as start + interval × index.
		/// </summary>
		public bool HasTimeStamp
		{
			get
			{
				if (owner.Timing.HasTimeStamp)
				{
					return owner.Timing.SampleIntervalMode == WaveformSampleIntervalMode.Regular;
				}
				return false;
			}
		}

		public DateTime TimeStamp
		{
			get
			{
				if (!HasTimeStamp)
				{
					throw ExceptionBuilder.NoTimeStamp();
				}
				// For example, an interval of 1 ms (10,000 ticks) at index 5 gives 50,000 ticks,
				// which is start + 5 ms.
				TimeSpan sampleInterval = owner.Timing.SampleInterval;
				TimeSpan t = TimeSpan.FromTicks(sampleInterval.Ticks * sampleIndex);
				return owner.Timing.StartTime + t;
			}
		}

		public PrecisionDateTime PrecisionTimeStamp
		{
			get
			{
				if (!HasTimeStamp)
				{
					throw ExceptionBuilder.NoTimeStamp();
				}
				// The interval is split into whole seconds and 64-bit fractional ticks, and each
				// part is multiplied by the index separately.
				PrecisionTimeSpan sampleInterval = owner.PrecisionTiming.SampleInterval;
				long wholeSeconds = sampleInterval.WholeSeconds * sampleIndex;
				PrecisionTimeSpan sampleInterval2 = owner.PrecisionTiming.SampleInterval;
				// This product wraps modulo 2^64, which leaves only the fractional part. The whole
				// seconds lost in the wrap are recovered below.
				ulong fractionalSecondTicks = sampleInterval2.FractionalSecondTicks * (ulong)sampleIndex;
				ulong intervalFraction = sampleInterval2.FractionalSecondTicks;
				ulong index = (ulong)sampleIndex;
				// This takes the high 64 bits of the 128-bit product fraction × index by splitting
				// the fraction into 32-bit halves so no partial product overflows. For example,
				// fraction 2^63 (half a second) at index 3: hi = 2^31, lo = 0, carry = (2^31 × 3)
				// >> 32 = 1, while the wrapped fraction is 2^63, giving 1.5 s.
				ulong carriedSeconds = ((intervalFraction >> 32) * index + (((intervalFraction & 0xFFFFFFFFUL) * index) >> 32)) >> 32;
				wholeSeconds += (long)carriedSeconds;
				PrecisionTimeSpan t = new PrecisionTimeSpan(wholeSeconds, fractionalSecondTicks);
				return owner.PrecisionTiming.StartTime + t;
			}
		}

		public DigitalStateCollection States => states;

		/// <summary>
		/// The states collection reads the owner's data at this sample index for every signal.
		/// </summary>
		internal DigitalWaveformSample(DigitalWaveform waveform, int sampleIndex)
		{
			owner = waveform;
			this.sampleIndex = sampleIndex;
			states = new DigitalStateCollection(new DigitalSignalStates(owner, this.sampleIndex));
		}

		/// <summary>
		/// Compares the count, then each state by position. The owner waveform and the index play
		/// no part, so samples from different waveforms with the same states compare equal.
		/// </summary>
		private bool StatesEqual(DigitalWaveformSample obj)
		{
			if (States.Count != obj.States.Count)
			{
				return false;
			}
			for (int i = 0; i < States.Count; i++)
			{
				if (States[i] != obj.States[i])
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj is DigitalWaveformSample digitalWaveformSample)
			{
				return Equals(digitalWaveformSample);
			}
			return false;
		}

		public bool Equals(DigitalWaveformSample sample)
		{
			if (object.ReferenceEquals(sample, null))
			{
				return false;
			}
			return StatesEqual(sample);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Packs the sample into a bus value where bit i is signal i. ForceUp and CompareHigh set
		/// the bit, ForceDown leaves it clear, and ForceOff, CompareUnknown, CompareOff or
		/// CompareValid make it fail with busValue 0. For example, [ForceUp, ForceDown,
		/// CompareHigh] gives 1 | 4 = 5. A state not listed in the switch leaves its bit clear
		/// without failing.
		/// </summary>
		public bool TryConvert(out long busValue)
		{
			bool result = true;
			busValue = 0L;
			// More than 64 states cannot fit, so this returns false with busValue still 0.
			if (States.Count > int64Size)
			{
				return false;
			}
			for (int i = 0; i < States.Count; i++)
			{
				// Once a failing state has zeroed the value, the loop stops so later states cannot
				// set bits again.
				if (!result)
				{
					break;
				}
				switch (States[i])
				{
				case DigitalState.ForceOff:
				case DigitalState.CompareUnknown:
				case DigitalState.CompareOff:
				case DigitalState.CompareValid:
					result = false;
					busValue = 0L;
					break;
				case DigitalState.ForceDown:
					break;
				case DigitalState.ForceUp:
				case DigitalState.CompareHigh:
					// The shift stays below 64 because of the count check above.
					busValue |= 1L << i;
					break;
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Holds sample wrappers for a waveform. The cache array is sized once at construction, while
	/// Count is read live from the waveform's data.
	/// </summary>
	public class DigitalWaveformSampleCollection : ICollection, IEnumerable
	{
		/// <summary>
		/// Index-based enumerator. It starts before the first item, and Current throws unless it
		/// has been positioned on a valid item.
		/// </summary>
		private class EnumeratorImpl : IEnumerator
		{
			private DigitalWaveformSampleCollection sampleCollection;

			private int currentSampleIndex;

			public object Current
			{
				get
				{
					if (currentSampleIndex < sampleCollection.Count && currentSampleIndex >= 0)
					{
						return sampleCollection[currentSampleIndex];
					}
					throw Restricted.ExceptionBuilderBase.InvalidOperation();
				}
			}

			public EnumeratorImpl(DigitalWaveformSampleCollection sampleCollection)
			{
				currentSampleIndex = -1;
				this.sampleCollection = sampleCollection;
			}

			public void Reset()
			{
				currentSampleIndex = -1;
			}

			public bool MoveNext()
			{
				currentSampleIndex++;
				if (currentSampleIndex >= sampleCollection.Count)
				{
					// Pins the index at Count, so calling MoveNext again past the end keeps
					// returning false instead of counting upward.
					currentSampleIndex = sampleCollection.Count;
					return false;
				}
				return true;
			}
		}

		private DigitalWaveform waveform;

		private DigitalWaveformSample[] samples;

		public DigitalWaveformSample this[int sampleIndex]
		{
			get
			{
				if (sampleIndex >= Count || sampleIndex < 0)
				{
					throw ExceptionBuilder.WaveformSampleOutOfRange("sampleIndex");
				}
				// Wrappers are created on first use and cached, so repeated access returns the
				// same object. IndexOf relies on this.
				if (samples[sampleIndex] == null)
				{
					samples[sampleIndex] = new DigitalWaveformSample(waveform, sampleIndex);
				}
				return samples[sampleIndex];
			}
		}

		public int Count => waveform.DigitalData.SampleCount;

		/// <summary>
		/// The == here compares references, since neither class in this file defines an operator.
		/// Only the cached wrapper from this collection is found, and a sample with equal states
		/// from elsewhere returns -1. The search also creates wrappers for every position it
		/// passes.
		/// </summary>
		public int IndexOf(DigitalWaveformSample sample)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i] == sample)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Synchronization is delegated to the owner's data collection, so both share one lock
		/// object.
		/// </summary>
		bool ICollection.IsSynchronized => waveform.DataCollection.IsSynchronized;

		internal DigitalWaveformSampleCollection(DigitalWaveform waveform)
		{
			this.waveform = waveform;
			samples = new DigitalWaveformSample[waveform.DigitalData.SampleCount];
		}

		/// <summary>
		/// Copies the wrappers in order starting at array[index]. For example, length 10, index 8
		/// and Count 3 fails because only 2 slots remain.
		/// </summary>
		public void CopyTo(DigitalWaveformSample[] array, int index)
		{
			if (array == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("states");
			}
			if (index < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("index");
			}
			// An index equal to the array length is accepted only for an empty array with index 0,
			// so copying an empty collection into an empty array succeeds.
			if (index >= array.Length && (index != 0 || array.Length != 0))
			{
				throw ExceptionBuilder.ArgumentGreaterThanLength("index");
			}
			if (Count > array.Length - index)
			{
				throw ExceptionBuilder.NotEnoughCapacity();
			}
			int num = 0;
			while (num < Count)
			{
				array[index] = this[num];
				num++;
				index++;
			}
		}

		/// <summary>
		/// The non-generic copy rejects arrays that are not one-dimensional and element types that
		/// a sample cannot be assigned to, then uses the typed copy.
		/// </summary>
		void ICollection.CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("array");
			}
			if (array.Rank != 1)
			{
				throw Restricted.ExceptionBuilderBase.InvalidArgument("array");
			}
			if (!array.GetType().GetElementType().IsAssignableFrom(typeof(DigitalWaveformSample)))
			{
				throw ExceptionBuilder.InvalidCast(array.GetType().GetElementType(), typeof(DigitalWaveformSample));
			}
			CopyTo((DigitalWaveformSample[])array, index);
		}

		object ICollection.SyncRoot => waveform.DataCollection.SyncRoot;

		public IEnumerator GetEnumerator()
		{
			return new EnumeratorImpl(this);
		}
	}
	/// <summary>
	/// A view of one signal across every sample of its owner waveform. Its display name is stored
	/// in the owner's "NI_LineNames" property.
	/// </summary>
	public class DigitalWaveformSignal
	{
		private readonly DigitalStateCollection states;

		private readonly DigitalWaveform owner;

		private readonly int signalIndex;

		public DigitalWaveform Owner => owner;

		public DigitalStateCollection States => states;

		public string Name
		{
			// Maps the signal index through FlopSignalIndex to a position in the name list. It
			// returns an empty string when the property is not a string, the position lies beyond
			// the list, or the entry is null.
			get
			{
				string result = string.Empty;
				int num = Owner.FlopSignalIndex(signalIndex);
				if (Owner.ExtendedProperties["NI_LineNames"] is string)
				{
					string[] signalNames = Owner.GetSignalNames();
					if (num < signalNames.Length)
					{
						result = ((signalNames[num] != null) ? signalNames[num] : string.Empty);
					}
				}
				return result;
			}
			// Rejects null. When the stored name list is missing or too short, it is first
			// repopulated for all signals so the position exists. The property is rewritten only
			// when the name actually changes.
			set
			{
				if (value == null)
				{
					throw Restricted.ExceptionBuilderBase.ArgumentNull("value");
				}
				int num = Owner.FlopSignalIndex(signalIndex);
				if (Owner.ExtendedProperties["NI_LineNames"] is string)
				{
					string[] signalNames = Owner.GetSignalNames();
					if (num >= signalNames.Length)
					{
						Owner.PopulateSignalsExtendedProperties(Owner.Signals.Count);
						signalNames = Owner.GetSignalNames();
					}
					if (signalNames[num] != value)
					{
						signalNames[num] = value;
						Owner.ExtendedProperties["NI_LineNames"] = Owner.JoinSignals(signalNames);
					}
				}
				else
				{
					Owner.PopulateSignalsExtendedProperties(Owner.Signals.Count);
					string[] signalNames = Owner.GetSignalNames();
					if (signalNames[num] != value)
					{
						signalNames[num] = value;
						Owner.ExtendedProperties["NI_LineNames"] = Owner.JoinSignals(signalNames);
					}
				}
			}
		}

		internal DigitalWaveformSignal(DigitalWaveform waveform, int signalIndex)
		{
			owner = waveform;
			this.signalIndex = signalIndex;
			// The states collection reads the owner's data for this signal across all samples.
			states = new DigitalStateCollection(new DigitalSampleStates(owner, this.signalIndex));
		}

		/// <summary>
		/// Compares states element by element. The owner and the index do not take part.
		/// </summary>
		private bool StatesEqual(DigitalWaveformSignal obj)
		{
			if (States.Count != obj.States.Count)
			{
				return false;
			}
			for (int i = 0; i < States.Count; i++)
			{
				if (States[i] != obj.States[i])
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj is DigitalWaveformSignal digitalWaveformSignal)
			{
				return Equals(digitalWaveformSignal);
			}
			return false;
		}

		public bool Equals(DigitalWaveformSignal signal)
		{
			if (object.ReferenceEquals(signal, null))
			{
				return false;
			}
			return StatesEqual(signal);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
	/// <summary>
	/// Holds signal wrappers, created lazily and cached the same way as the sample collection. It
	/// also supports lookup by name.
	/// </summary>
	public class DigitalWaveformSignalCollection : ICollection, IEnumerable
	{
		private class EnumeratorImpl : IEnumerator
		{
			private readonly DigitalWaveformSignalCollection signalCollection;

			private int currentSignalIndex;

			public object Current
			{
				get
				{
					if (currentSignalIndex < signalCollection.Count && currentSignalIndex >= 0)
					{
						return signalCollection[currentSignalIndex];
					}
					throw Restricted.ExceptionBuilderBase.InvalidOperation();
				}
			}

			public EnumeratorImpl(DigitalWaveformSignalCollection signalCollection)
			{
				currentSignalIndex = -1;
				this.signalCollection = signalCollection;
			}

			public void Reset()
			{
				currentSignalIndex = -1;
			}

			public bool MoveNext()
			{
				currentSignalIndex++;
				if (currentSignalIndex >= signalCollection.Count)
				{
					currentSignalIndex = signalCollection.Count;
					return false;
				}
				return true;
			}
		}

		private readonly DigitalWaveform waveform;

		private readonly DigitalWaveformSignal[] signals;

		public DigitalWaveformSignal this[int signalIndex]
		{
			get
			{
				if (signalIndex >= Count || signalIndex < 0)
				{
					throw ExceptionBuilder.WaveformSignalsOutOfRange("signalIndex");
				}
				if (signals[signalIndex] == null)
				{
					signals[signalIndex] = new DigitalWaveformSignal(waveform, signalIndex);
				}
				return signals[signalIndex];
			}
		}

		/// <summary>
		/// Searches from the end, so a duplicated name resolves to its last position. For example,
		/// ["a","b","a"] looking for "a" returns 2, and a name that is not found returns -1.
		/// </summary>
		private static int GetSignalIndex(string[] names, string signalName)
		{
			for (int num = names.Length - 1; num >= 0; num--)
			{
				if (names[num] == signalName)
				{
					return num;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the name's position in "NI_LineNames" and converts it with FlopSignalIndex, the
		/// same mapping Name uses, before indexing. It throws SignalNotFound when the property is
		/// absent or not a string, or when the name is missing.
		/// </summary>
		public DigitalWaveformSignal this[string signalName]
		{
			get
			{
				DigitalWaveformSignal digitalWaveformSignal = null;
				if (waveform.ExtendedProperties["NI_LineNames"] is string)
				{
					string[] signalNames = waveform.GetSignalNames();
					int signalIndex = GetSignalIndex(signalNames, signalName);
					if (signalIndex != -1)
					{
						int signalIndex2 = waveform.FlopSignalIndex(signalIndex);
						digitalWaveformSignal = this[signalIndex2];
					}
				}
				if (digitalWaveformSignal == null)
				{
					throw ExceptionBuilder.SignalNotFound();
				}
				return digitalWaveformSignal;
			}
		}

		public int Count => waveform.DigitalData.SignalCount;

		public int IndexOf(DigitalWaveformSignal signal)
		{
			for (int i = 0; i < Count; i++)
			{
				// A reference comparison against cached wrappers, as in the sample collection.
				if (this[i] == signal)
				{
					return i;
				}
			}
			return -1;
		}

		bool ICollection.IsSynchronized => waveform.DataCollection.IsSynchronized;

		internal DigitalWaveformSignalCollection(DigitalWaveform waveform)
		{
			this.waveform = waveform;
			signals = new DigitalWaveformSignal[waveform.DigitalData.SignalCount];
		}

		public void CopyTo(DigitalWaveformSignal[] array, int index)
		{
			if (array == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("states");
			}
			if (index < 0)
			{
				throw ExceptionBuilder.ArgumentLessThanZero("index");
			}
			// Same bounds rule as the sample copy: an index equal to the length is allowed only
			// for an empty array with index 0.
			if (index >= array.Length && (index != 0 || array.Length != 0))
			{
				throw ExceptionBuilder.ArgumentGreaterThanLength("index");
			}
			if (Count > array.Length - index)
			{
				throw ExceptionBuilder.NotEnoughCapacity();
			}
			int num = 0;
			while (num < Count)
			{
				array[index] = this[num];
				num++;
				index++;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("array");
			}
			if (array.Rank != 1)
			{
				throw Restricted.ExceptionBuilderBase.InvalidArgument("array");
			}
			if (!array.GetType().GetElementType().IsAssignableFrom(typeof(DigitalWaveformSignal)))
			{
				throw ExceptionBuilder.InvalidCast(array.GetType().GetElementType(), typeof(DigitalWaveformSignal));
			}
			CopyTo((DigitalWaveformSignal[])array, index);
		}

		object ICollection.SyncRoot => waveform.DataCollection.SyncRoot;

		public IEnumerator GetEnumerator()
		{
			return new EnumeratorImpl(this);
		}
	}
	/// <summary>
	/// The outcome of a waveform test, holding the list of failures. It serializes that array under
	/// a single key.
	/// </summary>
	[Serializable]
	public class DigitalWaveformTestResult : ISerializable
	{
		private const string FailuresKey = "Failures";

		private DigitalWaveformFailure[] _failures;

		/// <summary>
		/// Success means no failures were recorded. The array must not be null.
		/// </summary>
		public bool Success => _failures.Length == 0;

		internal DigitalWaveformTestResult(DigitalWaveformFailure[] failures)
		{
			_failures = failures;
		}

		protected DigitalWaveformTestResult(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("info");
			}
			_failures = (DigitalWaveformFailure[])info.GetValue(FailuresKey, typeof(DigitalWaveformFailure[]));
		}

		[SecurityCritical]
		protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("info");
			}
			info.AddValue(FailuresKey, _failures);
		}

		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		/// <summary>
		/// Returns the stored array itself, so changes made by a caller are seen by this result and
		/// by Success.
		/// </summary>
		public DigitalWaveformFailure[] GetFailures()
		{
			return _failures;
		}
	}
}
