/*
 * Lists address spaces stored as short; values run 1 to 5, then 9 to 16, leaving 6 to 8 unused.
 */
namespace NationalInstruments.VisaNS
{
	public enum AddressSpace : short
	{
		VxiA16 = 1,
		VxiA24 = 2,
		VxiA32 = 3,
		VxiA64 = 4,
		FirewireDefault = 5,
		PxiAlloc = 9,
		PxiCfg = 10,
		PxiBar0 = 11,
		PxiBar1 = 12,
		PxiBar2 = 13,
		PxiBar3 = 14,
		PxiBar4 = 15,
		PxiBar5 = 16
	}
}
