using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Text;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CommonExtensions
    {
        #region IAs

        /// <summary>
        /// Only the sign bit is set in this value, which is the bit pattern of a negative-zero
        /// double.
        /// </summary>
        const long LargestLowerBitsDouble = long.MinValue;

        /// <summary>
        /// Returns true if the specified object is non-null and is of type <typeparam name="T"/>.
        /// </summary>
        public static bool Is<T>(this object item)
        {
            // The object's runtime type is tested, so a null item is never considered to be of any
            // type.
            return item != null && item.GetType().IsAssignableTo<T>();
        }

        /// <summary>
        /// Returns true if the specified type is non-null and assignable to type <typeparam name="T"/>.
        /// </summary>
        public static bool IsAssignableTo<T>(this Type type)
        {
            return type.IsAssignableTo(typeof(T));
        }

        /// <summary>
        /// Returns true if the specified type is non-null and assignable to the desired type.
        /// </summary>
        public static bool IsAssignableTo(this Type type, Type desired)
        {
            // A null type is treated as not assignable rather than passed on.
            if (type == null)
                return false;

            // Portable equivalents of Type.IsAssignableFrom, IsSubclassOf, and IsInstanceOfType
            return desired.GetTypeInfo().IsAssignableFrom(type.GetTypeInfo());
        }
        
        /// <summary>
        /// Returns all of the custom attributes of the specified type on this member.
        /// </summary>
        public static TAttribute[] GetCustomAttributes<TAttribute>(MemberInfo member, bool inherit) where TAttribute : Attribute
        {
            // This cast is safe because we're retrieving based on the attribute type.
            return (TAttribute[])member.GetCustomAttributes(typeof(TAttribute), inherit);
        }

        /// <summary>
        /// Returns all of the custom attributes of the specified type on this assembly.
        /// </summary>
        public static TAttribute[] GetCustomAttributes<TAttribute>(Assembly assembly) where TAttribute : Attribute
        {
            // This cast is safe because we're retrieving based on the attribute type.
            return (TAttribute[])assembly.GetCustomAttributes(typeof(TAttribute), false);
        }

        /// <summary>
        /// Returns a service of the specified type.
        /// </summary>
        public static TService GetService<TService>(this IServiceProvider serviceProvider) where TService : class
        {
            object service = serviceProvider.GetService(typeof(TService));
            // Since we are asking for this type, it must either be null or the correct type.
            return Validation.AssertTypeOrNull<TService>(service);
        }
        #endregion

        /// <summary>
        /// Executes the specified action if item is not null.
        /// </summary>
        public static void IfNotNull<T>(this T item, Action<T> action) where T : class
        {
            // action is never invoked with null.
            if (item != null)
                action(item);
        }

        /// <summary>
        /// Applies a transform function if item is not null.
        /// Returns the default value of result type if item is null.        
        /// </summary>
        public static TResult GetValueOrDefault<TItem, TResult>(this TItem item, Func<TItem, TResult> operation) where TItem : class
        {
            // operation is called only for a non-null item.
            if (item == null)
                return default(TResult);
            
            return operation(item);
        }
        
        /// <summary>
        /// Applies a transform function if item is not null. Returns the specified default value if item is null.        
        /// </summary>
        public static TResult GetValueOrDefault<TItem, TResult>(this TItem item, Func<TItem, TResult> operation, TResult defaultValue) where TItem : class where TResult : struct
        {
            // The fallback is returned without calling operation, so operation never receives
            // null.
            if (item == null)
                return defaultValue;
            
            return operation(item);
        }

        /// <summary>
        /// Performs an atomic update on the given target by creating a copy of the target, modifying it, and
        /// committing it back atomically. The update is performed via the update delegate that returns a new
        /// version of the target. If the update fails, the entire operation will retry until it succeeds.
        ///
        /// <para/> Note that the update function may be called more than once if the commit fails, so the function
        /// must be idempotent and not rely upon anything but its explicit parameters (i.e. do not perform state changes
        /// on an object and return it; it will remain changed during retry and likely cause significant problems). If
        /// no change is necessary, returning null from the update function ends the operation and returns false.
        /// </summary>
        internal static bool AtomicUpdate<T, S>(ref T target, S state, Func<T, S, T> update) where T : class
        {
            // Loops until update returns null or its result is committed without interference.
            while (true)
            {
                // Create our copy
                T currentValue = target;
                // Update the copy
                T newValue = update(currentValue, state);
                // If the updated copy is null (no changes)
                // or we successfully commit the update (no interruptions) then we're finished
                if (newValue == null || Interlocked.CompareExchange(ref target, newValue, currentValue) == currentValue)
                    return newValue != null;
            }
        }

        /// <summary>
        /// Returns if the value is the result of overflow or divide-by-zero in floating point arithmetic. 
        /// </summary>
        public static bool IsSpecialValue(this double value)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            // Masking with long.MaxValue keeps every bit except the sign bit.
            bits &= long.MaxValue;
            // Clearing the sign bit lets one threshold test cover both signs. Every value at or
            // above this bit pattern counts as special, so the order of the steps matters.
            return bits >= 9218868437227405312L;
        }
        
        /// <summary>
        /// Returns if the value is the result of overflow or divide-by-zero in floating point arithmetic. 
        /// </summary>
        public static bool IsSpecialValue(this float value)
        {
            return Single.IsInfinity(value) || Single.IsNaN(value);
        }
        
        /// <summary>
        /// Returns if the value is negative zero.
        /// </summary>
        public static bool IsNegativeZero(this double value)
        {
            // Negative zero compares equal to 0.0 with ==, so only its bit pattern tells it apart.
            return BitConverter.DoubleToInt64Bits(value) == LargestLowerBitsDouble;
        }
        
        /// <summary>
        /// Returns if the value is negative zero.
        /// </summary>
        public static bool IsNegativeZero(this float value)
        {
            // The float widens to double first, and widening keeps the sign of zero, so the double
            // pattern applies.
            return BitConverter.DoubleToInt64Bits(value) == LargestLowerBitsDouble;
        }

        /// <summary>
        /// Compares this value with the specified comparand using ordinal comparison ignoring the case.
        /// </summary>
        public static bool OrdinalEqual(this string value, string comparand) { return OrdinalEqual(value, comparand, true); }
        /// <summary>
        /// Compares this value with the specified comparand using ordinal comparison.
        /// The case is ignored if ignoreCase is true.
        /// </summary>
        public static bool OrdinalEqual(this string value, string comparand, bool ignoreCase)
        {
            StringComparison comparison = GetComparison(ignoreCase);
            // string.Compare accepts null on either side: two nulls are equal, and null is not
            // equal to any string.
            return string.Compare(value, comparand, comparison) == 0;
        }

        /// <summary>
        /// Determines whether the beginning of this string matches the argument using ordinal comparison.
        /// The case is ignored if ignoreCase is true.
        /// </summary>
        public static bool OrdinalStartsWith(this string value, string start, bool ignoreCase = true)
        {
            StringComparison comparison = GetComparison(ignoreCase);
            // Unlike OrdinalEqual, this calls an instance method, so value must not be null.
            return value.StartsWith(start, comparison);
        }

        /// <summary>
        /// Determines whether the end of this string matches the argument using ordinal comparison.
        /// The case is ignored if ignoreCase is true.
        /// </summary>
        public static bool OrdinalEndsWith(this string value, string end, bool ignoreCase = true)
        {
            StringComparison comparison = GetComparison(ignoreCase);
            return value.EndsWith(end, comparison);
        }

        /// <summary>
        /// Formats this string with the specified arguments using the current culture.
        /// </summary>
        public static string FormatWithCurrentCulture(this string format, params object[] args)
        {
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, format, args); 
        }

        /// <summary>
        /// Transforms the specified <see cref="Type"/> into a displayable string.
        /// </summary>
        public static string GetDisplayName(this Type type)
        {
            // A null type returns null before the map is used.
            return type == null ? null : TypeDisplayName[type];
        }
        
        private static StringComparison GetComparison(bool ignoreCase)
        {
            return ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        }

        private static readonly LazyMap<Type, string> TypeDisplayName = new LazyMap<Type, string>(CreateDisplayName);
        
        private static string CreateDisplayName(Type type)
        {
            StringBuilder sb = new StringBuilder();
            AppendTypeName(sb, type, null);
            return sb.ToString();
        }
        
        internal static StringBuilder AppendTypeName(this StringBuilder sb, Type type, IList<Type> typeArguments = null)
        {
            // The type must not be null. Arrays are handled first so the element type is named and
            // the brackets follow it.
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                var rank = type.GetArrayRank();
                AppendTypeName(sb, elementType, null);
                sb.Append('[');
                // A rank-n array gets n-1 commas: rank 1 gives "[]" and rank 2 gives "[,]". Jagged
                // arrays recurse through the element type, giving "Int32[][]".
                sb.Append(',', rank - 1);
                sb.Append(']');
            }
            else
            {
                var name = type.Name;
                // The arity suffix starts at the last backtick, so "List`1" is written as "List".
                // Names without a backtick are kept whole.
                var tickIndex = name.LastIndexOf('`');
                var outerTypeLength = tickIndex < 0 ? name.Length : tickIndex;
                sb.Append(type.Name, 0, outerTypeLength);
                
                // Arguments passed in by the caller replace the type's own generic arguments.
                var actualTypeArgs = typeArguments ?? type.GetTypeInfo().GetGenericArguments();
                MapToArguments(sb, actualTypeArgs);
            }
            return sb;
        }
        
        private static void MapToArguments(StringBuilder sb, IList<Type> typeArguments)
        {
            if (typeArguments.Count > 0)
            {
                sb.Append('<');
                foreach (var argument in typeArguments)
                    AppendTypeName(sb, argument, null).Append(',');

                // Each argument is followed by a comma, so the last comma is overwritten with '>'.
                // For example, Dictionary`2 with String and Int32 gives
                // "Dictionary<String,Int32>". An empty list appends nothing at all.
                sb[sb.Length - 1] = '>';
            }
        }
    }
}
