/*
 * Exposes one read-only property holding a System.Type, not the LicenseType enum.
 */
using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IProxyLicenser
	{
		Type LicenseType
		{
			get;
		}
	}
}
