/*
 * Flags for I/O buffers; InBuffer | OutBuffer gives 48, meaning both.
 */
using System;

namespace NationalInstruments.VisaNS
{
	[Flags]
	public enum BufferTypes : short
	{
		InBuffer = 16,
		OutBuffer = 32
	}
}
