/*
 * Internal event codes and callback types: EventType gathers every value the public per-session
 * event enums use, and the delegates carry status updates, generic events and a native-form
 * callback.
 */
namespace NationalInstruments.VisaNS.Internal
{
    using System;

    internal enum EventType
    {
        AllEnabledEvents = 1073709055,
        Custom = -1,
        SerialBreak = 1073684515,
        SerialAnyCharacterReceived = 1073684533,
        SerialClearToSend = 1073684521,
        SerialDataCarrierDetect = 1073684524,
        SerialDataSetReady = 1073684522,
        SerialRingIndicator = 1073684526,
        SerialTerminationCharacterReceived = 1073684516,
        Clear = 1073684493,
        GpibControllerInCharge = 1073684498,
        GpibListen = 1073684500,
        GpibTalk = 1073684499,
        IOCompletion = 1073684489,
        PxiInterrupt = 1073684514,
        ServiceRequest = 1073684491,
        Trigger = -1073799158,
        VxiSignalProcessor = 1073684512,
        VxiVmeInterrupt = -1073799135,
        VxiVmeSystemFail = 1073684509,
        VxiVmeSystemReset = 1073684510,
        UsbInterrupt = 1073684535
    }

    internal delegate void LastStatusNeedsUpdateEventHandler(object sender, LastStatusNeedsUpdateEventArgs e);

    /// <summary>
    /// Its IntPtr handles and int return let it be marshaled as a native function pointer. The
    /// delegate instance must stay referenced while registered, or the garbage collector may
    /// reclaim it while native code still calls it.
    /// </summary>
    internal delegate int VisaDllEventHandler(IntPtr vi, EventType eventType, IntPtr context, IntPtr userHandle);

    internal delegate void VisaGenericEventHandler(VisaEventArgs e);
}
