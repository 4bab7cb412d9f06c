/*
 * Wraps one VXI instrument session. VXI-specific attributes go through the base session's typed
 * attribute getters and setters, and generic resource attributes go through Common. Message-based
 * and register-based operations are forwarded to two helper objects built in the constructor.
 * Register access and memory handling come in pairs: an obsolete int-offset form and a long-offset
 * form that calls the Ex entry point. Native calls made directly here pass their status to
 * CheckStatusAndThrow before any out value is returned. Incoming events go to the single handler
 * OnVisaEvent, which sorts them by argument type and event type and raises the matching .NET event
 * through a static key shared by that event's add, remove and raise paths.
 */
using System;
using NationalInstruments.VisaNS.Internal;
using VisaDll = NationalInstruments.VisaNS.Internal.VisaDll;

namespace NationalInstruments.VisaNS
{

    /// <summary>
    /// One instance serves both the IMessageBasedSession and IRegisterBasedSession surfaces, and
    /// each surface keeps its settings in its own helper object built from this same session.
    /// </summary>
    public class VxiSession : Session, IMessageBasedSession, IServiceProvider, IRegisterBasedSession
    {

        /// <summary> Constant value of unknown for logical address </summary>
        public static readonly short UnknownLogicalAddress = -1;

        /// <summary> Constant value of unknown for slot number </summary>
        public static readonly short UnknownSlotNumber = -1;

        /// <summary>
        /// Handed to the base constructor only when checkResourceType is true; otherwise null is
        /// passed in its place. The text is not parsed anywhere in this class.
        /// </summary>
        private const string ResourceIdentifierName = "VXI INSTR or GPIB-VXI INSTR";

        // We want to use static readonly fields instead of a static constructor for 
        // getter/setter. Because does not need to add try/catch block for initializer.
        private static readonly VisaEventKey EventSignalProcessor = new VisaEventKey(EventType.VxiSignalProcessor);
        /// <summary>
        /// Each key is used three times for its event: in the add accessor, in the remove accessor,
        /// and in the matching On... method's RaiseEvent call. All three must name the same key, or
        /// raised events will not reach the handlers that were added.
        /// </summary>
        private static readonly VisaEventKey EventServiceRequest = new VisaEventKey(EventType.ServiceRequest);
        private static readonly VisaEventKey EventTrigger = new VisaEventKey(EventType.Trigger);
        private static readonly VisaEventKey EventVxiVmeInterrupt = new VisaEventKey(EventType.VxiVmeInterrupt);

        // The type of object that we see here are secondary interfaces of the VxiSession class.  
        // i.e. other interfaces that the VxiSession class exposes.
        private MessageBasedSessionImpl _mbsImpl;
        /// <summary>
        /// Like _mbsImpl, this helper is assigned only in the constructor and is then read by every
        /// register-based forwarding member below.
        /// </summary>
        private RegisterBasedSessionImpl _rbsImpl;

        /// <summary>
        /// Equivalent to calling the four-argument constructor with DefaultAccessMode,
        /// DefaultOpenTimeout and resource-type checking turned on.
        /// </summary>
        public VxiSession(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true)
        {
        }

        /// <summary>
        /// The base constructor runs first, so if it throws, neither helper is created and no event
        /// handler is attached. Passing false for checkResourceType sends null to the base instead
        /// of ResourceIdentifierName.
        /// </summary>
        public VxiSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
            : base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : (string)null)
        {
            // Initialize the secondary interfaces.
            _mbsImpl = new MessageBasedSessionImpl(this);
            // Both helpers are built from this, after the base constructor has finished.
            _rbsImpl = new RegisterBasedSessionImpl(this);

            // Every VISA event the base delivers reaches OnVisaEvent. That method is the only
            // caller of the protected On... raisers in this class.
            EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
        }

        // Start of the VXI exclusive attributes.
        public short CommanderLogicalAddress
        {
            // Unlike the Common-backed properties further down, the VXI-exclusive getters call the
            // typed attribute accessors directly and make no CheckDisposedAndThrow call in this
            // class.
            get { return GetAttributeInt16(AttributeType.CmdrLA); }
        }

        public short FastDataChannel
        {
            get
            {
                return GetAttributeInt16(AttributeType.FdcChnl);
            }

            set
            {
                SetAttributeInt16(AttributeType.FdcChnl, value);
            }
        }

        public FastDataChannelMode FastDataChannelMode
        {
            get
            {
                // The Int16 attribute is cast to the enum without a range check. A stored value
                // with no named member still comes back as that number typed as
                // FastDataChannelMode.
                return (FastDataChannelMode)GetAttributeInt16(AttributeType.FdcMode);
            }

            set
            {
                // The enum is narrowed to short because the attribute is written as Int16. Enum
                // values outside -32768..32767 would wrap in this unchecked cast.
                SetAttributeInt16(AttributeType.FdcMode, (short)value);
            }
        }

        public bool FastDataChannelUsePair
        {
            get
            {
                return GetAttributeBoolean(AttributeType.FdcUsePair);
            }

            set
            {
                SetAttributeBoolean(AttributeType.FdcUsePair, value);
            }
        }

        public bool IsImmediateServant
        {
            get { return GetAttributeBoolean(AttributeType.ImmediateServ); }
        }

        public AddressSpace MemoryAddressSpace
        {
            // As with FastDataChannelMode, the short is cast straight to AddressSpace with no
            // check that it names a defined member.
            get { return (AddressSpace)GetAttributeInt16(AttributeType.MemSpace); }
        }

        public int MemoryBase
        {
            get
            {
                // The 32-bit getter runs ThrowIf64bitMode before reading. MemoryBase64 reads the
                // same MemBase attribute as Int64 without that guard.
                ThrowIf64bitMode();
                return GetAttributeInt32(AttributeType.MemBase);
            }
        }

        public long MemoryBase64
        {
            get { return GetAttributeInt64(AttributeType.MemBase); }
        }

        public int MemorySize
        {
            get
            {
                // Uses the same guard-then-read pattern as MemoryBase; MemorySize64 reads MemSize
                // as Int64 without the guard.
                ThrowIf64bitMode();
                return GetAttributeInt32(AttributeType.MemSize);
            }
        }

        public long MemorySize64
        {
            get { return GetAttributeInt64(AttributeType.MemSize); }
        }

        public VxiDeviceClass DeviceClass
        {
            get { return (VxiDeviceClass)GetAttributeInt16(AttributeType.VxiDevClass); }
        }

        // Start of IMessageBasedSession implementation.
        public bool Is4882Compliant
        {
            get
            {
                // Unlike the other message-based properties, this one is read from Common rather
                // than from _mbsImpl.
                CheckDisposedAndThrow();
                return this.Common.Is4882Compliant;
            }
        }

        public bool ReadToFileAppends
        {
            get
            {
                CheckDisposedAndThrow();
                // The value is stored on _mbsImpl. This class adds only the CheckDisposedAndThrow
                // call before forwarding, as it does for the other helper-backed properties here.
                return _mbsImpl.ReadToFileAppends;
            }

            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.ReadToFileAppends = value;
            }
        }

        public int DefaultBufferSize
        {
            get
            {
                CheckDisposedAndThrow();
                // This is also the count used by the parameterless ReadString, ReadByteArray,
                // ReadToFile, WriteFromFile and Query overloads, each of which reads the property
                // at the moment it is called.
                return _mbsImpl.DefaultBufferSize;
            }

            set
            {
                CheckDisposedAndThrow();
                // A new value takes effect on the next default-size overload call, because each of
                // those calls reads the property when it is invoked.
                _mbsImpl.DefaultBufferSize = value;
            }
        }

        public IOProtocol IOProtocol
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.IOProtocol;
            }

            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.IOProtocol = value;
            }
        }

        public bool SendEndEnabled
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.SendEndEnabled;
            }

            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.SendEndEnabled = value;
            }
        }

        public byte TerminationCharacter
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.TerminationCharacter;
            }

            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.TerminationCharacter = value;
            }
        }

        public bool TerminationCharacterEnabled
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.TerminationCharacterEnabled;
            }

            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.TerminationCharacterEnabled = value;
            }
        }


        // Start of IRegisterBasedSession implementation.
        public int DestinationIncrement
        {
            get
            {
                CheckDisposedAndThrow();
                // DestinationIncrement and SourceIncrement live on _rbsImpl, the same helper that
                // both the obsolete and the long-offset Move... methods go through.
                return _rbsImpl.DestinationIncrement;
            }

            set
            {
                CheckDisposedAndThrow();
                // The value is forwarded unchanged, and this class applies no range check to the
                // increment.
                _rbsImpl.DestinationIncrement = value;
            }
        }

        public int SourceIncrement
        {
            get
            {
                CheckDisposedAndThrow();
                return _rbsImpl.SourceIncrement;
            }

            set
            {
                CheckDisposedAndThrow();
                _rbsImpl.SourceIncrement = value;
            }
        }

        public bool AllowDma
        {
            get
            {
                CheckDisposedAndThrow();
                return _rbsImpl.AllowDma;
            }

            set
            {
                CheckDisposedAndThrow();
                _rbsImpl.AllowDma = value;
            }
        }


        // Start of OPEN exlusive attributes.
        public ByteOrder DestinationByteOrder
        {
            get
            {
                CheckDisposedAndThrow();
                // From here to TriggerSupport, each attribute is forwarded to Common after
                // CheckDisposedAndThrow. The read-only ones, such as LogicalAddress, have no
                // setter.
                return this.Common.DestinationByteOrder;
            }

            set
            {
                CheckDisposedAndThrow();
                this.Common.DestinationByteOrder = value;
            }
        }
        public AccessPrivilege DestinationPrivilege
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.DestinationPrivilege;
            }

            set
            {
                CheckDisposedAndThrow();
                this.Common.DestinationPrivilege = value;
            }
        }
        public short LogicalAddress
        {
            get
            {
                CheckDisposedAndThrow();
                // Callers can compare the result against UnknownLogicalAddress, the -1 value
                // declared at the top of the class.
                return this.Common.LogicalAddress;
            }
        }
        public short MainframeLogicalAddress
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.MainframeLogicalAddress;
            }
        }
        public short ManufacturerID
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.ManufacturerID;
            }
        }
        public string ManufacturerName
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.ManufacturerName;
            }
        }
        public short ModelCode
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.ModelCode;
            }
        }
        public string ModelName
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.ModelName;
            }
        }
        public short SlotNumber
        {
            get
            {
                CheckDisposedAndThrow();
                // Callers can compare the result against UnknownSlotNumber, the -1 value declared
                // at the top of the class.
                return this.Common.SlotNumber;
            }
        }
        public AccessPrivilege SourcePrivilege
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.SourcePrivilege;
            }

            set
            {
                CheckDisposedAndThrow();
                this.Common.SourcePrivilege = value;
            }
        }
        public ByteOrder SourceByteOrder
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.SourceByteOrder;
            }

            set
            {
                CheckDisposedAndThrow();
                this.Common.SourceByteOrder = value;
            }
        }
        public TriggerLine TriggerLine
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.TriggerLine;
            }

            set
            {
                CheckDisposedAndThrow();
                this.Common.TriggerLine = value;
            }
        }
        public int TriggerSupport
        {
            get
            {
                CheckDisposedAndThrow();
                return this.Common.TriggerSupport;
            }
        }

        // End of attributes

        public int CommandQuery(VxiCommandMode mode, int command)
        {
            CheckDisposedAndThrow();

            int returnValue;
            // The native call fills returnValue through its out parameter, but CheckStatusAndThrow
            // sees the status first. If that check throws, the caller never receives returnValue.
            CheckStatusAndThrow(VisaDll.viVxiCommandQuery(this.Handle, mode, command, out returnValue));
            return returnValue;
        }

        /// <summary>
        /// Returns an int offset from viMemAlloc and pairs with the int overload of MemoryFree.
        /// </summary>
        [Obsolete("Use MemoryAllocate64BitBusAddress to achieve similar functionality for both 32-bit and 64-bit processes.")]
        public int MemoryAllocate(int size)
        {
            CheckDisposedAndThrow();

            int offset;
            CheckStatusAndThrow(VisaDll.viMemAlloc(this.Handle, size, out offset));
            return offset;
        }

        /// <summary>
        /// Pairs with MemoryFree(long). The size parameter is still an int, so this signature
        /// limits one allocation to int.MaxValue bytes.
        /// </summary>
        public long MemoryAllocate64BitBusAddress(int size)
        {
            CheckDisposedAndThrow();

            long offset;
            // viMemAllocEx writes a 64-bit offset, so the result can hold bus addresses beyond the
            // int range that MemoryAllocate returns.
            CheckStatusAndThrow(VisaDll.viMemAllocEx(this.Handle, size, out offset));
            return offset;
        }

        /// <summary>
        /// Overload resolution picks this overload whenever the argument is an int. For example,
        /// MemoryFree(0x1000) binds here because an int literal matches exactly, while a long
        /// returned by MemoryAllocate64BitBusAddress binds to the viMemFreeEx overload.
        /// </summary>
        [Obsolete("Use the other overload of MemoryFree to achieve similar functionality.")]
        public void MemoryFree(int offset)
        {
            CheckDisposedAndThrow();

            CheckStatusAndThrow(VisaDll.viMemFree(this.Handle, offset));
        }

        public void MemoryFree(long offset)
        {
            CheckDisposedAndThrow();

            CheckStatusAndThrow(VisaDll.viMemFreeEx(this.Handle, offset));
        }

        // Start of IMessageBasedSession implementation.
        public void Clear()
        {
            CheckDisposedAndThrow();
            _mbsImpl.Clear();
        }

        public StatusByteFlags ReadStatusByte()
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadStatusByte();
        }

        public IAsyncResult BeginRead(int count)
        {
            // Passes null for the callback and state, so the only handle on completion is the
            // returned IAsyncResult, which is later given to EndReadString or EndReadByteArray.
            return this.BeginRead(count, null, null);
        }

        public IAsyncResult BeginRead(int count, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginRead(count, callback, state);
        }

        public string EndReadString(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.EndReadString(asyncResult);
        }

        public byte[] EndReadByteArray(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.EndReadByteArray(asyncResult);
        }

        public void Terminate()
        {
            CheckDisposedAndThrow();
            // This form takes no IAsyncResult and leaves the choice to _mbsImpl;
            // Terminate(asyncResult) names one specific operation.
            _mbsImpl.Terminate();
        }

        public void Terminate(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Terminate(asyncResult);
        }

        public IAsyncResult BeginWrite(string buffer)
        {
            return this.BeginWrite(buffer, null, null);
        }

        public IAsyncResult BeginWrite(string buffer, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginWrite(buffer, callback, state);
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
        {
            return this.BeginWrite(buffer, offset, count, null, null);
        }

        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginWrite(buffer, offset, count, callback, state);
        }

        public void EndWrite(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            _mbsImpl.EndWrite(asyncResult);
        }

        public void AssertTrigger()
        {
            CheckDisposedAndThrow();
            // Always passes MessageBasedSessionImpl.DefaultTriggerProtocol, and this class offers
            // no overload that takes another protocol.
            _mbsImpl.AssertTrigger(MessageBasedSessionImpl.DefaultTriggerProtocol);
        }

        public string ReadString()
        {
            // DefaultBufferSize is read through its property, so the guard runs twice on this
            // path: once in that getter and again in ReadString(int).
            return this.ReadString(DefaultBufferSize);
        }

        public string ReadString(int countToRead)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadString(countToRead);
        }

        public byte[] ReadByteArray()
        {
            return this.ReadByteArray(DefaultBufferSize);
        }

        public byte[] ReadByteArray(int countToRead)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadByteArray(countToRead);
        }

        public void ReadToFile(string fileName)
        {
            this.ReadToFile(fileName, DefaultBufferSize);
        }

        public void ReadToFile(string fileName, int countToRead)
        {
            CheckDisposedAndThrow();
            _mbsImpl.ReadToFile(fileName, countToRead);
        }

        public void Write(string data)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Write(data);
        }

        public void Write(byte[] data)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Write(data);
        }

        public void WriteFromFile(string fileName)
        {
            this.WriteFromFile(fileName, DefaultBufferSize);
        }

        public void WriteFromFile(string fileName, int countToWrite)
        {
            CheckDisposedAndThrow();
            _mbsImpl.WriteFromFile(fileName, countToWrite);
        }

        public string Query(string dataToWrite)
        {
            return this.Query(dataToWrite, DefaultBufferSize);
        }

        /// <summary>
        /// Writes, then reads, with no guard of its own, because Write and ReadString each run
        /// CheckDisposedAndThrow. For example, Query("*IDN?") first sends the string; if Write
        /// throws, no read is attempted.
        /// </summary>
        public string Query(string dataToWrite, int countToRead)
        {
            Write(dataToWrite);
            return ReadString(countToRead);
        }

        public byte[] Query(byte[] dataToWrite)
        {
            return this.Query(dataToWrite, DefaultBufferSize);
        }

        /// <summary>
        /// The byte-array counterpart of the string Query: the request goes through Write(byte[])
        /// and the reply comes back through ReadByteArray(countToRead).
        /// </summary>
        public byte[] Query(byte[] dataToWrite, int countToRead)
        {
            Write(dataToWrite);
            return ReadByteArray(countToRead);
        }


        // Start of IRegisterBasedSession implementation.
        [Obsolete("Use the other overload of In8 to achieve the same functionality.")]
        public byte In8(AddressSpace addressSpace, int offset)
        {
            // Obsolete int-offset forms route to the non-Ex helper methods, and long-offset forms
            // route to the Ex ones. A call such as In8(space, 0x10) binds here because an int
            // literal matches int exactly; pass 0x10L or a long variable to reach In8Ex.
            CheckDisposedAndThrow();
            return _rbsImpl.In8(addressSpace, offset);
        }

        public byte In8(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In8Ex(addressSpace, offset);
        }

        [Obsolete("Use the other overload of In16 to achieve the same functionality.")]
        public short In16(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In16(addressSpace, offset);
        }

        public short In16(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In16Ex(addressSpace, offset);
        }

        [Obsolete("Use the other overload of In32 to achieve the same functionality.")]
        public int In32(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In32(addressSpace, offset);
        }

        public int In32(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In32Ex(addressSpace, offset);
        }

        [Obsolete("Use the other overload of In64 to achieve the same functionality.")]
        public long In64(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In64(addressSpace, offset);
        }

        public long In64(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In64Ex(addressSpace, offset);
        }

        [Obsolete("Use the other overload of MoveIn8 to achieve the same functionality.")]
        public byte[] MoveIn8(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            // In every Move... pair, length stays an int in both overloads; only the offset widens
            // to long.
            return _rbsImpl.MoveIn8(addressSpace, offset, length);
        }

        public byte[] MoveIn8(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn8Ex(addressSpace, offset, length);
        }

        [Obsolete("Use the other overload of MoveIn16 to achieve the same functionality.")]
        public short[] MoveIn16(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn16(addressSpace, offset, length);
        }

        public short[] MoveIn16(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn16Ex(addressSpace, offset, length);
        }

        [Obsolete("Use the other overload of MoveIn32 to achieve the same functionality.")]
        public int[] MoveIn32(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn32(addressSpace, offset, length);
        }

        public int[] MoveIn32(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn32Ex(addressSpace, offset, length);
        }

        [Obsolete("Use the other overload of MoveIn64 to achieve the same functionality.")]
        public long[] MoveIn64(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn64(addressSpace, offset, length);
        }

        public long[] MoveIn64(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn64Ex(addressSpace, offset, length);
        }

        [Obsolete("Use the other overload of MoveOut8 to achieve the same functionality.")]
        public void MoveOut8(AddressSpace addressSpace, int offset, int length, byte[] dataToMove)
        {
            CheckDisposedAndThrow();
            // The length and the array are forwarded unchanged to _rbsImpl; this class does no
            // work of its own on them.
            _rbsImpl.MoveOut8(addressSpace, offset, length, dataToMove);
        }

        public void MoveOut8(AddressSpace addressSpace, long offset, int length, byte[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut8Ex(addressSpace, offset, length, dataToMove);
        }

        [Obsolete("Use the other overload of MoveOut16 to achieve the same functionality.")]
        public void MoveOut16(AddressSpace addressSpace, int offset, int length, short[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut16(addressSpace, offset, length, dataToMove);
        }

        public void MoveOut16(AddressSpace addressSpace, long offset, int length, short[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut16Ex(addressSpace, offset, length, dataToMove);
        }

        [Obsolete("Use the other overload of MoveOut32 to achieve the same functionality.")]
        public void MoveOut32(AddressSpace addressSpace, int offset, int length, int[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut32(addressSpace, offset, length, dataToMove);
        }

        public void MoveOut32(AddressSpace addressSpace, long offset, int length, int[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut32Ex(addressSpace, offset, length, dataToMove);
        }

        [Obsolete("Use the other overload of MoveOut64 to achieve the same functionality.")]
        public void MoveOut64(AddressSpace addressSpace, int offset, int length, long[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut64(addressSpace, offset, length, dataToMove);
        }

        public void MoveOut64(AddressSpace addressSpace, long offset, int length, long[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut64Ex(addressSpace, offset, length, dataToMove);
        }

        [Obsolete("Use the other overload of Out8 to achieve the same functionality.")]
        public void Out8(AddressSpace addressSpace, int offset, byte data)
        {
            CheckDisposedAndThrow();
            // Each Out... pair follows the same rule: the static type of offset decides between
            // the obsolete helper method and its Ex form.
            _rbsImpl.Out8(addressSpace, offset, data);
        }


        public void Out8(AddressSpace addressSpace, long offset, byte data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out8Ex(addressSpace, offset, data);
        }

        [Obsolete("Use the other overload of Out16 to achieve the same functionality.")]
        public void Out16(AddressSpace addressSpace, int offset, short data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out16(addressSpace, offset, data);
        }

        public void Out16(AddressSpace addressSpace, long offset, short data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out16Ex(addressSpace, offset, data);
        }

        [Obsolete("Use the other overload of Out32 to achieve the same functionality.")]
        public void Out32(AddressSpace addressSpace, int offset, int data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out32(addressSpace, offset, data);
        }

        public void Out32(AddressSpace addressSpace, long offset, int data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out32Ex(addressSpace, offset, data);
        }

        [Obsolete("Use the other overload of Out64 to achieve the same functionality.")]
        public void Out64(AddressSpace addressSpace, int offset, long data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out64(addressSpace, offset, data);
        }

        public void Out64(AddressSpace addressSpace, long offset, long data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out64Ex(addressSpace, offset, data);
        }

        // Start of IMessageBasedSession Events.

        public void EnableEvent(MessageBasedSessionEventType eventToEnable, EventMechanism mechanism)
        {
            // The cast keeps the numeric value, so MessageBasedSessionEventType members are read
            // as whatever EventType has the same number. The third argument is true here and in
            // the VXI EnableEvent below.
            this.SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true);
        }

        public void DisableEvent(MessageBasedSessionEventType eventToDisable, EventMechanism mechanism)
        {
            // Disabling goes through the base's int-based DisableEvent, whereas enabling goes
            // through SessionImplObject.
            base.DisableEvent((int)eventToDisable, mechanism);
        }

        public void DiscardEvent(MessageBasedSessionEventType eventToDiscard)
        {
            // Discards only through EventMechanism.Queue; no overload here lets the caller choose
            // another mechanism.
            this.DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
        }

        public MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn)
        {
            // The requested args type is passed along, and the returned object is cast to
            // MessageBasedSessionEventArgs. If the object has another type, that cast throws
            // InvalidCastException.
            return (MessageBasedSessionEventArgs)this.WaitOnEvent((int)eventToWaitOn, typeof(MessageBasedSessionEventArgs));
        }

        public MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn, int timeout)
        {
            // Same as the overload above, with the timeout passed through unchanged.
            return (MessageBasedSessionEventArgs)this.WaitOnEvent((int)eventToWaitOn, timeout, typeof(MessageBasedSessionEventArgs));
        }

        public void EnableEvent(VxiSessionEventType eventToEnable, EventMechanism mechanism)
        {
            // VXI events are enabled the same way: cast to EventType, with true as the third
            // argument.
            this.SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true);
        }

        public void DisableEvent(VxiSessionEventType eventToDisable, EventMechanism mechanism)
        {
            base.DisableEvent((int)eventToDisable, mechanism);
        }

        public void DiscardEvent(VxiSessionEventType eventToDiscard)
        {
            this.DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
        }

        public VxiSessionEventArgs WaitOnEvent(VxiSessionEventType eventToWaitOn)
        {
            return (VxiSessionEventArgs)this.WaitOnEvent((int)eventToWaitOn, typeof(VxiSessionEventArgs));
        }

        public VxiSessionEventArgs WaitOnEvent(VxiSessionEventType eventToWaitOn, int timeout)
        {
            return (VxiSessionEventArgs)this.WaitOnEvent((int)eventToWaitOn, timeout, typeof(VxiSessionEventArgs));
        }

        public object GetService(Type serviceType)
        {
            // This is the IServiceProvider entry point; the lookup itself is done entirely by
            // GetServiceImpl.
            return GetServiceImpl(serviceType);
        }
        protected virtual void OnSignalProcessor(VxiSessionSignalProcessorEventArgs e)
        {
            // The method is protected and virtual, so an override that does not call this base
            // version skips RaiseEvent, and handlers added through SignalProcessor are not
            // reached.
            RaiseEvent(EventSignalProcessor, e);
        }

        protected virtual void OnServiceRequest(MessageBasedSessionEventArgs e)
        {
            RaiseEvent(EventServiceRequest, e);
        }

        protected virtual void OnTrigger(VxiSessionTriggerEventArgs e)
        {
            RaiseEvent(EventTrigger, e);
        }

        protected virtual void OnVxiVmeInterrupt(VxiSessionVxiVmeInterruptEventArgs e)
        {
            RaiseEvent(EventVxiVmeInterrupt, e);
        }

        public event VxiSessionSignalProcessorEventHandler SignalProcessor
        {
            add
            {
                // Handlers go to AddVisaEventHandler under EventSignalProcessor, the same key that
                // OnSignalProcessor later passes to RaiseEvent.
                AddVisaEventHandler(EventSignalProcessor, value);
            }

            remove
            {
                RemoveVisaEventHandler(EventSignalProcessor, value);
            }
        }

        public event MessageBasedSessionEventHandler ServiceRequest
        {
            add
            {
                // ServiceRequest uses the message-based handler and args types even on this VXI
                // session; OnVisaEvent reaches it through the MessageBasedSessionEventArgs branch.
                AddVisaEventHandler(EventServiceRequest, value);
            }

            remove
            {
                RemoveVisaEventHandler(EventServiceRequest, value);
            }
        }

        public event VxiSessionTriggerEventHandler Trigger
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

        public event VxiSessionVxiVmeInterruptEventHandler VxiVmeInterrupt
        {
            add
            {
                AddVisaEventHandler(EventVxiVmeInterrupt, value);
            }
            remove
            {
                RemoveVisaEventHandler(EventVxiVmeInterrupt, value);
            }
        }

        private void OnVisaEvent(VisaEventArgs e)
        {
            // Both as-casts yield null instead of throwing on a mismatch, so an event whose args
            // are neither type is dropped at the return below without any error.
            MessageBasedSessionEventArgs mbsea = e as MessageBasedSessionEventArgs;
            VxiSessionEventArgs vxs = e as VxiSessionEventArgs;
            if (mbsea == null && vxs == null)
            {
                return;
            }
            // These are two independent if blocks, not an else-if, so args that are both types
            // would be dispatched by each switch.
            if (mbsea != null)
            {
                switch (mbsea.EventType)
                {
                    // Only ServiceRequest is routed; any other MessageBasedSessionEventType value
                    // falls through the switch and raises nothing.
                    case MessageBasedSessionEventType.ServiceRequest:
                        OnServiceRequest(mbsea);
                        break;
                }
            }
            if (vxs != null)
            {
                // Event types not listed in this switch raise no event.
                switch (vxs.EventType)
                {
                    case VxiSessionEventType.Trigger:
                        // These are explicit casts, unlike the as-casts above. If the args object
                        // is not the subtype that matches its EventType, InvalidCastException
                        // propagates out of OnVisaEvent.
                        OnTrigger((VxiSessionTriggerEventArgs)vxs);
                        break;
                    case VxiSessionEventType.VxiVmeInterrupt:
                        OnVxiVmeInterrupt((VxiSessionVxiVmeInterruptEventArgs)vxs);
                        break;
                    case VxiSessionEventType.SignalProcessor:
                        OnSignalProcessor((VxiSessionSignalProcessorEventArgs)vxs);
                        break;
                }

            }
        }

    }

}
