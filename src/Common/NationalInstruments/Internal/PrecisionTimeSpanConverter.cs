/*
 * Lets the ComponentModel type-conversion system turn a PrecisionTimeSpan into and out of strings,
 * doubles and TimeSpan values, and describe it as a (long, ulong) constructor call for designer
 * serialization. Each Convert method checks its CanConvert partner, hands the value by type to a
 * stateless private helper, and otherwise falls back to the TypeConverter base. String conversions
 * pass the caller's culture on to parsing and formatting.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Security; 

namespace NationalInstruments.Internal
{
	internal class PrecisionTimeSpanConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) ||
				sourceType == typeof(double) ||
				sourceType == typeof(System.TimeSpan) ||
				base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			// A null value or a rejected type skips the branches; a type accepted only by the base
			// matches none of them either and also ends at the base call.
			if (value != null && CanConvertFrom(context, value.GetType()))
			{
				if (value is string)
					return ConvertValueFromString((string)value, culture);
				else if (value is Double)
					return ConvertValueFromDouble((Double)value);
				else if (value is System.TimeSpan)
					return ConvertValueFromTimeSpan((System.TimeSpan)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) ||
				destinationType == typeof(string) ||
				destinationType == typeof(double) ||
				destinationType == typeof(System.TimeSpan) ||
				base.CanConvertTo(context, destinationType);
		}

        [SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null && CanConvertTo(context, destinationType))
			{
				// The cast throws InvalidCastException when value is not a PrecisionTimeSpan.
				PrecisionTimeSpan timeSpan = (PrecisionTimeSpan)value;

				if (destinationType == typeof(string))
					return ConvertValueToString(timeSpan, culture);
				else if (destinationType == typeof(double))
					return ConvertValueToDouble(timeSpan);
				else if (destinationType == typeof(System.TimeSpan))
					return ConvertValueToTimeSpan(timeSpan);
				else if (destinationType == typeof(InstanceDescriptor))
					return GetInstanceDescriptor(timeSpan);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

        [SecurityCritical]
		private static InstanceDescriptor GetInstanceDescriptor(PrecisionTimeSpan timeSpan)
		{
			Type[] types = new Type[] {
				typeof(long),
				typeof(ulong),
			};

			object[] values = new object[] {
				timeSpan.WholeSeconds,
				timeSpan.FractionalSecondTicks,
			};

			// The descriptor points at the public (long, ulong) constructor, fed the whole seconds
			// and fractional ticks, so a serializer can rebuild the value from those two numbers
			// alone.
			ConstructorInfo ctor = System.Reflection.ReflectionCompatibility.GetConstructor(typeof(PrecisionTimeSpan), types, Accessibility.Public);
			return new InstanceDescriptor(ctor, values, true);
		}

		private static PrecisionTimeSpan ConvertValueFromString(string value, IFormatProvider formatProvider)
		{
            return PrecisionTimeSpan.Parse(value, formatProvider);
		}

		private static PrecisionTimeSpan ConvertValueFromDouble(double value)
		{
			return new PrecisionTimeSpan(value);
		}
		private static PrecisionTimeSpan ConvertValueFromTimeSpan(System.TimeSpan value)
		{
			return PrecisionTimeSpan.FromTimeSpan(value);
		}

		private static string ConvertValueToString(PrecisionTimeSpan value, IFormatProvider formatProvider)
		{
            // A null format string and the caller's culture, which may itself be null, go to
            // ToString unchanged.
            return value.ToString((string)null, formatProvider);            
		}

		private static double ConvertValueToDouble(PrecisionTimeSpan value)
		{
			// Summed as a double, so large whole-second counts lose the low digits of the
			// fraction.
			return value.WholeSeconds + value.FractionalSeconds;
		}

		private static System.TimeSpan ConvertValueToTimeSpan(PrecisionTimeSpan value)
		{
			return value.ToTimeSpan();
		}
	}
}
