using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides type-specific waveform data update methods for a <see cref="NationalInstruments.Analysis.Dynamics.Waveform{TData}"/> array.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAnalogWaveformCollectionService<TData>
	{
		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data"><para>Sample data, in an indexable array which contains
		/// <i>channelCounttimesrecordCounttimessampleCount</i> elements. Buffer layout
		/// is ordered by channel, record, then sample.</para></param>
		/// <param name="channelCount"><para>Number of channels in the waveform array being
		/// loaded.</para></param>
		/// <param name="recordCount"><para>Number of records in the waveform being loaded.</para></param>
		/// <param name="sampleCount"><para>Number of samples in each waveform in the array
		/// being loaded.</para></param>
		void LoadData(TData[] data, int channelCount, int recordCount, int sampleCount);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data"><para>Sample data, in an indexable array which contains
		/// <i>sum(lengths)</i> elements. Buffer layout is ordered by
		/// channel, record, then sample.</para></param>
		/// <param name="channelCount"><para>Number of channels in the waveform array being
		/// loaded.</para></param>
		/// <param name="recordCount"><para>Number of records in the waveform being loaded.</para></param>
		/// <param name="indexes"><para>Indexes to the first data element in the array for each
		/// waveform in the array being loaded. The index array must contain at least
		/// <i>channelCounttimesrecordCount</i> elements.</para></param>
		/// <param name="lengths"><para>Number of data elements in each waveform to be updated.
		/// The lengths array must contain at least <i>channelCounttimesrecordCount</i>
		/// elements.</para></param>
		void LoadData(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] lengths);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.  Does not fire the
		/// onChanged event.
		/// </summary>
		/// <param name="data"><para>Sample data, in an indexable array which contains
		/// <i>channelCounttimesrecordCounttimessampleCount</i> elements. Buffer layout
		/// is ordered by channel, record, then sample.</para></param>
		/// <param name="channelCount"><para>Number of channels in the waveform array being
		/// loaded.</para></param>
		/// <param name="recordCount"><para>Number of records in the waveform being loaded.</para></param>
		/// <param name="sampleCount"><para>Number of samples in each waveform in the array
		/// being loaded.</para></param>
		void LoadDataNoChangedEvent(TData[] data, int channelCount, int recordCount, int sampleCount);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.  Does not fire the
		/// onChanged event.
		/// </summary>
		/// <param name="data">Sample data, in an indexable array which contains
		/// <i>sum(lengths)</i> elements. Buffer layout is ordered by
		/// channel, record, then sample.</param>
		/// <param name="channelCount">Number of channels in the waveform array being
		/// loaded.</param>
		/// <param name="recordCount">Number of records in the waveform being loaded.</param>
		/// <param name="indexes">Indexes to the first data element in the array for each
		/// waveform in the array being loaded. The index array must contain at least
		/// <i>channelCounttimesrecordCount</i> elements.</param>
		/// <param name="length">Number of data elements in each waveform to be updated.
		/// The lengths array must contain at least <i>channelCounttimesrecordCount</i>
		/// elements.</param>
		void LoadDataNoChangedEvent(
			TData[] data,
			int channelCount,
			int recordCount,
			int[] indexes,
			int[] length);

		/// <summary>
		/// Stores waveform timing information without firing a changed event.
		/// </summary>
		/// <param name="timings"><para>Timing description of each waveform in array being loaded.
		/// Waveforms describe themselves with an array of type
		/// <see cref="NationalInstruments.Restricted.WaveformTiming"/>
		/// where each item of the array corresponds to a record.
		/// For a waveform array of <i>channelCount</i> and records of <i>numSamples</i>, the count
		/// of the timings parameter should be <i>channelCounttimesrecordCount</i>.</para></param>
		void SetTimingNoChangedEvent(WaveformTiming[] timings);

		/// <summary>
		/// Stores waveform timing information without firing a changed event.
		/// </summary>
		/// <param name="timings"><para>Timing description of each waveform in array being loaded.
		/// Waveforms describe themselves with an array of type
		/// <see cref="NationalInstruments.Restricted.PrecisionWaveformTiming"/>
		/// where each item of the array corresponds to a record.
		/// For a waveform array of <i>channelCount</i> and records of <i>numSamples</i>, the count
		/// of the timings parameter should be <i>channelCounttimesrecordCount</i>.</para></param>
		void SetTimingNoChangedEvent(PrecisionWaveformTiming[] timings);

		/// <summary>
		/// Invokes the Analysis.Dynamics.Waveform onChanged event with the specified changeType.
		/// </summary>
		/// <param name="changeType">
		/// Specifies the kind of changes made to properties of each Waveform in the array.
		/// </param>
		void OnChanged(WaveformChangeType changeType);

		/// <summary>
		/// Returns a reference to the current array of timestamped waveform data.
		/// </summary>
		/// <returns>
		/// Reference to the current array of timestamped waveform data.
		/// </returns>
		TData[] GetData();
	}
}
