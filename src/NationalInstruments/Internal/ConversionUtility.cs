using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace NationalInstruments.Internal
{
    /// <summary>
    /// String, conversion and hash code helpers shared by the parsers, the type converters and EnumObject.
    /// </summary>
    internal static class ConversionUtility
    {
        /// <summary>Gets the list separator of the culture that <paramref name="provider"/> names (the current culture if none).</summary>
        public static string GetListSeparator(IFormatProvider provider)
        {
            CultureInfo culture = provider as CultureInfo ?? CultureInfo.CurrentCulture;
            return culture.TextInfo.ListSeparator;
        }

        /// <summary>
        /// Splits <paramref name="value"/> at the first <paramref name="separator"/>. When the separator is not found,
        /// <paramref name="first"/> is the whole input, <paramref name="second"/> is empty and the result is false.
        /// </summary>
        public static bool Separate(this string value, string separator, out string first, out string second)
        {
            int index = value.IndexOf(separator, StringComparison.Ordinal);
            if (index < 0)
            {
                first = value;
                second = string.Empty;
                return false;
            }
            return Separate(value, index, separator.Length, out first, out second);
        }

        /// <summary>
        /// Splits <paramref name="value"/> around the <paramref name="length"/> characters at <paramref name="index"/>,
        /// which are dropped. When they do not lie inside the string, <paramref name="first"/> is the whole input.
        /// </summary>
        public static bool Separate(string value, int index, int length, out string first, out string second)
        {
            if (index < 0 || length < 0 || index + length > value.Length)
            {
                first = value;
                second = string.Empty;
                return false;
            }
            first = value.Substring(0, index);
            second = value.Substring(index + length);
            return true;
        }

        /// <summary>Removes every white-space character from <paramref name="value"/>.</summary>
        public static string RemoveWhitespace(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (!char.IsWhiteSpace(c))
                    builder.Append(c);
            }
            return builder.ToString();
        }

        public static T[] ToArray<T>(ReadOnlyCollection<T> collection)
        {
            var array = new T[collection.Count];
            collection.CopyTo(array, 0);
            return array;
        }

        /// <summary>Converts an invariant-culture string to <paramref name="type"/>; throws <see cref="FormatException"/> when it can't.</summary>
        public static object ConvertToType(string value, Type type)
        {
            try
            {
                if (type == typeof(string))
                    return value;
                if (type.IsEnum)
                    return Enum.Parse(type, value.Trim(), true);
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.Trim());
            }
            catch (FormatException)
            {
                throw;
            }
            catch (Exception e) when (value == null || e is ArgumentException || e is NotSupportedException || e is OverflowException || e.InnerException is FormatException || e.GetType() == typeof(Exception))
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid {1}.", value, type.Name), e);
            }
        }

        /// <summary>Converts <paramref name="value"/> (a <typeparamref name="T"/>, a string or another convertible value) to <typeparamref name="T"/>; throws <see cref="FormatException"/> when it can't.</summary>
        public static T ConvertToType<T>(object value)
        {
            if (value is T typed)
                return typed;
            if (value is string text)
                return (T)ConvertToType(text, typeof(T));
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is OverflowException)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' can't be converted to {1}.", value, typeof(T).Name), e);
            }
        }

        /// <summary>Gets the hash code of <paramref name="item"/>, 0 for null.</summary>
        public static int GetHashCode<T>(T item)
        {
            return item == null ? 0 : item.GetHashCode();
        }

        public static int CombineHashCodes(int first, int second)
        {
            return unchecked(((first << 5) + first) ^ second);
        }

        public static int CombineItemHashCodes<T1, T2>(T1 first, T2 second)
        {
            return CombineHashCodes(GetHashCode(first), GetHashCode(second));
        }

        /// <summary>Gets the run-time type of <paramref name="item"/>, null for null.</summary>
        public static Type GetType(object item)
        {
            return item?.GetType();
        }
    }
}
