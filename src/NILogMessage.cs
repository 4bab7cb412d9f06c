/*
 * Immutable, serializable log record that captures the local time and the current thread id when
 * it is built, so both reflect the moment of logging. A null category or message is stored as an
 * empty string.
 */
using System;

namespace NationalInstruments.Logging
{
    [Serializable]
    public class NILogMessage
    {
        private readonly DateTimeOffset _timestamp;
        private readonly int _threadId;
        private readonly NILogMessageLevel _level;
        private readonly string _category;
        private readonly string _message;

        internal NILogMessage(NILogMessageLevel level, string category, string message)
        {
            _timestamp = DateTimeOffset.Now;
            _threadId = NationalInstruments.Internal.RuntimeCompatibility.CurrentThreadId;
            _level = level;
            _category = category ?? "";
            _message = message ?? "";
        }

        public DateTimeOffset TimeStamp => _timestamp;

        public int ThreadId => _threadId;

        public NILogMessageLevel Level => _level;

        public string Category => _category;

        public string Message => _message;

        public override string ToString()
        {
            // Formats the time in brackets with six fractional second digits and its UTC offset,
            // then the level right-aligned in seven characters, then category and message.
            return NationalInstruments.Restricted.CommonExtensions.FormatWithCurrentCulture(
                "[{0:yyyy-MM-dd HH:mm:ss.ffffff K}] {1,7}: {2} - {3}",
                new object[] { TimeStamp, Level, Category, Message });
        }
    }
}
