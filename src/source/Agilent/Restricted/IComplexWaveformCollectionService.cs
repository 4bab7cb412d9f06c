/*
 * Defines type-specific loading for a complex waveform collection from one flat TData array sized
 * by channel and record counts, either with one sample count or per-record indexes and lengths.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides type-specific waveform data update methods for a complex waveform array.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IComplexWaveformCollectionService<TData>
	{
		void LoadData(TData[] data, int channelCount, int recordCount, int sampleCount);

		void LoadData(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] lengths);

		/// <summary>
		/// The NoChangedEvent loaders and the timing setter sit beside OnChanged, which takes a
		/// WaveformChangeType, and GetData, which returns the flat TData array.
		/// </summary>
		void LoadDataNoChangedEvent(TData[] data, int channelCount, int recordCount, int sampleCount);

		void LoadDataNoChangedEvent(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] length);

		void SetTimingNoChangedEvent(PrecisionWaveformTiming[] timings);

		void OnChanged(WaveformChangeType changeType);

		TData[] GetData();
	}
}
