/*
 * Lists six remote-enable control actions, numbered implicitly 0 through 5.
 */
namespace NationalInstruments.VisaNS
{
	public enum GpibControlREN
	{
		Deassert,
		Assert,
		DeassertAddress,
		AssertAddress,
		AssertLockout,
		AssertAddressLockout
	}
}
