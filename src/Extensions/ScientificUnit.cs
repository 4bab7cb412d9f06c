using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using NationalInstruments.DataInfrastructure.Internal;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// This type represents SI units of scientific measurement
    /// (e.g. time, distance, molecular weight)
    /// </summary>
    /// <remarks>
    /// Scientific units are the base units found in the International System of Units (SI).
    /// A scientific unit can be a <see cref="NamedUnit">named unit</see>,
    /// which is one of the seven base units in the SI, or some familiar derivatives such as
    /// the degree Celsius or the Newton, or it can be a
    /// <see cref="Unit.IsCompoundUnit">compound unit</see>.
    /// The most familiar units such as joules, calories, acceleration, capacitance, inductance
    /// and voltage are all compound units. A compound unit is created by multiplying or
    /// dividing multiple named units to yield a composite value whose
    /// <see cref="ScientificUnit.GetFormula">formula</see> may be longer than one term.
    /// Named units can optionally be assigned an <see cref="SIPrefix"/>
    /// to scale the unit by powers of ten from 10<sup>-24</sup> to 10<sup>+24</sup>.
    /// The act of combining the terms is represented by the <see cref="Multiply"/> and
    /// <see cref="Divide"/> methods, while the act of powering a unit
    /// is represented by <see cref="RaiseToPower"/>.
    /// </remarks>
    [Serializable]
    public sealed class ScientificUnit : Unit, IEquatable<ScientificUnit>
    {
        #region Standard Units

        /// <summary>
        /// Gets the meter-based unit that measures length
        /// </summary>
        public static ScientificUnit Meter => NamedUnits[NamedUnit.Meter];

        /// <summary>
        /// Gets the gram- or kilogram-based unit that measures mass
        /// </summary>
        public static ScientificUnit Kilogram => NamedUnits[NamedUnit.Kilogram];

        /// <summary>
        /// Gets the unit that measures time
        /// </summary>
        public static ScientificUnit Second => NamedUnits[NamedUnit.Second];

        /// <summary>
        /// Gets the unit that measures electric current
        /// </summary>
        public static ScientificUnit Ampere => NamedUnits[NamedUnit.Ampere];

        /// <summary>
        /// Gets the kelvin-based unit that measures thermodynamic temperature
        /// </summary>
        public static ScientificUnit Kelvin => NamedUnits[NamedUnit.Kelvin];

        /// <summary>
        /// Gets the unit that measures the amount of material in a sample
        /// </summary>
        public static ScientificUnit Mole => NamedUnits[NamedUnit.Mole];

        /// <summary>
        /// Gets the unit that measures luminous intensity
        /// </summary>
        public static ScientificUnit Candela => NamedUnits[NamedUnit.Candela];

        /// <summary>
        /// Gets the dimensionless unit one
        /// </summary>
        public static ScientificUnit One => NamedUnits[NamedUnit.One];

        /// <summary>
        /// Gets the dimensionless unit of angular measure, equal to the quotient
        /// of the arc length and the radius
        /// </summary>
        public static ScientificUnit Radian => NamedUnits[NamedUnit.Radian];

        /// <summary>
        /// Gets the unit that measures frequency in cycles per second
        /// </summary>
        public static ScientificUnit Hertz => NamedUnits[NamedUnit.Hertz];

        /// <summary>
        /// Gets the unit that measures energy, work, or amount of heat
        /// </summary>
        public static ScientificUnit Joule => NamedUnits[NamedUnit.Joule];

        /// <summary>
        /// Gets the kg-based unit that measures force or thrust
        /// </summary>
        public static ScientificUnit Newton => NamedUnits[NamedUnit.Newton];

        /// <summary>
        /// Gets the ohmic unit that measures electrical resistance
        /// </summary>
        public static ScientificUnit Ohm => NamedUnits[NamedUnit.Ohm];

        /// <summary>
        /// Gets the N/m²-based unit that measures pressure
        /// </summary>
        public static ScientificUnit Pascal => NamedUnits[NamedUnit.Pascal];

        /// <summary>
        /// Gets the unit that measures voltage
        /// </summary>
        public static ScientificUnit Volt => NamedUnits[NamedUnit.Volt];

        /// <summary>
        /// Gets the unit that measures power, equal to the rate of energy transfer
        /// </summary>
        public static ScientificUnit Watt => NamedUnits[NamedUnit.Watt];

        /// <summary>
        /// Gets the °C unit that measures Celsius temperature
        /// </summary>
        public static ScientificUnit DegreeCelsius => NamedUnits[NamedUnit.DegreeCelsius];

        /// <summary>
        /// Gets the unit that measures velocity
        /// </summary>
        public static ScientificUnit MeterPerSecond => PrecomposedUnits[PrecomposedUnit.MeterPerSecond];

        /// <summary>
        /// Gets the unit that measures acceleration
        /// </summary>
        public static ScientificUnit MeterPerSecondSquared => PrecomposedUnits[PrecomposedUnit.MeterPerSecondSquared];

        #endregion Standard Units

        /// <summary>
        /// Values equal the NamedUnit values of the seven base units, so the two enums cast into
        /// each other. They also run from 1 to 7, which ExtractScaleAndPowers relies on for
        /// indexing.
        /// </summary>
        private enum Dimension
        {
            Length = (int)NamedUnit.Meter,
            Mass = (int)NamedUnit.Kilogram,
            Time = (int)NamedUnit.Second,
            ElectricCurrent = (int)NamedUnit.Ampere,
            ThermodynamicTemperature = (int)NamedUnit.Kelvin,
            AmountOfSubstance = (int)NamedUnit.Mole,
            LuminousIntensity = (int)NamedUnit.Candela
        }

        private const Dimension MinDimension = Dimension.Length;
        private const Dimension MaxDimension = Dimension.LuminousIntensity;

        /// <summary>
        /// Defines the set of named, base units that ship with the SI, along with some widely-used derived units
        /// </summary>
        private enum NamedUnit
        {
            /// <summary>
            /// Indicates that the unit is not one of the named units
            /// </summary>
            compound_unit, // use lower-case for backwards compatibility
            /// <summary>
            /// Indicates that the unit is <see cref="Meter"/>
            /// </summary>
            Meter,
            /// <summary>
            /// Indicates that the unit is <see cref="Kilogram"/>
            /// </summary>
            Kilogram,
            /// <summary>
            /// Indicates that the unit is <see cref="Second"/>
            /// </summary>
            Second,
            /// <summary>
            /// Indicates that the unit is <see cref="Ampere"/>
            /// </summary>
            Ampere,
            /// <summary>
            /// Indicates that the unit is <see cref="Kelvin"/>
            /// </summary>
            Kelvin,
            /// <summary>
            /// Indicates that the unit is <see cref="Mole"/>
            /// </summary>
            Mole,
            /// <summary>
            /// Indicates that the unit is <see cref="Candela"/>
            /// </summary>
            Candela,
            /// <summary>
            /// Indicates that the unit is the gram
            /// </summary>
            Gram,
            /// <summary>
            /// Indicates that the unit is <see cref="One"/>
            /// </summary>
            One,
            /// <summary>
            /// Indicates that the unit is <see cref="Radian"/>
            /// </summary>
            Radian,
            /// <summary>
            /// Indicates that the unit is <see cref="Hertz"/>
            /// </summary>
            Hertz,
            /// <summary>
            /// Indicates that the unit is <see cref="Joule"/>
            /// </summary>
            Joule,
            /// <summary>
            /// Indicates that the unit is <see cref="Newton"/>
            /// </summary>
            Newton,
            /// <summary>
            /// Indicates that the unit is <see cref="Ohm"/>
            /// </summary>
            Ohm,
            /// <summary>
            /// Indicates that the unit is <see cref="Pascal"/>
            /// </summary>
            Pascal,
            /// <summary>
            /// Indicates that the unit is <see cref="Volt"/>
            /// </summary>
            Volt,
            /// <summary>
            /// Indicates that the unit is <see cref="Watt"/>
            /// </summary>
            Watt,
            /// <summary>
            /// Indicates that the unit is <see cref="DegreeCelsius"/>
            /// </summary>
            DegreeCelsius
        }

        private enum PrecomposedUnit
        {
            /// <summary>
            /// Indicates that the unit is <see cref="MeterPerSecond"/>
            /// </summary>
            MeterPerSecond,
            /// <summary>
            /// Indicates that the unit is <see cref="MeterPerSecondSquared"/>
            /// </summary>
            MeterPerSecondSquared
        }

        /// <summary>
        /// The ReferenceEquals checks against One and DegreeCelsius rely on these maps handing back
        /// the same instance for each key.
        /// </summary>
        private static readonly LazyMap<NamedUnit, ScientificUnit> NamedUnits =
            new LazyMap<NamedUnit, ScientificUnit>(CreateNamedUnit);

        private static readonly LazyMap<PrecomposedUnit, ScientificUnit> PrecomposedUnits =
            new LazyMap<PrecomposedUnit, ScientificUnit>(CreatePrecomposedUnit);

        private readonly NamedUnit _namedUnit;
        private readonly SIPrefix _prefix;
        /// <summary>
        /// This is the exponent of a named unit. It is 1 for compound units, whose exponents live
        /// in their components.
        /// </summary>
        private readonly RationalInt32 _power;

        // If _components is non-null, this ScientificUnit is a complex unit or a modified named unit
        // Note that _components can be empty, which it will be for One
        // In addition, it must be in the correct order for any of our assumptions about it to apply
        private readonly ReadOnlyCollection<ScientificUnit> _components;

        // The _formula consists of base named units
        private ReadOnlyCollection<ScientificUnit> _formula;

        // components is null for a base unit, and empty for One
        private ScientificUnit(NamedUnit namedUnit, SIPrefix prefix, RationalInt32 power, ReadOnlyCollection<ScientificUnit> components)
        {
            _namedUnit = namedUnit;
            _prefix = prefix;
            _power = power;
            _components = components;
        }

        /// <summary>
        /// Constructor for the seven base units. _components stays null, which is what IsBaseUnit
        /// tests, and the formula is the unit itself.
        /// </summary>
        private ScientificUnit(Dimension dimension)
        {
            _namedUnit = (NamedUnit)dimension;
            _prefix = GetDefaultPrefix(_namedUnit);
            _power = RationalInt32.One;
            _formula = new ReadOnlyCollection<ScientificUnit>(new[] { this });
        }

        private ScientificUnit(NamedUnit namedUnit, params ScientificUnit[] components)
            : this(namedUnit, SIPrefix.None, RationalInt32.One, new ReadOnlyCollection<ScientificUnit>(components))
        { }

        /// <summary>
        /// A compound unit has no name, no prefix and power 1; everything lives in its components.
        /// </summary>
        private ScientificUnit(ReadOnlyCollection<ScientificUnit> components)
        {
            _namedUnit = NamedUnit.compound_unit;
            _prefix = SIPrefix.None;
            _power = RationalInt32.One;
            _components = components;
        }

        /// <summary>
        /// The empty components of <see cref="One"/>.
        /// </summary>
        private static ReadOnlyCollection<ScientificUnit> NoComponents => One._components;

        /// <summary>
        /// Gram is absent because the gram unit carries NamedUnit.Kilogram.
        /// </summary>
        private static bool IsBaseNamedUnit(NamedUnit namedUnit)
        {
            switch (namedUnit)
            {
                case NamedUnit.Meter:
                case NamedUnit.Kilogram:
                case NamedUnit.Second:
                case NamedUnit.Ampere:
                case NamedUnit.Kelvin:
                case NamedUnit.Mole:
                case NamedUnit.Candela:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets a <see cref="bool"/> value indicating whether the unit is a base unit, which has no components
        /// </summary>
        public bool IsBaseUnit => _components == null;

        /// <summary>
        /// Gets a <see cref="bool"/> value indicating whether the unit is a
        /// <see cref="NamedUnit">named unit</see> as opposed to a
        /// <see cref="Unit.IsCompoundUnit">compound unit</see>
        /// </summary>
        public bool IsNamedUnit => _namedUnit != NamedUnit.compound_unit;

        /// <summary>
        /// Gets the scaling factor to apply to the named unit to obtain multiples of the unit,
        /// if the unit is a <see cref="NamedUnit">named unit</see>.
        /// </summary>
        public SIPrefix Prefix => _prefix;

        /// <summary>
        /// Gets the exponent used to determine to which power the named unit is raised,
        /// if the unit is a <see cref="NamedUnit">named unit</see>.
        /// </summary>
        public RationalInt32 Power => _power;

        /// <summary>
        /// The kilogram, not the gram, is the base unit, so its default prefix is kilo.
        /// </summary>
        private static SIPrefix GetDefaultPrefix(NamedUnit namedUnit)
        {
            return namedUnit == NamedUnit.Kilogram ? SIPrefix.Kilo : SIPrefix.None;
        }

        /// <summary>
        /// A named unit at its default prefix and power 1 is the cached instance from NamedUnits.
        /// </summary>
        private static bool IsDefaultUnit(NamedUnit namedUnit, SIPrefix prefix, RationalInt32 power)
        {
            var defaultPrefix = GetDefaultPrefix(namedUnit);
            if (prefix != defaultPrefix) return false;
            return power == RationalInt32.One;
        }

        /// <summary>
        /// Factory for NamedUnits. Derived units read other entries, so these definitions must
        /// never refer to each other in a cycle.
        /// </summary>
        private static ScientificUnit CreateNamedUnit(NamedUnit namedUnit)
        {
            ScientificUnit unit;
            switch (namedUnit)
            {
                case NamedUnit.Meter:
                case NamedUnit.Kilogram:
                case NamedUnit.Second:
                case NamedUnit.Ampere:
                case NamedUnit.Kelvin:
                case NamedUnit.Mole:
                case NamedUnit.Candela:
                    // The base units' enum values equal their Dimension values.
                    unit = new ScientificUnit((Dimension)namedUnit);
                    break;
                case NamedUnit.Gram:
                    // Gram is Kilogram with its default kilo removed. Its _namedUnit stays
                    // Kilogram, so NamedUnit.Gram only serves as a key and never appears on a
                    // unit.
                    unit = Kilogram.ChangePrefix(SIPrefix.None);
                    break;
                case NamedUnit.One:
                    unit = new ScientificUnit(namedUnit, EnumerableExtensions.EmptyArray<ScientificUnit>());
                    // One has an empty component list and an equally empty formula; NoComponents
                    // reuses this list.
                    unit._formula = unit._components;
                    break;
                case NamedUnit.DegreeCelsius:
                    // °C's only component is Kelvin, so its formula equals Kelvin's. Equals and
                    // ConstructConvertor special-case it for that reason.
                    unit = new ScientificUnit(namedUnit, Kelvin);
                    break;
                case NamedUnit.Radian:
                    // Components are listed in CompareComponentsForSorting order. GetFormula uses
                    // them unchanged as the formula when they are all base units at the default
                    // prefix.
                    unit = new ScientificUnit(namedUnit, Meter, Meter.RaiseToPower(RationalInt32.MinusOne));
                    break;
                case NamedUnit.Hertz:
                    unit = new ScientificUnit(namedUnit, Second.RaiseToPower(RationalInt32.MinusOne));
                    break;
                case NamedUnit.Newton:
                    unit = new ScientificUnit(namedUnit, Meter, Kilogram, Second.RaiseToPower((RationalInt32)(-2)));
                    break;
                case NamedUnit.Pascal:
                    unit = new ScientificUnit(namedUnit, Newton, Meter.RaiseToPower((RationalInt32)(-2)));
                    break;
                case NamedUnit.Joule:
                    unit = new ScientificUnit(namedUnit, Newton, Meter);
                    break;
                case NamedUnit.Watt:
                    unit = new ScientificUnit(namedUnit, Joule, Second.RaiseToPower(RationalInt32.MinusOne));
                    break;
                case NamedUnit.Volt:
                    unit = new ScientificUnit(namedUnit, Watt, Ampere.RaiseToPower(RationalInt32.MinusOne));
                    break;
                case NamedUnit.Ohm:
                    unit = new ScientificUnit(namedUnit, Volt, Ampere.RaiseToPower(RationalInt32.MinusOne));
                    break;
                default:
                    // compound_unit maps to One.
                    unit = One;
                    break;
            }
            return unit;
        }

        private static ScientificUnit CreatePrecomposedUnit(PrecomposedUnit precomposedUnit)
        {
            ScientificUnit[] components;
            switch (precomposedUnit)
            {
                case PrecomposedUnit.MeterPerSecond:
                    // As with the named units, these components must already be in sorted order.
                    components = new[] { Meter, Second.RaiseToPower(RationalInt32.MinusOne) };
                    break;
                case PrecomposedUnit.MeterPerSecondSquared:
                    components = new[] { Meter, Second.RaiseToPower((RationalInt32)(-2)) };
                    break;
                default:
                    // An unknown key gives a compound with no components.
                    components = EnumerableExtensions.EmptyArray<ScientificUnit>();
                    break;
            }
            return new ScientificUnit(new ReadOnlyCollection<ScientificUnit>(components));
        }

        /// <summary>
        /// Scales the unit by <see cref="SIPrefix"/> to obtain multiples of the unit.
        /// </summary>
        /// <param name="prefix">
        /// The <see cref="SIPrefix "/>to replace with the unit's current
        /// <see cref="ScientificUnit.Prefix">Prefix</see>.
        /// </param>
        /// <returns>
        /// A new <see cref="ScientificUnit" /> with the new <see cref="ScientificUnit.Prefix" />.
        /// </returns>
        /// <exception cref="ArgumentException"><paramref name="prefix"/> is not a
        /// valid <see cref="SIPrefix" /> value.</exception>
        /// <exception cref="InvalidOperationException"><see cref="IsCompoundUnit"/>
        /// equals <see langword="true"/>. Compound units cannot be assigned a <see cref="SIPrefix"/>
        /// by this method</exception>
        public ScientificUnit ChangePrefix(SIPrefix prefix)
        {
            Validation.EnumIsDefined(Validation.GuardParam(prefix, "prefix"));
            Validation.GuardValue(this, "this").Satisfies(IsNamedUnit, "Prefix can only be assigned to named units.");

            if (prefix == Prefix)
                return this;

            // Returning to the default prefix at power 1 gives the cached unit, so gram changed to
            // kilo is Kilogram itself.
            if (IsDefaultUnit(_namedUnit, prefix, _power))
                return NamedUnits[_namedUnit];

            Validation.GuardValue(this, "this").IsModifiableNamedUnit(true);
            // The new unit keeps this unit as its single component.
            return new ScientificUnit(_namedUnit, prefix, _power, ToReadOnlyCollection());
        }

        /// <summary>
        /// Raises the unit to the specified <paramref name="power"/>.
        /// </summary>
        /// <param name="power">the exponent to which this unit is to be raised</param>
        /// <returns>A new <see cref="ScientificUnit" /> with the new <see cref="ScientificUnit.Power" />.</returns>
        /// <exception cref="InvalidOperationException"><see cref="IsCompoundUnit"/>
        /// equals <see langword="true"/>, and <paramref name="power"/> does not equal
        /// <see langword="0"/> or <see langword="1"/>. Compound units cannot be raised
        /// to an intermediate power</exception>
        public ScientificUnit RaiseToPower(RationalInt32 power)
        {
            // Any unit raised to zero is One.
            if (power == RationalInt32.Zero)
                return One;
            // One stays One at every power.
            if (power == RationalInt32.One || _namedUnit == NamedUnit.One)
                return this;

            if (IsNamedUnit)
            {
                Validation.GuardValue(this, "this").IsModifiableNamedUnit(false);
                // Powers multiply, so (m²)^(1/2) gives m.
                var newPower = RationalInt32.Normalize(_power*power);

                // Landing back on power 1 at the default prefix returns the cached instance, so
                // reference checks against the static units keep working.
                return IsDefaultUnit(_namedUnit, _prefix, newPower)
                    ? NamedUnits[_namedUnit]
                    : new ScientificUnit(_namedUnit, _prefix, newPower, ToReadOnlyCollection());
            }

            // A compound raises each component without merging them. The re-sort is needed because
            // negating powers swaps the order of positive and negative entries of the same named
            // unit.
            var newComponents = new ScientificUnit[_components.Count];
            for (int i = 0; i < newComponents.Length; i++)
                newComponents[i] = _components[i].RaiseToPower(power);

            Array.Sort(newComponents, CompareComponentsForSorting);
            return new ScientificUnit(new ReadOnlyCollection<ScientificUnit>(newComponents));
        }

        /// <summary>
        /// Obtains the units that compose this unit
        /// </summary>
        /// <returns>The components of the unit; for a base unit, an empty collection of units</returns>
        public ReadOnlyCollection<ScientificUnit> GetComponents()
        {
            return _components ?? NoComponents;
        }

        /// <summary>
        /// Constructs the formula of this unit as a sequence produced by
        /// multiplying together the base units
        /// </summary>
        /// <returns>a collection of units whose terms can be multiplied
        /// together to produce a term equal to this unit</returns>
        public ReadOnlyCollection<ScientificUnit> GetFormula()
        {
            // The formula is computed on first use and cached. It contains only the seven base
            // units, each with its own prefix and power, with this unit's prefix and power pushed
            // down into them. Joule gives [m², kg, s⁻²] and kN gives [km, kg, s⁻²].
            if (_formula == null)
            {
                // A base unit is its own formula even when prefixed or powered, so km² gives
                // [km²].
                if (IsBaseNamedUnit(_namedUnit))
                {
                    _formula = new ReadOnlyCollection<ScientificUnit>(new[] { this });
                }
                else
                {
                    // Quick check to see if the components already form our formula
                    if (IsDefaultUnit(_namedUnit, Prefix, Power) && _components.All(u => IsBaseNamedUnit(u._namedUnit)))
                        _formula = _components;
                    else
                        _formula = Multiply(_components, _prefix, _power);
                }
            }
            return _formula;
        }

        /// <summary>
        /// Multiplies two scientific units, simplifying the product if possible.
        /// </summary>
        /// <param name="left">The first unit in the product.</param>
        /// <param name="right">The second unit in the product.</param>
        /// <returns>The simplified product of <paramref name="left" /> multiplied by
        /// <paramref name="right" />.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="left" />
        /// or <paramref name="right" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">In an instance where
        /// <see cref="IsCompoundUnit"/> is true and <see cref="IsNamedUnit"/> is true,
        /// and <see cref="NamedUnit"/> does not equal <see cref="NamedUnit.One" />.
        /// This method can only combine named or compound units when their power equals 1.</exception>
        public static ScientificUnit Multiply(ScientificUnit left, ScientificUnit right)
        {
            Validation.NotNull(Validation.GuardParam(left, "left"));
            Validation.NotNull(Validation.GuardParam(right, "right"));

            // One is recognized only by reference, as the cached instance.
            if (ReferenceEquals(right, One))
                return left;
            if (ReferenceEquals(left, One))
                return right;

            // create a list and add each unit
            var components = new List<ScientificUnit>();

            // A named unit enters whole, even a derived one such as N, while a compound
            // contributes its components.
            if (left.IsNamedUnit)
            {
                Validation.GuardParam(left, "left").IsCombinableNamedUnit();
                components.Add(left);
            }
            else
                components.AddRange(left._components);

            if (right.IsNamedUnit)
            {
                Validation.GuardParam(right, "right").IsCombinableNamedUnit();
                components.Add(right);
            }
            else
                components.AddRange(right._components);

            // Sorting brings equal units together so they can be merged: m·m becomes m².
            components.Sort(CompareComponentsForSorting);

            // let Multiply apply any simplifications it finds
            var formula = Multiply(components);
            // A single surviving entry is returned as is, so m·m returns the named unit m² rather
            // than a compound.
            return formula.Count == 1 ? formula[0] : new ScientificUnit(formula);
        }

        /// <summary>
        /// Divides a scientific unit by another, simplifying the quotient if possible.
        /// </summary>
        /// <param name="left">The dividend.</param>
        /// <param name="right">The divisor.</param>
        /// <returns>The simplified quotient of <paramref name="left" /> divided by
        /// <paramref name="right" />.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="left" />
        /// or <paramref name="right" /> is <see langword="null" />.</exception>
        public static ScientificUnit Divide(ScientificUnit left, ScientificUnit right)
        {
            Validation.NotNull(Validation.GuardParam(left, "left"));
            Validation.NotNull(Validation.GuardParam(right, "right")).IsCombinableNamedUnit();

            // Division is multiplication by the inverse, so m/s is m·s⁻¹.
            var reducedRight = right.RaiseToPower(RationalInt32.MinusOne);
            return Multiply(left, reducedRight);
        }

        /// <summary>
        /// Multiplies two scientific units, simplifying the product if possible.
        /// </summary>
        /// <param name="left">The first unit in the product.</param>
        /// <param name="right">The second unit in the product.</param>
        /// <returns>The simplified product of <paramref name="left" /> multiplied by
        /// <paramref name="right" />.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="left" />
        /// or <paramref name="right" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">In an instance where
        /// <see cref="IsCompoundUnit"/> is true and <see cref="IsNamedUnit"/> is true,
        /// and <see cref="NamedUnit"/> does not equal <see cref="NamedUnit.One" />.
        /// This method can only combine named or compound units when their power equals 1.</exception>
        public static ScientificUnit operator *(ScientificUnit left, ScientificUnit right)
        {
            return Multiply(left, right);
        }

        /// <summary>
        /// Divides a scientific unit by another, simplifying the quotient if possible.
        /// </summary>
        /// <param name="left">The dividend.</param>
        /// <param name="right">The divisor.</param>
        /// <returns>The simplified quotient of <paramref name="left" /> divided by
        /// <paramref name="right" />.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="left" />
        /// or <paramref name="right" /> is <see langword="null" />.</exception>
        public static ScientificUnit operator /(ScientificUnit left, ScientificUnit right)
        {
            return Divide(left, right);
        }

        /// <summary>
        /// Formats the scientific unit as a human-readable <see cref="string" /> representation
        /// </summary>
        /// <param name="format">The <see cref="string" /> that names the standard format: the symbol,
        /// the singular name or the plural name of each named unit.
        /// <para/>
        /// If the first letter of <paramref name="format"/> is upper case, a name or plural name
        /// is returned with its first letter capitalized.
        /// </param>
        /// <param name="formatProvider">
        /// The <see cref="IFormatProvider"/> that dictates how the resulting string is formatted.
        /// </param>
        /// <returns>a culture-dependent textual representation of the unit, or <see langword="null"/>
        /// if <paramref name="format"/> is not recognized</returns>
        protected override string ToStringCore(string format, IFormatProvider formatProvider)
        {
            bool capitalized = ExtractCapitalizedFormatArgument(ref format);
            var standardFormat = MatchStandardFormatArgument(format, StandardFormat.Symbol, StandardFormat.Name, StandardFormat.PluralName);

            if (standardFormat == StandardFormat.Unrecognized)
                return null;

            var builder = new StringBuilder();

            if (IsNamedUnit)
                AppendNamedUnitFormat(builder, standardFormat, _prefix, _namedUnit, _power, true);
            else
            {
                // indexOfFirstPositive ends at the last component with a non-negative power, and
                // negativePower ends holding the last component's sign.
                int indexOfFirstPositive = -1;
                int numFormatInteger = 0;
                int numNegative = 0;
                bool negativePower = false;
                for (int i = 0; i < _components.Count; i++)
                {
                    var component = _components[i];
                    if (component.Power.Denominator == 1 && component.Power.Numerator >= -3 && component.Power.Numerator <= 3)
                        numFormatInteger++;
                    negativePower = component.Power.Numerator < 0;
                    if (negativePower)
                        numNegative++;
                    else
                        indexOfFirstPositive = i;
                }
                // True when there is exactly one negative power and it is the last component, as
                // in m·s⁻².
                bool onlyOneNegative = (numNegative == 1 && negativePower);
                // Fractional form means no negative powers, or a single trailing one that can go
                // after "per" or "⁄".
                bool fractionalForm = numNegative == 0 || onlyOneNegative;
                // The word form ("squared", "cubic", "per") additionally needs every power to be
                // an integer from -3 to 3.
                bool multiplyForm = fractionalForm
                                    && numFormatInteger == _components.Count;
                bool symbolic = standardFormat == StandardFormat.Symbol;
                for (int i = 0; i < _components.Count; i++)
                {
                    var component = _components[i];

                    NamedUnit namedUnit = component._namedUnit;
                    SIPrefix prefix = component._prefix;
                    RationalInt32 power = component._power;

                    // In plural form only the component at indexOfFirstPositive is plural, as in
                    // "meters per second".
                    StandardFormat intChoice = (standardFormat == StandardFormat.PluralName)
                        ? ((i == indexOfFirstPositive) ? StandardFormat.PluralName : StandardFormat.Name)
                        : standardFormat;

                    // With "per" or "⁄" the negative power is printed positive after the
                    // separator. m·s⁻² gives "meters per second squared" as a plural name, and as
                    // a symbol gives m⁄s with a caret exponent.
                    bool addPerKeyword = (component.Power.Numerator < 0)
                        && (multiplyForm || (fractionalForm && symbolic));
                    // Symbols are joined with U+202F narrow no-break space or the fraction slash
                    // U+2044; names are joined with a space or " per ".
                    string seperator;
                    if (i == 0)
                        seperator = "";
                    else if (addPerKeyword)
                    {
                        seperator = symbolic ? "⁄" : " per ";
                        power = new RationalInt32(-power.Numerator, power.Denominator);
                    }
                    else
                        seperator = symbolic ? "\u202F" : " ";

                    builder.Append(seperator);

                    AppendNamedUnitFormat(builder, intChoice, prefix, namedUnit, power, multiplyForm);
                }
            }
            // Symbols are never capitalized, since case changes their meaning (m versus M).
            if (capitalized && standardFormat != StandardFormat.Symbol)
                builder[0] = RuntimeCompatibility.ToUpper(builder[0], formatProvider as CultureInfo ?? CultureInfo.CurrentCulture);

            return builder.ToString();
        }

        /// <summary>
        /// Attempts to parse a <see cref="ScientificUnit"/> from a human readable string, according to the provided <see cref="CultureInfo"/>
        /// </summary>
        /// <inheritdoc cref="Unit.TryParse"/>
        public static bool TryParse(string input, IFormatProvider formatProvider, out ScientificUnit unit)
        {
            // A formatProvider that is not a CultureInfo falls back to the current culture.
            CultureInfo formatCulture = formatProvider as CultureInfo ?? CultureInfo.CurrentCulture;
            // Null input parses as empty text, which matches nothing and fails.
            unit = ParseInstance(input ?? "", formatCulture);
            return unit != null;
        }

        /// <summary>
        /// Attempts to parse a <see cref="ScientificUnit"/> from a human readable string, according to <see cref="CultureInfo.CurrentCulture" />
        /// </summary>
        /// <inheritdoc cref="Unit.TryParse"/>
        public static bool TryParse(string input, out ScientificUnit unit)
        {
            return TryParse(input, null, out unit);
        }

        /// <summary>
        /// Attempts to parse a <see cref="ScientificUnit"/> from a human readable string according to the provided <see cref="IFormatProvider"/>
        /// </summary>
        /// <param name="input">The string to parse into a <see cref="ScientificUnit" /></param>
        /// <param name="formatProvider">The <see cref="IFormatProvider"/> that determines how <see cref="string" /> conversions and comparisons occur</param>
        /// <returns>A valid <see cref="ScientificUnit" /> as indicated by <paramref name="input"/></returns>
        /// <exception cref="FormatException"><paramref name="input" /> cannot be resolved into a <see cref="ScientificUnit" /></exception>
        public static ScientificUnit Parse(string input, IFormatProvider formatProvider)
        {
            ScientificUnit result;
            TryParse(input, formatProvider, out result);
            // TryParse leaves result null on failure; this reports that failure for the input.
            Validation.ParseSuccessful(Validation.GuardParam(result, "input"), input, typeof (ScientificUnit));
            return result;
        }

        /// <summary>
        /// Attempts to parse a <see cref="ScientificUnit"/> from a human readable string according to <see cref="CultureInfo.CurrentCulture" />
        /// </summary>
        /// <inheritdoc cref="ScientificUnit.Parse(System.String,System.IFormatProvider)" />
        public static ScientificUnit Parse(string input)
        {
            return Parse(input, null);
        }

        /// <summary>
        /// Constructs a converter from <c>this</c> to <paramref name="to"/>, or <see langword="null"/>
        /// if <paramref name="to"/> is not a compatible <see cref="ScientificUnit"/>
        /// </summary>
        protected override IUnitConverter<TData> CreateConverter<TData>(Unit to)
        {
            return (to as ScientificUnit).GetValueOrDefault(other => ConstructConvertor<TData>(this, other));
        }

        /// <summary>
        /// Indicates whether this instance of <see cref="ScientificUnit"/> is equal to another.
        /// </summary>
        /// <remarks>
        /// Scientific units <c>A</c> and <c>B</c> are equal if their formulas have the same named units, prefixes, and powers
        /// in the same order.
        /// </remarks>
        public bool Equals(ScientificUnit other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // handle this case because we'll have to special case it in the formula anyway
            if (ReferenceEquals(this, DegreeCelsius) || ReferenceEquals(other, DegreeCelsius))
                return false;

            // Formulas are compared position by position, so this relies on every formula being in
            // CompareComponentsForSorting order. Without the °C check above, °C would equal K,
            // since the °C formula is [K].
            var formula1 = GetFormula();
            var formula2 = other.GetFormula();

            bool isEqual = formula1.Count == formula2.Count;

            for (int i = 0; isEqual && i < formula1.Count; i++)
            {
                ScientificUnit c1 = formula1[i];
                ScientificUnit c2 = formula2[i];

                isEqual = (c1._namedUnit == c2._namedUnit)
                            && (c1._prefix == c2._prefix)
                            && (c1._power == c2._power);
            }

            return isEqual;
        }

        // Redirects the generic equality comparison through the type-specific one
        protected override bool EqualsCore(Unit other)
        {
            return Equals(other as ScientificUnit);
        }

        protected override int GetHashCodeCore()
        {
            int hashCode = 0;
            // The hash is built from the same formula that Equals compares, so equal units hash
            // alike. °C hashes like K, which is allowed because the two differ only through the
            // Equals check.
            var formula = GetFormula();

            foreach (var scientificUnit in formula)
            {
                // some bit-twiddling to give better coverage of the 32 bits than just throwing an XOR at it would
                hashCode = ((hashCode << 5) + hashCode) ^ scientificUnit._namedUnit.GetHashCode();
                // (h << 5) + h is h × 33.
                hashCode = ((hashCode << 5) + hashCode) ^ scientificUnit._prefix.GetHashCode();
                hashCode = ((hashCode << 5) + hashCode) ^ scientificUnit._power.GetHashCode();
            }
            return hashCode;
        }

        private ReadOnlyCollection<ScientificUnit> ToReadOnlyCollection()
        {
            return new ReadOnlyCollection<ScientificUnit>(new[] { this });
        }

        /// <summary>
        /// Orders by NamedUnit value, then positive powers before negative ones, ascending within
        /// each sign, then by prefix. For seconds the order is s, s², s⁻², s⁻¹. Formulas and Equals
        /// depend on this order, so reordering NamedUnit changes both.
        /// </summary>
        private static int CompareComponentsForSorting(ScientificUnit left, ScientificUnit right)
        {
            int baseComparison = left._namedUnit.CompareTo(right._namedUnit);
            if (baseComparison != 0) return baseComparison;

            RationalInt32 leftPower = left.Power;
            RationalInt32 rightPower = right.Power;

            int leftSign = Math.Sign(leftPower.Numerator);
            int rightSign = Math.Sign(rightPower.Numerator);

            int powerSignComparison = leftSign == rightSign
                ? leftPower.CompareTo(rightPower)
                : rightSign.CompareTo(leftSign);

            if (powerSignComparison != 0) return powerSignComparison;

            int prefixComparison = left.Prefix.CompareTo(right.Prefix);
            return prefixComparison;
        }

        private static ReadOnlyCollection<ScientificUnit> Multiply(ReadOnlyCollection<ScientificUnit> units, SIPrefix multiplierPrefix, RationalInt32 multiplierPower)
        {
            var componentList = new List<ScientificUnit>(units.SelectMany(component => component.GetFormula()));

            componentList.Sort(CompareComponentsForSorting);

            return Multiply(componentList, multiplierPrefix, multiplierPower);
        }

        /// <summary>
        /// Merges runs of entries with the same named unit and prefix by adding their powers, and
        /// raises lone entries to multiplierPower. It then tries to absorb multiplierPrefix into a
        /// single entry. The list is modified in place. Only adjacent entries merge, so the list
        /// should be sorted with CompareComponentsForSorting so that every mergeable run sits
        /// together.
        /// </summary>
        private static ReadOnlyCollection<ScientificUnit> Multiply(List<ScientificUnit> components, SIPrefix multiplierPrefix, RationalInt32 multiplierPower)
        {
            for (int i = 0; i < components.Count; i++)
            {
                int lastIndex = i + 1;
                ScientificUnit first = components[i];

                while ((lastIndex < components.Count) && (first._namedUnit == components[lastIndex]._namedUnit) && (first.Prefix == components[lastIndex].Prefix))
                    lastIndex++;

                int numberOfMatchingUnits = lastIndex - i;
                if (numberOfMatchingUnits == 1)
                {
                    var newUnit = first.RaiseToPower(multiplierPower);
                    components[i] = newUnit;
                    continue;
                }

                RationalInt32 newPower = RationalInt32.Zero;
                RationalInt32 minPower = RationalInt32.MinValue;
                for (int j = i; j < lastIndex; j++)
                {
                    var component = components[j];
                    var power = component.Power;
                    newPower += power;
                    // This keeps any power greater than the current one, so minPower ends up
                    // holding the largest power in the run.
                    if (power > minPower)
                        minPower = power;
                }

                // The run is removed here. If its powers summed to zero and other entries remain,
                // nothing is put back, so the s·s⁻¹ in m·s·s⁻¹ disappears.
                components.RemoveRange(i, numberOfMatchingUnits);

                // if the unit simplification reduces to One, proper scaling ala GCD is required
                if ((newPower == RationalInt32.Zero) && (i == 0) && (components.Count == 0))
                {
                    // The whole list cancelled, as in m·m⁻¹. Instead of an empty result, the pair
                    // is rebuilt as the largest power in the run plus its inverse. So m·m⁻¹ stays
                    // m·m⁻¹ and m²·m⁻² stays m²·m⁻², rather than becoming One.
                    var gcd = RationalInt32.Inverse(first.Power);
                    var power = gcd * minPower * multiplierPower;
                    var firstScaled = first.RaiseToPower(power);
                    var inverseScaled = firstScaled.RaiseToPower(RationalInt32.MinusOne);

                    components.Insert(i, firstScaled);
                    i++;
                    components.Insert(i, inverseScaled);
                }
                else if (newPower != RationalInt32.Zero)
                {
                    // This scales first's own power up to the summed power. For m² followed by m³
                    // the sum is 5 and gcd is 1/2, so m².RaiseToPower(5/2) yields m⁵.
                    var gcd = RationalInt32.Inverse(first.Power);
                    var power = gcd*newPower*multiplierPower;
                    var firstScaled = first.RaiseToPower(power);
                    components.Insert(i, firstScaled);
                }
            }

            // after we've done the math, we might be able to scale this unit, if asked to
            var prefix = multiplierPrefix;

            // Up to three passes look for an entry to carry multiplierPrefix, and they stop as
            // soon as the prefix is used. Pass 0 accepts only unprefixed entries. Pass 1 also
            // accepts prefixed entries whose combined prefix is a defined SIPrefix, and pass 2
            // accepts any combined value. Because pass 0 picks the unprefixed meter, kN's formula
            // becomes km·kg·s⁻² rather than m·Mg·s⁻².
            for (int step = 0; prefix != SIPrefix.None && step < 3; step++)
            {
                bool allowPositive = step > 0;
                bool allowFractions = step > 1;
                for (int j = 0; prefix != SIPrefix.None && j < components.Count; j++)
                {
                    ScientificUnit unit = components[j];
                    SIPrefix newPrefix = (SIPrefix)((int)unit.Prefix + (int)prefix);
                    if (!allowPositive && newPrefix != prefix)
                        continue;
                    if (!allowFractions && !EnumUtility.IsDefined(newPrefix))
                        continue;

                    // Entries were already raised to multiplierPower, so dividing by it recovers
                    // their earlier power. Only entries that had power 1 or -1 take the prefix,
                    // because a prefix on m² would scale by its square.
                    var power = RationalInt32.Normalize(unit.Power/multiplierPower);
                    if (power == RationalInt32.One)
                    {
                        unit = unit.ChangePrefix(newPrefix);
                        prefix = SIPrefix.None;
                    }
                    else if (power == RationalInt32.MinusOne)
                    {
                        // An inverse entry takes the opposite prefix. kHz has the formula [s⁻¹],
                        // and this turns it into ms⁻¹.
                        prefix = (SIPrefix)(-(int)prefix);
                        unit = unit.ChangePrefix(prefix);
                        prefix = SIPrefix.None;
                    }
                    else continue;

                    components[j] = unit;
                }
            }

            var result = new ScientificUnit[components.Count];
            components.CopyTo(result);

            return new ReadOnlyCollection<ScientificUnit>(result);
        }

        private static ReadOnlyCollection<ScientificUnit> Multiply(List<ScientificUnit> units)
        {
            return Multiply(units, SIPrefix.None, RationalInt32.One);
        }

        private static IUnitConverter<TData> ConstructConvertor<TData>(ScientificUnit thisUnit, ScientificUnit otherUnit)
        {
            // °C shares Kelvin's formula, so the scale-only path below would convert without the
            // 273.15 offset. Here only a Kelvin (with any prefix) at power 1 pairs with °C at
            // power 1.
            if (ReferenceEquals(thisUnit, DegreeCelsius) || ReferenceEquals(otherUnit, DegreeCelsius))
            {
                var thisOrOtherIsKelvin = (thisUnit._namedUnit == NamedUnit.Kelvin) || (otherUnit._namedUnit == NamedUnit.Kelvin);
                if (!thisOrOtherIsKelvin || thisUnit._power != RationalInt32.One || otherUnit._power != RationalInt32.One)
                    return null;

                var scale = (RationalInt32)(int)thisUnit.Prefix;
                // -273.15 is kept exact as the rational -27315/100.
                var offset = new RationalInt32(-27315, 100);
                IUnitConverter<TData> converter = PowerOffsetUnitConverter.Create<TData>(thisUnit, otherUnit, scale, offset);
                if (thisUnit._namedUnit != NamedUnit.Kelvin)
                    converter = new ReversedUnitConverter<TData>(converter);
                return converter;
            }

            var thisFormula = thisUnit.GetFormula();
            RationalInt32 thisCompositeScale;
            RationalInt32[] thisCompositePowers;

            ExtractScaleAndPowers(thisFormula, out thisCompositeScale, out thisCompositePowers);

            var otherFormula = otherUnit.GetFormula();
            RationalInt32 otherCompositeScale;
            RationalInt32[] otherCompositePowers;

            ExtractScaleAndPowers(otherFormula, out otherCompositeScale, out otherCompositePowers);

            // Units convert only when every base dimension carries the same total power. J and N·m
            // match, but J and W do not.
            if (!thisCompositePowers.SequenceEqual(otherCompositePowers))
                return null;

            // This is the difference of the power-of-ten scales, for example 6 - 3 = 3 from kN to
            // N.
            var factor = thisCompositeScale - otherCompositeScale;
            return PowerOffsetUnitConverter.Create<TData>(thisUnit, otherUnit, factor);
        }

        /// <summary>
        /// Reduces a formula to a power-of-ten scale plus one exponent per base dimension. Prefix
        /// values are summed as exponents weighted by power. For example, km² adds 3×2 = 6, and
        /// kN's formula km·kg·s⁻² gives 3 + 3 + 0 = 6, against 3 for N. Scales are relative to the
        /// gram, because Kilogram itself contributes 3.
        /// </summary>
        private static void ExtractScaleAndPowers(ReadOnlyCollection<ScientificUnit> units, out RationalInt32 scale, out RationalInt32[] powers)
        {
            scale = 0;
            powers = new RationalInt32[7];

            foreach (var scientificUnit in units)
            {
                var dimension = (Dimension)scientificUnit._namedUnit;
                // (int)dimension - 1 maps Meter..Candela to 0..6. This holds because GetFormula
                // only ever yields the seven base units; One's empty formula leaves every power at
                // zero.
                var dimensionIndex = (int)dimension - 1;
                powers[dimensionIndex] += scientificUnit.Power;
                var prefixAsValue = (int)scientificUnit.Prefix;
                var logScale = (RationalInt32)prefixAsValue * scientificUnit.Power;
                scale += logScale;
            }
        }

        #region Formatting


        /// <summary>
        /// Only the first letter is lowered, so "Name" is matched as "name"; the returned flag asks
        /// ToStringCore to capitalize the output.
        /// </summary>
        private static bool ExtractCapitalizedFormatArgument(ref string format)
        {
            bool isCapitalized = !string.IsNullOrEmpty(format) && char.IsUpper(format, 0);

            if (isCapitalized)
                format = char.ToLowerInvariant(format[0]).ToString() + format.Substring(1);
            return isCapitalized;
        }

        private static void AppendNamedUnitFormat(
            StringBuilder builder,
            StandardFormat standardFormat,
            SIPrefix prefix,
            NamedUnit namedUnit,
            RationalInt32 power, bool multiplyForm)
        {
            // A negative power takes the singular name, so the result reads "per second", not "per
            // seconds".
            if (standardFormat == StandardFormat.PluralName && power.Numerator < 0)
                standardFormat = StandardFormat.Name;

            string exponent;

            if (power == RationalInt32.One)
                exponent = "";
            else
            {
                int absStandardExponent = Math.Abs(power.Numerator);

                // Words replace the caret only for names with integer powers up to 3 in word form.
                // Symbols always use "^" followed by the power's text.
                if (multiplyForm
                    && standardFormat != StandardFormat.Symbol
                    && power.Denominator == 1
                    && absStandardExponent <= 3)
                {
                    // This is reached with a negative power only when the caller did not already
                    // write " per " and flip the sign.
                    if (power.Numerator < 0)
                        builder.Append("per ");
                    if (absStandardExponent > 1)
                    {
                        // Meter takes the word before it ("square kilometer"), while other units
                        // take it after ("second squared").
                        if (namedUnit == NamedUnit.Meter)
                        {
                            builder.Append(absStandardExponent == 2 ? "square " : "cubic ");
                            exponent = "";
                        }
                        else
                            exponent = absStandardExponent == 2 ? " squared" : " cubed";
                    }
                    else
                        exponent = "";
                }
                else
                    exponent = "^" + power;
            }

            builder.Append(GetNamedComponentFormat(prefix, standardFormat));
            builder.Append(GetNamedComponentFormat(namedUnit, standardFormat));
            builder.Append(exponent);
        }

        #endregion Formatting

        #region Parsing

        /// <summary>
        /// Returns true for exactly the characters that GetParseInfos has a case for, so the two
        /// lists must be kept in step. This serves as the key filter of ParseInfoByCharacter.
        /// </summary>
        private static bool IsSeparatingWhitespace(char c)
        {
            switch (c)
            {
                case '*':
                case '-':
                case '.':
                case '/':
                case '1':
                case '^':

                case 'A':
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                case 'G':
                case 'H':
                case 'J':
                case 'K':
                case 'M':
                case 'N':
                case 'O':
                case 'P':
                case 'R':
                case 'S':
                case 'T':
                case 'V':
                case 'W':
                case 'Y':
                case 'Z':

                case 'a':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                case 'g':
                case 'h':
                case 'j':
                case 'k':
                case 'm':
                case 'n':
                case 'o':
                case 'p':
                case 'r':
                case 's':
                case 't':
                case 'u':
                case 'v':
                case 'w':
                case 'y':
                case 'z':

                case 'μ':
                case '°':
                case '·':
                case '⁄':
                case 'Ω':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lists candidate tokens by their first character. Ambiguous starts are all listed and
        /// then resolved by the boundary and adjacency rules.
        /// </summary>
        private static ParseInfo[] GetParseInfos(char c)
        {
            switch (c)
            {
                case '-':
                    // There is only a name form, so "newton-meters" parses but "N-m" does not.
                    return new[] {new ParseInfo(PostOperator.Multiply, "-", false)};
                case '*':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Multiply, "*", true),
                        new ParseInfo(PostOperator.Multiply, "*", false)
                    };
                case '.':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Multiply, ".", true),
                        new ParseInfo(PostOperator.Multiply, ".", false)
                    };
                case '/':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Divide, "/", true),
                        new ParseInfo(PostOperator.Divide, "/", false)
                    };
                case '^':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Exponent, "^", true),
                        new ParseInfo(PostOperator.Exponent, "^", false)
                    };
                case '⁄':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Divide, "⁄", true),
                        new ParseInfo(PostOperator.Divide, "⁄", false)
                    };
                case '°':
                    return new[] {new ParseInfo(NamedUnit.DegreeCelsius, "°C")};
                case '·':
                    return new[]
                    {
                        new ParseInfo(PostOperator.Multiply, "·", true),
                        new ParseInfo(PostOperator.Multiply, "·", false),
                    };
                case '1':
                    // The unit One is dropped from the product, so "1/s" means s⁻¹.
                    return new[] { new ParseInfo(NamedUnit.One, "1") };
                case 'a':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Atto, "a"), new ParseInfo(SIPrefix.Atto, "atto"),
                        new ParseInfo(NamedUnit.Ampere, "amperes", true)
                    };
                case 'A':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Ampere, "A"), new ParseInfo(SIPrefix.Atto, "Atto"),
                        new ParseInfo(NamedUnit.Ampere, "Amperes", true)
                    };
                case 'c':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Centi, "c"), new ParseInfo(NamedUnit.Candela, "cd"),
                        new ParseInfo(SIPrefix.Centi, "centi"),
                        new ParseInfo(PreOperator.Cubic, "cubic", false), new ParseInfo(PostOperator.Cubed, "cubed", false),
                        new ParseInfo(NamedUnit.Candela, "candelas", true)
                    };
                case 'C':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Centi, "Centi"), new ParseInfo(NamedUnit.Candela, "Candelas", true)
                    };
                case 'd':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Deci, "d"), new ParseInfo(SIPrefix.Deca, "da"),
                        new ParseInfo(SIPrefix.Deca, "deca"), new ParseInfo(SIPrefix.Deci, "deci"),
                        new ParseInfo(NamedUnit.DegreeCelsius, "degree Celsius", false),
                        new ParseInfo(NamedUnit.DegreeCelsius, "degrees Celsius", false),
                    };
                case 'D':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Deca, "Deca"), new ParseInfo(SIPrefix.Deci, "Deci"),
                        new ParseInfo(NamedUnit.DegreeCelsius, "Degree Celsius", false),
                        new ParseInfo(NamedUnit.DegreeCelsius, "Degrees Celsius", false)
                    };
                case 'e':
                    return new[] { new ParseInfo(SIPrefix.Exa, "exa") };
                case 'E':
                    return new[] { new ParseInfo(SIPrefix.Exa, "E"), new ParseInfo(SIPrefix.Exa, "Exa") };
                case 'f':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Femto, "f"), new ParseInfo(SIPrefix.Femto, "femto")
                    };
                case 'F':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Femto, "Femto")
                    };
                case 'g':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Gram, "g"), new ParseInfo(SIPrefix.Giga, "giga"),
                        new ParseInfo(NamedUnit.Gram, "grams", true)
                    };
                case 'G':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Giga, "G"), new ParseInfo(SIPrefix.Giga, "Giga"),
                        new ParseInfo(NamedUnit.Gram, "Grams", true)
                    };
                case 'h':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Hecto, "h"), new ParseInfo(SIPrefix.Hecto, "hecto"),
                        new ParseInfo(NamedUnit.Hertz, "hertz", false)
                    };
                case 'H':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Hertz, "Hz"), new ParseInfo(SIPrefix.Hecto, "Hecto"),
                        new ParseInfo(NamedUnit.Hertz, "Hertz", false)
                    };
                case 'j':
                    return new[] {new ParseInfo(NamedUnit.Joule, "joules", true)};
                case 'J':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Joule, "J"), new ParseInfo(NamedUnit.Joule, "Joules", true)
                    };
                case 'k':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Kilo, "k"), new ParseInfo(SIPrefix.Kilo, "kilo"),
                        new ParseInfo(NamedUnit.Kelvin, "kelvins", true)
                    };
                case 'K':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Kelvin, "K"), new ParseInfo(SIPrefix.Kilo, "Kilo"),
                        new ParseInfo(NamedUnit.Kelvin, "Kelvins", true)
                    };
                case 'm':
                    // Both milli and meter match "m". The boundary rule picks milli only when a
                    // letter or digit follows.
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Milli, "m"), new ParseInfo(NamedUnit.Meter, "m"),
                        new ParseInfo(NamedUnit.Mole, "mol"), new ParseInfo(SIPrefix.Mega, "mega"),
                        new ParseInfo(SIPrefix.Milli, "milli"), new ParseInfo(SIPrefix.Micro, "micro"),
                        new ParseInfo(NamedUnit.Mole, "moles", true), new ParseInfo(NamedUnit.Meter, "meters", true)
                    };
                case 'M':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Mega, "M"), new ParseInfo(SIPrefix.Mega, "Mega"),
                        new ParseInfo(SIPrefix.Milli, "Milli"), new ParseInfo(SIPrefix.Micro, "Micro"),
                        new ParseInfo(NamedUnit.Mole, "Moles", true), new ParseInfo(NamedUnit.Meter, "Meters", true)
                    };
                case 'n':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Nano, "n"), new ParseInfo(SIPrefix.Nano, "nano"),
                        new ParseInfo(NamedUnit.Newton, "newtons", true)
                    };
                case 'N':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Newton, "N"), new ParseInfo(SIPrefix.Nano, "Nano"),
                        new ParseInfo(NamedUnit.Newton, "Newtons", true)
                    };

                case 'o':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.One, "one", false),
                        new ParseInfo(NamedUnit.Ohm, "ohms", true)
                    };
                case 'O':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.One, "One", false),
                        new ParseInfo(NamedUnit.Ohm, "Ohms", true)
                    };

                case 'p':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Pico, "p"),
                        new ParseInfo(PostOperator.Divide, "per", false),
                        new ParseInfo(SIPrefix.Peta, "peta"), new ParseInfo(SIPrefix.Pico, "pico"),
                        new ParseInfo(NamedUnit.Pascal, "pascals", true)
                    };
                case 'P':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Peta, "P"), new ParseInfo(NamedUnit.Pascal, "Pa"),
                        new ParseInfo(SIPrefix.Peta, "Peta"), new ParseInfo(SIPrefix.Pico, "Pico"),
                        new ParseInfo(NamedUnit.Pascal, "Pascals", true)
                    };
                case 'r':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Radian, "rad"),
                        new ParseInfo(NamedUnit.Radian, "radians", true)
                    };
                case 'R':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Radian, "Radians", true)
                    };
                case 's':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Second, "s"), new ParseInfo(PreOperator.Square, "square", false), 
                        new ParseInfo(NamedUnit.Second, "seconds", true), new ParseInfo(PostOperator.Squared, "squared", false)
                    };
                case 'S':
                    return new[] { new ParseInfo(NamedUnit.Second, "Seconds", true) };
                case 't':
                    return new[] { new ParseInfo(SIPrefix.Tera, "tera") };
                case 'T':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Tera, "T"), new ParseInfo(SIPrefix.Tera, "Tera")
                    };
                case 'u':
                    return new[] { new ParseInfo(SIPrefix.Micro, "u") };
                case 'v':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Volt, "volts", true)
                    };
                case 'V':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Volt, "V"), new ParseInfo(NamedUnit.Volt, "Volts", true)
                    };
                case 'w':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Watt, "watts", true)
                    };
                case 'W':
                    return new[]
                    {
                        new ParseInfo(NamedUnit.Watt, "W"), new ParseInfo(NamedUnit.Watt, "Watts", true)
                    };
                case 'y':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Yocto, "y"), new ParseInfo(SIPrefix.Yotta, "yotta"),
                        new ParseInfo(SIPrefix.Yocto, "yocto")
                    };
                case 'Y':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Yotta, "Y"), new ParseInfo(SIPrefix.Yotta, "Yotta"),
                        new ParseInfo(SIPrefix.Yocto, "Yocto")
                    };

                case 'z':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Zepto, "z"), new ParseInfo(SIPrefix.Zetta, "zetta"),
                        new ParseInfo(SIPrefix.Zepto, "zepto")
                    };
                case 'Z':
                    return new[]
                    {
                        new ParseInfo(SIPrefix.Zetta, "Z"), new ParseInfo(SIPrefix.Zetta, "Zetta"),
                        new ParseInfo(SIPrefix.Zepto, "Zepto")
                    };

                case 'μ':
                    return new[] { new ParseInfo(SIPrefix.Micro, "μ") };
                case 'Ω':
                    return new[] { new ParseInfo(NamedUnit.Ohm, "Ω") };
                default:
                    return NoParseInfos;
            }
        }

        private enum PreOperator
        {
            None,
            Square,
            Cubic
        }

        /// <summary>
        /// Squared and Cubed follow their unit in the text. Multiply covers "*", ".", "·" and "-",
        /// and Divide covers "/", "⁄" and "per".
        /// </summary>
        private enum PostOperator
        {
            Multiply,
            Divide,
            Exponent,
            Squared,
            Cubed
        }

        private enum StandardFormat
        {
            Unrecognized,
            Symbol,
            Name,
            PluralName
        }

        private static readonly ParseInfo[] NoParseInfos = new ParseInfo[0];

        /// <summary>
        /// Candidate tokens are looked up by the exact character they start with.
        /// </summary>
        private static readonly LazyMap<char, ParseInfo[]> ParseInfoByCharacter =
            new LazyMap<char, ParseInfo[]>(GetParseInfos) { KeyFilter = IsSeparatingWhitespace };

        /// <summary>
        /// This class describes the path through which it is possible to navigate the SI prefix or named unit
        /// present at the current position within the string.
        /// 
        /// It serves to make the grammar compositional such that the parse can be completed without backtracking.
        /// Since individual <see cref="ParseInfo" /> members each match precisely one string, we create the requisite
        /// graph to determine the ScientificUnit being described.
        /// </summary>
        private sealed class MatchInfo
        {
            public readonly ParseInfo ParseInfo;
            /// <summary>
            /// The token before this one in the chain; null for the first token.
            /// </summary>
            public readonly MatchInfo LastMatch;
            /// <summary>
            /// Input index of this token's first character, used to cut out integer text.
            /// </summary>
            public readonly int Start;
            /// <summary>
            /// Characters of Match matched so far. It starts at 1 because the first character
            /// already chose this candidate.
            /// </summary>
            public int Position;
            /// <summary>
            /// Set once the token completes, to the enum code or to the integer value.
            /// </summary>
            public int? Result;

            public MatchInfo(ParseInfo parseInfo)
            {
                ParseInfo = parseInfo;
                Position = 1;
            }

            public MatchInfo(ParseInfo parseInfo, MatchInfo lastMatch, int start)
            {
                ParseInfo = parseInfo;
                LastMatch = lastMatch;
                Start = start;
                Position = 1;
            }

            public override string ToString()
            {
                var format = Result.HasValue ? "Matched '{0}'" : "Matching '{0}' at {1}";
                return format.FormatWithCurrentCulture(ParseInfo, Position);
            }

            /// <summary>
            /// True only for a completed post-operator of the given kind.
            /// </summary>
            public bool HasMatchedOperator(PostOperator op)
            {
                return (ParseInfo.Kind == ParseKind.PostOperator && Result.HasValue)
                            ? Result.Value == (int)op
                            : false;
            }

            /// <summary>
            /// Records the token's result if it may end at position, which is one past its last
            /// character. Integers are validated only here, by int.TryParse on their text. Their
            /// first character was never checked by MatchesCharacter.
            /// </summary>
            public bool FinalizeCurrentMatch(string input, int position, CultureInfo culture)
            {
                if (ParseInfo.Kind == ParseKind.Integer)
                {
                    int resultLength = position - Start;
                    string integerString = input.Substring(Start, resultLength);

                    int resultInt;
                    // culture decides which sign strings are accepted.
                    if (int.TryParse(integerString, NumberStyles.Any, culture, out resultInt))
                        Result = resultInt;
                }
                else if (MatchesCompleteSegment(input, position))
                    Result = ParseInfo.Code;

                return Result.HasValue;
            }

            private delegate ScientificUnit UnitModifier(ScientificUnit unit);
            private static readonly UnitModifier NoUnitModificationNeeded = (u) => u;

            // identifies any units present in the path from this match to the
            // output of the LastMatch.
            public ScientificUnit FinalizeUnitMatch()
            {
                // for matching units, we need to potentially go through several steps
                // to find a final ScientificUnit. this stack will contain the intermediate
                // units that enable us to do so, including potential <see cref="ScientificUnit.One" /> instances.
                var unitStack = new Stack<ScientificUnit>();
                bool isSuccess = true;

                UnitModifier currentModifier = NoUnitModificationNeeded;
                // Walks the token chain from the last token back to the first. Prefixes and
                // "square"/"cubic" come before their unit in the text, so the walk meets them
                // after the unit, and they act on the top of the stack. "squared", "cubed" and
                // "^n" come after their unit, so the walk meets them first and holds them in
                // currentModifier until the unit is pushed. For "meters per second squared":
                // "squared" sets the modifier, "second" is pushed as s², "per" turns it into s⁻²,
                // and "meters" pushes m.
                for (var currentMatch = this; isSuccess && currentMatch != null; currentMatch = currentMatch.LastMatch)
                {
                    var parseInfo = currentMatch.ParseInfo;
                    switch (parseInfo.Kind)
                    {
                        case ParseKind.Prefix:
                            isSuccess = ModifierUnit(unitStack, (SIPrefix)currentMatch.Result.AssertValue());
                            break;
                        case ParseKind.Unit:
                            isSuccess = ModifyCombinableUnit(unitStack, (NamedUnit)currentMatch.Result.AssertValue(), ref currentModifier);
                            break;
                        case ParseKind.Integer:
                            isSuccess = ModifyRaisePower(ref currentMatch, ref currentModifier);
                            break;
                        case ParseKind.PreOperator:
                            isSuccess = ModifyPreOperator(unitStack, (PreOperator)currentMatch.Result.AssertValue());
                            break;
                        case ParseKind.PostOperator:
                            isSuccess = ModifyPostOperator(unitStack, (PostOperator)currentMatch.Result.AssertValue(), ref currentModifier);
                            break;
                        default:
                            isSuccess = false;
                            break;
                    }
                }

                var components = new List<ScientificUnit>(unitStack.Count);

                // A Stack enumerates newest first, and the unit pushed last is the first one in
                // the text, so components come out in input order. One entries are skipped, so
                // "1/s" gives s⁻¹.
                foreach (var component in unitStack)
                {
                    if (ReferenceEquals(component, One))
                        continue;

                    components.Add(component);

                    // reject a named unit that already appears before the immediately preceding unit
                    var indexOfBase = components.Count - 2;
                    for (int i = 0; i < indexOfBase; i++)
                    {
                        var existingUnit = components[i];
                        if (existingUnit._namedUnit == component._namedUnit)
                        {
                            components = null;
                            isSuccess = false;
                            break;
                        }
                    }

                    if (!isSuccess)
                        break;
                }

                // A chain made of operators alone pushes nothing and yields no unit.
                if (!isSuccess || unitStack.Count == 0)
                    return null;

                // Only One was pushed, as for the input "1".
                if (components.Count == 0)
                    return One;

                if (components.Count == 1)
                    return components[0];

                // The check above lets a unit repeat only directly after itself. Such a repeat
                // merges here, so "m m" becomes a single m² entry.
                var units = Multiply(components);
                return new ScientificUnit(units);
            }

            private bool MatchesCompleteSegment(string input, int position)
            {
                bool matchesCompleteString = MatchesCompleteString();
                bool characterBoundsMatch = MatchesCompleteCharacters(input, position);

                return matchesCompleteString
                    ? characterBoundsMatch
                    : false;
            }

            /// <summary>
            /// True when all characters were consumed, or all but the last when the last is
            /// optional. This lets "meters" also accept "meter".
            /// </summary>
            private bool MatchesCompleteString()
            {
                ParseInfo currentInfo = ParseInfo;
                int currentInfoLength = currentInfo.Match.Length;

                return Position != currentInfoLength
                    ? (Position == currentInfoLength - 1 && ParseInfo.IsLastCharacterOptional)
                    : true;
            }

            /// <summary>
            /// Decides whether a token may end at position. A prefix must be followed directly by a
            /// letter or digit. Any other token must end where the character category changes, with
            /// upper and title case counted as lower case. So "ms" reads only as millisecond,
            /// because meter "m" cannot end between two lower-case letters. "Nm" fails for the same
            /// reason, so it must be written "N m" or "N·m".
            /// </summary>
            private bool MatchesCompleteCharacters(string input, int position)
            {
                if (ParseInfo.Kind == ParseKind.Prefix)
                    return position < input.Length && char.IsLetterOrDigit(input, position);

                var previousCharacterType = GetNonSymbolCharacterType(input, position - 1);
                var currentCharacterType = GetNonSymbolCharacterType(input, position);
                return previousCharacterType != currentCharacterType;
            }

            private static UnicodeCategory GetNonSymbolCharacterType(string input, int position)
            {
                UnicodeCategory characterType;
                if (position < input.Length)
                {
                    characterType = CharUnicodeInfo.GetUnicodeCategory(input[position]);
                    if (characterType == UnicodeCategory.UppercaseLetter ||
                        characterType == UnicodeCategory.TitlecaseLetter)
                        characterType = UnicodeCategory.LowercaseLetter;
                }
                else
                {
                    // No real category is -1, so the end of input always counts as a boundary.
                    characterType = (UnicodeCategory)(-1);
                }
                return characterType;
            }

            /// <summary>
            /// The adjacency rules let a prefix be followed only by a unit, and the walk meets that
            /// unit first, so the stack top is the prefix's unit. For "kg" the top is gram, and
            /// ChangePrefix hands back the cached Kilogram.
            /// </summary>
            private static bool ModifierUnit(Stack<ScientificUnit> unitsList, SIPrefix prefix)
            {
                var lastUnit = unitsList.Pop();
                var modifiedUnit = lastUnit.ChangePrefix(prefix);
                unitsList.Push(modifiedUnit);
                return true;
            }

            private static bool ModifyCombinableUnit(Stack<ScientificUnit> units, NamedUnit namedUnit, ref UnitModifier modifier)
            {
                // The unit is pushed after the pending modifier is applied. The modifier is then
                // reset, so an exponent reaches only this one unit.
                var staticUnit = NamedUnits[namedUnit];
                
                var newUnit = modifier(staticUnit);

                units.Push(newUnit);

                modifier = NoUnitModificationNeeded;
                return true;
            }

            /// <summary>
            /// Consumes an exponent during the walk: the integer, plus an optional "/" and
            /// numerator integer before it, plus the "^". intMatchInfo is left on the "^", so the
            /// loop resumes at the unit. "m^1/2" gives the power 1/2.
            /// </summary>
            private static bool ModifyRaisePower(ref MatchInfo intMatchInfo, ref UnitModifier currentModifier)
            {
                var power = (RationalInt32)intMatchInfo.Result.AssertValue();
                intMatchInfo = intMatchInfo.LastMatch;

                // In the backward walk, a "/" before this integer makes it the denominator.
                bool isFractionalForm = intMatchInfo.HasMatchedOperator(PostOperator.Divide);
                // A zero denominator fails the parse instead of dividing by zero.
                bool handleExponent = !isFractionalForm || power != RationalInt32.Zero;
                if (isFractionalForm)
                {
                    if (handleExponent)
                    {
                        intMatchInfo = intMatchInfo.LastMatch;
                        power = RationalInt32.Divide((RationalInt32)intMatchInfo.Result.AssertValue(), power);
                        intMatchInfo = intMatchInfo.LastMatch;
                    }
                }

                // The exponent must be introduced by "^"; an integer reached any other way fails
                // the parse.
                handleExponent = handleExponent && intMatchInfo.HasMatchedOperator(PostOperator.Exponent);

                var oldModifier = currentModifier;
                currentModifier = (u) => oldModifier(u).RaiseToPower(power);

                return handleExponent;
            }

            /// <summary>
            /// The stack holds the operand for the same reason as with prefixes: "square" and
            /// "cubic" may only precede a prefix or a unit.
            /// </summary>
            private static bool ModifyPreOperator(Stack<ScientificUnit> units, PreOperator op)
            {
                // the operand of a preceding qualifier is already on the stack
                var operand = units.Pop();
                ScientificUnit newUnit;
                switch (op)
                {
                    case PreOperator.Square:
                        newUnit = operand.RaiseToPower(2);
                        break;
                    case PreOperator.Cubic:
                        newUnit = operand.RaiseToPower(3);
                        break;
                    default:
                        newUnit = null;
                        break;
                }

                units.Push(newUnit);

                return newUnit != null;
            }

            private static bool ModifyPostOperator(Stack<ScientificUnit> units, PostOperator op, ref UnitModifier modifier)
            {
                // Divide inverts the unit already on the stack; Squared and Cubed
                // apply to the next unit that is pushed
                var oldModifier = modifier;
                switch (op)
                {
                    case PostOperator.Divide:
                        // A "/" or "per" at the end of the input has no unit to invert.
                        if (units.Count == 0)
                            return false;
                        var operand = units.Pop();
                        var newOperand = operand.RaiseToPower(RationalInt32.MinusOne);

                        units.Push(newOperand);
                        return true;
                    case PostOperator.Squared:
                        modifier = (u) => oldModifier(u).RaiseToPower(2);
                        return true;
                    case PostOperator.Cubed:
                        modifier = (u) => oldModifier(u).RaiseToPower(3);
                        return true;
                    // Multiplication is implied by adjacency, so the operator itself changes
                    // nothing.
                    case PostOperator.Multiply:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Identifies what a <see cref="ParseInfo"/> yields when its match string is found
        ///</summary>
        private enum ParseKind : byte
        {
            /// <summary>
            /// Indicates that this <see cref="ParseInfo"/> instance will yield an
            /// <see cref="SIPrefix"/>
            /// </summary>
            Prefix,
            /// <summary>
            /// Indicates that this <see cref="ParseInfo"/> instance will yield a
            /// <see cref="NamedUnit"/>
            /// </summary>
            Unit,
            /// <summary>
            /// Indicates that this <see cref="ParseInfo"/> instance will yield an integral
            /// <see cref="Int32"/>
            /// </summary>
            Integer,
            /// <summary>
            /// Indicates that this <see cref="ParseInfo"/> instance corresponds to a syntax element that qualifies
            /// a following <see cref="NamedUnit"/>. For example, this includes <c>square</c> and <c>cubic</c>
            /// style expressions.
            /// </summary>
            PreOperator,
            /// <summary>
            /// Indicates that this <see cref="ParseInfo"/> instance corresponds to a syntax element that qualifies
            /// an existing prior syntax element. This could be a prefix, another qualifier, or a unit.
            /// For example, this includes  <c>'/'</c> and and <c>'*'</c>.
            /// </summary>
            PostOperator
        }

        /// <summary>
        /// One candidate token: its text, what it yields, and whether it is a symbol or a name.
        /// Symbols and names may not be mixed within one chain.
        /// </summary>
        private struct ParseInfo
        {
            [Flags]
            private enum StateFlags
            {
                None = 0,
                Symbol = 1,
                LastCharacterOptional = 2
            }

            private readonly int _code;
            private readonly string _match;
            private readonly ParseKind _kind;
            private readonly StateFlags _flags;

            public ParseInfo(PreOperator op, string match, bool isSymbol)
                : this(ParseKind.PreOperator, (int)op, match, isSymbol, false)
            { }

            public ParseInfo(PostOperator op, string match, bool isSymbol)
                : this(ParseKind.PostOperator, (int)op, match, isSymbol, false)
            { }

            /// <summary>
            /// Prefixes of one or two letters ("k", "da") count as symbols; longer ones ("kilo")
            /// count as names.
            /// </summary>
            public ParseInfo(SIPrefix prefix, string match)
                : this(ParseKind.Prefix, (int)prefix, match, match.Length <= 2, false)
            { }

            public ParseInfo(NamedUnit unit, string match)
                : this(unit, match, true, false)
            { }

            /// <summary>
            /// These are name forms. When lastCharacterOptional is true, the plural text also
            /// matches its singular, as "meters" matches "meter".
            /// </summary>
            public ParseInfo(NamedUnit unit, string match, bool lastCharacterOptional)
                : this(unit, match, false, lastCharacterOptional)
            { }

            private ParseInfo(NamedUnit namedUnit, string match, bool isSymbol, bool hasLastCharacterOptional)
                : this(ParseKind.Unit, (int)namedUnit, match, isSymbol, hasLastCharacterOptional)
            { }

            private ParseInfo(ParseKind kind, int code, string match, bool isSymbol, bool hasLastCharacterOptional)
            {
                // The whole struct is zeroed first so _flags is definitely assigned before the |=
                // below.
                this = new ParseInfo();
                this._kind = kind;
                this._code = code;
                this._match = match;

                if (isSymbol) this._flags |= StateFlags.Symbol;
                if (hasLastCharacterOptional) this._flags |= StateFlags.LastCharacterOptional;
            }

            /// <summary>
            /// Indicates the kind of type represented by each <see cref="ParseInfo" />
            /// </summary>
            public ParseKind Kind => _kind;

            /// <summary>
            /// Indicates whether the match string is a symbol rather than a name
            /// </summary>
            public bool IsSymbol
            {
                get { return _flags.HasFlag(StateFlags.Symbol); }
            }

            /// <summary>
            /// Indicates whether the last character of the match string may be omitted
            /// </summary>
            /// <example>
            /// <para>The match string "meters" also matches "meter".</para>
            /// </example>
            public bool IsLastCharacterOptional
            {
                get { return _flags.HasFlag(StateFlags.LastCharacterOptional); }
            }

            /// <summary>
            /// This token has no text; MatchesCharacter accepts digits and the culture's sign
            /// strings instead. It is marked as a symbol so it can chain with symbol operators such
            /// as "/".
            /// </summary>
            public static readonly ParseInfo Integer = new ParseInfo(ParseKind.Integer, 0, null, true, false);

            public int Code => _code;

            public string Match => _match;

            public bool MatchesCharacter(string input, int position, CultureInfo culture, int matchPosition)
            {
                if (position >= input.Length)
                    return false;

                if (Kind == ParseKind.Integer)
                {
                    return char.IsDigit(input, position)
                                || TextEquivalent(input, position, culture.NumberFormat.PositiveSign, culture)
                                || TextEquivalent(input, position, culture.NumberFormat.NegativeSign, culture);
                }

                // Compares one character of Match against one input character, using the culture.
                return matchPosition < Match.Length
                           && TextEquivalent(input, position, Match, matchPosition, culture);
            }

            public override string ToString()
            {
                var format = "{0}: '{1}'";
                string secondString;
                switch (_kind)
                {
                    case ParseKind.Prefix:
                        secondString = ((SIPrefix) _code).ToString();
                        break;
                    case ParseKind.Unit:
                        secondString = ((NamedUnit) _code).ToString();
                        break;
                    case ParseKind.PreOperator:
                        secondString = ((PreOperator) _code).ToString();
                        break;
                    case ParseKind.PostOperator:
                        secondString = ((PostOperator) _code).ToString();
                        break;
                    case ParseKind.Integer:
                        secondString = "Integer";
                        format = "{0}";
                        break;
                    default:
                        secondString = "UNKNOWN";
                        break;
                }

                var matchString = !IsLastCharacterOptional
                            ? Match
                            : (Match.Substring(0, Match.Length - 1) + "[" + Match[Match.Length - 1] + "]");
                return format.FormatWithCurrentCulture(secondString, matchString);
            }
        }

        /// <summary>
        /// Runs every candidate token chain in parallel, one character at a time, with no
        /// backtracking. firstMatches holds tokens still being matched. lastMatches holds tokens
        /// that ended just before the current character, which a token starting there may continue.
        /// </summary>
        private static ScientificUnit ParseInstance(string input, CultureInfo culture)
        {
            int i = 0;

            for (; i < input.Length && char.IsWhiteSpace(input, i); i++)
            { }

            char c = Peek(input, i);

            var parseInfos = ParseInfoByCharacter[c];
            // The start is treated as if a post-operator came before it. Input may therefore begin
            // with a prefix, a unit or "square"/"cubic", but not with "/", "*" or an exponent
            // integer.
            var firstMatches = parseInfos.Where(p => AreAdjacentParseInfos(ParseKind.PostOperator, p.Kind)).Select(p => new MatchInfo(p)).ToList();
            var lastMatches = new List<MatchInfo>();

            while (i < input.Length && firstMatches.Count + lastMatches.Count > 0)
            {
                // lastMatches already spawned their continuations from c in the previous pass.
                // They are kept only while c is whitespace, so a token after spaces can still
                // continue them ("N m") and trailing spaces are accepted.
                if (!char.IsWhiteSpace(c))
                    lastMatches.Clear();

                c = Peek(input, ref i);

                for (int j = firstMatches.Count - 1; j >= 0; j--)
                {
                    var match = firstMatches[j];

                    if (match.ParseInfo.MatchesCharacter(input, i, culture, match.Position))
                    {
                        match.Position++;
                        continue;
                    }

                    firstMatches.RemoveAt(j);

                    // Position i is one past the token's last character; the boundary checks look
                    // there.
                    bool isMatch = match.FinalizeCurrentMatch(input, i, culture);
                    if (isMatch)
                        lastMatches.Add(match);
                }

                // New tokens start at i, with the current character already taken as their first.
                if (lastMatches.Count > 0)
                    AppendMatches(firstMatches, lastMatches, c, i);
            }

            // Only chains that ended at the end of input, or before trailing spaces, remain here.
            // Chains whose units fail are dropped, and equal results collapse through Equals. If
            // the input is still ambiguous, the first remaining result wins.
            var finalTest = lastMatches
                    .Select(match => match.FinalizeUnitMatch())
                .WhereNotNull()
                .Distinct();
            
            return finalTest.FirstOrDefault();
        }
        
        /// <summary>
        /// Starts, at index start, every token that may follow each completed token.
        /// </summary>
        private static void AppendMatches(List<MatchInfo> newMatches, List<MatchInfo> priorMatches, char c, int start)
        {
            var parseInfos = ParseInfoByCharacter[c];
            foreach (var priorMatch in priorMatches)
            {
                var priorParseInfo = priorMatch.ParseInfo;
                var priorParseKind = priorParseInfo.Kind;
                var priorMatchIsSymbol = priorParseInfo.IsSymbol;

                // After "^" only an integer may follow.
                if (priorMatch.HasMatchedOperator(PostOperator.Exponent))
                {
                    newMatches.Add(new MatchInfo(ParseInfo.Integer, priorMatch, start));
                    continue;
                }

                // A "/" right after an integer may begin the denominator of a fractional exponent,
                // as in "m^1/2". Ordinary tokens are still tried as well, as in "m^2/s".
                if (priorMatch.HasMatchedOperator(PostOperator.Divide))
                {
                    if (priorMatch.LastMatch.ParseInfo.Kind == ParseKind.Integer)
                        newMatches.Add(new MatchInfo(ParseInfo.Integer, priorMatch, start));
                }

                foreach (var parseInfo in parseInfos)
                {
                    var currentKind = parseInfo.Kind;
                    bool isTransition = AreAdjacentParseInfos(priorParseKind, currentKind);
                    if (!isTransition)
                        continue;

                    // compatibility check to ensure that both are symbols or both are names
                    var match = parseInfo.IsSymbol == priorMatchIsSymbol;
                    // So "m/s" and "meters/second" parse, but "m per s" does not.
                    if (match)
                        newMatches.Add(new MatchInfo(parseInfo, priorMatch, start));
                }
            }
        }

        private static char Peek(string input, ref int index)
        {
            index++;
            return Peek(input, index);
        }

        private static char Peek(string input, int index)
        {
            // '\0' past the end has no case in GetParseInfos, so it ends every match.
            return index < input.Length ? input[index] : '\0';
        }

        private static bool TextEquivalent(string a, int aStart, string b, int bStart, CultureInfo comparisonCulture)
        {
            int compareResult = RuntimeCompatibility.CompareSubstring(a, aStart, b, bStart, 1, comparisonCulture);
            return compareResult == 0;
        }

        private static bool TextEquivalent(string a, int aStart, string b, CultureInfo comparisonCulture)
        {
            int compareResult = RuntimeCompatibility.CompareSubstring(a, aStart, b, 0, b.Length, comparisonCulture);
            return compareResult == 0;
        }

        /// <summary>
        /// Defines which token kind may follow which. An integer is never a valid destination here;
        /// AppendMatches starts integers only after "^", or after a "/" that follows an integer.
        /// </summary>
        private static bool AreAdjacentParseInfos(ParseKind initialKind, ParseKind destinationKind)
        {
            switch (initialKind)
            {
                // A prefix must be followed by a unit.
                case ParseKind.Prefix:
                    return destinationKind == ParseKind.Unit;
                case ParseKind.Unit:
                // An integer ends like a unit, so "m^2 s" and "m^2/s" continue.
                case ParseKind.Integer: 
                    switch (destinationKind)
                    {
                        case ParseKind.Prefix:
                        case ParseKind.Unit:
                        case ParseKind.PreOperator: 
                        case ParseKind.PostOperator:
                            return true;
                        case ParseKind.Integer:
                        default:
                            return false;
                    }
                case ParseKind.PreOperator: 
                    switch (destinationKind)
                    {
                        case ParseKind.Prefix:
                        case ParseKind.Unit:
                            return true;
                        default:
                            return false;
                    }
                // After an operator, neither another post-operator nor an integer may follow, so
                // "m//s" fails.
                case ParseKind.PostOperator:
                    switch (destinationKind)
                    {
                        case ParseKind.Prefix:
                        case ParseKind.Unit:
                        case ParseKind.PreOperator:
                            return true;
                        case ParseKind.Integer:
                        default:
                            return false;
                    }
                default:
                    return false;
            }
        }

        #endregion Parsing

        private static string GetNamedComponentFormat(SIPrefix prefix, StandardFormat format)
        {
            switch (prefix)
            {
                case SIPrefix.Yotta:
                    return format == StandardFormat.Symbol ? "Y" : "yotta";
                case SIPrefix.Zetta:
                    return format == StandardFormat.Symbol ? "Z" : "zetta";
                case SIPrefix.Exa:
                    return format == StandardFormat.Symbol ? "E" : "exa";
                case SIPrefix.Peta:
                    return format == StandardFormat.Symbol ? "P" : "peta";
                case SIPrefix.Tera:
                    return format == StandardFormat.Symbol ? "T" : "tera";
                case SIPrefix.Giga:
                    return format == StandardFormat.Symbol ? "G" : "giga";
                case SIPrefix.Mega:
                    return format == StandardFormat.Symbol ? "M" : "mega";
                case SIPrefix.Kilo:
                    return format == StandardFormat.Symbol ? "k" : "kilo";
                case SIPrefix.Hecto:
                    return format == StandardFormat.Symbol ? "h" : "hecto";
                case SIPrefix.Deca:
                    return format == StandardFormat.Symbol ? "da" : "deca";
                case SIPrefix.None:
                    return "";
                case SIPrefix.Deci:
                    return format == StandardFormat.Symbol ? "d" : "deci";
                case SIPrefix.Centi:
                    return format == StandardFormat.Symbol ? "c" : "centi";
                case SIPrefix.Milli:
                    return format == StandardFormat.Symbol ? "m" : "milli";
                case SIPrefix.Micro:
                    return format == StandardFormat.Symbol ? "μ" : "micro";
                case SIPrefix.Nano:
                    return format == StandardFormat.Symbol ? "n" : "nano";
                case SIPrefix.Pico:
                    return format == StandardFormat.Symbol ? "p" : "pico";
                case SIPrefix.Femto:
                    return format == StandardFormat.Symbol ? "f" : "femto";
                case SIPrefix.Atto:
                    return format == StandardFormat.Symbol ? "a" : "atto";
                case SIPrefix.Zepto:
                    return format == StandardFormat.Symbol ? "z" : "zepto";
                case SIPrefix.Yocto:
                    return format == StandardFormat.Symbol ? "y" : "yocto";
            }

            return "";
        }

        private static string GetNamedComponentFormat(NamedUnit namedUnit, StandardFormat format)
        {
            switch (namedUnit)
            {
                case NamedUnit.Meter:
                    if (format == StandardFormat.Symbol)
                        return "m";
                    return format == StandardFormat.Name ? "meter" : "meters";
                // Kilogram prints as gram plus its prefix, which is kilo by default. So Kilogram
                // gives "kg" and gram gives "g".
                case NamedUnit.Kilogram:
                    if (format == StandardFormat.Symbol)
                        return "g";
                    return format == StandardFormat.Name ? "gram" : "grams";
                case NamedUnit.Second:
                    if (format == StandardFormat.Symbol)
                        return "s";
                    return format == StandardFormat.Name ? "second" : "seconds";
                case NamedUnit.Ampere:
                    if (format == StandardFormat.Symbol)
                        return "A";
                    return format == StandardFormat.Name ? "ampere" : "amperes";
                case NamedUnit.Kelvin:
                    if (format == StandardFormat.Symbol)
                        return "K";
                    return format == StandardFormat.Name ? "kelvin" : "kelvins";
                case NamedUnit.Mole:
                    if (format == StandardFormat.Symbol)
                        return "mol";
                    return format == StandardFormat.Name ? "mole" : "moles";
                case NamedUnit.Candela:
                    if (format == StandardFormat.Symbol)
                        return "cd";
                    return format == StandardFormat.Name ? "candela" : "candelas";
                // One prints the same in name and plural form, as does hertz below.
                case NamedUnit.One:
                    if (format == StandardFormat.Symbol)
                        return "1";
                    return "one";
                case NamedUnit.Radian:
                    if (format == StandardFormat.Symbol)
                        return "rad";
                    return format == StandardFormat.Name ? "radian" : "radians";
                case NamedUnit.Hertz:
                    if (format == StandardFormat.Symbol)
                        return "Hz";
                    return "hertz";
                case NamedUnit.Joule:
                    if (format == StandardFormat.Symbol)
                        return "J";
                    return format == StandardFormat.Name ? "joule" : "joules";
                case NamedUnit.Newton:
                    if (format == StandardFormat.Symbol)
                        return "N";
                    return format == StandardFormat.Name ? "newton" : "newtons";
                case NamedUnit.Ohm:
                    if (format == StandardFormat.Symbol)
                        return "Ω";
                    return format == StandardFormat.Name ? "ohm" : "ohms";
                case NamedUnit.Pascal:
                    if (format == StandardFormat.Symbol)
                        return "Pa";
                    return format == StandardFormat.Name ? "pascal" : "pascals";
                case NamedUnit.Volt:
                    if (format == StandardFormat.Symbol)
                        return "V";
                    return format == StandardFormat.Name ? "volt" : "volts";
                case NamedUnit.Watt:
                    if (format == StandardFormat.Symbol)
                        return "W";
                    return format == StandardFormat.Name ? "watt" : "watts";
                case NamedUnit.DegreeCelsius:
                    if (format == StandardFormat.Symbol)
                        return "°C";
                    return format == StandardFormat.Name ? "degree Celsius" : "degrees Celsius";
                default:
                    return "";
            }
        }
    }
}
