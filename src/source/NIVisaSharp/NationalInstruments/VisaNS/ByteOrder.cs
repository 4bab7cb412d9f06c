/*
 * Selects byte order; BigEndian is 0 and therefore the default.
 */
namespace NationalInstruments.VisaNS
{
	public enum ByteOrder
	{
		BigEndian,
		LittleEndian
	}
}
