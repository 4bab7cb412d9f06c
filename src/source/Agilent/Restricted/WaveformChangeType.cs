using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Flags indicating the possible types of changes of a <see cref="NationalInstruments.Analysis.Dynamics.Waveform"/>.
	/// </summary>	
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	public enum WaveformChangeType
	{
		/// <summary>
		/// Indicates that at least one sample in the waveform has changed.
		/// </summary>
		Data = 0x00000001,

		/// <summary>
		/// Indicates that the time interval represented by each sample has changed.
		/// </summary>
		Timing = 0x00000002,

		/// <summary>
		/// Indicates that a signal label or other attribute of the data's presentation has changed.
		/// </summary>
		Label = 0x00000004
	}
}
