using System;
using System.Collections;
using System.ComponentModel;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Encapsulates a VXI backplane resource.
	/// </summary>
	public class VxiBackplane : Session
	{
		/// <summary>
		/// Indicates an unknown logical address.
		/// </summary>
		public static readonly short UnknownLogicalAddress = -1;
		private const string ResourceIdentifierName = "VXI BACKPLANE or GPIB-VXI BACKPLANE";

		#region EventKeys

		private static readonly VisaEventKey EventTrigger = new VisaEventKey(EventType.Trigger);
		private static readonly VisaEventKey EventVmeSystemFail = new VisaEventKey(EventType.VxiVmeSystemFail);
		private static readonly VisaEventKey EventVmeSystemReset = new VisaEventKey(EventType.VxiVmeSystemReset);

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the VxiBackplane class.
		/// </summary>
		/// <param name="resourceName">
		/// A valid resource Name such as "VXIO::0", "VXIO::1", etc...
		/// </param>
		public VxiBackplane(string resourceName)
			: this(resourceName, Session.DefaultAccessMode, Session.DefaultOpenTimeout, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the VxiBackplane class.
		/// </summary>
		/// <param name="resourceName">
		/// A valid resource Name such as "VXIO::0", "VXIO::1", etc...
		/// </param>
		/// <param name="accessMode">
		/// Specifies how to acquire access to the target resource.
		/// </param>
		/// <param name="openTimeout">
		/// Specifies the open timeout.
		/// </param>
		/// <param name="checkResourceType">
		/// True indicates VisaNS should check the Resource String to see if it is
		/// a valid instance of a VxiBackplane resource.
		/// </param>
		public VxiBackplane(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
			: base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null)
		{
			EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the union of asserted trigger lines, mapped trigger lines, and reserved trigger lines.
		/// </summary>
		public TriggerLineFlags TriggerStatus
		{
			get
			{
				return (TriggerLineFlags)GetAttributeInt32(AttributeType.VxiTrigStatus);
			}
		}

		/// <summary>
		/// Gets the VXI/VME interrupt status.
		/// </summary>
		public short VxiVmeInterruptStatus
		{
			get
			{
				return GetAttributeInt16(AttributeType.VxiVmeIntrStatus);
			}
		}

		/// <summary>
		/// Gets the actual state of the SYSFAIL line in the VXI backplane.
		/// </summary>
		public LineState VmeSystemFailureState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.VxiVmeSysfailState);
			}
		}

		/// <summary>
		/// Gets the logical address of the mainframe.
		/// </summary>
		public short MainframeLogicalAddress
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.MainframeLogicalAddress;
			}
		}

		/// <summary>
		/// Gets or sets the trigger line to use for status or protocol operations.
		/// </summary>
		public TriggerLine TriggerLine
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.TriggerLine;
			}
			set
			{
				CheckDisposedAndThrow();
				Common.TriggerLine = value;
			}
		}

		/// <summary>
		/// Gets the set of trigger protocols that the trigger line supports.
		/// </summary>
		public TriggerLineFlags TriggerSupport
		{
			get
			{
				CheckDisposedAndThrow();
				return (TriggerLineFlags)Common.TriggerSupport;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Asserts the specified VXI interrupt line on the backplane.
		/// </summary>
		/// <param name="mode">
		/// Specifies which VXI interrupt line to assert (1-7).
		/// </param>
		/// <param name="statusID">
		/// The response ID to be returned in the IEEE-488 status byte if serial polled.
		/// </param>
		public void AssertInterrupt(VxiInterrupt mode, int statusID)
		{
			CheckDisposedAndThrow();
			CheckStatusAndThrow(VisaDll.viAssertIntrSignal(Handle, mode, statusID));
		}

		/// <summary>
		/// Asserts the specified utility bus signal.
		/// </summary>
		/// <param name="signal">
		/// Specifies the utility bus signal to assert.
		/// </param>
		public void AssertUtilitySignal(VxiUtilitySignal signal)
		{
			CheckDisposedAndThrow();
			CheckStatusAndThrow(VisaDll.viAssertUtilSignal(Handle, signal));
		}

		/// <summary>
		/// Maps one trigger line into another trigger line.
		/// </summary>
		/// <param name="source">
		/// The source identifier to map.
		/// </param>
		/// <param name="destination">
		/// The destination identifier of the mapping.
		/// </param>
		public void MapTrigger(TriggerLine source, TriggerLine destination)
		{
			CheckDisposedAndThrow();
			CheckStatusAndThrow(VisaDll.viMapTrigger(Handle, source, destination));
		}

		/// <summary>
		/// Removes any mapping to a destination trigger line for a given source
		/// trigger line.
		/// </summary>
		/// <param name="source">
		/// The source identifier to unmap (no longer disconnect).
		/// </param>
		public void UnmapTrigger(TriggerLine source)
		{
			UnmapTrigger(source, TriggerLine.All);
		}

		/// <summary>
		/// Removes any mapping to a destination trigger line for a given source
		/// trigger line.
		/// </summary>
		/// <param name="source">
		/// The source identifier to unmap (no longer disconnect).
		/// </param>
		/// <param name="destination">
		/// The destination identifier of the mapping.
		/// </param>
		public void UnmapTrigger(TriggerLine source, TriggerLine destination)
		{
			CheckDisposedAndThrow();
			CheckStatusAndThrow(VisaDll.viUnmapTrigger(Handle, source, destination));
		}

		/// <summary>
		/// Assert a trigger using the current trigger protocol.
		/// </summary>
		public void AssertTrigger()
		{
			AssertTrigger(CommonImpl.DefaultTriggerProtocol);
		}

		/// <summary>
		/// Assert a trigger using the specified trigger protocol.
		/// </summary>
		public void AssertTrigger(TriggerProtocol protocol)
		{
			CheckDisposedAndThrow();
			Common.AssertTrigger(protocol);
		}

		#endregion

		#region Events

		#region VisaEvents

		/// <summary>
		/// Indicates that a trigger event has occurred.
		/// </summary>
		public event VxiBackplaneTriggerEventHandler Trigger
		{
			add
			{
				AddVisaEventHandler(EventTrigger, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventTrigger, value);
			}
		}

		/// <summary>
		/// Indicates that the SYSFAIL line has been asserted.
		/// </summary>
		public event VxiBackplaneEventHandler VxiVmeSystemFail
		{
			add
			{
				AddVisaEventHandler(EventVmeSystemFail, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventVmeSystemFail, value);
			}
		}

		/// <summary>
		/// Indicates that a RESET signal was asserted.
		/// </summary>
		public event VxiBackplaneEventHandler VxiVmeSystemReset
		{
			add
			{
				AddVisaEventHandler(EventVmeSystemReset, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventVmeSystemReset, value);
			}
		}

		#endregion

		/// <summary>
		/// Raise the Trigger event.
		/// </summary>
		protected virtual void OnTrigger(VxiBackplaneTriggerEventArgs e)
		{
			RaiseEvent(EventTrigger, e);
		}

		/// <summary>
		/// Raise the SystemFail event.
		/// </summary>
		protected virtual void OnVxiVmeSystemFail(VxiBackplaneEventArgs e)
		{
			RaiseEvent(EventVmeSystemFail, e);
		}

		/// <summary>
		/// Raise the SystemReset event.
		/// </summary>
		protected virtual void OnVxiVmeSystemReset(VxiBackplaneEventArgs e)
		{
			RaiseEvent(EventVmeSystemReset, e);
		}

		/// <summary>
		/// Enables notification of the specified event type through
		/// the specified mechanism(s).
		/// </summary>
		///
		/// <exception cref="InvalidEnumArgumentException">
		/// You must pass an enum value that is valid for enumeration for the argument "mechanism". 
		/// </exception>
		public void EnableEvent(VxiBackplaneEventType eventToEnable, EventMechanism mechanism)
		{
			SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, false);
		}

		/// <summary>
		/// Disables notification of the specified event type (or types) via
		/// the specified mechanism(s).
		/// </summary>
		///
		/// <exception cref="InvalidEnumArgumentException">
		/// You must pass an enum value that is valid for enumeration for the argument "mechanism". 
		/// </exception>
		public void DisableEvent(VxiBackplaneEventType eventToDisable, EventMechanism mechanism)
		{
			DisableEvent((int)eventToDisable, mechanism);
		}

		/// <summary>
		/// Discards all generic events of the specified type from the specified
		/// session's event queue.
		/// </summary>
		public void DiscardEvent(VxiBackplaneEventType eventToDiscard)
		{
			DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
		}

		/// <summary>
		/// Waits for an occurrence of the specified event type for this session.
		/// </summary>
		///
		/// <exception cref="InvalidCastException">
		/// The specified event type cannot be cast to an instance of type "VxiBackplaneEventArgs". 
		/// </exception>
		///
		/// <exception cref="VisaException">
		/// A VISA error occurred.
		/// </exception>
		public VxiBackplaneEventArgs WaitOnEvent(VxiBackplaneEventType eventToWaitOn)
		{
			return (VxiBackplaneEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(VxiBackplaneEventArgs));
		}

		/// <summary>
		/// Waits for an occurrence of the specified event type for this session.
		/// </summary>
		///
		/// <exception cref="InvalidCastException">
		/// The specified event type cannot be cast to an instance of type "VxiBackplaneEventArgs". 
		/// </exception>
		///
		/// <exception cref="VisaException">
		/// A VISA error occurred.
		/// </exception>
		public VxiBackplaneEventArgs WaitOnEvent(VxiBackplaneEventType eventToWaitOn, int timeout)
		{
			return (VxiBackplaneEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, typeof(VxiBackplaneEventArgs));
		}

		private void OnVisaEvent(VisaEventArgs e)
		{
			VxiBackplaneEventArgs eventArgs = e as VxiBackplaneEventArgs;
			if (eventArgs == null)
			{
				return;
			}

			VxiBackplaneEventType eventType = eventArgs.EventType;
			switch (eventType)
			{
				case VxiBackplaneEventType.Trigger:
					OnTrigger((VxiBackplaneTriggerEventArgs)eventArgs);
					break;
				case VxiBackplaneEventType.VxiVmeSystemFail:
					OnVxiVmeSystemFail(eventArgs);
					break;
				case VxiBackplaneEventType.VxiVmeSystemReset:
					OnVxiVmeSystemReset(eventArgs);
					break;
			}
		}

		#endregion
	}
}
