using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Security;

namespace NationalInstruments.Internal
{
	internal class WaveformTimingConverter : TypeConverter
	{
		#region Constants
		const string RegularPrefix = "Regular";
		const string NonePrefix = "None";
		#endregion

		#region Methods

		// TypeConverter overrides

		// Can convert from a string to at least one type
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
		/// <param name="sourceType">A <see cref="T:System.Type"></see> that represents the type you want to convert from.</param>
		/// <returns>
		/// true if this converter can perform the conversion; otherwise, false.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof (string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
		/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"></see> to use as the current culture.</param>
		/// <param name="value">The <see cref="T:System.Object"></see> to convert.</param>
		/// <returns>
		/// An <see cref="T:System.Object"></see> that represents the converted value.
		/// </returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string && CanConvertFrom(context, value.GetType()))
			{
				string stringValue = value as string;
				return ConvertValueFromString(context, culture, stringValue);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
		/// <param name="destinationType">A <see cref="T:System.Type"></see> that represents the type you want to convert to.</param>
		/// <returns>
		/// true if this converter can perform the conversion; otherwise, false.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
		/// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The <see cref="T:System.Object"></see> to convert.</param>
		/// <param name="destinationType">The <see cref="T:System.Type"></see> to convert the value parameter to.</param>
		/// <returns>
		/// An <see cref="T:System.Object"></see> that represents the converted value.
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null && CanConvertTo(context, destinationType))
			{
				WaveformTiming timing = (WaveformTiming)value;

				if (destinationType == typeof(string))
					return ConvertValueToString(context, culture, timing);

				if (destinationType == typeof(InstanceDescriptor))
					return GetInstanceDescriptor(timing);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		#endregion	// Methods

		#region Support for ConvertTo(InstanceDescriptor)
		[SecurityCritical]
		protected InstanceDescriptor CreateStaticMethodDescriptor(string methodName, Type[] parameterTypes, object[] parameters)
		{
			MethodInfo method = ReflectionCompatibility.GetMethod(typeof(WaveformTiming), methodName, parameterTypes, Accessibility.Public, Scope.Static);
			return new InstanceDescriptor(method, parameters, true);
		}

		[SecuritySafeCritical]
		private InstanceDescriptor GetInstanceDescriptor(WaveformTiming timing)
		{
			InstanceDescriptor descriptor = null;

			if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Regular)
			{
				if (timing.HasTimeStamp)
				{
					if (timing.TimeOffset != TimeSpan.Zero)
					{
						Type[] types = { typeof(TimeSpan), typeof(DateTime), typeof(TimeSpan) };
						object[] values = { timing.SampleInterval, timing.TimeStamp, timing.TimeOffset };
						descriptor = CreateStaticMethodDescriptor("CreateWithRegularInterval", types, values);
					}
					else
					{
						Type[] types = { typeof(TimeSpan), typeof(DateTime) };
						object[] values = { timing.SampleInterval, timing.TimeStamp };
						descriptor = CreateStaticMethodDescriptor("CreateWithRegularInterval", types, values);
					}
				}
				else
				{
					if (timing.TimeOffset != TimeSpan.Zero)
					{
						Type[] types = { typeof(TimeSpan), typeof(TimeSpan) };
						object[] values = { timing.SampleInterval, timing.TimeOffset };
						descriptor = CreateStaticMethodDescriptor("CreateWithRegularInterval", types, values);
					}
					else
					{
						Type[] types = { typeof(TimeSpan) };
						object[] values = { timing.SampleInterval };
						descriptor = CreateStaticMethodDescriptor("CreateWithRegularInterval", types, values);
					}
				}
			}
			else if (timing.SampleIntervalMode == WaveformSampleIntervalMode.None)
			{
				if (timing.HasTimeStamp)
				{
					if (timing.TimeOffset != TimeSpan.Zero)
					{
						Type[] types = { typeof(DateTime), typeof(TimeSpan) };
						object[] values = { timing.TimeStamp, timing.TimeOffset };
						descriptor = CreateStaticMethodDescriptor("CreateWithNoInterval", types, values);
					}
					else
					{
						Type[] types = { typeof(DateTime) };
						object[] values = { timing.TimeStamp };
						descriptor = CreateStaticMethodDescriptor("CreateWithNoInterval", types, values);
					}
				}
				else
				{
					Type[] types = { typeof(TimeSpan) };
					object[] values = { timing.TimeOffset };
					descriptor = CreateStaticMethodDescriptor("CreateWithNoInterval", types, values);
				}
			}

			return descriptor;
		}
		#endregion


		#region Support for ConvertFrom(string)
		private WaveformTiming ConvertValueFromString(ITypeDescriptorContext context, CultureInfo culture, string value)
		{
			TypeConverter timeSpanConverter = TypeDescriptor.GetConverter(typeof(TimeSpan));
			TypeConverter dateTimeConverter = TypeDescriptor.GetConverter(typeof(DateTime));

			WaveformTiming timing = null;
			Match m = Regex.Match(value, @"^(\w+):\s*(.*)");

			if (m.Success && m.Groups.Count == 3)
			{
				string mode = m.Groups[1].Value;
				string args = m.Groups[2].Value;

				// retrieve the list seperator appropriate for the specified culture
				String listSeparator = ConversionUtility.GetListSeparator(culture);

				// perform the split based on the list seperator, skipping blank spaces after the list separator
				string[] parameters = Regex.Split(args, listSeparator + @"\s*");

				if (mode == RegularPrefix && parameters.Length > 0)
				{
					TimeSpan interval =
						(TimeSpan)timeSpanConverter.ConvertFromString(context, culture, parameters[0]);

					if (parameters.Length == 3)
					{
						DateTime timestamp =
							(DateTime)dateTimeConverter.ConvertFromString(context, culture, parameters[1]);
						TimeSpan offset =
							(TimeSpan)timeSpanConverter.ConvertFromString(context, culture, parameters[2]);

						timing = WaveformTiming.CreateWithRegularInterval(interval, timestamp, offset);
					}
					else if (parameters.Length == 2)
					{
						TimeSpan offset;
						try
						{
							offset = (TimeSpan)timeSpanConverter.ConvertFromString(context, culture, parameters[1]);
						}
						catch
						{
							DateTime timestamp = (DateTime)dateTimeConverter.ConvertFromString(context, culture, parameters[1]);
							return WaveformTiming.CreateWithRegularInterval(interval, timestamp);
						}

						timing = WaveformTiming.CreateWithRegularInterval(interval, offset);
					}
					else if (parameters.Length == 1)
						timing = WaveformTiming.CreateWithRegularInterval(interval);
				}
				else if (mode == NonePrefix && parameters.Length > 0)
				{
					if (parameters.Length == 2)
					{
						DateTime timestamp = (DateTime)dateTimeConverter.ConvertFromString(context, culture, parameters[0]);
						TimeSpan offset = (TimeSpan)timeSpanConverter.ConvertFromString(context, culture, parameters[1]);
						timing = WaveformTiming.CreateWithNoInterval(timestamp, offset);
					}
					if (parameters.Length == 1)
					{
						TimeSpan offset;
						try
						{
							offset = (TimeSpan) timeSpanConverter.ConvertFromString(context, culture, parameters[0]);
						}
						catch
						{
							DateTime timestamp = (DateTime) dateTimeConverter.ConvertFromString(context, culture, parameters[0]);
							return WaveformTiming.CreateWithNoInterval(timestamp);
						}


						timing = WaveformTiming.CreateWithNoInterval(offset);
					}
				}
			}

			if (timing == null)
				throw this.GetConvertFromException(value);

			return timing;
		}

		#endregion

		#region Support for ConvertTo(string)
		private static string ConvertValueToString(ITypeDescriptorContext context, CultureInfo culture, WaveformTiming timing)
		{
			TypeConverter timeSpanConverter = TypeDescriptor.GetConverter(typeof(TimeSpan));
			TypeConverter dateTimeConverter = TypeDescriptor.GetConverter(typeof(DateTime));

			string value = null;
			// retrieve the list seperator appropriate for the specified culture
			string listSeparator = ConversionUtility.GetListSeparator(culture);
			string offsetString = timeSpanConverter.ConvertToString(context, culture, timing.TimeOffset);

			if (timing.SampleIntervalMode == WaveformSampleIntervalMode.Regular)
			{
				string interval = timeSpanConverter.ConvertToString(context, culture, timing.SampleInterval);
				if (timing.HasTimeStamp)
				{
					string timestamp = dateTimeConverter.ConvertToString(context, culture, timing.TimeStamp);

					if (timing.TimeOffset != TimeSpan.Zero)
						value = String.Format(culture, "{0}: {1}{2} {3}{4} {5}", RegularPrefix, interval, listSeparator, timestamp, listSeparator, offsetString);
					else
						value = String.Format(culture, "{0}: {1}{2} {3}", RegularPrefix, interval, listSeparator, timestamp);
				}
				else
				{
					if (timing.TimeOffset != TimeSpan.Zero)
						value = String.Format(culture, "{0}: {1}{2} {3}", RegularPrefix, interval, listSeparator, offsetString);
					else
						value = String.Format(culture, "{0}: {1}", RegularPrefix, interval);
				}
			}
			else if (timing.SampleIntervalMode == WaveformSampleIntervalMode.None)
			{
				if (timing.HasTimeStamp)
				{
					string timestamp = dateTimeConverter.ConvertToString(context, culture, timing.TimeStamp);
					if (timing.TimeOffset != TimeSpan.Zero)
						value = String.Format(culture, "{0}: {1}{2} {3}", NonePrefix, timestamp, listSeparator, offsetString);
					else
						value = String.Format(culture, "{0}: {1}", NonePrefix, timestamp);
				}
				else
				{
					value = String.Format(culture, "{0}: {1}", NonePrefix, offsetString);
				}
			}
			return value;
		}

		#endregion
	}
}
