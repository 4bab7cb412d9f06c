/*
 * Orders log levels from Verbose, which is 0, through Error, which is 3.
 */
namespace NationalInstruments.Logging
{
	public enum NILogMessageLevel
	{
		Verbose,
		Info,
		Warning,
		Error
	}
}
