using NationalInstruments.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;

// Level 1 message logging.
namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Provides a mechanism for sharing and concurrently queueing log messages.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "Reviewed.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class NILog
    {
        /// <summary>
        /// Capacity of the message queue. Once this many messages are waiting, TryAdd in
        /// QueueMessage drops new messages rather than blocking the caller.
        /// </summary>
        internal const int MaximumUnprocessedMessages = 100;

        /// <summary>
        /// Determines whether log messages of the specified importance are enabled.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        public static bool IsLevelEnabled(NILogMessageLevel level)
        {
            LogDispatcher dispatcher = LogDispatcher.Instance;
            // Instance is null before the first logger registers and after the last one
            // unregisters. While it is null every level reports disabled, so the Message overloads
            // skip formatting altogether.
            return dispatcher == null ? false : dispatcher.MinimumLevel <= level;
        }

        /// <summary>
        /// Registers a logger. Message level filtering will be different by logger.
        /// </summary>
        /// <param name="logger">The logger that will receive log messages.</param>
        /// <param name="minimumLevel">The minimum message level this logger will receive.</param>
        /// <returns>A registration that can be used to change the registered logger's properties or unregister it.</returns>
        internal static ILoggerRegistration RegisterLogger(NILoggerBase logger, NILogMessageLevel minimumLevel)
        {
            // Arguments are checked before LogDispatcher takes its lock, so a bad call changes no
            // registration state.
            Validation.NotNull(Validation.GuardParam(logger, "logger"));
            Validation.EnumIsDefined(Validation.GuardParam(minimumLevel, "minimumLevel"));

            return LogDispatcher.RegisterLogger(logger, minimumLevel);
        }

        private static void PrepareAndDispatchMessage(NILogMessageLevel level, string category, string message)
        {
            // Instance is read again rather than reusing the check in IsLevelEnabled, because the
            // last logger may have unregistered in between. A null dispatcher silently drops the
            // message.
            LogDispatcher dispatcher = LogDispatcher.Instance;
            if (dispatcher != null)
            {
                NILogMessage logMessage = new NILogMessage(level, category, message);
                dispatcher.QueueMessage(logMessage);
            }
        }

        /// <summary>
        /// Sends a categorized string message to any and all registered loggers.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        /// <param name="category">The category to which the <paramref name="message"/> applies.</param>
        /// <param name="message">The message to log.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Output strings will not have a default value.")]
        public static void Message(NILogMessageLevel level, string category, string message)
        {
            if (IsLevelEnabled(level))
            {
                PrepareAndDispatchMessage(level, category, message);
            }
        }

        /// <summary>
        /// Sends a formatted, categorized string message to any and all registered loggers.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        /// <param name="category">The category to which the <paramref name="format"/>ted message applies.</param>
        /// <param name="format">The format of the message to log.</param>
        /// <param name="arg1">The first object used to format the log message.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Output strings will not have a default value.")]
        public static void Message(NILogMessageLevel level, string category, string format, object arg1)
        {
            if (IsLevelEnabled(level))
            {
                // A null format would make string.Format throw. A null argument would otherwise
                // format as empty text, so both become "<null>".
                string message = string.Format(CultureInfo.InvariantCulture, format ?? "<null>", arg1 ?? "<null>");
                PrepareAndDispatchMessage(level, category, message);
            }
        }

        /// <summary>
        /// Sends a formatted, categorized string message to any and all registered loggers.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        /// <param name="category">The category to which the <paramref name="format"/>ted message applies.</param>
        /// <param name="format">The format of the message to log.</param>
        /// <param name="arg1">The first object used to format the log message.</param>
        /// <param name="arg2">The second object used to format the log message.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Output strings will not have a default value.")]
        public static void Message(NILogMessageLevel level, string category, string format, object arg1, object arg2)
        {
            if (IsLevelEnabled(level))
            {
                string message = string.Format(CultureInfo.InvariantCulture, format ?? "<null>", arg1 ?? "<null>", arg2 ?? "<null>");
                PrepareAndDispatchMessage(level, category, message);
            }
        }

        /// <summary>
        /// Sends a formatted, categorized string message to any and all registered loggers.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        /// <param name="category">The category to which the <paramref name="format"/>ted message applies.</param>
        /// <param name="format">The format of the message to log.</param>
        /// <param name="arg1">The first object used to format the log message.</param>
        /// <param name="arg2">The second object used to format the log message.</param>
        /// <param name="arg3">The third object used to format the log message.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Output strings will not have a default value.")]
        public static void Message(NILogMessageLevel level, string category, string format, object arg1, object arg2, object arg3)
        {
            if (IsLevelEnabled(level))
            {
                string message = string.Format(CultureInfo.InvariantCulture, format ?? "<null>", arg1 ?? "<null>", arg2 ?? "<null>", arg3 ?? "<null>");
                PrepareAndDispatchMessage(level, category, message);
            }
        }

        /// <summary>
        /// Sends a formatted, categorized string message to any and all registered loggers.
        /// </summary>
        /// <param name="level">The importance of the categorized message.</param>
        /// <param name="category">The category to which the <paramref name="format"/>ted message applies.</param>
        /// <param name="format">The format of the message to log.</param>
        /// <param name="args">The objects used to format the log message.</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Output strings will not have a default value.")]
        public static void Message(NILogMessageLevel level, string category, string format, params object[] args)
        {
            if (IsLevelEnabled(level))
            {
                // Null elements are replaced in the caller's own array, so the caller sees
                // "<null>" in it afterwards.
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == null)
                    {
                        args[i] = "<null>";
                    }
                }

                string message = string.Format(CultureInfo.InvariantCulture, format, args);
                PrepareAndDispatchMessage(level, category, message);
            }
        }

        /// <summary>
        /// Contains the state necessary to unregister an <see cref="NILoggerBase"/> and to dispatch <see cref="NILogMessage"/> to it in NILog.
        /// </summary>
        private sealed class LoggerRegistration : ILoggerRegistration
        {
            private readonly NILoggerBase m_logger;
            /// <summary>
            /// Not readonly because Dispose clears it. A null value is what IsRegistered reports as
            /// unregistered.
            /// </summary>
            private NILog.LogDispatcher m_dispatcher;

            /// <summary>
            /// Initializes a new instance of the <see cref="LoggerRegistration"/> class.
            /// </summary>
            /// <param name="dispatcher">The <see cref="NILog.LogDispatcher"/> used to register and unregister loggers for log messages.</param>
            /// <param name="logger">The <see cref="NILoggerBase"/> that will receive log messages.</param>
            /// <param name="minimumLevel">The minimum <see cref="NILogMessageLevel"/> of messages that this logger should receive.</param>
            public LoggerRegistration(LogDispatcher dispatcher, NILoggerBase logger, NILogMessageLevel minimumLevel)
            {
                m_logger = logger;
                m_dispatcher = dispatcher;
                MinimumLevel = minimumLevel;
            }

            /// <summary>
            /// Gets a value indicating whether this logger registration is currently receiving messages.
            /// </summary>
            public bool IsRegistered
            {
                get { return !(m_dispatcher == null); }
            }

            /// <summary>
            /// Gets the <see cref="NILoggerBase"/> that this object is registered for, or that was previously registered for.
            /// </summary>
            public NILoggerBase Logger
            {
                get { return m_logger; }
            }

            /// <summary>
            /// Gets or sets the minimum message level.
            /// </summary>
            public NILogMessageLevel MinimumLevel { get; set; }

            public override string ToString()
            {
                const string format = "Registration: Logger={0}, MinimumLevel={1}";
                return format.FormatWithCurrentCulture(Logger, MinimumLevel);
            }

            /// <summary>
            /// Unregisters the associated logger. This method is safe to call more than once.
            /// </summary>
            public void Dispose()
            {
                // The field is swapped to null only if it still holds the value just read. Among
                // concurrent Dispose calls, at most one gets the dispatcher back and unregisters.
                // Every later call gets null and does nothing.
                LogDispatcher dispatcher = Interlocked.CompareExchange(ref m_dispatcher, null, m_dispatcher);
                if (dispatcher != null)
                {
                    dispatcher.UnregisterLogger(this);
                }
            }
        }

        /// <summary>
        /// Listens for, and dispatches, queued, categorized string messages.
        /// All concurrent instances of <see cref="NILog"/> share the same instance of this dispatcher.
        /// </summary>
        private sealed class LogDispatcher : IDisposable
        {
            /// <summary>
            /// Cleared by UnregisterLogger when the last logger leaves. The next RegisterLogger
            /// then creates a fresh dispatcher with its own queue and thread.
            /// </summary>
            private static LogDispatcher s_instance;
            private static readonly object s_instanceLockObject = new object();

            private readonly BlockingCollection<NILogMessage> m_messages = new BlockingCollection<NILogMessage>(NILog.MaximumUnprocessedMessages);
            /// <summary>
            /// Keyed by the value stored in NILoggerBase.RegistrationKey, which is how a repeated
            /// RegisterLogger call finds the existing registration.
            /// </summary>
            private readonly Dictionary<int, LoggerRegistration> m_loggers = new Dictionary<int, LoggerRegistration>();
            /// <summary>
            /// Serves both as the next key candidate and as a version number. Every add or remove
            /// increments it, which tells DispatchThread to take a new snapshot of m_loggers.
            /// </summary>
            private int m_currentLoggerKey;
            /// <summary>
            /// The filter stays at Error until a logger registers with a lower level. Loggers with
            /// a higher minimum are still filtered per registration in DispatchThread.
            /// </summary>
            private NILogMessageLevel m_levelFilter = NILogMessageLevel.Error;
            /// <summary>
            /// Created by the first QueueMessage call, not at construction.
            /// </summary>
            private Thread m_dispatchThread;

            /// <summary>
            /// Initializes a new instance of the <see cref="LogDispatcher"/> class.
            /// </summary>
            private LogDispatcher()
            {
            }

            /// <summary>
            /// Gets the singleton instance of this log dispatcher.
            /// </summary>
            public static LogDispatcher Instance
            {
                // Swaps null for null, so the value never changes. The call is used as an atomic
                // read with a full fence for callers that do not take the lock.
                get { return Interlocked.CompareExchange(ref s_instance, null, null); }
            }

            /// <summary>
            /// Gets the minimum <see cref="NILogMessageLevel"/> required to receive a log message from this dispatcher.
            /// </summary>
            public NILogMessageLevel MinimumLevel
            {
                get { return m_levelFilter; }
            }

            /// <summary>
            /// Gets an <see cref="ILoggerRegistration"/> that lets a caller unregister a logger to stop receiving log messages.
            /// </summary>
            /// <param name="logger">The <see cref="NILoggerBase"/> that will receive log messages.</param>
            /// <param name="loggerMinimumLevel">The minimum message level this logger will receive.</param>
            /// <returns>An <see cref="ILoggerRegistration"/> that contains state about the logger registration and a method to unregister it.</returns>
            public static ILoggerRegistration RegisterLogger(NILoggerBase logger, NILogMessageLevel loggerMinimumLevel)
            {
                LoggerRegistration registration;
                NILogMessageLevel? previousLevel = null;

                // Inside the lock, we modify the list of registrations, the value of the current level filter, and the reference to the singleton.
                lock (s_instanceLockObject)
                {
                    // Assign out local variable to singleton to make sure that changes to 's_instance' below are
                    // visible to us and to any other code that happens to see the change in 's_instance'.
                    LogDispatcher instance = s_instance;

                    // Create a dispatcher singleton if one doesn't yet exist.
                    if (instance == null)
                    {
                        // Inside the lock this exchange always succeeds. It also publishes the new
                        // instance with a fence to the lock-free readers of Instance.
                        Interlocked.CompareExchange(ref s_instance, new LogDispatcher(), null);
                        instance = s_instance;
                    }

                    // A non-null key is looked up directly in this instance's m_loggers, so it
                    // must belong to this dispatcher.
                    int? registrationKey = logger.RegistrationKey;

                    if (registrationKey != null)
                    {
                        // This logger is already registered, so this call is a properties-change request.
                        // Let the caller change the registration properties, then
                        // re-calculate the minimum level if the level was changed.
                        registration = instance.m_loggers[registrationKey.Value];
                        previousLevel = registration.MinimumLevel;
                        registration.MinimumLevel = loggerMinimumLevel;

                        // Recompute when this logger may have been the one setting the filter (its
                        // old level equals the filter), or when its new level is lower. Example:
                        // this logger alone at Warning, changed to Error, lets the filter rise to
                        // the next lowest level.
                        if ((instance.m_levelFilter == previousLevel && previousLevel != null) || loggerMinimumLevel < instance.m_levelFilter)
                        {
                            instance.m_levelFilter = instance.AggregateMinimumLogLevel();
                        }
                    }
                    else
                    {
                        // Prepare the registration key and add the registration to our collection.
                        registration = new LoggerRegistration(instance, logger, loggerMinimumLevel);

                        // This call also increments m_currentLoggerKey, so the dispatch thread
                        // will pick up the new registration.
                        int newRegistrationKey = instance.GetUnusedRegistrationKey();

                        instance.m_loggers.Add(newRegistrationKey, registration);

                        // Store registration key in the logger
                        logger.RegistrationKey = newRegistrationKey;

                        // Adjust global message level cutoff if necessary.
                        if (loggerMinimumLevel < instance.m_levelFilter)
                        {
                            // A new logger can only lower the aggregate filter, so no full
                            // recompute is needed here.
                            instance.m_levelFilter = loggerMinimumLevel;
                        }
                    }
                }

                // Notify the registration of a aggregate level change if necessary.
                if (loggerMinimumLevel != previousLevel)
                {
                    // Callbacks run after the lock is released. A properties change that keeps the
                    // same level fires neither callback. A level change fires OnUnregister(old)
                    // before OnRegister(new).
                    if (previousLevel != null)
                    {
                        logger.OnUnregister(previousLevel.Value);
                    }

                    logger.OnRegister(loggerMinimumLevel);
                }

                return registration;
            }

            /// <summary>
            /// Removes a registration from this dispatcher.
            /// </summary>
            /// <param name="registration">The registration to unregister.</param>
            public void UnregisterLogger(LoggerRegistration registration)
            {
                NILoggerBase logger = registration.Logger;

                // Inside the lock, we modify the list of registrations, the value of the current level filter, and the reference to the singleton
                lock (s_instanceLockObject)
                {
                    // clear the registration from the logger.
                    int loggerRegistrationKey = logger.RegistrationKey.AssertValue();

                    // Cleared inside the lock so a concurrent RegisterLogger for the same logger
                    // sees it as new.
                    logger.RegistrationKey = null;

                    m_loggers.Remove(loggerRegistrationKey);
                    // Bumps the version so DispatchThread drops the removed registration from its
                    // snapshot before its next message.
                    m_currentLoggerKey++;

                    if (m_loggers.Count == 0)
                    {
                        // No listeners; consider this dispatcher dead.
                        s_instance = null;
                        // Ends the consuming enumeration in DispatchThread once the remaining
                        // messages are drained. Later QueueMessage calls on this instance return
                        // early or are dropped by the InvalidOperationException handler.
                        m_messages.CompleteAdding();
                    }
                    else if (registration.MinimumLevel == m_levelFilter)
                    {
                        // Recalculate message level filtering only if the removed logger included in previous filtering.
                        m_levelFilter = AggregateMinimumLogLevel();
                    }
                }

                // Reports the level the logger held when it was removed.
                logger.OnUnregister(registration.MinimumLevel);
            }

            public void QueueMessage(NILogMessage logMessage)
            {
                // Don't start new threads or attempt to queue a message if we can't get what we need.
                if (m_messages.IsAddingCompleted)
                {
                    return;
                }

                // TryAdd without a timeout returns false at once when the queue is full, so a
                // caller never waits on logging.
                try
                {
                    // If the queue is full, drop this message
                    m_messages.TryAdd(logMessage);

                    // Lazy-load the dispatch thread.
                    if (m_dispatchThread == null)
                    {
                        // A background thread does not keep the process alive, and the lower
                        // priority keeps logging behind normal work.
                        var newThread = new Thread(DispatchThread)
                        {
                            Name = "NI Log Message dispatcher",
                            IsBackground = true,
                            Priority = ThreadPriority.BelowNormal
                        };

                        // Two callers may both see null. Only the one whose exchange installs its
                        // thread starts it. The losing thread object is discarded unstarted.
                        Thread originalThread = Interlocked.CompareExchange(ref m_dispatchThread, newThread, null);

                        // Only start the new thread if we won the race to set it as current.
                        if (originalThread == null)
                        {
                            m_dispatchThread.Start();
                        }

                        // else: we lost racing to store the new thread so don't start it.
                        // And we don't need to notify the existing thread about our message because it was notified in TryAdd above.
                    }
                }
                catch (InvalidOperationException)
                {
                    // We lost a race; CompleteAdding has been called and Add throws 
                    // We can drop the message or throw here; current design is to drop it.
                }
            }

            #region Implementation

            private void DispatchThread()
            {
                // We use this to track when our registrations array is out-of-date with our dictionary keys.
                int modifiedVersion = m_currentLoggerKey - 1;
                // modifiedVersion starts one behind, so the first message always takes a snapshot
                // before registrations is used.
                LoggerRegistration[] registrations = null;

                foreach (var message in m_messages.GetConsumingEnumerable())
                {
                    if (modifiedVersion != m_currentLoggerKey)
                    {
                        // Loggers are called from a snapshot taken under the lock, so Log runs
                        // without holding it. A logger removed after the snapshot can still
                        // receive the message currently being dispatched.
                        lock (s_instanceLockObject)
                        {
                            registrations = m_loggers.Values.ToArray();
                            modifiedVersion = m_currentLoggerKey;
                        }
                    }

                    foreach (var registration in registrations)
                    {
                        // Check message level
                        if (message.Level >= registration.MinimumLevel)
                        {
                            // The global filter only decides whether a message is queued. Each
                            // logger's own minimum is applied here.
                            registration.Logger.Log(message);
                        }
                    }
                }
            }

            /// <summary>
            /// Identifies an unused key for use in recording logger registrations.
            /// Must lock s_instanceLockObject before calling.
            /// </summary>
            /// <returns>A key that does not identify the registraion for any logger.</returns>
            private int GetUnusedRegistrationKey()
            {
                // Find the next key that is not already used in the collection (race case).
                while (m_loggers.ContainsKey(m_currentLoggerKey))
                {
                    m_currentLoggerKey++;
                }

                // Returns the free key and advances past it, so the next search starts after it.
                return m_currentLoggerKey++;
            }

            /// <summary>
            /// Determines the minimum log level of all registered loggers.
            /// Must lock s_instanceLockObject before calling.
            /// </summary>
            /// <returns>minimum log level of all registered loggers</returns>
            private NILogMessageLevel AggregateMinimumLogLevel()
            {
                // Aggregate without a seed throws on an empty sequence. Both callers reach it only
                // while m_loggers holds at least one entry.
                return m_loggers.Values.Select((r) => r.MinimumLevel).Aggregate((left, right) => left < right ? left : right);
            }

            public void Dispose()
            {
                m_messages.Dispose();
            }

            #endregion
        }
    }
}
