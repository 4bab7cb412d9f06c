using System.Globalization;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides information about a serial event. 
    /// </summary>
    [System.Serializable]
    public class SerialSessionEventArgs : VisaEventArgs
    {
		#region Constructors

		internal SerialSessionEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext) 
			: base(eventHandle, eventType, closeEventContext)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the event type for this event.
		/// </summary>
		public SerialSessionEventType EventType
		{
			get
			{
				// This unboxing cast throws if the returned object is neither this enum nor its
				// underlying type.
				return (SerialSessionEventType)GetEventType(typeof(SerialSessionEventType));
			}
		}

		#endregion

		#region Utility

		private static readonly string ToStringText = "{0}: EventType={1}";

		/// <summary>
		/// Gets the human-readable string for this object.
		/// </summary>
		public override string ToString()
		{
			// Invariant culture keeps this text the same on every machine. GetType().Name gives
			// the runtime type, e.g. "SerialSessionEventArgs: EventType=" plus the enum member
			// name.
			return string.Format(CultureInfo.InvariantCulture, ToStringText, GetType().Name, EventType);
		}

		#endregion
	}
}
