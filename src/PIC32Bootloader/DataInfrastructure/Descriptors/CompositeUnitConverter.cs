using System;
using NationalInstruments.Restricted;
using NationalInstruments.Internal;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Represents a unit convert that converts values to and from specified units by wrapping two <see cref="IUnitConverter{T}"/> instances.
    /// </summary>
    [Serializable]
    public sealed class CompositeUnitConverter<TData> : IUnitConverter<TData>
    {
        private const string LogCategory = "Composite Unit Converter";

        private readonly IUnitConverter<TData> _fromConverter;
        private readonly IUnitConverter<TData> _toConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeUnitConverter{TData}"/> class containing two <see cref="IUnitConverter{T}"/> instances.
        /// </summary>
        /// <param name="fromConverter">A converter that converts to and from a data set's units.</param>
        /// <param name="toConverter">A converter that converts to and from a data set's units in the opposite direction of <see paramref="fromConverter"/></param>
        public CompositeUnitConverter(IUnitConverter<TData> fromConverter, IUnitConverter<TData> toConverter)
        {
            Validation.GuardParam(fromConverter, "fromConverter").NotNull();
            // The unit check reads toConverter, so it must stay chained after NotNull. It requires
            // the two converters to mirror each other, for example m to mm paired with mm to m.
            Validation.GuardParam(toConverter, "toConverter").NotNull()
                .Satisfies(fromConverter.From == toConverter.To && toConverter.From == fromConverter.To, "Converters must support complimentary units.");

            _fromConverter = fromConverter;
            _toConverter = toConverter;

            // A converter that cannot convert is only logged; construction still succeeds, and
            // CanConvert or CanConvertBack then reports false.
            if (!FromConverter.CanConvert)
            {
                Log.Warning(LogCategory, "Given '{0}' to '{1}' converter returns false for CanConvert: {2}", From, To, FromConverter);
            }

            if (!ToConverter.CanConvert)
            {
                Log.Warning(LogCategory, "Given '{0}' to '{1}' converter returns false for CanConvert: {2}", To, From, ToConverter);
            }
        }

        /// <summary>
        /// Gets the converter that is used to convert to and from a data set's units.
        /// </summary>
        public IUnitConverter<TData> FromConverter
        {
            get { return _fromConverter; }
        }

        /// <summary>
        /// Gets the converter that is used to convert to and from a data set's units and is in the opposite direction of <see cref="FromConverter"/>.
        /// </summary>
        public IUnitConverter<TData> ToConverter
        {
            get { return _toConverter; }
        }

        /// <summary>
        /// Gets the units the converted map values are in relative to the original values.
        /// </summary>
        public Unit From
        {
            // From and To are read from FromConverter only. The constructor guarantees that
            // ToConverter has them swapped.
            get { return FromConverter.From; }
        }

        /// <summary>
        /// Gets the units the original map values are in relative to the converted values.
        /// </summary>
        public Unit To
        {
            get { return FromConverter.To; }
        }

        /// <summary>
        /// Gets a value that indicates whether this converter can perform a conversion.
        /// </summary>
        public bool CanConvert
        {
            get { return FromConverter.CanConvert; }
        }

        /// <summary>
        /// Gets a value that indicates whether this converter can perform the reverse conversion.
        /// </summary>
        public bool CanConvertBack
        {
            // Reflects ToConverter's forward capability, matching what TryConvertBack calls.
            get { return ToConverter.CanConvert; }
        }

        /// <summary>
        /// Converts the given value from this converter's <see cref="From"/> unit to its <see cref="To"/> unit.
        /// </summary>
        /// <param name="value">The input value to be converted</param>
        /// <param name="result">The result of the conversion</param>
        /// <returns>True if the conversion succeeded; false if the value cannot be converted</returns>
        public bool TryConvert(TData value, out TData result)
        {
            return FromConverter.TryConvert(value, out result);
        }

        /// <summary>
        /// Converts from the target unit to the source unit.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>
        /// <c>True</c> if the conversion succeeded, otherwise <c>False</c>.
        /// </returns>
        public bool TryConvertBack(TData value, out TData result)
        {
            // The reverse direction is ToConverter's forward TryConvert, not a TryConvertBack
            // call.
            return ToConverter.TryConvert(value, out result);
        }

        /// <summary>
        /// Returns a string representing this instance.
        /// </summary>
        public override string ToString()
        {
            return "CompositeUnitConverter<{0}>: From={1}, To={2}".FormatWithCurrentCulture(typeof(TData).Name, From, To);
        }
    }
}
