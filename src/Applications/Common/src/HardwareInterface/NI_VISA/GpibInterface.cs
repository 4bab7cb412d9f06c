/*
 * Exposes a VISA GPIB interface session as an object with bus-control calls, message-based reads
 * and writes, and typed GPIB events. The base Session opens the resource. The constructor then
 * builds a MessageBasedSessionImpl around this instance, and most read, write and termination
 * members forward to it. Bus-control methods call VisaDll functions with the session Handle and
 * pass the returned status to CheckStatusAndThrow. Incoming VISA events go to OnVisaEvent, which
 * picks a protected On* method by event type. That method raises the handlers registered through
 * the custom event accessors under the matching static VisaEventKey.
 */
namespace NationalInstruments.VisaNS {
	using NationalInstruments;
	using NationalInstruments.VisaNS.Internal;

	#region GpibInterface Class

	/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface"]/*' />
	public class GpibInterface : Session {
		/// <summary>
		/// Created once in the constructor and never replaced. Buffer, termination, protocol, read,
		/// write, file and trigger members all go through this one instance, so their settings
		/// share state.
		/// </summary>
		private NationalInstruments.VisaNS.Internal.MessageBasedSessionImpl _mbsImpl;

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.NoSecondaryAddress"]/*' />
		public static readonly short NoSecondaryAddress = -1;

		/// <summary>
		/// Each key names one event's handler list. The add accessor, the remove accessor and the
		/// On* raiser for an event must all use the same key object, or handlers would be stored
		/// under one key and raised under another.
		/// </summary>
		private static readonly VisaEventKey EventControllerInCharge = new VisaEventKey(EventType.GpibControllerInCharge);
		private static readonly VisaEventKey EventClear = new VisaEventKey(EventType.Clear);
		private static readonly VisaEventKey EventListen = new VisaEventKey(EventType.GpibListen);
		private static readonly VisaEventKey EventServiceRequest = new VisaEventKey(EventType.ServiceRequest);
		private static readonly VisaEventKey EventTalk = new VisaEventKey(EventType.GpibTalk);
		private static readonly VisaEventKey EventTrigger = new VisaEventKey(EventType.Trigger);
		/// <summary>
		/// Passed to the base constructor only when checkResourceType is true; otherwise null is
		/// passed in its place.
		/// </summary>
		private const string ResourceIdentifierName = "GPIB INTFC";
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.GpibInterface"]/*' />
		public GpibInterface(string resourceName) : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) {
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.GpibInterface1"]/*' />
		public GpibInterface(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType) : 
				base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null) { 
			// The base constructor has already run by this point, so the helper wraps a session
			// that Session has finished setting up.
			_mbsImpl = new NationalInstruments.VisaNS.Internal.MessageBasedSessionImpl(this);
			// This subscription is the only route in this class from VISA events to OnVisaEvent
			// and the On* raisers.
			EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.DeviceStatusByte"]/*' />
		public byte DeviceStatusByte {
			// Goes straight to the session attribute and, unlike the message-based properties
			// below, makes no CheckDisposedAndThrow call of its own.
			get { return GetAttributeByte(AttributeType.DevStatusByte); }
			set { SetAttributeByte(AttributeType.DevStatusByte, value); }
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.AddressState"]/*' />
		public AddressState AddressState {
			// The Int16 attribute is cast to the enum without validation, so a value the enum does
			// not define comes back as an unnamed AddressState value instead of throwing.
			get { return (AddressState)GetAttributeInt16(AttributeType.GpibAddrState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.AtnState"]/*' />
		public LineState AtnState {
			// Same unvalidated Int16-to-enum cast as AddressState; the Ndac and Srq line states
			// below follow this pattern.
			get { return (LineState)GetAttributeInt16(AttributeType.GpibAtnState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.IsControllerInCharge"]/*' />	
		public bool IsControllerInCharge {
			get { return GetAttributeBoolean(AttributeType.GpibCicState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.HS488CableLength"]/*' />
		public short HS488CableLength {
			get { return GetAttributeInt16(AttributeType.GpibHs488CblLen); }
			set { SetAttributeInt16(AttributeType.GpibHs488CblLen, value); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.NdacState"]/*' />	
		public LineState NdacState {
			get { return (LineState)GetAttributeInt16(AttributeType.GpibNdacState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.SrqState"]/*' />
		public LineState SrqState {
			get { return (LineState)GetAttributeInt16(AttributeType.GpibSrqState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.IsSystemController"]/*' />
		public bool IsSystemController {
			get { return GetAttributeBoolean(AttributeType.GpibSysCntrlState); }
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadToFileAppends"]/*' />
		public bool ReadToFileAppends {
			// Every message-based property checks disposal first, so a disposed session throws
			// here before _mbsImpl is touched.
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.ReadToFileAppends;
			}
			set { 
				CheckDisposedAndThrow();
				_mbsImpl.ReadToFileAppends = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.DefaultBufferSize"]/*' />
		public int DefaultBufferSize {
			// The parameterless ReadString, ReadByteArray, ReadToFile and WriteFromFile overloads
			// read this value as their count. Changing it changes how much those calls request.
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.DefaultBufferSize;
			}
			set {
				CheckDisposedAndThrow();
				_mbsImpl.DefaultBufferSize = value;
			}
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.IOProtocol"]/*' />
		public IOProtocol IOProtocol {
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.IOProtocol;
			}
			set {
				CheckDisposedAndThrow();
				_mbsImpl.IOProtocol = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.SendEndEnabled"]/*' />
		public bool SendEndEnabled {
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.SendEndEnabled;
			}
			set {
				CheckDisposedAndThrow();
				_mbsImpl.SendEndEnabled = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.TerminationCharacter"]/*' />
		public byte TerminationCharacter {
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.TerminationCharacter;
			}
			set {
				CheckDisposedAndThrow();
				_mbsImpl.TerminationCharacter = value;
			}
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.TerminationCharacterEnabled"]/*' />
		public bool TerminationCharacterEnabled {
			get { 
				CheckDisposedAndThrow();
				return _mbsImpl.TerminationCharacterEnabled;
			}
			set {
				CheckDisposedAndThrow();
				_mbsImpl.TerminationCharacterEnabled = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.AllowDma"]/*' />
		public bool AllowDma {
			// Reads and writes go through Common rather than _mbsImpl, after the same disposal
			// check.
			get { 
				CheckDisposedAndThrow();
				return Common.AllowDma;
			}
			set {
				CheckDisposedAndThrow();
				Common.AllowDma = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.PrimaryAddress"]/*' />
		public short PrimaryAddress {
			get { 
				CheckDisposedAndThrow();
				return Common.PrimaryAddress;
			}
			set {
				CheckDisposedAndThrow();
				Common.PrimaryAddress = value;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.RenState"]/*' />
		public LineState RenState {
			// Read-only: there is no setter. Changing the REN line goes through ControlRen.
			get { 
				CheckDisposedAndThrow();
				return Common.RenState;
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.SecondaryAddress"]/*' />
		public short SecondaryAddress {
			get { 
				CheckDisposedAndThrow();
				return Common.SecondaryAddress;
			}
			set {
				CheckDisposedAndThrow();
				Common.SecondaryAddress = value;
			}
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ControlAtn"]/*' />
		public void ControlAtn(AtnMode mode) {
			CheckDisposedAndThrow();
			// The native status from viGpibControlATN is handed to CheckStatusAndThrow, so a
			// failed call surfaces as an exception instead of a return value.
			CheckStatusAndThrow(VisaDll.viGpibControlATN(Handle, mode));
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.PassControl"]/*' />
		public void PassControl(short primaryAddress) {
			PassControl(primaryAddress, NoSecondaryAddress);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.PassControl1"]/*' />
		public void PassControl(short primaryAddress, short secondaryAddress) {
			CheckDisposedAndThrow();
			// Both addresses go to viGpibPassControl unchanged; this class does no range check.
			CheckStatusAndThrow(VisaDll.viGpibPassControl(Handle, primaryAddress, secondaryAddress));
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.SendCommand"]/*' />
		public void SendCommand(byte[] command) {
			CheckDisposedAndThrow();
			int returnCount;
			// command.Length is read before the native call, so a null array throws
			// NullReferenceException here instead of reaching VISA.
			CheckStatusAndThrow(VisaDll.viGpibCommand(Handle, command, command.Length, out returnCount));
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.SendInterfaceClear"]/*' />
		public void SendInterfaceClear() { 
			CheckDisposedAndThrow();
			CheckStatusAndThrow(VisaDll.viGpibSendIFC(Handle));
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.AssertTrigger"]/*' />
		public void AssertTrigger() {
			CheckDisposedAndThrow();
			// Always uses the helper's DefaultTriggerProtocol; this class offers no overload that
			// picks another protocol.
			_mbsImpl.AssertTrigger(NationalInstruments.VisaNS.Internal.MessageBasedSessionImpl.DefaultTriggerProtocol);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadString"]/*' />
		public string ReadString() {
			// The DefaultBufferSize getter checks disposal itself, so a disposed session throws
			// even before the delegated overload runs.
			return ReadString(DefaultBufferSize);	
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadString1"]/*' />
		public string ReadString(int countToRead) {
			CheckDisposedAndThrow();
			// Disposal is checked here so that direct calls with an explicit count are guarded
			// too. The string is built by the helper.
			return _mbsImpl.ReadString(countToRead);
		}
	
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadByteArray"]/*' />
		public byte[] ReadByteArray() {
			return ReadByteArray(DefaultBufferSize);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadByteArray1"]/*' />
		public byte[] ReadByteArray(int countToRead) {
			CheckDisposedAndThrow();
			return _mbsImpl.ReadByteArray(countToRead);
		}
	
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadToFile"]/*' />
		public void ReadToFile(string fileName) {
			// Whether the file is appended to or overwritten follows ReadToFileAppends on the
			// shared helper.
			ReadToFile(fileName, DefaultBufferSize);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ReadToFile1"]/*' />
		public void ReadToFile(string fileName, int countToRead) {
			CheckDisposedAndThrow();
			_mbsImpl.ReadToFile(fileName, countToRead);
		}
	
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Write"]/*' />
		public void Write(string data) {
			CheckDisposedAndThrow();
			// The string and byte[] Write overloads both forward unchanged, so termination and END
			// behaviour come from the helper's current settings.
			_mbsImpl.Write(data);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Write1"]/*' />
		public void Write(byte[] data) {
			CheckDisposedAndThrow();
			_mbsImpl.Write(data);
		}
	
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.WriteFromFile"]/*' />
		public void WriteFromFile(string fileName) {
			WriteFromFile(fileName, DefaultBufferSize);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.WriteFromFile1"]/*' />
		public void WriteFromFile(string fileName, int countToWrite) {
			CheckDisposedAndThrow();
			_mbsImpl.WriteFromFile(fileName, countToWrite);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ControlRen"]/*' />
		public void ControlRen(RenMode mode) {
			CheckDisposedAndThrow();
			// Delegates to Common after the disposal check, like the address properties.
			Common.ControlRen(mode);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.EnableEvent"]/*' />
		public void EnableEvent(GpibInterfaceEventType eventToEnable, EventMechanism mechanism) { 
			// The GPIB-specific enum is cast to the general EventType and sent through
			// SessionImplObject with a literal false third argument. This takes a different route
			// from DisableEvent, which goes through the base method with an int.
			SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, false);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.DisableEvent"]/*' />			
		public void DisableEvent(GpibInterfaceEventType eventToDisable, EventMechanism mechanism) {
			// The enum is converted to int for the base overload; no disposal check is made in
			// this class.
			base.DisableEvent((int)eventToDisable, mechanism);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.DiscardEvent"]/*' />			
		public void DiscardEvent(GpibInterfaceEventType eventToDiscard) {
			// Always discards with EventMechanism.Queue, so handler-mechanism events cannot be
			// discarded through this overload.
			DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.WaitOnEvent"]/*' />
		public GpibInterfaceEventArgs WaitOnEvent(GpibInterfaceEventType eventToWaitOn) {
			// Passes GpibInterfaceEventArgs as the requested type, and the base result is cast
			// back to it. A result of another type throws InvalidCastException.
			return (GpibInterfaceEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(GpibInterfaceEventArgs));
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.WaitOnEvent1"]/*' />			
		public GpibInterfaceEventArgs WaitOnEvent(GpibInterfaceEventType eventToWaitOn, int timeout) {
			// Same as the overload above, but the timeout is passed through unchanged to the base
			// wait.
			return (GpibInterfaceEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, typeof(GpibInterfaceEventArgs));
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnControllerInCharge"]/*' />
		protected virtual void OnControllerInCharge(GpibInterfaceControllerInChargeEventArgs e) { 
			// Protected virtual so a subclass can act before or instead of the handlers; an
			// override that skips the base call stops ControllerInCharge handlers from firing.
			RaiseEvent(EventControllerInCharge, e);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnClear"]/*' />
		protected virtual void OnClear(GpibInterfaceEventArgs e) { 
			RaiseEvent(EventClear, e);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnListen"]/*' />
		protected virtual void OnListen(GpibInterfaceEventArgs e) {
			RaiseEvent(EventListen, e);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnServiceRequest"]/*' />
		protected virtual void OnServiceRequest(GpibInterfaceEventArgs e) {
			RaiseEvent(EventServiceRequest, e);
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnTalk"]/*' />
		protected virtual void OnTalk(GpibInterfaceEventArgs e) {
			RaiseEvent(EventTalk, e);
		}

		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.OnTrigger"]/*' />
		protected virtual void OnTrigger(GpibInterfaceTriggerEventArgs e) {
			// Takes the derived trigger args type, matching the cast OnVisaEvent performs before
			// calling it.
			RaiseEvent(EventTrigger, e);	
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ControllerInCharge"]/*' />
		public event GpibInterfaceControllerInChargeEventHandler ControllerInCharge { 
			add {
				// Handlers live in the base class's store under the static key rather than in a
				// field here, so RaiseEvent can find them by the same key.
				AddVisaEventHandler(EventControllerInCharge, value);
			}
			remove {
				RemoveVisaEventHandler(EventControllerInCharge, value);
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Clear"]/*' />
		public event GpibInterfaceEventHandler Clear { 
			add {
				AddVisaEventHandler(EventClear, value);
			}
			remove {
				RemoveVisaEventHandler(EventClear, value);
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Listen"]/*' />
		public event GpibInterfaceEventHandler Listen {
			add {
				AddVisaEventHandler(EventListen, value);
			}
			remove {
				RemoveVisaEventHandler(EventListen, value);
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.ServiceRequest"]/*' />
		public event GpibInterfaceEventHandler ServiceRequest {
			add {
				AddVisaEventHandler(EventServiceRequest, value);
			}
			remove {
				RemoveVisaEventHandler(EventServiceRequest, value);
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Talk"]/*' />
		public event GpibInterfaceEventHandler Talk {
			add {
				AddVisaEventHandler(EventTalk, value);
			}
			remove {
				RemoveVisaEventHandler(EventTalk, value);
			}
		}
		
		/// <include file='Doc/en-US/GpibInterface.cs.xml' path='docs/doc[@for="GpibInterface.Trigger"]/*' />
		public event GpibInterfaceTriggerEventHandler Trigger { 
			add {
				AddVisaEventHandler(EventTrigger, value);
			}
			remove {
				RemoveVisaEventHandler(EventTrigger, value);
			}
		}
		
		/// <summary>
		/// Dispatches each VISA event from the subscription made in the constructor to the matching
		/// On* raiser.
		/// </summary>
		private void OnVisaEvent(VisaEventArgs e) {
			GpibInterfaceEventArgs args = e as GpibInterfaceEventArgs;
			// Events whose args are not GpibInterfaceEventArgs are ignored silently.
			if (args == null) {
				return;
			}
			
			GpibInterfaceEventType eventType = args.EventType;
			// Event types with no case here fall through and raise nothing.
			switch (eventType) {
				case GpibInterfaceEventType.Trigger:
					// A Trigger event whose args are only the base GPIB type would throw
					// InvalidCastException here; the ControllerInCharge case below has the same
					// rule.
					OnTrigger((GpibInterfaceTriggerEventArgs)args);
					break;
				case GpibInterfaceEventType.ControllerInCharge:
					OnControllerInCharge((GpibInterfaceControllerInChargeEventArgs)args);
					break;
				case GpibInterfaceEventType.Clear:
					// Clear, Listen, ServiceRequest and Talk use the base args type, so no cast is
					// needed for these cases.
					OnClear(args);
					break;
				case GpibInterfaceEventType.Listen:
					OnListen(args);
					break;
				case GpibInterfaceEventType.ServiceRequest:
					OnServiceRequest(args);
					break;
				case GpibInterfaceEventType.Talk:
					OnTalk(args);
					break;
			}
		}
	}
	
	#endregion

}
