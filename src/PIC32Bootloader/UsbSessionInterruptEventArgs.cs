using System;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// <see cref="UsbSession.InterruptReceived"/> event args.
	/// </summary>
	[Serializable]
	public class UsbSessionInterruptEventArgs : UsbSessionEventArgs
	{
		/// <exclude />
		internal UsbSessionInterruptEventArgs(VisaHandle eventHandle, bool closeEventContext)
			: base(eventHandle, Internal.EventType.UsbInterrupt, closeEventContext)
		{
		}

		/// <summary>
		/// Buffer that contains data from the interrupt endpoint.
		/// </summary>
		public byte[] DataBuffer
		{
			get { return UsbDataBuffer; }
		}

		/// <summary>
		/// Status of the endpoint buffer.
		/// </summary>
		public VisaStatusCode Status
		{
			get { return base.Status; }
		}

		/// <summary>
		/// Actual size of the buffer containing the data from the interrupt endpoint.
		/// </summary>
		public short InterruptSize
		{
			get { return UsbInterruptSize; }
		}

		private static readonly string ToStringText = "{0}, InterruptSize={1}";

		/// <summary>
		/// Gets a string representing the state of this object.
		/// </summary>
		/// <returns>A string containing information about this object.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				ToStringText, 
				base.ToString(),
				InterruptSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
