using System;
using NationalInstruments.VisaNS.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// The <see cref="SerialSession"/> class represents a communication session to a device attached to a serial port.
	/// </summary>
	public class SerialSession : MessageBasedSession
	{
		private const string ResourceIdentifierName = "Serial INSTR";
		
		/// <overloads>
		/// Initializes a new instance of the <see cref="SerialSession"/> class using the specified resource name.
		/// </overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="SerialSession"/> class using the specified resource name and default values for <c>accessMode</c> and <c>openTimeout</c>.  Note that the value of <c>checkResourceType</c> is the default value, <see langword="true"/>.  We recommend that you use this constructor rather than specifying <c>false</c> for <c>checkResourceType</c>.
		/// </summary>
		/// <param name="resourceName">
		/// The resource name of the new session.
		/// </param>
		public SerialSession(string resourceName)
			: this(resourceName, Session.DefaultAccessMode, Session.DefaultOpenTimeout, true)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SerialSession"/> class using the specified resource name, access mode, open timeout, and whether to check the resource type.
		/// </summary>
		/// <param name="resourceName">
		/// The resource name of the new session.
		/// </param>
		/// <param name="accessMode">
		/// How to access the resource specified by <c>resourceName</c>.
		/// </param>
		/// <param name="openTimeout">
		/// The time to wait for the session to open, in milliseconds.
		/// </param>
		/// <param name="checkResourceType">
		/// Whether or not to verify that the resource name indicates the correct resource class.
		/// </param>
		public SerialSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
			: base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null)
		{
			EventImplObject.VisaEvent += OnVisaEvent;
		}

		#region Attributes

		/// <summary>
		/// Gets or sets a value indicating whether transmission can proceed (0=inhibit, 1=allow). This attribute is available only for serial sessions.
		/// </summary>
		public bool AllowTransmit
		{
			get
			{
				return GetAttributeBoolean(AttributeType.AsrlAllowTransmit);
			}

			set
			{
				SetAttributeBoolean(AttributeType.AsrlAllowTransmit, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the physical serial channel is connected (service request is made) and ready to be used. This attribute is available only for serial sessions.
		/// </summary>
		public bool Connected
		{
			get
			{
				return GetAttributeBoolean(AttributeType.AsrlConnected);
			}
		}

		/// <summary>
		/// Gets the number of bytes available in the low-level I/O receive buffer. This attribute is available only for serial sessions.
		/// </summary>
		public int AvailableNumber
		{
			get
			{
				return GetAttributeInt32(AttributeType.AsrlAvailNum);
			}
		}

		/// <summary>
		/// Gets or sets the baud rate of the interface. This attribute is available only for serial sessions.
		/// </summary>
		public int BaudRate
		{
			get
			{
				return GetAttributeInt32(AttributeType.AsrlBaud);
			}

			set
			{
				SetAttributeInt32(AttributeType.AsrlBaud, value);
			}
		}

		/// <summary>
		/// Gets or sets the length of a break signal. Double the value of this attribute gives the length of a break signal in milliseconds. This attribute is available only for serial sessions.
		/// </summary>
		public short BreakLength
		{
			get
			{
				return GetAttributeInt16(AttributeType.AsrlBreakLen);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlBreakLen, value);
			}
		}

		/// <summary>
		/// Gets or sets the current state of the break signal. 
		/// </summary>
		/// <remarks>
		/// This attribute is available only for serial sessions.
		/// </remarks>
		public LineState BreakState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlBreakState);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlBreakState, (short)value);
			}
		}

		/// <summary>
		/// Gets the current state of the Clear-To-Send (CTS) input signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState ClearToSendState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlCtsState);
			}
		}

		/// <summary>
		/// Gets or sets the number of bits used to represent a character. This attribute is available only for serial sessions.
		/// </summary>
		public short DataBits
		{
			get
			{
				return GetAttributeInt16(AttributeType.AsrlDataBits);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlDataBits, value);
			}
		}

		/// <summary>
		/// Gets the current state of the Data-Carrier-Detect (DCD) input signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState DataCarrierDetectState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlDcdState);
			}
		}

		/// <summary>
		/// Gets or sets whether NULL characters are discarded when received by the low-level I/O driver. This attribute is available only for serial sessions.
		/// </summary>
		public bool DiscardNull
		{
			get
			{
				return GetAttributeBoolean(AttributeType.AsrlDiscardNull);
			}

			set
			{
				SetAttributeBoolean(AttributeType.AsrlDiscardNull, value);
			}
		}

		/// <summary>
		/// Gets the current state of the Data-Set-Ready (DSR) input signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState DataSetReadyState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlDsrState);
			}
		}

		/// <summary>
		/// Gets or sets the state of the Data-Terminal-Ready (DTR) output signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState DataTerminalReadyState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlDtrState);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlDtrState, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the action to take when a termination character is encountered. This attribute is available only for serial sessions.
		/// </summary>
		public SerialTerminationMethod ReadTermination
		{
			get
			{
				return (SerialTerminationMethod)GetAttributeInt16(AttributeType.AsrlEndIn);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlEndIn, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the methods of terminating transmissions. This attribute is available only for serial sessions.
		/// </summary>
		public SerialTerminationMethod WriteTermination
		{
			get
			{
				return (SerialTerminationMethod)GetAttributeInt16(AttributeType.AsrlEndOut);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlEndOut, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the method of handling flow control. This attribute is available only for serial sessions.
		/// </summary>
		public FlowControlTypes FlowControl
		{
			get
			{
				return (FlowControlTypes)GetAttributeInt16(AttributeType.AsrlFlowCntrl);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlFlowCntrl, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the parity used with every frame transmitted and received. This attribute is available only for serial sessions.
		/// </summary>
		public Parity Parity
		{
			get
			{
				return (Parity)GetAttributeInt16(AttributeType.AsrlParity);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlParity, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the value to use to replace errors. Errors include receiving characters with framing error (when discard-null attribute is off), receiving characters with parity error, and receiving break characters. This attribute is available only for serial sessions.
		/// </summary>
		public byte ReplaceCharacter
		{
			get
			{
				return GetAttributeByte(AttributeType.AsrlReplaceChar);
			}

			set
			{
				SetAttributeByte(AttributeType.AsrlReplaceChar, value);
			}
		}

		/// <summary>
		/// Gets the current state of the Ring-Indicator (RI) input signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState RingIndicatorState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlRIState);
			}
		}

		/// <summary>
		/// Gets or sets the state of the Request-To-Send (RTS) output signal. This attribute is available only for serial sessions.
		/// </summary>
		public LineState RequestToSendState
		{
			get
			{
				return (LineState)GetAttributeInt16(AttributeType.AsrlRtsState);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlRtsState, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the number of stop bits used to indicate the end of a frame. This attribute is available only for serial sessions.
		/// </summary>
		public StopBitType StopBits
		{
			get
			{
				return (StopBitType)GetAttributeInt16(AttributeType.AsrlStopBits);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlStopBits, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the mode which this interface uses to communicate with the  device. This attribute is available only for serial sessions.
		/// </summary>
		public WireMode WireMode
		{
			get
			{
				return (WireMode)GetAttributeInt16(AttributeType.AsrlWireMode);
			}

			set
			{
				SetAttributeInt16(AttributeType.AsrlWireMode, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the transmit-trigger character. 
		/// </summary>
		/// <remarks>
		/// This attribute is available only for serial sessions.
		/// </remarks>
		public byte XOnCharacter
		{
			get
			{
				return GetAttributeByte(AttributeType.AsrlXOnChar);
			}

			set
			{
				SetAttributeByte(AttributeType.AsrlXOnChar, value);
			}
		}

		/// <summary>
		/// Gets or sets the receive-trigger character. 
		/// </summary>
		/// <remarks>
		/// This attribute is available only for serial sessions.
		/// </remarks>
		public byte XOffCharacter
		{
			get
			{
				return GetAttributeByte(AttributeType.AsrlXOffChar);
			}

			set
			{
				SetAttributeByte(AttributeType.AsrlXOffChar, value);
			}
		}
		#endregion // attributes

		#region Common operation implementation
		/// <summary>
		/// Clears the buffers.  
		/// For serial sessions, the response depends on the value of <paramref name="mask"/>.
		/// </summary>
		/// <param name="mask">	
		/// The flags in <c>BufferTypes</c> that indicate which buffers to clear. 
		/// </param>
		/// <param name="discard">
		/// The data to discard from the buffer if the clear operation aborts an I/O operation already in progress.
		/// </param>
		/// <remarks>
		/// Reference VISA Documentation:  viClear
		/// </remarks>
		/// <exception cref="VisaException">
		/// Operation failed; for details on the error, see <see cref="VisaException.ErrorCode"/> in the <c>VisaException.ErrorCode</c> property and <see cref="VisaException.Message"/> in the <c>VisaException</c> method.
		/// </exception>
		/// <exception cref="ObjectDisposedException">
		/// This session has already been disposed.
		/// </exception>
		public void Flush(BufferTypes mask, bool discard)
		{
			CheckDisposedAndThrow();
			Common.Flush(mask, discard);
		}

		
		/// <summary>
		/// Sets the size for the low-level I/O send and receive buffers in bytes. 
		/// For serial sessions, the value represent the size of the receive buffer.
		/// </summary>
		/// <param name="mask">
		/// The flags in <c>BufferTypes</c> that indicate which buffers to configure. 
		/// </param>
		/// <param name="size">
		/// The buffer size in bytes.
		/// </param>
		/// <remarks>
		/// Reference VISA Documentation:  viSetBuf
		/// </remarks>
		/// <exception cref="VisaException">
		/// Operation failed; for details on the error, see <see cref="VisaException.ErrorCode"/> in the <c>VisaException.ErrorCode</c> property and <see cref="VisaException.Message"/> in the <c>VisaException</c> method.
		/// </exception>
		/// <exception cref="ObjectDisposedException">
		/// This session has already been disposed.
		/// </exception>
		public void SetBufferSize(BufferTypes mask, int size)
		{
			CheckDisposedAndThrow();
			Common.SetBufferSize(mask, size);
		}
		#endregion // Common operation implementation

		#region Events

		/// <summary>
		/// Requests an enable of the mechanism by which the message-based session can be 
		/// informed of serial session events. This message-based session-specific method 
		/// identifies a serial session’s event-specific identifier. It is recommended that 
		/// you either call the serial session’s event-specific wrapper-method 
		/// or follow the call to this method by a call to one such event-specific wrapper-method. 
		/// </summary>
		/// <param name="eventToEnable">One of the possible values of <see cref="SerialSessionEventType"/> that specifies the type of event to enable.</param>
		/// <param name="mechanism">One of the possible values of <see cref="EventMechanism"/> that specifies the event handling 
		/// mechanisms to be enabled. Since <see cref="NationalInstruments.VisaNS.SerialSession"/> only supports Queue and Handler event 
		/// notification (not Suspend), you must specify only those event types that have an event-specific 
		/// wrapper. You may also specify <see cref="EventMechanism.All"/>, which means to enable all of the above 
		/// mechanisms.</param>
		/// <exception cref="ObjectDisposedException">
		/// The session was closed before the method completed.
		/// </exception>
		public void EnableEvent(SerialSessionEventType eventToEnable, EventMechanism mechanism)
		{
			SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true);
		}
		
		/// <summary>
		/// Requests a disable of servicing of the specific mechanisms for the given event. Servicing 
		/// means that the event will no longer be reported to the session event handler (for an 
		/// enabled handler), or to the <see cref="SerialSession.WaitOnEvent(SerialSessionEventType)"/> method.
		/// This message-based session-specific method identifies a serial session’s 
		/// event-specific identifier. It is recommended that you either call 
		/// the serial session’s event-specific wrapper-method 
		/// or follow the call to this method by a call to one such
		/// event-specific wrapper-method. 
		/// </summary>
		/// <param name="eventToDisable">One of the possible values of <see cref="SerialSessionEventType"/> that specifies the type of event to disable.</param>
		/// <param name="mechanism">One of the possible values of <see cref="EventMechanism"/> that specifies the event handling 
		/// mechanisms to be disabled. Since <see cref="NationalInstruments.VisaNS.SerialSession"/> only supports Queue and Handler event 
		/// notification (not Suspend), you must specify only those event types that have an event-specific 
		/// wrapper. You may also specify <see cref="EventMechanism.All"/>, which means to disable all of the above 
		/// mechanisms.</param>
		/// <exception cref="ObjectDisposedException">
		/// The session was closed before the method completed.
		/// </exception>
		public void DisableEvent(SerialSessionEventType eventToDisable, EventMechanism mechanism)
		{
			DisableEvent((int)eventToDisable, mechanism);
		}
		
		/// <summary>
		/// This method discards events of the specified type from the associated session's visa  owned event
		/// queue; this does not remove the events that have been queued in the  operating system, nor does
		/// it discard events that have already been banked by the user, which are specifically not
		/// discarded by this method.Note: discarding events is supported only for the Queue event
		/// mechanism; there is no way to discard events from the custom handler mechanism.Note also that
		/// events can continue to arrive after this method has returned, even though the events have been
		/// discarded at the time of the call.In addition, not all event types can be discarded: if an
		/// attempt is made to discard an event type that cannot be discarded, VisaException will be
		/// thrown, with ErrorCode set to VisaStatusCode.ErrorNonSupportedOperation.
		/// This message-based session-specific method identifies a serial session’s event-specific
		/// identifier. It is recommended that you either call the serial session’s event-specific
		/// wrapper-method or follow the call to this method by a call to one such event-specific
		/// wrapper-method.
		/// </summary>
		/// <param name="eventToDiscard"> One of the possible values of SerialSessionEventType that specifies the type of event to discard from the event queue.</param>
		/// <exception cref="ObjectDisposedException">
		/// The session was closed before the method completed.
		/// </exception>
		public void DiscardEvent(SerialSessionEventType eventToDiscard)
		{
			DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
		}
		
		/// <summary>
		/// Wait for an occurrence of a specified event for a serial session. 
		/// Note that any event that has been disabled or
		/// not enabled by means of the <see cref="EnableEvent(SerialSessionEventType, EventMechanism)"/> 
		/// method for a specific session will not be returned by this method.
		/// This message-based session-specific method identifies a serial session’s 
		/// event-specific identifier. It is recommended that you either call 
		/// the serial session’s event-specific wrapper-method 
		/// or follow the call to this method by a call to one such event-specific wrapper-method. 
		/// </summary>
		/// <param name="eventToWaitOn">The event that specifies the event queue from which to dequeue an event.</param>
		/// <remarks>For serial session events, returns <see cref="SerialSessionEventArgs"/>.
		/// This method checks the session for an event occurrence. If there are no events
		/// of the given type in the session's queue, the method will wait for the specified  
		/// time (<see cref="Session.DefaultTimeout"/>) for one of them to occur.</remarks>
		/// <exception cref="ObjectDisposedException">
		/// The session was closed before waiting completed.
		/// </exception>
		public SerialSessionEventArgs WaitOnEvent(SerialSessionEventType eventToWaitOn)
		{
			return (SerialSessionEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(SerialSessionEventArgs));
		}
		
		/// <summary>
		/// Wait for an occurrence of a specified event for a serial session. 
		/// Note that any event that has been disabled or
		/// not enabled by means of the <see cref="NationalInstruments.VisaNS.SerialSession.EnableEvent(SerialSessionEventType, EventMechanism)"/> 
		/// method for a specific session will not be returned by this method.
		/// This message-based session-specific method identifies a serial session’s 
		/// event-specific identifier. It is recommended that you either call 
		/// the serial session’s event-specific wrapper-method 
		/// or follow the call to this method by a call to one such event-specific wrapper-method. 
		/// </summary>
		/// <param name="eventToWaitOn">The event that specifies the event queue from which to dequeue an event.</param>
		/// <param name="timeout">The time to wait for an occurrence of the event, in milliseconds.</param>
		/// <remarks>For serial session events, returns <see cref="SerialSessionEventArgs"/>.
		/// This method checks the session for an event occurrence. If there are no events
		/// of the given type in the session's queue, the method will wait for the specified  
		/// time (<paramref name="timeout"/>) for one of them to occur.</remarks>
		/// <exception cref="VisaException">
		/// The specified <paramref name="timeout"/> expired before any event of the
		/// indicated <paramref name="eventToWaitOn"/> type occurred.
		/// </exception>
		/// <exception cref="ObjectDisposedException">
		/// The session was closed before waiting completed.
		/// </exception>
		public SerialSessionEventArgs WaitOnEvent(SerialSessionEventType eventToWaitOn, int timeout)
		{
			return (SerialSessionEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, typeof(SerialSessionEventArgs));
		}
		#endregion

		#region Event Raising
		private static readonly VisaEventKey EventBreak = new VisaEventKey(EventType.SerialBreak);
		private static readonly VisaEventKey EventAnyCharacterReceived = new VisaEventKey(EventType.SerialAnyCharacterReceived);
		private static readonly VisaEventKey EventCts = new VisaEventKey(EventType.SerialClearToSend);
		private static readonly VisaEventKey EventDcd = new VisaEventKey(EventType.SerialDataCarrierDetect);
		private static readonly VisaEventKey EventDsr = new VisaEventKey(EventType.SerialDataSetReady);
		private static readonly VisaEventKey EventRi = new VisaEventKey(EventType.SerialRingIndicator);
		private static readonly VisaEventKey EventTerminationCharacterReceived = new VisaEventKey(EventType.SerialTerminationCharacterReceived);

		/// <summary>
		/// Wraps the VISA break interrupt event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="Break"]/eventdocs/node()'/>
		public event SerialSessionEventHandler Break
		{
			add
			{
				AddVisaEventHandler(EventBreak, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventBreak, value);
			}
		}

		/// <summary>
		/// Wraps the VISA AnyCharacterReceived event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="AnyCharacterReceived"]/eventdocs/node()'/>
		public event SerialSessionEventHandler AnyCharacterReceived
		{
			add
			{
				AddVisaEventHandler(EventAnyCharacterReceived, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventAnyCharacterReceived, value);
			}
		}

		/// <summary>
		/// Wraps the VISA ClearToSend interrupt event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="Cts"]/eventdocs/node()'/>
		public event SerialSessionEventHandler ClearToSend
		{
			add
			{
				AddVisaEventHandler(EventCts, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventCts, value);
			}
		}

		/// <summary>
		/// Wraps the VISA DataCarrierDetect interrupt event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="Dcd"]/eventdocs/node()'/>
		public event SerialSessionEventHandler DataCarrierDetect
		{
			add
			{
				AddVisaEventHandler(EventDcd, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventDcd, value);
			}
		}

		/// <summary>
		/// Wraps the VISA DataSetReady interrupt event.  
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="Dsr"]/eventdocs/node()'/>
		public event SerialSessionEventHandler DataSetReady
		{
			add
			{
				AddVisaEventHandler(EventDsr, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventDsr, value);
			}
		}

		/// <summary>
		/// Wraps the VISA RingIndicator interrupt event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="Ri"]/eventdocs/node()'/>
		public event SerialSessionEventHandler RingIndicator
		{
			add
			{
				AddVisaEventHandler(EventRi, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventRi, value);
			}
		}

		/// <summary>
		/// Wraps the VISA TerminationCharacterReceived event.
		/// </summary>
		/// <include file='Includes/SerialEvents.xml' path='evnts/evnt[@name="TerminationCharacterReceived"]/eventdocs/node()'/>
		public event SerialSessionEventHandler TerminationCharacterReceived
		{
			add
			{
				AddVisaEventHandler(EventTerminationCharacterReceived, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventTerminationCharacterReceived, value);
			}
		}
        
		/// <summary>
		/// Provides the event mechanism that allows derived messageBasedSessions to raise events.
		/// </summary>
		/// <param name="e">Session event arguments in Visa driver's informational format.</param>
		private void OnVisaEvent(VisaEventArgs e)
		{
			SerialSessionEventArgs args = e as SerialSessionEventArgs;
			if (args == null)
				return;
				
			switch (args.EventType)
			{
				case SerialSessionEventType.Break:
					OnBreak(args);
					break;
				case SerialSessionEventType.AnyCharacterReceived:
					OnAnyCharacterReceived(args);
					break;
				case SerialSessionEventType.ClearToSend:
					OnClearToSend(args);
					break;
				case SerialSessionEventType.DataCarrierDetect:
					OnDataCarrierDetect(args);
					break;
				case SerialSessionEventType.DataSetReady:
					OnDataSetReady(args);
					break;
				case SerialSessionEventType.RingIndicator:
					OnRingIndicator(args);
					break;
				case SerialSessionEventType.TerminationCharacterReceived:
					OnTerminationCharacterReceived(args);
					break;
				default:
					break;
			}
		}
        
		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing break interrupt event information.</param>
		protected virtual void OnBreak(SerialSessionEventArgs e)
		{
			RaiseEvent(EventBreak, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing AnyCharacterReceived event information.</param>
		protected virtual void OnAnyCharacterReceived(SerialSessionEventArgs e)
		{
			RaiseEvent(EventAnyCharacterReceived, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing CtsReceived interrupt event information.</param>
		protected virtual void OnClearToSend(SerialSessionEventArgs e)
		{
			RaiseEvent(EventCts, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing DcdReceived interrupt event information.</param>
		protected virtual void OnDataCarrierDetect(SerialSessionEventArgs e)
		{
			RaiseEvent(EventDcd, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing DsrReceived interrupt event information.</param>
		protected virtual void OnDataSetReady(SerialSessionEventArgs e)
		{
			RaiseEvent(EventDsr, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing RiReceived interrupt event information.</param>
		protected virtual void OnRingIndicator(SerialSessionEventArgs e)
		{
			RaiseEvent(EventRi, e);
		}

		/// <summary>
		/// Provides an event for derived classes to override.
		/// </summary>
		/// <param name="e">Event arguments containing termination character receive event information.</param>
		protected virtual void OnTerminationCharacterReceived(SerialSessionEventArgs e)
		{
			RaiseEvent(EventTerminationCharacterReceived, e);
		}
		#endregion
	}
}
