/*
 * Declares the callback signature, sender plus DigitalWaveformChangedEventArgs, for digital
 * waveform change notifications, hidden from IntelliSense.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void DigitalWaveformChangedEventHandler(object sender, DigitalWaveformChangedEventArgs e);
}
