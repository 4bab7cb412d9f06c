/*
 * Lists combinable lock and configuration modes; NoLock is zero and combines with nothing.
 */
using System;

namespace NationalInstruments.VisaNS
{
	[Flags]
	public enum AccessModes
	{
		NoLock = 0,
		ExclusiveLock = 0x1,
		SharedLock = 0x2,
		LoadConfig = 0x4
	}
}
