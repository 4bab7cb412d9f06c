using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Provides an implementation of a <see cref="IUnitConverter{T}" /> that performs
    /// the identity conversion.
    /// </summary>
    /// <typeparam name="TData">
    /// The type of value to be converted.
    /// </typeparam>
    [Serializable]
    public sealed class IdentityUnitConverter<TData> : IUnitConverter<TData>
    {
        /// <summary>
        /// From and To both return this unit, because the identity conversion never changes units.
        /// </summary>
        private readonly Unit _unit;

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityUnitConverter{T}" />
        /// class for the specified unit.
        /// </summary>
        /// <param name="unit">
        /// The unit to which the instance can convert an arbitrary value.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="unit" /> is <see langword="null" />.
        /// </exception>
        public IdentityUnitConverter(Unit unit)
        {
            // A null unit is rejected here, so From and To never return null.
            Validation.NotNull(Validation.GuardParam(unit, "unit"));
            _unit = unit;
        }

        /// <summary>
        /// The unit to which the instance can convert an arbitrary
        /// value.
        /// </summary>
        public Unit From
        {
            get { return _unit; }
        }

        /// <summary>
        /// The unit to which the instance can convert an arbitrary
        /// value.
        /// </summary>
        public Unit To
        {
            get { return _unit; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IUnitConverter{T}" /> is
        /// able to convert values.
        /// </summary>
        public bool CanConvert
        {
            // The identity conversion applies to every value, so both directions are always
            // available.
            get { return (true); }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IUnitConverter{T}" />
        /// is able to convert values back.
        /// </summary>
        public bool CanConvertBack
        {
            get { return (true); }
        }

        /// <summary>
        /// Attempts to convert a value.
        /// </summary>
        /// <param name="value">
        /// The value to convert.
        /// </param>
        /// <param name="result">
        /// The result of converting the value.
        /// </param>
        /// <returns>
        /// <see langword="true" /> if conversion was successful; otherwise,
        /// <see langword="false" />.
        /// </returns>
        public bool TryConvert(TData value, out TData result)
        {
            // The value passes through unchanged and conversion never fails; TryConvertBack does
            // the same, so round trips are exact.
            result = value;
            return true;
        }

        /// <summary>
        /// Attempts to convert a value back.
        /// </summary>
        /// <param name="value">
        /// The value to convert back.
        /// </param>
        /// <param name="result">
        /// The result of converting the value back.
        /// </param>
        /// <returns>
        /// <see langword="true" /> if conversion was successful; otherwise,
        /// <see langword="false" />.
        /// </returns>
        public bool TryConvertBack(TData value, out TData result)
        {
            result = value;
            return true;
        }

        /// <summary>
        /// Returns the display name for this type of converter.
        /// </summary>
        /// <returns>The converter's name.</returns>
        public override string ToString()
        {
            return ("IdentityUnitConverter<{0}>: Unit={1}".FormatWithCurrentCulture(typeof(TData).Name, _unit));
        }
    }
}
