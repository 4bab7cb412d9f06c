/*
 * Lists seven time units from Years to Milliseconds, numbered implicitly 0 through 6.
 */
namespace NationalInstruments.Internal
{
	internal enum TimeUnit
	{
		Years,
		Months,
		Days,
		Hours,
		Minutes,
		Seconds,
		Milliseconds
	}
}
