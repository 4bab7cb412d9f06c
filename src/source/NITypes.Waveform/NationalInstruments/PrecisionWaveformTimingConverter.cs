using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Security;

namespace NationalInstruments.Internal
{
	internal class PrecisionWaveformTimingConverter : TypeConverter
	{
		#region Constants
		const string RegularPrefix = "Regular";
		const string NonePrefix = "None";

		const string RegularInterval = "CreateWithRegularInterval";
		const string NoInterval = "CreateWithNoInterval";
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
				PrecisionWaveformTiming timing = (PrecisionWaveformTiming)value;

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
		protected static InstanceDescriptor CreateStaticMethodDescriptor(string methodName, Type[] parameterTypes, object[] parameters)
		{
			MethodInfo method = ReflectionCompatibility.GetMethod(typeof(PrecisionWaveformTiming), methodName, parameterTypes, Accessibility.Public, Scope.Static);
			return new InstanceDescriptor(method, parameters, true);
		}

[SecuritySafeCritical]
		private static InstanceDescriptor GetInstanceDescriptor(PrecisionWaveformTiming timing)
		{
			InstanceDescriptor descriptor = null;

			switch (timing.SampleIntervalMode)
			{
				case WaveformSampleIntervalMode.Regular:
					if (timing.HasTimeStamp)
					{
						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
						{
							Type[] types = { typeof(PrecisionTimeSpan), typeof(PrecisionDateTime), typeof(PrecisionTimeSpan) };
							object[] values = { timing.SampleInterval, timing.TimeStamp, timing.TimeOffset };
							descriptor = CreateStaticMethodDescriptor(RegularInterval, types, values);
						}
						else
						{
							Type[] types = { typeof(PrecisionTimeSpan), typeof(PrecisionDateTime) };
							object[] values = { timing.SampleInterval, timing.TimeStamp };
							descriptor = CreateStaticMethodDescriptor(RegularInterval, types, values);
						}
					}
					else
					{
						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
						{
							Type[] types = { typeof(PrecisionTimeSpan), typeof(PrecisionTimeSpan) };
							object[] values = { timing.SampleInterval, timing.TimeOffset };
							descriptor = CreateStaticMethodDescriptor(RegularInterval, types, values);
						}
						else
						{
							Type[] types = { typeof(PrecisionTimeSpan) };
							object[] values = { timing.SampleInterval };
							descriptor = CreateStaticMethodDescriptor(RegularInterval, types, values);
						}
					}
					break;
				case WaveformSampleIntervalMode.None:
					if (timing.HasTimeStamp)
					{
						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
						{
							Type[] types = { typeof(PrecisionDateTime), typeof(PrecisionTimeSpan) };
							object[] values = { timing.TimeStamp, timing.TimeOffset };
							descriptor = CreateStaticMethodDescriptor(NoInterval, types, values);
						}
						else
						{
							Type[] types = { typeof(PrecisionDateTime) };
							object[] values = { timing.TimeStamp };
							descriptor = CreateStaticMethodDescriptor(NoInterval, types, values);
						}
					}
					else
					{
						Type[] types = { typeof(PrecisionTimeSpan) };
						object[] values = { timing.TimeOffset };
						descriptor = CreateStaticMethodDescriptor(NoInterval, types, values);
					}
					break;
			}

			return descriptor;
		}
		#endregion

		#region Support for ConvertFrom(string)
		private PrecisionWaveformTiming ConvertValueFromString(ITypeDescriptorContext context, CultureInfo culture, string value)
		{
			TypeConverter strictTimeSpanConverter = TypeDescriptor.GetConverter(typeof(PrecisionTimeSpan));
			TypeConverter strictDateTimeConverter = TypeDescriptor.GetConverter(typeof(PrecisionDateTime));
			TypeConverter timeSpanConverter = TypeDescriptor.GetConverter(typeof(TimeSpan));
			TypeConverter dateTimeConverter = TypeDescriptor.GetConverter(typeof(DateTime));

			PrecisionWaveformTiming timing = null;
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
					PrecisionTimeSpan interval =
						ParsePrecisionTimeSpan(strictTimeSpanConverter, timeSpanConverter, context, culture, parameters[0]);

					if (parameters.Length == 3)
					{
						PrecisionDateTime timestamp =
							ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture, parameters[1]);
						PrecisionTimeSpan offset =
							ParsePrecisionTimeSpan(strictTimeSpanConverter, timeSpanConverter, context, culture, parameters[2]);

						timing = PrecisionWaveformTiming.CreateWithRegularInterval(interval, timestamp, offset);
					}
					else if (parameters.Length == 2)
					{
						try
						{
							PrecisionTimeSpan offset = ParsePrecisionTimeSpan(strictTimeSpanConverter, timeSpanConverter, context, culture, parameters[1]);
							timing = PrecisionWaveformTiming.CreateWithRegularInterval(interval, offset);
						}
						catch (FormatException)
						{
							PrecisionDateTime timestamp =
								ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture,
													   parameters[1]);
							timing = PrecisionWaveformTiming.CreateWithRegularInterval(interval, timestamp);
						}
					}
					else if (parameters.Length == 1)
						timing = PrecisionWaveformTiming.CreateWithRegularInterval(interval);
				}
				else if (mode == NonePrefix && parameters.Length > 0)
				{
					if (parameters.Length == 2)
					{
						PrecisionDateTime timestamp = ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture, parameters[0]);
						PrecisionTimeSpan offset = ParsePrecisionTimeSpan(strictTimeSpanConverter, timeSpanConverter, context, culture, parameters[1]);
						timing = PrecisionWaveformTiming.CreateWithNoInterval(timestamp, offset);
					}
					else if(parameters.Length == 1)
					{
						try
						{
							var offset = ParsePrecisionTimeSpan(strictTimeSpanConverter, timeSpanConverter, context, culture, parameters[0]);
							timing = PrecisionWaveformTiming.CreateWithNoInterval(offset);
						}
						catch (NotSupportedException)
						{
							PrecisionDateTime timestamp = ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture, parameters[0]);
							timing = PrecisionWaveformTiming.CreateWithNoInterval(timestamp);
						}
						catch (ArgumentException)
						{
							PrecisionDateTime timestamp = ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture, parameters[0]);
							timing = PrecisionWaveformTiming.CreateWithNoInterval(timestamp);
						}
						catch (FormatException)
						{
							PrecisionDateTime timestamp = ParsePrecisionDateTime(strictDateTimeConverter, dateTimeConverter, context, culture, parameters[0]);
							timing = PrecisionWaveformTiming.CreateWithNoInterval(timestamp);
						}

					}
				}
			}

			if (timing == null)
				throw this.GetConvertFromException(value);

			return timing;
		}

		private static PrecisionTimeSpan ParsePrecisionTimeSpan(
			TypeConverter precisionTimeSpanConverter,
			TypeConverter timeSpanConverter,
			ITypeDescriptorContext context,
			CultureInfo culture,
			string parameter)
		{
			// It's important to call the regular .net TimeSpan converter when the precision one fails, because it
			// will throw an appropriate exception if the string can't be converted.
			// If the exception of the conversion to PrecisionTimeSpan surfaced, it would erroneously have
			// an InnerException telling us that we can't convert it to a regular TimeSpan, which
			// is not the error we want to propagate up.
			try
			{
				object offsetObject = precisionTimeSpanConverter.ConvertFromString(context, culture, parameter);
				return (PrecisionTimeSpan)offsetObject;
			}
			catch (Exception)
			{
				timeSpanConverter.ConvertFromString(context, culture, parameter);
				throw;
			}
		}

		private static PrecisionDateTime ParsePrecisionDateTime(
			TypeConverter precisionDateTimeConverter,
			TypeConverter dateTimeConverter,
			ITypeDescriptorContext context,
			CultureInfo culture,
			string parameter)
		{
			// See ParsePrecisionTimeSpan for why we call the regular converter when the precision one fails
			try
			{
				object timestampObject = precisionDateTimeConverter.ConvertFromString(context, culture, parameter);
				return (PrecisionDateTime)timestampObject;
			}
			catch (Exception)
			{
				dateTimeConverter.ConvertFromString(context, culture, parameter);
				throw;
			}
		}
		#endregion

		#region Support for ConvertTo(string)
		private static string ConvertValueToString(ITypeDescriptorContext context, CultureInfo culture, PrecisionWaveformTiming timing)
		{
			TypeConverter precisionTimeSpanConverter = TypeDescriptor.GetConverter(typeof(PrecisionTimeSpan));
			TypeConverter precisionDateTimeConverter = TypeDescriptor.GetConverter(typeof(PrecisionDateTime));

			string value = null;
			// retrieve the list seperator appropriate for the specified culture
			string listSeparator = ConversionUtility.GetListSeparator(culture);
			string offsetString = precisionTimeSpanConverter.ConvertToString(context, culture, timing.TimeOffset);

			switch (timing.SampleIntervalMode)
			{
				case WaveformSampleIntervalMode.Regular:
					string interval = precisionTimeSpanConverter.ConvertToString(context, culture, timing.SampleInterval);
					if (timing.HasTimeStamp)
					{
						string timestamp = precisionDateTimeConverter.ConvertToString(context, culture, timing.TimeStamp);

						// Strip off any trailing culture info in the general local time.
						// If we don't strip it off, we end up failing the convert on the way back in, because PrecisionDateTime.Parse
						// calls SetStringWithTimeSystem, which warns if System.TimeSystems.LocalTime is applied multiple times.
						// I could decompose the timestamp and recompose it using epoch and tickCount, but this is much easier.
						// See MakeParsableTimestampFromLocalTime2.
						int x = timestamp.IndexOf(' ');
						if (x >= 0 && x < timestamp.Length)
							timestamp = timestamp.Remove(x, timestamp.Length - x);


						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
							value = String.Format(culture, "{0}: {1}{2} {3}{4} {5}", RegularPrefix, interval, listSeparator, timestamp, listSeparator, offsetString);
						else
							value = String.Format(culture, "{0}: {1}{2} {3}", RegularPrefix, interval, listSeparator, timestamp);
					}
					else
					{
						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
							value = String.Format(culture, "{0}: {1}{2} {3}", RegularPrefix, interval, listSeparator, offsetString);
						else
							value = String.Format(culture, "{0}: {1}", RegularPrefix, interval);
					}
					break;
				case WaveformSampleIntervalMode.None:
					if (timing.HasTimeStamp)
					{
						string timestamp = precisionDateTimeConverter.ConvertToString(context, culture, timing.TimeStamp);

						// Strip off any trailing culture info in the general local time.
						// If we don't strip it off, we end up failing the convert on the way back in, because PrecisionDateTime.Parse
						// calls SetStringWithTimeSystem, which warns if System.TimeSystems.LocalTime is applied multiple times.
						// I could decompose the timestamp and recompose it using epoch and tickCount, but this is much easier.
						// See MakeParsableTimestampFromLocalTime2.
						int x = timestamp.IndexOf(' ');
						if (x >= 0 && x < timestamp.Length)
							timestamp = timestamp.Remove(x, timestamp.Length - x);

						if (timing.TimeOffset != PrecisionTimeSpan.Zero)
							value = String.Format(culture, "{0}: {1}{2} {3}", NonePrefix, timestamp, listSeparator, offsetString);
						else
							value = String.Format(culture, "{0}: {1}", NonePrefix, timestamp);
					}
					else
					{
						value = String.Format(culture, "{0}: {1}", NonePrefix, offsetString);
					}
					break;
			}

			return value;
		}

		#endregion
	}
}
