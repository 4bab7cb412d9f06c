using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// Compensate for behavioral and syntactic differences between desktop and phone runtimes.
	/// </summary>
	internal static class RuntimeCompatibility
	{
		/// <summary>
		/// Replacement for Thread.CurrentThread.ManagedThreadId.
		/// </summary>
		internal static int CurrentThreadId
		{
			get { return Thread.CurrentThread.ManagedThreadId; }
		}

		/// <summary>
		/// Placeholder to indicate that code is functionally identical on all runtimes, but portable platform has
		/// a different method signature.
		/// </summary>
		internal const RegexOptions CompiledRegex = RegexOptions.Compiled;

		/// <summary>
		/// Extension method to be used instead of char.ToUpper, to provide binary compatibility.
		/// </summary>
		/// <param name="c">The character.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>Returns character converted to upper case.</returns>
		internal static char ToUpper( this char c, CultureInfo culture )
		{
			return char.ToUpper( c, culture );
		}

		/// <summary>
		/// Extension method to be used instead of string.Compare, to provide source compatibility.
		/// </summary>
		/// <param name="left">The left hand side of comparison.</param>
		/// <param name="leftIndex">The left index.</param>
		/// <param name="right">The right hand side of comparison.</param>
		/// <param name="rightIndex">Right index.</param>
		/// <param name="length">The length.</param>
		/// <param name="culture">The culture info to use for comparison.</param>
		/// <returns>Returns less than zero if string specified by left is less than that specified by right, zero
		/// if they are equal, and greater than zero, if string specified by left is greater than that specified
		/// by right.</returns>
		internal static int CompareSubstring( this string left, int leftIndex, string right, int rightIndex, int length, CultureInfo culture )
		{
			return string.Compare( left, leftIndex, right, rightIndex, length, culture, CompareOptions.None );
		}
	}
}
