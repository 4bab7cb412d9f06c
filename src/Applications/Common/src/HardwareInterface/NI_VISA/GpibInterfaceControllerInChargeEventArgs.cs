/*
 * Wraps a GPIB controller-in-charge event for user code, making the inherited controller flag
 * public and adding it to the text form. The constructor is internal, so only the VISA event layer
 * builds these from a native event handle.
 */
namespace NationalInstruments.VisaNS {
	using System;

	using NationalInstruments;
	using NationalInstruments.VisaNS.Internal;
	
	#region GpibInterfaceControllerInChargeEventArgs Class

	/// <include file='Doc/en-US/GpibInterfaceControllerInChargeEventArgs.cs.xml' path='docs/doc[@for="GpibInterfaceControllerInChargeEventArgs"]/*' />
	[Serializable]
	public class GpibInterfaceControllerInChargeEventArgs : GpibInterfaceEventArgs {
		private static readonly string ToStringText = "{0}, IsControllerInCharge={1}";
		
		internal GpibInterfaceControllerInChargeEventArgs(VisaHandle eventHandle, bool closeEventContext) : base(eventHandle, Internal.EventType.GpibControllerInCharge, closeEventContext) {}

		/// <include file='Doc/en-US/GpibInterfaceControllerInChargeEventArgs.cs.xml' path='docs/doc[@for="GpibInterfaceControllerInChargeEventArgs.IsControllerInCharge"]/*' />
		public bool IsControllerInCharge {
			get {
				// The base qualifier is required because this property has the same name as the
				// inherited member; without it the getter would call itself until the stack
				// overflows.
				return base.IsControllerInCharge;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterfaceControllerInChargeEventArgs.cs.xml' path='docs/doc[@for="GpibInterfaceControllerInChargeEventArgs.ToString"]/*' />
		public override string ToString() {
			// The invariant culture keeps the flag's text fixed, so a base text of "X" gives "X,
			// IsControllerInCharge=True" whatever the thread culture is.
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, ToStringText, base.ToString(), IsControllerInCharge);
		}
	}
	
	#endregion

}
