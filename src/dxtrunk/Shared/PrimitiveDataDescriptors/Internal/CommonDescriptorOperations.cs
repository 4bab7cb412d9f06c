using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Class for commonly used methods by the DataDescriptors.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This class has lots of types and any operation that one desires to put in this class adds coupling.")]
    internal static class CommonDescriptorOperations
    {
        /// <summary>
        /// Name of the timing trait.
        /// </summary>
        public const string TimingName = "Timing";

        /// <summary>The maximum number of accurate digits for a 64-bit floating point number.</summary>
        public const int DoubleMaximumRoundDigits = 15;

        /// <summary>The maximum number of accurate digits for a 32-bit floating point number (float).</summary>
        public const int SingleMaximumRoundDigits = 8;

        /// <summary>
        /// Perform a divide operation, but return zero if there is a divide by zero error.
        /// </summary>
        /// <param name="value">The divident.</param>
        /// <param name="operand">The divisor.</param>
        /// <returns>Zero if operand is zero, value / operand if operand is not zero.</returns>
        public static double Ratio(this double value, double operand)
        {
            // A divisor of 0 or -0 gives 0 rather than infinity or NaN, so 0 / 0 is also 0. A NaN
            // divisor still gives NaN.
            return operand.Equals(0.0) ? 0.0 : value / operand;
        }

        /// <summary>
        /// Try to format negative zero. Note that the value parameter is accepts a double.
        /// This is to avoid type conversion bugs for passing in negative zero floats -5.960464E-08 (0x80000000)
        /// to a double. After we call value.ToString(format, provider), precision on floats is dropped
        /// and we see -5.960464E-08f.ToString("R", provider) as -5.96046E-08.
        /// </summary>
        /// <param name="value">The value to potentially be formatted.</param>
        /// <param name="format">The format in which to format the value.</param>
        /// <param name="formatProvider">The formatting provider.</param>
        /// <returns>"-0" if the value is negative zero, otherwise null.</returns>
        public static string TryFormatNegativeZero(this double value, string format, IFormatProvider formatProvider)
        {
            // Any other value returns null, which tells the caller to use its normal formatting.
            if (!value.IsNegativeZero())
                return null;

            // The sign comes from the provider's number format rather than a literal '-', so it
            // follows the culture.
            var numberFormat = ComplexParser.GetNumberFormat(formatProvider);
            return numberFormat.NegativeSign + value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Returns largest digit position of value.
        /// </summary>
        /// <param name="value">Value to get a largest digit position on.</param>
        /// <returns>integer power of ten that the digit is in.</returns>
        public static int GetLargestIntegralDigitPosition(this double value)
        {
            // Math.Sign throws ArithmeticException for NaN, so NaN gets sign 0 instead.
            var sign = double.IsNaN(value) ? 0 : Math.Sign(value);

            // For example, 345.6 truncates to 345, Log10 is about 2.54, adding one gives about
            // 3.54, and the result is 3; -345.6 gives -3. For a magnitude below 1 or for zero,
            // Log10(0) is negative infinity, so the product is infinite or NaN and the result
            // falls back to 0.
            var truncateValue = (value == 0) ? 0 : Truncate(Math.Abs(value));

            // Log10 returns the power in which 10 is raised to. Take the log10 of value for which
            // the digit is being found for and truncate. Then, add one to take it's order, as order
            // is simply one greater than where 10 is raised to.
            var valueDigitPosition = 1.0 + Math.Log10(truncateValue);
            var result = Truncate(sign * valueDigitPosition);
            // Infinite or NaN results, which come from zero, NaN or magnitudes below 1, map to 0.
            return (!result.IsSpecialValue()) ? (int)result : 0;
        }

        /// <summary>
        /// Returns largest fractional digit position of value.
        /// </summary>
        /// <param name="value">Value to get a largest digit position on.</param>
        /// <returns>integer power of ten that the digit is in to the right of the one's digit.</returns>
        public static int GetLargestFractionalDigitPosition(this double value)
        {
            // get the decimal places of value
            double decimalPlaces = Math.Abs(value) - Truncate(Math.Abs(value));

            // get the exponent of the significant digits
            double result = Math.Abs(Math.Log10(decimalPlaces));

            // round up to the next decimal digit place
            result = Math.Ceiling(result);

            // For example, 3.25 leaves 0.25, |Log10| is about 0.60 and the ceiling is 1; 0.05
            // gives 2. A whole number leaves 0, whose Log10 is negative infinity, so the result is
            // 0.
            return (!result.IsSpecialValue()) ? (int)result : 0;
        }

        /// <summary>
        /// Performs truncation on the given value.
        /// </summary>
        /// <param name="value">The value to truncate</param>
        /// <returns>The truncated value.</returns>
        public static double Truncate(this double value)
        {
            return Math.Truncate(value);
        }

        /// <summary>
        /// Gets the size, in bytes, of the given type if it is a primitive type.
        /// </summary>
        /// <param name="dataType">Data type to get size of.</param>
        /// <returns>The byte size of the data type or 0 if it is not a primitive type.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is a very straightforward method that just has many switched subelements.")]
        public static int GetPrimitiveByteSize(Type dataType)
        {
            // Non-primitive types such as decimal, string and enums map to Empty and give 0.
            // IntPtr and UIntPtr are primitive but their type code is Object, so they also give 0.
            return (dataType.IsPrimitive ? Type.GetTypeCode(dataType) : TypeCode.Empty) switch
            {
                TypeCode.Boolean => sizeof(Boolean),
                TypeCode.Char => sizeof(Char),
                TypeCode.SByte => sizeof(SByte),
                TypeCode.Byte => sizeof(Byte),
                TypeCode.Int16 => sizeof(Int16),
                TypeCode.UInt16 => sizeof(UInt16),
                TypeCode.Int32 => sizeof(Int32),
                TypeCode.UInt32 => sizeof(UInt32),
                TypeCode.Int64 => sizeof(Int64),
                TypeCode.UInt64 => sizeof(UInt64),
                TypeCode.Single => sizeof(Single),
                TypeCode.Double => sizeof(Double),
                _ => 0,
            };
        }

        /// <summary>
        /// Creates a collection composer function based on the target type.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when no constructor can be found.</exception>
        public static Func<Buffer<TData>, object> GetCollectionComposer<TData, TCollection>()
        {
            Func<Buffer<TData>, object> composer = null;
            if (typeof(Buffer<TData>).IsAssignableTo<TCollection>())
            {
                // A buffer already is a TCollection,
                // return it to avoid an extra allocation
                composer = buffer => buffer.GetReadable();
            }
            else
            {
                // Find some constructor we know how to call.
                var constructorsWithArguments = typeof(TCollection).GetConstructors()
                    .Select(c => new { Info = c, Parameters = c.GetParameters() })
                    .OrderByDescending(c => c.Parameters.Length);

                // We prefer the constructor that take the most parameters because it's the least
                // likely to lose information.
                foreach (var constructorWithArguments in constructorsWithArguments)
                {
                    // Constructors are visited with the most parameters first, but only a
                    // one-parameter constructor that accepts a Buffer<TData> and a parameterless
                    // one on an IList<TData> type can match. A Buffer constructor therefore wins
                    // over a parameterless one. GetConstructors sees only public instance
                    // constructors.
                    if (constructorWithArguments.Parameters.Length == 0 &&
                        typeof(TCollection).IsAssignableTo<IList<TData>>())
                    {
                        composer = buffer =>
                        {
                            var collection = (IList<TData>)Activator.CreateInstance(typeof(TCollection));
                            // Each call copies every buffer element into a new collection.
                            collection.AddRange(buffer);
                            return collection;
                        };
                        break;
                    }

                    if (constructorWithArguments.Parameters.Length == 1 &&
                        constructorWithArguments.Parameters[0].ParameterType.IsAssignableFrom(typeof(Buffer<TData>)))
                    {
                        composer = buffer => Activator.CreateInstance(typeof(TCollection), buffer);
                        break;
                    }
                }
            }
            // A null composer here means no constructor matched, which throws the documented
            // InvalidOperationException naming TCollection.
            Validation.GuardCondition(composer != null, "Could not construct an instance of type '{0}'.", typeof(TCollection));

            return composer;
        }

        /// <summary>
        /// Gets the timing trait of this buffer, or creates one from the index values.
        /// </summary>
        /// <returns>A timing trait or null.</returns>
        public static object ReconstructTiming(IBuffer indexBuffer)
        {
            // do not reconstruct these twice.
            var timingTrait = NamedValueTrait.GetNamedTrait(indexBuffer.Traits, TraitScope.BufferScope, TimingName);

            // An existing Timing trait is returned as is, so the index values are not scanned
            // again.
            if (timingTrait != null)
            {
                return timingTrait.Value;
            }

            // Only PrecisionDateTime and DateTime index buffers produce timing; any other data
            // type gives null.
            if (indexBuffer.DataType == typeof(PrecisionDateTime))
            {
                var indexBufferAsPrecisionDateTime = indexBuffer.AssertType<Buffer<PrecisionDateTime>>();
                // Without a usable Interval trait, the timing is irregular and built from all
                // index values. With one, only the first index value supplies the start, and an
                // empty buffer gives interval-only timing.
                if (!TryGetTypedIntervalTrait(indexBufferAsPrecisionDateTime.Traits, out PrecisionTimeSpan interval))
                {
                    return PrecisionWaveformTiming.CreateWithIrregularInterval(indexBufferAsPrecisionDateTime.ToArray());
                }
                else if (indexBufferAsPrecisionDateTime.Size > 0)
                {
                    return PrecisionWaveformTiming.CreateWithRegularInterval(interval, indexBufferAsPrecisionDateTime[0]);
                }
                else
                {
                    return PrecisionWaveformTiming.CreateWithRegularInterval(interval);
                }
            }
            else if (indexBuffer.DataType == typeof(DateTime))
            {
                var indexBufferAsDateTime = indexBuffer.AssertType<Buffer<DateTime>>();
                // These are the same three cases as the PrecisionDateTime branch, using TimeSpan
                // and WaveformTiming.
                if (!TryGetTypedIntervalTrait(indexBufferAsDateTime.Traits, out TimeSpan interval))
                {
                    return WaveformTiming.CreateWithIrregularInterval(indexBufferAsDateTime.ToArray());
                }
                else if (indexBufferAsDateTime.Size > 0)
                {
                    return WaveformTiming.CreateWithRegularInterval(interval, indexBufferAsDateTime[0]);
                }
                else
                {
                    return WaveformTiming.CreateWithRegularInterval(interval);
                }
            }

            return null;
        }

        private static bool TryGetTypedIntervalTrait<T> (TraitSet traits, out T result)
        {
            NamedValueTrait intervalTrait = NamedValueTrait.GetNamedTrait(traits, TraitScope.BufferScope, "Interval");
            // A missing Interval trait reports false with a default result.
            if (intervalTrait == null)
            {
                result = default(T);
                return false;
            }

            // Format and overflow failures count as no interval, while other exception types
            // propagate.
            try
            {
                result = ConversionUtility.ConvertToType<T>(intervalTrait.Value);
                return true;
            }
            catch (FormatException)
            {
                result = default(T);
                return false;
            }
            catch (OverflowException)
            {
                result = default(T);
                return false;
            }
        }
    }
}
