namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Converts values of <typeparamref name="TData"/> from one unit to another.
    /// </summary>
    /// <typeparam name="TData">The type of the converted values.</typeparam>
    public interface IUnitConverter<TData>
    {
        /// <summary>Gets the unit converted from.</summary>
        Unit From { get; }

        /// <summary>Gets the unit converted to.</summary>
        Unit To { get; }

        /// <summary>Gets a value indicating whether values can be converted.</summary>
        bool CanConvert { get; }

        /// <summary>Gets a value indicating whether values can be converted back.</summary>
        bool CanConvertBack { get; }

        /// <summary>Converts a value from <see cref="From"/> to <see cref="To"/>.</summary>
        bool TryConvert(TData value, out TData result);

        /// <summary>Converts a value from <see cref="To"/> back to <see cref="From"/>.</summary>
        bool TryConvertBack(TData value, out TData result);
    }
}
