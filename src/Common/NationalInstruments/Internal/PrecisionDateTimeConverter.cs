/*
 * Lets the ComponentModel type-conversion system turn a PrecisionDateTime into and out of strings,
 * doubles and DateTime values, and describe it as a (long, ulong) constructor call for designer
 * code serialization. ConvertFrom and ConvertTo first ask their CanConvert partner, then pick a
 * private static helper by type; anything unhandled falls through to the TypeConverter base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Security; 

namespace NationalInstruments.Internal
{
	internal class PrecisionDateTimeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) ||
				sourceType == typeof(double) ||
				sourceType == typeof(System.DateTime) ||
				base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) ||
				destinationType == typeof(string) ||
				destinationType == typeof(double) ||
				destinationType == typeof(System.DateTime) ||
				base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			// A null value, or a type CanConvertFrom rejects, goes straight to the base; a type
			// only the base accepts passes this check but matches no branch, so it also reaches
			// the base call.
			if (value != null && CanConvertFrom(context, value.GetType()))
			{
				if (value is string)
					return ConvertValueFromString((string)value);
				else if (value is Double)
					return ConvertValueFromDouble((Double)value);
				else if (value is System.DateTime)
					return ConvertValueFromDateTime((System.DateTime)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

        [SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(value != null && CanConvertTo(context, destinationType))
			{
				// The cast throws InvalidCastException when value is not a PrecisionDateTime; no
				// branch here uses the culture argument.
				PrecisionDateTime timeSpan = (PrecisionDateTime)value;

				if (destinationType == typeof(string))
					return ConvertValueToString(timeSpan);
				else if (destinationType == typeof(double))
					return ConvertValueToDouble(timeSpan);
				else if (destinationType == typeof(System.DateTime))
					return ConvertValueToDateTime(timeSpan);
				else if (destinationType == typeof(InstanceDescriptor))
					return GetInstanceDescriptor(timeSpan);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

        [SecurityCritical]
		private static InstanceDescriptor GetInstanceDescriptor(PrecisionDateTime DateTime)
		{
			Type[] types = new Type[] {
				typeof(long),
				typeof(ulong),
			};

			object[] values = new object[] {
				DateTime.WholeSeconds,
				DateTime.FractionalSecondTicks,
			};

			// The descriptor names the public (long, ulong) constructor with whole seconds and
			// fractional ticks as arguments, and the true flag marks them as a complete
			// description of the value.
			ConstructorInfo ctor = System.Reflection.ReflectionCompatibility.GetConstructor(typeof(PrecisionDateTime), types, Accessibility.Public);
			return new InstanceDescriptor(ctor, values, true);
		}

		private static PrecisionDateTime ConvertValueFromString(string value)
		{
            return PrecisionDateTime.Parse(value);
		}

		private static PrecisionDateTime ConvertValueFromDouble(double value)
		{
			return new PrecisionDateTime(value);
		}
		private static PrecisionDateTime ConvertValueFromDateTime(System.DateTime value)
		{
			return PrecisionDateTime.FromDateTime(value);
		}

        // Converts the value to a string and cuts it off at the first space.
		private static string ConvertValueToString(PrecisionDateTime value)
		{
			// Formats with "o" under the invariant culture whatever culture the caller gave, then
			// drops everything from the first space on; a string with no space is kept whole.
			string retVal = value.ToString("o", CultureInfo.InvariantCulture);            
            int i = retVal.IndexOf(' ');
            if ((i >= 0) && (i < retVal.Length))
            {
                retVal = retVal.Remove(i, retVal.Length - i);
            }

			return retVal;
		}

		private static double ConvertValueToDouble(PrecisionDateTime value)
		{
			// The two parts are summed as a double, e.g. 5 whole seconds and 0.25 gives 5.25.
			return value.WholeSeconds + value.FractionalSeconds;
		}

		private static System.DateTime ConvertValueToDateTime(PrecisionDateTime value)
		{
			return value.ToDateTime();
		}
	}
}
