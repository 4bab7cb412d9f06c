/*
 * Connects a VISA session to native event callbacks and builds managed event args from native
 * event contexts. Stock handlers share one native delegate per instance and are counted per event
 * type, so viInstallHandler runs only on the first install and viUninstallHandler only on the last
 * uninstall. Their events go out through VisaEvent. Each custom handler gets its own native
 * delegate, keyed by event type and handler. CreateEventArgs picks an args class from the
 * session's kind and the event type, then fills type-specific fields from the context's
 * attributes. All bookkeeping runs under one lock, and Dispose uninstalls whatever is still
 * registered.
 */
using System;
using System.Collections;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Installs the native VISA event handlers of a session and turns event contexts into event args.
	/// </summary>
	internal class EventImpl
	{
		/// <summary>
		/// Returned to VISA from every callback in this class.
		/// </summary>
		private const int VisaSuccess = 0;

		private Session _session;
		private VisaGenericEventHandler _visaEvent;
		/// <summary>
		/// Guards both handler tables, the VisaEvent delegate and the disposed flag.
		/// </summary>
		private object _syncRoot = new object();
		private bool _disposed;

		// One native handler per event type, kept alive while VISA may call it.
		private VisaDllEventHandler _stockHandler;
		/// <summary>
		/// Maps an event type to the number of InstallStockHandler calls not yet matched by an
		/// uninstall.
		/// </summary>
		private Hashtable _stockHandlerCounts = new Hashtable();

		// The native handlers of the custom event handlers, by event type and handler.
		private Hashtable _customHandlers = new Hashtable();

		public EventImpl(Session session)
		{
			_session = session;
			// Created once, so install and uninstall hand VISA the same delegate instance.
			_stockHandler = new VisaDllEventHandler(OnStockEvent);
		}

		/// <summary>
		/// Raised for each event that a stock handler receives.
		/// </summary>
		public event VisaGenericEventHandler VisaEvent
		{
			add
			{
				lock (_syncRoot)
				{
					_visaEvent += value;
				}
			}
			remove
			{
				lock (_syncRoot)
				{
					_visaEvent -= value;
				}
			}
		}

		public void InstallStockHandler(EventType eventType)
		{
			lock (_syncRoot)
			{
				// The first install of Trigger finds no entry, so the count is 0 and the native
				// handler is installed, leaving 1. A second install only raises the count to 2.
				int count = _stockHandlerCounts.Contains(eventType) ? (int)_stockHandlerCounts[eventType] : 0;
				if (count == 0)
					_session.CheckStatusAndThrow(VisaDll.viInstallHandler(_session.Handle, eventType, _stockHandler));
				// The count is stored only after the install call returns; if CheckStatusAndThrow
				// throws, no entry is recorded.
				_stockHandlerCounts[eventType] = count + 1;
			}
		}

		public void UninstallStockHandler(EventType eventType)
		{
			lock (_syncRoot)
			{
				// Uninstalling a type that was never installed, or was already fully removed, does
				// nothing.
				if (!_stockHandlerCounts.Contains(eventType))
					return;
				int count = (int)_stockHandlerCounts[eventType] - 1;
				if (count == 0)
				{
					// The entry is removed before the native call, so the count is gone even if
					// viUninstallHandler reports an error and this throws.
					_stockHandlerCounts.Remove(eventType);
					_session.CheckStatusAndThrow(VisaDll.viUninstallHandler(_session.Handle, eventType, _stockHandler));
				}
				else
				{
					_stockHandlerCounts[eventType] = count;
				}
			}
		}

		public void InstallCustomHandler(int customEventType, VisaEventHandler handler)
		{
			// The closure passes the session and fresh args to the user's handler, with
			// closeContext false so disposing the args leaves the context open.
			VisaDllEventHandler nativeHandler = delegate(IntPtr vi, EventType eventType, IntPtr context, IntPtr userHandle)
			{
				handler(_session, CreateEventArgs(eventType, new VisaHandle(context), false, null));
				return VisaSuccess;
			};
			lock (_syncRoot)
			{
				// DictionaryEntry is a struct and compares field by field, so the same event type
				// with an equal handler delegate counts as a duplicate and is ignored.
				if (_customHandlers.Contains(new DictionaryEntry(customEventType, handler)))
					return;
				_session.CheckStatusAndThrow(VisaDll.viInstallHandler(_session.Handle, (EventType)customEventType, nativeHandler));
				// The native delegate is stored only after a successful install, and this stored
				// reference is what uninstall passes back to VISA.
				_customHandlers[new DictionaryEntry(customEventType, handler)] = nativeHandler;
			}
		}

		public void UninstallCustomHandler(int customEventType, VisaEventHandler handler)
		{
			lock (_syncRoot)
			{
				DictionaryEntry key = new DictionaryEntry(customEventType, handler);
				// A missing key makes the Hashtable return null, so removing an unknown pair does
				// nothing.
				VisaDllEventHandler nativeHandler = (VisaDllEventHandler)_customHandlers[key];
				if (nativeHandler == null)
					return;
				_session.CheckStatusAndThrow(VisaDll.viUninstallHandler(_session.Handle, (EventType)customEventType, nativeHandler));
				// Removed only after the native uninstall returns without throwing, so a failure
				// leaves the entry in place.
				_customHandlers.Remove(key);
			}
		}

		/// <summary>
		/// Creates the event args for an event context, filled from the context's attributes.
		/// </summary>
		/// <param name="eventType">The type of the event.</param>
		/// <param name="context">The VISA event context.</param>
		/// <param name="closeContext">Whether disposing the event args closes the context.</param>
		/// <param name="requested">The event args class the caller asks for, or null for the one of the session.</param>
		public VisaEventArgs CreateEventArgs(EventType eventType, VisaHandle context, bool closeContext, Type requested)
		{
			// A non-null requested type overrides the class chosen from the session's kind;
			// otherwise a Trigger event on a VxiBackplane session yields
			// VxiBackplaneTriggerEventArgs.
			VisaEventArgs e = NewEventArgs(requested != null ? requested : EventArgsTypeOf(eventType), eventType, context, closeContext);
			VisaAttributeImpl attributes = new VisaAttributeImpl(context);
			// Event types with no case here get args that carry only what the constructor sets.
			switch (eventType)
			{
				case EventType.IOCompletion:
					e.Status = (VisaStatusCode)attributes.GetAttributeInt32(AttributeType.Status);
					e.Job = new VisaJobHandle(attributes.GetAttributeInt32(AttributeType.JobID));
					e.ElementsTransferred = attributes.GetAttributeInt32(AttributeType.RetCount);
					e.OperationName = attributes.GetAttributeString(AttributeType.OperName);
					break;
				case EventType.Trigger:
					e.TriggerLine = (TriggerLine)attributes.GetAttributeInt16(AttributeType.RecvTrigID);
					break;
				case EventType.VxiSignalProcessor:
					e.StatusID = attributes.GetAttributeInt32(AttributeType.SigPStatusID);
					break;
				case EventType.VxiVmeInterrupt:
					e.InterruptStatusID = attributes.GetAttributeInt32(AttributeType.IntrStatusID);
					e.InterruptLevel = attributes.GetAttributeInt16(AttributeType.RecvIntrLevel);
					break;
				case EventType.UsbInterrupt:
					e.Status = (VisaStatusCode)attributes.GetAttributeInt32(AttributeType.Status);
					e.UsbInterruptSize = attributes.GetAttributeInt16(AttributeType.UsbRecvIntrSize);
					// The interrupt size read just above sets how many bytes are read from the
					// data attribute, so it must be read first.
					e.UsbDataBuffer = attributes.GetAttributeByteArray(AttributeType.UsbRecvIntrData, e.UsbInterruptSize);
					break;
				case EventType.PxiInterrupt:
					e.PxiReceiveInterruptSequence = attributes.GetAttributeInt16(AttributeType.PxiReceiveInterruptSequence);
					// The 32-bit attribute is read as an int and cast to uint.
					e.PxiReceiveInterruptData = (uint)attributes.GetAttributeInt32(AttributeType.PxiReceiveInterruptData);
					break;
				case EventType.GpibControllerInCharge:
					e.IsControllerInCharge = attributes.GetAttributeBoolean(AttributeType.GpibRecvCicState);
					break;
			}
			return e;
		}

		public void Dispose()
		{
			lock (_syncRoot)
			{
				// A second Dispose returns at once.
				if (_disposed)
					return;
				foreach (EventType eventType in _stockHandlerCounts.Keys)
					VisaDll.viUninstallHandler(_session.Handle, eventType, _stockHandler);
				_stockHandlerCounts.Clear();
				foreach (DictionaryEntry entry in _customHandlers)
					VisaDll.viUninstallHandler(_session.Handle, (EventType)(int)((DictionaryEntry)entry.Key).Key, (VisaDllEventHandler)entry.Value);
				_customHandlers.Clear();
				_disposed = true;
			}
		}

		private int OnStockEvent(IntPtr vi, EventType eventType, IntPtr context, IntPtr userHandle)
		{
			VisaGenericEventHandler handler;
			lock (_syncRoot)
			{
				// The delegate is copied under the lock and invoked outside it, so subscribers run
				// without holding _syncRoot and an unsubscribe cannot null it between the check
				// and the call.
				handler = _visaEvent;
			}
			if (handler != null)
				handler(CreateEventArgs(eventType, new VisaHandle(context), false, null));
			return VisaSuccess;
		}

		/// <summary>
		/// Gets the event args class that the session's kind gives to an event type.
		/// </summary>
		private Type EventArgsTypeOf(EventType eventType)
		{
			// I/O completion args are always the base class, whatever kind of session this is.
			if (eventType == EventType.IOCompletion)
				return typeof(VisaEventArgs);
			// The first session kind that matches wins, so the order of these tests decides the
			// result for a session that matches more than one.
			if (_session is SerialSession)
				return typeof(SerialSessionEventArgs);
			if (_session is UsbSession)
				return typeof(UsbSessionEventArgs);
			if (_session is UsbRaw)
				return typeof(UsbRawEventArgs);
			// On a VXI session a service request gets the message-based args family instead of the
			// VXI one.
			if (_session is VxiSession)
				return eventType == EventType.ServiceRequest ? typeof(MessageBasedSessionEventArgs) : typeof(VxiSessionEventArgs);
			if (_session is VxiBackplane)
				return typeof(VxiBackplaneEventArgs);
			if (_session is GpibInterface)
				return typeof(GpibInterfaceEventArgs);
			if (_session is PxiSession)
				return typeof(PxiSessionEventArgs);
			if (_session is MessageBasedSession)
				return typeof(MessageBasedSessionEventArgs);
			return typeof(VisaEventArgs);
		}

		/// <summary>
		/// Creates the class of the given family that stands for the event type.
		/// </summary>
		private static VisaEventArgs NewEventArgs(Type family, EventType eventType, VisaHandle context, bool closeContext)
		{
			// The family names a session kind's base args class; within it, particular event types
			// get a derived class that exposes their fields.
			if (family == typeof(SerialSessionEventArgs))
				return new SerialSessionEventArgs(context, eventType, closeContext);
			if (family == typeof(UsbSessionEventArgs))
				return eventType == EventType.UsbInterrupt ? new UsbSessionInterruptEventArgs(context, closeContext) : new UsbSessionEventArgs(context, eventType, closeContext);
			if (family == typeof(UsbRawEventArgs))
				return eventType == EventType.UsbInterrupt ? new UsbRawInterruptEventArgs(context, closeContext) : new UsbRawEventArgs(context, eventType, closeContext);
			if (family == typeof(VxiSessionEventArgs))
			{
				switch (eventType)
				{
					case EventType.Trigger:
						return new VxiSessionTriggerEventArgs(context, closeContext);
					case EventType.VxiVmeInterrupt:
						return new VxiSessionVxiVmeInterruptEventArgs(context, closeContext);
					case EventType.VxiSignalProcessor:
						return new VxiSessionSignalProcessorEventArgs(context, closeContext);
				}
				return new VxiSessionEventArgs(context, eventType, closeContext);
			}
			if (family == typeof(VxiBackplaneEventArgs))
				return eventType == EventType.Trigger ? new VxiBackplaneTriggerEventArgs(context, closeContext) : new VxiBackplaneEventArgs(context, eventType, closeContext);
			if (family == typeof(GpibInterfaceEventArgs))
			{
				switch (eventType)
				{
					case EventType.Trigger:
						return new GpibInterfaceTriggerEventArgs(context, closeContext);
					case EventType.GpibControllerInCharge:
						return new GpibInterfaceControllerInChargeEventArgs(context, closeContext);
				}
				return new GpibInterfaceEventArgs(context, eventType, closeContext);
			}
			if (family == typeof(PxiSessionEventArgs))
				return new PxiSessionEventArgs(context, eventType, closeContext);
			if (family == typeof(MessageBasedSessionEventArgs))
				return new MessageBasedSessionEventArgs(context, eventType, closeContext);
			// Any family not matched above, including VisaEventArgs itself, falls back to the base
			// class.
			return new VisaEventArgs(context, eventType, closeContext);
		}
	}
}
