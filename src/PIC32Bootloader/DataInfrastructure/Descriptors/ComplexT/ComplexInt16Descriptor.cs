using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Defines a multi-dimensional operations descriptor for ComplexInt16 where the individual dimensions are Int16.
    /// </summary>
    public struct ComplexInt16Descriptor : IOpMultiDimensional<ComplexInt16>, IOpComparison<ComplexInt16>, IOpFormat<ComplexInt16>,
        IOpNumeric<ComplexInt16>, IOpBounded<ComplexInt16>, IOpAddition<ComplexInt16, ComplexInt16> ,
        IOpSubtraction<ComplexInt16, ComplexInt16>, IOpConversion<ComplexInt16, string>,
        IOpLosslessConversion<ComplexInt16, ComplexInt16>, IOpConversion<ComplexInt16, Int16>, IOpConversion<ComplexInt16, Double>, IOpConversion<Double, ComplexInt16>, IOpConversion<Int16, ComplexInt16>
    {
        /// <summary>
        /// Gets a string representation of this descriptor for logging purposes.
        /// </summary>
        /// <returns>The current instance of this descriptor represented as a string.</returns>
        public override string ToString()
        {
            return GetType().GetDisplayName();
        }

        /// <summary>
        /// The two Int16 entries describe dimension 0 and dimension 1, in the order DecomposeValues
        /// emits them and ComposeValues reads them back.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> _dimensionDataTypes =
            new[] { typeof(Int16), typeof(Int16) }.ToReadOnlyCollection();

        // Use a struct to reuse methods from an existing descriptor.
        private static readonly Int16Descriptor _int16Descriptor = default(Int16Descriptor);

        #region IDataTypeDescriptor<ComplexInt16> Members

        /// <summary>
        /// Gets the default value for this data type descriptor.
        /// This is the value for the data type that is initialized with default constructors.
        /// </summary>
        /// <returns></returns>
        public ComplexInt16 GetDefaultValue()
        {
            return default(ComplexInt16);
        }

        #endregion

        #region IOpMultiDimensional<ComplexInt16> Members

        /// <summary>
        /// Retrieves the data types stored by the given dimensions.
        /// </summary>
        /// <param name="value">The multi-dimensional value that is being decomposed.</param>
        /// <param name="decomposeOption">The options to use when decomposing the value.</param>
        /// <returns>
        /// A list of <see cref="Type"/>, defining the data type of each dimension.
        /// The length of the list defines the number of dimensions in the result of decomposing the value.
        /// </returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(ComplexInt16 value, Trait decomposeOption)
        {
            // Every ComplexInt16 splits the same way, so neither the value nor the option is
            // consulted and one shared list is returned.
            return _dimensionDataTypes;
        }

        /// <summary>
        /// Decomposes a multi-dimensional value into its composite dimension values.
        /// </summary>
        /// <param name="values">The multi-dimensional value to decompose.</param>
        /// <param name="decomposeOption">
        /// <para>Configuration options for how the value should be decomposed. This can be any user notified trait.</para>
        /// <para>Traits are a general mechanism for users to provide information to codecs.</para>
        /// <para>It can be an item such as a user notified unit, precision, or outlier representation strategy.</para>
        /// </param>
        /// <returns>A list of one dimensional arrays representing the composite dimension values of the multi-dimensional value.</returns>
        public IList<IBuffer> DecomposeValues(Buffer<ComplexInt16> values, Trait decomposeOption)
        {
            Validation.GuardParam(values, "values").NotNull();

            // The buffer is copied into a plain array before splitting. decomposeOption is never
            // consulted, so this type has only the one layout.
            ComplexInt16[] valuesArray = values.ToArray();

            Int16[] real, imaginary;
            // The first output becomes dimension 0 and the second becomes dimension 1.
            // ComposeValues passes them back in that same order, so the two orders must change
            // together.
            ComplexInt16.DecomposeArray(valuesArray, out real, out imaginary);

            // Use default units, as the values have no inherent display units
            var dimension0 = BufferPool.Default.GetBuffer(real, Unit.None);
            var dimension1 = BufferPool.Default.GetBuffer(imaginary, Unit.None);

            // Both parts carry Unit.None because the parts have no display unit of their own.
            return new IBuffer[] { dimension0, dimension1 };
        }

        /// <summary>
        /// Composes multiple dimensional values back into a multi-dimensional value.
        /// </summary>
        /// <param name="dimensionValues">The multiple dimensional values that should be composed into the multi-dimensional value.</param>
        /// <param name="composeOption">
        /// <para>Configuration options for how the value should be composed. This can be any user notified trait.</para>
        /// <para>Traits are a general mechanism for users to provide information to codecs.</para>
        /// <para>It can be an item such as a user notified unit, precision, or outlier representation strategy.</para>
        /// </param>
        /// <returns>The composed multi-dimensional value.</returns>
        public Buffer<ComplexInt16> ComposeValues(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            // Validation runs before indexing. dimensionValues[0] and [1] are only read once the
            // list is non-null, has no null entries and passes the check against
            // _dimensionDataTypes.
            Validation.GuardParam(dimensionValues, "dimensionValues").NotNull().NoNullElements()
                .BufferTypesAndSizesMatch(_dimensionDataTypes);
            var dimension0 = Validation.AssertType<Buffer<Int16>>(dimensionValues[0]); var dimension1 = Validation.AssertType<Buffer<Int16>>(dimensionValues[1]);
            // Dimension 0 goes first and dimension 1 second, mirroring DecomposeValues.
            // composeOption is not consulted.
            ComplexInt16[] composedArray = ComplexInt16.ComposeArray(dimension0.ToArray(), dimension1.ToArray());

            // The composed buffer carries Unit.None, like the parts it was built from.
            return BufferPool.Default.GetBuffer(composedArray, Unit.None);
        }

        #endregion

        #region IOpComparison<ComplexInt16> Members

        /// <summary>
        /// Compares the left and right parameters.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public int Compare(ComplexInt16 left, ComplexInt16 right)
        {
            // Orders by the real part first and uses the imaginary part only to break ties. For
            // example, (1, 9) sorts before (2, 0), and (2, -1) sorts before (2, 3).
            int compareReal = left.Real.CompareTo(right.Real);
            return compareReal != 0 ? compareReal : left.Imaginary.CompareTo(right.Imaginary);
        }

        #endregion

        #region IOpNumeric<ComplexInt16> Members

        /// <summary>
        /// Returns true if the value is a defined value in this data type.
        /// E.g. can be represented properly as a specific double value, or an IEEE fp NaN.
        /// Undefined values are things such as a missing sample.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the value is defined; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDefined(ComplexInt16 value)
        {
            // A value is defined only when both parts are defined; one undefined part makes the
            // whole value undefined.
            return _int16Descriptor.IsDefined(value.Real) && _int16Descriptor.IsDefined(value.Imaginary);
        }

        /// <summary>
        /// Returns whether the value is positive or negative infinity.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value is infinite; otherwise, <c>false</c>.</returns>
        public bool IsInfinite(ComplexInt16 value)
        {
            // Unlike IsDefined, this uses "or": one infinite part is enough to make the value
            // infinite.
            return _int16Descriptor.IsInfinite(value.Real) || _int16Descriptor.IsInfinite(value.Imaginary);
        }

        #endregion

        #region IOpFormat<ComplexInt16> Members

        /// <summary>
        /// Format specified used for round-trippable ToString().
        /// </summary>
        /// <value>The round trip format.</value>
        public string RoundTripFormat
        {
            get { return _int16Descriptor.RoundTripFormat; }
        }

        /// <summary>
        /// Converts a ComplexInt16 value to its string representation.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A string representing the specified ComplexInt16.</returns>
        public string ToString(ComplexInt16 value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Determines if a string represents a valid ComplexInt16 value in this <see cref="IOpFormat{T}"/>'s format.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <param name="result">When this function returns true, the string represents the specified ComplexInt16.</param>
        /// <returns>
        /// 	<c>true</c> if the parse succeeded; otherwise, <c>false</c>.
        /// </returns>
        public bool TryParse(String input, String format, IFormatProvider formatProvider, out ComplexInt16 result)
        {
            // The format argument is not passed on, so parsing depends only on the input and the
            // format provider.
            return ComplexInt16.TryParse(input, formatProvider, out result);
        }

        /// <summary>
        /// Converts the specified string representation of a logical data type to its <see cref="ComplexInt16"/> equivalent.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>
        /// An <see cref="ComplexInt16"/> equivalent to the logical values contained in the value.
        /// </returns>
        public ComplexInt16 Parse(string input, string format, IFormatProvider formatProvider)
        {
            // As in TryParse, format is ignored. There is no false return here, so unparsable
            // input is left to ComplexInt16.Parse.
            return ComplexInt16.Parse(input, formatProvider);
        }

        #endregion

        #region IOpBounded<ComplexInt16> Members

        /// <summary>
        /// Gets the 0 value.
        /// </summary>
        public ComplexInt16 Zero
        {
            get { return ComplexInt16.Zero; }
        }

        /// <summary>
        /// Gets the 1 value.
        /// </summary>
        public ComplexInt16 One
        {
            // One is 1 + 0i: the real part is the Int16 one and the imaginary part is zero.
            get { return new ComplexInt16(_int16Descriptor.One, _int16Descriptor.Zero); }
        }

        /// <summary>
        /// Gets the smallest absolute value represented by an ComplexInt16.
        /// </summary>
        public ComplexInt16 SmallestPositiveValue
        {
            // Only the real part is set; the imaginary part stays zero.
            get { return new ComplexInt16(_int16Descriptor.SmallestPositiveValue, _int16Descriptor.Zero); }
        }

        /// <summary>
        /// Gets the maximum value represented by ComplexInt16.
        /// </summary>
        public ComplexInt16 MaxValue
        {
            // Both parts are at their maximum, so under Compare no ComplexInt16 sorts after this
            // value.
            get { return new ComplexInt16(Int16.MaxValue, Int16.MaxValue); }
        }

        /// <summary>
        /// Gets the minimum value represented by ComplexInt16.
        /// </summary>
        public ComplexInt16 MinValue
        {
            // Both parts are at their minimum, so under Compare no ComplexInt16 sorts before this
            // value.
            get { return new ComplexInt16(Int16.MinValue, Int16.MinValue); }
        }

        #endregion

        #region IOpAddition<ComplexInt16, ComplexInt16> Members

        /// <summary>
        /// Adds the specified offset.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public ComplexInt16 Add(ComplexInt16 value, ComplexInt16 offset)
        {
            // Each part is added on its own through the Int16 descriptor. Overflow in a part
            // therefore follows whatever Int16Descriptor.Add does for a single Int16.
            return new ComplexInt16(_int16Descriptor.Add(value.Real, offset.Real), _int16Descriptor.Add(value.Imaginary, offset.Imaginary));
        }

        #endregion

        #region IOpSubtraction<ComplexInt16, ComplexInt16> Members

        /// <summary>
        /// Subtracts the specified offset.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public ComplexInt16 Subtract(ComplexInt16 value, ComplexInt16 offset)
        {
            // Uses the same part-by-part scheme as Add, with Int16Descriptor.Subtract.
            return new ComplexInt16(_int16Descriptor.Subtract(value.Real, offset.Real), _int16Descriptor.Subtract(value.Imaginary, offset.Imaginary));
        }

        /// <summary>
        /// Gets difference between left and right
        /// </summary>
        /// <param name="left">The left value.</param>
        /// <param name="right">The right value.</param>
        /// <returns></returns>
        public ComplexInt16 Difference(ComplexInt16 left, ComplexInt16 right)
        {
            // Also works part by part. For (5, 2) and (3, 7), the real part is the Int16
            // difference of 5 and 3, and the imaginary part is the Int16 difference of 2 and 7.
            return new ComplexInt16(_int16Descriptor.Difference(left.Real, right.Real), _int16Descriptor.Difference(left.Imaginary, right.Imaginary));
        }

        #endregion

        #region IOpConversion<ComplexInt16, string> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexInt16 value, out string result)
        {
            // Formats with a null format and a null provider, and always reports Lossless.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Converts the specified string representation of a logical data type to its <see cref="ComplexInt16"/> equivalent.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public ConversionResult TryConvert(string value, out ComplexInt16 result)
        {
            // Default ToString and Parse throw an exception
            if (!TryParse(value, null, null, out result))
            {
                // A failed parse is reported as LossOfIdentity instead of being thrown. result
                // then holds whatever TryParse left in it.
                return ConversionResult.LossOfIdentity;
            }

            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpLosslessConversion<ComplexInt16, ComplexInt16> Members

        /// <summary>
        /// Loslessly converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        public ComplexInt16 Convert(ComplexInt16 value)
        {
            // Source and target are the same type, so the value is returned unchanged.
            return value;
        }

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexInt16 value, out ComplexInt16 result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<ComplexInt16, double> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexInt16 value, out double result)
        {
            // result is filled from the real part before the imaginary check runs. Callers
            // therefore receive the real part even when the status is LossOfIdentity.
            var conversionResult = _int16Descriptor.TryConvert(value.Real, out result);
            if (!value.Imaginary.Equals(_int16Descriptor.Zero))
            {
                // A non-zero imaginary part overrides the real-part status. (3, 2) yields 3 with
                // LossOfIdentity, while (3, 0) yields 3 with the status of the Int16-to-double
                // conversion.
                return ConversionResult.LossOfIdentity;
            }
            return conversionResult;
        }

        #endregion


        #region IOpConversion<double, ComplexInt16> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(double value, out ComplexInt16 result)
        {
            Int16 ComplexInt16Result;
            // Range and rounding are judged by the Int16 descriptor alone, and its status is
            // returned unchanged.
            var conversionResult = _int16Descriptor.TryConvert(value, out ComplexInt16Result);
            // The imaginary part is always zero. For example, 7.0 becomes (7, 0) whenever the
            // Int16 conversion accepts it.
            result = new ComplexInt16(ComplexInt16Result,_int16Descriptor.Zero);
            return conversionResult;
        }

        #endregion

        #region IOpConversion<ComplexInt16, Int16> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexInt16 value, out Int16 result)
        {
            // The real part is always written, and only the imaginary part decides the status.
            // (-4, 0) is Lossless; (-4, 1) still yields -4 but reports LossOfIdentity.
            result = value.Real;
            if (!value.Imaginary.Equals(_int16Descriptor.Zero))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<Int16, ComplexInt16> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(Int16 value, out ComplexInt16 result)
        {
            // Placing the value in the real part with a zero imaginary part keeps all of its
            // information, hence Lossless.
            result = new ComplexInt16(value,_int16Descriptor.Zero);
            return ConversionResult.Lossless;
        }
        #endregion Methods
    }
}
