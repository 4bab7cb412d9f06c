using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides type-specific waveform data update methods for a complex (I/Q pair) waveform.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IComplexWaveformService<TData>
	{
		/// <summary>
		/// Loads and interprets waveform samples to modify and timestamp them.
		/// </summary>
		/// <param name="data"><para>The sample data from one I/Q pair in the waveform array.</para></param>
		void LoadData(TData data);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data"><para>The data for an individual channel.</para></param>
		/// <param name="sampleIndex"><para>Index to the first sample in the waveform array to be updated.</para></param>
		/// <param name="sampleCount"><para>Number of samples to be updated.</para></param>
		void LoadData(TData data, int sampleIndex, int sampleCount);
	}
}
