using System;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Identifies the handlers of one VISA event type in a session's callback manager.
	/// </summary>
	internal sealed class VisaEventKey
	{
		private readonly EventType _eventType;

		public VisaEventKey(EventType eventType)
		{
			_eventType = eventType;
		}

		public EventType EventType
		{
			get { return _eventType; }
		}
	}
}
