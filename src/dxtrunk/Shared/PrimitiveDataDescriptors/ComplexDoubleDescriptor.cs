/*
 * Supplies the operations the data layer needs for complex doubles: splitting values into two
 * double dimensions and joining them back, ordering, formatting and parsing, numeric constants and
 * bounds, addition and subtraction, and conversions to and from string and double. Most per-part
 * checks and constants come from one shared DoubleDescriptor, so the complex rules follow the
 * double rules for each component. DecomposeValues and ComposeValues form a pair: the two double
 * buffers one returns are what the other accepts, and a polar trait selects polar form on both
 * sides.
 */
#pragma warning disable 1591 // disable XML comment warning

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// The ComplexDouble descriptor describes complex double-precision floating-point numbers that are represented
    /// in Rectangular form.
    /// </summary>
    /// <seealso cref="ComplexDouble">Complex double-precision floating-point number</seealso>
    public struct ComplexDoubleDescriptor :
        IOpMultiDimensional<ComplexDouble>,
        IOpComparison<ComplexDouble>,
        IOpFormat<ComplexDouble>,
        IOpNumeric<ComplexDouble>,
        IOpBounded<ComplexDouble>,
        IOpAddition<ComplexDouble, ComplexDouble>,
        IOpSubtraction<ComplexDouble, ComplexDouble>,
        IOpConversion<ComplexDouble, String>,
        IOpLosslessConversion<ComplexDouble, ComplexDouble>,
        IOpConversion<ComplexDouble, Double>,
        IOpConversion<Double, ComplexDouble>
    {
        /// <summary>
        /// Two double types, one per dimension, shared by every value; returned as the dimension
        /// layout and used to validate the buffers passed to ComposeValues.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> DimensionTypes;
        /// <summary>
        /// Shared instance that supplies the per-component checks and the zero, one and
        /// smallest-positive constants.
        /// </summary>
        private static readonly DoubleDescriptor DoubleDoubleDescriptor;

        static ComplexDoubleDescriptor()
        {
            DimensionTypes = new[] { typeof(double), typeof(double) }.ToReadOnlyCollection();
            DoubleDoubleDescriptor = new DoubleDescriptor();
        }

        public override string ToString()
        {
            return this.GetType().GetDisplayName();
        }

        public ComplexDouble GetDefaultValue()
        {
            return new ComplexDouble();
        }

        /// <summary>
        /// Every value has the same layout, so neither the value nor the option changes the result.
        /// </summary>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(ComplexDouble value, Trait decomposeOption)
        {
            return DimensionTypes;
        }

        public IList<IBuffer> DecomposeValues(Buffer<ComplexDouble> values, Trait decomposeOption)
        {
            values.GuardParam("values").NotNull();
            var allTheValues = values.ToArray();

            // Default to decomposing into Cartesian coordinates.
            Unit unit;
            double[] allX, allY;
            // The polar trait passes the out arrays as allY then allX, so the first returned
            // buffer receives the call's second output; only that first buffer gets the radian
            // unit.
            if (TraitGroup.Contains(decomposeOption, CoordinateSystemTrait.Polar))
            {
                // Have to apply this to the dimension units because they are the canonical source.
                unit = ScientificUnit.Radian;
                ComplexDouble.DecomposeArrayPolar(allTheValues, out allY, out allX);
            }
            else
            {
                unit = Unit.None;
                // Without the polar trait, the first buffer holds the real parts and the second
                // the imaginary parts, and neither buffer has a unit.
                ComplexDouble.DecomposeArray(allTheValues, out allX, out allY);
            }

            var xBuffer = BufferPool.Default.GetBuffer(allX, unit);
            var yBuffer = BufferPool.Default.GetBuffer(allY, Unit.None);

            return new IBuffer[] { xBuffer, yBuffer };
        }

        public Buffer<ComplexDouble> ComposeValues(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            // The list is checked against DimensionTypes before elements 0 and 1 are read, so
            // fewer buffers, null entries or non-double buffers are rejected here instead of
            // failing on the indexing below.
            dimensionValues.GuardParam("dimensionValues").NotNull().NoNullElements().BufferTypesAndSizesMatch(new[] { DimensionTypes });
            var xBuffer = dimensionValues[0].AssertType<Buffer<double>>();
            var yBuffer = dimensionValues[1].AssertType<Buffer<double>>();
            // The polar branch passes y then x, mirroring the out order in DecomposeValues, so
            // each array returns to the position it came from on a polar round trip.
            var allValues = TraitGroup.Contains(composeOption, CoordinateSystemTrait.Polar)
                    ? ComplexDouble.ComposeArrayPolar(yBuffer.ToArray(), xBuffer.ToArray())
                    : ComplexDouble.ComposeArray(xBuffer.ToArray(), yBuffer.ToArray());

            return BufferPool.Default.GetBuffer(allValues, Unit.None);
        }

        /// <summary>
        /// The ordering is lexicographic: the real parts decide and the imaginary parts only break
        /// ties. For example, (1,5) against (2,0) is negative because 1 &lt; 2, while (1,5) against
        /// (1,3) is positive.
        /// </summary>
        public int Compare(ComplexDouble left, ComplexDouble right)
        {
            int compareDifference = left.Real.CompareTo(right.Real);
            if (compareDifference == 0)
            {
                compareDifference = left.Imaginary.CompareTo(right.Imaginary);
            }
            return compareDifference;
        }

        /// <summary>
        /// The value is defined only when both parts are defined.
        /// </summary>
        public bool IsDefined(ComplexDouble value)
        {
            return DoubleDoubleDescriptor.IsDefined(value.Real)
                   && DoubleDoubleDescriptor.IsDefined(value.Imaginary);
        }

        /// <summary>
        /// The value counts as infinite when either part is infinite.
        /// </summary>
        public bool IsInfinite(ComplexDouble value)
        {
            return DoubleDoubleDescriptor.IsInfinite(value.Real)
                   || DoubleDoubleDescriptor.IsInfinite(value.Imaginary);
        }

        public string RoundTripFormat
        {
            get { return DoubleDoubleDescriptor.RoundTripFormat; }
        }

        public string ToString(ComplexDouble value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// The format argument is not used here, and the same is true in Parse; only the provider
        /// reaches ComplexDouble.
        /// </summary>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out ComplexDouble result)
        {
            return ComplexDouble.TryParse(input, formatProvider, out result);
        }

        public ComplexDouble Parse(string input, string format, IFormatProvider formatProvider)
        {
            return ComplexDouble.Parse(input, formatProvider);
        }

        public ComplexDouble Zero
        {
            get { return ComplexDouble.Zero; }
        }

        public ComplexDouble One
        {
            // One is a real unit with a zero imaginary part, built from the double constants.
            get { return new ComplexDouble(DoubleDoubleDescriptor.One, DoubleDoubleDescriptor.Zero); }
        }

        public ComplexDouble SmallestPositiveValue
        {
            get { return new ComplexDouble(DoubleDoubleDescriptor.SmallestPositiveValue, DoubleDoubleDescriptor.Zero); }
        }

        /// <summary>
        /// MaxValue and MinValue set both parts to the double extremes, so they bound each
        /// component separately.
        /// </summary>
        public ComplexDouble MaxValue
        {
            get { return new ComplexDouble(Double.MaxValue, Double.MaxValue); }
        }

        public ComplexDouble MinValue
        {
            get { return new ComplexDouble(Double.MinValue, Double.MinValue); }
        }

        public ComplexDouble Add(ComplexDouble value, ComplexDouble offset)
        {
            return value + offset;
        }

        public ComplexDouble Subtract(ComplexDouble value, ComplexDouble offset)
        {
            return value - offset;
        }

        /// <summary>
        /// Difference returns the same result as Subtract.
        /// </summary>
        public ComplexDouble Difference(ComplexDouble left, ComplexDouble right)
        {
            return left - right;
        }

        public ConversionResult TryConvert(ComplexDouble value, out string result)
        {
            // Passing a null format and a null provider gives the value's default formatting; the
            // result is always reported as lossless.
            result = this.ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(string value, out ComplexDouble result)
        {
            // A failed parse is reported as LossOfIdentity, and result keeps whatever TryParse
            // wrote to it.
            if (!this.TryParse(value, null, null, out result))
            {
                return ConversionResult.LossOfIdentity;
            }

            return ConversionResult.Lossless;
        }

        public ComplexDouble Convert(ComplexDouble value)
        {
            return value;
        }

        public ConversionResult TryConvert(ComplexDouble value, out ComplexDouble result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(ComplexDouble value, out double result)
        {
            // The real part is always written out. (3,2) gives 3 with LossOfIdentity, while (3,0)
            // gives 3 with Lossless; a NaN imaginary part is not equal to zero, so it also reports
            // a loss.
            result = value.Real;
            if (!value.Imaginary.Equals(DoubleDoubleDescriptor.Zero))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        public ConversionResult TryConvert(double value, out ComplexDouble result)
        {
            // A double becomes the real part with a zero imaginary part, so no information is
            // dropped.
            result = new ComplexDouble(value, DoubleDoubleDescriptor.Zero);
            return ConversionResult.Lossless;
        }
    }
}
