using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.Restricted;
using NationalInstruments.Logging;

namespace NationalInstruments.Internal
{
    // This is the class which all NI .Net libraries will use to log items.
    /// <include file='Logging.xml' path='doc/class[@name="NationalInstruments.Internal.Log" and @include="MP"]/*' />
    internal class Log
    {
        #region Utilities
        /// <include file='Log.xml' path='doc/Plural/*' />
        public static string Plural(int count, string pluralSuffix = "s")
        {
            return (count == 1) ? string.Empty : pluralSuffix;
        }

        /// <summary>
        /// Creates a formatter that formats an enumerable of types to a comma separated
        /// list of display names.
        /// </summary>
        /// <param name="types">Enumerable of type to be formatted into a comma
        /// separated string.</param>
        /// <returns>Type formatter object to be used in a format string.</returns>
        public static object Format(IEnumerable<Type> types)
        {
            return Format(types, CommonExtensions.GetDisplayName);
        }

        /// <summary>
        /// Creates a formatter that formats an enumerable of ints to a comma separated
        /// list of ints from least to greatest.
        /// </summary>
        /// <param name="collection">Enumerable of ints to be sorted and then
        /// formatted into a comma separated string.</param>
        /// <returns>Int collection formatter object to be used in a format
        /// string.</returns>
        public static object Format(IEnumerable<int> collection)
        {
            return Format(collection.OrderBy(i => i), null);
        }

        /// <summary>
        /// Creates a formatter that formats an enumerable of any type to a comma
        /// separated list.
        /// </summary>
        /// <remarks>
        /// This method should not be used if the elements of the collection are
        /// types. The type elements IEnumerable will be selected because the
        /// overloaded Format(IEnumerable&lt;Type&gt;) is more specific.
        /// </remarks>
        /// <typeparam name="T">The common base type for all the enumerable elements.
        /// </typeparam>
        /// <param name="collection">Enumerable of elements to be formatted into a
        /// comma separated string.</param>
        /// <param name="elementFormatter">A custom formatter for the enumerable
        /// elements.</param>
        /// <returns>Control formatter object to be used in a format string.</returns>
        public static object Format<T>(IEnumerable<T> collection,
            Func<T, string> elementFormatter = null)
        {
            return new EnumerableFormatter<T>(collection, elementFormatter);
        }

        // Replaces null with "<null>" and types with their display names before
        // the value is passed to the formatter.
        private static object Format<T>(T o)
        {
            if(o == null)
            {
                return "<null>";
            }
            var type = o as Type;
            if(type != null)
            {
                return type.GetDisplayName();
            }
            return o;
        }

        /// <summary>
        /// This formatter is solely for converting an array or any enumerable into a
        /// formatted string.
        /// </summary>
        private struct EnumerableFormatter<T>
        {
            private readonly IEnumerable<T> _collection;
            private readonly Func<T, string> _formatter;

            public EnumerableFormatter(IEnumerable<T> collection, Func<T, string> elementFormatter)
            {
                _collection = collection;
                _formatter = elementFormatter;
            }

            public override string ToString()
            {
                return _formatter == null
                    ? string.Join(",", _collection)
                    : string.Join(",", _collection.Select(_formatter));
            }
        }
        #endregion

        #region General framework support output functions

        /// <summary>
        /// Gets whether verbose messages are logged.
        /// </summary>
        public static bool IsVerboseEnabled
        {
            get
            {
                return NILog.IsLevelEnabled(NILogMessageLevel.Verbose);
            }
        }

        /// <summary>
        /// Gets whether info messages are logged.
        /// </summary>
        public static bool IsInfoEnabled
        {
            get
            {
                return NILog.IsLevelEnabled(NILogMessageLevel.Info);
            }
        }

        /// <summary>
        /// Gets whether warning messages are logged.
        /// </summary>
        public static bool IsWarningEnabled
        {
            get
            {
                return NILog.IsLevelEnabled(NILogMessageLevel.Warning);
            }
        }

        /// <summary>
        /// Gets whether error messages are logged.
        /// </summary>
        public static bool IsErrorEnabled
        {
            get
            {
                return NILog.IsLevelEnabled(NILogMessageLevel.Error);
            }
        }

        /// <summary>
        /// Logs an exception as an error, using the exception type name as category.
        /// </summary>
        /// <param name="exception">Exception to log</param>
        public static void Error(Exception exception)
        {
            if(!IsErrorEnabled)
                return;

            var exceptionTypeName = exception.GetType().FullName;
            Message(NILogMessageLevel.Error, exceptionTypeName, exception.ToString());
        }

        /// <summary>
        /// Logs an exception as an error under the given category.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Error(string category, Exception exception)
        {
            if(IsErrorEnabled)
                Message(NILogMessageLevel.Error, category, exception.ToString());
        }

        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="category">Category of the message being logged.</param>
        /// <param name="message">Message to log.</param>
        public static void Verbose(string category, string message)
        {
            Message(NILogMessageLevel.Verbose, category, message);
        }

        /// <summary>
        /// Logs a formatted verbose message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        public static void Verbose<T0>(string category, string format, T0 arg0)
        {
            Message(NILogMessageLevel.Verbose, category, format, arg0);
        }

        /// <summary>
        /// Logs a formatted verbose message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        public static void Verbose<T0, T1>(string category, string format,
            T0 arg0, T1 arg1)
        {
            Message(NILogMessageLevel.Verbose, category, format, arg0, arg1);
        }

        /// <summary>
        /// Logs a formatted verbose message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        /// <param name="arg2">Third argument to message formatter.</param>
        public static void Verbose<T0, T1, T2>(string category, string format,
            T0 arg0, T1 arg1, T2 arg2)
        {
            Message(NILogMessageLevel.Verbose, category, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Logs a formatted verbose message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="args">Array of arguments to the message formatter.</param>
        public static void Verbose(string category, string format, params object[] args)
        {
            Message(NILogMessageLevel.Verbose, category, format, args);
        }

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="category">Category of the message being logged.</param>
        /// <param name="message">Message to log.</param>
        public static void Info(string category, string message)
        {
            Message(NILogMessageLevel.Info, category, message);
        }

        /// <summary>
        /// Logs a formatted info message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        public static void Info<T0>(string category, string format, T0 arg0)
        {
            Message(NILogMessageLevel.Info, category, format, arg0);
        }

        /// <summary>
        /// Logs a formatted info message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        public static void Info<T0, T1>(string category, string format, T0 arg0,
            T1 arg1)
        {
            Message(NILogMessageLevel.Info, category, format, arg0, arg1);
        }

        /// <summary>
        /// Logs a formatted info message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        /// <param name="arg2">Third argument to message formatter.</param>
        public static void Info<T0, T1, T2>(string category, string format,
            T0 arg0, T1 arg1, T2 arg2)
        {
            Message(NILogMessageLevel.Info, category, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Logs a formatted info message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="args">Array of arguments to the message formatter.</param>
        public static void Info(string category, string format, params object[] args)
        {
            Message(NILogMessageLevel.Info, category, format, args);
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="category">Category of the message being logged.</param>
        /// <param name="message">Message to log.</param>
        public static void Warning(string category, string message)
        {
            Message(NILogMessageLevel.Warning, category, message);
        }

        /// <summary>
        /// Logs a formatted warning message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        public static void Warning<T0>(string category, string format, T0 arg0)
        {
            Message(NILogMessageLevel.Warning, category, format, arg0);
        }

        /// <summary>
        /// Logs a formatted warning message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        public static void Warning<T0, T1>(string category, string format, T0 arg0,
            T1 arg1)
        {
            Message(NILogMessageLevel.Warning, category, format, arg0, arg1);
        }

        /// <summary>
        /// Logs a formatted warning message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        /// <param name="arg2">Third argument to message formatter.</param>
        public static void Warning<T0, T1, T2>(string category, string format,
            T0 arg0, T1 arg1, T2 arg2)
        {
            Message(NILogMessageLevel.Warning, category, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Logs a formatted warning message.
        /// </summary>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="args">Array of arguments to the message formatter.</param>
        public static void Warning(string category, string format, params object[] args)
        {
            Message(NILogMessageLevel.Warning, category, format, args);
        }

        /// <summary>
        /// Logs a message at the given level if that level is enabled.
        /// </summary>
        /// <param name="level">Level of the message to be logged. Should only be one
        /// of the defined NILogMessageLevel values.</param>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="message">Message to log.</param>
        public static void Message(NILogMessageLevel level, string category, string message)
        {
            if(!NILog.IsLevelEnabled(level))
                return;
            NILog.Message(level, category, message);
        }

        /// <summary>
        /// Logs a formatted message at the given level if that level is enabled.
        /// </summary>
        /// <param name="level">Level of the message to be logged. Should only be one
        /// of the defined NILogMessageLevel values.</param>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        public static void Message<T0>(NILogMessageLevel level, string category, string format, T0 arg0)
        {
            if(!NILog.IsLevelEnabled(level))
                return;
            string output = string.Format(
                CultureInfo.InvariantCulture, format ?? "<null>", Format(arg0));
            NILog.Message(level, category, output);
        }

        /// <summary>
        /// Logs a formatted message at the given level if that level is enabled.
        /// </summary>
        /// <param name="level">Level of the message to be logged. Should only be one
        /// of the defined NILogMessageLevel values.</param>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        public static void Message<T0, T1>(NILogMessageLevel level, string category, string format, T0 arg0, T1 arg1)
        {
            if(!NILog.IsLevelEnabled(level))
                return;
            string output = string.Format(
                CultureInfo.InvariantCulture, format ?? "<null>", Format(arg0), Format(arg1));
            NILog.Message(level, category, output);
        }

        /// <summary>
        /// Logs a formatted message at the given level if that level is enabled.
        /// </summary>
        /// <param name="level">Level of the message to be logged. Should only be one
        /// of the defined NILogMessageLevel values.</param>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="arg0">First argument to message formatter.</param>
        /// <param name="arg1">Second argument to message formatter.</param>
        /// <param name="arg2">Third argument to message formatter.</param>
        public static void Message<T0, T1, T2>(NILogMessageLevel level, string category, string format, T0 arg0, T1 arg1, T2 arg2)
        {
            if(!NILog.IsLevelEnabled(level))
                return;
            string output = string.Format(
                CultureInfo.InvariantCulture, format ?? "<null>", Format(arg0), Format(arg1), Format(arg2));
            NILog.Message(level, category, output);
        }

        /// <summary>
        /// Logs a formatted message at the given level if that level is enabled.
        /// </summary>
        /// <param name="level">Level of the message to be logged. Should only be one
        /// of the defined NILogMessageLevel values.</param>
        /// <param name="category">Category of the error message being logged.  Typically
        /// this is the function of method name.</param>
        /// <param name="format">Message with formatting lacunae.</param>
        /// <param name="args">Array of arguments to the message formatter.</param>
        public static void Message(NILogMessageLevel level, string category, string format,
            params object[] args)
        {
            if(!NILog.IsLevelEnabled(level))
                return;
            for(int i = 0; i < args.Length; ++i)
            {
                args[i] = Format(args[i]);
            }
            var output = string.Format(CultureInfo.InvariantCulture, format, args);
            NILog.Message(level, category, output);
        }

        #endregion
    }
}
