/*
 * Lists channel modes stored as short; Normal is 1, Stream implicitly 2.
 */
namespace NationalInstruments.VisaNS
{
	public enum FastDataChannelMode : short
	{
		Normal = 1,
		Stream
	}
}
