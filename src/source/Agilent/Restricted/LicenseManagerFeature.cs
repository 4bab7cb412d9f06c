/*
 * Lists five license manager features, numbered implicitly 0 through 4, hidden from IntelliSense.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum LicenseManagerFeature
	{
		Enterprise,
		Professional,
		Standard,
		Debug,
		Compile
	}
}
