/*
 * Wraps a raw USB interrupt event, publicly exposing the inherited data buffer, status and
 * interrupt size, and adding the size to the text form. The constructor is internal, so only the
 * VISA event layer builds these from a native event handle.
 */
namespace NationalInstruments.VisaNS {
	using System;

	using NationalInstruments;
	using NationalInstruments.VisaNS.Internal;

	#region UsbRawInterruptEventArgs Class

	/// <include file='Doc/en-US/UsbRawInterruptEventArgs.cs.xml' path='docs/doc[@for="UsbRawInterruptEventArgs"]/*' />
	[Serializable]
	public class UsbRawInterruptEventArgs : UsbRawEventArgs {
		private static readonly string ToStringText = "{0}, InterruptSize={1}";

		internal UsbRawInterruptEventArgs(VisaHandle eventHandle, bool closeEventContext) : base(eventHandle, Internal.EventType.UsbInterrupt, closeEventContext) {}
		
		/// <include file='Doc/en-US/UsbRawInterruptEventArgs.cs.xml' path='docs/doc[@for="UsbRawInterruptEventArgs.DataBuffer"]/*' />
		public byte[] DataBuffer {
			get {
				return UsbDataBuffer;
			}
		}
		
		/// <include file='Doc/en-US/UsbRawInterruptEventArgs.cs.xml' path='docs/doc[@for="UsbRawInterruptEventArgs.Status"]/*' />
		public VisaStatusCode Status {
			get {
				// The base qualifier is needed because this property has the same name as the
				// inherited one; without it the getter would call itself.
				return base.Status;
			}
		}
		
		/// <include file='Doc/en-US/UsbRawInterruptEventArgs.cs.xml' path='docs/doc[@for="UsbRawInterruptEventArgs.InterruptSize"]/*' />	
		public short InterruptSize {
			get {
				return base.UsbInterruptSize;
			}
		}

		/// <include file='Doc/en-US/UsbRawInterruptEventArgs.cs.xml' path='docs/doc[@for="UsbRawInterruptEventArgs.ToString"]/*' />
		public override string ToString() {
			// Both the short value and the overall format use the invariant culture, so a size of
			// 8 gives "..., InterruptSize=8" on every machine.
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, ToStringText, base.ToString(), InterruptSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
	
	#endregion
}
