using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Flags indicating the possible types of changes of a digital waveform.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	public enum DigitalChangeType
	{
		Data = 0x00000001,

		Timing = 0x00000002,

		Label = 0x00000004,

		All = 0x00000007
	}
}
