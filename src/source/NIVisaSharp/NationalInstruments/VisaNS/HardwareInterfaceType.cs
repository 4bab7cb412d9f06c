/*
 * Lists hardware interface types stored as short; Gpib 1 through Usb 7, Firewire 9, skipping 8.
 */
namespace NationalInstruments.VisaNS
{
	public enum HardwareInterfaceType : short
	{
		Gpib = 1,
		Vxi,
		GpibVxi,
		Serial,
		Pxi,
		Tcpip,
		Usb,
		Firewire = 9
	}
}
