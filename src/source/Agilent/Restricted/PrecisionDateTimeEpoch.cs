using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Specifies which timestamp epoch that a <see cref="NationalInstruments.Analysis.Dynamics.PrecisionDateTime"/> can be representing.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PrecisionDateTimeEpoch
	{
		/// <summary>
		/// Standard .NET epoch: 12:00 AM 1/1/0001, UTC
		/// </summary>
		DotNetEpoch,

		/// <summary>
		/// Unix C time (some times called POSIX time) epoch: 12:00 AM 1/1/1970, UTC
		/// </summary>
		CTimeEpoch,

		/// <summary>
		/// LabView Date/Time epoch: 12:00 AM 1/1/1904, UTC
		/// </summary>
		LabViewEpoch,

		/// <summary>
		/// Win32 FILETIME epoch: 12:00 AM 1/1/1601, UTC
		/// </summary>
		FileTimeEpoch
	}
}
