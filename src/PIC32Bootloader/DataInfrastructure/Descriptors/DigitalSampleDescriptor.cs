using System;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Represents a type descriptor for a <see cref="DigitalSample"/>.
    /// </summary>
    public struct DigitalSampleDescriptor : IDataTypeDescriptor<DigitalSample>,
        IOpLosslessConversion<DigitalSample, DigitalSample>,
        IOpLosslessConversion<DigitalState, DigitalSample>,
        IOpConversion<DigitalSample, DigitalState>,
        IOpConversion<DigitalSample, String>,
        IOpConversion<String, DigitalSample>
    {
        /// <summary>
        /// Returns a string representation of the current descriptor.
        /// </summary>
        /// <returns>A string containing the name of this descriptor.</returns>
        public override string ToString()
        {
            return "DigitalSampleDescriptor";
        }

        #region IOpLosslessConversion<DigitalSample, DigitalSample> Members

        /// <summary>
        /// Converts the specified value to the target type. There is no possibility of failure.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        public DigitalSample Convert(DigitalSample value)
        {
            return value;
        }

        /// <summary>
        /// Loslessly converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(DigitalSample value, out DigitalSample result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpLosslessConversion<DigitalState, DigitalSample> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        public DigitalSample Convert(DigitalState value)
        {
            return DigitalSample.FromDigitalState(value);
        }

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        // The base interface specified keywords of IN and OUT that cannot currently be carried through properly:
        // ReSharper disable ParameterTypeCanBeEnumerable.Global
        public ConversionResult TryConvert(DigitalState value, out DigitalSample result)
        // ReSharper restore ParameterTypeCanBeEnumerable.Global
        {
            result = Convert(value);
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<DigitalSample, DigitalState> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        // The base interface specified keywords of IN and OUT that cannot currently be carried through properly:
        // ReSharper disable ParameterTypeCanBeEnumerable.Global
        // ReSharper disable UseIndexedProperty
        public ConversionResult TryConvert(DigitalSample value, out DigitalState result)
        // ReSharper restore UseIndexedProperty
        // ReSharper restore ParameterTypeCanBeEnumerable.Global
        {
            result = value.Count > 0 ? value[0] : DigitalState.ForceDown;

            if ((value.Count != 1) || (value.ParentIndex >= 0))
            {
                return ConversionResult.LossOfIdentity;
            }

            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<DigitalSample, String> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(DigitalSample value, out String result)
        {
            result = value.ToString();
            //lossless only if not unknowns
            if (result.IndexOf('?') >= 0)
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        #endregion

        #region IOpConversion<String, DigitalSample> Members

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>The converted value.</returns>
        public ConversionResult TryConvert(String value, out DigitalSample result)
        {
            if (!DigitalSample.TryParse(value, out result))
            {
                return ConversionResult.LossOfIdentity;
            }
            return ConversionResult.Lossless;
        }

        #endregion
    }
}
