using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.Internal;

namespace NationalInstruments
{
	/// <summary>
	/// The samples of an <see cref="AnalogWaveform{TData}"/>, read and written by sample index.
	/// </summary>
	/// <typeparam name="TData">The type of data the waveform manages.</typeparam>
	public class AnalogWaveformSampleCollection<TData> : ICollection, IEnumerable<TData>
	{
		private readonly Func<AnalogData<TData>> data;
		private readonly Action<int> changed;

		internal AnalogWaveformSampleCollection(AnalogWaveform<TData> waveform)
			: this(() => waveform.AnalogData, sampleIndex => waveform.OnChanged(new Restricted.WaveformChangedEventArgs<TData>(waveform, sampleIndex)))
		{
		}

		/// <param name="data">Gets the current storage of the waveform.</param>
		/// <param name="changed">Raises the waveform's Changed event for a written sample.</param>
		internal AnalogWaveformSampleCollection(Func<AnalogData<TData>> data, Action<int> changed)
		{
			this.data = data;
			this.changed = changed;
		}

		public TData this[int sampleIndex]
		{
			get
			{
				if (sampleIndex >= Count || sampleIndex < 0)
				{
					throw ExceptionBuilder.WaveformSampleOutOfRange("sampleIndex");
				}
				return data()[sampleIndex];
			}
			set
			{
				if (sampleIndex >= Count || sampleIndex < 0)
				{
					throw ExceptionBuilder.WaveformSampleOutOfRange("sampleIndex");
				}
				data()[sampleIndex] = value;
				changed(sampleIndex);
			}
		}

		public int Count => data().SampleCount;

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => data().GetData().SyncRoot;

		public void CopyTo(TData[] array, int index)
		{
			if (array == null)
			{
				throw Restricted.ExceptionBuilderBase.ArgumentNull("array");
			}
			AnalogData<TData>.Copy(data(), 0, new AnalogData<TData>(array, 0, array.Length), index, Count);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			CopyTo((TData[])array, index);
		}

		public IEnumerator<TData> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
