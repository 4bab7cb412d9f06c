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
    /// Defines a multi-dimensional operations descriptor for ComplexSingle where the individual dimensions are Single.
    /// </summary>
    public struct ComplexSingleDescriptor : IOpMultiDimensional<ComplexSingle>, IOpComparison<ComplexSingle>, IOpFormat<ComplexSingle>,
        IOpNumeric<ComplexSingle>, IOpBounded<ComplexSingle>, IOpAddition<ComplexSingle, ComplexSingle>, IOpSubtraction<ComplexSingle, ComplexSingle>, IOpConversion<ComplexSingle, string>,
        IOpLosslessConversion<ComplexSingle, ComplexSingle>, IOpConversion<ComplexSingle, Single>, IOpConversion<ComplexSingle, double>, IOpConversion<Double, ComplexSingle>, IOpConversion<Single, ComplexSingle>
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
        /// The same two Single types serve both the Cartesian and the polar split. The Polar option
        /// changes only the unit on dimension 0, not the types.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> _dimensionDataTypes =
            new[] { typeof(Single), typeof(Single) }.ToReadOnlyCollection();

        // Use a struct to reuse methods from an existing descriptor.
        private static readonly SingleDescriptor _singleDescriptor = default(SingleDescriptor);

        #region IDataTypeDescriptor<ComplexSingle> Members

        /// <summary>
        /// Gets the default value for this data type descriptor.
        /// This is the value for the data type that is initialized with default constructors.
        /// </summary>
        /// <returns></returns>
        public ComplexSingle GetDefaultValue()
        {
            return default(ComplexSingle);
        }

        #endregion

        #region IOpMultiDimensional<ComplexSingle> Members

        /// <summary>
        /// Retrieves the data types stored by the given dimensions.
        /// </summary>
        /// <param name="value">The multi-dimensional value that is being decomposed.</param>
        /// <param name="decomposeOption">The options to use when decomposing the value.</param>
        /// <returns>
        /// A list of <see cref="Type"/>, defining the data type of each dimension.
        /// The length of the list defines the number of dimensions in the result of decomposing the value.
        /// </returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(ComplexSingle value, Trait decomposeOption)
        {
            // The value and the option do not affect the types, so one shared list is returned.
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
        public IList<IBuffer> DecomposeValues(Buffer<ComplexSingle> values, Trait decomposeOption)
        {
            Validation.GuardParam(values, "values").NotNull();

            // The buffer is copied into a plain array before splitting.
            ComplexSingle[] valuesArray = values.ToArray();

            // Units are a decomposition option
            Unit dimensionUnit;
            Single[] imaginary, real;

            // The polar split is used only when decomposeOption contains
            // CoordinateSystemTrait.Polar. Any other option, including one with no
            // coordinate-system trait, gives the Cartesian split.
            if(TraitGroup.Contains(decomposeOption, CoordinateSystemTrait.Polar))
            {
                // Only dimension 0 is tagged in radians. Dimension 1 keeps Unit.None in both
                // branches.
                dimensionUnit = ScientificUnit.Radian;
                // In this branch the second output lands in dimension 0 and the first lands in
                // dimension 1. ComposeArrayPolar receives them back in that same crossed order.
                ComplexSingle.DecomposeArrayPolar(valuesArray, out real, out imaginary);
            }
            else
            {
                dimensionUnit = Unit.None;
                // In this branch the first output lands in dimension 0 and the second in dimension
                // 1, the opposite of the polar branch. Go by position rather than by variable
                // name.
                ComplexSingle.DecomposeArray(valuesArray, out imaginary, out real);
            }

            // dimension0 takes whichever array the chosen branch wrote into imaginary, with that
            // branch's unit.
            var dimension0 = BufferPool.Default.GetBuffer(imaginary, dimensionUnit);
            var dimension1 = BufferPool.Default.GetBuffer(real, Unit.None);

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
        public Buffer<ComplexSingle> ComposeValues(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            // Validation runs before indexing, so both entries are known to be non-null before the
            // casts.
            Validation.GuardParam(dimensionValues, "dimensionValues").NotNull().NoNullElements()
                .BufferTypesAndSizesMatch(_dimensionDataTypes);
            var dimension0 = Validation.AssertType<Buffer<Single>>(dimensionValues[0]);var dimension1 = Validation.AssertType<Buffer<Single>>(dimensionValues[1]);
            ComplexSingle[] composedArray;
            // The trait must match the one used to decompose. Polar buffers composed without the
            // Polar trait are read as Cartesian parts.
            if(TraitGroup.Contains(composeOption, CoordinateSystemTrait.Polar))
            {
                // Dimension 1 goes first and dimension 0 second, matching how
                // DecomposeArrayPolar's outputs were placed.
                composedArray = ComplexSingle.ComposeArrayPolar(dimension1.ToArray(), dimension0.ToArray());
            }
            else
            {
                // Cartesian parts go back in the same order they came out.
                composedArray = ComplexSingle.ComposeArray(dimension0.ToArray(), dimension1.ToArray());
            }
            // The result carries Unit.None even in polar form; the radian unit exists only on the
            // decomposed dimension 0.
            return BufferPool.Default.GetBuffer(composedArray, Unit.None);
        }

        #endregion

        #region IOpComparison<ComplexSingle> Members

        /// <summary>
        /// Compares the left and right parameters.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public int Compare(ComplexSingle left, ComplexSingle right)
        {
            // Always compares the stored real part first and the imaginary part only on ties,
            // whatever coordinate option is used elsewhere. For example, (1, 9) sorts before (2,
            // 0).
            int compareDistance = left.Real.CompareTo(right.Real);
            return compareDistance != 0 ? compareDistance : left.Imaginary.CompareTo(right.Imaginary);
        }

        #endregion

        #region IOpNumeric<ComplexSingle> Members

        /// <summary>
        /// Returns true if the value is a defined value in this data type.
        /// E.g. can be represented properly as a specific double value, or an IEEE fp NaN.
        /// Undefined values are things such as a missing sample.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the value is defined; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDefined(ComplexSingle value)
        {
            // Defined only when both parts are defined.
            return _singleDescriptor.IsDefined(value.Real) && _singleDescriptor.IsDefined(value.Imaginary);
        }

        /// <summary>
        /// Returns whether the value is positive or negative infinity.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value is infinite; otherwise, <c>false</c>.</returns>
        public bool IsInfinite(ComplexSingle value)
        {
            // One infinite part is enough to make the value infinite.
            return _singleDescriptor.IsInfinite(value.Real) || _singleDescriptor.IsInfinite(value.Imaginary);
        }

        #endregion

        #region IOpFormat<ComplexSingle> Members

        /// <summary>
        /// Format specified used for round-trippable ToString().
        /// </summary>
        /// <value>The round trip format.</value>
        public string RoundTripFormat
        {
            get { return _singleDescriptor.RoundTripFormat; }
        }

        /// <summary>
        /// Converts a ComplexSingle value to its string representation.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A string representing the specified ComplexSingle.</returns>
        public string ToString(ComplexSingle value, string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        /// <summary>
        /// Determines if a string represents a valid ComplexSingle value in this <see cref="IOpFormat{T}"/>'s format.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <param name="result">When this function returns true, the string represents the specified ComplexSingle.</param>
        /// <returns>
        /// 	<c>true</c> if the parse succeeded; otherwise, <c>false</c>.
        /// </returns>
        public bool TryParse(string input, string format, IFormatProvider formatProvider, out ComplexSingle result)
        {
            // The format argument is not passed on; only the input and the provider reach
            // ComplexSingle.TryParse.
            return ComplexSingle.TryParse(input, formatProvider, out result);
        }

        /// <summary>
        /// Converts the specified string representation of a logical data type to its <see cref="ComplexSingle"/> equivalent.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>
        /// An <see cref="ComplexSingle"/> equivalent to the logical values contained in the value.
        /// </returns>
        public ComplexSingle Parse(string input, string format, IFormatProvider formatProvider)
        {
            // format is ignored here too, and there is no false return.
            return ComplexSingle.Parse(input, formatProvider);
        }

        #endregion

        #region IOpBounded<ComplexSingle> Members

        /// <summary>
        /// Gets the 0 value.
        /// </summary>
        public ComplexSingle Zero
        {
            get { return ComplexSingle.Zero; }
        }

        /// <summary>
        /// Gets the 1 value.
        /// </summary>
        public ComplexSingle One
        {
            // One is 1 + 0i.
            get { return new ComplexSingle(_singleDescriptor.One, _singleDescriptor.Zero); }
        }

        /// <summary>
        /// Gets the smallest absolute value represented by an ComplexSingle.
        /// </summary>
        public ComplexSingle SmallestPositiveValue
        {
            // Only the real part is set; the imaginary part stays zero.
            get { return new ComplexSingle(_singleDescriptor.SmallestPositiveValue, _singleDescriptor.Zero); }
        }

        /// <summary>
        /// Gets the maximum value represented by ComplexSingle.
        /// </summary>
        public ComplexSingle MaxValue
        {
            get { return new ComplexSingle(Single.MaxValue, Single.MaxValue); }
        }

        /// <summary>
        /// Gets the minimum value represented by ComplexSingle.
        /// </summary>
        public ComplexSingle MinValue
        {
            get { return new ComplexSingle(Single.MinValue, Single.MinValue); }
        }

        #endregion

        #region IOpAddition<ComplexSingle, ComplexSingle> Members

        /// <summary>
        /// Adds the specified offset.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public ComplexSingle Add(ComplexSingle value, ComplexSingle offset)
        {
            // Uses ComplexSingle's own + operator rather than adding the parts through the Single
            // descriptor.
            return value + offset;
        }

        #endregion

        #region IOpSubtraction<ComplexSingle, ComplexSingle> Members

        /// <summary>
        /// Subtracts the specified offset.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public ComplexSingle Subtract(ComplexSingle value, ComplexSingle offset)
        {
            return value - offset;
        }

        /// <summary>
        /// Gets difference between left and right
        /// </summary>
        /// <param name="left">The left value.</param>
        /// <param name="right">The right value.</param>
        /// <returns></returns>
        public ComplexSingle Difference(ComplexSingle left, ComplexSingle right)
        {
            // For this type Difference is identical to Subtract: plain left - right.
            return left - right;
        }

        #endregion

        #region IOpConversion<ComplexSingle, string> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexSingle value, out string result)
        {
            // Formats with a null format and a null provider, and always reports Lossless.
            result = ToString(value, null, null);
            return ConversionResult.Lossless;
        }

        /// <summary>
        /// Converts the specified string representation of a logical data type to its <see cref="ComplexSingle"/> equivalent.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public ConversionResult TryConvert(string value, out ComplexSingle result)
        {
            // Default ToString and Parse throw an exception
            if (!TryParse(value, null, null, out result))
            {
                // A failed parse is reported as LossOfIdentity instead of being thrown.
                return ConversionResult.LossOfIdentity;
            }

            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpLosslessConversion<ComplexSingle, ComplexSingle> Members

        /// <summary>
        /// Loslessly converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        public ComplexSingle Convert(ComplexSingle value)
        {
            return value;
        }

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexSingle value, out ComplexSingle result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<ComplexSingle, double> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexSingle value, out double result)
        {
            // result gets the real part before the imaginary check, so it is filled even when the
            // status is LossOfIdentity.
            var conversionResult = _singleDescriptor.TryConvert(value.Real, out result);
            if (!value.Imaginary.Equals(_singleDescriptor.Zero))
            {
                // A non-zero imaginary part overrides the real-part status. (1.5, 0.25) yields 1.5
                // with LossOfIdentity.
                return ConversionResult.LossOfIdentity;
            }
            return conversionResult;
        }

        #endregion


        #region IOpConversion<double, ComplexSingle> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(double value, out ComplexSingle result)
        {
            Single ComplexSingleResult;
            // Whether the double fits in a Single is judged by the Single descriptor alone, and
            // its status is returned unchanged.
            var conversionResult = _singleDescriptor.TryConvert(value, out ComplexSingleResult);
            // The imaginary part is always zero.
            result =  new ComplexSingle(ComplexSingleResult,_singleDescriptor.Zero);
            return conversionResult;
        }

        #endregion

        #region IOpConversion<ComplexSingle, Single> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(ComplexSingle value, out Single result)
        {
            // The real part is always written, and only the imaginary part decides the status.
            result = value.Real;
            if (!value.Imaginary.Equals(_singleDescriptor.Zero))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<Single, ComplexSingle> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(Single value, out ComplexSingle result)
        {
            // A Single placed in the real part with a zero imaginary part keeps all of its
            // information, hence Lossless.
            result = new ComplexSingle(value,_singleDescriptor.Zero);
            return ConversionResult.Lossless;
        }
        #endregion Methods
    }
}
