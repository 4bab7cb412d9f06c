using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Wraps a native VISA session or event handle and closes it when released.
	/// </summary>
	[Serializable]
	internal class VisaHandle : UnmanagedHandle
	{
		public VisaHandle(IntPtr handle)
			: base(handle)
		{
		}

		protected override void CloseHandle()
		{
			IntPtr handle = ToHandle();
			if (handle != IntPtr.Zero)
				VisaDll.viClose(handle);
		}
	}
}
