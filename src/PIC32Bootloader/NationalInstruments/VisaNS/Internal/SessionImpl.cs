/*
 * Wraps one VISA session's native event and lock calls: each method calls a VisaDll function with
 * the session handle and passes the returned status to the session's CheckStatusAndThrow.
 * EnableEvent and DisableEvent also record, under a lock, which mechanisms are enabled per event
 * type, and they update that record only after the native call's status is checked. Custom
 * handlers and event-argument creation go to the EventImpl made in the constructor, which
 * Dispose(true) disposes once.
 */
using System;
using System.Collections;
using System.Text;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Encapsulates a VISA session.
	/// </summary>
	internal class SessionImpl
	{
		private Session _session;
		private EventImpl _eventImpl;
		private bool _disposed;
		/// <summary>
		/// Maps each EventType to the OR of its currently enabled EventMechanism flags, guarded by
		/// _enabledEventsSyncRoot.
		/// </summary>
		private Hashtable _enabledEvents;
		private object _enabledEventsSyncRoot = new object();
		private object _disposedSyncRoot = new object();
		/// <summary>
		/// The all-clear flag value; DisableEvent removes an entry once its mechanisms reach it.
		/// </summary>
		private static readonly EventMechanism NoEventMechanisms = (EventMechanism)0;
		/// <summary>
		/// Capacity of the buffer that viLock fills with the granted shared access key.
		/// </summary>
		private static readonly int AccessKeySize = 256;

		public SessionImpl(Session s)
		{
			_session = s;
			_eventImpl = new EventImpl(s);
			_enabledEvents = new Hashtable();
		}

		public EventImpl EventImplObject
		{
			get
			{
				return _eventImpl;
			}
		}

		public Hashtable EnabledEvents
		{
			get
			{
				lock (_enabledEventsSyncRoot)
				{
					return _enabledEvents;
				}
			}
		}

		~SessionImpl()
		{
			// Passes false so the finalizer thread does not touch the managed EventImpl.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			lock (_disposedSyncRoot)
			{
				// Guarded by the lock so that a repeated or concurrent Dispose does nothing after
				// the first.
				if (!_disposed)
				{
					if (disposing)
					{
						EventImplObject.Dispose();
					}
					_disposed = true;
				}
			}
		}

		public void EnableEvent(EventType eventToEnable, EventMechanism mechanism, bool throwExceptionOnIOCompletion)
		{
			if (eventToEnable == EventType.IOCompletion)
			{
				// The rejection happens only when the caller asks for it: UsbRaw passes true here,
				// VxiBackplane passes false.
				if (throwExceptionOnIOCompletion)
				{
					throw ExceptionBuilder.CannotEnableIOCompletion();
				}
			}

			// The driver call comes first, so the table changes only after its status has been
			// checked.
			_session.CheckStatusAndThrow(VisaDll.viEnableEvent(_session.Handle, eventToEnable, (short)mechanism));
			lock (_enabledEventsSyncRoot)
			{
				if (_enabledEvents.Contains(eventToEnable))
				{
					// Or together the event mechanisms.
					EventMechanism eventMechanism = (EventMechanism)_enabledEvents[eventToEnable];
					// For example, if Queue is already recorded and Handler is enabled, the entry
					// becomes Queue|Handler.
					eventMechanism |= mechanism;
					_enabledEvents[eventToEnable] = eventMechanism;
				}
				else
				{
					_enabledEvents.Add(eventToEnable, mechanism);
				}
			}
		}

		public void DisableEvent(EventType eventToDisable, EventMechanism mechanism)
		{
			_session.CheckStatusAndThrow(VisaDll.viDisableEvent(_session.Handle, eventToDisable, (short)mechanism));
			lock (_enabledEventsSyncRoot)
			{
				if (_enabledEvents.Contains(eventToDisable))
				{
					EventMechanism eventMechanism = (EventMechanism)_enabledEvents[eventToDisable];
					// Acts only when every requested bit is recorded; with Queue|Handler stored,
					// disabling Handler leaves Queue, and disabling Queue after that reaches zero
					// and removes the entry.
					if ((eventMechanism & mechanism) == mechanism)
					{
						// Turn off the mechanism that was disabled.
						eventMechanism &= (~mechanism);
						if (eventMechanism == NoEventMechanisms)
						{
							_enabledEvents.Remove(eventToDisable);
						}
						else
						{
							_enabledEvents[eventToDisable] = eventMechanism;
						}
					}
				}
			}
		}

		public void DiscardEvent(int eventToDiscard, EventMechanism mechanism)
		{
			_session.CheckStatusAndThrow(VisaDll.viDiscardEvents(_session.Handle, eventToDiscard, (short)mechanism));
		}

		public void InstallCustomEventHandler(int customEventType, VisaEventHandler handler)
		{
			EventImplObject.InstallCustomHandler(customEventType, handler);
		}

		public void UninstallCustomEventHandler(int customEventType, VisaEventHandler handler)
		{
			EventImplObject.UninstallCustomHandler(customEventType, handler);
		}

		public VisaEventArgs WaitOnEvent(EventType waitEvent, int timeout)
		{
			// Passes null for the event-args subclass type.
			return WaitOnEvent(waitEvent, timeout, null);
		}

		public VisaEventArgs WaitOnEvent(EventType waitEvent, int timeout, Type createThisSubclassEventArgs)
		{
			VisaHandle visaNsEventHandle;
			_session.CheckStatusAndThrow(VisaDll.viWaitOnEvent(_session.Handle, waitEvent, timeout, out visaNsEventHandle));
			// Turns the event handle returned by the wait into event args of the requested
			// subclass type.
			return EventImplObject.CreateEventArgs(waitEvent, visaNsEventHandle, true, createThisSubclassEventArgs);
		}

		public void LockResource(int timeout)
		{
			// Exclusive lock with no requested key and no key buffer.
			_session.CheckStatusAndThrow(VisaDll.viLock(_session.Handle, AccessModes.ExclusiveLock, timeout, null, null));
		}

		public string LockResource(int timeout, string requestedKey)
		{
			// For a shared lock, the driver writes the granted key into this buffer, and that key
			// is returned.
			StringBuilder accessKey = new StringBuilder(AccessKeySize);
			_session.CheckStatusAndThrow(VisaDll.viLock(_session.Handle, AccessModes.SharedLock, timeout, requestedKey, accessKey));
			return accessKey.ToString();
		}

		public void UnlockResource()
		{
			_session.CheckStatusAndThrow(VisaDll.viUnlock(_session.Handle));
		}
	}
}
