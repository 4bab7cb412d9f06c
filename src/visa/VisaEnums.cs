/*
 * Enumerations of VISA session settings, event types and status codes. Values such as ErrorTimeout
 * = -1073807339 (0xBFFF0015) follow the VISA standard's numbering, so they pass to the native
 * library by a plain cast. The per-session event enums repeat shared members such as
 * AllEnabledEvents = 1073709055 (0x3FFF7FFF) and Custom = -1, and every event value also appears
 * in the internal EventType, so casting between these enums keeps the meaning.
 */
namespace NationalInstruments.VisaNS
{
    using System;
    using System.ComponentModel;

    public enum MessageBasedSessionEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        ServiceRequest = 1073684491
    }

    /// <summary>
    /// Unknown is -1, outside the 0/1 range of a real line state.
    /// </summary>
    public enum LineState : short
    {
        Asserted = 1,
        Unasserted = 0,
        Unknown = -1
    }

    /// <summary>
    /// Members take the implicit values 0–4 in declaration order, so reordering them changes what
    /// each one means numerically.
    /// </summary>
    public enum Parity : short
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }

    public enum PxiBarMemoryType : short
    {
        Configuration = 3,
        IO = 2,
        Memory = 1,
        None = 0
    }

    public enum PxiSessionEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        PxiInterrupt = 1073684514
    }

    /// <summary>
    /// Declared out of numeric order; the values run 0–6 with no gaps.
    /// </summary>
    public enum RenMode : short
    {
        AddressAndGtl = 6,
        AssertAddressLlo = 5,
        AssertAndAddress = 3,
        AssertLlo = 4,
        Assert = 1,
        DeassertAfterGtl = 2,
        Deassert = 0
    }

    /// <summary>
    /// Each member equals the internal EventType member with the Serial prefix; for example, Break
    /// and SerialBreak are both 1073684515.
    /// </summary>
    public enum SerialSessionEventType
    {
        AllEnabledEvents = 1073709055,
        AnyCharacterReceived = 1073684533,
        Break = 1073684515,
        ClearToSend = 1073684521,
        Custom = -1,
        DataCarrierDetect = 1073684524,
        DataSetReady = 1073684522,
        RingIndicator = 1073684526,
        TerminationCharacterReceived = 1073684516
    }

    public enum SerialTerminationMethod : short
    {
        LastBit = 1,
        Break = 3,
        None = 0,
        TerminationCharacter = 2
    }

    /// <summary>
    /// These are single bits of a status byte, so they combine: a status byte of 0x50 reads as
    /// MessageAvailable | RequestingService. The low four bits and bit 7 have no member.
    /// </summary>
    [Flags]
    public enum StatusByteFlags : short
    {
        EventStatusRegister = 0x20,
        MessageAvailable = 0x10,
        RequestingService = 0x40
    }

    /// <summary>
    /// Values are ten times the stop bit count, so 1.5 stop bits is 15.
    /// </summary>
    public enum StopBitType : short
    {
        One = 10,
        OneAndOneHalf = 15,
        Two = 20
    }

    /// <summary>
    /// Ttl0–Ttl7 are 0–7, Ecl0–Ecl1 are 8–9, and PanelIn and PanelOut are 27 and 28, matching the
    /// bit positions in TriggerLineFlags. Software and All are negative selectors with no flag bit.
    /// </summary>
    public enum TriggerLine : short
    {
        All = -2,
        Ecl0 = 8,
        Ecl1 = 9,
        PanelIn = 0x1b,
        PanelOut = 0x1c,
        Software = -1,
        Ttl0 = 0,
        Ttl1 = 1,
        Ttl2 = 2,
        Ttl3 = 3,
        Ttl4 = 4,
        Ttl5 = 5,
        Ttl6 = 6,
        Ttl7 = 7
    }

    [Flags]
    public enum TriggerLineFlags
    {
        Ecl0 = 0x100,
        Ecl1 = 0x200,
        PanelIn = 0x8000000,
        PanelOut = 0x10000000,
        Ttl0 = 1,
        Ttl1 = 2,
        Ttl2 = 4,
        Ttl3 = 8,
        Ttl4 = 0x10,
        Ttl5 = 0x20,
        Ttl6 = 0x40,
        Ttl7 = 0x80
    }

    public enum TriggerProtocol : short
    {
        Default = 0,
        Off = 2,
        On = 1,
        Sync = 5
    }

    public enum UsbPipeState : short
    {
        Ready = 0,
        Unknown = -1,
        Stalled = 1
    }

    public enum UsbRawEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        UsbInterrupt = 1073684535
    }

    public enum UsbSessionEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        ServiceRequest = 1073684491,
        UsbInterrupt = 1073684535
    }

    public enum UsbTerminationMethod
    {
        None = 0,
        Short = 4,
        ShortOrCount = 5
    }

    /// <summary>
    /// Signed by outcome: Success is zero, the Success and Warning members are positive
    /// (SuccessEventAlreadyEnabled is 0x3FFF0002), and the Error members are negative. For example,
    /// ErrorTimeout = -1073807339 is 0xBFFF0015 as an unsigned 32-bit value, so testing status &lt;
    /// 0 separates errors from completions.
    /// </summary>
    public enum VisaStatusCode
    {
        Success = 0,
        SuccessEventAlreadyEnabled = 1073676290,
        SuccessEventAlreadyDisabled = 1073676291,
        SuccessQueueAlreadyEmpty = 1073676292,
        SuccessTerminationCharacterRead = 1073676293,
        SuccessMaxCountRead = 1073676294,
        SuccessDeviceNotPresent = 1073676413,
        SuccessTriggerAlreadyMapped = 1073676414,
        SuccessQueueNotEmpty = 1073676416,
        SuccessNoMoreHandlerCallsInChain = 1073676440,
        SuccessNestedShared = 1073676441,
        SuccessNestedExclusive = 1073676442,
        SuccessSyncronous = 1073676443,
        WarningConfigurationNotLoaded = 1073676407,
        WarningNullObject = 1073676418,
        WarningNonsupportedAttributeState = 1073676420,
        WarningUnknownStatus = 1073676421,
        WarningNonsupportedBuffer = 1073676424,
        WarningQueueOverflow = 1073676300,
        WarningExtFunctionNotImplemented = 1073676457,
        ErrorSystemError = -1073807360,
        ErrorInvalidObject = -1073807346,
        ErrorResourceLocked = -1073807345,
        ErrorInvalidExpression = -1073807344,
        ErrorResourceNotFound = -1073807343,
        ErrorInvalidResourceName = -1073807342,
        ErrorInvalidAccessMode = -1073807341,
        ErrorTimeout = -1073807339,
        ErrorClosingFailed = -1073807338,
        ErrorInvalidDegree = -1073807333,
        ErrorInvalidJobID = -1073807332,
        ErrorNonsupportedAttribute = -1073807331,
        ErrorNonsupportedAttributeState = -1073807330,
        ErrorAttributeReadOnly = -1073807329,
        ErrorInvalidLockType = -1073807328,
        ErrorInvalidAccessKey = -1073807327,
        ErrorInvalidEvent = -1073807322,
        ErrorInvalidMechanism = -1073807321,
        ErrorHandlerNotInstalled = -1073807320,
        ErrorInvalidHandlerReference = -1073807319,
        ErrorInvalidContext = -1073807318,
        ErrorQueueOverflow = -1073807315,
        ErrorNotEnabled = -1073807313,
        ErrorAbort = -1073807312,
        ErrorRawWriteProtocolViolation = -1073807308,
        ErrorRawReadProtocolViolation = -1073807307,
        ErrorOutputProtocolViolation = -1073807306,
        ErrorInputProtocolViolation = -1073807305,
        ErrorBusError = -1073807304,
        ErrorInProgress = -1073807303,
        ErrorInvalidSetup = -1073807302,
        ErrorQueueError = -1073807301,
        ErrorAllocation = -1073807300,
        ErrorInvalidMask = -1073807299,
        ErrorIO = -1073807298,
        ErrorInvalidFormat = -1073807297,
        ErrorNonsupportedFormat = -1073807295,
        ErrorLineInUse = -1073807294,
        ErrorNonsupportedMode = -1073807290,
        ErrorSrqNotOccurred = -1073807286,
        ErrorInvalidAddressSpace = -1073807282,
        ErrorInvalidOffset = -1073807279,
        ErrorInvalidWidth = -1073807278,
        ErrorNonsupportedOffset = -1073807276,
        ErrorNonsupportedVaryingWidths = -1073807275,
        ErrorWindowNotMapped = -1073807273,
        ErrorResponsePending = -1073807271,
        ErrorNoListeners = -1073807265,
        ErrorNotCic = -1073807264,
        ErrorNotSystemController = -1073807263,
        ErrorNonsupportedOperation = -1073807257,
        ErrorInterruptPending = -1073807256,
        ErrorSerialParity = -1073807254,
        ErrorSerialFraming = -1073807253,
        ErrorSerialOverrun = -1073807252,
        ErrorTriggerNotMapped = -1073807250,
        ErrorNonsupportedOffsetAlignment = -1073807248,
        ErrorUserBuffer = -1073807247,
        ErrorResourceBusy = -1073807246,
        ErrorNonsupportedWidth = -1073807242,
        ErrorInvalidParameter = -1073807240,
        ErrorInvalidProtocol = -1073807239,
        ErrorInvalidSize = -1073807237,
        ErrorWindowAlreadyMapped = -1073807232,
        ErrorNonimplementedOperation = -1073807231,
        ErrorInvalidLength = -1073807229,
        ErrorInvalidMode = -1073807215,
        /// <summary>
        /// A misspelled alias with the same value as ErrorSessionNotLocked; Obsolete warns where it
        /// is used, and EditorBrowsable hides it from completion lists. Because one number has two
        /// names, ToString on that status may return either name, so compare values, not names.
        /// </summary>
        [Obsolete("ErrorSessionNotLocket enumeration value has been deprecated, use the ErrorSessionNotLocked enumeration value instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ErrorSessionNotLocket = -1073807204,
        ErrorSessionNotLocked = -1073807204,
        ErrorMemoryNotShared = -1073807203,
        ErrorLibraryNotFound = -1073807202,
        ErrorNonsupportedInterrupt = -1073807201,
        ErrorInvalidLine = -1073807200,
        ErrorFileAccess = -1073807199,
        ErrorFileIO = -1073807198,
        ErrorNonsupportedLine = -1073807197,
        ErrorNonsupportedMechanism = -1073807196,
        ErrorInterfaceNumberNotConfigured = -1073807195,
        ErrorConnectionLost = -1073807194,
        ErrorMachineNotAvailable = -1073807193,
        ErrorNoPermission = -1073807192
    }

    /// <summary>
    /// Trigger is negative (0xBFFF200A) although it is an event, not an error, so VisaStatusCode's
    /// sign rule does not apply to event values.
    /// </summary>
    public enum VxiBackplaneEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        Trigger = -1073799158,
        VxiVmeSystemFail = 1073684509,
        VxiVmeSystemReset = 1073684510
    }

    /// <summary>
    /// Command and response widths combine additively although the enum is not marked Flags. For
    /// example, Command32BitResponse16Bit 0x402 is Command32Bit 0x400 plus Response16Bit 2, and
    /// CommandResponse16Bit 0x202 is Command16Bit 0x200 plus 2.
    /// </summary>
    public enum VxiCommandMode : short
    {
        Command16Bit = 0x200,
        Command32Bit = 0x400,
        Command32BitResponse16Bit = 0x402,
        CommandResponse16Bit = 0x202,
        CommandResponse32Bit = 0x404,
        Response16Bit = 2,
        Response32Bit = 4
    }

    public enum VxiDeviceClass : short
    {
        Extended = 1,
        Memory = 0,
        Message = 2,
        Other = 4,
        Register = 3
    }

    /// <summary>
    /// Irq1–Irq7 equal the digit in their names; UseAssigned is 0 and Signal is -1, outside that
    /// range.
    /// </summary>
    public enum VxiInterrupt : short
    {
        Irq1 = 1,
        Irq2 = 2,
        Irq3 = 3,
        Irq4 = 4,
        Irq5 = 5,
        Irq6 = 6,
        Irq7 = 7,
        Signal = -1,
        UseAssigned = 0
    }

    public enum VxiSessionEventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        ServiceRequest = 1073684491,
        SignalProcessor = 1073684512,
        Trigger = -1073799158,
        VxiVmeInterrupt = -1073799135
    }

    public enum VxiUtilitySignal : short
    {
        SystemReset = 1,
        AssertSystemFailure = 2,
        DeassertSystemFailure = 3
    }

    /// <summary>
    /// The Wire232 members sit apart at 0x80–0x82, above the 0–3 group of wire modes, and Unknown
    /// is -1.
    /// </summary>
    public enum WireMode : short
    {
        Wire4 = 0,
        Wire2DtrEcho = 1,
        Wire2DtrControl = 2,
        Wire2Auto = 3,
        Wire232Dte = 0x80,
        Wire232Dce = 0x81,
        Wire232Auto = 0x82,
        Unknown = -1
    }
}
