using System;
using System.Collections.Generic;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Represents a user displayable, potentially convertible, measurement unit such as: celsius, percentage, micrometers, etc.
    /// </summary>
    [Serializable]
    public abstract class Unit : IFormattable, IEquatable<Unit>
    {
        private const string LogCategory = "Unit";

        /// <summary>
        /// Primarily used to represent a unitless measurement, which is a measurement with no associated physical unit (e.g. a counter).
        /// </summary>
        public static Unit None
        {
            get { return NoneUnit.Instance; }
        }

        /// <summary>
        /// Typed, culture invariant, symbol.
        /// </summary>
        /// <remarks>
        /// "Unit.Symbol" is equivalent to ToString("symbol").
        /// </remarks>
        public string Symbol
        {
            get { return ToString(SymbolStandardFormat); }
        }

        /// <summary>
        /// Typed, culture invariant, name.
        /// </summary>
        /// <remarks>
        /// "Unit.Name" is equivalent to ToString("singular").
        /// </remarks>
        public string Name
        {
            get { return ToString(NameStandardFormat); }
        }

        /// <summary>
        /// Typed, culture invariant, plural name.
        /// </summary>
        /// <remarks>
        /// "Unit.PluralName" is equivalent to ToString("plural").
        /// </remarks>
        public string PluralName
        {
            get { return ToString(PluralNameStandardFormat); }
        }

        /// <summary>
        /// Determines if a unit conversion exists from this unit to the unit provided.
        /// </summary>
        /// <typeparam name="TData">The type to attempt conversion on.</typeparam>
        /// <param name="to">The unit to convert to.</param>
        /// <returns><c>true</c> if a converter exists; <c>false</c> otherwise.</returns>
        public bool CanConvert<TData>(Unit to)
        {
            var converter = GetConverter<TData>(to);
            return converter.CanConvert;
        }

        /// <summary>
        /// Converts a value from this unit to the unit provided.
        /// </summary>
        /// <typeparam name="TData">The type of the value to convert.</typeparam>
        /// <param name="to">The unit to convert the value to.</param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="result">The result of the conversion.</param>
        /// <returns><c>true</c> if the conversion could be performed; <c>false</c> otherwise.</returns>
        /// <remarks>
        /// If a conversion between this unit and the unit provided could not be performed <c>false</c> is returned.
        /// The input "value" may still be returned within the output "result" if appropriate.
        /// </remarks>
        public bool TryConvert<TData>(Unit to, TData value, out TData result)
        {
            var converter = GetConverter<TData>(to);
            return converter.TryConvert(value, out result);
        }

        /// <summary>
        /// Retrieves an <see cref="IUnitConverter{T}"/> that can convert between two units, if one exists.
        /// </summary>
        /// <typeparam name="TData">The type of value to include in conversion operations.</typeparam>
        /// <param name="to">The unit to convert to.</param>
        /// <returns>The converter object which can convert from this unit to <paramref name="to"/>.</returns>
        /// <remarks>
        /// The returned converter will never be <see langword="null"/>, even if no conversion is possible.
        /// Use <see cref="IUnitConverter{T}.CanConvert"/> to determine if any conversion is possible.
        /// </remarks>
        public IUnitConverter<TData> GetConverter<TData>(Unit to)
        {
            Validation.NotNull(Validation.GuardParam(to, "to"));

            // This resolves to the static two-unit overload, not the abstract per-unit
            // CreateConverter, so the identity, reverse and fallback handling always applies.
            return CreateConverter<TData>(this, to);
        }

        /// <summary>Returns a string representation of the unit.</summary>
        /// <returns>A string representation of the unit.</returns>
        /// <remarks>
        /// Equivalent to calling "Unit.ToString(null, null)"
        /// The string representation of the unit can be empty for a unitless measurement.
        /// </remarks>
        public sealed override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of the unit using the specified format.
        /// </summary>
        /// <param name="format">The display format.</param>
        /// <returns>A string representation of the unit.</returns>
        /// <remarks>
        /// Equivalent to calling "Unit.ToString(format, null)".
        /// Contract: Formatting a unit is never guaranteed to return localized values.
        /// </remarks>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        /// <summary>
        /// Returns a string representation of the unit using the specified format provider.
        /// </summary>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A string representation of the unit.</returns>
        /// <remarks>
        /// Equivalent to calling "Unit.ToString(null, formatProvider)".
        /// </remarks>
        public string ToString(IFormatProvider formatProvider)
        {
            return ToString(null, formatProvider);
        }

        /// <summary>
        /// Returns a string representation of the unit using the specified format and format provider.
        /// </summary>
        /// <param name="format">The display format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>A string representation of the unit.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The Core result is checked before it is returned, so an unrecognised format surfaces
            // here rather than as null text for the caller.
            var retValue = ToStringCore(format, formatProvider);
            Validation.FormatSuccessful(Validation.GuardValue(retValue, "format"));
            return retValue;
        }

        /// <summary>Determines whether the specified <see cref="System.Object"/> is equal to this instance.</summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; <c>false</c> otherwise.</returns>
        public sealed override bool Equals(object obj)
        {
            // Objects that are not units become null here, which is why EqualsCore must accept
            // null.
            return EqualsCore(obj as Unit);
        }

        /// <summary>Returns a hash code of this instance.</summary>
        /// <returns>A hash code of this instance.</returns>
        public sealed override int GetHashCode()
        {
            // Subclasses supply hash codes only through GetHashCodeCore, which must agree with
            // EqualsCore: equal units need equal hash codes.
            return GetHashCodeCore();
        }

        /// <summary>Determines whether two unit instances are equal.</summary>
        /// <param name="other">Another unit that this unit is to be compared.</param>
        /// <returns><c>true</c> if the two unit instances are equal; <c>false</c> otherwise.</returns>
        public bool Equals(Unit other)
        {
            return EqualsCore(other);
        }

        /// <summary>Determines whether two unit instances are equal.</summary>
        /// <param name="left">Left hand side unit.</param>
        /// <param name="right">Right hand side unit.</param>
        /// <returns><c>true</c> if the two unit instances are equal; <c>false</c> otherwise.</returns>
        public static bool operator ==(Unit left, Unit right)
        {
            // EqualityComparer<Unit>.Default treats two nulls as equal and a single null as
            // unequal before calling Equals(Unit). So EqualsCore never sees a null left operand,
            // and this operator is not called recursively.
            return EqualityComparer<Unit>.Default.Equals(left, right);
        }

        /// <summary>Determines whether two unit instances are not equal.</summary>
        /// <param name="left">Left hand side unit.</param>
        /// <param name="right">Right hand side unit.</param>
        /// <returns><c>true</c> if the two unit instances are not equal; <c>false</c> otherwise.</returns>
        public static bool operator !=(Unit left, Unit right)
        {
            return !EqualityComparer<Unit>.Default.Equals(left, right);
        }

        /// <summary>Override in subclass to implement the type-specific behavior.</summary>
        protected Unit()
        {
        }

        /// <summary>Use in subclass to create converter from this unit to another.</summary>
        /// <typeparam name="T">The type to create a converter for.</typeparam>
        /// <param name="to">The unit to convert to.</param>
        /// <returns>The created converter.</returns>
        protected abstract IUnitConverter<T> CreateConverter<T>(Unit to);

        /// <summary>Override in subclass to implement the type-specific behavior.</summary>
        /// <param name="format">The display format, if null or empty then the implementer defines the default behaviour.</param>
        /// <param name="formatProvider">The format provider, may be null.</param>
        /// <returns>A string representation of the measurement unit.</returns>
        /// <remarks>
        /// Invoked by Unit.ToString, Unit.ToString(IFormatProvider), Unit.ToString(string), and Unit.ToString(string, IFormatProvider).
        /// It is possible that ToStringCore is called with null values for both parameters.  It is the implementer of
        /// ToStringCore's responsibility to use a default format and format provider in this case.  The framework does not
        /// provide fallback values.
        /// </remarks>
        protected abstract string ToStringCore(string format, IFormatProvider formatProvider);

        /// <summary>Override in subclass to implement the type-specific behavior.</summary>
        /// <param name="other">The other <see cref="NationalInstruments.DataInfrastructure.Unit"/> to compare.</param>
        /// <returns><c>true</c> if the specified <see cref="NationalInstruments.DataInfrastructure.Unit"/> is equal to this instance; <c>false</c> otherwise.</returns>
        /// <remarks>
        /// The "other" argument may be null.
        /// </remarks>
        protected abstract bool EqualsCore(Unit other);

        /// <summary>Override in subclass to implement the type-specific behavior.</summary>
        /// <returns>A hash code of this instance.</returns>
        protected abstract int GetHashCodeCore();

        /// <summary>
        /// Performs a simple "match" on standard format specifier argument.
        /// </summary>
        /// <typeparam name="T">The type of the arguments to return.</typeparam>
        /// <param name="format">The "name" format, if null or empty then the "symbol" format will be used.</param>
        /// <param name="symbol">Symbol value to return if the format matches the symbol specifiers.</param>
        /// <param name="name">Value to return if the format matches the standard name specifier.</param>
        /// <param name="pluralName">Value to return if the format matches the plural name specifier.</param>
        /// <returns>Value (symbol, name or pluralName) that matches the specified format.</returns>
        protected static T MatchStandardFormatArgument<T>(string format, T symbol, T name, T pluralName)
        {
            // A null format falls back to the default, and surrounding whitespace is ignored, so "
            // sng " selects name and a blank format selects symbol. Matching is exact and case
            // sensitive, so "Symbol" matches nothing.
            switch ((format ?? DefaultFormat).Trim())
            {
                case DefaultFormat:
                case SymbolStandardFormat:
                case SymbolAlternateFormat:
                    return symbol;
                case NameStandardFormat:
                case NameAlternateFormat:
                    return name;
                case PluralNameStandardFormat:
                case PluralNameAlternateFormat:
                    return pluralName;
            }
            // Unrecognised formats yield default(T), which is null for reference types such as
            // string.
            return default(T);
        }

        private sealed class NoneUnit : Unit
        {
            public static readonly Unit Instance = new NoneUnit();

            private NoneUnit()
            {
            }

            protected override IUnitConverter<T> CreateConverter<T>(Unit to)
            {
                // None converts to any target by passing values through unchanged. Because
                // CreateConverter also tries the reverse direction, any unit without its own
                // converter to None gets this pass-through reversed.
                return new NoneUnitConverter<T>(to);
            }

            protected override string ToStringCore(string format, IFormatProvider formatProvider)
            {
                // Every format and provider gives the same text, so Symbol, Name and PluralName of
                // None are all equal.
                return DefaultFormat;
            }

            protected override bool EqualsCore(Unit other)
            {
                // The private constructor means only Instance is created here, so reference
                // identity is the equality rule. A constant hash code is consistent with that.
                return ReferenceEquals(this, other);
            }

            protected override int GetHashCodeCore()
            {
                return 0;
            }
        }

        /// <summary>
        ///  Implements "identity" converter -- convert from and to "None" unit
        /// </summary>
        /// <typeparam name="TData">The type of the value to convert.</typeparam>
        /// <remarks>While we can use "identity" converter instead of this, it
        /// really seems elegant to handle this way rather than leaking the
        /// "identity" converter concept.</remarks>
        private sealed class NoneUnitConverter<TData> : IUnitConverter<TData>
        {
            private readonly Unit _to;

            /// <summary>
            /// Initializes a new instance of the <see cref="NoneUnitConverter{TData}" /> class.
            /// </summary>
            /// <param name="to">The target unit.</param>
            /// <remarks>The "from" is always "None" so we don't need for that to be passed into us.</remarks>
            public NoneUnitConverter(Unit to)
            {
                _to = to;
            }

            /// <summary>
            /// Gets the unit the converter is converting from.
            /// </summary>
            public Unit From
            {
                get { return Unit.None; }
            }

            /// <summary>
            /// Gets the unit the converter is converting to.
            /// </summary>
            public Unit To
            {
                get { return _to; }
            }

            /// <summary>
            /// Gets a value indicating whether this instance can convert values.
            /// </summary>
            public bool CanConvert
            {
                get { return true; }
            }

            /// <summary>
            /// Gets a value indicating whether this instance can convert values back.
            /// </summary>
            public bool CanConvertBack
            {
                get { return true; }
            }

            /// <summary>
            /// Tries to convert the value.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <param name="result">The result of the conversion.</param>
            /// <returns><see langword="true" /> if the conversion was successful; otherwise
            /// <see langword="false" />.</returns>
            public bool TryConvert(TData value, out TData result)
            {
                // The value is returned as is for every TData, so no rounding or scaling happens
                // in either direction.
                result = value;
                return true;
            }

            /// <summary>
            /// Tries to convert the value back.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            /// <param name="result">The result of the conversion.</param>
            /// <returns><see langword="true" /> if the conversion was successful; otherwise
            /// <see langword="false" />.</returns>
            public bool TryConvertBack(TData value, out TData result)
            {
                result = value;
                return true;
            }
        }

        enum ConversionSupport
        {
            /// <summary>
            /// ForwardConversion means CanConvert only; AllConversion means both CanConvert and
            /// CanConvertBack.
            /// </summary>
            NoConversion = 0,
            ForwardConversion = 1,
            AllConversion = 2,
        }

        private static IUnitConverter<TData> CreateConverter<TData>(Unit from, Unit to)
        {
            IUnitConverter<TData> result;
            // Equivalence is whatever the source unit's EqualsCore says, so equal units never
            // reach either unit's CreateConverter.
            if (from.Equals(to))
            {
                Log.Verbose(LogCategory, "Using trivial converter for equivalent units '{0}' and '{1}'.", from, to);
                return new Primitives.IdentityUnitConverter<TData>(from);
            }

            IUnitConverter<TData> fromConverter;
            // The source unit is asked first, and the target unit is consulted for the reverse
            // direction only when that fails. For example, converting X to None: if X supplies
            // nothing, None supplies a pass-through None-to-X converter, which is then reversed.
            if (TryCreateDirectionalConverter(from, to, out fromConverter))
                result = fromConverter;
            else if (!TryCreateDirectionalConverter(to, from, out result) && fromConverter != null)
                result = fromConverter;

            if (result == null)
            {
                Log.Info(LogCategory, "Could not find valid converter from '{0}' to '{1}'.", from, to);
                // A converter is always returned, never null, because callers such as CanConvert
                // use it directly.
                return new Primitives.NoOpUnitConverter<TData>(from, to);
            }

            // Converters validated by IsConversionSupported start at the unit they were requested
            // for, and from differs from to here. So a result starting at the target unit came
            // from the reverse lookup and must be wrapped so its directions swap.
            if (to.Equals(result.From))
            {
                Log.Verbose(LogCategory, "Using reversed converter from '{0}' to '{1}': {2}", to, from, result);
                return new Primitives.ReversedUnitConverter<TData>(result);
            }

            Log.Verbose(LogCategory, "Using direct converter from '{0}' to '{1}': {2}", from, to, result);
            return result;
        }

        private static bool TryCreateDirectionalConverter<TData>(Unit from, Unit to, out IUnitConverter<TData> iconverter)
        {
            IUnitConverter<TData> forwardOnlyConverter;
            switch (IsConversionSupported(from, to, out forwardOnlyConverter))
            {
                case ConversionSupport.NoConversion:
                    // The converter is handed out even on failure so CreateConverter can fall back
                    // to it. It is null when none was created or when its units did not match.
                    iconverter = forwardOnlyConverter;
                    return false;
                case ConversionSupport.AllConversion:
                    iconverter = forwardOnlyConverter;
                    return true;
                case ConversionSupport.ForwardConversion:
                    // A forward-only converter is paired with the target unit's forward converter,
                    // if there is one, to supply the back direction.
                    iconverter = CombineForwardConverters(from, to, forwardOnlyConverter);
                    return true;
            }
            iconverter = forwardOnlyConverter;
            return false;
        }

        private static IUnitConverter<TData> CombineForwardConverters<TData>(Unit from, Unit to, IUnitConverter<TData> forwardOnlyConverter)
        {
            IUnitConverter<TData> backwardOnlyConverter;
            // If the target unit offers no forward converter back to the source, the forward-only
            // converter is returned alone and still reports CanConvertBack false.
            if (IsConversionSupported(to, from, out backwardOnlyConverter) == ConversionSupport.NoConversion)
                return forwardOnlyConverter;

            Log.Verbose(LogCategory, "Combining converters into one: '{0}' converter '{1}', and '{2}' converter '{3}'", from, forwardOnlyConverter, to, backwardOnlyConverter);
            return new Primitives.CompositeUnitConverter<TData>(forwardOnlyConverter, backwardOnlyConverter);
        }

        private static ConversionSupport IsConversionSupported<TData>(
            Unit from, Unit to, out IUnitConverter<TData> uc)
        {
            uc = from.CreateConverter<TData>(to);
            if (uc == null)
                return ConversionSupport.NoConversion;

            if (!from.Equals(uc.From) || !to.Equals(uc.To))
            {
                Log.Warning(
                    LogCategory,
                    "Expected CreateConverter<{0}> to return unit converter from '{1}' to '{2}', but received unusable converter from '{3}' to '{4}'.",
                    typeof(TData).Name,
                    from, to,
                    uc.From, uc.To);
                // Cleared because callers read this out value even when NoConversion is returned,
                // and a converter for the wrong units must not become their fallback.
                uc = null;
                return ConversionSupport.NoConversion;
            }

            // Check all-conversion converters before forward-only converters.
            if (uc.CanConvert && uc.CanConvertBack)
                return ConversionSupport.AllConversion;

            if (uc.CanConvert)
                return ConversionSupport.ForwardConversion;

            // A converter that can only convert back counts as no conversion in this direction,
            // though the caller may still reverse it.
            return ConversionSupport.NoConversion;
        }

        /// <summary>
        /// Format names are compared after trimming, exactly and case sensitively. DefaultFormat
        /// also serves as the text that None renders.
        /// </summary>
        private const string DefaultFormat = "";
        private const string SymbolStandardFormat = "symbol";
        private const string SymbolAlternateFormat = "sym";
        private const string NameStandardFormat = "singular";
        private const string NameAlternateFormat = "sng";
        private const string PluralNameStandardFormat = "plural";
        private const string PluralNameAlternateFormat = "pl";
    }
}
