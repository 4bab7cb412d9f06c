/*
 * A VISA session for PXI instruments built on the register-based session. Its attribute getters
 * read PXI location, link, bus and memory-window details from the session on every access. Trigger
 * lines are reserved or released by setting Common.TriggerLine and then asserting a trigger
 * through the register-based implementation with a fixed protocol value. The constructor
 * subscribes to the generic VISA event stream, and OnVisaEvent passes PXI interrupt events to
 * OnPxiInterrupt. OnPxiInterrupt raises the PxiInterrupt event through a key shared with that
 * event's add and remove accessors, so handlers and raising stay in step.
 */
namespace NationalInstruments.VisaNS {
	using NationalInstruments;
	using NationalInstruments.VisaNS.Internal;
	
	#region PxiSession Class
	
	/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession"]/*' />
	public class PxiSession : RegisterBasedSession {

		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.UnknownSlotNumber"]/*' />
		public static readonly short UnknownSlotNumber = -1;
		/// <summary>
		/// Static, so every session uses the same key object. The same key is used for adding,
		/// removing and raising PxiInterrupt handlers, so all three must keep using it.
		/// </summary>
		private static readonly VisaEventKey EventInterrupt = new VisaEventKey(EventType.PxiInterrupt);
		
		/// <summary>
		/// Protocol values passed to AssertTrigger; the reserve and release methods differ only in
		/// which one they pass.
		/// </summary>
		private const short ReserveTriggerConstant = 6;
		private const short UnreserveTriggerConstant = 7;
		/// <summary>
		/// Passed to the base constructor as the expected resource type when checkResourceType is
		/// true; when it is false, null is passed instead.
		/// </summary>
		private const string ResourceIdentifierName = "PXI INSTR";

	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.PxiSession"]/*' />
		public PxiSession(string resourceName) : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) {
		}
		
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.PxiSession1"]/*' />
		public PxiSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType) : 
				base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null) { 
			// Subscribes in the constructor, so interrupt forwarding works from the moment the
			// session exists. The handler is an instance method, so the event source keeps a
			// reference to this session.
			EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.DeviceNumber"]/*' />			
		public short DeviceNumber {
			// This getter and the similar ones below query the session each time; nothing is
			// cached, so each read can fail if the session cannot answer.
			get { return GetAttributeInt16(AttributeType.PxiDevNum); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.FunctionNumber"]/*' />
		public short FunctionNumber {
			get { return GetAttributeInt16(AttributeType.PxiFuncNum); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar0"]/*' />
		public int MemoryBaseBar0 {
			// The six base and six size getters differ only in the attribute they read; bar N's
			// base and size come from separate queries, so they are not read together as one step.
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar0); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar1"]/*' />			
		public int MemoryBaseBar1 {
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar1); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar2"]/*' />			
		public int MemoryBaseBar2 {
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar2); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar3"]/*' />			
		public int MemoryBaseBar3 {
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar3); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar4"]/*' />			
		public int MemoryBaseBar4 {
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar4); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryBaseBar5"]/*' />			
		public int MemoryBaseBar5 {
			get { return GetAttributeInt32(AttributeType.PxiMemBaseBar5); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar0"]/*' />
		public int MemorySizeBar0 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar0); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar1"]/*' />			
		public int MemorySizeBar1 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar1); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar2"]/*' />			
		public int MemorySizeBar2 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar2); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar3"]/*' />			
		public int MemorySizeBar3 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar3); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar4"]/*' />			
		public int MemorySizeBar4 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar4); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemorySizeBar5"]/*' />			
		public int MemorySizeBar5 {
			get { return GetAttributeInt32(AttributeType.PxiMemSizeBar5); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar0"]/*' />
		public PxiBarMemoryType MemoryTypeBar0 {
			// The 16-bit attribute is cast straight to the enum. C# does not validate enum casts,
			// so a value with no matching member still comes back without error.
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar0); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar1"]/*' />			
		public PxiBarMemoryType MemoryTypeBar1 {
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar1); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar2"]/*' />			
		public PxiBarMemoryType MemoryTypeBar2 {
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar2); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar3"]/*' />			
		public PxiBarMemoryType MemoryTypeBar3 {
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar3); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar4"]/*' />			
		public PxiBarMemoryType MemoryTypeBar4 {
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar4); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MemoryTypeBar5"]/*' />			
		public PxiBarMemoryType MemoryTypeBar5 {
			get { return (PxiBarMemoryType)GetAttributeInt16(AttributeType.PxiMemTypeBar5); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.IsPxiExpress"]/*' />
		public bool IsPxiExpress {
			// Read as a boolean attribute, unlike the neighbouring width getters, which return
			// 16-bit values.
			get { return GetAttributeBoolean(AttributeType.IsPxiExpress); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.SlotLinkWidth"]/*' />
		public short SlotLinkWidth {
			get { return GetAttributeInt16(AttributeType.PxiSlotLinkWidth); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.MaximumLinkWidth"]/*' />
		public short MaximumLinkWidth {
			get { return GetAttributeInt16(AttributeType.PxiMaxLinkWidth); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.LinkWidth"]/*' />
		public short LinkWidth {
			get { return GetAttributeInt16(AttributeType.PxiLinkWidth); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.DStarBusNumber"]/*' />
		public short DStarBusNumber {
			get { return GetAttributeInt16(AttributeType.PxiDStarBusNum); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.DStarSetNumber"]/*' />
		public short DStarSetNumber {
			get { return GetAttributeInt16(AttributeType.PxiDStarSetNum); }
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ManufacturerID"]/*' />
		public short ManufacturerID {
			get { 
				// The Common-backed getters check disposal here first, while the attribute getters
				// in this class call GetAttribute methods directly without this call.
				CheckDisposedAndThrow();
				return Common.ManufacturerID; 
			}
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ManufacturerName"]/*' />
		public string ManufacturerName {
			get { 
				CheckDisposedAndThrow();
				return Common.ManufacturerName; 
			}
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ModelCode"]/*' />
		public short ModelCode {
			get { 
				CheckDisposedAndThrow();
				return Common.ModelCode; 
			}
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ModelName"]/*' />
		public string ModelName {
			get { 
				CheckDisposedAndThrow();
				return Common.ModelName; 
			}
		}

		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.SlotNumber"]/*' />
		public short SlotNumber {
			get { 
				CheckDisposedAndThrow();
				// Returned as reported by Common; the class also defines UnknownSlotNumber (-1),
				// and callers can compare against it.
				return Common.SlotNumber; 
			}
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.BusNumber"]/*' />
		public short BusNumber {
			get { return GetAttributeInt16(AttributeType.PxiBusNum); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ChassisNumber"]/*' />			
		public short ChassisNumber {
			get { return GetAttributeInt16(AttributeType.PxiChassisNum); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.SlotPath"]/*' />			
		public string SlotPath {
			get { return GetAttributeString(AttributeType.PxiSlotPath); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.SlotLocalBusLeft"]/*' />			
		public short SlotLocalBusLeft {
			get { return GetAttributeInt16(AttributeType.PxiSlotLBusLeft); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.SlotLocalBusRight"]/*' />			
		public short SlotLocalBusRight {
			get { return GetAttributeInt16(AttributeType.PxiSlotLBusRight); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.TriggerBus"]/*' />			
		public short TriggerBus {
			get { return GetAttributeInt16(AttributeType.PxiTrigBus); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.StarTriggerBus"]/*' />			
		public short StarTriggerBus {
			get { return GetAttributeInt16(AttributeType.PxiStarTrigBus); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.StarTriggerLine"]/*' />			
		public short StarTriggerLine {
			get { return GetAttributeInt16(AttributeType.PxiStarTrigLine); }
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.EnableEvent"]/*' />
		public void EnableEvent(PxiSessionEventType eventToEnable, EventMechanism mechanism) { 
			// Casts the PXI event type to the internal EventType and calls the implementation
			// object directly, passing false as the last argument, instead of going through a base
			// EnableEvent overload as DisableEvent does.
			SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, false);
		}

		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.DisableEvent"]/*' />			
		public void DisableEvent(PxiSessionEventType eventToDisable, EventMechanism mechanism) {
			// The enum is passed as its integer value to the base method, so PxiSessionEventType
			// values must match the base event codes.
			base.DisableEvent((int)eventToDisable, mechanism);
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.DiscardEvent"]/*' />			
		public void DiscardEvent(PxiSessionEventType eventToDiscard) {
			// The queue mechanism is always used, so this overload has no way to discard events
			// from another mechanism.
			DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
		}

		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.WaitOnEvent"]/*' />
		public PxiSessionEventArgs WaitOnEvent(PxiSessionEventType eventToWaitOn) {
			// The requested args type lets the base build a PxiSessionEventArgs. The direct cast
			// throws InvalidCastException if a different type comes back.
			return (PxiSessionEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(PxiSessionEventArgs));
		}

		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.WaitOnEvent1"]/*' />			
		public PxiSessionEventArgs WaitOnEvent(PxiSessionEventType eventToWaitOn, int timeout) {
			// Same as the one-argument form but passes the caller's timeout to the base wait.
			return (PxiSessionEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, typeof(PxiSessionEventArgs));
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.OnPxiInterrupt"]/*' />
		protected virtual void OnPxiInterrupt(PxiSessionEventArgs e) { 
			// Protected and virtual so subclasses can intercept interrupts; an override that does
			// not call this method stops PxiInterrupt handlers from running.
			RaiseEvent(EventInterrupt, e);
		}
	
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.ReserveTrigger"]/*' />
		public void ReserveTrigger(TriggerLine triggerLine) {
			CheckDisposedAndThrow();
			// The line is stored first because AssertTrigger takes only a protocol value, so the
			// line to act on must already be set on the session.
			Common.TriggerLine = triggerLine;
			// Goes through RbsImpl, the register-based implementation, whose AssertTrigger
			// forwards to Common.AssertTrigger.
			RbsImpl.AssertTrigger(ReserveTriggerConstant);
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.UnreserveTrigger"]/*' />
		public void UnreserveTrigger(TriggerLine triggerLine) {
			CheckDisposedAndThrow();
			// Same order as ReserveTrigger: set the line, then assert with the release protocol.
			Common.TriggerLine = triggerLine;
			RbsImpl.AssertTrigger(UnreserveTriggerConstant);
		}
		
		/// <include file='Doc/en-US/PxiSession.cs.xml' path='docs/doc[@for="PxiSession.PxiInterrupt"]/*' />
		public event PxiSessionEventHandler PxiInterrupt {
			// Handlers are stored under the shared EventInterrupt key rather than in a C# event
			// field, so RaiseEvent with the same key reaches them.
			add { AddVisaEventHandler(EventInterrupt, value); }
			remove { RemoveVisaEventHandler(EventInterrupt, value); }
		}

		private void OnVisaEvent(VisaEventArgs e) {
			// Events whose args are not PxiSessionEventArgs are ignored, because every event from
			// the generic stream reaches this handler.
			PxiSessionEventArgs args = e as PxiSessionEventArgs;
			if (args == null) {
				return;
			}
			
			PxiSessionEventType eventType = args.EventType;
			// Only PxiInterrupt is dispatched; any other PXI event type matches no case and is
			// dropped here.
			switch (eventType) {
				case PxiSessionEventType.PxiInterrupt:
					OnPxiInterrupt(args);
					break;
			}
		}
	}
	
	#endregion

}
