/*
 * Combinable flow control flags; for example, XOnXOff | RtsCts equals 3.
 */
using System;

namespace NationalInstruments.VisaNS
{
	[Flags]
	public enum FlowControlTypes : short
	{
		None = 0,
		XOnXOff = 1,
		RtsCts = 2,
		DtrDsr = 4
	}
}
