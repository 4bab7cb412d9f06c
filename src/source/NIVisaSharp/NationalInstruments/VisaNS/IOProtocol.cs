/*
 * Lists the I/O protocol choices, stored as 16-bit values.
 */
namespace NationalInstruments.VisaNS
{
	public enum IOProtocol : short
	{
		Normal = 1,
		/// <summary>
		/// Unassigned members count up from Normal's 1, so Fdc is 2 and UsbTmcVendor is 5.
		/// </summary>
		Fdc,
		HS488,
		Protocol4882,
		UsbTmcVendor
	}
}
