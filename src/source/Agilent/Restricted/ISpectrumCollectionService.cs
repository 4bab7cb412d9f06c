/*
 * Defines type-specific loading for a spectrum collection from one flat TData array sized by
 * channel and record counts, taking either one sample count or per-record indexes and lengths.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ISpectrumCollectionService<TData>
	{
		void LoadData(
			TData[] data,
			int channelCount,
			int recordCount,
			int sampleCount);

		void LoadData(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] lengths);

		void LoadDataNoChangedEvent(
			TData[] data,
			int channelCount,
			int recordCount,
			int sampleCount);

		void LoadDataNoChangedEvent(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] length);

		/// <summary>
		/// These setters take one double per entry, alongside OnChanged with a SpectrumChangeType
		/// and GetData returning the flat array.
		/// </summary>
		void SetStartFrequencyNoChangedEvent(
			double[] startFrequency);

		void SetFrequencyIncrementNoChangedEvent(
			double[] frequencyIncrement);

		void OnChanged(SpectrumChangeType changeType);

		TData[] GetData();
	}
}
