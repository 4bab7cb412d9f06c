/*
 * Handler types for VISA session events, each with the usual sender-and-args signature. There is
 * one per session kind, plus narrower ones for USB raw and session interrupts and for VXI
 * backplane triggers and VXI session signal processor, trigger and interrupt events. Each takes
 * the event-args class whose name matches its own, so a subscriber chooses between a session-wide
 * handler and one limited to a single event kind.
 */
namespace NationalInstruments.VisaNS
{
    public delegate void MessageBasedSessionEventHandler(object sender, MessageBasedSessionEventArgs e);

    public delegate void PxiSessionEventHandler(object sender, PxiSessionEventArgs e);

    public delegate void SerialSessionEventHandler(object sender, SerialSessionEventArgs e);

    public delegate void UsbRawEventHandler(object sender, UsbRawEventArgs e);

    public delegate void UsbRawInterruptEventHandler(object sender, UsbRawInterruptEventArgs e);

    public delegate void UsbSessionEventHandler(object sender, UsbSessionEventArgs e);

    public delegate void UsbSessionInterruptEventHandler(object sender, UsbSessionInterruptEventArgs e);

    public delegate void VisaEventHandler(object sender, VisaEventArgs e);

    public delegate void VxiBackplaneEventHandler(object sender, VxiBackplaneEventArgs e);

    public delegate void VxiBackplaneTriggerEventHandler(object sender, VxiBackplaneTriggerEventArgs e);

    public delegate void VxiSessionEventHandler(object sender, VxiSessionEventArgs e);

    public delegate void VxiSessionSignalProcessorEventHandler(object sender, VxiSessionSignalProcessorEventArgs e);

    public delegate void VxiSessionTriggerEventHandler(object sender, VxiSessionTriggerEventArgs e);

    public delegate void VxiSessionVxiVmeInterruptEventHandler(object sender, VxiSessionVxiVmeInterruptEventArgs e);
}
