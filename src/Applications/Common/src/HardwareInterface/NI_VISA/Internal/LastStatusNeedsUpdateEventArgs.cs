/*
 * Serializable, immutable carrier for a single VISA status code, used internally to report that a
 * recorded last status should be replaced. The code is fixed in the constructor and only read
 * after that.
 */
namespace NationalInstruments.VisaNS.Internal {
	using System;
	
	/// <include file='Doc/en-US/Internal.LastStatusNeedsUpdateEventArgs.cs.xml' path='docs/doc[@for="LastStatusNeedsUpdateEventArgs"]/*' />
	[Serializable]
	internal class LastStatusNeedsUpdateEventArgs : EventArgs {
		private VisaStatusCode _lastStatus;
		
		/// <include file='Doc/en-US/Internal.LastStatusNeedsUpdateEventArgs.cs.xml' path='docs/doc[@for="LastStatusNeedsUpdateEventArgs.LastStatusNeedsUpdateEventArgs"]/*' />
		public LastStatusNeedsUpdateEventArgs(VisaStatusCode lastStatus) {
			_lastStatus = lastStatus;
		}
		
		/// <include file='Doc/en-US/Internal.LastStatusNeedsUpdateEventArgs.cs.xml' path='docs/doc[@for="LastStatusNeedsUpdateEventArgs.LastStatus"]/*' />
		public VisaStatusCode LastStatus {
			get {
				return _lastStatus;
			}
		}
	}
}
