/*
 * Lists four attention line modes stored as short, numbered 0 through 3.
 */
namespace NationalInstruments.VisaNS
{
	public enum AtnMode : short
	{
		Deassert,
		Assert,
		DeassertHandshake,
		AssertImmediate
	}
}
