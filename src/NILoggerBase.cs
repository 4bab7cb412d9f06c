/*
 * Base class for log sinks, derived from MarshalByRefObject so a logger can be called across
 * application domains. Register hands the logger and its minimum level to the shared NILog
 * registry. Each message then passes through Log, which forwards to LogCore only when no category
 * filter was supplied or the filter accepts the message's category.
 */
using System;

namespace NationalInstruments.Logging
{
    public abstract class NILoggerBase : MarshalByRefObject
    {
        private readonly Func<string, bool> _categoryFilter;

        protected NILoggerBase(Func<string, bool> categoryFilter)
        {
            _categoryFilter = categoryFilter;
        }

        protected NILoggerBase() : this(null)
        {
        }

        public Func<string, bool> CategoryFilter => _categoryFilter;

        internal int? RegistrationKey { get; set; }

        protected abstract void LogCore(NILogMessage message);

        public static ILoggerRegistration Register(NILoggerBase logger, NILogMessageLevel minimumLevel) =>
            NationalInstruments.Restricted.NILog.RegisterLogger(logger, minimumLevel);

        protected internal virtual void OnRegister(NILogMessageLevel minimumLevel)
        {
        }

        protected internal virtual void OnUnregister(NILogMessageLevel minimumLevel)
        {
        }

        internal void Log(NILogMessage message)
        {
            if (_categoryFilter == null || _categoryFilter(message.Category))
                LogCore(message);
        }
    }
}
