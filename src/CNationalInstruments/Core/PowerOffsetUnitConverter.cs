using System;
using System.Reflection;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    //!< <summary>
    // Converter that converts by raising to a power, then adding an offset.  Not that these
    // converters are NOT valid when used for individual measurements in a time series, as time
    // series represent intervals by a single value, and raising (or all but one case of offsetting)
    // an interval can cause incorrect behavior.
    //!< </summary>
    [Serializable]
    public abstract class PowerOffsetUnitConverter
    {
        // Cache for efficient type-specific conversions.
        private static readonly IGenericMaker<Func<Unit, Unit, RationalInt32, RationalInt32, object>>
            ConverterMaker = GenericMemberUtility
                .CreateTypeMaker<Unit, Unit, RationalInt32, RationalInt32, object>(
                    new[] { typeof(PowerImpl<,,,>),
                             typeof(MultiplicationImpl<,,>) });

        private readonly Type _type;
        private readonly Unit _from;
        private readonly Unit _to;
        private readonly RationalInt32 _power;
        private readonly RationalInt32 _offset;

        //!< <summary>
        // Public factory method to build a converter of the desired type.
        //!< </summary>
        //!< <typeparam name="TData">The target data type of the converter.</typeparam>
        //!< <param name="from">The old unit.</param>
        //!< <param name="to">The new unit.</param>
        //!< <param name="power">The power to use in the conversion.</param>
        //!< <param name="offset">The amount to add after raising to a power.</param>
        //!< <returns>A unit converter of the requested type.</returns>
        public static IUnitConverter<TData> Create<TData>(Unit from, Unit to, RationalInt32 power, RationalInt32 offset)
        {
            // Both units are required before any maker is invoked.
            from.GuardParam("from").NotNull();
            to.GuardParam("to").NotNull();

            // The maker is chosen by TData among the implementation types registered in
            // ConverterMaker.
            Func<Unit, Unit, RationalInt32, RationalInt32, object> maker = ConverterMaker.Make(typeof(TData));
            object converter = maker?.Invoke(from, to, power, offset);
            // When no maker exists for TData, the converter here is null. The caller then gets a
            // no-op converter between the same units instead of null.
            return converter.AssertTypeOrNull<IUnitConverter<TData>>() ?? new NoOpUnitConverter<TData>(from, to);
        }

        //!< <summary>
        // Public factory method to build a converter of the desired type.
        //!< </summary>
        //!< <typeparam name="TData">The target data type of the converter.</typeparam>
        //!< <param name="from">The old unit.</param>
        //!< <param name="to">The new unit.</param>
        //!< <param name="power">The power to use in the conversion.</param>
        //!< <returns>A unit converter of the requested type.</returns>
        public static IUnitConverter<TData> Create<TData>(Unit from, Unit to, RationalInt32 power)
        {
            // A zero offset makes the offset step a pass-through, leaving a pure power-of-ten
            // scale.
            return Create<TData>(from, to, power, RationalInt32.Zero);
        }

        //!< <summary>
        // The old unit.
        //!< </summary>
        public Unit From
        {
            get { return _from; }
        }

        //!< <summary>
        // The new unit.
        //!< </summary>
        public Unit To
        {
            get { return _to; }
        }

        //!< <summary>
        // The data type converted.
        //!< </summary>
        public Type Type
        {
            get { return _type; }
        }

        //!< <summary>
        // The power to use in the conversion.
        //!< </summary>
        public RationalInt32 Power
        {
            get { return _power; }
        }

        //!< <summary>
        // The amount to add after raising to a power.
        //!< </summary>
        public RationalInt32 Offset
        {
            get { return _offset; }
        }

        //!< <summary>
        // Whether forward conversion is supported.
        //!< </summary>
        public bool CanConvert
        {
            // Always true. Failures are reported per value by TryConvert instead.
            get { return true; }
        }

        //!< <summary>
        // Whether reverse conversion is supported.
        //!< </summary>
        public bool CanConvertBack
        {
            // Always true. Failures are reported per value by TryConvertBack instead.
            get { return true; }
        }

        public override string ToString()
        {
            // The text is formatted with the current culture, so the rendering of numbers can vary
            // by locale.
            return "PowerOffsetUnitConverter<{0}>: From={1}, To={2}, Power={3}, Offset={4}"
                .FormatWithCurrentCulture(Type.Name, From, To, Power, Offset);
        }

        //!< <summary>
        // Constructor.
        //!< </summary>
        //!< <param name="type">The data type converted.</param>
        //!< <param name="from">The old Unit.</param>
        //!< <param name="to">The new Unit.</param>
        //!< <param name="power">The power to use in the conversion.</param>
        //!< <param name="offset">The amount to add after raising to a power.</param>
        private PowerOffsetUnitConverter(Type type, Unit from, Unit to, RationalInt32 power, RationalInt32 offset)
        {
            // The constructor is private, so only the nested implementation classes can create
            // instances. They always pass typeof(TData) as the type.
            _type = type;
            _from = from;
            _to = to;
            _power = power;
            _offset = offset;
        }

        #region Base implementation class for conversion

        //!< <summary>
        // Helper class containing the type-specific intrinsics.
        //!< </summary>
        //!< <typeparam name="TData">The type of data to convert.</typeparam>
        //!< <typeparam name="THelper">The type accepted by the type-specific operations for conversion, etc.</typeparam>
        //!< <typeparam name="TOperations">The struct containing the type-specific operations used.</typeparam>
        private abstract class PowerOffsetUnitConverterBase<TData, THelper, TOperations> : PowerOffsetUnitConverter, IUnitConverter<TData>
            where TOperations : struct, IOpComparison<TData>, IOpNumeric<TData>,
            IOpComparison<THelper>, IOpNumeric<THelper>,
            IOpConversion<double, THelper>, IOpAddition<TData, THelper>, IOpSubtraction<TData, THelper>
        {
            /// <summary>
            /// TOperations is a struct, so its default instance is the only operations object these
            /// converters use.
            /// </summary>
            protected static readonly TOperations Ops = default(TOperations);

            /// <summary>
            /// The casts are needed because both IOpNumeric&lt;TData&gt; and
            /// IOpNumeric&lt;THelper&gt; declare Zero. Without a cast, the access would be
            /// ambiguous.
            /// </summary>
            private static readonly TData Zero = ((IOpNumeric<TData>)Ops).Zero;
            private static readonly THelper HelperZero = ((IOpNumeric<THelper>)Ops).Zero;

            //!< <summary>
            // Constructor.
            //!< </summary>
            //!< <param name="from">The old Unit.</param>
            //!< <param name="to">The new Unit.</param>
            //!< <param name="power">The power to use in the conversion.</param>
            //!< <param name="offset">The amount to add after raising to a power.</param>
            protected PowerOffsetUnitConverterBase(Unit from, Unit to, RationalInt32 power, RationalInt32 offset)
                : base(typeof(TData), from, to, power, offset)
            {
            }

            //!< <summary>
            // Handles the power conversion, which is the tricky part of this, and allows
            // derived class to provide their own implementation of it.
            //!< </summary>
            //!< <param name="value">The value to convert.</param>
            //!< <param name="power">The power to use in the conversion.</param>
            //!< <param name="result">The converted value.</param>
            //!< <returns>True if the conversion is valid and successful, otherwise false.</returns>
            protected abstract bool TryApplyPower(TData value, RationalInt32 power, out TData result);

            //!< <summary>
            // Converts the data value provided using the converter's settings.
            //!< </summary>
            //!< <param name="value">The value to convert.</param>
            //!< <param name="result">The converted value.</param>
            //!< <returns>True if the conversion is valid and successful, otherwise false.</returns>
            public bool TryConvert(TData value, out TData result)
            {
                RationalInt32 power = Power;

                // result may hold a value even when this returns false, so the flag decides
                // validity.
                bool converted = TryApplyPower(value, power, out result);

                // The offset travels through double to THelper. A conversion reporting loss of
                // range or identity marks the whole conversion invalid.
                ConversionResult conversionResult = Ops.TryConvert((double)Offset, out THelper offset);
                converted &= IsValidConversionResult(conversionResult);

                // The current value of result is passed in before it is overwritten. If the power
                // or offset step has already failed, the offset is not applied and result stays at
                // the powered value, but false is still returned.
                converted &= TryApplyDelta(converted, true, result, offset, out result);

                return converted;
            }

            //!< <summary>
            // Performs the reversed conversion, where it is reverted to the original value.
            //!< </summary>
            //!< <param name="value">The values to convert.</param>
            //!< <param name="result">The reverse converted values.</param>
            //!< <returns>True if the conversion back is valid and successful, otherwise false.</returns>
            public bool TryConvertBack(TData value, out TData result)
            {
                ConversionResult conversionResult = Ops.TryConvert((double)Offset, out THelper offset);
                bool converted = IsValidConversionResult(conversionResult);

                RationalInt32 powerBack = -Power;

                // Reverse order of the forward path: the offset is removed first, then the negated
                // power is applied. With power 3 and offset 2, forward gives 5 * 10^3 + 2 = 5002,
                // and back gives (5002 - 2) * 10^-3 = 5.
                converted &= TryApplyDelta(converted, false, value, offset, out TData intermediateValue);
                converted &= TryApplyPower(intermediateValue, powerBack, out result);

                return converted;
            }

            //!< <summary>
            // Helper for validating conversion result enumeration.
            //!< </summary>
            //!< <param name="conversionResult">The result to check.</param>
            //!< <returns>True if the enumeration value is one of the accepted values.</returns>
            protected static bool IsValidConversionResult(ConversionResult conversionResult)
            {
                // Lossless and LossOfPrecision are accepted. LossOfRange, LossOfIdentity and any
                // unlisted value count as failure.
                switch (conversionResult)
                {
                    case ConversionResult.Lossless:
                    case ConversionResult.LossOfPrecision:
                        return true;
                    case ConversionResult.LossOfRange:
                    case ConversionResult.LossOfIdentity:
                    default:
                        return false;
                }
            }

            //!< <summary>
            // Helper for checking general validity of conversions when performing
            // intermediate operations.
            //!< </summary>
            //!< <param name="value">The base value involved in the conversion.</param>
            //!< <param name="result">The intermediate result of the conversion.</param>
            //!< <returns>True if the conversion is valid.</returns>
            protected static bool IsValidResult(TData value, TData result)
            {
                // The result must be defined, finite and of the same sign as the input. This
                // catches underflow to zero: 1e-300 scaled by 10^-100 becomes 0 in double, so the
                // signs differ and it fails. A zero input yielding zero passes.
                return Ops.IsDefined(result) && !Ops.IsInfinite(result)
                    && (Math.Sign(Ops.Compare(value, Zero)) == Math.Sign(Ops.Compare(result, Zero)));
            }

            //!< <summary>
            // Applies the addition/subtraction of the offset to the given result.
            //!< </summary>
            //!< <param name="conversionValid">The validity of the forward or reverse conversions.</param>
            //!< <param name="doAdd">True to add the offset, otherwise subtracted.</param>
            //!< <param name="value">The intermediate value.</param>
            //!< <param name="delta">The delta associated with the addition/subtraction of the offset.</param>
            //!< <param name="result">The shifted result.</param>
            //!< <returns>True if the conversion is valid, otherwise false.</returns>
            private static bool TryApplyDelta(bool conversionValid, bool doAdd, TData value, THelper delta, out TData result)
            {
                // A zero delta, or an already failed conversion, leaves the value unchanged and
                // passes the incoming validity through.
                if (conversionValid && (Ops.Compare(delta, HelperZero) != 0))
                {
                    int sign = Ops.Compare(delta, HelperZero);
                    if (doAdd)
                        result = Ops.Add(value, delta);
                    else
                    {
                        result = Ops.Subtract(value, delta);
                        // Subtracting should move the value opposite to the delta's sign, so the
                        // expected direction is flipped.
                        sign = -sign;
                    }

                    // The shifted value must move in the direction of the delta. Overflow, or a
                    // delta too small to register, fails here. For example, in double 1e20 + 2
                    // equals 1e20, so cmp is 0 and the conversion is rejected.
                    int cmp = Ops.Compare(result, value);
                    conversionValid = Math.Sign(sign) == Math.Sign(cmp);
                }
                else
                    result = value;

                return conversionValid;
            }
        }
        #endregion

        #region Power/power conversion

        //!< <summary>
        // Helper class for performing power conversions.
        //!< </summary>
        //!< <typeparam name="TData">The type of data to convert.</typeparam>
        //!< <typeparam name="THelper">The helper type containing mathematical operations.</typeparam>
        //!< <typeparam name="TPower">The power type.</typeparam>
        private sealed class PowerImpl<TData, THelper, TPower, TOperations> : PowerOffsetUnitConverterBase<TData, THelper, TOperations>
            where TOperations : struct, IOpComparison<TData>, IOpNumeric<TData>, IOpComparison<THelper>, IOpNumeric<THelper>,
                IOpConversion<double, TData>, IOpConversion<double, THelper>, IOpAddition<TData, THelper>, IOpSubtraction<TData, THelper>,
                IOpMultiplication<TData, TPower>, IOpPower<TPower, TData>
        {
            //!< <summary>
            // Constructor.
            //!< </summary>
            //!< <param name="from">The old Unit.</param>
            //!< <param name="to">The new Unit.</param>
            //!< <param name="power">The power to use in the conversion.</param>
            //!< <param name="offset">The amount to add after raising to a power.</param>
            public PowerImpl(Unit from, Unit to, RationalInt32 power, RationalInt32 offset)
                : base(from, to, power, offset)
            {
            }

            //!< <summary>
            // Handles the power operation including checking for limit values that would put us over.
            //!< </summary>
            //!< <param name="value">The value to convert.</param>
            //!< <param name="power">The power to raise 10 by.</param>
            //!< <param name="result">The raised value.</param>
            //!< <returns>True if the conversion is valid and successful, otherwise false.</returns>
            protected override bool TryApplyPower(TData value, RationalInt32 power, out TData result)
            {
                // The exponent is converted to TData so it can be fed to Ops.Power. The factor is
                // Ops.Base10 raised to that exponent, and the value is multiplied by it.
                ConversionResult powerResult = Ops.TryConvert((double)power, out TData powerValue);
                TPower factor = Ops.Power(Ops.Base10, powerValue);
                result = Ops.Multiply(value, factor);

                // result is assigned even when the exponent conversion failed. Callers must rely
                // on the returned flag rather than on result.
                return IsValidConversionResult(powerResult) && IsValidResult(value, result);
            }
        }
        #endregion

        #region Scalar multiplication conversion

        //!< <summary>
        // Helper class for performing scalar multiplication conversions.
        //!< </summary>
        //!< <typeparam name="TData">The type of data to convert.</typeparam>
        //!< <typeparam name="THelper">The helper type containing mathematical operations.</typeparam>
        private sealed class MultiplicationImpl<TData, THelper, TOperations> : PowerOffsetUnitConverterBase<TData, THelper, TOperations>
            where TOperations : struct, IOpComparison<TData>, IOpNumeric<TData>, IOpComparison<THelper>, IOpNumeric<THelper>,
                IOpScalarMultiplication<TData>, IOpConversion<double, THelper>, IOpAddition<TData, THelper>, IOpSubtraction<TData, THelper>
        {
            //!< <summary>
            // Constructor.
            //!< </summary>
            //!< <param name="from">The old unit.</param>
            //!< <param name="to">The new unit.</param>
            //!< <param name="power">The power to use in the conversion.</param>
            //!< <param name="offset">The amount to add after raising to a power.</param>
            public MultiplicationImpl(Unit from, Unit to, RationalInt32 power, RationalInt32 offset)
                : base(from, to, power, offset)
            {
            }

            //!< <summary>
            // Handles the power conversion by converting to a scalar multiplication.
            //!< </summary>
            //!< <param name="value">The value to convert.</param>
            //!< <param name="power">The power to raise 10 by.</param>
            //!< <param name="result">The raised value.</param>
            //!< <returns>True if the conversion is valid and successful, otherwise false.</returns>
            protected override bool TryApplyPower(TData value, RationalInt32 power, out TData result)
            {
                // The scale factor is 10 to the power as a double. For example, power -3 gives
                // 0.001 and power 6 gives 1000000.
                double scalarFactor = Math.Pow(10, (double)power);

                ConversionResult scalarResult = Ops.TryMultiply(value, scalarFactor, out result);

                // A special-valued factor fails the conversion even if the multiplication itself
                // reported success.
                return !scalarFactor.IsSpecialValue() && IsValidConversionResult(scalarResult) && IsValidResult(value, result);
            }
        }
        #endregion
    }
}
