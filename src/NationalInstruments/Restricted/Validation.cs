using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Extension methods that assist with common validation patterns, including <see cref="Debug"/> assertions,
    /// generating consistent exceptions, and formatting and localization of exception messages.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class Validation
    {
        /// <summary>
        /// The symbol that enables the debug-only validation methods.
        /// </summary>
        public const string DebugBuildSymbol = "DEBUG";

        #region Debug assertion validation methods

        /// <summary>
        /// Writes an assertion that will trigger a break-point in the debugger if the
        /// <paramref name="condition"/> is false.
        /// </summary>
        /// <param name="condition">The condition to assert.</param>
        /// <param name="format">The format for the message describing the assertion
        /// that is shown with the break.</param>
        /// <param name="args">The arguments for the format string.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugCondition(bool condition, string format, params object[] args)
        {
            // Because the method is Conditional on DEBUG, the compiler removes the whole call,
            // including evaluation of its arguments, from any caller compiled without that symbol.
            // The caller's symbols decide, not this assembly's. The caller's args are the format
            // arguments and NoArgs is the info, so nothing follows the separator line.
            DoAssert(condition, format, args, NoArgs);
        }

        /// <summary>
        /// Fails with indicating an unexpected switch value and the <see cref="Type"/> sent
        /// by <see cref="Object.GetType()"/> on the value.
        /// This is for supporting a pattern where the validation is only performed when built
        /// with the "DEBUG" symbol.
        /// Common usage would look something like the following code:
        /// <code>
        /// switch (customEnumValue)
        /// {
        ///     case CustomEnumType.FirstItem:
        ///     case CustomEnumType.SecondItem:
        ///         // Some code...
        ///         break;
        ///     default:
        ///         // Used here to assert unexpected enumeration items.
        ///         customEnumValue.DebugFail();
        ///         break;
        /// }
        /// </code>
        /// </summary>
        /// <typeparam name="T">The type of value to fail for.</typeparam>
        /// <param name="value">The value to write to the log as an unexpected case.</param>
        /// <param name="info">Additional context information or explanation to include with the assertion.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugFail<T>(this T value, params string[] info)
        {
            // The cast to object lets ?? apply to an unconstrained T and boxes value types; a null
            // value prints as "<null>". typeof(T) prints the full type name, e.g. "Unrecognized
            // System.DayOfWeek value: 9."
            DoAssert(false, "Unrecognized {0} value: {1}.", new object[] { typeof(T), (object)value ?? NullText }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is null that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of object that should be non-null.</typeparam>
        /// <param name="value">The object that must be non-null.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNotNull<T>(this T value, params string[] info) where T : class
        {
            DoCheckReferenceNonNull(value, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is non-null that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of object that should be null.</typeparam>
        /// <param name="value">The object that must be null.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugIsNull<T>(this T value, params string[] info) where T : class
        {
            bool isNull = value == null;
            // The message names the declared type T, not the runtime type of the value.
            DoAssert(isNull, typeof(T).Name + " should be null.", NoFormatArgs, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is null or empty that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of items that may be stored in the collection.</typeparam>
        /// <param name="value">The collection that must not be null or empty.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        /// <remarks>Will MoveNext the enumerator once - will not enumerate the entire collection.</remarks>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNotNullOrEmpty<T>(this IEnumerable<T> value, params string[] info)
        {
            DoCheckReferenceNonNull(value, info);
            // Per the remarks, this advances the enumerator at most once, so a lazy sequence is
            // not run to the end.
            bool notEmpty = !value.IsEmpty();
            // GetType gives the runtime collection type, so a List<int> shows as "List`1".
            DoAssert(notEmpty, value.GetType().Name + " should not be empty.", NoFormatArgs, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is non-null and non-empty that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of items that may be stored in the collection.</typeparam>
        /// <param name="value">The collection that must be null or empty.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        /// <remarks>Will MoveNext the enumerator once - will not enumerate the entire collection.</remarks>
        [Conditional(DebugBuildSymbol)]
        public static void DebugIsNullOrEmpty<T>(this IEnumerable<T> value, params string[] info)
        {
            // The null test comes first so IsEmpty is never called on null; a null collection
            // passes.
            bool empty = value == null || value.IsEmpty();
            DoAssert(empty, typeof(T).Name + " should be empty.", NoFormatArgs, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is null or empty that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <param name="value">The string that must not be null or empty.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNotNullOrEmpty(this string value, params string[] info)
        {
            DoCheckReferenceNonNull(value, info);
            bool notEmpty = value.Length > 0;
            DoAssert(notEmpty, value.GetType().Name + " should not be empty.", NoFormatArgs, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is non-null and non-empty that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <param name="value">The string instance that must be null or empty.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugIsNullOrEmpty(this string value, params string[] info)
        {
            // Both null and a zero-length string pass.
            bool isNullOrEmpty = string.IsNullOrEmpty(value);
            DoAssert(isNullOrEmpty, typeof(string).Name + " should be empty.", NoFormatArgs, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is null or contains null elements that
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of items that may be stored in the collection.</typeparam>
        /// <param name="value">The collection that must not be null or contain null elements.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        /// <remarks>Will only enumerate through the collection until it find the first null element.</remarks>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNoNullElements<T>(this IEnumerable<T> value, params string[] info) where T : class
        {
            DoCheckReferenceNonNull(value, info);
            // The cast selects the IndexOf overload for T so it searches for a null element. A
            // negative result means no null was found, which is the passing case.
            int invalidIndex = value.IndexOf((T)null);
            // On failure the message carries the index of the first null element.
            DoAssert(invalidIndex < 0, "Collection contained unexpected null element at index {0}.", new object[] { invalidIndex }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is not equal to the <paramref name="expected"/>
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of object that should be equal to the expected value.</typeparam>
        /// <param name="value">The first value to compare for equality.</param>
        /// <param name="expected">The second value to compare for equality.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugEqualTo<T>(this T value, T expected, params string[] info)
        {
            // The static Object.Equals treats two nulls as equal and never calls Equals on a null
            // value; value types are boxed for the comparison.
            bool equal = Object.Equals(value, expected);
            DoAssert(equal, "Expected {0} to equal value {1}, instead of {2}.", new object[] { typeof(T).Name, (object)expected ?? NullText, (object)value ?? NullText }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is equal to the <paramref name="expected"/>
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <typeparam name="T">The type of object that should not be equal to the expected value.</typeparam>
        /// <param name="value">The first value to compare for equality.</param>
        /// <param name="expected">The second value to compare for equality,
        /// which should be distinct from the <paramref name="value"/>.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNotEqualTo<T>(this T value, T expected, params string[] info)
        {
            // This is the same null-safe comparison as DebugEqualTo, negated, so two nulls count
            // as equal and fail this check.
            bool equal = !Object.Equals(value, expected);
            DoAssert(equal, "Expected {0} to not equal value {1}.", new object[] { typeof(T).Name, (object)expected ?? NullText }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="value"/> is negative
        /// triggers a break-point in the debugger.
        /// </summary>
        /// <param name="value">The value that should be non-negative.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugNonNegative(this int value, params string[] info)
        {
            // Zero passes.
            bool positiveValue = value >= 0;
            DoAssert(positiveValue, "Expected {0} value {1} to be non-negative.", new object[] { typeof(int).Name, value }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="index"/> is not in the half-closed
        /// interval [0, <paramref name="count"/>) that triggers a break-point in the debugger.
        /// </summary>
        /// <param name="index">The index to validate.</param>
        /// <param name="count">The maximum allowable number of items, which means one past the last valid index.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        /// <remarks>The minimum index is considered zero.</remarks>
        [Conditional(DebugBuildSymbol)]
        public static void DebugIndexInRange(this int index, int count, params string[] info)
        {
            // Zero is a valid index; with count 0 or less every index fails.
            bool inRange = index >= 0 && index < count;
            DoAssert(inRange, "Index must be greater than zero and less than collection count {0}.", new object[] { count }, info);
        }

        /// <summary>
        /// Writes an assertion if the <paramref name="type"/> is not assignable to the
        /// <paramref name="expected"/> type, triggering a break-point in the debugger.
        /// </summary>
        /// <param name="type">The type to check for assignability.</param>
        /// <param name="expected">The type to which the <paramref name="type"/> should be assignable.</param>
        /// <param name="info">Optional extra context to display with the break.</param>
        [Conditional(DebugBuildSymbol)]
        public static void DebugAssignableTo(this Type type, Type expected, params string[] info)
        {
            // Both types are checked for null before the assignability test dereferences type.
            DoCheckReferenceNonNull(type, info);
            DoCheckReferenceNonNull(expected, info);
            bool isAssignable = type.IsAssignableTo(expected);
            DoAssert(isAssignable, "Expected {0} to be assignable to type {1}.", new object[] { type, expected }, info);
        }

        #endregion

        #region Error-checking helpers

        /// <summary>
        /// Asserts that the <paramref name="value"/> has a value.
        /// </summary>
        /// <remarks>By default, this extension method throws an <see cref="InvalidOperationException"/> if the value does not have a value.</remarks>
        /// <typeparam name="T">The <see cref="Type"/> of the <paramref name="value"/>.</typeparam>
        /// <param name="value">The potentially empty <see cref="Nullable{T}"/> to guard.</param>
        /// <param name="info">An array of context strings that provide explanatory information for use in error messages.</param>
        /// <returns>The value of <paramref name="value"/> if it is not empty.</returns>
        internal static T AssertValue<T>(this T? value, params string[] info) where T : struct
        {
            // Get the value of the guard; this will throw if the value is empty.
            return value.Value;
        }

        /// <summary>
        /// Asserts that the <paramref name="value"/> is of type <typeparamref name="T"/>.
        /// </summary>
        /// <remarks>By default, this extension method throws an <see cref="InvalidCastException"/> if the value is not of type <typeparamref name="T"/> .</remarks>
        /// <typeparam name="T">The <see cref="Type"/> of the <paramref name="value"/>.</typeparam>
        /// <param name="value">The object to guard.</param>
        /// <param name="info">An array of context strings that provide explanatory information for use in error messages.</param>
        /// <returns>The value of <paramref name="value"/> as type <typeparamref name="T"/> if it is not null.</returns>
        internal static T AssertType<T>(this object value, params string[] info)
        {
            // Cast as the type we expect to throw in case it is not null but also not the expected type.
            return (T)value;
        }

        /// <summary>
        /// Asserts that the <paramref name="value"/> is null or of type <typeparamref name="T"/>.
        /// </summary>
        /// <remarks>By default, this extension method throws an <see cref="InvalidCastException"/> if the value is not of type <typeparamref name="T"/> .</remarks>
        /// <typeparam name="T">The <see cref="Type"/> of the <paramref name="value"/>.</typeparam>
        /// <param name="value">The object to guard.</param>
        /// <param name="info">An array of context strings that provide explanatory information for use in error messages.</param>
        /// <returns>The value of <paramref name="value"/> as type <typeparamref name="T"/> if it is not null.</returns>
        internal static T AssertTypeOrNull<T>(this object value, params string[] info) where T : class
        {
            // Cast as the type we expect to throw in case it is not null but also not the expected type.
            return (T)value;
        }

        /// <summary>
        /// Debug-only counterpart to the AssertType methods. When valid is false it also requires
        /// the value to be non-null, and it checks the runtime type only of a non-null value.
        /// </summary>
        [Conditional(DebugBuildSymbol)]
        private static void DoAssertType<T>(object value, bool valid, string[] info)
        {
            if (!valid)
            {
                // A null value asserts only when the caller reports it invalid; a valid null
                // passes and skips the type test below.
                DoCheckReferenceNonNull(value, info);
            }

            if (value != null)
            {
                // "is T" is false for null, which is why this test sits inside the null check.
                bool isType = value is T;
                DoAssert(isType, "Expected {0} to have type {1}, but was {2}.", new object[] { typeof(T).Name, typeof(T), value.GetType() }, info);
            }
        }

        private static void DoAssert(bool condition, string format, object[] args, string[] info)
        {
            // Formatting runs only on failure, so passing assertions do no string work. A bad
            // format string or mismatched args only shows up once an assertion actually fails.
            if (!condition)
            {
                // InvariantCulture keeps numbers in the message the same on every machine; these
                // debug messages are not localized.
                var formattedMessage = string.Format(CultureInfo.InvariantCulture, format, args);
                // The message is the formatted text, then a line holding "----", then each info
                // string on its own line. For format "Index {0}", args {3} and info {"a", "b"},
                // the lines are "Index 3", "----", "a", "b".
                Debug.Assert(condition, (formattedMessage + Environment.NewLine + "----" + Environment.NewLine) + string.Join(Environment.NewLine, info));
            }
        }
        
        /// <summary>
        /// NoEnumeration tells code analysis that this method does not enumerate an IEnumerable
        /// passed to it, so callers that enumerate it afterwards get no multiple-enumeration
        /// warning. The class constraint makes the null test a plain reference comparison.
        /// </summary>
        [ContractAnnotation("value:null => void")]
        private static void DoCheckReferenceNonNull<T>([NoEnumeration] T value, string[] info) where T : class
        {
            if (value == null)
            {
                // The message names the declared type T, so an IEnumerable<T> argument reports as
                // "IEnumerable`1 should not be null."
                DoAssert(false, typeof(T).Name + " should not be null.", NoFormatArgs, info);
            }
        }

        #endregion

        #region Guard clause validation methods for parameters

        /// <summary>
        /// Throws the default guard exception if the given condition is not <see langword="true"/>.
        /// This method is a guard for public methods. For internal or private code, consider using
        /// <see cref="DebugCondition"/> instead.
        /// </summary>
        /// <param name="condition">The condition to validate, which should be <see langword="true"/> given the current state.</param>
        /// <param name="format">The <see cref="string.Format(IFormatProvider,string,object[])"/> format for the optional message.</param>
        /// <param name="args">The arguments to the <paramref name="format"/>.</param>
        public static void GuardCondition(bool condition, string format, params object[] args)
        {
            // Returning before any formatting keeps the success path free of allocation; format
            // and args are only used once the condition fails.
            if (condition)
            {
                return;
            }

            string message = format.FormatWithCurrentCulture(args);
            // ParameterName is "condition", matching this method's own parameter, so the exception
            // points at the failed condition rather than at a caller's argument.
            var exception = GuardExceptions.DefaultValueExceptionCreator(false, ParameterName, message);
            throw exception;
        }

        /// <summary>
        /// Prepares <see cref="Guard{T}"/> state for a guard clause that validates method parameters.
        /// </summary>
        /// <typeparam name="T">The type of value that is being guarded.</typeparam>
        /// <param name="parameterValue">The value of the validated parameter.</param>
        /// <param name="parameterName">The name of the parameter that is being validated.</param>
        /// <returns>The <see cref="Guard{T}"/> state for the parameter.</returns>
        public static Guard<T> GuardParam<T>(this T parameterValue, string parameterName)
        {
            // GuardParam passes true as the first constructor argument, where GuardValue passes
            // false. The clauses below read that flag back through IsParam to choose the
            // exception: NotNull, IsInRange and EnumIsDefined give parameter guards their
            // argument-specific exceptions.
            return new Guard<T>(true, parameterValue, parameterName);
        }

        /// <summary>
        /// Prepares <see cref="Guard{T}"/> state for a guard clause that validates variables.
        /// </summary>
        /// <typeparam name="T">The type of value that is being guarded.</typeparam>
        /// <param name="variableValue">The value of the variable that is being validated.</param>
        /// <param name="variableDescription">A description of the variable that is being validated.</param>
        /// <returns>The guard action.</returns>
        public static Guard<T> GuardValue<T>(this T variableValue, string variableDescription)
        {
            return new Guard<T>(false, variableValue, variableDescription);
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentOutOfRangeException"/> if the value is negative.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails - which means the <paramref name="guard"/> value is &lt; 0.</exception>
        public static Guard<int> NonNegative(this Guard<int> guard)
        {
            // Zero passes.
            if (guard.Value < 0)
            {
                // Routing through IsInRange gives a parameter guard an ArgumentOutOfRangeException
                // and a value guard the default Satisfies exception.
                guard.IsInRange(false, "Value must be non-negative.");
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentOutOfRangeException"/> if the value is negative.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails - which means the <paramref name="guard"/> value is &lt; 0.</exception>
        public static Guard<double> NonNegative(this Guard<double> guard)
        {
            // NaN compares false against 0, so NaN passes this check, as does negative zero.
            // NotSpecialValue is the clause that rejects NaN.
            if (guard.Value < 0)
            {
                guard.IsInRange(false, "Value must be non-negative.");
            }

            return guard;
        }

        /// <summary>
        /// Checks to see if an index is within a scope.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="scope">The scope being evaluated.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails - which means index is not within the scope.</exception>
        public static Guard<int> IndexInRange(this Guard<int> guard, NationalInstruments.DataInfrastructure.TraitScope scope)
        {
            var value = guard.Value;
            // Membership is decided entirely by TraitScope.Contains.
            if (!scope.Contains(value))
            {
                guard.IsInRange(false, "Index is not in the scope's range.");
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentOutOfRangeException"/> if the value is decreed by "index" semantics as "out of range"
        /// specified as satisfying 0 &lt;= value &lt; count.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="count">The count to check against the index being guarded.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails - which means index is &lt; 0 or &gt;= <paramref name="count"/>.</exception>
        public static Guard<int> IndexInRange(this Guard<int> guard, int count)
        {
            var value = guard.Value;
            // Valid indices are 0 through count - 1. With count 5, indices 0 to 4 pass and 5
            // fails; with count 0 or less, every index fails.
            if (value < 0 || value >= count)
            {
                guard.IsInRange(false, "Value must be non-negative and less than the size of the collection.");
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentException"/> if the destination size and index is not large enough to hold copied elements.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="collectionCount">Number of items in a particular collection.</param>
        /// <param name="copyCount">The number of items to be copied..</param>
        /// <param name="message">Optional message to use for when the collection is exhausted by the index.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails because of the message semantics.</exception>
        public static Guard<int> CopyToSufficientSize(
            this Guard<int> guard,
            int collectionCount,
            int copyCount,
            string message = "Destination size and index must be large enough to hold all copied elements.")
        {
            // The guard value is the starting index in the destination. With collectionCount 10
            // and index 7, remainingCount is 3: copying 3 passes and copying 4 fails. Copying 0 at
            // index 10 also passes.
            int remainingCount = collectionCount - guard.Value;

            if (copyCount > remainingCount)
            {
                // 100% failure at this point.
                guard.Satisfies(false, message);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentException"/> if the value is null with a special exception for
        /// <see cref="ArgumentNullException"/> for better messages for arguments (vs variables).
        /// </summary>
        /// <typeparam name="T">Reference type that should not be null.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails because the value is null.</exception>
        public static Guard<T> NotNull<T>(this Guard<T> guard) where T : class
        {
            if (guard.Value == null)
            {
                // A value guard gets an ArgumentException whose message names the value. A
                // parameter guard gets the exception from CreateArgumentNullException with a
                // single-space message.
                if (!guard.IsParam)
                {
                    return guard.Satisfies(false, "Value cannot be null: {0}", guard.Name);
                }

                return guard.Satisfies(false, GuardExceptions.CreateArgumentNullException, " ");
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentException"/> if the value has been disposed.
        /// </summary>
        /// <typeparam name="T">Reference type that should not be disposed.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails because the value is disposed.</exception>
        public static Guard<T> NotDisposed<T>(this Guard<T> guard) where T : IIndicateDisposed
        {
            var value = guard.Value;
            // Precondition: for a reference type T the value must be non-null, because IsDisposed
            // is read directly. Chain NotNull first when null is possible.
            if (value.IsDisposed)
            {
                // The branches run opposite to NotNull here. A value guard gets the exception from
                // CreateObjectDisposedException, while a parameter guard gets an ArgumentException
                // message that names the argument.
                if (!guard.IsParam)
                {
                    return guard.Satisfies(false, GuardExceptions.CreateObjectDisposedException, " ");
                }
                else
                {
                    return guard.Satisfies(false, "Argument cannot be disposed: {0}", guard.Name);
                }
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentException"/> if the string or collection value is empty.
        /// </summary>
        /// <typeparam name="T">Collection type that should not be empty.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        public static Guard<T> NotEmpty<T>(this Guard<T> guard) where T : IEnumerable
        {
            if (guard.Value.IsEmpty())
            {
                // Only a T of exactly string is labelled "String"; every other enumerable is
                // labelled "Collection".
                guard.Satisfies(false, "{0} cannot be empty: {1}", typeof(T) == typeof(string) ? "String" : "Collection", guard.Name);
            }

            return guard;
        }

        /// <summary>
        /// Clause that throws <see cref="ArgumentException"/> if the enumerable value contains an invalid element.
        /// Validation is assumed to have already occurred and to have resulted in a <paramref name="firstInvalidElement"/> index that is negative when all elements are valid.
        /// </summary>
        /// <typeparam name="T">Enumerable type where which the element should satisfy.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="firstInvalidElement">Index of the invalid element.</param>
        /// <param name="format">Not localized, the 'format' for an exception message, typically specified for debug - often technical information.</param>
        /// <param name="args">Format arguments.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:OneOrMoreParametersOfPubliclyVisibleMethodAreNeverValidated", Justification = "JDoe 10/16/12 - Keep argument null checks in the primary usagees to avoid doing it twice.")]
        public static Guard<T> ElementSatisfies<T>(this Guard<T> guard, int firstInvalidElement, string format, params object[] args) where T : IEnumerable
        {
            // A negative index means every element was valid, so nothing is raised.
            if (firstInvalidElement >= 0)
            {
                // Only the " {0}[{1}]" literal is formatted here, because the method call binds
                // tighter than +. With format "Bad item.", Name "items" and index 2, the text
                // becomes "Bad item. items[2]", and that combined text is then passed with args to
                // Satisfies.
                guard.Satisfies(
                    false,
                    format + " {0}[{1}]".FormatWithCurrentCulture(guard.Name, firstInvalidElement),
                    args);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentException"/> unless the collection does not contain any null elements.
        /// </summary>
        /// <typeparam name="T">Enumerated element type with which to validate that the value doesn't contain null.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        public static Guard<T> NoNullElements<T>(this Guard<T> guard) where T : IEnumerable
        {
            // Tracks the position of the current element so the message can point at the first
            // null.
            var index = 0;
            // T is a non-generic IEnumerable, so elements arrive as object; value-type elements
            // are boxed and never null. The loop stops at the first null, otherwise it runs
            // through the whole sequence.
            foreach (var element in guard.Value)
            {
                if (element == null)
                {
                    return ElementSatisfies(guard, index, "Collection cannot contain null elements.");
                }

                index++;
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentOutOfRangeException"/> unless the <paramref name="guard"/> value is neither <see cref="double.NaN"/>, <see cref="double.NegativeInfinity"/>, nor <see cref="double.PositiveInfinity"/>.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        public static Guard<double> NotSpecialValue(this Guard<double> guard)
        {
            if (guard.Value.IsSpecialValue())
            {
                guard.IsInRange(false, "Value cannot be NaN, NegativeInfinity, or PositiveInfinity.");
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that makes sure a value is equal to another one of its type.
        /// </summary>
        /// <typeparam name="T">The type of the value being compared.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="expected">The expected value - the guard fails if the value isn't equal to this value.</param>
        /// <param name="format">The message format to use when the expectation is violated.</param>
        /// <param name="args">Format arguments.</param>
        /// <returns>The value of the guard.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:OneOrMoreParametersOfPubliclyVisibleMethodAreNeverValidated", Justification = "JDoe 10/16/12 - Keep argument null checks in the primary usagees to avoid doing it twice.")]
        public static Guard<T> IsEqualTo<T>(this Guard<T> guard, T expected, string format, params object[] args)
        {
            // Object.Equals is null-safe: a null value equals a null expected value and fails
            // against anything else.
            if (!Object.Equals(guard.Value, expected))
            {
                guard.Satisfies(false, format, args);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="ArgumentOutOfRangeException"/> if the argument value is invalid according to an explicit validation expression.
        /// </summary>
        /// <typeparam name="T">The type of value being validated.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="isInRange">A condition that when <see langword="true"/> indicates the value is valid. If the parameter is false, an <see cref="ArgumentOutOfRangeException"/> exception is thrown with the <paramref name="format"/> and <paramref name="args"/> specified.</param>
        /// <param name="format">The format of the exception message.</param>
        /// <param name="args">The arguments for the <paramref name="format"/>.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:OneOrMoreParametersOfPubliclyVisibleMethodAreNeverValidated", Justification = "JDoe 10/16/12 - Keep argument null checks in the primary usagees to avoid doing it twice.")]
        public static Guard<T> IsInRange<T>(this Guard<T> guard, bool isInRange, string format, params object[] args)
        {
            if (!isInRange)
            {
                // Only parameter guards get ArgumentOutOfRangeException. Value guards fall through
                // to the default Satisfies exception with the same format and args.
                if (!guard.IsParam)
                {
                    return guard.Satisfies(false, format, args);
                }

                return guard.Satisfies(false, GuardExceptions.CreateArgumentOutOfRangeException, format, args);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws <see cref="InvalidEnumArgumentException"/> if the enumeration value is undefined according to <see cref="EnumUtility.IsDefined(Enum)"/>.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="Enum"/> value being validated.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="InvalidEnumArgumentException">If the guard specifies that the <paramref name="guard"/> fails.</exception>
        /// <seealso cref="EnumUtility.IsDefined(Enum)"/>
        public static Guard<T> EnumIsDefined<T>(this Guard<T> guard) where T : struct
        {
            // T is only constrained to struct, so a struct that is not an enum fails this cast
            // with InvalidCastException before the defined-value check runs.
            var enumeration = guard.Value.AssertType<Enum>();
            if (!EnumUtility.IsDefined(enumeration))
            {
                // A value guard's message includes the enum type and the undefined value. A
                // parameter guard's exception comes from CreateInvalidEnumArgumentException with a
                // single-space message.
                if (!guard.IsParam)
                {
                    return guard.Satisfies(false, "Undefined {0} enumeration value: {1}", typeof(T), guard.Value);
                }

                return guard.Satisfies(false, GuardExceptions.CreateInvalidEnumArgumentException, " ");
            }

            return guard;
        }

        /// <summary>
        /// Special case for validating the extended enum <see cref="DataInfrastructure.ScopeComparison"/>,
        /// as this guard supports <see cref="DataInfrastructure.ScopeComparison.UnsupportedInvalidComparison"/>
        /// as being defined but still invalid for this guard.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        public static Guard<DataInfrastructure.ScopeComparison> EnumIsDefined(this Guard<DataInfrastructure.ScopeComparison> guard)
        {
            switch (guard.Value)
            {
                // These four values are accepted directly. Every other value, including others the
                // enum defines, goes to the generic defined-value check.
                case DataInfrastructure.ScopeComparison.Equals:
                case DataInfrastructure.ScopeComparison.Overlaps:
                case DataInfrastructure.ScopeComparison.Contains:
                case DataInfrastructure.ScopeComparison.ContainedBy:
                    // Expected types of comparisons.
                    break;
                // The explicit type argument is required. Without it, overload resolution prefers
                // this non-generic overload for a Guard of ScopeComparison, so the call would bind
                // back to this method and recurse without end.
                default:
                    // Other comparisons get the generic "not defined" guidance.
                    return guard.EnumIsDefined<DataInfrastructure.ScopeComparison>();
            }

            return guard;
        }

        /// <summary>
        /// Guard clause; raises an <see cref="FormatException"/> if the object was null
        /// indicating the result of a format was null (not a localizable message).
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="FormatException">If the <paramref name="guard"/> value is <see langword="null"/>.</exception>
        public static Guard<string> FormatSuccessful(this Guard<string> guard)
        {
            if (guard.Value == null)
            {
                // The exception is always a FormatException, whatever IsParam says, because
                // FormatSatisfies always uses CreateFormatException.
                guard.FormatSatisfies(false, "Format specifier was invalid.", NoFormatArgs);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause; raises an <see cref="FormatException"/> if the
        /// condition is false.
        /// </summary>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="condition">The condition that if false causes the exception.</param>
        /// <param name="format">The format for the message to be localized.</param>
        /// <param name="args">Arguments for populating the format string.</param>
        /// <returns>The value of the guard.</returns>
        /// <exception cref="FormatException">If the guard specifies that the <paramref name="guard"/> fails - which means the <paramref name="condition"/> is false.</exception>
        public static Guard<string> FormatSatisfies(this Guard<string> guard, bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                // The exception creator is fixed, so IsParam has no effect on the exception type
                // here.
                guard.Satisfies(false, GuardExceptions.CreateFormatException, format, args);
            }

            return guard;
        }

        /// <summary>
        /// Guard clause that throws a <see cref="FormatException"/> if parsing failed, meaning that
        /// either <see cref="Guard{T}.Value"/> was null and the sourceValue string was not, or
        /// that <see cref="Guard{T}.Value"/> was an invalid string that didn't parse.
        /// </summary>
        /// <typeparam name="T">The type the guard is checking has a parsed form, but has parsed the string to null because it has failed parsing.</typeparam>
        /// <param name="guard">The guard state, which indicates the type of exception to throw with any message.</param>
        /// <param name="sourceValue">The string that was originally parsed from for error reporting purposes.</param>
        /// <param name="targetType">The type that was originally parsed from for error reporting purposes.</param>
        /// <returns>The value of the guard.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails", Justification = "JDoe 11/10/2011 - It's not re-throw, it's a new exception. This could be done better though!")]
        [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "KRoe 10/15/12 - Constructor needed for computing tuple cache")]
        [SuppressMessage("Microsoft.Design", "CA1062:OneOrMoreParametersOfPubliclyVisibleMethodAreNeverValidated", Justification = "guard validation doesn't exist for internal methods")]
        public static Guard<T> ParseSuccessful<T>(this Guard<T> guard, string sourceValue, Type targetType)
        {
            // Null == couldn't parse value.
            if (guard.Value == null)
            {
                // For a non-nullable value type T the null comparison is always false, so only
                // reference types and Nullable types can fail here. The failure goes through a new
                // parameter guard on sourceValue named "value". The exception is therefore a
                // FormatException that reports that name and the source string, not this guard's
                // name.
                GuardParam(sourceValue, "value").FormatSatisfies(
                    false,
                    "Could not convert string value '{0}' to an instance of {1}.",
                    sourceValue,
                    targetType);
            }

            return guard;
        }

        #endregion

        /// <summary>
        /// The name of the value to use in diagnostic messages.
        /// </summary>
        private const string ParameterName = "condition";

        /// <summary>
        /// Text to write when an object fails a null-reference check.
        /// </summary>
        private const string NullText = "<null>";

        /// <summary>
        /// Cached tuple of 'no additional contextual information' for common assertions.
        /// </summary>
        private static readonly string[] NoArgs = EnumerableExtensions.EmptyArray<string>();

        /// <summary>
        /// Cached tuple of 'no arguments' to avoid allocations.
        /// </summary>
        private static readonly object[] NoFormatArgs = EnumerableExtensions.EmptyArray<object>();
    }
}
