/*
 * Declares the callback signature for GPIB controller-in-charge events.
 */
namespace NationalInstruments.VisaNS
{
	public delegate void GpibInterfaceControllerInChargeEventHandler(object sender, GpibInterfaceControllerInChargeEventArgs e);
}
