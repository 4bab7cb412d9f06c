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
		private readonly AnalogWaveform<TData> waveform;

		internal AnalogWaveformSampleCollection(AnalogWaveform<TData> waveform)
		{
			this.waveform = waveform;
		}

		public TData this[int sampleIndex]
		{
			get
			{
				if (sampleIndex >= Count || sampleIndex < 0)
				{
					throw ExceptionBuilder.WaveformSampleOutOfRange("sampleIndex");
				}
				return waveform.AnalogData[sampleIndex];
			}
			set
			{
				if (sampleIndex >= Count || sampleIndex < 0)
				{
					throw ExceptionBuilder.WaveformSampleOutOfRange("sampleIndex");
				}
				waveform.AnalogData[sampleIndex] = value;
			}
		}

		public int Count => waveform.SampleCount;

		bool ICollection.IsSynchronized => false;

		object ICollection.SyncRoot => waveform.AnalogData.GetData().SyncRoot;

		public void CopyTo(TData[] array, int index)
		{
			waveform.GetRawData(0, Count, array, index);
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
