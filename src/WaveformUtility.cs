/*
 * Shared static checks for waveform code: the allowed element types for plain, complex and
 * spectrum samples, and argument validation for one- and two-dimensional arrays. It also tests
 * timestamp range and presence for waveform timing, and gives string access to extended property
 * dictionaries. The validation methods throw through the exception builders, while the type and
 * timing queries return booleans.
 */
using System;

namespace NationalInstruments.Internal
{
    internal static class WaveformUtility
    {
        private static readonly Type[] ValidSampleTypes = new Type[]
        {
            typeof(byte), typeof(sbyte), typeof(decimal), typeof(float), typeof(double),
            typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong)
        };

        private static readonly Type[] ValidComplexSampleTypes = new Type[]
        {
            typeof(ComplexDouble), typeof(ComplexInt16), typeof(ComplexSingle)
        };

        private static readonly Type[] ValidSpectrumSampleTypes = new Type[]
        {
            typeof(float), typeof(double)
        };

        /// <summary>
        /// Membership is by exact type identity, so a derived or nullable type such as int? is
        /// rejected.
        /// </summary>
        public static bool IsValidSampleType(Type sampleType) => Array.IndexOf(ValidSampleTypes, sampleType) >= 0;

        public static bool IsValidComplexSampleType(Type sampleComplexType) => Array.IndexOf(ValidComplexSampleTypes, sampleComplexType) >= 0;

        public static bool IsValidSpectrumSampleType(Type sampleSpectrumType) => Array.IndexOf(ValidSpectrumSampleTypes, sampleSpectrumType) >= 0;

        public static void VerifyArray1D(Array array)
        {
            if (array == null)
                throw NationalInstruments.Restricted.ExceptionBuilderBase.ArgumentNull("array");
            if (array.Rank != 1)
                throw NationalInstruments.Restricted.ExceptionBuilderBase.InvalidArgument("array", "Array must have a rank of one.");
        }

        public static void VerifyArray1DIsAssignable(Array array, Type type)
        {
            VerifyArray1D(array);
            var elementType = array.GetType().GetElementType();
            // The array's element type must accept the given type, so an object[] passes for int
            // while an int[] fails for object.
            if (!elementType.IsAssignableFrom(type))
                throw ExceptionBuilder.InvalidCast(elementType, type);
        }

        public static void VerifyArray2D(Array array)
        {
            if (array == null)
                throw NationalInstruments.Restricted.ExceptionBuilderBase.ArgumentNull("array");
            if (array.Rank != 2)
                throw NationalInstruments.Restricted.ExceptionBuilderBase.InvalidArgument("array");
        }

        public static bool AllTimeStampsValid(WaveformTiming timing, int sampleCount)
        {
            if (timing.HasTimeStamp && timing.SampleIntervalMode == WaveformSampleIntervalMode.Regular)
            {
                try
                {
                    // Zero or one sample gives zero intervals, so the last stamp is the start;
                    // 1000 samples give 999 intervals after the start.
                    int intervalCount = Math.Max(0, sampleCount - 1);
                    // Checked arithmetic turns a tick overflow into the catch below, and a sum
                    // past DateTime.MaxValue is rejected too; either case means some stamp cannot
                    // be represented.
                    long lastTicks = checked(timing.StartTime.Ticks + timing.SampleInterval.Ticks * intervalCount);
                    if (lastTicks > DateTime.MaxValue.Ticks)
                        return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            return true;
        }

        public static string GetExtendedStringProperty(ExtendedPropertyDictionary extendedProperties, string key)
        {
            var value = string.Empty;
            // A missing key or a non-string value yields the empty string rather than null or an
            // exception.
            if (extendedProperties.Contains(key) && extendedProperties[key] is string)
                value = (string)extendedProperties[key];
            return value;
        }

        public static void SetExtendedStringProperty(ExtendedPropertyDictionary extendedProperties, string key, string newValue, string defaultValue)
        {
            if (!(extendedProperties.Contains(key) && extendedProperties[key] is string))
                extendedProperties[key] = defaultValue;
            extendedProperties[key] = newValue;
        }

        public static bool HasTimeStamps(this WaveformTiming timing)
        {
            bool? hasTimeStamps = HasTimeStampsForMode(timing.SampleIntervalMode);
            if (!hasTimeStamps.HasValue)
            {
                // In Regular mode, stamps exist only when a timestamp is set and the interval is
                // nonzero.
                if (timing.HasTimeStamp)
                    return timing.SampleInterval != default(TimeSpan);
                return false;
            }
            return hasTimeStamps.GetValueOrDefault();
        }

        public static bool HasTimeStamps(this PrecisionWaveformTiming timing)
        {
            bool? hasTimeStamps = HasTimeStampsForMode(timing.SampleIntervalMode);
            if (!hasTimeStamps.HasValue)
            {
                // Same rule as the TimeSpan overload, with the zero test done on
                // PrecisionTimeSpan.
                if (timing.HasTimeStamp)
                    return timing.SampleInterval != default(PrecisionTimeSpan);
                return false;
            }
            return hasTimeStamps.GetValueOrDefault();
        }

        private static bool? HasTimeStampsForMode(WaveformSampleIntervalMode mode)
        {
            // Null defers the decision to the caller's timestamp and interval test; Irregular
            // always has stamps and every other mode has none.
            switch (mode)
            {
                case WaveformSampleIntervalMode.Regular:
                    return null;
                case WaveformSampleIntervalMode.Irregular:
                    return true;
                default:
                    return false;
            }
        }
    }
}
