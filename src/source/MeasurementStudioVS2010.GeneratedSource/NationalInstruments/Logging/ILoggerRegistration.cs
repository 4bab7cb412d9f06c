/*
 * Exposes a disposable registration reporting its registered state, logger and minimum message
 * level.
 */
using System;

namespace NationalInstruments.Logging
{
	public interface ILoggerRegistration : IDisposable
	{
		bool IsRegistered
		{
			get;
		}

		NILoggerBase Logger
		{
			get;
		}

		NILogMessageLevel MinimumLevel
		{
			get;
		}
	}
}
