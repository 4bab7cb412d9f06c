using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides waveform timing data getter methods for <see cref="NationalInstruments.Analysis.Dynamics.PrecisionDateTime"/>.
	/// </summary>
	[CLSCompliant(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IPrecisionDateTimeService
	{
		/// <summary>
		/// Returns the whole seconds portion of the PrecisionDateTime, as seen from a specific timebase.
		/// </summary>
		/// <param name="epoch">Epoch (timebase) used as reference.</param>
		/// <returns>Whole seconds, in <see cref="System.Int64"/> format.</returns>
		long GetWholeSecondsByEpoch(PrecisionDateTimeEpoch epoch);

		/// <summary>
		/// Returns the fractional second portion of the PrecisionDateTime, as seen from a specific timebase.
		/// </summary>
		/// <param name="epoch">Epoch (timebase) used as reference.</param>
		/// <returns>Fractional second, in "fractional second ticks" of (1e-16 second), in 
		/// <see cref="System.UInt64"/> format.</returns>
		ulong GetFractionalSecondTicksByEpoch(PrecisionDateTimeEpoch epoch);
	}
}
