/*
 * Declares the callback signature for general GPIB interface events.
 */
namespace NationalInstruments.VisaNS
{
	public delegate void GpibInterfaceEventHandler(object sender, GpibInterfaceEventArgs e);
}
