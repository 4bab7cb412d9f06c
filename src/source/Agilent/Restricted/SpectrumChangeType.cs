using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Flags indicating the possible types of changes of a <see cref="NationalInstruments.Analysis.Dynamics.Spectrum"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Flags]
	public enum SpectrumChangeType
	{
		/// <summary>
		/// Indicates that at least one sample in the collection has changed.
		/// </summary>
		Data = 0x00000001,

		/// <summary>
		/// Indicates that the time interval represented by each sample has changed.
		/// </summary>
		Frequency = 0x00000002,

		/// <summary>
		/// Indicates that a label has changed.
		/// </summary>
		Label = 0x00000004
	}
}
