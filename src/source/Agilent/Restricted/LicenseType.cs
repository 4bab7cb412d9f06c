/*
 * Lists five license kinds, numbered implicitly 0 through 4, hidden from IntelliSense.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum LicenseType
	{
		Release,
		Eval,
		Beta,
		Invalid,
		BetaRelease
	}
}
