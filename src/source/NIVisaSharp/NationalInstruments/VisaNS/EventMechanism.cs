/*
 * Lists event delivery mechanisms; with no zero member, default(EventMechanism) is unnamed.
 */
namespace NationalInstruments.VisaNS
{
	public enum EventMechanism : short
	{
		Queue = 1,
		Handler = 2
	}
}
