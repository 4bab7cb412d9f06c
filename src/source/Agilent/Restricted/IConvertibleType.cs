/*
 * Lets an object report whether it can convert to a run-time Type, and then perform that
 * conversion.
 */
using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IConvertibleType
	{
		bool CanConvertTo(Type targetType);
		object ConvertTo(Type targetType);
	}
}
