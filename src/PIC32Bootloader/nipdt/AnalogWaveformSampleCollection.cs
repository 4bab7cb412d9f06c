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

		internal AnalogWaveformSampleCollection(AnalogWaveform<TData> waveform)
			: this(() => waveform.AnalogData)
		{
		}

		/// <param name="data">Gets the current storage of the waveform.</param>
		internal AnalogWaveformSampleCollection(Func<AnalogData<TData>> data)
		{
			this.data = data;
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
