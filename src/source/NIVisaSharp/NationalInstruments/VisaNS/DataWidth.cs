/*
 * Lists data widths stored as short, with values 1, 2 and 4.
 */
namespace NationalInstruments.VisaNS
{
	public enum DataWidth : short
	{
		D08 = 1,
		D16 = 2,
		D32 = 4
	}
}
