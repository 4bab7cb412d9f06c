/*
 * Exposes string values as a stateless descriptor whose string-to-string conversion hands back the
 * same reference unchanged, so both conversion methods report no loss, and ToString gives a fixed
 * descriptor name.
 */
using System;
using NationalInstruments.DataInfrastructure.Descriptors;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Operations object for String data.
    /// </summary>
    /// <ni_API>
    /// Design Recommendation
    /// </ni_API>
    public struct StringDescriptor :
        IDataTypeDescriptor<String>, IOpLosslessConversion<String, String>
    {
        #region IOpLosslessConversion<String,String> Members

        public string Convert(string value)
        {
            return value;
        }

        /// <summary>
        /// Cannot fail: the result is the input itself, null included, and the result is always
        /// Lossless.
        /// </summary>
        public ConversionResult TryConvert(string value, out string result)
        {
            result = value;
            return ConversionResult.Lossless;
        }

        #endregion

        #region Object Members

        public override string ToString()
        {
            return "StringDescriptor";
        }

        #endregion
    }
}
