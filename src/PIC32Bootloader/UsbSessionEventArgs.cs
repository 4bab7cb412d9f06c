using System;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Event args for events raised by USB sessions.
	/// </summary>
	[Serializable]
	public class UsbSessionEventArgs : VisaEventArgs
	{
		/// <exclude />
		internal UsbSessionEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext)
			: base(eventHandle, eventType, closeEventContext)
		{
		}

		/// <summary>
		/// Returns the event type for the event corresponding to this <see cref="NationalInstruments.VisaNS.VisaEventArgs"/> object.
		/// </summary>
		public UsbSessionEventType EventType
		{
			get
			{
				return (UsbSessionEventType)GetEventType(typeof(UsbSessionEventType));
			}
		}

		private static readonly string ToStringText = "{0}: EventType={1}";

		/// <summary>
		/// Gets a string representing the state of this object.
		/// </summary>
		/// <returns>A string containing information about this object.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				ToStringText,
				this.GetType().Name,
				EventType);
		}
	}
}
