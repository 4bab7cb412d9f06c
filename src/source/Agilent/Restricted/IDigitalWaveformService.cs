using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Use the <see cref="NationalInstruments.Restricted.IDigitalWaveformService"/> interface for type-specific data update methods.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDigitalWaveformService
	{
		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data">
		/// <para>Sample data, in a two-dimensional array which contains
		/// <i>channelCounttimesnumSamples</i> bits of digital data.  The <i>data</i> array is
		/// assumed to be organized by channel first. The index of the <i>data</i> array can be computed
		/// as (<i>sampleIndex</i> times <i>channelCount</i>) ored with <i>linenumber</i>.</para>
		/// </param>
		void LoadData(DigitalState[,] data);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.  Does not fire the
		/// <see cref="NationalInstruments.Restricted.IDigitalWaveformService.Changed"/> event.
		/// </summary>
		/// <param name="data">
		/// <para>Sample data, in a two-dimensional array which contains
		/// <i>channelCounttimesnumSamples</i> bits of digital data.  The <i>data</i> array is
		/// assumed to be organized by channel first. The index of the <i>data</i> array can be computed
		/// as (<i>sampleIndex</i> times <i>channelCount</i>) ored with <i>linenumber</i>.</para>
		/// </param>
		void LoadDataNoChangedEvent(DigitalState[,] data);

		/// <summary>
		/// Returns a reference to the current array of timestamped waveform data.
		/// </summary>
		/// <returns>
		/// Reference to the current array of timestamped waveform data.
		/// </returns>
		DigitalState[,] GetData();

		/// <summary>
		/// Occurs when a digital waveform changes.
		/// </summary>
		event DigitalWaveformChangedEventHandler Changed;

		/// <summary>
		/// Stores waveform timing information without firing a changed event.
		/// </summary>
		/// <param name="timing"><para>The timing information of the waveform to be updated.</para></param>
		void SetTimingNoChangedEvent(WaveformTiming timing);

		/// <summary>
		/// Stores waveform timing information without firing a changed event.
		/// </summary>
		/// <param name="timing"><para>The timing information of the waveform to be updated.</para></param>
		void SetTimingNoChangedEvent(PrecisionWaveformTiming timing);

		/// <summary>
		/// Handler for the NationalInstruments.Restricted.IDigitalWaveformService.Changed
		/// event. It must be invoked from the implementation module when the digital
		/// waveform has changed.
		/// </summary>
		/// <param name="e">Arguments containing details about the waveform changes.</param>
		void OnChanged(DigitalWaveformChangedEventArgs e);

		/// <summary>
		/// Sets the sequence number to an invalid value to indicate that the data is out of date
		/// at this point in time.  It must be called in the event handler for the onChanging event.
		/// </summary>
		void InvalidateData();
	}
}
