/*
 * Declares the callback signature for GPIB interface trigger events.
 */
namespace NationalInstruments.VisaNS
{
	public delegate void GpibInterfaceTriggerEventHandler(object sender, GpibInterfaceTriggerEventArgs e);
}
