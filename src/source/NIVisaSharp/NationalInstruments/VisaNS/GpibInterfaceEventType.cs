/*
 * Maps GPIB interface event kinds to explicit int values; it is not a Flags enum.
 */
namespace NationalInstruments.VisaNS
{
	public enum GpibInterfaceEventType
	{
		/// <summary>
		/// These values are fixed, so members must not be renumbered.
		/// </summary>
		AllEnabledEvents = 1073709055,
		Custom = -1,
		Clear = 1073684493,
		ControllerInCharge = 1073684498,
		Listen = 1073684500,
		Talk = 1073684499,
		ServiceRequest = 1073684491,
		Trigger = -1073799158
	}
}
