/*
 * Distinguishes analog from complex waveforms; Analog is 0 and Complex is 1.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum WaveformType
	{
		Analog,
		Complex
	}
}
