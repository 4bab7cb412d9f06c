/*
 * Lists addressing states stored as short, numbered 0 through 2.
 */
namespace NationalInstruments.VisaNS
{
	public enum AddressState : short
	{
		Unaddressed = 0,
		Talker = 1,
		Listener = 2
	}
}
